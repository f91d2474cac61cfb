/*
 * Describes one status effect with its display strings, stat changes, release rules and slip
 * damage, and reads or writes it as a flat binary record. binary_read and binary_write must keep
 * the same field order, and that order differs from the order in which the fields are declared.
 */
using System.IO;

namespace RPG
{
	[Android.Runtime.Preserve(AllMembers = true)]
	public class State : IBinarizable

	{
		public int id;
		public int icon_index;

		public int restriction;

		public int[]			   parameters;
		public int				   parameter_change;
		public bool				   nonresistance;
		public bool				   offset_by_opposite;
		public bool				   slip_damage;
		public bool				   reduce_hit_ratio;
		public bool				   release_by_damage;
		public int				   hold_turn;
		public int				   auto_release_prob;
		public string name = "";
		public int				   priority = 5;
		public string loc_name = "";
		public bool battle_only = true;
		public int[]			   element_set;
		public int[]			   state_set;
		public string message1 = "";
		public string message2 = "";
		public string message3 = "";
		public string message4 = "";
		public string			   note = "";
		public int slip_damage_ratio, slip_damage_fixed, slip_damage_ratio_mp, slip_damage_fixed_mp;
		public int particle_id, particle_generator_id;

		/// <summary>
		/// Reads a count, then for each slot a presence flag. A false flag leaves that slot null,
		/// and no record follows it.
		/// </summary>
		public static State[] LoadArray(BinaryReader br)
		{
			var count = br.ReadInt32();
			var result = new State[count];
			for (int i = 0; i < count; i++)
			{
				if (br.ReadBoolean())
					result[i] = new State(br);
			}
			return result;
		}

		public State() { }
		public State(BinaryReader br) { this.binary_read(br); }

		/// <summary>
		/// Strings use the length-prefixed BinaryReader form, and each int array is a count
		/// followed by that many Int32 values.
		/// </summary>
		public void binary_read(BinaryReader br)
		{
			id = br.ReadInt32();
			name = br.ReadString();
			icon_index = br.ReadInt32();
			restriction = br.ReadInt32();
			priority = br.ReadInt32();
			loc_name = br.ReadString();
			var parameterCount = br.ReadInt32();
			parameters = new int[parameterCount];
			for (int i = 0; i < parameterCount; i++)
				parameters[i] = br.ReadInt32();
			parameter_change = br.ReadInt32();
			nonresistance = br.ReadBoolean();
			offset_by_opposite = br.ReadBoolean();
			slip_damage = br.ReadBoolean();
			reduce_hit_ratio = br.ReadBoolean();
			// In the stream, battle_only sits between reduce_hit_ratio and release_by_damage.
			battle_only = br.ReadBoolean();
			release_by_damage = br.ReadBoolean();
			hold_turn = br.ReadInt32();
			auto_release_prob = br.ReadInt32();
			message1 = br.ReadString();
			message2 = br.ReadString();
			message3 = br.ReadString();
			message4 = br.ReadString();
			var elementCount = br.ReadInt32();
			element_set = new int[elementCount];
			for (int i = 0; i < elementCount; i++)
				element_set[i] = br.ReadInt32();
			var stateCount = br.ReadInt32();
			state_set = new int[stateCount];
			for (int i = 0; i < stateCount; i++)
				state_set[i] = br.ReadInt32();
			note = br.ReadString();
			slip_damage_ratio = br.ReadInt32();
			slip_damage_fixed = br.ReadInt32();
			slip_damage_ratio_mp = br.ReadInt32();
			slip_damage_fixed_mp = br.ReadInt32();
			particle_id = br.ReadInt32();
			particle_generator_id = br.ReadInt32();
		}
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(id);
			bw.Write(name);
			bw.Write(icon_index);
			bw.Write(restriction);
			bw.Write(priority);
			bw.Write(loc_name);
			// parameters, element_set and state_set must be non-null here, since their lengths are
			// written first.
			bw.Write(parameters.Length);
			for (int i = 0; i < parameters.Length; i++)
				bw.Write(parameters[i]);
			bw.Write(parameter_change);
			bw.Write(nonresistance);
			bw.Write(offset_by_opposite);
			bw.Write(slip_damage);
			bw.Write(reduce_hit_ratio);
			bw.Write(battle_only);
			bw.Write(release_by_damage);
			bw.Write(hold_turn);
			bw.Write(auto_release_prob);
			bw.Write(message1);
			bw.Write(message2);
			bw.Write(message3);
			bw.Write(message4);
			bw.Write(element_set.Length);
			foreach (var i in element_set)
				bw.Write(i);
			bw.Write(state_set.Length);
			foreach (var i in state_set)
				bw.Write(i);
			bw.Write(note);
			bw.Write(slip_damage_ratio);
			bw.Write(slip_damage_fixed);
			bw.Write(slip_damage_ratio_mp);
			bw.Write(slip_damage_fixed_mp);
			bw.Write(particle_id);
			bw.Write(particle_generator_id);
		}
	}
}
