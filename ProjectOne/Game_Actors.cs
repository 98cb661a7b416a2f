/*
 * Keeps a table of actor records indexed by actor id and creates each record the first time it is
 * read. It also writes the table to a binary stream and reads it back. Reading replaces the whole
 * array with one sized from the stream, and only the slots flagged as present get a record.
 */
using System.IO;
using RPG;
namespace ProjectOne
{
    public class Game_Actors: IBinarizable
    {
        public Game_Actor[] data;
        //This is an array of playable character levelup choices.
        internal static int[][][] levelup_choice = new int[][][]
        {
            new int[][]{},
            new int[][]{ new int[]{2,5}, new int[]{2,6}, new int[]{0,3} },
            new int[][]{ new int[]{1,5}, new int[]{1,3}, new int[]{2,4}},
            new int[][]{ new int[]{0,4}, new int[]{0,6}, new int[]{5,7}},
            new int[][]{ new int[]{7,3}, new int[]{7,6}, new int[]{1,4}},
          
        };
        public Game_Actors()
        {
            data = new Game_Actor[50];
        }
        /// <summary>
        /// An id outside the array throws. An empty slot is filled with a new record built from
        /// that id, so a later read returns the same object.
        /// </summary>
        internal Game_Actor this[int actor_id]
        {
            get
            {
                if (data[actor_id] == null)
                {
                    data[actor_id] = new Game_Actor(actor_id);
                }
                return data[actor_id];
            }
        }
        public void binary_write(BinaryWriter bw)
        {
            data.binary_write(bw);
        }
        public void binary_read(BinaryReader br)
        {
            int length = br.ReadInt32();
            data = new Game_Actor[length];
            for (int i = 0; i < length; i++)
            {
                if (br.ReadBoolean()) { Game_Actor obj = new Game_Actor(); obj.binary_read(br); data[i] = obj; }
            }
        }
    }
}
