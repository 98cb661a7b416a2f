/*
 * Lists an actor's skills in two columns with their MP cost, for selection. setup builds the list
 * from the actor's learned skills, hiding passive skills during battle, and reselects the last
 * skill the actor used. Draw recreates the contents and redraws every row still in view on each
 * call.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RPG;

namespace ProjectOne
{
    internal class Window_Skill : Window_Selectable
    {
        private Game_Battler actor;
        protected List<Skill> data;

        public Window_Skill(int x, int y, int width, int height, Game_Battler actor)
        {
            initialize(new Rectangle(x, y, width, height), actor);
        }

        public void initialize(Rectangle rectangle, Game_Battler actor)
        {
            initialize(rectangle);
            column_max = 2;
            index = 0;
            setup(actor);
        }

        public virtual void setup(Game_Battler actor)
        {
            this.actor = actor;
            if (actor != null)
            {
                data = new List<Skill>();
                foreach (var learned_skill in actor.skills)
                {
                    // Passive skills are left out only while in battle.
                    if (!Globals.game_temp.in_battle || !learned_skill.isPassive)
                    {
                        data.Add(learned_skill);
                        // The cursor lands on the skill matching last_skill_id; if none matches,
                        // it keeps the index it had.
                        if (learned_skill.id == actor.last_skill_id)
                            index = data.Count - 1;
                    }
                }
            }
            else
                data = new List<Skill>();
            // A null actor leaves an empty list and item_max 0.
            item_max = data.Count;
        }

        public Skill skill
        {
            get
            {
                if (data.Count > 0)
                    return data[index];
                return null; // If Window is empty
            }
        }

        public void refresh()
        {
            Update();
        }

        public void draw_item(int index)
        {
            var rect = item_rect(index);
            var skill = data[index];
            // Rows scrolled out of view, measured against top_row lines, are not drawn.
            if (skill != null && rect.Bottom - top_row*WLH < rectangle.Height && rect.Top - top_row*WLH > 0)
            {
                rect.Width -= 4;
                var enabled = item_enabled(skill);
                // The highlighted row scrolls its name, timed by selected_time, only when a short
                // name exists.
                if (index == _index && skill.loc_name_short != null)
                    draw_scrolling_item_name(skill, rect.X, rect.Y, enabled, selected_time);
                else
                    draw_item_name(skill, rect.X, rect.Y, enabled);
                draw_text_now(rect.X + 10, rect.Y, rect.Width - 10, rect.Height, actor.calc_mp_cost(skill).ToString(),
                              2);
            }
        }

        /// <summary>
        /// Subclasses can override this to change which skills are drawn as enabled.
        /// </summary>
        protected virtual bool item_enabled(Skill skill)
        {
            return actor.skill_can_use(skill);
        }

        public override void update_help()
        {
            help_window.set_text(skill == null ? "" : skill.description);
            // The help text shares the list's selection timer.
            help_window.time = selected_time;
        }

        public override void Draw()
        {
            base.Draw();
            create_contents();
            for (var i = 0; i < item_max; i++)
                draw_item(i);
        }
    }
}
