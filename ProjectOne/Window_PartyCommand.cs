/*
 * Shows the battle party command menu with a fight entry and an escape entry, starting inactive;
 * escape is drawn enabled only when the current troop allows escaping.
 */
using RPG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectOne
{
    class Window_PartyCommand : Window_Command
    {
        /// <summary>
        /// Constructer
        /// </summary>
        public Window_PartyCommand()
        {
            initialize();
        }

        public void initialize()
        {
            initialize(128, new string[] {Vocab.fight, Vocab.escape},  1, 4, 32);
            active = false;           
        }

        public override void Draw()
        {
            if (visible)
            {
                base.Draw();
                draw_item(0, true);
                // Drawn every frame after base.Draw, so the look of the escape entry follows
                // can_escape whenever it changes.
                draw_item(1, Globals.game_troop.can_escape);
            }
        }
    }
}
