/*
 * Holds a cell count and a cell table for one animation frame, reading both in the constructor and
 * writing them back in the same order.
 */
using System.IO;

namespace RPG
{
    public class Frame
    {
        public int cell_max;
        public Table cell_data = new Table(0, 0);

        public Frame() { }

        public Frame(BinaryReader br)
        {
            cell_max = br.ReadInt32();
            cell_data = new Table(br);
        }

        internal void binary_write(BinaryWriter bw)
        {
            bw.Write(cell_max);
            cell_data.binary_write(bw);
        }
    }	// end of Frame
}
