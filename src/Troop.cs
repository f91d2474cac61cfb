/*
 * Defines a battle group of enemies. A Troop holds its Member placements and its Pages, and each
 * Page holds a Condition and a list of EventCommand. Every class writes its fields in the same
 * order its reader consumes them. A Troop record puts its members and pages after the id and name,
 * each list preceded by its count. DigestParameters passes from the troop to every page and on to
 * each command.
 */
using System.IO;

namespace RPG
{
	[System.Serializable]

	[Android.Runtime.Preserve(AllMembers=true)]
	public class Troop : IBinarizable
	{
		public int id;
		public string name = "";
		public Member[] members;
		public Page[] pages;

		/// <summary>
		/// Starts with one page slot, which holds null until it is assigned.
		/// </summary>
		public Troop()
		{
			pages = new Page[1];
		}

		public Troop(BinaryReader br) { binary_read(br); }
		public void binary_read(BinaryReader br)
		{
			id = br.ReadInt32();
			name = br.ReadString();
			var count = br.ReadInt32();
			members = new Member[count];
			for (int i = 0; i < count; i++)
				members[i] = new Member(br);
			count = br.ReadInt32();
			pages = new Page[count];
			for (int i = 0; i < count; i++)
				pages[i] = new Page(br);
		}
		public void DigestParameters()
		{
			foreach (var page in pages)
				page.DigestParameters();
		}
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(id);
			bw.Write(name);
			var count = members.Length;
			bw.Write(count);
			for (int i = 0; i < count; i++)
				members[i].binary_write(bw);
			count = pages.Length;
			bw.Write(count);
			for (int i = 0; i < count; i++)
				pages[i].binary_write(bw);
		}
		/// <summary>
		/// Unlike State.LoadArray, no presence flag precedes each record, so every slot is read as
		/// a full troop.
		/// </summary>
		public static Troop[] LoadArray(BinaryReader br)
		{
			var count = br.ReadInt32();
			var result = new Troop[count];
			for (int i = 0; i < count; i++)
				result[i] = new Troop(br);
			return result;
		}
	}

	[System.Serializable]
	public class Member
	{
		public int enemy_id = 1;
		public int x;
		public int y;
		public bool hidden;
		public bool immortal;
		public Member() { }
		/// <summary>
		/// Reads enemy_id, x and y as Int32 and then the two flags, and binary_write keeps this
		/// order.
		/// </summary>
		public Member(BinaryReader br)
		{
			enemy_id = br.ReadInt32();
			x = br.ReadInt32();
			y = br.ReadInt32();
			hidden = br.ReadBoolean();
			immortal = br.ReadBoolean();
		}
		internal void binary_write(BinaryWriter bw)
		{
			bw.Write(enemy_id);
			bw.Write(x);
			bw.Write(y);
			bw.Write(hidden);
			bw.Write(immortal);
		}
	}
	[System.Serializable]
	public class Page
	{
		[System.Serializable]
		public class Condition
		{
			public bool turn_ending;
			public bool turn_valid;
			public bool enemy_valid;
			public bool actor_valid;
			public bool switch_valid;
			public int turn_a;
			public int turn_b;
			public int enemy_index;
			public int enemy_hp = 50;
			public int actor_id = 1;
			public int actor_hp = 50;
			public int switch_id = 1;
			public Condition() { }
			/// <summary>
			/// Five Boolean flags come first, then seven Int32 values. enemy_hp, actor_id, actor_hp
			/// and switch_id keep their defaults only when a Condition is built without a reader.
			/// </summary>
			public Condition(BinaryReader br)
			{
				turn_ending = br.ReadBoolean();
				turn_valid = br.ReadBoolean();
				enemy_valid = br.ReadBoolean();
				actor_valid = br.ReadBoolean();
				switch_valid = br.ReadBoolean();
				turn_a = br.ReadInt32();
				turn_b = br.ReadInt32();
				enemy_index = br.ReadInt32();
				enemy_hp = br.ReadInt32();
				actor_id = br.ReadInt32();
				actor_hp = br.ReadInt32();
				switch_id = br.ReadInt32();
			}

			internal void binary_write(BinaryWriter bw)
			{
				bw.Write(turn_ending);
				bw.Write(turn_valid);
				bw.Write(enemy_valid);
				bw.Write(actor_valid);
				bw.Write(switch_valid);
				bw.Write(turn_a);
				bw.Write(turn_b);
				bw.Write(enemy_index);
				bw.Write(enemy_hp);
				bw.Write(actor_id);
				bw.Write(actor_hp);
				bw.Write(switch_id);
			}
		}
		public Condition condition = new Condition();
		public int span;
		public EventCommand[] list = new EventCommand[1];
		public Page() { }
		/// <summary>
		/// A page record is its condition, the span, then a command count followed by that many
		/// commands, each read by the EventCommand reader.
		/// </summary>
		public Page(BinaryReader br)
		{
			condition = new Condition(br);
			span = br.ReadInt32();
			var length = br.ReadInt32();
			list = new EventCommand[length];
			for (int i = 0; i < length; i++)
				list[i] = new EventCommand(br);
		}
		/// <summary>
		/// list must be non-null, and every entry is written, so each slot needs a command.
		/// </summary>
		internal void binary_write(BinaryWriter bw)
		{
			condition.binary_write(bw);
			bw.Write(span);
			var length = list.Length;
			bw.Write(length);
			for (int i = 0; i < length; i++)
				list[i].binary_write(bw);
		}
		
		public void DigestParameters()
		{
			foreach (var item in list)
				item.DigestParameters();
		}
	}


}
