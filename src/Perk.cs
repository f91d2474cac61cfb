/*
 * Perk definition layered on BaseItem. binary_read and binary_write first handle the base fields,
 * then rank level, cost and a length-prefixed list of effects. Each effect is a type code followed
 * by a length-prefixed parameter list.
 */
using System.IO;

namespace RPG
{
  public class Perk : BaseItem, IBinarizable
  {
    /// <summary>
    /// Values are numbered explicitly because they are stored as ints; reading casts the int back
    /// without checking that it is a defined member.
    /// </summary>
    public enum EffectType {
      Resources =1,
      IcreasedTheft = 2,
      CheaperSkills = 3,
      StrongerStates = 4,
      StartingTokens = 5,
      MorePerkResources = 6,
      StateImmunity = 7,
      RitornoDiFiamma = 8,
      SkillFailChance = 9,
      StartingSummon = 10,
      ResourceRecycling = 11,
      InitiativeBoost = 12,
      AnonimousClasses = 13,
      ElementChange = 14,
      DeathSkill = 15,
      ChainReaction = 16,
      StrongerStateRemovals = 17,
      StateChange = 18,
      PriceySkills = 19,
      IncreasedWeaknesses = 20,
      skillOnSkill = 21,
      SkillModifier = 22,
      SkillListById = 23,
      SkillListByQuery = 24,
      AlternativeCostumes = 25,
      PerkSubstitution = 26,
      CharModifier = 27,
      EnemyEquippedPower = 28,
      CopyPerk = 29,
      ResourceView = 30,
      ResourceBonus = 31,
      PerkEliminationWithCost = 32,
      SkillPreTurn=33,
      EnemyResourceModifier=34,
      NoPreview=35,
      SummonsNotDead=36,
      MPtoHP=37,
      SleepAfterTouch=38,
      FriendUpgrated=39,
      UnknownPerks=40,
      PerkEliminationWithMinorLevel=41,
      CharUpgradeWithLowHP_or_MP=42,
      PartyMemberLost=43,
      CasterBleeding=44,
    };
    public class PerkEffect
    {
      public EffectType type = EffectType.Resources;
      /// <summary>
      /// The default of five parameters applies only to new effects; binary_read replaces it with
      /// an array of the stored length, which may differ.
      /// </summary>
      public int[] parameters = new int[5];

      
      public PerkEffect() { }
    }
    public int rank_level;
    public int rp_cost;
    /// <summary>
    /// Null after the default constructor; it must be assigned before binary_write, which reads its
    /// Length.
    /// </summary>
    public PerkEffect[] effects;

    public Perk() { }

    public Perk(BinaryReader br) { binary_read(br); }

    public override void binary_read(BinaryReader br)
    {
      base.binary_read(br);
      this.rank_level = br.ReadInt32();
      this.rp_cost = br.ReadInt32();
      int len = br.ReadInt32();
      effects = new PerkEffect[len];
      for(var i=0;i<len;i++)
      {
        effects[i] = new PerkEffect();
        effects[i].type = (EffectType)br.ReadInt32();
        int len2 = br.ReadInt32();
        effects[i].parameters = new int[len2];
        for(var k=0;k<len2;k++)
          effects[i].parameters[k] = br.ReadInt32();
      }
    }

    public override void binary_write(BinaryWriter bw)
    {
      base.binary_write(bw);
      bw.Write(rank_level);
      bw.Write(rp_cost);
      int count = effects.Length;
      bw.Write(count);
      for(var i=0;i<count;i++)
      {
        bw.Write((int)effects[i].type);
        int len = effects[i].parameters.Length;
        bw.Write(len);
        for (var k = 0; k < len; k++)
          bw.Write(effects[i].parameters[k]);
      }
    }
  }
}
