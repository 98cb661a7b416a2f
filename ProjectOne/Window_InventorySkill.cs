/*
 * Lists the skills in an actor's skill inventory, one per row with its pp cost. Rows whose cost
 * exceeds the actor's cp are drawn disabled. ExtractSkill removes the selected skill's id from the
 * actor's inventory and drops the row. InsertSkill adds an id and rebuilds the list from
 * actor.skill_inventory. No placeholder row is added, so the list can be empty, and the skill
 * property then returns null.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RPG;

namespace ProjectOne
{
    class Window_InventorySkill:Window_Selectable
    {
        private Game_Actor actor;

        private List<RPG.Skill> data;

        public Window_InventorySkill(int x, int y, int width, int height, Game_Actor actor)
        {
            initialize(new Rectangle(x, y, width, height));
            this.actor = actor;
            column_max = 1;
            index = 0;
            data = new List<RPG.Skill>();
            foreach (Skill s in actor.skill_inventory)
                data.Add(s);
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
            base.Update();
            hideCursor = !active;
        }

        public void draw_item(int index)
        {
            Microsoft.Xna.Framework.Rectangle rect = item_rect(index);
            RPG.Skill skill = data[index];
            if (skill == null || rect.Bottom - (top_row * WLH) >= rectangle.Height ||
                rect.Top - (top_row * WLH) <= 0)
                return;
            rect.Width = rect.Width - 12;
            // A skill is usable when its pp fits within the actor's cp: pp 3 against cp 2 is drawn
            // disabled.
            bool enabled = skill.pp <= actor.cp;
            draw_item_name(skill, rect.X, rect.Y, enabled);
            draw_text_now(rect.X + 10, rect.Y, rect.Width / column_max, rect.Height, skill.pp.ToString(), 2);
        }
        public override void update_help()
        {
            help_window.set_text((skill == null) ? "" : skill.description);
            // The help window also receives how long the current row has been selected.
            help_window.time = selected_time;
        }
        public override void Draw()
        {
            base.Draw();
            create_contents();
            for (int i = 0; i < item_max; i++)
                draw_item(i);
        }

        internal int GetSkillCost()
        {
            // Reads the selected row directly, so it needs a non-empty list.
            return data[index].pp;
        }

        internal RPG.Skill ExtractSkill()
        {
            RPG.Skill s = data[index];
            // Removes the first matching id from the actor's inventory.
            actor.skillInventory_id.Remove(s.id);
            data.Remove(s);
            data.Compact();
            item_max = data.Count;
            // The cursor steps up after every extraction, which keeps index inside the shortened
            // list.
            cursor_up(false);
            return s;
        }

        internal void InsertSkill(RPG.Skill s)
        {
            actor.skillInventory_id.Add(s.id);
            data = new List<RPG.Skill>();
            foreach (Skill sk in actor.skill_inventory)
                data.Add(sk);
            item_max = data.Count;
        }

        internal Skill skillSorter(Skill a, Skill b)
        {
            return a;
        }
    }
}
