// Game_Options: the choices kept with a saved game (options.bin, once options.xml): the difficulty picked
// at a new game, the colour of the normal text and the battle target cursor's picture.
using System.IO;
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    public class Game_Options : IBinarizable
    {
        private int difficulty;

        /// <summary>-1 easy, 0 normal, 1 hard (Scene_Difficulty); events read it as Game_Variables.difficulty.</summary>
        public int Difficulty
        {
            get { return difficulty; }
            set
            {
                difficulty = value;
                // Also copied into game_variables so that events see the new value.
                Globals.game_variables.difficulty = value;
            }
        }
        public Color Fontc = Color.White;
        public string cursor_name = "Cursor";

        public Game_Options()
        {
        }

        /// <summary>Puts the options into effect (after a saved game is read).</summary>
        public void apply()
        {
            Window.normalFontColor = Fontc;
        }

        public void binary_read(BinaryReader br)
        {
            // Assigns the field directly, so game_variables.difficulty is not updated by reading.
            difficulty = br.ReadInt32();
            Fontc = br.ReadColor();
            cursor_name = br.ReadString();
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(difficulty);
            // Written as the packed colour value, which ReadColor reads back.
            bw.Write(Fontc.PackedValue);
            bw.Write(cursor_name);
        }
    }
}
