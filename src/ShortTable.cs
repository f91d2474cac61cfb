/*
 * Stores a three-dimensional grid of 16-bit values in one flat array, with x varying fastest. It
 * serializes the grid as the three sizes, an element count and then the values. The two generators
 * build width×height×3 grids filled with random or sequential numbers.
 */
using System;
using System.IO;

namespace RPG
{
	[Serializable]

	[Android.Runtime.Preserve(AllMembers=true)]
	public class ShortTable : IBinarizable
	{
		public int sizex;
		public int sizey;
		public int sizez;
		public short[] data = new short[0];

		public ShortTable() { }
		public ShortTable(int size) : this(size, 1, 1) { }
		public ShortTable(int sizex, int sizey) : this(sizex, sizey, 1) { }
		public ShortTable(int sizex, int sizey, int sizez)
		{
			data = new short[sizex * sizey * sizez];
			this.sizex = sizex;
			this.sizey = sizey;
			this.sizez = sizez;
		}
		public ShortTable(BinaryReader br) { binary_read(br); }
		/// <summary>
		/// The flat index is i + j*sizex + k*sizex*sizey. A coordinate at or past its size reads as
		/// -1, and a write to it is dropped.
		/// </summary>
		public short this[int i, int j, int k]
		{
			get
			{
				if (i < sizex && j < sizey && k < sizez)
					return data[i + j * sizex + k * sizex * sizey];
				return -1;
			}
			set
			{
				if (i < sizex && j < sizey && k < sizez)
					data[i + j * sizex + k * sizex * sizey] = value;
			}
		}
		/// <summary>
		/// Each short is written as a 32-bit integer, so the element encoding matches the int-based
		/// Table format, and binary_read casts each value back to short.
		/// </summary>
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(sizex);
			bw.Write(sizey);
			bw.Write(sizez);
			bw.Write(data.Length);
			for (int i = 0; i < data.Length; i++)
				bw.Write((int)data[i]);
		}
		public void binary_read(BinaryReader br)
		{
			sizex = br.ReadInt32();
			sizey = br.ReadInt32();
			sizez = br.ReadInt32();
			var length = br.ReadInt32();
			data = new short[length];
			for (int i = 0; i < length; i++)
				data[i] = (short)br.ReadInt32();
		}
		/// <summary>
		/// Only layer k = 0 is filled, with values from 0 to 5887, and layers 1 and 2 stay zero.
		/// </summary>
		internal static ShortTable GenerateRandom(Random rangen, int width, int height)
		{
			var table = new ShortTable(width * height * 3);
			table.sizex = width;
			table.sizey = height;
			table.sizez = 3;
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					for (int k = 0; k < 1; k++)
					{
						table[i, j, k] = (short)rangen.Next(5888);
					}
				}
			}
			return table;
		}
		internal static ShortTable GenerateSerial(int width, int height)
		{
			var table = new ShortTable(width * height * 3);
			table.sizex = width;
			table.sizey = height;
			table.sizez = 3;
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					for (int k = 0; k < 1; k++)
					{
						table[i, j, k] = (short)(i + j*width);
					}
				}
			}
			return table;
		}
		/// <summary>
		/// Scans the half-open box [min, max) on each axis and returns true at the first value the
		/// predicate accepts. It indexes data directly rather than through the indexer, so
		/// coordinates outside the array throw instead of yielding -1.
		/// </summary>
		public bool test(int xmin, int xmax, int ymin, int ymax, int zmin, int zmax, Predicate<short> predicate)
		{
			for (int i = xmin; i < xmax; i++)
				for (int j = ymin; j < ymax; j++)
					for (int k = zmin; k < zmax; k++)
						if (predicate(data[i + j * sizex + k * sizey * sizex])) return true;
			return false;
		}
	}
}
