// Game_EnemyCharacter: the character graphic that stands for an enemy in battle: the charset (name), the
// character on it (index), the enemy it is drawn for (enemyName) and where the target pointer hangs on it
// (pointer_hook). Globals.EnemyToCharName keeps one for an enemy name; Spriteset_Battle copies it.
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    public class Game_EnemyCharacter
    {
        public string name;
        public int index;
        public string enemyName;
        public Vector2 pointer_hook = Vector2.Zero;

        public Game_EnemyCharacter(string name, int index, string enemyName)
        {
            this.name = name;
            this.index = index;
            this.enemyName = enemyName;
        }

        /// <summary>
        /// Vector2 is a struct, so the copy gets its own pointer_hook. Moving it on the copy leaves
        /// the one kept in Globals.EnemyToCharName unchanged.
        /// </summary>
        public Game_EnemyCharacter(Game_EnemyCharacter other)
        {
            this.name = other.name;
            this.index = other.index;
            this.enemyName = other.enemyName;
            this.pointer_hook = other.pointer_hook;
        }
    }
}
