/*
 * Holds a four-channel tone of red, green, blue and gray values and turns it into a normalized
 * Vector4, a pair of additive and subtractive colors, or a per-channel multiplier. binary_write
 * and binary_read share a fixed order of four floats, so the two must change together.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;

namespace RPG
{
	[Serializable]

	[Android.Runtime.Preserve(AllMembers=true)]
	public class MyTone : IBinarizable
	{
		/// <summary>
		/// The field order here must match binary_read.
		/// </summary>
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(red);
			bw.Write(green);
			bw.Write(blue);
			bw.Write(gray);
		}

		public float red = 1.0f;
		public float green = 1.0f;
		public float blue = 1.0f;
		public float gray = 1.0f;

		public MyTone() { }

		public MyTone(float red, float green, float blue, float gray)
		{
			this.red = red;
			this.green = green;
			this.blue = blue;
			this.gray = gray;
		}
		public MyTone(BinaryReader br) { binary_read(br); }
		public void binary_read(BinaryReader br)
		{
			red = br.ReadSingle();
			green = br.ReadSingle();
			blue = br.ReadSingle();
			gray = br.ReadSingle();
		}

		/// <summary>
		/// Only an object whose runtime type is exactly MyTone can be equal, so a subclass instance
		/// compares unequal, and all four floats must match exactly.
		/// </summary>
		public override bool Equals(object target)
		{
			if (target.GetType() == typeof(MyTone))
			{
				var t = (MyTone)target;
				return t.red == this.red &&
					t.green == this.green &&
					t.blue == this.blue &&
					t.gray == this.gray;
			}
			return false;
		}

		public void copy(MyTone tone)
		{
			this.blue = tone.blue;
			this.red = tone.red;
			this.gray = tone.gray;
			this.green = tone.green;
		}

		public bool isDefault
		{
			get
			{
				if (red != 0.0) return false;
				if (green != 0.0) return false;
				if (blue != 0.0) return false;
				if (gray != 0.0) return false;
				return true;
			}
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public Vector4 ToVector4()
		{
			return new Vector4(red, green, blue, gray) / 255f;
		}

		/// <summary>
		/// Positive channels go to colorPlus and negated negative ones to colorMinus, each scaled
		/// by 1/255, and gray is not used. Red 51 with blue -102 gives colorPlus red 51 and
		/// colorMinus blue 102.
		/// </summary>
		public void toColors(out Color colorPlus, out Color colorMinus)
		{
			colorPlus = new Color(
				red > 0 ? red / 255f : 0,
				green > 0 ? green / 255f : 0,
				blue > 0 ? blue / 255f : 0,
				0);
			// A side whose channels are all zero keeps alpha 0.
			if(colorPlus.ToVector3().Length()>0)
				colorPlus.A = 255;
			colorMinus = new Color(
				red < 0 ? -red / 255f : 0,
				green < 0 ? -green / 255f : 0,
				blue < 0 ? -blue / 255f : 0,
				0);
			if (colorMinus.ToVector3().Length() > 0)
				colorMinus.A = 255;
		}

		/// <summary>
		/// Builds an RGB multiplier led by the largest channel, and W stays 1 while gray is unused.
		/// If the largest is non-negative it stays 1 and the others fall by their gap over 256: red
		/// 64, green 0, blue 32 gives (1, 0.75, 0.875, 1). If it is negative, each channel becomes
		/// 1 + value/256. A tie for largest falls through to the green or blue branch.
		/// </summary>
		public Vector4 toAlphaMultiplyColor()
		{
			Vector4 color = Vector4.One;
			if (red == green && red == blue)
				// (red == green == blue) is grey scale
				if (red > 0)
					return color;
				else
				{
					color.X = (1f + red / 256f);
					color.Y = (1f + red / 256f);
					color.Z = (1f + red / 256f);
				}
			else if (red > green && red > blue)
				if (red < 0)
				{
					color.X = (1f + red / 256f);
					color.Y = (1f + green / 256f);
					color.Z = (1f + blue / 256f);
				}
				else
				{
					color.X = 1f;
					color.Y = (1f - (red - green) / 256f);
					color.Z = (1f - (red - blue) / 256f);
				}
			else if (green > blue)
				if (green < 0)
				{
					color.X = (1f + red / 256f);
					color.Y = (1f + green / 256f);
					color.Z = (1f + blue / 256f);
				}
				else
				{
					color.X = (1f - (green - red) / 256f);
					color.Y = 1f;
					color.Z = (1f - (green - blue) / 256f);
				}
			else
				if (blue < 0)
			{
				color.X = (1f + red / 256f);
				color.Y = (1f + green / 256f);
				color.Z = (1f + blue / 256f);
			}
			else
			{
				color.X = (1f - (blue - red) / 256f);
				color.Y = (1f - (blue - green) / 256f);
				color.Z = 1f;
			}
			return color;
		}
	}
}
