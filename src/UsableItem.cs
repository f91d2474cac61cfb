/*
 * Base for usable effects: adds targeting scope, occasion, damage settings and state lists to
 * BaseItem and serializes them after the base fields. Targeting questions are answered by looking
 * scope or occasion up in fixed tables. One scope value can satisfy several properties at once.
 */
using System.IO;
using System.Linq;

namespace RPG
{
  public class UsableItem : BaseItem, IBinarizable
  {
    /// <summary>
    /// Scope codes per target category. The tables overlap, so scope 9 is for_friend,
    /// for_dead_friend, for_one and need_selection at the same time, while scope 0 is in none of
    /// them.
    /// </summary>
    private static int[] for_opponent_array = new int[] { 1, 2, 3, 4, 5, 6};
    private static int[] for_friend_array = new int[] {7, 8, 9, 10, 11, 16, 17};
    private static int[] for_dead_friend_array = new int[] { 9, 10 };
    private static int[] for_one_array = new int[] { 1, 3, 4, 7, 9, 11, 16 };
    private static int[] for_random_array = new int[] { 4, 5, 6 };
    private static int[] for_all_array = new int[] { 2, 8, 10 };
    private static int[] need_selection_array = new int[] { 1, 3, 7, 9, 16};
    /// <summary>
    /// Occasion 0 allows both battle and menu, 1 allows battle only and 2 menu only; any other
    /// value allows neither.
    /// </summary>
    private static int[] battle_ok_array = new int[] {0, 1};
    private static int[] menu_ok_array = new int[] { 0, 2 };

    public int rage_all = 0;
    public int rage_target = 0;
    public int scope = 0;
    public int occasion = 0;
    public int speed = 0;
    public int animation_id = 0;

    public int common_event_id = 0;
    public int base_damage = 0;
    /// <summary>
    /// Read and written as a 4-byte float, as is atk_f, unlike the int fields around them.
    /// </summary>
    public float variance = 20f;
    public float atk_f = 0;
    public bool physical_attack = false;
    public bool damage_to_mp = false;
    /// <summary>
    /// The three arrays are null after the default constructor and must be set before binary_write,
    /// which reads their Length.
    /// </summary>
    public int[] element_set;
    public int[] plus_state_set;
    public int[] minus_state_set;
    public bool absorb_damage = false;
    public bool ignore_defense = false;
    public int stun = 0;

    public UsableItem()
    {
    }

    public UsableItem(BinaryReader br)
    {
      binary_read(br);
    }

    public override void binary_read(BinaryReader br)
    {
      base.binary_read(br);
      this.rage_all = br.ReadInt32();
      this.rage_target = br.ReadInt32();
      this.scope = br.ReadInt32();
      this.occasion = br.ReadInt32();
      this.speed = br.ReadInt32();
      this.animation_id = br.ReadInt32();
      this.common_event_id = br.ReadInt32();
      this.base_damage = br.ReadInt32();
      this.variance = br.ReadSingle();
      this.atk_f = br.ReadSingle();
      this.physical_attack = br.ReadBoolean();
      this.damage_to_mp = br.ReadBoolean();
      this.absorb_damage = br.ReadBoolean();
      this.ignore_defense = br.ReadBoolean();

      // Each array is a count followed by that many ints, in element, plus, minus order; stun
      // comes after them, last in the record.
      int count = br.ReadInt32();
      this.element_set = new int[count];
      for(var i=0;i<count;i++) element_set[i] = br.ReadInt32();
      count = br.ReadInt32();
      this.plus_state_set = new int[count];
      for (var i = 0; i < count; i++) plus_state_set[i] = br.ReadInt32();
      count = br.ReadInt32();
      this.minus_state_set = new int[count];
      for (var i = 0; i < count; i++) minus_state_set[i] = br.ReadInt32();
      this.stun = br.ReadInt32();
    }

    public override void binary_write(BinaryWriter bw)
    {
      base.binary_write(bw);
      bw.Write(rage_all);
      bw.Write(rage_target);
      bw.Write(scope);
      bw.Write(occasion);
      bw.Write(speed);
      bw.Write(animation_id);
      bw.Write(common_event_id);
      bw.Write(base_damage);
      bw.Write(variance);
      bw.Write(atk_f);
      bw.Write(physical_attack);
      bw.Write(damage_to_mp);
      bw.Write(absorb_damage);
      bw.Write(ignore_defense);
      int i, count = element_set.Length;
      bw.Write(count);
      for (i = 0; i < count; i++) bw.Write(element_set[i]);
      count = plus_state_set.Length;
      bw.Write(count);
      for (i = 0; i < count; i++) bw.Write(plus_state_set[i]);
      count = minus_state_set.Length;
      bw.Write(count);
      for (i = 0; i < count; i++) bw.Write(minus_state_set[i]);
      bw.Write(stun);
    }

    public bool for_opponent { get { return for_opponent_array.Contains(scope); } }
    public bool for_friend { get { return for_friend_array.Contains(scope); } }
    public bool for_dead_friend { get { return for_dead_friend_array.Contains(scope); } }
    /// <summary>
    /// Scope 11 also counts as for_friend and for_one through the tables.
    /// </summary>
    public bool for_user { get { return 11 == scope; } }
    /// <summary>
    /// Scope 15 appears in no table, so a summon scope is neither for_opponent nor for_friend.
    /// </summary>
    public bool is_summon { get { return 15 == scope; } }
    public bool for_one { get { return for_one_array.Contains(scope); } }
    public bool for_two { get { return 5 == scope; } }
    public bool for_three { get { return scope == 6; } }
    public bool for_random { get { return for_random_array.Contains(scope); } }
    public bool for_all { get { return for_all_array.Contains(scope); } }
    public bool dual { get { return scope == 3; } }
    public bool need_selection { get { return need_selection_array.Contains(scope); } }
    public bool battle_ok { get { return battle_ok_array.Contains(occasion); } }
    public bool menu_ok { get { return menu_ok_array.Contains(occasion); } }
    /// <summary>
    /// Scope 16 is also for_one and need_selection, while 17 is for_friend yet neither for_one nor
    /// for_all.
    /// </summary>
    public bool for_friend_summon { get { return scope == 16 || scope == 17; } }
    public bool for_all_summons { get { return scope == 17; } }
  }
}
