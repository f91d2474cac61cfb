using System.Collections.Generic;
using System.IO;

namespace RPG
{
    /// <summary>
    /// The game's text table: string keys to string values, stored as a count then the pairs.
    /// </summary>
    public class LocalDictionary : Dictionary<string, string>, IBinarizable
    {
        public void binary_read(BinaryReader br)
        {
            Clear();
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string key = br.ReadString();
                this[key] = br.ReadString();
            }
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(Count);
            foreach (var pair in this)
            {
                bw.Write(pair.Key);
                bw.Write(pair.Value);
            }
        }
    }
}
