/*
 * Plays, stops, fades and pauses background music by passing each request to the shared Sound
 * class. Sound also keeps the last started track in Sound.LastBGM. play checks that field so it
 * does not restart a track that is already current, and stop and fade clear it so the next play
 * starts fresh. Instances are either read from a binary stream through the AudioFile base or built
 * empty.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace RPG
{
    public class BGM : AudioFile
    {
        public BGM(BinaryReader br)
            : base(br)
        {
        }

        public BGM()
            : base()
        {
        }

        public override void play()
        {
            // An empty name means silence: playback stops and the remembered track is dropped, so
            // a later play of any named track will start it.
            if (name == "")
            {
                Sound.stop_BGM();
                Sound.LastBGM = null;
                return;
            }
            // Only the name is compared, so playing the current track again leaves it running as
            // it is, even when this instance has a different volume or pitch.
            if (Sound.LastBGM == null || Sound.LastBGM.name != name)
            {
                Sound.play_BGM("Audio/BGM/" + name, volume, pitch);
                Sound.LastBGM = this;
            }
        }
        //----------------------------------------------------------------------------
        /// <summary>
        /// 停止BGM
        /// </summary>
        //----------------------------------------------------------------------------
        public override void stop()
        {
            Sound.stop_BGM("Audio/BGM/" + name);
            // Forgetting the current track lets a later play of the same name start again instead
            // of being skipped by the name check.
            Sound.ClearLastBGM();
        }
        //----------------------------------------------------------------------------
        /// <summary>
        /// 漸漸停止BGM
        /// </summary>
        //----------------------------------------------------------------------------
        public static void fade(int time)
        {
            Sound.bgm_fade(time);
            Sound.ClearLastBGM();
        }
        //----------------------------------------------------------------------------
        /// <summary>
        /// BGM的暫停
        /// </summary>
        //----------------------------------------------------------------------------
        public static void Pause()
        {
            Sound.bgm_pause();
        }
        //----------------------------------------------------------------------------
        /// <summary>
        /// BGM的再生
        /// </summary>
        //----------------------------------------------------------------------------
        public static void Unpause()
        {
            Sound.bgm_unpause();
        }
    }
}
