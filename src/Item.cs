/*
 * Defines the consumable item record and the animation kinds it can use. Item adds price, recovery
 * amounts, a parameter change, a ration flag, an unlock code and an item-limit change to the
 * fields of UsableItem. It reads and writes them after the base fields in one fixed order.
 */
using System.IO;

namespace RPG
{
  public enum AnimationType { Spell=0, Attack, Throw, Ranged, Contact , Launch, Custom, Summon, Guard};
  public class Item : UsableItem, IBinarizable
  {
    public AnimationType animation_type = AnimationType.Throw;
    public int price;
    public bool consumable = true;
    public int hp_recovery_rate;
    public int hp_recovery;
    public int mp_recovery_rate;
    public int mp_recovery;
    public int parameter_type;
    public int parameter_points;
    public int unlocks = -1;
    
    public bool isRation = false;
    public int item_max_change_id = -1;
    public int item_max_change_count = 0;

    public Item()
    {
      scope = 7;
      price = 0;
      consumable = true;
      hp_recovery_rate = 0;
      hp_recovery = 0;
      mp_recovery_rate = 0;
      mp_recovery = 0;
      parameter_type = 0;
      parameter_points = 0;
    }

    /// <summary>
    /// The order here must match binary_read field for field, since the stream has no field
    /// markers.
    /// </summary>
    public override void binary_write(BinaryWriter bw)
    {
      base.binary_write(bw);
      bw.Write(this.price);
      bw.Write(consumable);
      bw.Write(hp_recovery_rate);
      bw.Write(hp_recovery);
      bw.Write(mp_recovery_rate);
      bw.Write(mp_recovery);
      bw.Write(parameter_type);
      bw.Write(parameter_points);
      bw.Write(isRation);
      bw.Write((int)animation_type);
      bw.Write(unlocks);
      bw.Write(item_max_change_id);
      bw.Write(item_max_change_count);
    }

    public Item(BinaryReader br) { binary_read(br); }
    public override void binary_read(BinaryReader br)
    {
      base.binary_read(br);
      this.price = br.ReadInt32();
      this.consumable = br.ReadBoolean();
      this.hp_recovery_rate = br.ReadInt32();
      this.hp_recovery = br.ReadInt32();
      this.mp_recovery_rate = br.ReadInt32();
      this.mp_recovery = br.ReadInt32();
      this.parameter_type = br.ReadInt32();
      this.parameter_points = br.ReadInt32();
      this.isRation = br.ReadBoolean();
      this.animation_type = (RPG.AnimationType)br.ReadInt32();
      this.unlocks = br.ReadInt32();
      this.item_max_change_id = br.ReadInt32();
      this.item_max_change_count = br.ReadInt32();
    }

    /// <summary>
    /// Reads a count and then that many items back to back, with no per-entry presence flag, so
    /// every slot is filled.
    /// </summary>
    public static Item[] LoadArray(BinaryReader br)
    {
      int count = br.ReadInt32();
      Item[] result = new Item[count];
      for (var i = 0; i < count; i++)
      {
        result[i] = new Item(br);
      }
      return result;
    }

    /// <summary>
    /// Values below -1000 encode a costume: -1003 gives 3. Anything else, including the default -1,
    /// gives 0.
    /// </summary>
    public int unlocked_costume { get
      {
        return (unlocks < -1000) ? -(unlocks + 1000) : 0;
      }
    }

    public int unlocked_battleback
    {
      get
      {
        // Only values 1 to 999 name a battleback; e.g. 12 gives 12, while -1 or 1000 give 0.
        return (unlocks > 0 && unlocks < 1000) ? unlocks : 0;
      }
    }
  }
}
