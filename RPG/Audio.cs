/*
 * Describes a sound by name, volume and pitch and plays it through one static SoundManager shared
 * by every instance, which must be assigned before any play or stop call. The base class and SE
 * play from the Audio/SE folder and skip empty names. ME uses Audio/ME and treats an empty name as
 * a request to stop. Instances read name, volume and pitch from a stream in the order that
 * binary_write and WriteEmpty emit them.
 */
using System.IO;

namespace RPG
{
    [Preserve(AllMembers = true)]
    public class AudioFile
    {
        public static SoundManager Sound;
        public string name;
        public int volume;
        public int pitch;

        public AudioFile()
        {
            initialize("", 100, 100);
        }

        public AudioFile(string name, int volume)
        {
            initialize(name, volume, 100);
        }

        public AudioFile(BinaryReader br)
        {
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

        public virtual void play()
        {
            if (name != "")
                Sound.play_SE("Audio/SE/" + name, volume, pitch);
        }

        public virtual void stop()
        {
            Sound.stop_SE("Audio/SE/" + name);
        }

        /// <summary>
        /// Emits the same three-field layout as binary_write with an empty name and zeros, so
        /// reading it back gives an empty name, which the AudioFile and SE play calls skip.
        /// </summary>
        public static void WriteEmpty(BinaryWriter bw)
        {
            bw.Write("");
            bw.Write(0);
            bw.Write(0);
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(name);
            bw.Write(volume);
            bw.Write(pitch);
        }
    } /* end of AudioFile */

    public class ME : AudioFile
    {
        /// <summary>
        /// The base constructor still runs, giving an empty name with volume and pitch 100.
        /// </summary>
        public ME() { }
        public ME(BinaryReader br) : base(br) { }
        public override void play()
        {
            if (name == "")
                AudioFile.Sound.stop_ME();
            else
                AudioFile.Sound.play_ME("Audio/ME/" + name, volume, pitch);
        }
        public override void stop()
        {
            AudioFile.Sound.stop_ME("Audio/ME/" + name);
        }
        public static void fade(int time)
        {
            AudioFile.Sound.fade_ME(time);
        }
    }	// end of ME

    public class SE : AudioFile
    {
        public SE()
        {
            initialize("", 100, 100);
        }
        public SE(BinaryReader br) : base(br) { }
        public override void play()
        {
            if (name != "")
                AudioFile.Sound.play_SE("Audio/SE/" + name, volume, pitch);
        }
        public override void stop()
        {
            AudioFile.Sound.stop_SE("Audio/SE/" + name);
        }
    }	// end of SE
}
