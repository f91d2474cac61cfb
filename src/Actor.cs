/*
 * Holds one actor record's settings and moves it to and from a binary stream in a fixed field
 * order. LoadArray reads an Int32 count followed by that many records. The parameterless
 * constructor fills default values into the parameters table. The stream constructor replaces that
 * table with one read from the stream, so those defaults apply only to actors built in code.
 */
namespace RPG
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class Actor : IBinarizable
    {
        /// <summary>
        /// Field initializers run before this body, so parameters is already a fresh Table here.
        /// For each i from 0 to 99 the loop fills six consecutive slots, i*6 through i*6+5, using
        /// integer arithmetic. For example, with i = 2, slot 12 is 500 and slot 13 is 100. Slots 14
        /// and 15 are 15 + 10/4 = 17, and slots 16 and 17 are 20 + 10/2 = 25.
        /// </summary>
        public Actor()
        {
            for (int i = 0; i < 100; i++)
            {
                parameters.data[0 + i * 6] = 400 + i * 50;
                parameters.data[1 + i * 6] = 80 + i * 10;
                parameters.data[2 + i * 6] = 15 + i * 5 / 4;
                parameters.data[3 + i * 6] = 15 + i * 5 / 4;
                parameters.data[4 + i * 6] = 20 + i * 5 / 2;
                parameters.data[5 + i * 6] = 20 + i * 5 / 2;
            }
        }
        public int id;
        public string name = "";
        public int class_id = 1;
        public int initial_level = 1;
        public int exp_basis = 25;
        public int exp_inflation = 35;
        public string character_name = "";
        public int character_index;
        public string face_name = "";
        public int face_index;
        public Table parameters = new Table(6, 100);
        public int weapon_id;
        public int armor1_id;
        public int armor2_id;
        public int armor3_id;
        public int armor4_id;
        public bool two_swords_style;
        public bool fix_equipment;
        public bool auto_battle;
        public bool super_guard;
        public bool pharmacology;
        public bool critical_bonus;

        /// <summary>
        /// This constructor does not chain to the parameterless one, so the default loop never
        /// runs; binary_read then replaces the initializer's table.
        /// </summary>
        public Actor(System.IO.BinaryReader br) { binary_read(br); }
        /// <summary>
        /// Fields are read in exactly the order binary_write emits them. A change to one side must
        /// be mirrored on the other, or every later field of this record and of the following
        /// records shifts.
        /// </summary>
        public void binary_read(System.IO.BinaryReader br)
        {
            this.id = br.ReadInt32();
            this.name = br.ReadString();
            this.class_id = br.ReadInt32();
            this.initial_level = br.ReadInt32();
            this.exp_basis = br.ReadInt32();
            this.exp_inflation = br.ReadInt32();
            this.character_name = br.ReadString();
            this.character_index = br.ReadInt32();
            this.face_name = br.ReadString();
            this.face_index = br.ReadInt32();
            this.parameters = new Table(br);
            this.weapon_id = br.ReadInt32();
            this.armor1_id = br.ReadInt32();
            this.armor2_id = br.ReadInt32();
            this.armor3_id = br.ReadInt32();
            this.armor4_id = br.ReadInt32();
            this.two_swords_style = br.ReadBoolean();
            this.fix_equipment = br.ReadBoolean();
            this.auto_battle = br.ReadBoolean();
            this.super_guard = br.ReadBoolean();
            this.pharmacology = br.ReadBoolean();
            this.critical_bonus = br.ReadBoolean();
        }
        public void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(this.id);
            bw.Write(this.name);
            bw.Write(this.class_id);
            bw.Write(this.initial_level);
            bw.Write(this.exp_basis);
            bw.Write(this.exp_inflation);
            bw.Write(this.character_name);
            bw.Write(this.character_index);
            bw.Write(this.face_name);
            bw.Write(this.face_index);
            this.parameters.binary_write(bw);
            bw.Write(this.weapon_id);
            bw.Write(this.armor1_id);
            bw.Write(this.armor2_id);
            bw.Write(this.armor3_id);
            bw.Write(this.armor4_id);
            bw.Write(this.two_swords_style);
            bw.Write(this.fix_equipment);
            bw.Write(this.auto_battle);
            bw.Write(this.super_guard);
            bw.Write(this.pharmacology);
            bw.Write(this.critical_bonus);
        }
        public static Actor[] LoadArray(System.IO.BinaryReader br)
        {
            int i = br.ReadInt32();
            Actor[] ret = new Actor[i];
            for (int j = 0; j < i; j++)
                ret[j] = new Actor(br);
            return ret;
        }
    }
}
