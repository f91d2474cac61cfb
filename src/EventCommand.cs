using System.Globalization;
using System.IO;

namespace RPG
{
    /// <summary>
    /// One command of an event list: its code, its indent and its parameters. The parameters are
    /// stored as text; DigestParameters turns them into typed values.
    /// </summary>
    public class EventCommand
    {
        public int code;
        public int indent;
        public string[] parameters = new string[0];
        /// <summary>
        /// Empty until DigestParameters runs; then one int, bool, float or string per parameter.
        /// </summary>
        public object[] values = new object[0];

        public EventCommand() { }
        public EventCommand(BinaryReader br)
        {
            code = br.ReadInt32();
            indent = br.ReadInt32();
            parameters = BinaryExtensions.ReadArrayString(br);
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(code);
            bw.Write(indent);
            parameters.binary_write(bw);
        }

        public void DigestParameters()
        {
            values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                string p = parameters[i];
                int n;
                bool b;
                float f;
                if (int.TryParse(p, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                    values[i] = n;
                else if (bool.TryParse(p, out b))
                    values[i] = b;
                else if (float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                    values[i] = f;
                else
                    values[i] = p;
            }
        }
    }
}
