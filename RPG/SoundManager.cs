/*
 * Plays BGM and ME as songs through the shared MediaPlayer, and BGS and SE as SoundEffect
 * instances, plus a cache of fixed-path system sounds. The level heard on each is the script-given
 * volume times a fade factor times the user's music or sound level, passed through calc_exp and
 * clamped to 0..1 by the apply_* methods. Fades, the deferred stop of a handed-off BGS, and
 * starting BGM again after an ME are all driven by update, which must be called once per frame. It
 * advances fade time by a fixed 16 ms per call. Because BGM and ME share one player, playing an ME
 * replaces the BGM, and update starts the BGM again once the player reports Stopped.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using RPG;

namespace RPG
{
    public class SoundManager
    {
        private SoundEffect cursor;
        private SoundEffect decision;
        private SoundEffect cancel;
        private SoundEffect use_item;

        private SoundEffect buzzer;

        private SoundEffect save;
        private SoundEffect load;

        private SoundEffect enemy_collapse;
        private SoundEffect actor_collapse;

        private SoundEffect enemy_att;
        private SoundEffect enemy_dmg;
        private SoundEffect actor_dmg;
        private SoundEffect miss;
        private SoundEffect evasion;

        private SoundEffect battle_start;

        private SoundEffect skill;
        private SoundEffect equip;
        private SoundEffect recovery;
        private SoundEffect escape;
        private SoundEffect shop;

        /// <summary>
        /// BGM and ME both play on the single MediaPlayer, so starting one replaces the other. SE
        /// holds only the most recently started effect instance.
        /// </summary>
        private Song BGM;
        private Song ME;
        private SoundEffectInstance SE;
        private SoundEffectInstance BGS;

        public BGS LastBGS;
        public BGM LastBGM;

        /// <summary>
        /// Set by bgm_fade, bgs_fade and fade_ME. Cleared by update when the fade ends or its
        /// stream is missing, and by the matching play call.
        /// </summary>
        public bool BGSfading = false;
        public bool BGMfading = false;
        public bool	MEfading = false;

        // テキストで指定された音量（この値に音量設定とフェードが掛けられる
        float BGSvolume;
        float BGMvolume;
        float MEvolume;
        float SEvolume;

        // 0 起点のとき今現在開始時間
        float BGStime = 0, BGMtime = 0, MEtime = 0;

        /// <summary>
        /// Fade durations in ms as passed to the fade methods. update divides the elapsed 16 ms
        /// steps by these to get fade progress.
        /// </summary>
        float BGSfadeoff, BGMfadeoff, MEfadeoff;

        private SoundEffectInstance newBGM;
        private bool crossfading;
        /// <summary>
        /// Set by play_ME when a BGM is tracked. update waits for the player to report Stopped,
        /// then plays that BGM again.
        /// </summary>
        private bool meStoppingBGM;
        /// <summary>
        /// A BGS handed off by stop_BGS. update keeps stopping it until it no longer reports
        /// Playing, then drops the reference.
        /// </summary>
        private SoundEffectInstance BGStoSTOP;

        /// <summary>
        /// Multipliers used by the apply_* methods. A value of 1 means unfaded; update lowers them
        /// in 0.05 steps during a fade.
        /// </summary>
        float bgm_fade_factor = 1.0f, me_fade_factor = 1.0f, bgs_fade_factor = 1.0f;

        /// <summary>
        /// User music level in 0..1 that scales BGM only. It reads 0 while Preferences.IsMuted. The
        /// setter clamps (1.4 becomes 1, -0.2 becomes 0) and then reapplies the BGM volume.
        /// </summary>
        private float musicVolume
        {
            get
            {
                if (Preferences.IsMuted)
                    return 0f;
                return _musicVolume;
            }
            set
            {
                _musicVolume = MathHelper.Min(MathHelper.Max(value, 0f), 1f);
                apply_bgm_volume_change();
            }
        }
        /// <summary>
        /// User sound level scaling BGS, ME, SE and system sounds. It reads 0 while muted. The
        /// setter clamps to 0..1 and reapplies the BGS, ME and SE volumes.
        /// </summary>
        private float soundVolume
        {
            get
            {
                if (Preferences.IsMuted)
                    return 0f;
                return _soundVolume;
            }
            set
            {
                _soundVolume = MathHelper.Min(MathHelper.Max(value, 0f), 1f);
                apply_bgs_volume_change();
                apply_me_volume_change();
                apply_se_volume_change();
            }
        }

        private float _musicVolume = 1f;
        private float _soundVolume = 1f;

        #region hidden utility
        /// <summary>
        /// Writes MediaPlayer.Volume only while a BGM is set and the game controls the player. The
        /// player has one volume, so this method and apply_me_volume_change overwrite each other
        /// and the last call wins.
        /// </summary>
        void apply_bgm_volume_change()
        {
            float v = Math.Min(1, Math.Max(0, calc_exp(BGMvolume * bgm_fade_factor * musicVolume)));
            if (BGM != null && MediaPlayer.GameHasControl)
            {
                if (MediaPlayer.Volume != v)
                {
                    MediaPlayer.Volume = v;
                }
            }
        }

        /// <summary>
        /// Uses the sound level rather than the music level, so ME loudness follows
        /// SoundVolume_100, not MusicVolume_100.
        /// </summary>
        void apply_me_volume_change()
        {
            float t = Math.Min(1, Math.Max(0, calc_exp(MEvolume * me_fade_factor * soundVolume)));
            if (ME != null && MediaPlayer.GameHasControl)
            {
                if (MediaPlayer.Volume != t)
                {
                    MediaPlayer.Volume = t;
                }
            }
        }

        /// <summary>
        /// Reaches only the latest SE instance; effects started earlier keep the volume they began
        /// with.
        /// </summary>
        void apply_se_volume_change()
        {
            if (SE != null)
            {
                SE.Volume = Math.Min(1, Math.Max(0, calc_exp(SEvolume * soundVolume)));
            }
        }

        // 0 ～ 100% のボリューム値をそのまま使って、音声のレベル調整に使うと、小さい音がほとんど聞こえなくなってしまう
        // 音を増幅したり減衰する場合の、ボリューム値の補正。音量値を指数化すると、聴覚的に線形の音量が再現される
        // 値は暫定
        // x; 0～1.0
        //  (pow(2, (x * 100 - 100) / 20) - 0.03) * 1.03
        // 暫定式        
        float calc_exp(float x)
        {
            // Worked values: x = 1 gives (1 - 0.03) * 1.03 ≈ 0.999, and x = 0.5 gives (2^-2.5 -
            // 0.03) * 1.03 ≈ 0.151. x = 0 gives about 0.0013, so a zero level still yields a
            // slightly positive result. Only inputs below about -0.012 come out negative, and
            // callers clamp those to 0.
            return (float)((Math.Pow(2, ((x * 100 - 100) / 20)) - 0.03) * 1.03);
        }

        void apply_bgs_volume_change()
        {
            if (BGS != null)
            {
                BGS.Volume = Math.Min(1, Math.Max(0, calc_exp(BGSvolume * bgs_fade_factor * soundVolume)));
            }
        }
        #endregion

        /// <summary>
        /// System sounds cached by asset path. A null result from Cache.SE is stored too, so a
        /// missing asset is looked up only once.
        /// </summary>
        Dictionary<string, SoundEffect> system_sounds = new Dictionary<string, SoundEffect>();

        //-----------------------------------------------------------------------------
        // ● 初期化
        //-----------------------------------------------------------------------------
        public SoundManager()
        {
            MediaPlayer.MediaStateChanged += new EventHandler<EventArgs>(MediaPlayer_MediaStateChanged);
        }

        #region event callback

        void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
        {
        }
        #endregion

        //-----------------------------------------------------------------------------
        // ● update
        //-----------------------------------------------------------------------------
        public void update(float dt)
        {
            // まず（！）BGSフェード効果状態確認する
            if (BGSfading)
            {
                if (BGS != null)
                {
                    // dt is not used, and every call counts as 16 ms. Fade lengths in real time
                    // therefore depend on update being called once per 16 ms frame.
                    BGStime += 16;  // 16msec 1frame
                    // Interpolates from BGSvolume toward 0 over BGSfadeoff ms. The parameter is
                    // not clamped, so past the fade time the factor keeps falling below zero.
                    float factor_dense = MathHelper.Lerp(BGSvolume, 0, BGStime * 1.0f / BGSfadeoff);
                    // Truncates toward zero to a multiple of 0.05, so the level changes in steps:
                    // 0.84 becomes 0.8 and -0.07 becomes -0.05.
                    bgs_fade_factor = round(factor_dense, 0.05f);

                    apply_bgs_volume_change();

                    // The clamped volume reaches 0 only once calc_exp's input drops below about
                    // -0.012. With BGSvolume and the sound level at 1, that needs a rounded factor
                    // of -0.05, i.e. elapsed time of at least 1.05 × BGSfadeoff; for 1000 ms that
                    // is the 66th call, at 1056 ms.
                    if (BGS.Volume <= 0)
                    {
                        BGS.Stop();
                        BGSfading = false;
                        BGS = null;
                    }
                }
                else
                {
                    // No BGS to fade, so the fade is cancelled and the factor reset to unfaded.
                    BGSfading = false;
                    bgs_fade_factor = 1;
                }
            }

            if (BGMfading)
            {
                if (BGM != null)
                {
                    BGMtime += 16;  // 16msec 1frame
                    // Clamped progress gives a factor of 1 - t/BGMfadeoff within 0..1. A fade time
                    // of 0 makes the ratio infinite, which clamps to 1 and ends the fade on the
                    // first update.
                    float factor_dense = MathHelper.Lerp(1, 0, Math.Min(BGMtime * 1.0f / BGMfadeoff, 1.0f));
                    bgm_fade_factor = round(factor_dense, 0.05f);
                    apply_bgm_volume_change();

                    // Stops once the rounded factor is 0.05, which happens when less than a tenth
                    // of the fade remains. With BGMfadeoff 1000, call 56 (896 ms) still gives 0.1,
                    // and call 57 (912 ms) gives 0.05 and stops.
                    if (bgm_fade_factor <= 0.05f)
                    {
                        // Stop halts whatever the shared player is playing, including an ME
                        // started since the fade began.
                        MediaPlayer.Stop();
                        BGMfading = false;
                        BGM = null;
                    }
                }
                else
                {
                    BGMfading = false;
                    bgm_fade_factor = 1;
                }
            }

            if (MEfading)
            {
                if (ME != null)
                {
                    MEtime += 16;  // 16msec 1frame
                    float factor_dense = MathHelper.Lerp(1, 0, Math.Min(MEtime * 1.0f / MEfadeoff, 1.0f));
                    me_fade_factor = round(factor_dense, 0.05f);

                    apply_me_volume_change();

                    // Same schedule as the BGM fade. If meStoppingBGM is set, the check at the end
                    // of update then starts BGM again once the player reports Stopped.
                    if (me_fade_factor <= 0.05)
                    {
                        MediaPlayer.Stop();
                        MEfading = false;
                        ME = null;
                    }
                }
                else
                {
                    MEfading = false;
                    me_fade_factor = 1;
                }
            }

            // stop cued BGS
            if (BGStoSTOP != null)
            {
                // Issues an immediate Stop each frame while the handed-off instance still reports
                // Playing. The reference is released only on a later frame, once it no longer
                // does.
                if (BGStoSTOP.State == SoundState.Playing)
                {
                    BGStoSTOP.Stop();
                }
                else
                {
                    BGStoSTOP = null;
                }
            }

            if (meStoppingBGM)
            {
                // The ME was played without repeat, so Stopped marks its end or a stop_ME. BGM
                // volume is reapplied first because the ME left its own level on the shared
                // player.
                if (MediaPlayer.State == MediaState.Stopped)
                {
                    if (BGM != null)
                    {
                        apply_bgm_volume_change();
                        MediaPlayer.Play(BGM);
                    }
                    // Cleared even when BGM has become null, so nothing is restarted later.
                    meStoppingBGM = false;
                }
            }
        }

        private float round(float fade_factor_dense, float rounding)
        {
            // Worked examples: 0.84 / 0.05 = 16.8, cast to 16, gives 0.8. -0.07 / 0.05 = -1.4,
            // cast to -1, gives -0.05.
            return ((int)(fade_factor_dense / rounding)) * rounding;
        }

        private void play_system_sound(string name)
        {
            SoundEffect s = null;
            // TryGetValue also succeeds for a cached null, so Cache.SE is not retried for a name
            // that failed once.
            if (system_sounds.TryGetValue(name, out s) == false)
            {
                s = Cache.SE(name);
                system_sounds.Add(name, s);
            }
            // Plays at calc_exp(soundVolume) with no pitch or pan change. These plays are not
            // tracked, so stop_SE and later volume changes do not reach them.
            if (s != null)
                s.Play(calc_exp(soundVolume), 0, 0);
        }

        //-----------------------------------------------------------------------------
        // ● system_se
        //-----------------------------------------------------------------------------
        public void play_cursor()
        {
            // Each play_* method below plays one fixed asset path through the system sound cache.
            play_system_sound("Audio\\SE\\Cursor");
        }

        //-----------------------------------------------------------------------------
        // ● decision
        //-----------------------------------------------------------------------------
        public void play_decision()
        {
            play_system_sound("Audio\\SE\\Decision1");
        }

        //-----------------------------------------------------------------------------
        // ● buzzer
        //-----------------------------------------------------------------------------
        public void play_buzzer()
        {
            play_system_sound("Audio\\SE\\Buzzer1");
        }

        //-----------------------------------------------------------------------------
        // ● cancel
        //-----------------------------------------------------------------------------
        public void play_cancel()
        {
            play_system_sound("Audio\\SE\\Cancel");
        }

        //-----------------------------------------------------------------------------
        // ● use_item
        //-----------------------------------------------------------------------------
        public void play_use_item()
        {
            play_system_sound("Audio\\SE\\Item1");
        }

        //-----------------------------------------------------------------------------
        // ● save
        //-----------------------------------------------------------------------------
        public void play_save()
        {
            play_system_sound("Audio\\SE\\Save");
        }

        //-----------------------------------------------------------------------------
        // ● load
        //-----------------------------------------------------------------------------
        public void play_load()
        {
            play_system_sound("Audio\\SE\\Load");
        }

        //-----------------------------------------------------------------------------
        // ● actor_collapse
        //-----------------------------------------------------------------------------
        public void play_actor_collapse()
        {
            play_system_sound("Audio\\SE\\Collapse2");
        }

        //-----------------------------------------------------------------------------
        // ● enemy_collapse
        //-----------------------------------------------------------------------------
        public void play_enemy_collapse()
        {
            play_system_sound("Audio\\SE\\Collapse1");
        }

        //-----------------------------------------------------------------------------
        // ● escape
        //-----------------------------------------------------------------------------
        public void play_escape()
        {
            play_system_sound("Audio\\SE\\Run");
        }

        //-----------------------------------------------------------------------------
        // ● enemy_attack
        //-----------------------------------------------------------------------------
        public void play_enemy_attack()
        {
            play_system_sound("Audio\\SE\\Attack2");
        }

        //-----------------------------------------------------------------------------
        // ● miss
        //-----------------------------------------------------------------------------
        public void play_miss()
        {
            play_system_sound("Audio\\SE\\Miss");
        }

        //-----------------------------------------------------------------------------
        // ● evasion
        //-----------------------------------------------------------------------------
        public void play_evasion()
        {
            play_system_sound("Audio\\SE\\Evasion");
        }

        //-----------------------------------------------------------------------------
        // ● actor_damage
        //-----------------------------------------------------------------------------
        public void play_actor_damage()
        {
            play_system_sound("Audio\\SE\\Damage2");
        }

        //-----------------------------------------------------------------------------
        // ● enemy_damage
        //-----------------------------------------------------------------------------
        public void play_enemy_damage()
        {
            play_system_sound("Audio\\SE\\Damage1");
        }

        //-----------------------------------------------------------------------------
        // ● recovery
        //-----------------------------------------------------------------------------
        public void play_recovery()
        {
            play_system_sound("Audio\\SE\\Recovery");
        }

        //-----------------------------------------------------------------------------
        // ● equip
        //-----------------------------------------------------------------------------
        public void play_equip()
        {
            play_system_sound("Audio\\SE\\Equip");
        }
        //-----------------------------------------------------------------------------
        // ● battle_start
        //-----------------------------------------------------------------------------
        public void play_battle_start()
        {
            play_system_sound("Audio\\SE\\Battle1");
        }

        //-----------------------------------------------------------------------------
        // ● use_skill
        //-----------------------------------------------------------------------------
        public void play_use_skill()
        {
            play_system_sound("Audio\\SE\\Skill");
        }

        //-----------------------------------------------------------------------------
        // ● shop
        //-----------------------------------------------------------------------------
        public void play_shop()
        {
            play_system_sound("Audio\\SE\\Shop");
        }

        //-----------------------------------------------------------------------------
        // ● SE
        //-----------------------------------------------------------------------------
        //		 SE を演奏する
        //-----------------------------------------------------------------------------
        public void play_SE(String name, int volume, int pitch)
        {
            // A name exactly equal to this path is ignored. The comparison is ordinal and
            // case-sensitive.
            if (name == "Audio/SE/Move") return;

            var e = Cache.SE(name);
            if (e == null)
                return;
            // Replaces the tracked instance, so stop_SE and volume changes reach only this newest
            // SE while earlier ones keep playing.
            SE = e.CreateInstance();
            // Pitch is a percent around 100: 100 maps to 0, 150 to 0.5 and 50 to -0.5.
            SE.Pitch = (pitch - 100) / 100f;
            // volume is a percent (80 becomes 0.8). It is combined with the sound level in
            // apply_se_volume_change before Play.
            SEvolume = volume / 100f;

            apply_se_volume_change();
            SE.Play();
        }

        /// <summary>
        /// pitch is ignored. The player is stopped only if a BGM is tracked and the player reports
        /// Playing. If Cache.BGM returns null, nothing new plays and the BGM field keeps the old
        /// song.
        /// </summary>
        public void play_BGM(String name, int volume, int pitch)
        {
            if (BGM != null && MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Stop();
            }

            Song m = Cache.BGM(name);
            if (m != null)
            {
                BGM = m;
                BGMfading = false;
                bgm_fade_factor = 1;
                BGMvolume = volume / 100f;
                // Without game control of the player, the song is stored but not played, and
                // apply_bgm_volume_change also leaves the volume alone.
                if (MediaPlayer.GameHasControl)
                {
                    MediaPlayer.IsRepeating = true;
                    MediaPlayer.Play(BGM);
                }
                apply_bgm_volume_change();
            }
        }
        
        /// <summary>
        /// A missing asset leaves the current BGS untouched. Otherwise the old instance is stopped
        /// and a new looping instance starts with its fade reset.
        /// </summary>
        public void play_BGS(String name, int volume, int pitch)
        {
            var s = Cache.BGS(name);
            if (s == null)
                return;
            if (BGS != null)
                BGS.Stop();
            BGS = s.CreateInstance();
            BGS.IsLooped = true;
            bgs_fade_factor = 1;
            BGSfading = false;
            // Same percent-around-100 mapping as play_SE, so 120 gives 0.2.
            BGS.Pitch = (pitch - 100) / 100f;
            BGSvolume = volume / 100f;
            apply_bgs_volume_change();
            BGS.Play();
        }

        /// <summary>
        /// Plays once through the shared player, which replaces any BGM there. If a BGM is tracked,
        /// meStoppingBGM makes update start it again when the player next reports Stopped.
        /// </summary>
        public void play_ME(String name, int volume, int pitch)
        {
            Song m = Cache.ME(name);
            if (m == null)
                return;
            ME = m;
            me_fade_factor = 1;
            MEfading = false;
            MEvolume = volume / 100f;
            apply_me_volume_change();
            if (MediaPlayer.GameHasControl){
                MediaPlayer.IsRepeating = false;
                MediaPlayer.Play(ME);
            }

            if (BGM != null)
            {
                meStoppingBGM = true;
            }

        }

        //-----------------------------------------------------------------------------
        // ● ME 演奏停止
        //-----------------------------------------------------------------------------
        public void stop_ME()
        {
            // Stops the shared player, which also halts a BGM if that is what is playing.
            if (ME != null)
            {
                if (MediaPlayer.GameHasControl)
                       MediaPlayer.Stop();
            }
        }

        /// <summary>
        /// The name argument is not used; only the most recent SE instance is stopped, immediately.
        /// </summary>
        public void stop_SE(string name)
        {
            if (SE != null)
            {
                SE.Stop(true);
            }
        }
        /// <summary>
        /// BGM is cleared only when the game controls the player; otherwise the call changes
        /// nothing.
        /// </summary>
        public void stop_BGM()
        {
            if (BGM != null)
            {
                if (MediaPlayer.GameHasControl)
                {
                    MediaPlayer.Stop();

                    BGM = null;
                }
            }
        }

        public void stop_BGS()
        {
            stop_BGS(false);
        }
        /// <summary>
        /// Moves the instance to BGStoSTOP and clears BGS, so a new BGS can start at once while
        /// update finishes stopping the old one.
        /// </summary>
        public void stop_BGS(bool immeditate)
        {
            if (BGS != null)
            {
                BGS.Stop(immeditate);
                BGStoSTOP = BGS;
                BGS = null;
            }

        }

        /// <summary>
        /// name is ignored in both of these overloads.
        /// </summary>
        public void stop_BGM(string name)
        {
            stop_BGM();
        }

        public void stop_ME(string name)
        {
            stop_ME();
        }

        //-----------------------------------------------------------------------------
        // ● fade_BGM
        //-----------------------------------------------------------------------------
        public void bgm_fade(int time)
        {
            // time is in ms as counted by update's 16 ms steps. Calling again mid-fade resets
            // elapsed time to 0, so the level jumps back up before falling again.
            BGMfadeoff = time;
            BGMtime = 0;
            BGMfading = true;
        }

        /// <summary>
        /// Pause and Resume act on the shared player, so they also affect an ME playing there.
        /// </summary>
        public void bgm_pause()
        {
            if (BGM != null)
            {
                if (MediaPlayer.GameHasControl)
                    MediaPlayer.Pause();
            }
        }

        public void bgm_unpause()
        {
            if (BGM != null)
            {
                if (MediaPlayer.GameHasControl)
                    MediaPlayer.Resume();
            }
        }

        public void bgs_fade(int time)
        {
            // Same as bgm_fade for BGS; update cancels the fade if no BGS is tracked.
            BGSfadeoff = time;
            BGStime = 0;
            BGSfading = true;
        }

        public void bgs_pause()
        {
            if (BGS != null)
            {
                BGS.Pause();
            }
        }

        public void bgs_unpause()
        {
            if (BGS != null)
            {
                BGS.Resume();
            }
        }

        public void fade_ME(int time)
        {
            // Same as bgm_fade for ME; when it finishes, update stops the shared player.
            MEfadeoff = time;
            MEtime = 0;
            MEfading = true;
        }

        public void ClearLastBGS()
        {
            LastBGS = null;
        }
        public void ClearLastBGM()
        {
            LastBGM = null;
        }

        /// <summary>
        /// Percent view of musicVolume. Setting 150 stores 1.0 and -5 stores 0; the getter
        /// truncates and reads 0 while muted.
        /// </summary>
        public int MusicVolume_100
        {
            get { return (int)(musicVolume * 100); }
            set { musicVolume = value / 100f; }
        }

        /// <summary>
        /// Percent view of soundVolume with the same clamping, truncation and mute behaviour.
        /// </summary>
        public int SoundVolume_100
        {
            get { return (int)(soundVolume * 100); }
            set { soundVolume = value / 100f; }
        }

        public void CheckResume()
        {
        }

        #region app state
        public void OnGameDeActivated()
        {
        }

        public void OnGameActivated()
        {
        }
        #endregion
    }
}
