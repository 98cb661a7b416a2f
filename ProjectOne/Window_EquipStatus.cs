/*
 * Two status panels for one actor. The first is a single-line header showing name, level and cp.
 * The second compares equipment: it lists the actor's parameters, and after set_new_parameters
 * supplies a trial actor it shows each changed value as old > new, coloured by whether the value
 * rises, stays or falls. refresh does nothing in either class; all drawing happens in Draw.
 */
namespace ProjectOne
{
    class Window_SkillEquipStatus :Window_Base
    {
        private Game_Actor actor;

        public Window_SkillEquipStatus(int x, int y, Game_Actor actor)
        {
            // Full 544-pixel width, one text line tall plus 32 pixels of frame.
            initialize(new Microsoft.Xna.Framework.Rectangle(x, y, 544, WLH + 32));
            this.actor = actor;
            refresh();
        }
        public void refresh()
        {

        }
        public override void Draw()
        {
            base.Draw();
            draw_actor_name(actor, 4 + WLH / 2, WLH / 2);
            draw_actor_level(actor, 140 + WLH / 2, WLH / 2);
            draw_actor_cp(actor, 240 + WLH / 2, WLH / 2);
        }
    }
    class Window_EquipStatus:Window_Base
    {
        private Game_Actor actor;
        private Game_Actor new_actor;

        public Window_EquipStatus(int x, int y, Game_Actor actor)
        {
            // Five lines tall: the name plus four parameter rows.
            initialize(new Microsoft.Xna.Framework.Rectangle(x, y, 208, WLH * 5 + 32));
            this.actor = actor;
            refresh();
        }
        public void refresh()
        {

        }
        public void set_new_parameters(Game_Actor temp_actor)
        {
            new_actor = temp_actor;
        }

        /// <summary>
        /// Example: old 10 and new 12 gives the power-up colour, 10 and 10 the normal colour, and
        /// 10 and 8 the power-down colour.
        /// </summary>
        public Microsoft.Xna.Framework.Color new_parameter_color(int old_value, int new_value)
        {
            if (new_value > old_value)
                return power_up_color;
            else if (new_value == old_value)
                return normal_color();
            else
                return power_down_color();
        }

        public void draw_parameter(int x, int y, int type)
        {
            string name = Vocab.GetCharName(type);
            int value1 = actor.GetChar(type);
            int value2;
            // -1 marks "no trial actor", and the arrow and second value are then left out.
            if (new_actor != null)
                value2 = new_actor.GetChar(type);
            else
                value2 = -1;
            fontColor = system_color();
            draw_text_now(x + 4, y, 80, WLH, name);
            fontColor = normal_color();
            draw_text_now(x + 90, y, 30, WLH, value1.ToString(), 2);
            if (value2 != -1)
            {
                fontColor = system_color();
                draw_text_now(x + 122, y, 20, WLH, ">", 1);
                fontColor = new_parameter_color(value1, value2);
                draw_text_now(x + 142, y, 30, WLH, value2.ToString(), 2);
            }
        }

        public override void Draw()
        {
            base.Draw();
            draw_actor_name(actor, 4 + WLH / 2, WLH / 2);
            if (new_actor == null)
            {
                draw_parameter(WLH / 2, WLH + WLH / 2, 0);
                draw_parameter(WLH / 2, WLH * 2 + WLH / 2, 1);
                draw_parameter(WLH / 2, WLH * 3 + WLH / 2, 2);
                draw_parameter(WLH / 2, WLH * 4 + WLH / 2, 3);
            }
            else
            {
                int i = 1;
                for (int param = 0; param < 14; ++param)
                {
                    if (actor.GetChar(param) != new_actor.GetChar(param))
                    {
                        draw_parameter(WLH / 2, WLH * i + WLH / 2, param);
                        ++i;
                    }
                }
                // When the trial actor changes nothing, falls back to the same four default rows
                // as before.
                if (i == 1)
                {
                    draw_parameter(WLH / 2, WLH + WLH / 2, 0);
                    draw_parameter(WLH / 2, WLH * 2 + WLH / 2, 1);
                    draw_parameter(WLH / 2, WLH * 3 + WLH / 2, 2);
                    draw_parameter(WLH / 2, WLH * 4 + WLH / 2, 3);
                }
            }
        }
    }
}
