/*
 * Serializes a map area in this order: an id, a name and a map id, then a rectangle stored as four
 * Int32 values X, Y, Width, Height. A length-prefixed list of integers follows, then order and
 * expected level. binary_read consumes the fields in the order binary_write emits them, and
 * LoadArray reads an Int32 count followed by that many areas.
 */
using System.IO;
using Microsoft.Xna.Framework;

namespace RPG
{
    [Preserve(AllMembers = true)]
    public class Area : IBinarizable
    {
        public int id;
        public string name = "";
        public int map_id;
        public Rectangle rect = new Rectangle(0, 0, 0, 0);
        public int[] encounter_list;
        public int order;
        public int expected_level = 1;
        public Area() { }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(map_id);
            // The rectangle is split into its four components because BinaryWriter has no overload
            // for it; binary_read reassembles them in the same order.
            bw.Write(rect.X);
            bw.Write(rect.Y);
            bw.Write(rect.Width);
            bw.Write(rect.Height);
            // Writes the length prefix, then one Int32 per entry; an empty list writes just 0.
            bw.Write(encounter_list.Length);
            foreach (int i in encounter_list)
                bw.Write(i);
            bw.Write(order);
            bw.Write(expected_level);
        } /* fine binary_write */

        public Area(BinaryReader br) { binary_read(br); } /* end of Area */

        /// <summary>
        /// Legge un'istanza della classe da un BinaryReader
        /// </summary>
        /// <param name="br">BinaryReader corrente</param>
        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();
            map_id = br.ReadInt32();
            rect = new Rectangle();
            rect.X = br.ReadInt32();
            rect.Y = br.ReadInt32();
            rect.Width = br.ReadInt32();
            rect.Height = br.ReadInt32();
            // The array is sized from the prefix before reading, so a list of 3 consumes 4 Int32
            // values in total.
            int len = br.ReadInt32();
            encounter_list = new int[len];
            for (int i = 0; i < encounter_list.Length; i++)
                encounter_list[i] = br.ReadInt32();
            order = br.ReadInt32();
            expected_level = br.ReadInt32();
        } /* end of binary_read */

        /// <summary>
        /// Legge un array di Area da un BinaryReader
        /// </summary>
        /// <param name="br">BinaryReader corrente</param>
        /// <returns>Area[]</returns>
        public static Area[] LoadArray(BinaryReader br)
        {
            int len = br.ReadInt32();
            Area[] array = new Area[len];
            for (int i = 0; i < len; i++)
                array[i] = new Area(br);
            return array;
        }	/* end of LoadArray */
    }	// end of Area
}
