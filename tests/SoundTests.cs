/*
 * Drives SoundManager inside GameHost.Run. Each test installs a fresh manager as AudioFile.Sound
 * and plays SE, BGM, BGS and ME through the record types or the manager. It advances time with
 * update(16), then reads MediaPlayer and, by reflection, the manager's private BGS instance and
 * instance list. Mute, fades and ME hand-back take effect on update, so the order of update calls
 * matters.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using RPG;
using Xunit;

public class SoundTests
{
    /// <summary>
    /// Creates the sound and song assets the tests load, once before any test runs.
    /// </summary>
    static SoundTests()
    {
        GameHost.WriteSoundEffect("Audio/SE/Bell");
        GameHost.WriteSoundEffect("Audio/SE/Cursor");
        GameHost.WriteSoundEffect("Audio/BGS/Rain");
        GameHost.WriteSong("Audio/BGM/Theme");
        GameHost.WriteSong("Audio/ME/Fanfare");
    }

    /// <summary>
    /// Unmutes and stops whatever earlier tests left playing, then one update settles the new
    /// manager before use.
    /// </summary>
    static SoundManager NewSoundManager()
    {
        Preferences.IsMuted = false;
        MediaPlayer.Stop();
        var sound = AudioFile.Sound = new SoundManager();
        sound.update(16);
        return sound;
    }

    static SoundEffectInstance PlayingBGS(SoundManager sound)
    {
        return (SoundEffectInstance)typeof(SoundManager).GetField("BGS", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sound);
    }

    [Fact]
    public void Sounds_and_songs_play_fade_to_silence_and_follow_the_mute()
    {
        GameHost.Run(() =>
        {
            var sound = NewSoundManager();
            var se = new SE();
            se.initialize("Bell", 100, 100);
            se.play();
            sound.play_cursor();
            // The last instance in the private list is taken as the cursor sound just played, and
            // kept to check its disposal at the end.
            var instances = (List<SoundEffectInstance>)typeof(SoundManager).GetField("instance_strong_list", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sound);
            var cursor = instances[instances.Count - 1];
            Assert.True(Cache.SElist.ContainsKey("Bell") && Cache.SElist.ContainsKey("Cursor"));
            var bgm = new BGM("Theme", 100, 100);
            bgm.play();
            sound.update(16);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Same(bgm, sound.LastBGM);
            new BGS("Rain", 100, 100).play();
            Assert.Equal(SoundState.Playing, PlayingBGS(sound).State);

            // Muting stops the BGM and drops the BGS instance; unmuting starts both again on the
            // next update.
            Preferences.IsMuted = true;
            sound.update(16);
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            Assert.Null(PlayingBGS(sound));
            Preferences.IsMuted = false;
            sound.update(16);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Equal(SoundState.Playing, PlayingBGS(sound).State);

            // 1000 ms fades over 70 updates of 16 ms, 1120 ms in all, must finish and leave both
            // tracks stopped.
            BGM.fade(1000);
            BGS.fade(1000);
            for (int i = 0; i < 70; i++)
                sound.update(16);
            Assert.False(sound.BGMfading || sound.BGSfading);
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
            Assert.Null(PlayingBGS(sound));

            // A BGM stopped before a mute cycle must stay stopped when sound comes back.
            bgm.play();
            bgm.stop();
            Preferences.IsMuted = true;
            sound.update(16);
            Preferences.IsMuted = false;
            sound.update(16);
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);

            // Once the cursor sound has finished, the next update disposes its instance.
            SpinWait.SpinUntil(() => cursor.State == SoundState.Stopped, 2000);
            sound.update(16);
            Assert.True(cursor.IsDisposed);
        });
    }

    [Fact]
    public void A_BGS_fades_from_its_own_volume_and_can_be_replaced_while_playing()
    {
        GameHost.Run(() =>
        {
            var sound = NewSoundManager();
            // Playing the BGS again replaces the instance even with the same file, and the old one
            // is disposed by the second update.
            sound.play_BGS("Audio/BGS/Rain", 50, 100);
            var first = PlayingBGS(sound);
            var volume = first.Volume;
            sound.play_BGS("Audio/BGS/Rain", 50, 100);
            Assert.NotSame(first, PlayingBGS(sound));
            sound.update(16);
            sound.update(16);
            Assert.True(first.IsDisposed);

            // After one 16 ms step of a 1000 ms fade, the volume starts from the current volume
            // and stays within 80 % of it.
            BGS.fade(1000);
            sound.update(16);
            Assert.InRange(PlayingBGS(sound).Volume, volume * 0.8f, volume);
            BGS.Pause();
            Assert.Equal(SoundState.Paused, PlayingBGS(sound).State);
            BGS.Unpause();
            Assert.Equal(SoundState.Playing, PlayingBGS(sound).State);
            // Playing an empty BGS clears the current one.
            new BGS().play();
            Assert.Null(PlayingBGS(sound));
        });
    }

    [Fact]
    public void An_ME_holds_the_BGM_back_until_it_stops_and_volumes_apply()
    {
        GameHost.Run(() =>
        {
            var sound = NewSoundManager();
            new BGM("Theme", 100, 100).play();
            sound.update(16);
            BGM.Pause();
            Assert.Equal(MediaState.Paused, MediaPlayer.State);
            BGM.Unpause();
            // A music volume of 50 does not reach MediaPlayer as 0.5; the test expects about
            // 0.151.
            sound.MusicVolume_100 = 50;
            Assert.Equal(0.151f, MediaPlayer.Volume, 3);
            sound.MusicVolume_100 = 100;

            var me = new ME();
            me.initialize("Fanfare", 100, 100);
            // An ME plays once without repeat, and when it fades out the BGM returns with repeat
            // on.
            me.play();
            Assert.False(MediaPlayer.IsRepeating);
            Assert.Same(Cache.ME("Audio/ME/Fanfare"), MediaPlayer.Queue.ActiveSong);
            ME.fade(1000);
            for (int i = 0; i < 70; i++)
                sound.update(16);
            Assert.Same(Cache.BGM("Audio/BGM/Theme"), MediaPlayer.Queue.ActiveSong);
            Assert.True(MediaPlayer.IsRepeating);

            // Clearing the cache twice must not fail, and with sound volume 0 an SE plays without
            // being cached. Volumes are then restored and the BGM stopped for later tests.
            sound.SoundVolume_100 = 0;
            Cache.ClearAudio();
            Cache.ClearAudio();
            new SE(RecordTests.Written(new AudioFile("Bell", 100, 100).binary_write)).play();
            Assert.False(Cache.SElist.ContainsKey("Bell"));
            sound.SoundVolume_100 = 100;
            sound.stop_BGM();
        });
    }
}
