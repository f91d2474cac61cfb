/*
 * Describes an animation record with its frames and timings and converts it to and from a binary
 * stream. Each nested array is stored as an Int32 count followed by that many elements, and each
 * element reads and writes itself through Frame or Timing. LoadArray reads a leading count and
 * then that many animations in sequence.
 */
namespace RPG
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class Animation : IBinarizable
    {
        public Animation() { }
        public int id;
        public string name = "";
        public string animation1_name = "";
        public int animation1_hue;
        public string animation2_name = "";
        public int animation2_hue;
        public int position = 1;
        public int frame_max = 1;
        /// <summary>
        /// A new Animation starts with one empty Frame and no timings; binary_read replaces both
        /// arrays with what the stream holds, which may be empty.
        /// </summary>
        public Frame[] frames = new Frame[] { new Frame() };
        public Timing[] timings = new Timing[0];

        public Animation(System.IO.BinaryReader br) { binary_read(br); }
        public void binary_read(System.IO.BinaryReader br)
        {
            this.id = br.ReadInt32();
            this.name = br.ReadString();
            this.animation1_name = br.ReadString();
            this.animation1_hue = br.ReadInt32();
            this.animation2_name = br.ReadString();
            this.animation2_hue = br.ReadInt32();
            this.position = br.ReadInt32();
            this.frame_max = br.ReadInt32();
            int c = br.ReadInt32();
            this.frames = new Frame[c];
            for (int i = 0; i < c; ++i)
                this.frames[i] = new Frame(br);
            c = br.ReadInt32();
            this.timings = new Timing[c];
            for (int i = 0; i < c; ++i)
                this.timings[i] = new Timing(br);
        }
        public void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(this.id);
            bw.Write(this.name);
            bw.Write(this.animation1_name);
            bw.Write(this.animation1_hue);
            bw.Write(this.animation2_name);
            bw.Write(this.animation2_hue);
            bw.Write(this.position);
            bw.Write(this.frame_max);
            // The count written is the actual array length, not frame_max, so the two values can
            // differ; reading relies only on this count.
            int c = frames.Length;
            bw.Write(c);
            for (int i = 0; i < c; ++i)
                frames[i].binary_write(bw);
            c = timings.Length;
            bw.Write(c);
            for (int i = 0; i < c; ++i)
                timings[i].binary_write(bw);
        }
        public static Animation[] LoadArray(System.IO.BinaryReader br)
        {
            int i = br.ReadInt32();
            Animation[] ret = new Animation[i];
            for (int j = 0; j < i; j++)
                ret[j] = new Animation(br);
            return ret;
        }
    }
}
