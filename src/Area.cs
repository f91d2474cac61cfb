/*
 * Stores a rectangle on a map together with the encounter_list ints and writes or reads them as a
 * flat binary sequence. The rectangle is stored as four Int32 values in the order X, Y, Width,
 * Height. The list is stored as a count followed by its entries.
 */
using Microsoft.Xna.Framework;
using System.IO;

namespace RPG
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class Area : IBinarizable
    {
        public Area() { }
        public int id;
        public string name = "";
        public int map_id;
        public Rectangle rect = new Rectangle(0, 0, 0, 0);
        /// <summary>
        /// The parameterless constructor leaves this null, and binary_write dereferences it, so it
        /// must be assigned before writing.
        /// </summary>
        public int[] encounter_list;
        public int order;
        public int expected_level = 1;
        
        public void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(this.id);
            bw.Write(this.name);
            bw.Write(this.map_id);
            bw.Write(this.rect.X);
            bw.Write(this.rect.Y);
            bw.Write(this.rect.Width);
            bw.Write(this.rect.Height);
            bw.Write(this.encounter_list.Length);
            foreach (int x in this.encounter_list)
                bw.Write(x);
            bw.Write(this.order);
            bw.Write(this.expected_level);
        }
        public Area(System.IO.BinaryReader br) { binary_read(br); }
        public void binary_read(System.IO.BinaryReader br)
        {
            this.id = br.ReadInt32();
            this.name = br.ReadString();
            this.map_id = br.ReadInt32();
            // Rectangle is a struct held in a field, so setting its members below changes this
            // field directly.
            this.rect = new Rectangle();
            this.rect.X = br.ReadInt32();
            this.rect.Y = br.ReadInt32();
            this.rect.Width = br.ReadInt32();
            this.rect.Height = br.ReadInt32();
            int size = br.ReadInt32();
            this.encounter_list = new int[size];
            for (int i = 0; i < this.encounter_list.Length; i++)
                this.encounter_list[i] = br.ReadInt32();
            this.order = br.ReadInt32();
            this.expected_level = br.ReadInt32();
        }

        /// <summary>
        /// Reads an Int32 count, then that many areas; a negative count makes the array allocation
        /// throw.
        /// </summary>
        public static Area[] LoadArray(BinaryReader br)
        {
            int i = br.ReadInt32();
            Area[] ret = new Area[i];
            for (int j = 0; j < i; j++)
            {
                ret[j] = new Area(br);
            }
            return ret;
        }
    }
}
