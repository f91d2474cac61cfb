/*
 * Records an event page position and the switch condition guarding it. It converts to and from a
 * comma-separated line of seven ints, and to and from the same seven ints in binary.
 */
using System;
using System.IO;
using System.Linq;

namespace RPG
{
  public class Secret : IBinarizable
  {
    public int mapid, evid, x, y, pag;
    public int condition_type, condition_id;

    public Secret()
    { }

    public Secret(int mapid, int evid, int x, int y, int pag, Event.Page.Condition condition)
    {
      this.mapid = mapid;
      this.evid = evid;
      this.x = x;
      this.y = y;
      this.pag = pag;
      // Only one condition is kept, checked self switch first, then switch2, then switch1; with
      // none valid the type stays 0. For a self switch the id is the character value minus 65, so
      // a value of 66 gives 1.
      if(condition.self_switch_valid) { condition_type = 3; condition_id = condition.self_switch_ch - 65; return; }
      if(condition.switch2_valid) { condition_type = 2; condition_id = condition.switch2_id; return; }
      if (condition.switch1_valid) { condition_type = 1; condition_id = condition.switch1_id; }
    }

    
    /// <summary>
    /// Reverses ToString. A field that fails to parse becomes 0, and fewer than seven fields
    /// throws.
    /// </summary>
    public Secret(string line) {
    	var splited = line.Split(',');
      int.TryParse(splited[0], out mapid);
      int.TryParse(splited[1], out evid);
      int.TryParse(splited[2], out x);
      int.TryParse(splited[3], out y);
      int.TryParse(splited[4], out pag);
      int.TryParse(splited[5], out condition_type);
      int.TryParse(splited[6], out condition_id);
	}
	
    public override string ToString()
    {
      return string.Join(",",new int[] { mapid,evid,x,y,pag,condition_type,condition_id });
    }

    public void binary_write(BinaryWriter bw)
    {
      bw.Write(mapid);
      bw.Write(evid);
      bw.Write(x);
      bw.Write(y);
      bw.Write(pag);
      bw.Write(condition_type);
      bw.Write(condition_id);
    }

    public void binary_read(BinaryReader br)
    {
      this.mapid = br.ReadInt32();
      this.evid = br.ReadInt32();
      this.x = br.ReadInt32();
      this.y = br.ReadInt32();
      this.pag = br.ReadInt32();
      this.condition_type = br.ReadInt32();
      this.condition_id = br.ReadInt32();
    }
  }
}
