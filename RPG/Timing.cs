/*
 * Holds one timed event of an animation: a frame number, a sound effect, and a flash scope, colour
 * and duration. The constructor reads these from a stream in the order binary_write writes them,
 * with SE and MyColor handling their own fields.
 */
using System.IO;

namespace RPG
{
    public class Timing
    {
        public int frame;
        public SE SE;
        public int flash_scope;
        public MyColor flash_color = new MyColor(255f, 255f, 255f, 255f);
        public int flash_duration = 5;

        public Timing() { }

        public Timing(BinaryReader br)
        {
            frame = br.ReadInt32();
            SE = new SE(br);
            flash_scope = br.ReadInt32();
            flash_color = new MyColor(br);
            flash_duration = br.ReadInt32();
        }

        internal void binary_write(BinaryWriter bw)
        {
            bw.Write(frame);
            SE.binary_write(bw);
            bw.Write(flash_scope);
            flash_color.binary_write(bw);
            bw.Write(flash_duration);
        }
    }	// end of Timing
}
