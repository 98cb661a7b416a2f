/*
 * Lists skills for the skill menu, either across the whole party or for the one member chosen by
 * actorFilter. setup builds the sorted skill list together with two maps: skill id to the member
 * whose cost and usability are checked, and row to the member recorded as equipper. The user and
 * equipper properties read these maps for the selected row. Draw recreates the contents and
 * redraws every row each frame, and refresh reruns setup so that changes to members' skill lists
 * appear.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RPG;
using System;
using System.Linq;


namespace ProjectOne
{
    class Window_MultiSkill : Window_Selectable
    {
        private Game_Party party;
        private List<Game_Actor> actors;
        public Dictionary<int, int> indexToEquipperIndex; // Map of index in data to member of actors (if actor is -1, all equipped)
        public Dictionary<int, int> skillidToUserIndex; // Actor who equipped the skill
        private List<RPG.Skill> data;
        public int actorFilter { get; set; }
        /// <summary>
        /// Every skill placed in data also gets a skillidToUserIndex entry, so this lookup finds
        /// any selected skill.
        /// </summary>
        public Game_Actor user
        {
            get
            {
                if (skill != null) { return actors[skillidToUserIndex[skill.id]]; }
                return null;
            }
        }
        public Game_Actor equipper
        {
            get
            {
                if (indexToEquipperIndex.ContainsKey(index)) { return actors[indexToEquipperIndex[index]]; }
                return null;
            }
        }

        public Window_MultiSkill(int x, int y, int width, int height, int actorFilter = -1)
        {
            party = Globals.game_party;
            actors = new List<Game_Actor>();
            for (int i = 0; i < party.actors.Count; i++)
            {
                actors.Add(party.actor(i));
            }
            // actorFilter and actors must be set before initialize, because initialize runs setup,
            // which reads both.
            this.actorFilter = actorFilter;
            this.initialize(new Rectangle(x, y, width, height));
            this.column_max = 2;
            this.index = 0;
        }

        public void initialize(Rectangle rect)
        {
            base.initialize(rect);
            setup();
        }

        public void setup()
        {
            this.data = new List<RPG.Skill>();
            this.indexToEquipperIndex = new Dictionary<int, int>();
            this.skillidToUserIndex = new Dictionary<int, int>();
            // In party mode, skill_inventory entries are gathered first, so when several members
            // hold the same skill id the first member's inventory claims it; skills from
            // actor.skills only fill ids not yet seen.
            if (this.actorFilter == -1)
            {
                int index = 0;
                Dictionary<int, int> equipperBySkillId = new Dictionary<int, int>();
                foreach (Game_Actor actor in this.actors)
                {
                    foreach (Skill skill in actor.skill_inventory)
                    {
                        if (skill != null && !this.skillidToUserIndex.ContainsKey(skill.id))
                        {
                            this.data.Add(skill);
                            // Keyed by skill id rather than row because rows change with the sort
                            // below; the skillidToUserIndex check also stops this Add from meeting
                            // a duplicate id.
                            equipperBySkillId.Add(skill.id, actor.index);
                            this.skillidToUserIndex.Add(skill.id, actor.index);
                            index++;
                        }
                    }
                }
                foreach (Game_Actor actor in this.actors)
                {
                    foreach (Skill skill in actor.skills)
                    {
                        if (skill != null && !this.skillidToUserIndex.ContainsKey(skill.id))
                        {
                            this.data.Add(skill);
                            this.skillidToUserIndex.Add(skill.id, actor.index);
                            index++;
                        }
                    }
                }
                this.data.Sort(Comparers.skillMenuComparer);
                // After sorting, rows whose skill came from an inventory get that member recorded
                // as equipper, and rows from actor.skills get none.
                for (int i = 0; i < this.data.Count; i++)
                {
                    if (equipperBySkillId.ContainsKey(this.data[i].id)) { this.indexToEquipperIndex.Add(i, equipperBySkillId[this.data[i].id]); }
                }
            }
            else
            {
                int index = 0;
                // In single-member mode, equipped skills come first and inventory skills after,
                // deduplicated by id.
                foreach (Skill skill in this.actors[this.actorFilter].skills)
                {
                    if (skill != null && !this.data.Exists(s => s.id == skill.id))
                    {
                        this.data.Add(skill);
                    }
                }
                foreach (Skill skill in this.actors[this.actorFilter].skill_inventory)
                {
                    if (skill != null && !this.data.Exists(s => s.id == skill.id))
                    {
                        this.data.Add(skill);
                    }
                }

                // This mode sorts with itemPriorityComparer instead of the party-mode skill
                // comparer.
                data.Sort(Comparers.itemPriorityComparer);
                foreach (Skill skill in this.data)
                {
                    // Rows the member has learned are recorded as equipped by that member, and
                    // every row's skill maps to that member as user; both maps store actor.index,
                    // which user and equipper use as a position in actors.
                    if (this.actors[this.actorFilter].skill_learn(skill.id))
                    {
                        this.indexToEquipperIndex.Add(index, actors[this.actorFilter].index);
                    }
                    this.skillidToUserIndex.Add(skill.id, actors[this.actorFilter].index);
                    index++;
                }
            }
            this.item_max = this.data.Count;
        }

        public Skill skill
        {
            get
            {
                // Returns null when the list is empty or nothing is selected.
                if (this.data.Count <= 0 || this.index < 0)
                {
                    return null;
                }
                return this.data[index];
            }
        }

        public void refresh()
        {
            setup();
            Update();
        }

        public void draw_item(int index)
        {
            Rectangle rect = item_rect(index);
            Skill skill = this.data[index];

            if (this.actorFilter == -1)
            {
                // In party mode, usability and the MP cost on the right come from the member
                // mapped in skillidToUserIndex.
                if (skill != null && rect.Bottom - top_row * WLH < rectangle.Height && rect.Top - top_row * WLH > 0)
                {
                    rect.Width = rect.Width - 4;
                    bool use = this.actors[this.skillidToUserIndex[skill.id]].skill_can_use_menu(skill);
                    if (index == _index && skill.loc_name_short != null)
                    {
                        this.draw_scrolling_item_name(skill, rect.X, rect.Y, use, selected_time);
                    }
                    else
                    {
                        this.draw_item_name(skill, rect.X, rect.Y, use);
                    }
                    draw_text_now(rect.X + 10, rect.Y, rect.Width - 10, rect.Height, this.actors[this.skillidToUserIndex[skill.id]].calc_mp_cost(skill).ToString(), 2);
                }
            }
            else
            {
                if (skill != null && rect.Bottom - top_row * WLH < rectangle.Height && rect.Top - top_row * WLH > 0)
                {
                    // In single-member mode, learned rows are drawn enabled with the member's
                    // icon; other rows are enabled only when their pp fits the member's cp, and
                    // they show the pp on the right.
                    if (indexToEquipperIndex.ContainsKey(index))
                    {
                        rect.Width = rect.Width - 4;
                        if (index == _index && skill.loc_name_short != null)
                        {
                            this.draw_scrolling_item_name(skill, rect.X, rect.Y, true, selected_time);
                        }
                        else
                        {
                            this.draw_item_name(skill, rect.X, rect.Y, true);
                        }
                        draw_icon(544 + Globals.game_party.actors[this.actorFilter] - 1, rect.Right - 24, rect.Y - (int)oPos.Y);
                        fontColor = normal_color();
                    }
                    else
                    {
                        rect.Width = rect.Width - 4;
                        if (index == _index && skill.loc_name_short != null)
                        {
                            this.draw_scrolling_item_name(skill, rect.X, rect.Y, this.data[index].pp <= this.actors[this.actorFilter].cp, selected_time);
                        }
                        else
                        {
                            this.draw_item_name(skill, rect.X, rect.Y, this.data[index].pp <= this.actors[this.actorFilter].cp);
                        }
                        draw_text_now(rect.X + 10, rect.Y, rect.Width - 10, rect.Height, this.data[index].pp.ToString(), 2);
                    }
                }
            }
        }


        public override void update_help()
        {
            help_window.set_text(this.skill == null ? "" : skill.description);
            help_window.time = this.selected_time;
        }

        public override void Draw()
        {
            base.Draw();
            // Contents are recreated and every row redrawn on each Draw, so the rows always
            // reflect the list as setup last built it.
            create_contents();
            for (int i = 0; i < this.item_max; i++)
            {
                this.draw_item(i);
            }
        }
    }
}
