/*
 * Holds the three file managers the game uses, for saves, content and a cache folder, each paired
 * with a ZipManager built over it. Init stores the game name and builds the managers in per-user
 * folders. Update is then called every frame: it rechecks whether Saves and Content report ready,
 * retries Init when neither is still busy, and forwards the frame to both managers. Init or the
 * setters must run before Update, which calls into Saves and Content. destroy clears everything so
 * that Init can start over.
 */
using System;

namespace RPG
{
    public static class FileTools
    {
        private const bool d2 = true;

        private static bool Initializing;
        public static bool Initialized;

        static string _name = "";
        static int initializing_frames = 0;

        public static void destroy()
        {
            Initializing = false;
            Initialized = false;
            initializing_frames = 0;
            Saves = null;
            ZipSaves = null;
            Content = null;
            ZipContent = null;
            OldFM = null;
            ZipOld = null;
        }

        /// <summary>
        /// Each setter rebuilds the zip wrapper, so the wrapper always wraps the manager now in
        /// use.
        /// </summary>
        public static void setSaveManager(FileManager saves)
        {
            Saves = saves;
            ZipSaves = MakeZip(Saves);
        }
        public static void setContentManager(FileManager content)
        {
            Content = content;
            ZipContent = MakeZip(content);
        }
        public static void setOldManager(FileManager old)
        {
            OldFM = old;
            ZipOld = MakeZip(old);
        }

        public static ZipManager MakeZip(FileManager fm)
        {
            return new ZipManager_SharpZipLib(fm);
        }

        public static FileManager Saves { get; private set; }
        public static ZipManager ZipSaves { get; private set; }
        public static FileManager Content { get; private set; }
        public static ZipManager ZipContent { get; private set; }
        public static FileManager OldFM { get; private set; }
        public static ZipManager ZipOld { get; private set; }

        public static String name { get {
                return _name;
            } }

        public static void Init(String gameName) {
            _name = gameName;
            InitInternal(SaveMethod.LocalStorageCloudSync);
        }

        /// <summary>
        /// SharedStorage leaves the current managers as they are, LocalStorageCloudSync builds all
        /// three, and any other method throws.
        /// </summary>
        public static void InitInternal(SaveMethod defaultMethod) {
            SystemPaths.FileAccessPermitted = Constants.FileAccessPermitted;
            if (defaultMethod != SaveMethod.SharedStorage)
            {
                if (defaultMethod == SaveMethod.LocalStorageCloudSync)
                {
                    setSaveManager(new FileManager_StorageFolder(SystemPaths.UserDataFolder(name, true), true));
                    setContentManager(new FileManager_StorageFolder(SystemPaths.ApplicationSupportFolder(name, true), false));
                    setOldManager(new FileManager_StorageFolder(SystemPaths.CacheFolder(name, true), false));
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            // Set only when both managers are ready at once; otherwise Update keeps polling. OldFM
            // is not part of this check.
            if (Saves != null && Saves.Initialized && Content != null && Content.Initialized)
            {
                Initialized = true;
            }
        }


        public static void Update()
        {
            if (!Initialized)
            {
                // Recomputed from scratch each frame: busy if either manager is still
                // initializing, and ready only if both exist and are ready.
                Initializing = false;
                Initialized = true;
                if (Saves != null)
                {
                    Initializing |= Saves.Initializing;
                    Initialized &= Saves.Initialized;
                } else
                {
                    Initialized = false;
                }

                if (Content != null)
                {
                    Initializing |= Content.Initializing;
                    Initialized &= Content.Initialized;
                } else
                {
                    Initialized = false;
                }

                if (!Initialized)
                {
                    if (Initializing)
                    {
                        initializing_frames += 1;
                        // 3 * 60 * 60 is 10800 frames, which is three minutes at 60 updates per
                        // second.
                        if (initializing_frames > 3 * 60 * 60)
                        {
                            throw new Exception("Could not initialize storage system in less than 3 minutes, terminating");
                        }
                    } else
                    {
                        // Neither manager is busy, yet storage is not ready, so the managers are
                        // built again and this frame's manager updates are skipped.
                        Init(name);
                        return;
                    }
                }
            }
            Saves.Update();
            Content.Update();
        }

        /// <summary>
        /// Only Saves and Content are told; the cache manager is not.
        /// </summary>
        public static void OnGameDeactivated()
        {
            if (Saves != null)
            {
                Saves.OnGameDeactivated();
            }
            if (Content != null)
            {
                Content.OnGameDeactivated();
            }
        }

        public static void OnGameActivated()
        {
            if (Saves != null)
            {
                Saves.OnGameActivated();
            }
            if (Content != null)
            {
                Content.OnGameActivated();
            }
        }
    }
}
