/*
 * Holds a class record made of the weapon_set and armor_set int arrays, two rank tables, a list of
 * Learning pairs and a skill name, all written and read in one fixed order. Int arrays and the
 * Learning array are stored as an Int32 count followed by their elements. The tables write
 * themselves, and each Learning stores its two Int32s. LoadArray reads a count and then that many
 * records.
 */
namespace RPG
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class Class : IBinarizable
    {
        public Class() {}
        public int id;
        public string name = "";
        public int position;
        public int[] weapon_set = new int[0];
        public int[] armor_set = new int[0];
        /// <summary>
        /// Both tables start from a one-argument Table; binary_read replaces them with tables read
        /// from the stream.
        /// </summary>
        public Table element_ranks = new Table(1);
        public Table state_ranks = new Table(1);
        public Learning[] learnings = new Learning[0];
        public bool skill_name_valid;
        public string skill_name = "";

        public Class(System.IO.BinaryReader br) { binary_read(br); }
        /// <summary>
        /// The variable c is reused for each length read. Each array is sized from its own count,
        /// so a count of zero yields an empty array and the next field follows directly.
        /// </summary>
        public void binary_read(System.IO.BinaryReader br)
        {
            int c;
            this.id = br.ReadInt32();
            this.name = br.ReadString();
            this.position = br.ReadInt32();
            c = br.ReadInt32();
            this.weapon_set = new int[c];
            for (int i = 0; i < this.weapon_set.Length; ++i)
                this.weapon_set[i] = br.ReadInt32();
            c = br.ReadInt32();
            this.armor_set = new int[c];
            for (int i = 0; i < this.armor_set.Length; ++i)
                this.armor_set[i] = br.ReadInt32();
            this.element_ranks = new Table(br);
            this.state_ranks = new Table(br);
            c = br.ReadInt32();
            this.learnings = new Learning[c];
            for (int i = 0; i < this.learnings.Length; ++i)
                this.learnings[i] = new Learning(br);
            // skill_name is read regardless of skill_name_valid, so the string is always present
            // in the stream.
            this.skill_name_valid = br.ReadBoolean();
            this.skill_name = br.ReadString();
        }
        public void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(this.id);
            bw.Write(this.name);
            bw.Write(this.position);
            bw.Write(this.weapon_set.Length);
            for (int i = 0; i < this.weapon_set.Length; ++i)
                bw.Write(this.weapon_set[i]);
            bw.Write(this.armor_set.Length);
            for (int i = 0; i < this.armor_set.Length; ++i)
                bw.Write(this.armor_set[i]);
            this.element_ranks.binary_write(bw);
            this.state_ranks.binary_write(bw);
            bw.Write(this.learnings.Length);
            for (int i = 0; i < this.learnings.Length; ++i)
                this.learnings[i].binary_write(bw);
            bw.Write(this.skill_name_valid);
            bw.Write(this.skill_name);
        }
        public static Class[] LoadArray(System.IO.BinaryReader br)
        {
            int i = br.ReadInt32();
            Class[] ret = new Class[i];
            for (int j = 0; j < i; j++)
                ret[j] = new Class(br);
            return ret;
        }
    }

    /// <summary>
    /// A single pair, written and read as level then skill_id; both default to 1 when built in
    /// code.
    /// </summary>
    public class Learning
    {
        public int level = 1;
        public int skill_id = 1;

        public Learning() { }
        public Learning(System.IO.BinaryReader br)
        {
            this.level = br.ReadInt32();
            this.skill_id = br.ReadInt32();
        }
        internal void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(this.level);
            bw.Write(this.skill_id);
        }
    }
}
