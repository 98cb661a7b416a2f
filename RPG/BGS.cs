/*
 * Controls background sound through the shared Sound class, much as music is handled, and records
 * the last started sound in Sound.LastBGS. Instances come from a binary stream through AudioFile
 * or are built empty. The static fade, Pause and Unpause act on whatever is playing, not on one
 * instance.
 */
using System.IO;

namespace RPG
{
    public class BGS : AudioFile
    {
        public BGS()
            : base()
        {
        }

        public BGS(BinaryReader br)
            : base(br)
        {
        }

        public override void play()
        {
            // An empty name stops the current sound and forgets it rather than starting anything.
            if (name == "")
            {
                Sound.stop_BGS();
                Sound.ClearLastBGS();
                return;
            }

            // There is no same-name check here as there is for music, so the current sound is
            // stopped and this one starts from the beginning even when it is the same file.
            Sound.stop_BGS();
            Sound.play_BGS("Audio/BGS/" + name, volume, pitch);
            Sound.LastBGS = this;
        }

        public override void stop()
        {

            Sound.stop_BGS();
            Sound.ClearLastBGS();
        }
        //----------------------------------------------------------------------------
        /// <summary>
        /// 漸漸停止BGS
        /// </summary>
        //----------------------------------------------------------------------------
        public static void fade(int time)
        {
            Sound.bgs_fade(time);
            Sound.ClearLastBGS();
        }
        //----------------------------------------------------------------------------
        /// <summary>
        /// BGS的暫停
        /// </summary>
        //----------------------------------------------------------------------------
        public static void Pause() 
        {
            Sound.bgs_pause();
        }
        //----------------------------------------------------------------------------
        /// <summary>
        /// BGS的再生
        /// </summary>
        //----------------------------------------------------------------------------
        public static void Unpause() 
        {
            Sound.bgs_unpause();
        }
    }
}
