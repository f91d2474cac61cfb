/*
 * Shifts the hue of textures. ModifyHue makes a render target the size of the source and fills it
 * through ModifyHue_Cpu2. ModifyHue_Cpu2 builds one 3x3 colour matrix from the constants M1, M2
 * and M3, weighted by the cosine and sine of the angle, and applies it to every packed pixel.
 * ModifyHue_Cpu is a second path: it converts each pixel to hue, saturation and value, caches that
 * per texture, adds the delta and converts back. If any step in ModifyHue throws, GetData is
 * marked unsupported and later calls return the source texture unchanged.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;

namespace RPG
{
    /// <summary>
    /// Immutable triple; RGBtoHSV stores hue, saturation and value in X, Y and Z.
    /// </summary>
    public struct vec3
    {
        public readonly Single X, Y, Z;

        public vec3(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }
    }

    /// <summary>
    /// Immutable 3x3 matrix in which aRC holds row R, column C.
    /// </summary>
    public struct mat3
    {
        public readonly Single a11, a12, a13, a21, a22, a23, a31, a32, a33;

        public mat3(Single a11, Single a12, Single a13, Single a21, Single a22, Single a23, Single a31, Single a32, Single a33)
        {
            this.a11 = a11; this.a12 = a12; this.a13 = a13; this.a21 = a21; this.a22 = a22; this.a23 = a23; this.a31 = a31; this.a32 = a32; this.a33 = a33;
        }

        /// <summary>
        /// Element-by-element sum, used to add the three weighted parts of the hue matrix.
        /// </summary>
        public static mat3 operator +(mat3 a, mat3 b)
        {
            return new mat3(a.a11 + b.a11, a.a12 + b.a12, a.a13 + b.a13,
                            a.a21 + b.a21, a.a22 + b.a22, a.a23 + b.a23,
                            a.a31 + b.a31, a.a32 + b.a32, a.a33 + b.a33);
        }

        public mat3 Multiply(Single rhs)
        {
            return new mat3(this.a11 * rhs, this.a12 * rhs, this.a13 * rhs,
                            this.a21 * rhs, this.a22 * rhs, this.a23 * rhs,
                            this.a31 * rhs, this.a32 * rhs, this.a33 * rhs);
        }
        /// <summary>
        /// Ordinary matrix times column vector: each output is one row dotted with rhs.
        /// </summary>
        public vec3 Multiply(vec3 rhs)
        {
            return new vec3(a11 * rhs.X + a12 * rhs.Y + a13 * rhs.Z,
                            a21 * rhs.X + a22 * rhs.Y + a23 * rhs.Z,
                            a31 * rhs.X + a32 * rhs.Y + a33 * rhs.Z);
        }
        /// <summary>
        /// Pixels are packed with b at bits 16-23 and r at bits 0-7. The matrix rows weigh r, g and
        /// b, and its columns give the output r, g and b.
        /// </summary>
        internal uint PreMultiply(uint packed_color)
        {
            // Pixels with alpha below 0.25, i.e. an alpha byte of 63 or less, come out as fully
            // transparent black.
            Single a = (byte)(packed_color >> 24) / 255f;
            if(a < 0.25f)
            {
                return 0x0;
            }
            byte b = (byte)(packed_color >> 16);
            byte g = (byte)(packed_color >> 8);
            byte r = (byte)(packed_color);

            return 
                clamp((this.a13 * r) + (this.a23 * g) + (this.a33 * b)) << 16 |
                clamp((this.a12 * r) + (this.a22 * g) + (this.a32 * b)) << 8 | 
                clamp((this.a11 * r) + (this.a21 * g) + (this.a31 * b))
                | clamp(a * 255f) << 24;
		}

        /// <summary>
        /// The int cast truncates toward zero. Casting to uint turns negatives into huge values, so
        /// one compare accepts 0 to 255; e.g. 300 gives 255, -5 gives 0 and 12.9 gives 12.
        /// </summary>
        private uint clamp(Single f)
        {
            int i = (int)f;
            if((uint)i <= 0xff)
            {
                return (uint)i;
            }
            if (i >= 0)
            {
                return 0xff;
            }
            return 0x0;
        }

        /// <summary>
        /// Standard product of this matrix times rhs, entry by entry.
        /// </summary>
        public mat3 Multiply(mat3 rhs)
        {
            return new mat3(this.a11 * rhs.a11 + this.a12 * rhs.a21 + this.a13 * rhs.a31,
                            this.a11 * rhs.a12 + this.a12 * rhs.a22 + this.a13 * rhs.a32,
                            this.a11 * rhs.a13 + this.a12 * rhs.a23 + this.a13 * rhs.a33,
                            this.a21 * rhs.a11 + this.a22 * rhs.a21 + this.a23 * rhs.a31,
                            this.a21 * rhs.a12 + this.a22 * rhs.a22 + this.a23 * rhs.a32,
                            this.a21 * rhs.a13 + this.a22 * rhs.a23 + this.a23 * rhs.a33,
                            this.a31 * rhs.a11 + this.a32 * rhs.a21 + this.a33 * rhs.a31,
                            this.a31 * rhs.a12 + this.a32 * rhs.a22 + this.a33 * rhs.a32,
                            this.a31 * rhs.a13 + this.a32 * rhs.a23 + this.a33 * rhs.a33);
        }
    }

    public static class ImageTools
    {
        /// <summary>
        /// At delta 0, cos is 1 and sin is 0, so the matrix is M1 + M2. Its diagonal sums to 1 and
        /// its other entries to 0, giving the identity, which leaves colours as they were.
        /// </summary>
        private static mat3 M1 = new mat3(0.213f, 0.213f, 0.213f, 0.715f, 0.715f, 0.715f, 0.072f, 0.072f, 0.072f);
        private static mat3 M2 = new mat3(0.787f, -0.213f, -0.213f, -0.715f, 0.285f, -0.715f, -0.072f, -0.072f, 0.928f);
        private static mat3 M3 = new mat3(-0.213f, 0.143f, -0.787f, -0.715f, 0.14f, 0.715f, 0.928f, -0.283f, 0.072f);

        /// <summary>
        /// Set false for the rest of the run by the first failure in ModifyHue.
        /// </summary>
        public static bool isTextureGetDataSupported = true;
        public const bool isTextureSetDataSupported = true;
        public static bool isModifyHueSupported
        {
            get
            {
                return ImageTools.isTextureGetDataSupported;
            }
        }

        /// <summary>
        /// On any exception the caller gets back the same texture it passed in, so the result alone
        /// does not show whether the hue changed.
        /// </summary>
        public static Texture2D ModifyHue(int delta, Texture2D immagine)
        {
            if (!isModifyHueSupported)
            {
                return immagine;
            }
            try
            {
                // Same size as the source, which ModifyHue_Cpu2 relies on when it writes the whole
                // pixel array back.
                RenderTarget2D output = new RenderTarget2D(Cache.Device, immagine.Width, immagine.Height, false,
                SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.PreserveContents);
                ModifyHue_Cpu2(delta, immagine, ref output);
                return output;
            } catch
            {
                ImageTools.isTextureGetDataSupported = false;
                return immagine;
            }
        }

        /// <summary>
        /// Caches for ModifyHue_Cpu, keyed by texture: the HSV of each pixel, and a colour array
        /// reused as its output buffer. Entries are added once per texture, and nothing here
        /// removes them.
        /// </summary>
        private static System.Collections.Generic.Dictionary<Texture2D, vec3[]> tex2HSVmap = 
            new System.Collections.Generic.Dictionary<Texture2D, vec3[]>();
        private static System.Collections.Generic.Dictionary<Texture2D, Color[]> tex2emptydata = 
            new System.Collections.Generic.Dictionary<Texture2D, Color[]>();

		public static void init()
		{
		}

        private static void SetTransform(Effect effect, int Width, int Height)
        {
            /*
             * this basically makes it so the output texture is equal to the input texture.
             * */
            EffectParameter matrixParam = effect.Parameters["MatrixTransform"];

            Matrix view = Matrix.Identity;

            Matrix projection;
            // Maps pixel coordinates to clip space with y growing downward. M11 is 2/Width and M22
            // is -2/Height, so the two shifts move the image half a pixel left and up, lining
            // texel centres up with pixel centres.
            Matrix.CreateOrthographicOffCenter(0, Width, Height, 0, 0, 1, out projection);
            projection.M41 += -0.5f * projection.M11;
            projection.M42 += -0.5f * projection.M22;

            Matrix transform;
            Matrix.Multiply(ref view, ref projection, out transform);

            matrixParam.SetValue(transform);
        }

        public static void ModifyHue_Cpu2(int delta, Texture2D immagine, ref RenderTarget2D output)
        {
            // A positive delta turns red toward green, as in ModifyHue_Cpu.
            Single rot = MathHelper.ToRadians(delta);
            // delta is in degrees. Entry by entry this is M1 + cos·M2 + sin·M3; e.g. delta 180
            // gives M1 - M2.
            mat3 mat = M1 + (M2.Multiply((Single)Math.Cos(rot))) + (M3.Multiply((Single)Math.Sin(rot)));

            // Reading a Color texture as uints puts red in the low byte and alpha in the high
            // byte, which matches what PreMultiply expects.
            uint[] pixels = new uint[immagine.Width * immagine.Height];
            immagine.GetData(pixels);

            for(int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = mat.PreMultiply(pixels[i]);
            }

            output.SetData(pixels);
        }

        public static void ModifyHue_Cpu(int delta, Texture2D immagine, ref RenderTarget2D output)
        {
            vec3[] HSVmap;
            Color[] colors;
            // The first call for a texture reads its pixels and converts them once. Later calls
            // work from the cached HSV, not from the texture's current pixels.
            if (!tex2HSVmap.ContainsKey(immagine))
            {
                colors = new Color[immagine.Width * immagine.Height];
                HSVmap = new vec3[immagine.Width * immagine.Height];
                immagine.GetData(colors);
                for (int i = 0; i < colors.Length; ++i)
                {
                    var c = colors[i];
                    HSVmap[i] = RGBtoHSV(ref c);
                }
                tex2HSVmap.Add(immagine, HSVmap);
                tex2emptydata.Add(immagine, colors);
            } else
            {
                HSVmap = tex2HSVmap[immagine];
                colors = tex2emptydata[immagine];
            }
            

            for (int i = 0; i < HSVmap.Length; i++)
            {
                // Hue is not wrapped here. HSVtoRGB wraps the sector index into 0..5 after dividing
                // by 60, so a negative hue works too.
                var hsv = new vec3(HSVmap[i].X + delta, HSVmap[i].Y, HSVmap[i].Z);
                
                var cb = HSVtoRGB(hsv);

                // The cached colour array is overwritten in place on each call. Only its alpha is
                // read back, and alpha is copied through unchanged, so the next call still sees
                // the source alpha.
                colors[i] = new Color(cb[0], cb[1], cb[2], colors[i].A / 255f);
            }

            output.SetData(colors);
        }

        private static Single[] HSVtoRGB(vec3 HSV)
        {
            // Hue is split into six 60-degree sectors, and the double modulo keeps negatives in
            // range. For example, hue -30 floors to -1, which maps to sector 5, and f = -0.5 -
            // (-1) = 0.5.
            int hue_index = ((int)Math.Floor(HSV.X / 60) % 6 + 6) % 6;
            Single f = (HSV.X / 60) - (Single)Math.Floor(HSV.X / 60);
            // p, q and t are the sector's low, falling and rising channel values, built from value
            // and saturation.
            Single p = HSV.Z * (1 - HSV.Y);
            Single q = HSV.Z * (1 - f * HSV.Y);
            Single t = HSV.Z * (1 - (1 - f) * HSV.Y);
            switch (hue_index)
            {
                case 0:
                    return new Single[] { HSV.Z, t, p };
                case 1:
                    return new Single[] { q, HSV.Z, p };
                case 2:
                    return new Single[] { p, HSV.Z, t };
                case 3:
                    return new Single[] { p, q, HSV.Z };
                case 4:
                    return new Single[] { t, p, HSV.Z };
                case 5:
                default:
                    return new Single[] { HSV.Z, p, q };
            }
        }

        /// <summary>
        /// Returns hue in degrees, with saturation and value from 0 to 1.
        /// </summary>
        private static vec3 RGBtoHSV(ref Color color)
        {
            Single r = color.R / 255f;
            Single g = color.G / 255f;
            Single b = color.B / 255f;

            Single max = Math.Max(Math.Max(r, g), b);
            Single min = Math.Min(Math.Min(r, g), b);
            Single delta = max - min;

            Single hue;
            // Greys have max equal to min, so their hue is set to 0 instead of dividing by zero.
            if (delta < 1e-19)
            {
                hue = 0;
            }
            else if (r == max)
            {
                // Red is checked first, so ties between channels take the red formula. The +360
                // and % 360 bring a negative result into 0 to 360, while the green and blue
                // branches give 60 to 180 and 180 to 300. For example, pure green (0,1,0) gives
                // 60*(0-0)/1+120 = 120.
                hue = (60 * (g - b) / delta + 360) % 360;
            }
            else if (g == max)
            {
                hue = (60 * (b - r) / delta + 120);
            }
            else
            {
                hue = (60 * (r - g) / delta + 240);
            }

            Single saturation;
            if (max == 0)
            { //avoid div by 0
                saturation = 0;
            }
            else
            {
                // Equal to (max - min) / max, e.g. max 0.8 and min 0.2 give 0.75.
                saturation = 1 - (min / max);
            }

            Single value = max;
            if (float.IsNaN(hue))
            { //sometimes dealing with grayscale, which has delta of 0,
              //sometimes as well in slightly alpha'ed colors
                hue = 0;
            }
            return new vec3(hue, saturation, value);
        }
    }
}
