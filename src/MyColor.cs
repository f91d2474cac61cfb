/*
 * A mutable RGBA color of four floats that default to 1 each. It is stored in a stream as red,
 * green, blue and alpha singles, in that order.
 */
using System;

namespace RPG
{
    [Serializable]
    [Android.Runtime.Preserve(AllMembers = true)]
    public class MyColor
    {
        public MyColor() { }
        public MyColor(float red, float green, float blue, float alpha)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
            this.alpha = alpha;
        }
        public MyColor(System.IO.BinaryReader br)
        {
            this.red = br.ReadSingle();
            this.green = br.ReadSingle();
            this.blue = br.ReadSingle();
            this.alpha = br.ReadSingle();
        }
        public float red = 1;
        public float green = 1;
        public float blue = 1;
        public float alpha = 1;

        /// <summary>
        /// Each read of Clone returns a new MyColor with the same four values, so changing the copy
        /// leaves this one unchanged.
        /// </summary>
        public MyColor Clone { get { return new MyColor(this.red, this.green, this.blue, this.alpha); } }
        public void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(this.red);
            bw.Write(this.green);
            bw.Write(this.blue);
            bw.Write(this.alpha);
        }
    }
}
