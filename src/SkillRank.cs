/*
 * Per-rank skill values that can be built from a queue of text fields or read from binary. They
 * are written back to binary as eight ints followed by three length-prefixed int arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RPG
{
  class SkillRank:IBinarizable
  {
    public int resource_cost;
    public int mp_cost;
    public int hit;
    public int speed;
    public int animation_id;
    public int common_event_id;
    public int atk_f;
    public int base_damage;
    public int[] element_set;
    public int[] plus_state_set;
    public int[] minus_state_set;

  /// <summary>
  /// Dequeues fields in a fixed order, so the queue must be positioned at the start of a rank;
  /// int.Parse throws on any non-numeric field.
  /// </summary>
  public SkillRank(Queue<string> data)
    {
      this.resource_cost = int.Parse(data.Dequeue());
      this.mp_cost = int.Parse(data.Dequeue());
      this.hit = int.Parse(data.Dequeue());
      this.speed = int.Parse(data.Dequeue());
      this.animation_id = int.Parse(data.Dequeue());
      this.common_event_id = int.Parse(data.Dequeue());
      this.atk_f = int.Parse(data.Dequeue());
      this.base_damage = int.Parse(data.Dequeue());
      // List fields are semicolon-separated. Empty pieces are skipped, so an empty field yields an
      // empty array.
      this.element_set = data.Dequeue().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x)).ToArray();
      var states = data.Dequeue().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x)).ToArray();
      // States use the sign: "3;-5;0" gives plus_state_set [3, 0] and minus_state_set [5], with
      // the negative flipped positive.
      this.plus_state_set = states.Where(x => x >= 0).ToArray();
      this.minus_state_set = states.Where(x => x < 0).Select(x => -x).ToArray();
      var stateDur = data.Dequeue().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x)).ToArray();
    }

    /// <summary>
    /// The binary form stores the two state lists separately, so no sign convention applies there.
    /// </summary>
    public SkillRank(BinaryReader br) { this.binary_read(br); }

    public void binary_write(BinaryWriter bw)
    {
      bw.Write(resource_cost);
      bw.Write(mp_cost);
      bw.Write(hit);
      bw.Write(speed);
      bw.Write(animation_id);
      bw.Write(common_event_id);
      bw.Write(atk_f);
      bw.Write(base_damage);
      bw.Write(element_set.Length);
      foreach (int e in element_set) bw.Write(e);
      bw.Write(plus_state_set.Length);
      foreach (int s in plus_state_set) bw.Write(s);
      bw.Write(minus_state_set.Length);
      foreach (int s in minus_state_set) bw.Write(s);
    }

    public void binary_read(BinaryReader br)
    {
      this.resource_cost = br.ReadInt32();
      this.mp_cost = br.ReadInt32();
      this.hit = br.ReadInt32();
      this.speed = br.ReadInt32();
      this.animation_id = br.ReadInt32();
      this.common_event_id = br.ReadInt32();
      this.atk_f = br.ReadInt32();
      this.base_damage = br.ReadInt32();
      // Each length prefix sizes its array before that array's elements are read, matching
      // binary_write.
      element_set = new int[br.ReadInt32()];
      for (var i = 0; i < element_set.Length; i++) element_set[i] = br.ReadInt32();
      plus_state_set = new int[br.ReadInt32()];
      for (var i = 0; i < plus_state_set.Length; i++) plus_state_set[i] = br.ReadInt32();
      minus_state_set = new int[br.ReadInt32()];
      for (var i = 0; i < minus_state_set.Length; i++) minus_state_set[i] = br.ReadInt32();
    }
  }

}
