/*
 * Holds a battler's name, eight integer stats each starting at 15, and a list of skill ids.
 */
using System.Collections.Generic;

namespace RPG
{
	public class NetBattler
	{
		public string name = "Test_Netbattler";
		public int mig = 15;
		public int luk = 15;
		public int cha = 15;
		public int ski = 15;
		public int hea = 15;
		public int cons = 15;
		public int rfx = 15;
		public int agi = 15;

		public List<int> skills_id;
	}
}
