/*
 * Holds a common event record whose ID, name, trigger and switch_id are followed in the stream by
 * an Int32 count and each EventCommand. LoadArray reads a leading count of such records.
 * DigestParameters passes through to every command in the list, so it affects only the commands
 * present when it is called.
 */
namespace RPG
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class CommonEvent : IBinarizable
    {
        public int id;
        public string name = "";
        public int trigger;
        public int switch_id = 1;
        /// <summary>
        /// A built instance starts with one default command; reading replaces the array, which may
        /// then be empty.
        /// </summary>
        public EventCommand[] list = new EventCommand[] { new EventCommand() };

        public CommonEvent(System.IO.BinaryReader br) { binary_read(br); }
        public void binary_read(System.IO.BinaryReader br)
        {
            int size;
            this.id = br.ReadInt32();
            this.name = br.ReadString();
            this.trigger = br.ReadInt32();
            this.switch_id = br.ReadInt32();
            size = br.ReadInt32();
            this.list = new EventCommand[size];
            for (int i = 0; i < size; ++i)
                this.list[i] = new EventCommand(br);
        }

        public CommonEvent() { }

        public static CommonEvent[] LoadArray(System.IO.BinaryReader br)
        {
            int i = br.ReadInt32();
            CommonEvent[] ret = new CommonEvent[i];
            for (int j = 0; j < i; j++)
                ret[j] = new CommonEvent(br);
            return ret;
        }

        public void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(this.id);
            bw.Write(this.name);
            bw.Write(this.trigger);
            bw.Write(this.switch_id);
            int size = this.list.Length;
            bw.Write(size);
            for (int i = 0; i < size; ++i)
                this.list[i].binary_write(bw);
        }

        public void DigestParameters()
        {
            foreach (EventCommand x in this.list)
                x.DigestParameters();
        }
    }
}
