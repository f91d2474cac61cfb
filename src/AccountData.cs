/*
 * Holds one account's login, display names and slot numbers, and writes them to a binary stream in
 * a layout that binary_read accepts along with shorter forms. displaynameReceived stores the
 * server name and derives a clean copy with CleanDisplayName, and ToString gives the label shown
 * for the account.
 */
using System.Text.RegularExpressions;
using System.IO;

namespace RPG
{
    public class AccountData : IBinarizable
    {
        public string username;
        public string password;
        public int account_number { get; internal set; }
        public bool plus_mode;

        string _displayNameUnique; //e.g. name_B001
        string _displayNameClean;  //e.g. name

        public void displaynameReceived(string serverSideDisplayName)
        {
            _displayNameUnique = serverSideDisplayName;
            _displayNameClean = CleanDisplayName(_displayNameUnique);
            Common.MyDebug.WriteLine("Unique = " + _displayNameUnique + " ; Clean = " + _displayNameClean);
        }

        public static string CleanDisplayName(string serverSideDisplayName)
        {
            // Removes an underscore, one capital letter and any digits, only at the very end:
            // "name_B001" and "name_B" both give "name", while "name_b1" is left as it is.
            return System.Text.RegularExpressions.Regex.Replace(serverSideDisplayName, "_[A-Z]\\d*$", "");
        }

        public void Clear()
        {
            username = "";
            password = "";
            _displayNameClean = "";
            _displayNameUnique = "";
        }

        public string displayname_unique { get { return _displayNameUnique; } }
        public string displayname_clean { get { return _displayNameClean; } }

        public int slot_id;
        public bool isPlaying;
        public int game_id;
        public bool file_exists = true;                
        
        public AccountData(int i)
        {
            account_number = i;
        }

        public override string ToString()
        {
            if (!file_exists)
                return "Empty";

            // Example: account 3 with no username in plus mode gives "Guest_3+".
            var N = string.IsNullOrEmpty(username) ? string.Format("Guest_{0}", account_number) : username;
            return plus_mode ? N + "+" : N;
        }


        public void binary_write(BinaryWriter bw)
        {
            // BinaryWriter.Write(string) throws on null, so every string field must be set, as
            // Clear does, before writing.
            bw.Write(2000); //link to RPG Account Slot System
            bw.Write(account_number);
            bw.Write(slot_id);
            bw.Write(_displayNameClean);
            bw.Write(username);
            bw.Write(password);
            bw.Write(_displayNameUnique);
        }

        public void binary_read(BinaryReader br)
        {            
            // The first int is either a marker or, in the shortest layout, the account number
            // itself, followed directly by the username; 1000 or more means account number and
            // slot follow.
            account_number = br.ReadInt32();
            if (account_number >= 2000) //link to RPG Account Slot System
            {
                account_number = br.ReadInt32();
                slot_id = br.ReadInt32();
                _displayNameClean = br.ReadString();
            }
            if (account_number >= 1000)
            {
                account_number = br.ReadInt32();
                slot_id = br.ReadInt32();
            }
            // Usernames are lowercased on every load.
            username = br.ReadString().ToLowerInvariant();
            password = br.ReadString();
            _displayNameUnique = br.ReadString();
        }



        public void Dispose()
        {
            username = null;
            password = null;
        }
    }
}
