/*
 * Event, its Page and the page's Condition each read themselves in a BinaryReader constructor and
 * write themselves with binary_write in the same field order. An event is written as id, name, x,
 * y and a page count; each page as its condition, a command count and the commands.
 * DigestParameters on a page passes down to each of its commands.
 */
using System.IO;

namespace RPG
{
	/// <summary>
	/// A map event at x, y with its pages.
	/// </summary>
	public class Event
	{
		public int id;
		public string name = "";
		public int x;
		public int y;
		public Page[] pages = new Page[0];

		public Event() { }
		public Event(BinaryReader br)
		{
			id = br.ReadInt32();
			name = br.ReadString();
			x = br.ReadInt32();
			y = br.ReadInt32();
			// The stored count sizes the array and drives the loop, so a count of zero leaves an
			// empty page array.
			var count = br.ReadInt32();
			pages = new Page[count];
			for (int i = 0; i < count; i++)
				pages[i] = new Page(br);
		}
		internal void binary_write(BinaryWriter bw)
		{
			bw.Write(id);
			bw.Write(name);
			bw.Write(x);
			bw.Write(y);
			bw.Write(pages.Length);
			for (int i = 0; i < pages.Length; i++)
				pages[i].binary_write(bw);
		}

		public class Page
		{
			public class Condition
			{
				public bool switch1_valid;
				public bool switch2_valid;
				public bool self_switch_valid;
				public int switch1_id = 1;
				public int switch2_id = 1;
				/// <summary>
				/// 'A' to 'D'.
				/// </summary>
				public char self_switch_ch = 'A';
				public Condition() { }
				public Condition(BinaryReader br)
				{
					switch1_valid = br.ReadBoolean();
					switch2_valid = br.ReadBoolean();
					self_switch_valid = br.ReadBoolean();
					switch1_id = br.ReadInt32();
					switch2_id = br.ReadInt32();
					// By default BinaryReader reads a char as one UTF-8 character, which matches
					// what BinaryWriter.Write(char) writes.
					self_switch_ch = br.ReadChar();
				}
				internal void binary_write(BinaryWriter bw)
				{
					bw.Write(switch1_valid);
					bw.Write(switch2_valid);
					bw.Write(self_switch_valid);
					bw.Write(switch1_id);
					bw.Write(switch2_id);
					bw.Write(self_switch_ch);
				}
			}
			public Condition condition = new Condition();
			public EventCommand[] list = new EventCommand[0];
			public Page() { }
			public Page(BinaryReader br)
			{
				condition = new Condition(br);
				var length = br.ReadInt32();
				list = new EventCommand[length];
				for (int i = 0; i < length; i++)
					list[i] = new EventCommand(br);
			}
			internal void binary_write(BinaryWriter bw)
			{
				condition.binary_write(bw);
				bw.Write(list.Length);
				for (int i = 0; i < list.Length; i++)
					list[i].binary_write(bw);
			}
			public void DigestParameters()
			{
				foreach (var item in list)
					item.DigestParameters();
			}
		}
	}
}
