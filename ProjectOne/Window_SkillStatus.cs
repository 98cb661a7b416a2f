/*
 * Draws a one-row strip for an actor: name, level, HP and MP at fixed horizontal offsets. refresh
 * does nothing; the strip is redrawn from the actor on every Draw call.
 */
using Microsoft.Xna.Framework;
using RPG;

namespace ProjectOne
{
    internal class Window_SkillStatus : Window_Base
    {
        private Game_Actor actor;

        public Window_SkillStatus(int x, int y, Game_Actor actor)
        {
            initialize(new Rectangle(x, y, 544, WLH + 32));
            this.actor = actor;
            refresh();
        }

        public void refresh()
        {
        }

        public override void Draw()
        {
            base.Draw();
            draw_actor_name(actor, WLH/2 + 4, WLH/2);
            draw_actor_level(actor, 140 + WLH/2, WLH/2);
            draw_actor_hp(actor, 240 + WLH/2, WLH/2);
            draw_actor_mp(actor, 392 + WLH/2, WLH / 2);
        }
    }
}
