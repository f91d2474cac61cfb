using System;
using System.IO;

namespace RPG
{
	/// <summary>
	/// Common item record. The field order in binary_read and binary_write is the save format, and
	/// subclasses append their fields after it.
	/// </summary>
	public class BaseItem : IBinarizable
	{
		public int id;
		public String name = "";
		public String loc_name = "";
		public String loc_name_short = null;
		public int icon_index;
		public String description = "";
		public String note = "";

		#region Equipment database stuff
		/// <summary>
		/// If this item has high priority to be equipped.
		/// </summary>
		public int priority;
		public int kind;
		/// <summary>
		/// How many item grant to other equip
		/// </summary>
		public int tokens;
		public String category = "";
		#endregion

		public BaseItem()
		{
			id = 0;
			name = "";
			loc_name = "";
			icon_index = 0;
			description = "";
			note = "";
		}
		public BaseItem(BinaryReader br)
		{
			binary_read(br);
		}
		public virtual void binary_read(BinaryReader br)
		{
			id = br.ReadInt32();
			name = br.ReadString();
			loc_name = br.ReadString();
			// Only names longer than 20 characters get a short form, cut to 16. Otherwise
			// loc_name_short stays null.
			if (loc_name.Length > 20)
				loc_name_short = loc_name.LimitLength(16, true);
			icon_index = br.ReadInt32();
			description = br.ReadString();
			note = br.ReadString();
			kind = br.ReadInt32();
			priority = br.ReadInt32();
			tokens = br.ReadInt32();
			category = br.ReadString();
		}
		public virtual void binary_write(BinaryWriter bw)
		{
			bw.Write(id);
			bw.Write(name);
			bw.Write(loc_name);
			bw.Write(icon_index);
			bw.Write(description);
			bw.Write(note);
			bw.Write(kind);
			bw.Write(priority);
			bw.Write(tokens);
			bw.Write(category);
		}

		/// <summary>
		/// Weapons always use slot 0, and every other item uses kind+1, so kind 0 maps to slot 1.
		/// </summary>
		public int equip_slot
		{
			get
			{
				if (this is Weapon)
					return 0;
				return kind + 1;
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="RPG.BaseItem"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="RPG.BaseItem"/>.</returns>
		public override string ToString()
		{
			if (name.Length > 0)
				return String.Format("{1} :{0}", base.ToString(), loc_name);
			else
				return base.ToString();
		}
	}
	//********************************************************
	public class Equip : BaseItem, IBinarizable
	{
		/// <summary>
		/// Amount of money that this equip tradeins for.
		/// </summary>
		public int price;
		/// <summary>
		/// Maximum allowed enchants of stones you can put upon weapon
		/// </summary>
		public int enchant_slots;
		/// <summary>
		/// array of index which defines elements that are granted by this equip
		/// </summary>
		public int[] element_set;
		/// <summary>
		/// array of states of which every of these state is granted by this equip
		/// </summary>
		public Int32[] state_set;
		public int param_index;
		public int param_change;

		public Equip() : base() { }
		public Equip(BinaryReader br) : base(br) { }

		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);

			bw.Write(price);
			bw.Write(enchant_slots);
			bw.Write(param_index);
			bw.Write(param_change);

			// Each array is written with its length first. A null array throws here.
			int length = element_set.Length;
			bw.Write(length);
			for (int i = 0; i < length; i++)
			{
				bw.Write(element_set[i]);
			}

			length = state_set.Length;
			bw.Write(length);
			for (int i = 0; i < length; i++)
			{
				bw.Write(state_set[i]);
			}
		}

		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);

			price = br.ReadInt32();
			enchant_slots = br.ReadInt32();
			param_index = br.ReadInt32();
			param_change = br.ReadInt32();

			int length = br.ReadInt32();
			element_set = new int[length];
			for (int i = 0; i < length; i++)
			{
				element_set[i] = br.ReadInt32();
			}

			length = br.ReadInt32();
			state_set = new Int32[length];
			for (int i = 0; i < length; i++)
			{
				state_set[i] = br.ReadInt32();
			}
		}
	}
	//********************************************************
	public class Armor : Equip, IBinarizable
	{
		public Armor() : base() { }
		/// <summary>
		/// Goes through the base parameterless constructor and then reads, which has the same
		/// effect as the base(br) chain.
		/// </summary>
		public Armor(BinaryReader br) { binary_read(br); }
		/// <summary>
		/// Format: count, then a presence flag per slot. Absent slots stay null in the result.
		/// </summary>
		public static Armor[] LoadArray(BinaryReader br)
		{
			int length = br.ReadInt32();
			Armor[] ret = new Armor[length];
			for (int i = 0; i < length; i++)
			{
				if (br.ReadBoolean())
				{
					ret[i] = new Armor(br);
				}
			}
			return ret;
		}
	}
	//********************************************************
	public class Weapon : Equip, IBinarizable
	{
		public int animation_id;
		public String animation_effect = "Attack";
		public int ranged_bullet_icon;

		public Weapon() : base() { }
		public Weapon(BinaryReader br) { binary_read(br); }

		public override void binary_write(BinaryWriter bw)
		{
			base.binary_write(bw);

			bw.Write(animation_id);
			bw.Write(ranged_bullet_icon);

			// The string is written last, after the two ints, and binary_read must match this
			// order.
			bw.Write(animation_effect);
		}

		public override void binary_read(BinaryReader br)
		{
			base.binary_read(br);

			animation_id = br.ReadInt32();
			ranged_bullet_icon = br.ReadInt32();
			animation_effect = br.ReadString();
		}
		public static Weapon[] LoadArray(BinaryReader br)
		{
			int length = br.ReadInt32();
			Weapon[] ret = new Weapon[length];
			for (int i = 0; i < length; i++)
			{
				if (br.ReadBoolean())
				{
					ret[i] = new Weapon(br);
				}
			}
			return ret;
		}
	}
}
