/*
 * Serializes an animation definition with its nested frames and timings. The scalars are written
 * first, then each collection as an Int32 length followed by its items, which delegate to Frame
 * and Timing for their own layouts. Reading mirrors the write order exactly, and LoadArray reads a
 * count and then that many animations.
 */
using System.IO;

namespace RPG
{
    [Preserve(AllMembers = true)]
    public class Animation : IBinarizable
    {
        public int id;
        public string name = "";
        public string animation1_name = "";
        public int animation1_hue;
        public string animation2_name = "";
        public int animation2_hue;
        public int position = 1;
        public int frame_max = 1;
        /// <summary>
        /// Readers replace this array with one of the stored length; frame_max is stored separately
        /// and is not checked against it.
        /// </summary>
        public Frame[] frames = new Frame[1];
        public Timing[] timings;

        public Animation() { }

        public Animation(BinaryReader br) { binary_read(br); }

        /// <summary>
        /// Legge un'istanza della classe da un BinaryReader
        /// </summary>
        /// <param name="br">BinaryReader corrente</param>
        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();
            animation1_name = br.ReadString();
            animation1_hue = br.ReadInt32();
            animation2_name = br.ReadString();
            animation2_hue = br.ReadInt32();
            position = br.ReadInt32();
            frame_max = br.ReadInt32();
            // This is the length prefix for the frames; a zero length yields an empty array, and
            // no frame records follow.
            int len = br.ReadInt32();
            frames = new Frame[len];
            for (int i = 0; i < len; i++)
                frames[i] = new Frame(br);
            // The same local is reused for the timings count, which follows immediately after the
            // last frame record.
            len = br.ReadInt32();
            timings = new Timing[len];
            for (int i = 0; i < len; i++)
                timings[i] = new Timing(br);
        } /* end of binary_read */

        /// <summary>
        /// Scrive questa istanza della classe in un BinaryWriter
        /// </summary>
        /// <param name="bw">BinaryWriter corrente</param>
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(animation1_name);
            bw.Write(animation1_hue);
            bw.Write(animation2_name);
            bw.Write(animation2_hue);
            bw.Write(position);
            bw.Write(frame_max);
            // Each collection's length is written before its items so binary_read knows how many
            // records to consume.
            int len = frames.Length;
            bw.Write(len);
            for (int i = 0; i < len; i++)
                frames[i].binary_write(bw);
            len = timings.Length;
            bw.Write(len);
            for (int i = 0; i < len; i++)
                timings[i].binary_write(bw);
        } /* end of binary_write */

        /// <summary>
        /// Legge un array di Animation da un BinaryReader
        /// </summary>
        /// <param name="br">BinaryReader corrente</param>
        /// <returns>Animation[]</returns>
        public static Animation[] LoadArray(BinaryReader br)
        {
            // Uses the same count-then-records layout as the collections inside each animation.
            int len = br.ReadInt32();
            Animation[] array = new Animation[len];
            for (int i = 0; i < len; i++)
                array[i] = new Animation(br);
            return array;
        }	/* end of LoadArray */
    }	// end of Animation
}
