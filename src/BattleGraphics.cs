/*
 * Holds battle layout offsets for one graphic: a name, pointer and face positions, a shadow centre
 * and a shadow scale. Instances come either from a row of text fields or from a binary stream, and
 * binary_write and binary_read use the same field order, so a written record reads back unchanged.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace RPG
{
	public class BattleGraphics : IBinarizable
	{
		public string name;
		public Point PointerPosition = Point.Zero;
		public Point FacePosition = new Point(15, 12);
		public Point ShadowCenter = new Point(-2, -5);
		public Vector2 ShadowScale = new Vector2(1, 1);

		public BattleGraphics() { }
		/// <summary>
		/// Expects at least five fields. An empty field keeps the default; any other field must be
		/// "a;b", e.g. "3;-4" gives Point(3, -4). The scale is parsed as invariant-culture floats,
		/// so "1.5;2" reads the same in every locale.
		/// </summary>
		public BattleGraphics(String[] data)
		{
			name = data[0];
			if (data[1] != "")
			{
				String[] arg = data[1].Split(';');
				PointerPosition = new Point(int.Parse(arg[0]), int.Parse(arg[1]));
			}
			if (data[2] != "")
			{
				String[] arg = data[2].Split(';');
				FacePosition = new Point(int.Parse(arg[0]), int.Parse(arg[1]));
			}
			if (data[3] != "")
			{
				String[] arg = data[3].Split(';');
				ShadowCenter = new Point(int.Parse(arg[0]), int.Parse(arg[1]));
			}
			if (data[4] != "")
			{
				String[] arg = data[4].Split(';');
				ShadowScale = new Vector2(float.Parse(arg[0], CultureInfo.InvariantCulture), float.Parse(arg[1], CultureInfo.InvariantCulture));
			}
		}

		public void binary_write(BinaryWriter bw)
		{
			bw.Write(name);
			bw.Write(PointerPosition.X);
			bw.Write(PointerPosition.Y);
			bw.Write(FacePosition.X);
			bw.Write(FacePosition.Y);
			bw.Write(ShadowCenter.X);
			bw.Write(ShadowCenter.Y);
			bw.Write(ShadowScale.X);
			bw.Write(ShadowScale.Y);
		}
		public void binary_read(BinaryReader br)
		{
			name = br.ReadString();
			int x = br.ReadInt32();
			int y = br.ReadInt32();
			PointerPosition = new Point(x, y);
			x = br.ReadInt32();
			y = br.ReadInt32();
			FacePosition = new Point(x, y);
			x = br.ReadInt32();
			y = br.ReadInt32();
			ShadowCenter = new Point(x, y);
			float x1 = br.ReadSingle();
			float y1 = br.ReadSingle();
			ShadowScale = new Vector2(x1, y1);
		}
	}
}
