using System;

namespace RPG
{
	/// <summary>
	/// Each effect owns one bit, so a skill can carry several at once; new members need an unused
	/// power of two.
	/// </summary>
	[Flags]
	public enum SkillSpecialEffect
	{
		None = 0,
		NoHate = 1,
		Hide = 2,
		Hunt = 4,
		Escape = 8,
		Counter = 0x10,
		Retarget = 0x20,
		Scan = 0x40,
		Mime = 0x80
	};

}
