/*
 * Holds an integer grid of up to three dimensions in a flat array, with x varying fastest, along
 * with its sizes. It can serialize itself, copy another table, or narrow itself to a ShortTable.
 * Unlike ShortTable, reading also accepts records whose element count was left out.
 */
using System;
using System.IO;

namespace RPG
{

	[Android.Runtime.Preserve(AllMembers = true)]
	public class Table : IBinarizable
	{
		public int sizex = 0;
		public int sizey = 0;
		public int sizez = 0;
		public int[] data = new int[0];

		public Table() { }
		public Table(int size)
		{
			this.data = new int[size];
			this.sizex = size;
			this.sizey = 1;
			this.sizez = 1;
		}
		public Table(int sizex, int sizey)
		{
			this.data = new int[sizex * sizey];
			this.sizex = sizex;
			this.sizey = sizey;
			this.sizez = 1;
		}
		/// <summary>
		/// Copies the sizes and values into a fresh array, so later writes to either table do not
		/// affect the other.
		/// </summary>
		public Table(Table table)
		{
			data = new int[table.sizex * table.sizey * table.sizez];
			sizex = table.sizex;
			sizey = table.sizey;
			sizez = table.sizez;
			table.data.CopyTo(data, 0);
		}
		/// <summary>
		/// For a 4×3×2 table, [1,2,1] maps to 1 + 2*4 + 1*12 = 21. A coordinate at or past its size
		/// reads -1, and a write there is ignored.
		/// </summary>
		public int this[int i, int j, int k]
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
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(sizex);
			bw.Write(sizey);
			bw.Write(sizez);
			bw.Write(data.Length);
			for (int i = 0; i < data.Length; i++)
				bw.Write(data[i]);
		}
		public Table(BinaryReader br) { binary_read(br); }
		public void binary_read(BinaryReader br)
		{
			sizex = br.ReadInt32();
			sizey = br.ReadInt32();
			sizez = br.ReadInt32();
			var length = br.ReadInt32();
			// If the int after the sizes does not equal sizex*sizey*sizez, it is taken as data[0]
			// of a record stored without a count. Sizes 2,2,1 followed by 7 give data[0] = 7, and
			// three more ints are then read.
			if (length != sizex * sizey * sizez)
			{
				var firstvalue = length;
				length = sizex * sizey * sizez;
				data = new int[length];
				data[0] = firstvalue;
				for (int i = 1; i < length; i++)
					data[i] = br.ReadInt32();
			}
			else
			{
				data = new int[length];
				for (int i = 0; i < length; i++)
					data[i] = br.ReadInt32();
			}
		}
		internal static Table GenerateRandom(Random rangen, int width, int height)
		{
			var table = new Table(width * height * 3);
			table.sizex = width;
			table.sizey = height;
			table.sizez = 3;
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					for (int k = 0; k < 1; k++)
					{
						table[i, j, k] = rangen.Next(5888);
					}
				}
			}
			return table;
		}
		internal static Table GenerateSerial(int width, int height)
		{
			var table = new Table(width * height * 3);
			table.sizex = width;
			table.sizey = height;
			table.sizez = 3;
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					for (int k = 0; k < 1; k++)
					{
						table[i, j, k] = i + j * width;
					}
				}
			}
			return table;
		}
		/// <summary>
		/// Each value is cast to short, so values outside the short range wrap.
		/// </summary>
		public ShortTable ToShortTable()
		{
			var result = new ShortTable(sizex, sizey, sizez);
			for (int i = 0; i < sizex; i++)
				for (int j = 0; j < sizey; j++)
					for (int k = 0; k < sizez; k++)
						result[i, j, k] = (short)this[i, j, k];
			return result;
		}
		/// <summary>
		/// Each value is followed by a comma, including the last, as in "[1,2,]".
		/// </summary>
		public override string ToString()
		{
			string result = "[";
			foreach (var i in data)
			{
				result += i.ToString() + ",";
			}
			result += "]";
			return result;
		}
	}
}
