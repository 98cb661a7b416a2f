/*
 * Stores a three-dimensional grid of 32-bit ints in one flat array, x fastest, then y, then z.
 * Indexer rules and stream layout match ShortTable, except that values are kept at full int width.
 * When the count in the stream disagrees with the three sizes, the reader takes that int as the
 * first element instead. ToShortTable narrows a copy into a ShortTable.
 */
using System;
using System.IO;

namespace RPG
{
    [Preserve(AllMembers = true)]
    public class Table : IBinarizable
    {
        public int sizex;
        public int sizey;
        public int sizez;
        public int[] data = new int[0];

        public Table() { }

        /// <summary>
        /// A one-argument table is a single row, size×1×1.
        /// </summary>
        public Table(int size)
        {
            this.data = new int[size];
            this.sizex = size;
            this.sizey = 1;
            this.sizez = 1;
        }

        public Table(int sizex, int sizey)
        {
            int n = sizex * sizey;
            this.data = new int[n];
            this.sizex = sizex;
            this.sizey = sizey;
            this.sizez = 1;
        }
        /// <summary>
        /// Indices at or above a size read as -1, and writes to them are dropped.
        /// </summary>
        public int this[int i, int j, int k]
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
            bw.Write(data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                bw.Write(data[i]);
            }
        }

        public Table(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_read(BinaryReader br)
        {
            sizex = br.ReadInt32();
            sizey = br.ReadInt32();
            sizez = br.ReadInt32();
            int n = br.ReadInt32();
            // If the int after the sizes is not their product, it is kept as data[0] and only
            // product−1 more ints are read. With sizes 2×2×1, a next int of 7 gives data of 7
            // followed by the next three ints. A next int of 4 is a count, and four ints follow.
            if (n != sizex * sizey * sizez)
            {
                int s = n;
                n = sizex * sizey * sizez;
                data = new int[n];
                data[0] = s;
                for (int i = 1; i < n; i++)
                {
                    data[i] = br.ReadInt32();
                }
            }
            else
            {
                data = new int[n];
                for (int i = 0; i < n; i++)
                {
                    data[i] = br.ReadInt32();
                }
            }
        }

        internal static Table GenerateRandom(Random rangen, int width, int height)
        {
            // Same layout as ShortTable.GenerateRandom but with int values: only layer 0 is
            // filled, with values in 0..5887.
            var t = new Table(width * height * 3);
            t.sizex = width;
            t.sizey = height;
            t.sizez = 3;
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < 1; k++)
                        t[i, j, k] = rangen.Next(5888);
            return t;
        }

        internal static Table GenerateSerial(int width, int height)
        {
            // Layer 0 cell (i,j) holds its flat index i + j·width; layers 1 and 2 stay zero.
            var t = new Table(width * height * 3);
            t.sizex = width;
            t.sizey = height;
            t.sizez = 3;
            for (int i = 0; i < width; i++)
                for (int j = 0; j < height; j++)
                    for (int k = 0; k < 1; k++)
                        t[i, j, k] = i + j * width;
            return t;
        }

        public ShortTable ToShortTable()
        {
            // Each value is cast to short without overflow checking, so values outside
            // −32768..32767 wrap; 70000 becomes 4464.
            var short_copy = new ShortTable(sizex, sizey, sizez);
            for (int i = 0; i < sizex; i++)
                for(int j = 0; j < sizey; j++)
                    for(int k = 0; k < sizez; k++)
                        short_copy[i,j,k] = (short)this[i,j,k];
            return short_copy;
        }


        public override string ToString()
        {
            // Lists every element with a trailing comma; data {1,2} gives "[1,2,]".
            string res = "[";
            foreach (int i in data)
            {
                res = res + i.ToString() + ",";
            }
            res += "]";

            return res;
        }

    }
}
