using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The map: the player walks, events run, and the interpreter calls the other scenes.
    /// </summary>
    class Scene_Map : Scene_Base
    {
        internal Spriteset_Map spriteset;

        public override Screen_Type screen_type { get { return Screen_Type.GamePlayScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Map; } }

        public Scene_Map()
        {
            start();
        }

        protected override void returnScene()
        {
        }

        public void show_gold_change(int amount)
        {
        }

        public void show_hp_change(int amount, int actor_index)
        {
        }
    }
}
