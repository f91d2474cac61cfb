using System.IO;
using RPG;

#if ANDROID
using Android.Runtime;
#endif


namespace ProjectOne.RPG
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class System : IBinarizable
    {
        public System()
        {

        }

        public System(BinaryReader br)
        {
            binary_read(br);
        }

        public string game_title = "";
        public int version_id;
        public class Vehicle
        {
            public Vehicle(BinaryReader br)
            {
                character_name = br.ReadString();
                character_index = br.ReadInt32();
                bgm = new BGM(br);
                start_map_id = br.ReadInt32();
                start_x = br.ReadInt32();
                start_y = br.ReadInt32();
            }

            public Vehicle()
            {
            }

            public string character_name = "";
            public int character_index;
            public BGM bgm = new BGM();

            public int start_map_id;
            public int start_x;
            public int start_y;



            internal void binary_write(BinaryWriter bw)
            {
                bw.Write(character_name);
                bw.Write(character_index);
                bgm.binary_write(bw);
                bw.Write(start_map_id);
                bw.Write(start_x);
                bw.Write(start_y);
            }
        }
        public int[] party_members = new[] { 1 };
        public string[] elements = new[] { null, "" };
        public string[] switches = new[] { null, "" };
        public string[] variables = new[] { null, "" };
        public Vehicle boat = new Vehicle();
        public Vehicle ship = new Vehicle();
        public Vehicle airship = new Vehicle();
        public BGM title_bgm = new BGM();
        public BGM battle_bgm = new BGM();
        public ME battle_end_me = new ME();
        public ME gameover_me = new ME();
        public AudioFile[] sounds = new AudioFile[20];
        public class TestBattler
        {
            private int actor_id = 1;
            private int weapon_id;
            private int armor1_id;
            private int armor2_id;
            private int armor3_id;
            private int armor4_id;

            private int level = 1;
        }
        public TestBattler[] test_battlers = new TestBattler[1];

        public ShortTable[] passages;

        public int test_troop_id = 1;
        public int start_map_id = 1;
        public int start_x;
        public int start_y;

        public Terms terms = new Terms();

        public class Terms
        {
            public Terms(BinaryReader br)
            {
                level = br.ReadString();
                level_a = br.ReadString();
                hp = br.ReadString();
                hp_a = br.ReadString();
                mp = br.ReadString();
                mp_a = br.ReadString();
                atk = br.ReadString();
                def = br.ReadString();
                spi = br.ReadString();
                agi = br.ReadString();
                weapon = br.ReadString();
                armor1 = br.ReadString();
                armor2 = br.ReadString();
                armor3 = br.ReadString();
                armor4 = br.ReadString();
                weapon1 = br.ReadString();
                weapon2 = br.ReadString();
                attack = br.ReadString();
                skill = br.ReadString();
                guard = br.ReadString();
                item = br.ReadString();
                equip = br.ReadString();
                status = br.ReadString();
                save = br.ReadString();
                game_end = br.ReadString();
                fight = br.ReadString();
                escape = br.ReadString();
                new_game = br.ReadString();
                @continue = br.ReadString();
                shutdown = br.ReadString();
                to_title = br.ReadString();
                cancel = br.ReadString();
                gold = br.ReadString();
            }

            public Terms()
            {
            }

            internal void binary_write(BinaryWriter bw)
            {
                bw.Write(level);
                bw.Write(level_a);
                bw.Write(hp);
                bw.Write(hp_a);
                bw.Write(mp);
                bw.Write(mp_a);
                bw.Write(atk);
                bw.Write(def);
                bw.Write(spi);
                bw.Write(agi);
                bw.Write(weapon);
                bw.Write(armor1);
                bw.Write(armor2);
                bw.Write(armor3);
                bw.Write(armor4);
                bw.Write(weapon1);
                bw.Write(weapon2);
                bw.Write(attack);
                bw.Write(skill);
                bw.Write(guard);
                bw.Write(item);
                bw.Write(equip);
                bw.Write(status);
                bw.Write(save);
                bw.Write(game_end);
                bw.Write(fight);
                bw.Write(escape);
                bw.Write(new_game);
                bw.Write(@continue);
                bw.Write(shutdown);
                bw.Write(to_title);
                bw.Write(cancel);
                bw.Write(gold);
            }
            public string level = "";
            public string level_a = "";
            public string hp = "";
            public string hp_a = "";
            public string mp = "";
            public string mp_a = "";
            public string atk = "";
            public string def = "";
            public string spi = "";
            public string agi = "";
            public string weapon = "";
            public string armor1 = "";
            public string armor2 = "";
            public string armor3 = "";
            public string armor4 = "";
            public string weapon1 = "";
            public string weapon2 = "";
            public string attack = "";
            public string skill = "";
            public string guard = "";
            public string item = "";
            public string equip = "";
            public string status = "";
            public string save = "";
            public string game_end = "";
            public string fight = "";
            public string escape = "";
            public string new_game = "";
            public string @continue = "";
            public string shutdown = "";
            public string to_title = "";
            public string cancel = "";
            public string gold = "";
        }
        public string battler_name = "";
        public int battler_hue;
        public int edit_map_id = 1;

        public void binary_read(BinaryReader br)
        {
            game_title = br.ReadString();
            version_id = br.ReadInt32();

            int length = br.ReadInt32();
            party_members = new int[length];
            for (int i = 0; i < length; i++)
            {
                party_members[i] = br.ReadInt32();
            }
            length = br.ReadInt32();
            elements = new string[length];
            for (int i = 0; i < length; i++)
            {
                elements[i] = br.ReadString();
            }
            length = br.ReadInt32();
            switches = new string[length];
            for (int i = 0; i < length; i++)
            {
                switches[i] = br.ReadString();
            }
            length = br.ReadInt32();
            variables = new string[length];
            for (int i = 0; i < length; i++)
            {
                variables[i] = br.ReadString();
            }


            boat = new Vehicle(br);
            ship = new Vehicle(br);
            airship = new Vehicle(br);

            title_bgm = new BGM(br);
            battle_bgm = new BGM(br);
            battle_end_me = new ME(br);
            gameover_me = new ME(br);

            length = br.ReadInt32();
            sounds = new AudioFile[length];
            for (int i = 0; i < length; i++)
            {
                sounds[i] = new AudioFile(br);
            }

            test_troop_id = br.ReadInt32();
            start_map_id = br.ReadInt32();
            start_x = br.ReadInt32();
            start_y = br.ReadInt32();

            terms = new Terms(br);

            battler_name = br.ReadString();
            battler_hue = br.ReadInt32();
            edit_map_id = br.ReadInt32();
        }

        public void binary_write(BinaryWriter bw)
        {
            int length = 0;
            bw.Write(game_title);
            bw.Write(version_id);

            length = party_members.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
            {
                bw.Write(party_members[i]);
            }
            length = elements.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
            {
                bw.Write(elements[i] ?? "");
            }
            length = switches.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
            {
                bw.Write(switches[i] ?? "");
            }
            length = variables.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
            {
                bw.Write(variables[i] ?? "");
            }


            boat.binary_write(bw);
            ship.binary_write(bw);
            airship.binary_write(bw);

            title_bgm.binary_write(bw);
            battle_bgm.binary_write(bw);
            battle_end_me.binary_write(bw);
            gameover_me.binary_write(bw);

            length = sounds.Length;
            bw.Write(length);
            for (int i = 0; i < sounds.Length; i++)
            {
                if (sounds[i] == null) AudioFile.WriteEmpty(bw);
                else sounds[i].binary_write(bw);
            }

            bw.Write(test_troop_id);
            bw.Write(start_map_id);
            bw.Write(start_x);
            bw.Write(start_y);

            terms.binary_write(bw);

            bw.Write(battler_name);
            bw.Write(battler_hue);
            bw.Write(edit_map_id);
        }
    }
}
