/*
 * Base audio record holding a file name, volume and pitch, serialized as a string followed by two
 * Int32s. All playback goes through the static Sound manager shared by every instance, so Sound
 * must be set before play or stop is called. The base play treats the file as a sound effect.
 */
using System.IO;
using Android.Runtime;

namespace RPG
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class AudioFile
    {
        public static SoundManager Sound;
        #region AudioFile

        public string name = "";
        public int volume = 100;
        public int pitch = 100;

        public AudioFile() { initialize("", 100, 100); }
        public AudioFile(string name, int volume) { initialize(name, volume, 100); }
        public AudioFile(string name, int volume, int pitch) { initialize(name, volume, pitch); }
        public AudioFile(System.IO.BinaryReader br) {
            name = br.ReadString();
            volume = br.ReadInt32();
            pitch = br.ReadInt32();
        }

        public void initialize(string name, int volume, int pitch)
        {
            this.name = name;
            this.volume = volume;
            this.pitch = pitch;
        }
        /// <summary>
        /// An empty name plays nothing; otherwise the name is prefixed with the SE folder path.
        /// </summary>
        public virtual void play() {
            if (name != "")
                Sound.play_SE("Audio/SE/" + name, volume, pitch);
        }

        public virtual void stop()
        {
            Sound.stop_SE();
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(this.name);
            bw.Write(this.volume);
            bw.Write(this.pitch);
        }

        /// <summary>
        /// Writes the same layout as binary_write, so reading it back yields an empty name with
        /// volume and pitch 0.
        /// </summary>
        public static void WriteEmpty(System.IO.BinaryWriter bw)
        {
            bw.Write("");
            bw.Write(0);
            bw.Write(0);
        }

        #endregion
    }
}
