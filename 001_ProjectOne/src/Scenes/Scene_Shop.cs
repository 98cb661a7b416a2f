using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The shop and the skill shop: buy and sell.
    /// </summary>
    class Scene_Shop : Scene_Base
    {
        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Shop; } }

        public Scene_Shop(bool skill_shop)
        {
        }

        protected override void returnScene()
        {
            Globals.scene_stack_pop_last();
        }
    }
}
