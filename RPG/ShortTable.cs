/*
 * Stores a three-dimensional grid of 16-bit values in one flat array, with x varying fastest, then
 * y, then z. Cells go through an indexer that tests upper bounds. Whole tables stream as three
 * sizes, an element count and one int32 per element. Two factories build width×height×3 tables
 * with only the first layer filled, and test scans a box for the first cell matching a predicate.
 */
using System;
using System.IO;

namespace RPG
{
    [Serializable]
    [Preserve(AllMembers = true)]
    public class ShortTable : IBinarizable
    {
        public int sizex;
        public int sizey;
        public int sizez;
        public short[] data = new short[0];

        public ShortTable() { }

        public ShortTable(int size)
            : this(size, 1, 1)
        {
        }

        public ShortTable(int sizex, int sizey)
            : this(sizex, sizey, 1)
        {
        }

        /// <summary>
        /// All three dimensions multiply into the flat length; 20×15×3 gives 900 shorts.
        /// </summary>
        public ShortTable(int sizex, int sizey, int sizez)
        {
            int n = sizex * sizey * sizez;
            this.data = new short[n];
            this.sizex = sizex;
            this.sizey = sizey;
            this.sizez = sizez;
        }

        public ShortTable(BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// Indices at or above a size fail softly: a read returns -1 and a write is dropped instead
        /// of throwing.
        /// </summary>
        public short this[int i, int j, int k] 
        {
            get
            {
                if (i >= sizex || j >= sizey || k >= sizez) return -1;
                return data[i + j * sizex + k * (sizey * sizex)];
            }
            set
            {
                if (i >= sizex || j >= sizey || k >= sizez) return;
                data[i + j * sizex + k * (sizey * sizex)] = value;
            }
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(sizex);
            bw.Write(sizey);
            bw.Write(sizez);
            // Each short is widened to int32 on disk, so a cell takes four bytes; binary_read
            // narrows them back.
            bw.Write(data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                bw.Write((int)data[i]);
            }
        }

        public void binary_read(BinaryReader br)
        {
            sizex = br.ReadInt32();
            sizey = br.ReadInt32();
            sizez = br.ReadInt32();
            // The length comes from the stream, not from the three sizes, so the two must agree
            // for the indexer to stay within data.
            int n = br.ReadInt32();
            data = new short[n];
            for (int i = 0; i < n; i++)
            {
                data[i] = (short)br.ReadInt32();
            }
        }

        internal static ShortTable GenerateRandom(Random rangen, int width, int height)
        { 
            // The one-argument constructor sets sizes n×1×1, which are then overwritten so the
            // flat array reads as width×height×3. Only layer k=0 gets random values in 0..5887;
            // layers 1 and 2 stay zero.
            var t = new ShortTable(width * height * 3);
            t.sizex = width;
            t.sizey = height;
            t.sizez = 3;
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < 1; k++)
                        t[i, j, k] = (short)rangen.Next(5888);
            return t;
        }

        internal static ShortTable GenerateSerial(int width, int height)
        {
            // Layer 0 cell (i,j) holds its own flat index i + j·width; with width 30, cell (4,2)
            // holds 64.
            var t = new ShortTable(width * height * 3);
            t.sizex = width;
            t.sizey = height;
            t.sizez = 3;
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < 1; k++)
                        t[i, j, k] = (short)(i+j*width);
            return t;
        }

        public bool test(int xmin, int xmax, int ymin, int ymax,
            int zmin, int zmax, Predicate<short> predicate)
        {
            // Ranges are half-open, [min,max), and must lie inside the table. The scan stops at
            // the first cell the predicate accepts, and an empty range returns false.
            for (int i = xmin; i < xmax; i++)
                for (int j = ymin; j < ymax; j++)
                    for (int k = zmin; k < zmax; k++)
                        if (predicate(data[i + j * sizex + k * (sizey * sizex)]))
                            return true;
            return false;
        }
    }
}
