using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The main menu: items and gear, powers, status, stats, tactics, quest log, onepedia, save, end.
    /// </summary>
    class Scene_Menu : Scene_Base
    {
        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        public Scene_Menu(int menu_index)
        {
        }

        protected override void returnScene()
        {
            Globals.scene_stack_pop_last();
        }
    }
}
