using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The settings that the preferences keep: screen, sound, running, keys and buttons.
    /// </summary>
    class Scene_Options : Scene_Base
    {
        private bool from_title;

        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        public Scene_Options(bool from_title)
        {
            this.from_title = from_title;
        }

        protected override void returnScene()
        {
            Globals.scene_stack_pop_last();
        }
    }
}
