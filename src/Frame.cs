/*
 * Holds one frame's cell count and cell table, serialized as an Int32 followed by the table's own
 * binary form.
 */
namespace RPG
{
    public class Frame
    {
        public Frame() { }
        public int cell_max;
        public Table cell_data = new Table(0, 0);

        public Frame(System.IO.BinaryReader br)
        {
            this.cell_max = br.ReadInt32();
            this.cell_data = new Table(br);
        }

        internal void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(this.cell_max);
            this.cell_data.binary_write(bw);
        }
    }
}
