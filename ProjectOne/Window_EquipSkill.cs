/*
 * Shows an actor's equipped skills as a one-column selectable list, with each skill's pp cost
 * drawn beside its name. When nothing is equipped, a placeholder skill with id -1 fills the list,
 * so the list always has at least one row. ExtractSkill unequips the selected skill and drops it
 * from the list. InsertSkill makes the actor learn a skill and then rebuilds the list from
 * actor.skills. Draw recreates the contents and redraws every row, and the help window shows the
 * selected skill's description.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using RPG;
using Microsoft.Xna.Framework.Graphics;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace ProjectOne
{
     class Window_EquipSkill:Window_Selectable
    {
        private Game_Actor actor;

        private List<RPG.Skill> data;

        public Window_EquipSkill(int x, int y, int width, int height, Game_Actor actor)
        {
            initialize(new Rectangle(x, y, width, height));
            this.actor = actor;
            column_max = 1;
            index = 0;
            data = new List<RPG.Skill>();
            foreach (Skill s in actor.skills)
                data.Add(s);
            if (data.Count == 0)
                data.Add(new RPG.Skill(" - EMPTY - ", -1));
            item_max = data.Count;
        }
        public RPG.Skill skill {
            get { return (data.Count <= 0) ? null : data[index]; }
        }

        public void refresh()
        {
            Update();
        }
        public override void Update()
        {
            hideCursor = !active;
            base.Update();
        }
        public void draw_item(int index)
        {
            Microsoft.Xna.Framework.Rectangle rect = item_rect(index);
            RPG.Skill skill = data[index];
            // Skips rows that fall outside the window's height once scrolled by top_row lines, and
            // also rows touching its top edge.
            if (skill == null || rect.Bottom - (top_row * WLH) >= rectangle.Height ||
                rect.Top - (top_row * WLH) <= 0)
                return;
            rect.Width = rect.Width - 12;
            bool enabled = true;
            // The placeholder is drawn with its name only and no pp cost.
            if (skill.isEmptySkill() == false)
            {
                draw_text_now(rect.X + 10, rect.Y, rect.Width / column_max, rect.Height, skill.pp.ToString(), 2);
                draw_item_name(skill, rect.X, rect.Y, enabled);
                
            }
            else
            {
                draw_item_name_only(skill, rect.X, rect.Y, enabled );
            }
        }
        public override void update_help()
        {
            help_window.set_text((skill == null) ? "" : skill.description);
        }
        public override void Draw()
        {
            base.Draw();
            create_contents();
            for (int i = 0; i < item_max; i++)
                draw_item(i);
        }

        internal RPG.Skill ExtractSkill()
        {
            RPG.Skill s = data[index];
            // The placeholder cannot be removed; it is handed back and the list stays as it was.
            if (s.isEmptySkill())
                return s;
            actor.unequip_skill(s.id);
            data.Remove(s);
            // Refills an emptied list with the placeholder; otherwise, if the removed row was the
            // last one, the cursor steps up so that index stays inside the list.
            if (data.Count == 0)
                data.Add(new RPG.Skill(" - EMPTY - ", -1));
            else if (index >= data.Count)
                cursor_up(false);
            item_max = data.Count;
            return s;
        }

        internal void InsertSkill(RPG.Skill s)
        {
            actor.learn_skill(s.id);
            // Rebuilds the list from the actor instead of inserting, so row order follows
            // actor.skills and the placeholder disappears once a real skill exists.
            data = new List<RPG.Skill>();
            foreach (Skill sk in actor.skills)
                data.Add(sk);
            if (data.Count == 0)
                data.Add(new RPG.Skill(" - EMPTY - ", -1));
            item_max = data.Count;
        }
    }
}
