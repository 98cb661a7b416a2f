using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The extras: credits, language, achievements and cloud file management.
    /// </summary>
    class Scene_Extra : Scene_Base
    {
        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        protected override void returnScene()
        {
            Globals.scene_stack_pop_last();
        }
    }
}
