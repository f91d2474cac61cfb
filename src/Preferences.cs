/*
 * Static front end over the single AccountPreferences object held in instance. It loads and saves
 * that object as a binary options file, exposes its fields through clamped or forwarding
 * properties, tracks time-limited ignores for broadcast messages and picks the active language.
 * The accessors and message helpers dereference instance, so Load or SetToDefault must run before
 * use, and Destroy leaves instance null until one of them runs again. Saving writes the object
 * both to a shared file and to a per-account file, while loading reads only the shared one.
 */
using Common;
using RPG;
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Runtime;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RPG
{
    public static class Preferences
    {
        static AccountPreferences _instance;
        public static AccountPreferences instance { get { return _instance; } set { _instance = value; } }

        /// <summary>
        /// This value is multiplied into inputScale, and the setter recomputes inputScale at once.
        /// For example, _inputScaleX 12 with a platform scale of 1.5 gives 1.2 times 1.5 = 1.8.
        /// </summary>
        public static float _platformInputScale = 1;
        public static float PlatformInputScale
        {
            get { return _platformInputScale; }
            set
            {
                _platformInputScale = value;
                instance.inputScale = (((float)instance._inputScaleX) / 10 ) * _platformInputScale;
            }
        }

        #region messages
        public static void clear_ignore_messages()
        {
            instance.broadcast_message_ignore = new SDictionary<string, DateTime>();
            Save();
        }

        /// <summary>
        /// The "*" key acts as a blanket ignore and is checked before the specific ID; while its
        /// time is in the future, every message is ignored. Expired entries, compared against local
        /// DateTime.Now, are removed and saved as they are found, and checking then continues. As a
        /// result, one call can write the options file up to twice.
        /// </summary>
        public static bool is_ignore_message(string message_id)
        {
            DateTime time;
            if (instance.broadcast_message_ignore != null && instance.broadcast_message_ignore.TryGetValue("*", out time))
            {
                if (DateTime.Now > time)
                {
                    remove_ignore("*");
                }
                else
                {
                    return true;
                }
            }
            if (instance.broadcast_message_ignore != null && instance.broadcast_message_ignore.TryGetValue(message_id, out time))
            {
                if (DateTime.Now > time)
                {
                    remove_ignore(message_id);
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called only after TryGetValue has found the key, so the dictionary is non-null here.
        /// </summary>
        static void remove_ignore(string message_id)
        {
            instance.broadcast_message_ignore.Remove(message_id);
            Save();
        }

        public static void ignore_message(string message_id, DateTime time)
        {
            if (instance.broadcast_message_ignore == null)
            {
                instance.broadcast_message_ignore = new SDictionary<string, DateTime>();
            }
            instance.broadcast_message_ignore.Add(message_id, time);
            Save();
        }

        #endregion messages
        public static bool run = false;

        public static bool IsMuted
        {
            get { return instance._isMuted; }
            set { instance._isMuted = value; }
        }

        public static string user_id { get { return instance._user_id; } }
        public static int changeLog_last_timestamp = 0;
        /// <summary>
        /// all_languages, all_locales and all_language_names are parallel arrays: the same index
        /// names the same language in each.
        /// </summary>
        public static string[] all_languages = new string[] { "eng", "ita", "spa", "rus", "ger" };
        public static string[] all_locales = new string[] { "en", "it", "es", "ru", "de" };
        /// <summary>
        /// The UI culture is used only when the current culture's name is blank, as it is for the
        /// invariant culture. Matching is by prefix, so "de-AT" gives "ger", and any unlisted
        /// culture such as "fr-FR" falls back to "eng".
        /// </summary>
        public static string CultureToSupportedCulture()
        {
            var toCheck = System.Globalization.CultureInfo.CurrentCulture.Name;
            if (string.IsNullOrWhiteSpace(toCheck))
                toCheck = System.Globalization.CultureInfo.CurrentUICulture.Name;

            if (toCheck.StartsWith("it"))
                return "ita";
            if (toCheck.StartsWith("ru"))
                return "rus";
            if (toCheck.StartsWith("es"))
                return "spa";
            if (toCheck.StartsWith("de"))
                return "ger";
            return "eng";
        }

        public static string[] all_language_names = new string[] { "English", "Italian", "Spanish", "Russian", "Deutsch" };

        /// <summary>
        /// With autodetect on, the culture is resolved once and cached in _cached_lang for the rest
        /// of the process. Otherwise favored_language is treated as one-based, so 1 gives "eng" and
        /// 3 gives "spa". A value of 0, or of 6 and above, is logged and falls back to "eng".
        /// </summary>
        public static string active_language_string
        {
            get
            {
                if (instance.favored_language_autodetect)
                {
                    if (_cached_lang == null)
                    {
                        _cached_lang = CultureToSupportedCulture();
                    }
                    return _cached_lang;
                }
                else
                {
                    var lang = instance.favored_language - 1;
                    if (all_languages.Length > lang && lang >= 0)
                    {
                        return all_languages[lang];
                    }
                    MyDebug.WriteLine("Could not load language index " + lang);
                    return all_languages[0];
                }
            }
        }
        static string _cached_lang = null;

        /// <summary>
        /// An existing instance is kept and only its values are reset; a new one is created only
        /// when none exists.
        /// </summary>
        internal static void SetToDefault()
        {
            instance = instance ?? new AccountPreferences(0);
            instance.setToDefault();
            IsMuted = false;
        }

        /// <summary>
        /// Returns true only when the shared options file was read. On a missing file or any other
        /// exception it resets to defaults, and only the latter case is logged. stretch is forced
        /// to true on every path.
        /// </summary>
        public static bool Load()
        {
            try
            {
                try_load_options();
                instance.stretch = true;
                return true;
            }
            catch (FileNotFoundException)
            {
                SetToDefault();
                instance.stretch = true;
                return false;
            }
            catch (Exception e)
            {
                MyDebug.WriteLine(e);
                SetToDefault();
                instance.stretch = true;
                return false;
            }
        }

        /// <summary>
        /// Writes only when Btns is set. Any exception is logged and swallowed, so callers get no
        /// signal of failure.
        /// </summary>
        public static void Save()
        {
            try
            {
                if (Preferences.instance.Btns != null)
                {
                    try_save_options();
                }
                MyDebug.WriteLine("Preferences saved successfully");
            }
            catch (Exception e)
            {
                MyDebug.WriteLine(string.Format("Could not save preferences : {0}", e.Message));
            }
        }

#region Save / Load Options
        public static string account_folder { get { return string.Format("Save_{0}", account_number); } }
        /// <summary>
        /// Save options as binary
        /// </summary>
        /// <remarks>For Android / Ios</remarks>
        public static void try_save_options()
        {
            // The same data goes to "Options.rvdata" and to a per-account copy such as
            // "Options_2.rvdata" for account 2. Each file is deleted before being recreated.
            var sFiles = new string[] { "Options", "Options_" + account_number };
            foreach (var sFile in sFiles)
            {
                var filename = string.Format(@"{0}.{1}", sFile, ext);
                FileTools.Saves.DeleteFile(filename);
                using (var tstream = FileTools.Saves.CreateFile(filename))
                {
                    using (BinaryWriter sw = new BinaryWriter(tstream))
                    {
                        instance.binary_write(sw);
                    }
                }
            }
        }

        const string ext = "rvdata";
        /// <summary>
        /// instance is replaced with a fresh object before reading. If reading throws, the partly
        /// read object stays current, and Load's SetToDefault then resets it in place.
        /// </summary>
        internal static void try_load_options()
        {
            var filename = string.Format(@"{0}.{1}", "Options", ext);
            using (var br = FileTools.Saves.OpenStreamBinaryRead(filename))
            {
                instance = new AccountPreferences(0);
                instance.binary_read(br);

                    // Passing the read values back through the setters clamps them and recomputes
                    // the derived inputScale and touchOpacity.
                    IsMuted = instance._isMuted;
                    inputScaleX = instance._inputScaleX;
                    touchOpacityX = instance._touchOpacityX;
            }
        }

        #endregion Save / Load Options

#region Accessors
        /// <summary>
        /// Clamps the value to 5..15, so 20 becomes 15 and 3 becomes 5. It then sets inputScale to
        /// value / 10 times the platform scale; for example, 15 gives 1.5 at scale 1.
        /// </summary>
        public static int inputScaleX { get { return instance._inputScaleX; } set { instance._inputScaleX = Math.Max(Math.Min(15, value), 5); instance.inputScale = (((float)instance._inputScaleX) / 10) * _platformInputScale; } }
        /// <summary>
        /// Clamps the value to 3..10 and maps it to a byte with integer math: 7 gives 7 * 255 / 10
        /// = 178, and 10 gives 255.
        /// </summary>
        public static int touchOpacityX { get { return instance._touchOpacityX; } set { instance._touchOpacityX = Math.Max(Math.Min(10, value), 3); instance.touchOpacity = (byte)Math.Min(Math.Max(0, (instance._touchOpacityX * 255) / 10), 255); } }
        public static int DefaultKKeysCount { get { return AccountPreferences.DefaultKKeys.Count; } }
        public static int DefaultBtnsCount { get { return AccountPreferences.DefaultBtns.Count; } }
        
        public static List<Point> resolutions = new List<Point>
        {
            new Point(768, 480),
            new Point(768, 448),
            new Point(768, 480),
            new Point(1920, 1080),
            new Point(1366, 768),
            new Point(1280, 1024),
            new Point(1680, 1050),
            new Point(1600, 900),
            new Point(1440, 900),
            new Point(1024, 768),
            new Point(1280, 800),
            new Point(1920, 1200),
            new Point(1360, 768),
            new Point(1280, 720),
            new Point(1152, 864),
            new Point(2560, 1140),
            new Point(1280, 768),
            new Point(1280, 960),
            new Point(1600, 1200),
            new Point(1024, 600),
            new Point(800, 600),
            new Point(640, 480),
            new Point(544, 416),
            new Point(480, 320),
        };
        
        /// <summary>
        /// Static initializers run in text order, so all_languages above is already set and this
        /// evaluates to 6.
        /// </summary>
        public static int max_languages = all_languages.Length + 1;
        /// <summary>
        /// all_languages_beta and all_language_names_beta are parallel arrays of ten entries. The
        /// enabled list is a subset of them, and the order here differs from all_languages.
        /// </summary>
        public static string[] all_languages_beta = new string[] { "none", "eng", "ita", "ger", "rus", "spa", "por", "fra", "chz", "pol" };
        public static string[] all_languages_beta_enabled = new string[] { "none", "ger", "rus", "spa", "por", "fra", "pol" };
        public static string[] all_language_names_beta = new string[] { "none", "English", "Italian", "German", "Russian", "Spanish", "Portoguese", "French", "Chinese", "Polish" };

        /// <summary>
        /// These properties forward to instance.account, so both instance and its account must be
        /// set.
        /// </summary>
        public static int account_number { get { return instance.account.account_number; } set { instance.account.account_number = value; } }
        public static string username { get { return instance.account.username; } set { instance.account.username = value; } }
        public static string password { get { return instance.account.password; } set { instance.account.password = value; } }
        public static string displayname_unique { get { return instance.account.displayname_unique; } }
        public static string displayname_clean { get { return instance.account.displayname_clean; } }

        public static float overscanSizePercent { get { return instance.overscan_ratio; } set { instance.overscan_ratio = value; } }

        #endregion Accessors

        /// <summary>
        /// Disposes and drops the instance; after this, every instance-based member fails until
        /// Load or SetToDefault runs.
        /// </summary>
        public static void Destroy()
        {
            if (_instance != null)
                _instance.Dispose();
            _instance = null;
        }
    }
}
