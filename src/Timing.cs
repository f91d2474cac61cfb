/*
 * Stores one timing entry made of a frame number, a sound effect, and a flash scope, color and
 * duration. These are serialized in that field order, with the SE and the color writing
 * themselves.
 */
namespace RPG
{
    public class Timing
    {
        public Timing() { }
        public int frame;
        /// <summary>
        /// The parameterless constructor leaves this null, and binary_write calls into it, so it
        /// must be set before writing.
        /// </summary>
        public SE SE;
        public int flash_scope;
        public MyColor flash_color = new MyColor(255, 255, 255, 255);
        public int flash_duration = 5;

        public Timing(System.IO.BinaryReader br)
        {
            this.frame = br.ReadInt32();
            this.SE = new SE(br);
            this.flash_scope = br.ReadInt32();
            this.flash_color = new MyColor(br);
            this.flash_duration = br.ReadInt32();
        }
        internal void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(this.frame);
            this.SE.binary_write(bw);
            bw.Write(this.flash_scope);
            this.flash_color.binary_write(bw);
            bw.Write(this.flash_duration);
        }
    }
}
