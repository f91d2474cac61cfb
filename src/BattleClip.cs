/*
 * Holds a name and a list of module strings. It is built from a string array whose first entry is
 * the name, or read and written as binary through the IBinarizable methods.
 */
using System.IO;

namespace RPG {
	public class BattleClip : IBinarizable {
		public string   name = "";
		public string[] modules = new string[0];

		public BattleClip() {
		}
		public BattleClip(BinaryReader br) {
			binary_read(br);
		}

		public BattleClip(string[] data) {
			name = data[0];
			modules = new string[data.Length - 1];
			for(int i=1; i < data.Length; i++) {
				modules[i-1] = data[i];
			}
		}
		public void binary_write(BinaryWriter bw) {
			bw.Write(name);
			modules.binary_write(bw);
		}

		public void binary_read(BinaryReader br) {
			name    = br.ReadString();
            modules = BinaryExtensions.ReadArrayString(br);
		}
		/// <summary>
		/// Reads an Int32 count, then a Boolean for each slot; a false flag leaves that slot null
		/// and reads nothing more for it.
		/// </summary>
		public static BattleClip[] LoadArray(BinaryReader br) {
			int len   = br.ReadInt32();
			BattleClip[] array = new BattleClip[len];
			for(int i=0; i < len; i++) {
				bool notnull = br.ReadBoolean();
				if(!notnull) continue;
				array[i] = new BattleClip(br);
			}
			return array;
		}
		public override string ToString() {
			return name ?? base.ToString();
		}
	}
}
