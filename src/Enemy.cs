/*
 * Holds one enemy definition and moves it to and from a binary stream. binary_read and
 * binary_write visit the same fields in the same order. Nested Action and DropItem records
 * serialize themselves inline. LoadArray reads a whole table in which each entry is preceded by a
 * presence flag. The level has no slot of its own in the stream: binary_write appends it as an
 * extra "LvL:n" tag and binary_read pulls it back out of the tag list. binary_clone relies on this
 * round trip to produce a deep copy.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace RPG
{
  public class Enemy : IBinarizable
  {
    public int id;
    public string name = "";
    public string loc_name = "";
    public string battler_name = "";
    public int battler_hue;
    /// <summary>
    /// The eight stats below keep the order used by GetChar indices 0 to 7 and by the stream.
    /// </summary>
    public int might = 1;
    public int luck = 1;
    public int charisma = 1;
    public int skill = 1;
    public int health = 1;
    public int constitution = 1;
    public int reflex = 1;
    public int agility = 1;
    public int exp;
    public int gold;
    public bool nomana, levitate;
    
    public bool has_critical = false;
    public int[] state_resists = new int[0];
    public bool hiddenHp=false;
    public int priority;
    public int[] shieldIDmods = new int[0];
    
    public DropItem[] drop_items = new DropItem[0];
    public Table element_ranks = new Table(1);
    public Action[] actions = new Action[] { new Action() };
    public string note = "";
    public int weapon = -1;
    public List<string> tags = new List<string>();
    /// <summary>
    /// Carried only as the "LvL:" tag, so just its integer part survives a write and read; for
    /// example 2.7 comes back as 2.
    /// </summary>
    public float level = 0;

    public Enemy() { }

    public Enemy(BinaryReader br) { binary_read(br); }

    public void binary_read(BinaryReader br)
    {
      id = br.ReadInt32();
      // When the first int is 1000 or more it is not kept as the id: the next int replaces it and
      // one more int is read and discarded. binary_write always writes the id alone.
      if (id > 999)
      {
        id = br.ReadInt32();
        br.ReadInt32();
      }
      this.name = br.ReadString();
      this.loc_name = br.ReadString();
      this.battler_name = br.ReadString();
      this.battler_hue = br.ReadInt32();
      this.might = br.ReadInt32();
      this.luck = br.ReadInt32();
      this.charisma = br.ReadInt32();
      this.skill = br.ReadInt32();
      this.health = br.ReadInt32();
      this.constitution = br.ReadInt32();
      this.reflex = br.ReadInt32();
      this.agility = br.ReadInt32();

      this.exp = br.ReadInt32();
      this.gold = br.ReadInt32();

      // Drop items are stored as a count followed by that many five-int records, each consumed by
      // the DropItem reading constructor.
      drop_items = new DropItem[br.ReadInt32()];
      for (var i = 0; i < drop_items.Length; i++) { drop_items[i] = new DropItem(br); }
      this.nomana = br.ReadBoolean();
      this.levitate = br.ReadBoolean();
      this.has_critical = br.ReadBoolean();

      this.element_ranks = new Table(br);
      this.state_resists = br.ReadArrayInt32();
      int count = br.ReadInt32();
      this.actions = new Action[count];
      for (var i = 0; i < count; i++) { actions[i] = new Action(br); }
      this.note = br.ReadString();
      this.weapon = br.ReadInt32();
      hiddenHp = br.ReadBoolean();
      priority = br.ReadInt32();
      
      count = br.ReadInt32();
      // The stored count includes the level tag, so the list ends one shorter than count when that
      // tag is present. A tag starting with "LvL:" sets level instead of being kept. If its number
      // fails to parse, TryParse leaves level at 0, and if several such tags appear the last one
      // wins.
      tags = new List<string>(count);
      for (var i = 0; i < count; i++) {
        string t = br.ReadString();
        if (t.StartsWith("LvL:"))
          float.TryParse(t.Substring(4), out level);
        else
          tags.Add(t);
      }
    }
    
    public void binary_write(BinaryWriter bw)
    {
      bw.Write(this.id);
      bw.Write(name);
      bw.Write(loc_name);
      bw.Write(battler_name);
      bw.Write(battler_hue);
      bw.Write(might);
      bw.Write(luck);
      bw.Write(charisma);
      bw.Write(skill);
      bw.Write(health);
      bw.Write(constitution);
      bw.Write(reflex);
      bw.Write(agility);
      bw.Write(exp);
      bw.Write(gold);
      bw.Write(drop_items.Length);
      for (var i = 0; i < drop_items.Length; i++) { drop_items[i].binary_write(bw); }
      bw.Write(nomana);
      bw.Write(levitate);
      bw.Write(has_critical);
      this.element_ranks.binary_write(bw);
      state_resists.binary_write(bw);
      var count = actions.Length;
      bw.Write(count);
      for (var i = 0; i < count; i++) { actions[i].binary_write(bw); }
      bw.Write(note);
      bw.Write(weapon);
      bw.Write(hiddenHp);
      bw.Write(priority);
      count = tags.Count;
      // One more than the tag count, because the level tag is written after the ordinary tags.
      bw.Write(count + 1);
      for (var i = 0; i < count; i++) { bw.Write(tags[i]); }
      bw.Write("LvL:" + ((int)level).ToString());
    }

    /// <summary>
    /// Each slot is preceded by a boolean, and false leaves that slot null, so callers must expect
    /// null entries. binary_write does not emit this flag, so whatever writes the table must add
    /// it.
    /// </summary>
    public static Enemy[] LoadArray(BinaryReader br)
    {
      int count = br.ReadInt32();
      Enemy[] result = new Enemy[count];
      for (var i = 0; i < count; i++)
      {
        if (br.ReadBoolean()) result[i] = new Enemy(br);
      }
      return result;
    }

    /// <summary>
    /// Maps indices 0 to 7 to might, luck, charisma, skill, health, constitution, reflex and
    /// agility; any other index returns -1.
    /// </summary>
    public int GetChar(int i){
		switch(i){
			case 0: {return might;}
			case 1: { return luck; }
			case 2: { return charisma; }
			case 3: { return skill; }
			case 4: { return health; }
			case 5: { return constitution; }
			case 6: { return reflex; }
			case 7: { return agility; }
		}
		return -1;
	}

    /// <summary>
    /// Makes a deep copy by writing to memory and reading back, so arrays, tags and nested records
    /// are not shared with the original. The stream position must be reset to 0 before reading.
    /// Level comes back truncated to its integer part.
    /// </summary>
    public Enemy binary_clone()
    {
      using (MemoryStream ms = new MemoryStream())
      {
        var w = new BinaryWriter(ms);
        this.binary_write(w);
        w.Flush();
        ms.Position = 0;
        var r = new BinaryReader(ms);
        Enemy result = new Enemy();
        result.binary_read(r);
        return result;
      }
    }

    /// <summary>
    /// One action entry of ten ints serialized in field order; kind 1 marks a skill identified by
    /// skill_id, and other kinds are described by basic.
    /// </summary>
    public class Action : IBinarizable
    {
      public int kind;
      public int basic;
      public int skill_id = 1;
      public int condition_type;
      public int condition_param1;
      public int condition_param2 = 100;
      public int condition_type_Target;
      public int condition_param1_Target;
      public int condition_param2_Target = 100;
      public int rating = 5;

      public Action() { }
      public Action(BinaryReader br) { binary_read(br); }

      public void binary_read(BinaryReader br)
      {
        kind = br.ReadInt32();
        basic = br.ReadInt32();
        skill_id = br.ReadInt32();
        condition_type = br.ReadInt32();
        condition_param1 = br.ReadInt32();
        condition_param2 = br.ReadInt32();
        condition_type_Target = br.ReadInt32();
        condition_param1_Target = br.ReadInt32();
        condition_param2_Target = br.ReadInt32();
        rating = br.ReadInt32();
      }

      public void binary_write(BinaryWriter bw)
      {
        bw.Write(kind);
        bw.Write(basic);
        bw.Write(skill_id);
        bw.Write(condition_type);
        bw.Write(condition_param1);
        bw.Write(condition_param2);
        bw.Write(condition_type_Target);
        bw.Write(condition_param1_Target);
        bw.Write(condition_param2_Target);
        bw.Write(rating);
      }
      public bool isSkill { get { return kind == 1; } }

      /// <summary>
      /// MemberwiseClone gives a full copy here because every field is an int.
      /// </summary>
      public Action clone()
      {
        return (Action)base.MemberwiseClone();
      }
      /// <summary>
      /// Example: kind 1, skill_id 5, rating 5 and the default conditions give "rate 5 do Skill(5)
      /// if (0,0,100|0,0,100)".
      /// </summary>
      public override string ToString()
      {
        string desc = "Basic(" + basic.ToString() + ")";
        if (isSkill) desc = "Skill(" + skill_id.ToString() + ")";
        return string.Format("rate {7} do {6} if ({0},{1},{2}|{3},{4},{5})", condition_type, condition_param1, condition_param2,
          condition_type_Target, condition_param1_Target, condition_param2_Target, desc, rating);
      }
    }

    /// <summary>
    /// Drop record of five ints. The reading constructor and binary_write must keep the same order,
    /// since Enemy reads and writes these records inline.
    /// </summary>
    public class DropItem
    {
      public int kind;
      public int item_id = 1;
      public int times_item = 1;
      public int chance = 100;
      public int times_chance = 1;

      public DropItem() { }

      public DropItem(BinaryReader br)
      {
        this.kind = br.ReadInt32();
        this.item_id = br.ReadInt32();
        this.times_item = br.ReadInt32();
        this.chance = br.ReadInt32();
        this.times_chance = br.ReadInt32();
      }

      internal void binary_write(BinaryWriter bw)
      {
        bw.Write(kind);
        bw.Write(item_id);
        bw.Write(times_item);
        bw.Write(chance);
        bw.Write(times_chance);
      }
    }
  }
}
