/*
 * Holds one account's settings, key and gamepad bindings and nested AccountData, and serializes
 * them in a fixed order that binary_read mirrors field for field. The static constructor builds
 * the default bindings, whose key order sets the layout of the binding section. KKeys and Btns
 * stay null until setInputDefaults, setToDefault or binary_read fills them, and binary_write needs
 * both. Fields near the end are read only while the stream has data, so shorter files keep current
 * values. The static Preferences.changeLog_last_timestamp is saved and loaded here too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Common;

namespace RPG
{
public class AccountPreferences : IBinarizable
{
    public bool check_online_messages = true;
    public SDictionary<string, DateTime> broadcast_message_ignore;
    public float inputScale = 1f;
    public bool stretch = true;
    /// <summary>
    /// The thousands digit is the autodetect flag and the rest is the language: 1005 means
    /// autodetect on with language 5, and setting favored_language to 7 then stores 1007.
    /// </summary>
    public bool favored_language_autodetect { get { return favored_language_data / 1000 == 1; } set { favored_language_data = favored_language + (value ? 1000 : 0); } }
    public int favored_language { get { return favored_language_data % 1000; } set { favored_language_data = value + (favored_language_autodetect ? 1000 : 0); } }
    public int favored_language_data = 1000; //it is important to have 1000 as default because the first number encodes auto detection true/false	
    public bool fullscreen;
    
    public int resolution;
    public int resX = 768;
    public int resY = 480;

    public bool CutWidth = true;
    public string _user_id;
    public int _inputScaleX = default_inputScaleX;
    public int _touchOpacityX = default_touchOpacityX;
    public byte touchOpacity = 255;
    public bool _isMuted;
    public Dictionary<string, Keys> KKeys;
    public Dictionary<string, Buttons> Btns;
    public AccountData account;
    public bool prompt_register_request = true;
    public DateTime last_daily_register_request = DateTime.MinValue;
   
    public int inputScaleX
    {
        get { return _inputScaleX; }
        set
        {
            // Clamped to 5..15, so the scale runs from 0.5 to 1.5 times
            // Preferences._platformInputScale; a value of 20 becomes 15.
            _inputScaleX = Math.Max(Math.Min(15, value), 5);
            inputScale = (float)_inputScaleX / 10f * Preferences._platformInputScale;
        }
    }

    public int touchOpacityX
    {
        get { return _touchOpacityX; }
        set
        {
            _touchOpacityX = Math.Max(Math.Min(10, value), 3); //opacity cannot be less than 0.3
            // Example: 3 gives 3*255/10 = 76 by integer division, and 10 gives 255.
            touchOpacity = (byte)Math.Min((Math.Max(0, (_touchOpacityX * 255) / 10)), 255);
        }
    }


    const int default_inputScaleX = 10;
    const int default_touchOpacityX = 10;
    public const TouchMode default_touch_mode = TouchMode.OneFinger;
    public const int touchModes = 3;
    public int favorite_multiplayer_network = -1;
    public TouchMode touchMode = TouchMode.OneFinger;
    public bool fastRefreshMode;
    public bool showChangeLog = true;
    public int rank = 1;

    public AccountPreferences(int account_number)
    {
        account = new AccountData(account_number);
    }

    public void binary_write(BinaryWriter bw)
    {
        bw.Write(fullscreen);
        bw.Write(stretch);

        bw.Write(resolution);
        bw.Write(favored_language_data);
        bw.Write(CutWidth);
        bw.Write(_isMuted);

        // The reader assigns these values in DefaultKKeys key order, so KKeys must hold the same
        // keys in the same order; each binding is stored as its int code.
        foreach (var key in KKeys.Keys)
        {
            bw.Write((int)KKeys[key]);
        }

        foreach (var key in Btns.Keys)
        {
            bw.Write((int)Btns[key]);
        }

        // A null dictionary is written as a count of zero.
        if (broadcast_message_ignore == null)
            broadcast_message_ignore = new SDictionary<string, DateTime>();

        bw.Write(broadcast_message_ignore.Keys.Count);
        foreach (var key in broadcast_message_ignore.Keys)
        {
            bw.Write(key);
            // ToBinary keeps the DateTime kind, which FromBinary restores.
            bw.Write(broadcast_message_ignore[key].ToBinary());

        }

        bw.Write(check_online_messages);
        bw.Write(_inputScaleX);
        bw.Write(_touchOpacityX);
        // Placeholder boolean that binary_read reads and discards.
        bw.Write(false);

        bw.Write(resX);
        bw.Write(resY);

        // The nested account record sits mid-stream, so its layout must stay in step with
        // AccountData.binary_read.
        account.binary_write(bw);
        bw.Write(prompt_register_request);
        // Only the ticks are stored, so the DateTime read back has kind Unspecified.
        bw.Write(last_daily_register_request.Ticks);
        // Write(string) throws on null, so _user_id must be set first, as setToDefault and
        // binary_read ensure.
        bw.Write(_user_id);
        bw.Write(overscan_ratio);
        bw.Write((int)touchMode);
        bw.Write(showChangeLog);
        bw.Write(Preferences.changeLog_last_timestamp);
        bw.Write(favorite_multiplayer_network);
        bw.Write(rank);
        bw.Write(fastRefreshMode);
        // binary_read multiplies rank by this value, so writing 1 leaves rank unchanged.
        bw.Write(1); // dummy ready for new stuff
        bw.Flush();
    }



    public void binary_read(BinaryReader br)
    {
        fullscreen = br.ReadBoolean();
        stretch = br.ReadBoolean();

        resolution = br.ReadInt32();
        favored_language_data = br.ReadInt32();
        CutWidth = br.ReadBoolean();
        _isMuted = br.ReadBoolean();

        KKeys = new Dictionary<string, Keys>();

        foreach (var key in DefaultKKeys.Keys)
        {
            var command = (Keys)br.ReadInt32();
            // A stored Keys.None (0) falls back to the default key for that action.
            KKeys[key] = command != Keys.None ? command : DefaultKKeys[key];
        }

        Btns = new Dictionary<string, Buttons>();

        foreach (var key in DefaultBtns.Keys)
        {
            int command = br.ReadInt32();
            Btns[key] = command != 0 ? (Buttons)command : DefaultBtns[key];
        }

        broadcast_message_ignore = new SDictionary<string, DateTime>();
        // Only the fields from here on are covered; an error here keeps what was already read and
        // current values for the rest, while a failure reading the bindings above propagates.
        try
        {
            int count = br.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                string key = br.ReadString();
                DateTime d = DateTime.FromBinary(br.ReadInt64());
                broadcast_message_ignore[key] = d;
            }

            check_online_messages = br.ReadBoolean();
            // The backing fields are set directly, so inputScale and touchOpacity are not
            // recomputed from them here.
            _inputScaleX = br.ReadInt32();
            _touchOpacityX = br.ReadInt32();
            bool replaced_with_MuteButtons = br.ReadBoolean();//dummy spared random boolean
            resX = br.ReadInt32();
            resY = br.ReadInt32();
            // A fresh AccountData replaces the current one before its record is read.
            account = new AccountData(0);
            account.binary_read(br);
            prompt_register_request = br.ReadBoolean();
            last_daily_register_request = new DateTime(br.ReadInt64());
            _user_id = br.ReadString();
            // Each trailing field is read only while data remains, so a file ending here keeps
            // current values for the rest.
            if(!br.IsEOF())
                overscan_ratio = br.ReadSingle();
            if (!br.IsEOF())
                touchMode = (TouchMode)br.ReadInt32();

            if (!br.IsEOF())
                showChangeLog = br.ReadBoolean();
            if (!br.IsEOF())
                Preferences.changeLog_last_timestamp = br.ReadInt32();
            if (!br.IsEOF())
                favorite_multiplayer_network = br.ReadInt32();
            if (!br.IsEOF())
                rank = br.ReadInt32();
            if (!br.IsEOF())
            {
                fastRefreshMode = br.ReadBoolean();
                // rank is multiplied by the trailing int, which binary_write writes as 1.
                rank *= br.ReadInt32();
            }

        }
        catch         //probably preferences are outdated and do not have the follwoing entries
        {
            // Makes sure an id exists even when reading stopped before _user_id.
            if (_user_id == null)
                _user_id = Guid.NewGuid().ToString();
        }

    }


    public void AppendCrashInfos(StringBuilder sb)
    {
        sb.AppendLine("AccountPreferences");
        sb.AppendLine(String.Format("Language Data: {0}", favored_language_data));
    }



    public static Dictionary<string, Keys> DefaultKKeys;

    public static Dictionary<string, Buttons> DefaultBtns;

    /// <summary>
    /// Both tables use the same 13 action names; their insertion order is the order bindings are
    /// written and read.
    /// </summary>
    static AccountPreferences()
    {
        Dictionary<string, Keys> r = new Dictionary<string, Keys>();
        r.Add("LEFT", Keys.Left);
        r.Add("RIGHT", Keys.Right);
        r.Add("UP", Keys.Up);
        r.Add("DOWN", Keys.Down);
        r.Add("RUN", Keys.A);
        r.Add("BACK/MENU", Keys.X);
        r.Add("ACCEPT", Keys.Z);
        r.Add("HELP", Keys.F1);

        r.Add("PAUSE", Keys.Escape);
        r.Add("CTRL", Keys.LeftControl);
        r.Add("SPACE", Keys.Space);
        r.Add("PAGELEFT", Keys.PageUp);
        r.Add("PAGERIGHT", Keys.PageDown);
        DefaultKKeys = r;

        Dictionary<string, Buttons> b = new Dictionary<string, Buttons>();
        b.Add("LEFT", Buttons.DPadLeft);
        b.Add("RIGHT", Buttons.DPadRight);
        b.Add("UP", Buttons.DPadUp);
        b.Add("DOWN", Buttons.DPadDown);
        b.Add("RUN", Buttons.X);
        b.Add("BACK/MENU", Buttons.B);
        b.Add("ACCEPT", Buttons.A);
        b.Add("HELP", Buttons.Y);
        b.Add("PAUSE", Buttons.Start);
        b.Add("CTRL", Buttons.LeftTrigger);
        b.Add("SPACE", Buttons.RightTrigger);
        b.Add("PAGELEFT", Buttons.LeftShoulder);
        b.Add("PAGERIGHT", Buttons.RightShoulder);
        DefaultBtns = b;
    }

    public float overscan_ratio;

    public void setToDefault()
    {
        // Recreates the account when Dispose left it null.
        account = account ?? new AccountData(0);
        account.Clear();
        // Language, mute, resX/resY and broadcast settings are left as they are.
        fullscreen = false;
        CutWidth = true;
        stretch = true;
        
        resolution = 0;
        setInputDefaults();
        favorite_multiplayer_network = -1;
        if (_user_id == null)
            _user_id = Guid.NewGuid().ToString();
    }


    public void setInputDefaults()
    {
        // Goes through the property setters, so inputScale and touchOpacity are recomputed from
        // the defaults.
        restore_touch_controls();
        restore_key_controls();
        restore_btn_controls();
    }

    public void restore_touch_controls()
    {
        inputScaleX = default_inputScaleX;
        touchOpacityX = default_touchOpacityX;
        touchMode = default_touch_mode;
    }

    public void restore_key_controls()
    {

        KKeys = new Dictionary<string, Keys>();
        foreach (var key in DefaultKKeys.Keys)
        {
            KKeys[key] = DefaultKKeys[key];
        }
    }

    public void set_new_key_controls(Dictionary<string, Keys> temp_commands)
    {

        // Copies into a new dictionary, so later changes to temp_commands do not reach KKeys; the
        // copied keys decide what binary_write writes.
        KKeys = new Dictionary<string, Keys>();
        foreach (var key in temp_commands.Keys)
        {
            KKeys[key] = temp_commands[key];
        }
    }

    public void restore_btn_controls()
    {
        Btns = new Dictionary<string, Buttons>();
        foreach (var key in DefaultBtns.Keys)
        {
            Btns[key] = DefaultBtns[key];
        }

    }

    public void set_new_btn_controls(Dictionary<string, Buttons> temp_commands)
    {
        Btns = new Dictionary<string, Buttons>();
        foreach (var key in temp_commands.Keys)
        {
            Btns[key] = temp_commands[key];
        }
    }


    public void Dispose()
    {
        // account is null afterwards until setToDefault or binary_read recreates it.
        account.Dispose();
        account = null;
    }
}
}
