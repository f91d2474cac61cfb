using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Text.RegularExpressions;

namespace RPG
{
	/// <summary>
	/// Registry of animation events and named battle clips, plus factory helpers that build timed
	/// events. init must run before Parse, since both lookups read the static dictionaries.
	/// </summary>
	public class Animations
	{
		public static Dictionary<string, AnimationEvent> DefElement;
		private const float dt = 1 / 60f;
		public static Dictionary<string, BattleClip> DefAanimation;

		/// <summary>
		/// Null entries in either array are skipped. A later entry with the same key replaces an
		/// earlier one, so the last definition wins.
		/// </summary>
		public static void init(AnimationEvent[] ae_input, BattleClip[] bc_input)
		{
			DefElement = new Dictionary<string, AnimationEvent>();
			for (int i = 0; i < ae_input.Length; i++)
			{
				if (ae_input[i] != null)
					DefElement[ae_input[i].keyname] = ae_input[i];
			}
			DefAanimation = new Dictionary<string, BattleClip>();
			for (int i = 0; i < bc_input.Length; i++)
			{
				if (bc_input[i] != null)
					DefAanimation[bc_input[i].name] = bc_input[i];
			}
		}

		/// <summary>
		/// A clip name may carry a parenthesised parameter list, e.g. "Slash(3;5)" looks up clip
		/// "Slash" with parameters [3, 5]. Throws KeyNotFoundException when the bare name is not
		/// registered.
		/// </summary>
		public static AnimatiOne Parse(string clipName)
		{
			string s_clipName = clipName;
			Match match = Regex.Match(s_clipName, @"\(([\d,\;]+)\)");
			// Everything from the opening parenthesis to the end of the name is cut off, so text
			// after the closing parenthesis is dropped too.
			if (match != null && match.Value.Length > 0)
				s_clipName = s_clipName.Remove(match.Index);

			BattleClip p = DefAanimation[s_clipName];
			AnimatiOne ret = new AnimatiOne(GetList(p));

			// Only ';' separates parameters. A ',' passes the regex but makes int.Parse throw,
			// e.g. "(1,2)".
			if (match != null && match.Groups.Count > 1 && match.Groups[1].Value.Length > 0)
				ret.parameters = match.Groups[1].Value.Split(';').Select(s => int.Parse(s)).ToArray();

			return ret;
		}

		/// <summary>
		/// Flattens a clip depth-first. Nested clip names expand in place, and element names add a
		/// fresh copy so the shared definition is never mutated. Clip names are checked before
		/// element names, so a clip shadows an element with the same key. A clip that includes
		/// itself recurses without end.
		/// </summary>
		private static List<AnimationEvent> GetList(BattleClip p)
		{
			List<AnimationEvent> ret = new List<AnimationEvent>();
			for (int i = 0; i < p.modules.Length; i++)
			{
				// Empty module names are skipped rather than reported as missing.
				if (p.modules[i].Length > 0)
					if (DefAanimation.ContainsKey(p.modules[i]))
						ret.AddRange(GetList(DefAanimation[p.modules[i]]));
					else if (DefElement.ContainsKey(p.modules[i]))
						ret.Add(new AnimationEvent(DefElement[p.modules[i]]));
					else
						throw new MissingMemberException(string.Format("Animation or Element \"{0}\" could not be found", p.modules[i]));
			}
			return ret;
		}
		/// <summary>
		/// Shared counter that only makes generated event names unique. Some factories read it
		/// without incrementing, so their names can repeat.
		/// </summary>
		static int progN = 0;

		/// <summary>
		/// Create event for moveing camera from point to target in time [start, <paramref name="start"/> + <paramref name="duration"/>].
		/// </summary>
		/// <param name="start">when will move event start</param>
		/// <param name="duration">how long will object travel source to target</param>
		/// <param name="startPosRelativeTo">0-source is to hero target is to target</param>
		/// <param name="endPosRelativeTo">0-source is to hero target is to target</param>
		/// <param name="startPos">move start offset point</param>
		/// <param name="endPos">move end offset point</param>
		/// <param name="startRot">move start rotation</param>
		/// <param name="endRot">move end rotation</param>
		/// <returns>new move event</returns>
		public static AnimationEvent NewMove(float start, float duration, RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo, Vector3 startPos, Vector3 endPos, float startRot, float endRot)
		{
			progN++;
			return new AnimationEvent("Move " + progN.ToString(),
				start,
				start + duration,
				EventType.Move,
				startPosRelativeTo,
				endPosRelativeTo,
				startPos,
				endPos,
				startRot,
				endRot,
				0,
				0,
				1, new int[] { 100, 100 });
		}
		/// <summary>
		/// Create event for moveing camera from point to target in time [start, <paramref name="start"/> + <paramref name="duration"/>].
		/// </summary>
		/// <param name="start">when will move event start</param>
		/// <param name="duration">how long will object travel source to target</param>
		/// <param name="startPosRelativeTo">0-source is to hero target is to target</param>
		/// <param name="endPosRelativeTo">0-source is to hero target is to target</param>
		/// <param name="startPos">move start offset point</param>
		/// <param name="endPos">move end offset point</param>
		/// <returns>new move event</returns>
		public static AnimationEvent NewMove(float start, float duration, RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo, Vector3 startPos, Vector3 endPos)
		{
			progN++;
			return new AnimationEvent("Move " + progN.ToString(), start, start + duration, EventType.Move, startPosRelativeTo, endPosRelativeTo, startPos, endPos, 0, 0, 0, 0, 1, new int[] { 100, 100 });
		}

		/// <summary>
		/// Create event for moveing camera from point to target in time [start, <paramref name="start"/> + <paramref name="duration"/>].
		/// </summary>
		/// <param name="start">when will move event start</param>
		/// <param name="duration">how long will object travel source to target</param>
		/// <param name="startPos">move start offset point</param>
		/// <param name="endPos">move end offset point</param>
		/// <returns>new move event</returns>
		public static AnimationEvent NewMove(float start, float duration, Vector3 startPos, Vector3 endPos)
		{
			progN++;
			return new AnimationEvent("Move " + progN.ToString(), start, start + duration, EventType.Move, RelativeTo.Hero, RelativeTo.Hero, startPos, endPos, 0, 0, 0, 0, 1, new int[] { 100, 100 });
		}

		/// <summary>
		/// Create event for moveing camera absolute from point to target in time [0, <paramref name="duration"/>].
		/// </summary>
		/// <param name="duration">how long will object travel source to target</param>
		/// <param name="startPos">move start offset point</param>
		/// <param name="endPos">move end offset point</param>
		/// <returns>new move event</returns>
		public static AnimationEvent NewMove(float duration, Vector3 startPos, Vector3 endPos)
		{
			progN++;
			return new AnimationEvent("Move " + progN.ToString(), 0, duration, EventType.Move, RelativeTo.Hero, RelativeTo.Hero, startPos, endPos, 0, 0, 0, 0, 1, new int[] { 100, 100 });
		}

		/// <summary>
		/// Does not increment progN, so consecutive options share the same name.
		/// </summary>
		public static AnimationEvent NewOption(EventType type)
		{
			return new AnimationEvent("NAME " + progN.ToString(), 0, 0, type, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero, 0, 0, 0, 0, 0, new int[] { 100, 100 });
		}

		/// <summary>
		/// Set object to where config specifies
		/// </summary>
		/// <param name="start">time when was object teleported</param>
		public static AnimationEvent NewReturn(float start, float duration) { return NewReturn(start, duration, 0); }
		/// <summary>
		/// Set object to where config specifies
		/// </summary>
		/// <param name="start">time when was object teleported</param>
		/// <param name="index">0 - panoram,( 1 and 2) - positions, (+100) for target</param>
		public static AnimationEvent NewReturn(float start, float duration, int index)
		{
			progN++;
			return new AnimationEvent("Return " + progN.ToString(), start, start + duration, EventType.Return, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero, 0, 0, 0, 0, index, new int[] { 100, 100 });
		}

		public static AnimationEvent NewMirror(float start, float duration)
		{
			progN++;
			return new AnimationEvent("Mirror " + progN.ToString(), start, start + duration, EventType.EnableMirror, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero, 0, 0, 0, 0, 1, new int[] { 100, 100 });
		}

		public static AnimationEvent NewFace(float start, float duration)
		{
			progN++;
			return new AnimationEvent("Face " + progN.ToString(), start, start + duration, EventType.FaceCamera, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero, 0, 0, 0, 0, 1, new int[] { 100, 100 });
		}
		/// <summary>
		/// generator of events where Weapon is move between 2 position and rotate between these rotations
		/// </summary>
		public static AnimationEvent NewAttack(float start, float duration, Vector3 startPos, Vector3 endPos, float startRot, float endRot)
		{
			progN++;
			return new AnimationEvent("Attack " + progN.ToString(), start, start + duration, EventType.WeaponAttack, RelativeTo.Hero, RelativeTo.Hero, startPos, endPos, startRot, endRot, 0, 0, 1, new int[] { 100, 100 });
		}
		public static AnimationEvent NewAttack(float start, float duration, Vector3 startPos, Vector3 endPos, float startRot, float endRot, int[] zoom)
		{
			progN++;
			return new AnimationEvent("Attack " + progN.ToString(), start, start + duration, EventType.WeaponAttack, RelativeTo.Hero, RelativeTo.Hero, startPos, endPos, startRot, endRot, 0, 0, 1, zoom);
		}
		public static AnimationEvent NewAttack(float start, float duration, float startRot, float endRot)
		{
			progN++;
			// Fixed default weapon swing path relative to the hero.
			return new AnimationEvent("Attack " + progN.ToString(), start, start + duration, EventType.WeaponAttack, RelativeTo.Hero, RelativeTo.Hero, new Vector3(12, -6, -5), new Vector3(24, 12, -5), startRot, endRot, 0, 0, 1, new int[] { 100, 100 });
		}
		public static AnimationEvent NewAttackBackStab(float start, float duration, float startRot, float endRot)
		{
			progN++;
			return new AnimationEvent("Attack " + progN.ToString(), start, start + duration, EventType.WeaponAttack, RelativeTo.Hero, RelativeTo.Hero, new Vector3(10, 4, -16), new Vector3(16, 16, -16), startRot, endRot, 0, 0, 1, new int[] { 100, 100 });
		}

		public static AnimationEvent NewWeaponDisplay(float start, float duration, Vector3 startPos, float startRot)
		{
			progN++;
			// Zoom {-1, -1} here, where most factories pass {100, 100}.
			return new AnimationEvent("DisplayW " + progN.ToString(), start, start + duration, EventType.WeaponDisplay, RelativeTo.Hero, RelativeTo.Hero, startPos, startPos, startRot, startRot, 0, 0, 1, new int[] { -1, -1 });
		}
		public static AnimationEvent NewWeaponDisplay(float start, float duration, Vector3 startPos, float startRot, int[] zoom)
		{
			progN++;
			return new AnimationEvent("DisplayW " + progN.ToString(), start, start + duration, EventType.WeaponDisplay, RelativeTo.Hero, RelativeTo.Hero, startPos, startPos, startRot, startRot, 0, 0, 1, zoom);
		}
		public static AnimationEvent NewWeaponDisplay(float start, float duration)
		{
			progN++;
			// NaN positions and rotations are passed instead of real coordinates, so consumers
			// must test for NaN before using them.
			return new AnimationEvent("DisplayW " + progN.ToString(), start, start + duration, EventType.WeaponDisplay, RelativeTo.Hero, RelativeTo.Hero, new Vector3(float.NaN, float.NaN, float.NaN), new Vector3(float.NaN, float.NaN, float.NaN), float.NaN, float.NaN, 0, 0, 1, new int[] { -1, -1 });
		}
		public static AnimationEvent NewWeaponThrow(float start, float duration, RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo, Vector3 startPos, Vector3 endPos, float startRot, float endRot, int animationIndex, int targetIndex, int[] zoom, int trailIcon)
		{
			// The trail icon is stored negated in the slot that damage events use for their
			// multiplier.
			return new AnimationEvent("ThrowW " + progN.ToString(), start, start + duration, EventType.WeaponThrow, startPosRelativeTo, endPosRelativeTo, startPos, endPos, startRot, endRot, animationIndex, -trailIcon, targetIndex, zoom);
		}

		public static AnimationEvent NewWeaponThrow(float start, float duration, RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo, Vector3 startPos, Vector3 endPos, float startRot, float endRot, int animationIndex)
		{
			return new AnimationEvent("ThrowW " + progN.ToString(), start, start + duration, EventType.WeaponThrow, startPosRelativeTo, endPosRelativeTo, startPos, endPos, startRot, endRot, animationIndex, 0, 1, new int[] { 100, 100 });
		}

		public static AnimationEvent NewAnimation(float start, float duration, RelativeTo startPosRelativeTo, Vector3 startPos, float startRot, int animationIndex)
		{
			// startPos is ignored. Both positions are stored as zero and only the rotation and
			// animation index are kept.
			return new AnimationEvent("Animation " + progN.ToString(), start, start + duration, EventType.Animation, startPosRelativeTo, startPosRelativeTo, Vector3.Zero, Vector3.Zero, startRot, 0, animationIndex, 0, 1, new int[] { 100, 100 });
		}

		public static AnimationEvent NewAnimation(float start, float duration, RelativeTo startPosRelativeTo, Vector3 startPos, float startRot)
		{
			// Same as the overload above, but the animation index is fixed at -1.
			return new AnimationEvent("Animation " + progN.ToString(), start, start + duration, EventType.Animation, startPosRelativeTo, startPosRelativeTo, Vector3.Zero, Vector3.Zero, startRot, 0, -1, 0, 1, new int[] { 100, 100 });
		}

		/// <summary>
		/// after config requiremnts deals damage with onepiont 5 times duration
		/// </summary>
		/// <param name="start">point of time where does attack reach target</param>
		/// <param name="startPosRelativeTo">from whom will hit look like it comes</param>
		/// <param name="damageMultiplier">tweek damage system by multiplying it by drop down menu value</param>
		/// <param name="targetIndex">id of monster (only posotive)</param>
		public static AnimationEvent NewDamage(float start, RelativeTo startPosRelativeTo, float damageMultiplier, int targetIndex)
		{
			// The damage window is always 0.5 s long, whatever the caller intends.
			return new AnimationEvent("Damage " + progN.ToString(), start, start + 0.5f, EventType.DealDamage, RelativeTo.Hero, RelativeTo.Target, Vector3.Zero, Vector3.Zero, 0, 0, -1, damageMultiplier, targetIndex, new int[] { 100, 100 });
		}

		/// <summary>
		/// FOR HIT IMPACT!
		/// </summary>
		/// <param name="start">when should shake start</param>
		/// <param name="duration">how long should shake last</param>
		/// <param name="strenght">shake strenght</param>
		/// <param name="speed">shake speed</param>
		public static AnimationEvent NewShake(float start, float duration, float strenght, float speed)
		{
			// Strength and speed travel in the X and Y of the start position, not as a real
			// position.
			return new AnimationEvent("Shake " + progN.ToString(), start, start + duration, EventType.Shake, RelativeTo.Hero, RelativeTo.Target, new Vector3(strenght, speed, 0), Vector3.Zero, 0, 0, -1, 0, 1, new int[] { 100, 100 });
		}

		public static AnimationEvent NewStay()
		{
			return new AnimationEvent("Stay " + progN.ToString(), 0, 0.1f, EventType.Stay, RelativeTo.Hero, RelativeTo.Hero, Vector3.Zero, Vector3.Zero, 0, 0, 0, 0, 1, new int[] { 100, 100 });
		}
	}

	/// <summary>
	/// A flattened clip: its event list, optional parameters from Parse, and per-run settings.
	/// </summary>
	public class AnimatiOne
	{
		public List<AnimationEvent> events = new List<AnimationEvent>();
		public int[] parameters;
		public AnimationSetting setting;
		public AnimatiOne()
		{
			setting = new AnimationSetting();
			events = new List<AnimationEvent>();
		}
		public AnimatiOne(List<AnimationEvent> events)
		{
			this.events = events;
			setting = new AnimationSetting();
		}
	}

	public class AnimationSetting
	{
		public int currentDistanceX, currentDistanceY;
	}

}
