/*
 * Specializes AudioFile for four kinds of sound; each one maps its name into its own folder under
 * Audio and forwards to the shared Sound manager. BGM and BGS record the track they last started
 * in Sound.LastBGM and Sound.LastBGS. BGM uses that record to avoid restarting a track that is
 * already playing, and its stop and fade clear it so a later play starts afresh. For ME, BGM and
 * BGS an empty name stops that channel; for SE it does nothing.
 */
using System.IO;
using Android.Runtime;

namespace RPG
{
    public class ME : AudioFile
    {
        public ME() : base() { }
        public ME(System.IO.BinaryReader br) : base(br) { }
        public override void play()
        {
            if (name == "")
            {
                Sound.stop_ME();
            }
            else
            {
                Sound.play_ME("Audio/ME/" + name, volume, pitch);
            }
        }

        public override void stop()
        {
            Sound.stop_ME("Audio/ME/" + name);
        }

        public static void fade(int time)
        {
            Sound.fade_ME(time);
        }
    }

    public class SE : AudioFile
    {
        public SE() : base()
        {
            initialize("", 100, 100);
        }
        public SE(System.IO.BinaryReader br) : base(br) { }

        public override void play()
        {
            if (name != "")
            {
                Sound.play_SE("Audio/SE/" + name, volume, pitch);
            }
        }
        public override void stop()
        {
            Sound.stop_SE();
        }

        public static void Stop()
        {
            Sound.stop_SE();
        }
    }

    public class BGM : AudioFile
    {
        public BGM() : base() { }
        public BGM(System.IO.BinaryReader br) : base(br) { }
        public BGM(string name, int volume, int pitch) : base(name, volume, pitch) { }
        /// <summary>
        /// A track whose name matches LastBGM is left playing untouched, even if volume or pitch
        /// differ. For example, playing "Town" at volume 80 while "Town" runs at 100 changes
        /// nothing.
        /// </summary>
        public override void play()
        {
            if (name == "")
            {
                Sound.stop_BGM();
                Sound.LastBGM = null;
            }
            else
            {
                if (Sound.LastBGM == null || Sound.LastBGM.name != name)
                {
                    Sound.play_BGM("Audio/BGM/" + name, volume, pitch);
                    Sound.LastBGM = this;
                }
            }
        }
        /// <summary>
        /// Clearing LastBGM after stopping is what lets a later play of the same name start the
        /// track again.
        /// </summary>
        public override void stop()
        {
            Sound.stop_BGM("Audio/BGM/" + name);
            Sound.ClearLastBGM();
        }

        public static void fade(int time)
        {
            Sound.bgm_fade(time);
            Sound.ClearLastBGM();
        }

        public static void Pause()
        {
            Sound.bgm_pause();
        }
        public static void Unpause()
        {
            Sound.bgm_unpause();
        }
    }
    public class BGS : AudioFile
    {
        public BGS() : base() { }
        public BGS(System.IO.BinaryReader br) : base(br) { }
        public BGS(string name, int volume, int pitch) : base(name, volume, pitch) { }
        /// <summary>
        /// Unlike BGM, this always stops the current background sound first and restarts the new
        /// one, even when the name matches.
        /// </summary>
        public override void play()
        {
            Sound.stop_BGS();
            if (name == "")
            {
                Sound.ClearLastBGS();
                return;
            }

            Sound.play_BGS("Audio/BGS/" + name, volume, pitch);
            Sound.LastBGS = this;
        }

        public override void stop()
        {
            Sound.stop_BGS();
            Sound.ClearLastBGS();
        }

        public static void fade(int time)
        {
            Sound.bgs_fade(time);
            Sound.ClearLastBGS();
        }

        public static void Pause()
        {
            Sound.bgs_pause();
        }

        public static void Unpause()
        {
            Sound.bgs_unpause();
        }
    }
}
