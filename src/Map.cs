using System;
using System.IO;

namespace RPG
{
	/// <summary>
	/// A map: its tiles as a width x height x 3 ShortTable, and its events.
	/// </summary>
	public class Map : IBinarizable
	{
		public int width;
		public int height;
		public ShortTable data = new ShortTable(0, 0, 3);
		public Event[] events = new Event[0];

		public Map() { }
		/// <summary>
		/// A generated map whose ground tiles are numbered in order.
		/// </summary>
		public Map(int width, int height)
		{
			this.width = width;
			this.height = height;
			data = ShortTable.GenerateSerial(width, height);
		}
		/// <summary>
		/// A generated 16 x 512 map of random ground tiles, seeded with n, so one n always gives
		/// the same map.
		/// </summary>
		public Map(int n)
		{
			width = 16;
			height = 512;
			data = ShortTable.GenerateRandom(new Random(n), width, height);
		}

		public void binary_read(BinaryReader br)
		{
			width = br.ReadInt32();
			height = br.ReadInt32();
			data = new ShortTable(br);
			var count = br.ReadInt32();
			events = new Event[count];
			for (int i = 0; i < count; i++)
				events[i] = new Event(br);
		}
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(width);
			bw.Write(height);
			data.binary_write(bw);
			bw.Write(events.Length);
			for (int i = 0; i < events.Length; i++)
				events[i].binary_write(bw);
		}

		public void DigestParameters()
		{
			foreach (var e in events)
				foreach (var page in e.pages)
					page.DigestParameters();
		}
	}
}
