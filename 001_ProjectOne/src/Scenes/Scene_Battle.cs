using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The battle: the party against a troop, on the map where the battle began.
    /// </summary>
    class Scene_Battle : Scene_Base
    {
        internal Spriteset_Battle spriteset;
        internal Game_Battler active_battler;

        public override Screen_Type screen_type { get { return Screen_Type.GamePlayScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Battle; } }

        public Scene_Battle()
        {
            start();
        }

        protected override void returnScene()
        {
        }

        public void wait(int duration)
        {
        }

        public void on_battler_death(Game_Battler battler)
        {
        }

        public void on_battler_resurrection(Game_Battler battler)
        {
        }
    }
}
