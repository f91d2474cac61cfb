/*
 * Skill definition extending UsableItem with costs, messages, a passive slot, triggers, animation
 * settings, tags and an optional auto-cast action. binary_read and binary_write cover the base
 * fields first, then these fields in identical order, with the auto-cast action preceded by a
 * presence flag. make_specialeffect_str turns the special-effect bits and tags into a
 * comma-separated description.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace RPG
{
  /// <summary>
  /// Each member is a single bit, which make_specialeffect_str relies on when it turns a flag into
  /// an index with a base-2 logarithm.
  /// </summary>
  [Flags]
  public enum SkillSpecialEffect { None = 0, OneUse=1,NoHate=2, NoPreview=4, NoTargetInBattle=8, ResistanceLess = 16 ,PerkResist=32, NoAccuracyBonus=64, NoGroupInterrupt=128
  , NoEffects=256, NoAnimStretch=512, Encore=1024};
  public class Skill : UsableItem, IBinarizable
  {
    public int pp = 1;
    public int mp_cost = 0;
    public int price = 0;
    public int hit = 100; // 0%-100%
    public int resource_type;
    public int resource_cost;
    public string message1 = "";
    public string message2 = "";
    public int slot = 0;
    public int skill_test;
    public int[] effect_icons = new int[0];
    public int[] trigger;

    public bool no_hate => (SpecialEffect & SkillSpecialEffect.NoHate) == SkillSpecialEffect.NoHate;
    public SkillSpecialEffect SpecialEffect = SkillSpecialEffect.None;
    /// <summary>
    /// Needs trigger to hold at least two elements; it reads trigger only when slot is 1.
    /// </summary>
    public bool triggered_by_targeting => slot == 1 && trigger[1] == 1;
    public bool isPassive => slot == 1;
    public string tagtest;
    public string[] tags;
    public string animation_aperture;
    public string animation_effect;
    public AnimationType animation_type = AnimationType.Spell;
    public Enemy.Action auto_cast = null;
    public int ranged_bullet_icon;

    public Skill()
    {

    }
    public Skill(string name, int icon_indx)
    {
      this.name = name;
      this.loc_name = name;
      this.icon_index = icon_indx;
    }

    public Skill(BinaryReader br) { binary_read(br); }

    public override void binary_read(BinaryReader br)
    {
      base.binary_read(br);
      this.mp_cost = br.ReadInt32();
      this.hit = br.ReadInt32();
      this.message1 = br.ReadString();
      this.message2 = br.ReadString();
      this.price = br.ReadInt32();
      this.resource_type = br.ReadInt32();
      this.resource_cost = br.ReadInt32();
      this.slot = br.ReadInt32();
      this.skill_test = br.ReadInt32();
      // Read with ReadArrayInt32 to pair with the int[] binary_write extension used on write.
      this.trigger = br.ReadArrayInt32();
      this.tagtest = br.ReadString();
      this.animation_aperture = br.ReadString();
      this.animation_effect = br.ReadString();
      this.ranged_bullet_icon = br.ReadInt32();
      this.animation_type = (RPG.AnimationType)br.ReadInt32();
      this.SpecialEffect = (RPG.SkillSpecialEffect)br.ReadInt32();
      int count = br.ReadInt32();
      
      this.effect_icons = new int[count];
      for (var i = 0; i < count; i++) { this.effect_icons[i] = br.ReadInt32(); }
      count = br.ReadInt32();
      this.tags = new string[count];
      for (var i = 0; i < count; i++) { tags[i] = br.ReadString(); }
      // A false flag leaves auto_cast as it was, which is null for a freshly constructed Skill.
      if (br.ReadBoolean()) auto_cast = new Enemy.Action(br);
    }

    /// <summary>
    /// Same layout as Enemy.LoadArray: a presence boolean before each entry, with false leaving a
    /// null slot.
    /// </summary>
    public static Skill[] LoadArray(BinaryReader br)
    {
      int count = br.ReadInt32();
      Skill[] result = new Skill[count];
      for (var i = 0; i < count; i++)
      {
        if (br.ReadBoolean()) result[i] = new Skill(br);
      }
      return result;
    }

    public override void binary_write(BinaryWriter bw)
    {
      base.binary_write(bw);
      bw.Write(this.mp_cost);
      bw.Write(this.hit);
      bw.Write(this.message1);
      bw.Write(this.message2);
      bw.Write(this.price);
      bw.Write(this.resource_type);
      bw.Write(this.resource_cost);
      bw.Write(this.slot);
      bw.Write(this.skill_test);
      this.trigger.binary_write(bw);
      bw.Write(this.tagtest);
      bw.Write(this.animation_aperture);
      bw.Write(this.animation_effect);
      bw.Write(this.ranged_bullet_icon);
      bw.Write((int)this.animation_type);
      bw.Write((int)this.SpecialEffect);
      bw.Write(effect_icons.Length);
      foreach (int i in effect_icons) { bw.Write(i); }
      // tags must be non-null here; binary_read always creates the array.
      bw.Write(tags.Length);
      foreach(string t in tags) { bw.Write(t); }
      if (auto_cast!=null)
      {
        bw.Write(true);
        auto_cast.binary_write(bw);
      }
      else
        bw.Write(false);
    }

    public bool isEmptySkill()
    {
      return this.name == " - EMPTY - " || this.name == "";
    }
    /// <summary>
    /// Shallow copy: the arrays and auto_cast stay shared with the original.
    /// </summary>
    public Skill Clone() { return (Skill)this.MemberwiseClone(); }

    /// <summary>
    /// Lists the descriptions of set flags, then the tags. A flag value maps to index
    /// log2(value)+1, so NoHate (2) uses entry 2 and Encore (1024) uses entry 11;
    /// pow_desc_specialeffect needs at least 12 entries when Encore is set. Tags beginning with
    /// "auto" are dropped, and the rest are replaced by their tagdic entry when one exists.
    /// </summary>
    public string make_specialeffect_str(string[] pow_desc_specialeffect, Dictionary<string, string> tagdic)
    {
      List<int> descs = new List<SkillSpecialEffect>((SkillSpecialEffect[])Enum.GetValues(typeof(SkillSpecialEffect)))
        .Where(enumValue => enumValue != SkillSpecialEffect.None && (enumValue & SpecialEffect) == enumValue)
        .Cast<int>().ToList();
      var tag_array = tags.Where(x => !x.StartsWith("auto")).Select(x=> tagdic.ContainsKey(x)?tagdic[x]:x);

      return string.Join(",", descs.Select(flag =>
      pow_desc_specialeffect[ (int)(Math.Log(flag,2)) + 1 ]
      ).Concat(tag_array ));
    }
  }
}
