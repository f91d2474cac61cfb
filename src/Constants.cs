/*
 * Keeps device and display settings as static fields and persists them in DeviceSettings.bin
 * through FileTools.Saves, so Saves must be set before Load or Save runs. The stored form of the
 * display switches is the private EnabledFeatures flag set. update_constants copies it into the
 * public bool fields that the rest of the game reads, and Save folds those bools back before
 * writing. Load reads the file, and it falls back to defaults and a fresh save when reading throws
 * or the FrameBufferScaling flag is missing. binary_write and binary_read must keep the same field
 * order.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace RPG
{
    public static class Constants
    {
        public static InputMode EnabledInputs = InputMode.All;

        public static bool has_dd1free_installed = false;
        public static bool respect_tilesafe = false;
        public static bool disable_advertising_banners = false;

        public static bool DeviceHasHWScaling = false;

        public static bool PreferMemoryOverPerformance = true;

        public static int beta_content = 0;

        public static bool developer_mode_enabled = false;

        /// <summary>
        /// Backing field of IsLowMemory; binary_read assigns it directly rather than through the
        /// property.
        /// </summary>
        public static bool _lowMemory = false;

        public static bool FrameBufferScaling = false;
        public static bool MenuBack;
        public static bool Lighting;
        public static bool MaxiTiles;
        public static bool FullScaleAnimations;

        public static Common.LoginProviderType loginProviderType;

        /// <summary>
        /// Starts as All until Load or reset replaces it; only its low eight bits ever reach the
        /// file.
        /// </summary>
        private static Features EnabledFeatures = Features.All;

        public static int current_endpoint_index = 0;
        public static String[] web_endpoints = new string[0];
        static String default_web_endpoint = "game-api.example";

        public static bool FileAccessPermitted = false;

        public const SurfaceFormat favoriteSurfaceFormat = SurfaceFormat.Color;

        public static bool IsLowMemory
        {
            get
            {
                return _lowMemory;
            }
            set
            {
                _lowMemory = value;
            }
        }

        public static void reset()
        {
            beta_content = 0;
            developer_mode_enabled = false;
            DeviceHasHWScaling = false;
            PreferMemoryOverPerformance = true;
            IsLowMemory = false;
            // The defaults leave out FullScaleAnimations. FrameBufferScaling must stay among them,
            // or the check in Load would reset again on every start.
            EnabledFeatures = Features.MenuBack | Features.FrameBufferScaling | Features.Lighting | Features.MaxiTiles;
            update_constants();
        }

        public static void binary_write(BinaryWriter bw)
        {
            // Written as an int, but the byte cast keeps only the flags in bits 0 to 7.
            bw.Write((int)(byte)EnabledFeatures);
            bw.Write(PreferMemoryOverPerformance);
            bw.Write(IsLowMemory);
            bw.Write(beta_content);
            bw.Write(current_endpoint_index);

            bw.Write(web_endpoints.Length);
            foreach (string s in web_endpoints)
            {
                bw.Write(s);
            }
        }
        public static void binary_read(BinaryReader br)
        {
            EnabledFeatures = (Features)(byte)br.ReadInt32();
            // A zero flag byte means no usable settings, so defaults are restored and the rest of
            // the stream is not read.
            if ((byte)EnabledFeatures == 0)
            {
                reset();
                return;
            }
            PreferMemoryOverPerformance = br.ReadBoolean();
            _lowMemory = br.ReadBoolean();
            beta_content = br.ReadInt32();
            // If the stream ends or fails in the endpoint section, the error is swallowed and the
            // fields read so far are kept. current_endpoint_index may then be new while
            // web_endpoints is old or only partly filled.
            try {
                current_endpoint_index = br.ReadInt32();
                web_endpoints = new string[br.ReadInt32()];
                for (int i = 0; i < web_endpoints.Length; i++)
                {
                    web_endpoints[i] = br.ReadString();
                }
            } catch {
            }
        }

        public static string current_endpoint
        {
            get
            {
                // Any index outside the array falls back to the default host, e.g. index 0 with an
                // empty array, or index -1.
                if (current_endpoint_index >= 0 && current_endpoint_index < web_endpoints.Length)
                {
                    return web_endpoints[current_endpoint_index];
                }
                return default_web_endpoint;
            }
        }

        static bool saving = false;

        public static void ToggleFeature(Features feature, bool enable)
        {
            if (enable)
            {
                EnabledFeatures |= feature;
            } else
            {
                // XOR with All gives every flag but this one, so the AND clears just these bits;
                // e.g. clearing Lighting leaves MenuBack set.
                EnabledFeatures &= Features.All ^ feature;
            }
            // Save calls this method itself, and the flag stops that from recursing into another
            // Save. Save folds the bool fields back, so they take the new flags first.
            if (!saving)
            {
                update_constants();
                Save();
            }
        }

        public static void Load()
        {
            // If the read fails, the catch resets and saves defaults while read access is still
            // open. EndStorageAccess runs afterwards on both paths because the catch does not
            // rethrow.
            FileTools.Saves.BeginStorageAccess(StorageAccessRequest.Read, false);
            try
            {
                using (BinaryReader br = FileTools.Saves.OpenStreamBinaryRead("DeviceSettings.bin"))
                {
                    binary_read(br);
                }
            }
            catch (Exception)
            {
                reset();
                Save();
            }
            FileTools.Saves.EndStorageAccess(StorageAccessRequest.Read, false);

            // A file saved with FrameBufferScaling off passes binary_read but is replaced here by
            // defaults.
            if (!EnabledFeatures.HasFlag(Features.FrameBufferScaling))
            {
                reset();
                Save();
            }

            update_constants();
        }

        /// <summary>
        /// Must follow every change to EnabledFeatures, or the bool fields keep showing the old
        /// switches.
        /// </summary>
        private static void update_constants()
        {
            FrameBufferScaling = EnabledFeatures.HasFlag(Features.FrameBufferScaling);
            MenuBack = EnabledFeatures.HasFlag(Features.MenuBack);
            Lighting = EnabledFeatures.HasFlag(Features.Lighting);
            MaxiTiles = EnabledFeatures.HasFlag(Features.MaxiTiles);
            FullScaleAnimations = EnabledFeatures.HasFlag(Features.FullScaleAnimations);
        }

        public static bool RefreshRateAvailable = true;

        public static void Save()
        {
            FileTools.Saves.BeginStorageAccess(StorageAccessRequest.Write, true);
            // Set before the ToggleFeature calls so that each one only edits the flags instead of
            // saving again.
            saving = true;
            // Assigning a bool field directly is enough for it to persist, because these calls
            // turn it into a flag before the write.
            ToggleFeature(Features.FrameBufferScaling, FrameBufferScaling);
            ToggleFeature(Features.MenuBack, MenuBack);
            ToggleFeature(Features.Lighting, Lighting);
            ToggleFeature(Features.MaxiTiles, MaxiTiles);
            ToggleFeature(Features.FullScaleAnimations, FullScaleAnimations);

            // A failed write is ignored: the settings stay in memory only, and saving is still
            // cleared below.
            try
            {
                using (Stream wr = FileTools.Saves.CreateFile("DeviceSettings.bin"))
                {
                    BinaryWriter bw = new BinaryWriter(wr);
                    binary_write(bw);
                    // Disposing the writer also closes the file stream, before the using block
                    // disposes it again.
                    bw.Dispose();
                }
            }
            catch
            {

            }
            saving = false;
            FileTools.Saves.EndStorageAccess(StorageAccessRequest.Write, false);
        }
    }
}
