/*
 * Plays and fades four kinds of game audio: background music (BGM) and music effects (ME) through
 * the shared MediaPlayer, and background sounds (BGS) and one-shot effects (SE) as
 * SoundEffectInstance objects loaded through Cache. The play_ and stop_ methods set the current
 * track fields and volumes. update, called once per frame, advances fades, restarts the BGM once
 * an ME ends, finishes stopping a handed-off BGS, disposes stopped instances and counts down the
 * repeat block on recently played names. Volumes pass through calc_exp, scaled by the track
 * volume, its fade factor and the user music or sound level. A change in Preferences.IsMuted is
 * detected in update, which stops or restarts the recorded BGM and BGS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace RPG {
	public class SoundManager {
		public BGS   LastBGS;
		public BGM   LastBGM;
		/// <summary>
		/// Set by the fade methods; update clears each flag when its fade completes or its track is
		/// gone.
		/// </summary>
		public bool  BGSfading;
		public bool  BGMfading;
		public bool  MEfading;

		/// <summary>
		/// ME and BGM share the one MediaPlayer, and MediaPlayer_Now_Playing records which of them
		/// was last started. Fades and stops only touch the player while it still holds their own
		/// song.
		/// </summary>
		private Song      ME;
		private Song      BGM;
		private SoundEffectInstance SE;
		private SoundEffectInstance BGS;
		private Song MediaPlayer_Now_Playing;

		private float BGSvolume;
		private float BGMvolume;
		private float MEvolume;
		private float SEvolume;
		
		/// <summary>
		/// Each update adds 16 to a fade clock, and the fade finishes once clock divided by fadeoff
		/// passes about 0.9.
		/// </summary>
		private float BGStime;
		private float BGMtime;
		private float MEtime;
		private float BGSfadeoff;
		private float BGMfadeoff;
		private float MEfadeoff;
		
		/// <summary>
		/// Set when an ME starts while a BGM exists, or when a BGM is requested during an ME.
		/// update then plays the BGM again once the player reports Stopped or Paused, and clears
		/// the flag.
		/// </summary>
		private bool meStoppingBGM;
		
        /// <summary>
        /// The stored level is clamped to 0..1, so a MusicVolume_100 of 150 becomes 1. The getter
        /// reports 0 while muted but keeps the stored level for unmuting.
        /// </summary>
        private float musicVolume {
            get {
                if (Preferences.IsMuted) return 0;
                return _musicVolume;
            }
            set {
                _musicVolume = MathHelper.Min(MathHelper.Max(value, 0), 1);
                apply_bgm_volume_change();
            }
        }
        /// <summary>
        /// Uses the same clamp and mute rule as musicVolume. BGS, ME, SE and system sounds all
        /// share it, so the setter refreshes the three volumes that are held in fields.
        /// </summary>
        private float user_sound_volume
        {
            get
            {
                if (Preferences.IsMuted) return 0;
                return _soundVolume;
            }
            set
            {
                _soundVolume = MathHelper.Min(MathHelper.Max(value, 0), 1);
                apply_bgs_volume_change();
                apply_me_volume_change();
                apply_se_volume_change();
            }
        }
        private void apply_bgm_volume_change() {
            // MediaPlayer.Volume is shared by BGM and ME, so this only writes it while the game
            // controls playback and no ME is playing.
            float f = Math.Min(1, Math.Max(0, calc_exp(BGMvolume * bgm_fade_factor * musicVolume)));
            if (BGM != null && MediaPlayer.GameHasControl && !(ME != null && MediaPlayer_Now_Playing == ME && MediaPlayer.State == MediaState.Playing)) {
                if (MediaPlayer.Volume != f)
                    MediaPlayer.Volume = f;
            }
        }
        /// <summary>
        /// Writes MediaPlayer.Volume only while the player was last given the ME, so the BGM level
        /// is not overwritten with the ME level.
        /// </summary>
        private void apply_me_volume_change() {
            float f = Math.Min(1, Math.Max(0, calc_exp(MEvolume * me_fade_factor * user_sound_volume)));
            if (MediaPlayer_Now_Playing != null && MediaPlayer_Now_Playing == ME)
                if (ME != null && MediaPlayer.GameHasControl) {
                    if (MediaPlayer.Volume != f)
                        MediaPlayer.Volume = f;
                }
        }
        /// <summary>
        /// Reaches only the newest SE instance. Earlier effects and system sounds keep the volume
        /// they started with.
        /// </summary>
        private void apply_se_volume_change() {
            if (SE != null) SE.Volume = Math.Min(1, Math.Max(0, calc_exp(SEvolume * user_sound_volume)));
        }
        /// <summary>
        /// Maps a linear level onto a curve where each 0.2 below 1 halves the power term. For
        /// example, x=1 gives (1-0.03)*1.03 ≈ 0.999, x=0.5 gives (2^-2.5-0.03)*1.03 ≈ 0.151, and
        /// x=0 gives about 0.0013. Callers clamp the result to 0..1.
        /// </summary>
        private float calc_exp(float x) {
            return (float)((Math.Pow(2, ((((x * 100) - 100) / 20))) - .03) * 1.03);
        }
        private void apply_bgs_volume_change() {
            if (BGS != null) BGS.Volume = Math.Min(1, Math.Max(0, calc_exp(BGSvolume * bgs_fade_factor * user_sound_volume)));
        }
        /// <summary>
        /// Fade factors multiply the track volume. Each starts at 1 and returns to 1 when a new
        /// track of its kind starts or a fade finds no track.
        /// </summary>
        private float bgm_fade_factor = 1;
        private float me_fade_factor = 1;
        private float bgs_fade_factor = 1;
        private float _musicVolume = 1;
        private float _soundVolume = 1;
        /// <summary>
        /// Starts as true, so the first update while not muted takes the unmute path. That replays
        /// the empty unmute records, which start nothing.
        /// </summary>
        private bool last_muted = true;

        /// <summary>
        /// Maps each name to the number of updates it still stays blocked. While a name is present,
        /// play_system_sound and play_SE skip it.
        /// </summary>
        private Dictionary<String, int> recently_played_sounds = new Dictionary<String, int>();
        /// <summary>
        /// Holds loaded system sounds by name, including null results, until ClearDictionaries or
        /// dispose.
        /// </summary>
        private Dictionary<String, SoundEffect> system_sounds = new Dictionary<String, SoundEffect>();

        //Strong reference list to keep the SoundEffectInstances playing
        private List<SoundEffectInstance> instance_strong_list = new List<SoundEffectInstance>();
        List<SoundEffectInstance> SEIs_playing = new List<SoundEffectInstance>();

        /// <summary>
        /// Hold the last requested BGM and BGS. They are recorded even when muted or when loading
        /// fails, so applyUnmuted can request them again; a null name means nothing to restore.
        /// </summary>
        private BGM bgm_for_unmute = new BGM(null, 0, 0);
        private BGS bgs_for_unmute = new BGS(null, 0, 0);

        /// <summary>
        /// A BGS handed over by stop_BGS, which later updates stop and dispose.
        /// </summary>
        private SoundEffectInstance BGStoSTOP;

        public SoundManager() {
            MediaPlayer.MediaStateChanged += MediaPlayer_MediaStateChanged;
        }

        private void MediaPlayer_MediaStateChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// The fade clocks advance a fixed 16 per call, so fade lengths count in those units.
        /// </summary>
        public void update(float dt) {
            // On a mute change the tracks are first stopped or restarted, then all four volumes
            // are reapplied so they pick up the 0 or the restored level.
            if (Preferences.IsMuted != last_muted) {
                if (Preferences.IsMuted) applyMuted();
                else applyUnmuted();
                apply_bgm_volume_change();
                apply_bgs_volume_change();
                apply_me_volume_change();
                apply_se_volume_change();
                last_muted = Preferences.IsMuted;
            }

            if (BGSfading) {
                if (BGS != null) {
                    // Trace with BGSfadeoff = 1000. After 56 calls the clock is 896, and 1 - 0.896
                    // = 0.104 rounds down to 0.10; after 57 it is 912, 0.088 rounds to 0.05 and
                    // the sound stops. A fadeoff of 0 makes the ratio infinite, which is clamped
                    // to 1, so the sound stops on the first call.
                    BGStime += 16;
                    // As with the BGM and ME fades, the factor goes from 1 down to 0;
                    // apply_bgs_volume_change multiplies it by BGSvolume.
                    float fade_factor_dense = MathHelper.Lerp(1, 0, Math.Min(BGStime / BGSfadeoff, 1));
                    bgs_fade_factor = round(fade_factor_dense, 5f/100);
                    apply_bgs_volume_change();
                    // As with the BGM, the stop comes when the rounded factor reaches 0.05, which
                    // calc_exp already makes near silence.
                    if (bgs_fade_factor <= 5f/100) {
                        BGS.Stop();
                        BGSfading = false;
                        BGS.Dispose();
                        BGS = null;
                    }
                } else {
                    // With no BGS left there is nothing to fade, so the flag and factor reset for
                    // the next BGS.
                    BGSfading = false;
                    bgs_fade_factor = 1;
                }
            }
            if (BGMfading) {
                if (BGM != null) {
                    BGMtime += 16;
                    float fade_factor_dense = MathHelper.Lerp(1, 0, Math.Min(BGMtime / BGMfadeoff, 1));
                    bgm_fade_factor = round(fade_factor_dense, 5f/100);
                    apply_bgm_volume_change();
                    if (bgm_fade_factor <= 5f/100) {
                        // The player is stopped only while it still holds the BGM, so an ME
                        // playing at that moment goes on. Clearing the unmute record keeps
                        // unmuting from restarting a faded track.
                        if (MediaPlayer_Now_Playing == BGM) MediaPlayer.Stop();
                        if (MediaPlayer_Now_Playing == BGM) MediaPlayer_Now_Playing = null;
                        BGMfading = false;
                        BGM = null;
                        bgm_for_unmute = new BGM(null, 0, 0);
                    }
                } else {
                    BGMfading = false;
                    bgm_fade_factor = 1;
                }
            }
            if (MEfading) {
                // The ME fade runs only while the player holds the ME. Otherwise ME is dropped and
                // the fade is cancelled.
                if (ME != null && MediaPlayer_Now_Playing == ME) {
                    MEtime += 16;
                    float fade_factor_dense = MathHelper.Lerp(1, 0, Math.Min(MEtime / MEfadeoff, 1));
                    me_fade_factor = round(fade_factor_dense, 5f/100);
                    apply_me_volume_change();
                    if (me_fade_factor <= 0.05) {
                        MediaPlayer.Stop();
                        MEfading = false;
                        ME = null;
                    }
                } else {
                    ME = null;
                    MEfading = false;
                    me_fade_factor = 1;
                }
            }
            // Stopping takes at least two calls: a playing instance gets Stop on one call and is
            // disposed on a later call that finds it no longer Playing.
            if (BGStoSTOP != null) {
                if (BGStoSTOP.IsDisposed) {
                    BGStoSTOP = null;
                } else {
                    if (BGStoSTOP.State == SoundState.Playing)
                        BGStoSTOP.Stop();
                    else {
                        BGStoSTOP.Dispose();
                        BGStoSTOP = null;
                    }
                }
            }
            if (meStoppingBGM) {
                // Paused counts as finished here as well as Stopped. If stop_BGM cleared BGM in
                // the meantime, only the flag is reset.
                if (MediaPlayer.State == MediaState.Stopped || MediaPlayer.State == MediaState.Paused) {
                    if (BGM != null) {
                        // MediaPlayer.Volume may still hold the ME level, so the BGM level is
                        // written back before Play.
                        apply_bgm_volume_change();
                        try {
                            MediaPlayer.IsRepeating = true;
                            MediaPlayer.Play(BGM);
                            MediaPlayer_Now_Playing = BGM;
                        } catch (Exception e) {
                            MyDebug.WriteLine(e);
                        }
                    }
                    meStoppingBGM = false;
                }
            }
            // Entries are removed in place. i-- makes sure the element that moves into slot i is
            // still checked. A stopped instance is disposed here, unless it is still the SE or BGS.
            if (instance_strong_list.Count > 0) {
                for (int i = 0; i < instance_strong_list.Count; i++) {
                    var sei = instance_strong_list[i];
                    if (sei.IsDisposed || (sei.State == SoundState.Stopped && sei != SE && sei != BGS)) {
                        sei.Dispose();
                        instance_strong_list.RemoveAt(i);
                        i--;
                    }
                }
            }
            if (recently_played_sounds.Count > 0) {
                // A name set to 10 drops by one each call and is removed on the call that finds 0,
                // so it stays blocked until the 11th update after it played. i-- rechecks index i
                // after a removal.
                for (int i = 0; i < recently_played_sounds.Count; i++) {
                    var e = recently_played_sounds.ElementAtOrDefault(i);
                    if (e.Value == 0) {
                        recently_played_sounds.Remove(e.Key);
                        i--;
                        continue;
                    }
                    recently_played_sounds[e.Key] = e.Value - 1;
                }
            }
        }
        /// <summary>
        /// Rounds down to a multiple of rounding: 0.37 / 0.05 = 7.4, cast to 7, gives 0.35. The
        /// fade volume therefore moves in 0.05 steps and reaches 0.05 before 0.
        /// </summary>
        private float round(float fade_factor_dense, float rounding) {
            return ((int)(fade_factor_dense / rounding)) * rounding;
        }

        /// <summary>
        /// Plays a new instance at the user sound level alone, with no per-call volume or pitch.
        /// The instance stays in instance_strong_list until update finds it stopped. SE is not set,
        /// so stop_SE does not reach these sounds.
        /// </summary>
        private void play_system_sound(String name) {
            if (Preferences.IsMuted || user_sound_volume == 0) return;

            SoundEffect sound = null;
            if (recently_played_sounds.Count > 0) {
                if (recently_played_sounds.ContainsKey(name))
                    return;
            }

            // A null from Cache.SE is stored as well, so a missing sound is not looked up again
            // until the dictionary is cleared.
            if (!system_sounds.TryGetValue(name, out sound)) {
                sound = Cache.SE(name);
                system_sounds.Add(name, sound);
            }
            if (sound == null) return;
            try {
                var sei = sound.CreateInstance();
                sei.Volume = Math.Min(1, Math.Max(0, calc_exp(user_sound_volume)));
                sei.Play();
                instance_strong_list.Add(sei);
                // Blocks this name from playing again for the countdown in update.
                recently_played_sounds[name] = 10;
            }
            catch (Exception e) {
                MyDebug.WriteLine("ERROR PLAYNG SOUND :");
                MyDebug.WriteLine(e);
            }
        }
        public void ClearDictionaries() {
            system_sounds.Clear();
        }
        public void play_cursor() {
            play_system_sound(@"Audio\SE\Cursor");
        }
        public void play_decision() {
            play_system_sound(@"Audio\SE\Decision1");
        }
        public void play_buzzer() {
            play_system_sound(@"Audio\SE\Buzzer1");
        }

        public void play_cancel() {
            play_system_sound(@"Audio\SE\Cancel");
        }
        public void play_use_item() {
            play_system_sound(@"Audio\SE\Item1");
        }
        public void play_save() {
            play_system_sound(@"Audio\SE\Save");
        }
        public void play_load() {
            play_system_sound(@"Audio\SE\Load");
        }
        public void play_actor_collapse() {
            play_system_sound(@"Audio\SE\Collapse2");
        }
        public void play_enemy_collapse() {
            play_system_sound(@"Audio\SE\Collapse1");
        }
        public void play_escape() {
            play_system_sound(@"Audio\SE\Run");
        }
        public void play_enemy_attack() {
            play_system_sound(@"Audio\SE\Attack2");
        }
        public void play_miss() {
            play_system_sound(@"Audio\SE\Miss");
        }
        public void play_evasion() {
            play_system_sound(@"Audio\SE\Evasion");
        }
        public void play_actor_damage() {
            play_system_sound(@"Audio\SE\Damage2");
        }
        public void play_enemy_damage() {
            play_system_sound(@"Audio\SE\Damage1");
        }
        public void play_recovery() {
            play_system_sound(@"Audio\SE\Recovery");
        }
        public void play_equip() {
            play_system_sound(@"Audio\SE\Equip");
        }
        public void play_battle_start() {
            play_system_sound(@"Audio\SE\Battle1");
        }
        public void play_use_skill() {
            play_system_sound(@"Audio\SE\Skill");
        }
        public void play_shop() {
            play_system_sound(@"Audio\SE\Shop");
        }
        public void play_critical() {
            play_system_sound(@"Audio\SE\Applause");
        }
        /// <summary>
        /// Each call replaces SE, so stop_SE and later volume changes reach only the newest effect.
        /// The previous instance stays in instance_strong_list until it stops.
        /// </summary>
        public void play_SE(string name, int volume, int pitch) {
            if (Preferences.IsMuted || user_sound_volume == 0) return;

            if (name == "Audio/SE/Move") return;
            if (recently_played_sounds.ContainsKey(name)) return;

            var sound = Cache.SE(name);
            if (sound == null) return;

            SE = sound.CreateInstance();
            instance_strong_list.Add(SE);
            // A pitch of 100 maps to 0, 150 to 0.5 and 50 to -0.5. A volume of 80 gives SEvolume
            // 0.8.
            SE.Pitch = (pitch - 100) / 100f;
            SEvolume = volume / 100f;
            apply_se_volume_change();
            try {
                SE.Play();
                recently_played_sounds[name] = 10;
            } catch (Exception e) {
                MyDebug.WriteLine("ERROR PLAYNG SOUND :");
                MyDebug.WriteLine(e);
            }
        }
        public void play_BGM(string name, int volume, int pitch) {
            // The request is recorded before the mute and null checks, so a BGM asked for while
            // muted starts on unmute.
            bgm_for_unmute = new BGM(name, volume, pitch);
            if (Preferences.IsMuted || name == null || musicVolume == 0) return;
            var song = Cache.BGM(name);
            if (song == null) {
                return;
            }
            if (MediaPlayer.Queue == null) throw new NullReferenceException("MediaPlayer.Queue");
            // A BGM that is already playing is stopped. If the player holds the ME, it keeps
            // playing and the new BGM waits.
            if (BGM != null && MediaPlayer.State == MediaState.Playing && MediaPlayer.Queue.ActiveSong != ME) {
                MediaPlayer.Stop();
            }

            BGM = song;
            BGMfading = false;
            bgm_fade_factor = 1;
            BGMvolume = volume / 100f;

            // During an ME the new BGM is only stored, and update starts it once the ME ends.
            if (MediaPlayer.Queue.ActiveSong == ME) {
                meStoppingBGM = true;
                return;
            }
            if (MediaPlayer.GameHasControl) {
                MediaPlayer.IsRepeating = true;
                try {
                    MediaPlayer.Play(BGM);
                    MediaPlayer_Now_Playing = BGM;
                } catch (Exception e) {
                    MyDebug.WriteLine(e);
                }
            }
            // Runs after Play, so the new BGMvolume and reset fade factor take effect. It writes
            // nothing while an ME is playing.
            apply_bgm_volume_change();
        }
        public void play_BGS(string name, int volume, int pitch) {
            bgs_for_unmute = new BGS(name, volume, pitch);
            if (Preferences.IsMuted || name == null || user_sound_volume == 0) return;
            var sound = Cache.BGS(name);
            if (sound == null) return;
            // stop_BGS hands the playing BGS to BGStoSTOP, and update finishes stopping and
            // disposing it.
            if (BGS != null && BGStoSTOP != BGS) {
                stop_BGS();
            }

            // Each BGS is a new looped instance. The fade factor and flag reset, so a fade started
            // on the old sound does not carry over.
            BGS = sound.CreateInstance();
            instance_strong_list.Add(BGS);
            BGS.IsLooped = true;
            bgs_fade_factor = 1;
            BGSfading = false;
            BGS.Pitch = (pitch - 100) / 100f;
            BGSvolume = volume / 100f;
            apply_bgs_volume_change();
            try {
                BGS.Play();
            } catch (Exception e) {
                MyDebug.WriteLine("ERROR PLAYNG SOUND :");
                MyDebug.WriteLine(e);
            }
        }
        /// <summary>
        /// Stops whatever the player holds, including the BGM, and plays the ME once without
        /// repeating. ME is never recorded for unmute.
        /// </summary>
        public void play_ME(string name, int volume, int pitch) {
            if (Preferences.IsMuted || user_sound_volume == 0) return;
            var song = Cache.ME(name);
            if (song == null) return;
            ME = song;
            me_fade_factor = 1;
            MEfading = false;
            MEvolume = volume / 100f;

            // Set before the control check, so fades and stop_ME treat the ME as current even when
            // the game could not start it.
            MediaPlayer_Now_Playing = ME;
            
            if (MediaPlayer.GameHasControl) {
                MediaPlayer.IsRepeating = false;
                try {
                    // Exceptions from Stop or Play are swallowed, leaving ME and
                    // MediaPlayer_Now_Playing set.
                    if (MediaPlayer.State != MediaState.Stopped) {
                        MediaPlayer.Stop();
                    }
                    MediaPlayer.Play(ME);
                }
                catch {
                }
            }
            // update restarts this BGM once the ME finishes.
            if (BGM != null) {
                meStoppingBGM = true;
            }
            apply_me_volume_change();
        }

        /// <summary>
        /// The player is stopped only when it holds the ME, but ME is cleared in every case.
        /// </summary>
        public void stop_ME() {
            if (ME == MediaPlayer_Now_Playing && ME != null && MediaPlayer.GameHasControl) {
                MediaPlayer.Stop();
                if (MediaPlayer_Now_Playing == ME) MediaPlayer_Now_Playing = null;
            }
            ME = null;
        }
        public void stop_SE() {
            if (SE == null) return;
            // Stops only the newest SE, at once rather than letting it play out.
            SE.Stop(true);
        }
        /// <summary>
        /// Clears LastBGM and the unmute record even when no BGM is set, so unmuting will not
        /// restart it.
        /// </summary>
        public void stop_BGM() {
            ClearLastBGM();
            bgm_for_unmute = new BGM(null, 0, 0);
            if (BGM == null) return;
            if (MediaPlayer.GameHasControl) {
                // During an ME only the field is cleared, which keeps update from restarting the
                // BGM.
                if (meStoppingBGM) {
                    BGM = null;
                }
                else if (MediaPlayer_Now_Playing == BGM) {
                    MediaPlayer.Stop();
                    MediaPlayer_Now_Playing = null;
                }
            }
            BGM = null;
        }
        /// <summary>
        /// Stops the BGS at once and hands it to BGStoSTOP, disposing any earlier handed-off
        /// instance. bgs_for_unmute is left as it is.
        /// </summary>
        public void stop_BGS() {
            if (BGS != null) {
                if (!BGS.IsDisposed) {
                    BGS.IsLooped = false;
                    BGS.Stop(true);
                    if (BGStoSTOP != null && !BGStoSTOP.IsDisposed)
                        BGStoSTOP.Dispose();
                    BGStoSTOP = BGS;
                }
                BGS = null;
            }
        }

        public void stop_BGM(string p) {
            stop_BGM();
        }
        public void stop_ME(string p) {
            stop_ME();
        }
		/// <summary>
		/// Starts a fade of the given length in clock units of 16 per update, so 1000 ends after 57
		/// calls. A later play_BGM cancels it.
		/// </summary>
		public void bgm_fade(int time) {
			BGMfadeoff = time;
			BGMtime=0;
			BGMfading=true;
		}

        /// <summary>
        /// Pauses or resumes whatever the player holds, but only while a BGM is set.
        /// </summary>
        public void bgm_pause() {
            if (BGM != null && MediaPlayer.GameHasControl) { MediaPlayer.Pause(); }
        }
        public void bgm_unpause() {
            if (BGM != null && MediaPlayer.GameHasControl) { MediaPlayer.Resume(); }
        }

        public void bgs_fade(int time) {
			BGSfadeoff = time;
			BGStime=0;
			BGSfading=true;
		}

        public void bgs_pause() {
            if (BGS != null) {BGS.Pause();}
        }
        public void bgs_unpause() {
            // Resumes only a paused, undisposed instance, and ignores any exception from Resume.
            if (BGS != null && !BGS.IsDisposed && BGS.State == SoundState.Paused) {
				try {BGS.Resume();}
				catch {}
			}
        }
        public void fade_ME(int time) {
			MEfadeoff = time;
			MEtime=0;
			MEfading=true;
		}
		public void ClearLastBGS() {
			LastBGS = null;
		}
		public void ClearLastBGM() {
			LastBGM = null;
		}

        /// <summary>
        /// Scales between 0..100 and 0..1, truncating on read. It reads 0 while muted.
        /// </summary>
        public int MusicVolume_100 {
            get {
                return (int)(musicVolume * 100);
            }
            set {
                musicVolume = value / 100f;
            }
        }

        public int SoundVolume_100 {
            set {
                user_sound_volume = value / 100f;
            }
            get {
                return (int)(user_sound_volume * 100f);
            }
        }

        public void CheckResume() {

        }

        public void OnGameDeActivated()
        {
            
        }

        public void OnGameActivated()
        {
            
        }

        /// <summary>
        /// Replays the recorded requests through the normal play methods, which record them again.
        /// </summary>
        private void applyUnmuted()
        {
            play_BGM(bgm_for_unmute.name, bgm_for_unmute.volume, bgm_for_unmute.pitch);
            play_BGS(bgs_for_unmute.name, bgs_for_unmute.volume, bgs_for_unmute.pitch);
        }

        /// <summary>
        /// The unmute records are kept here, so applyUnmuted can restore them; stop_BGM clears the
        /// BGM record, so it is put back.
        /// </summary>
        private void applyMuted()
        {
            var bgm = bgm_for_unmute;
            stop_BGM();
            bgm_for_unmute = bgm;
            stop_BGS();
        }

        /// <summary>
        /// Stops and disposes the held tracks, instances and cached system sounds, and resets the
        /// unmute records to null names. After this, applyUnmuted has nothing to restart.
        /// </summary>
        public void dispose()
        {
            if (BGM != null && MediaPlayer.GameHasControl)
                MediaPlayer.Stop();
            if (BGS != null)
            {
                BGS.Stop();
                BGS.Dispose();
            }
            if (SE != null)
            {
                SE.Stop();
                SE.Dispose();
            }
            if (BGStoSTOP != null) BGStoSTOP.Dispose();
            BGStoSTOP = null;
            if (ME != null) ME = null;
            if (BGM != null) BGM = null;
            if (SE != null) SE.Dispose();
            if (BGS != null) BGS.Dispose();
            LastBGS = null;
            LastBGM = null;
            ME = null;
            BGM = null;
            SE = null;
            BGS = null;
            if (MediaPlayer_Now_Playing != null) MediaPlayer_Now_Playing.Dispose();
            MediaPlayer_Now_Playing = null;
            if (recently_played_sounds != null) recently_played_sounds.Clear();
            meStoppingBGM = false;
            if (system_sounds != null)
            {
                foreach (var sound in system_sounds.Values)
                {
                    if (sound != null)
                        sound.Dispose();
                }
                system_sounds.Clear();
            }
            if (SEIs_playing != null)
            {
                foreach (var sei in SEIs_playing) if (sei != null) { sei.Stop(); sei.Dispose(); }
                SEIs_playing.Clear();
            }
            bgs_for_unmute = new BGS(null, 0, 0);
            bgm_for_unmute = new BGM(null, 0, 0);
        }
    }
}
