/*
 * Shows, for a skill chosen elsewhere, what equipping it means for the party members it concerns.
 * set_new_parameters takes a preview actor array indexed by party slot plus the skill, builds the
 * users list from the slots that hold a preview, and snapshots each member's current skills into
 * data. Draw and item_rect read that state, so set_new_parameters must run before the window is
 * drawn with a skill. For a passive skill, Draw puts a label column on the left and one column per
 * user comparing current stats with preview stats. For other skills it draws the first user's
 * equipped icons and a bottom-anchored description of costs, damage, elements and state effects.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RPG;
using System;
using System.Linq;


namespace ProjectOne
{
    class Window_MultiEquipSkill : Window_Selectable
    {
        /// <summary>
        /// Skill being previewed; while it is null, Draw shows only the base window.
        /// </summary>
        public Skill skill;
        /// <summary>
        /// One skill array per party slot, copied in set_new_parameters, so draw_actor_equip can
        /// index it by party slot rather than by position in users.
        /// </summary>
        private List<RPG.BaseItem[]> data;
        /// <summary>
        /// Party members that have a preview entry, in party-slot order; the cursor index selects
        /// from this list.
        /// </summary>
        public List<Game_Actor> users;
        public Game_Actor selected_actor
        {
            get { return users[index]; }
        }
        /// <summary>
        /// Current party members by slot, filled once in the constructor and compared against
        /// new_actors when stat rows are drawn.
        /// </summary>
        private Game_Actor[] actors = new Game_Actor[4];
        /// <summary>
        /// Preview actors by party slot; a null slot means that member has no preview and is left
        /// out of users.
        /// </summary>
        private Game_Actor[] new_actors = new Game_Actor[4];

        public Window_MultiEquipSkill(int x, int y)
        {
            users = new List<Game_Actor>();
            this.initialize(new Rectangle(x, y, 272, 416));

            // Copies party members into the slot array by position, so slot i matches
            // members()[i].
            for (int i = 0; i < Globals.game_party.actors.Count; i++)
            {
                actors[i] = Globals.game_party.members()[i] as Game_Actor;
            }

            this.skill = null;
            this.index = 0;
        }

        public override void Update()
        {
            base.Update();
            // The change flag is cleared without further action because Draw rebuilds everything
            // from fields each frame.
            if (changed)
            {
                changed = false;
            }
        }

        public override void Draw()
        {
            if (!visible)
            {
                return;
            }

            base.Draw();
            if (skill != null)
            {
                if (skill.isPassive)
                {
                    fontColor = normal_color();
                    // Passive layout: stat labels at x = WLH, then one column per user spaced
                    // evenly across the window.
                    int offset = WLH / 2;
                    int x = WLH;
                    int y = WLH * 13 / 2;

                    draw_actor_parameter_change(-1, x, offset + y - WLH);

                    // With two users, a width of 272 and a WLH of 24, xSpread is (272 - 48) / 3 =
                    // 74, so columns sit at i = 1 and 2 of three gaps.
                    int xSpread = (rectangle.Width - 2 * WLH) / (this.users.Count + 1);
                    int i = 1;
                    foreach (Game_Actor actor in this.users)
                    {
                        // The parameter block starts five lines below the row of equipped icons
                        // returned by draw_actor_equip.
                        y = draw_actor_equip(actor.index, x + xSpread * i + WLH, offset) + WLH * 5;
                        draw_actor_parameter_change(actor.index, x + xSpread * i + WLH, offset + y);
                        i++;
                    }
                }
                else if (users.Count > 0)
                {
                    // Active layout describes only users[0]; its equipped icons go at the top and
                    // the description block is anchored to the bottom edge.
                    int lineO = WLH / 2;
                    int line = lineO;
                    int width = rectangle.Width - WLH;
                    int lineWidth = WLH;
                    int xSpread = (rectangle.Width - 2 * WLH) / (this.users.Count + 1);

                    draw_actor_equip(users[0].index, lineO + 3 * WLH, line);

                    //    Draw name area
                    string specialString = Vocab.SkillToSpecial(this.skill);
                    // Rows needed below the name: 7 fixed rows, plus one each for damage,
                    // specials, elements and removed states when present, plus extra rows for long
                    // icon lists. Effects take (plusCount + 4) / 5 rows, so 0 effects give 0 rows,
                    // 1 to 5 give 1 and 6 give 2. Six elements give 1 + 6/5 = 2 rows.
                    int plusCount = this.skill.plus_state_set.Length + this.skill.effect_icons.Length;
                    int total_row = lineWidth * (7 + (this.skill.base_damage == 0 ? 0 : 1) + (specialString == "" ? 0 : 1) + (this.skill.element_set.Length == 0 ? 0 : 1) + this.skill.element_set.Length / 5 + (plusCount + 4) / 5 +
                        (this.skill.minus_state_set.Length == 0 ? 0 : 1) + this.skill.minus_state_set.Length / 5);
                    // Subtracting the whole block height from the window height makes the text end
                    // near the bottom whatever the skill shows.
                    line = rectangle.Height - total_row; // set on location for descriptive text
                    draw_text_now(lineO, line, width, WLH, this.skill.loc_name, 1);
                    line += lineWidth;
                    draw_icon(this.skill.icon_index, lineO + width / 2 - 12, line);
                    line += lineWidth;
                    if (this.skill.isPassive)
                    {
                        draw_text_now(lineO, line, width, WLH, Vocab.always_active, 1);
                        line += lineWidth;
                        if (!users[0].skill_learn(this.skill.id) && this.skill.pp > users[0].cp)
                        {
                            fontColor = Color.Red;
                        }
                        draw_text_now(lineO, line, width, WLH, String.Format(Vocab.to_equip, this.skill.pp, Vocab.cp_a), 1);
                        fontColor = normal_color();
                        line += lineWidth;
                    }
                    else
                    {
                        // For non-passive skills, lists occasion and scope, then the equip cost,
                        // then speed reduced by the user's turn_red together with the MP cost.
                        draw_text_now(lineO, line, width, WLH, String.Format(Vocab.usable_on, Vocab.OccasionToString(this.skill.occasion), Vocab.ScopeToString(this.skill.scope)), 1);
                        line += lineWidth;
                        // The cost turns red only when the skill is not yet learned and its pp
                        // exceeds the user's cp, that is when it cannot be afforded.
                        if (!users[0].skill_learn(this.skill.id) && this.skill.pp > users[0].cp)
                        {
                            fontColor = Color.Red;
                        }
                        draw_text_now(lineO, line, width, WLH, String.Format(Vocab.to_equip, this.skill.pp, Vocab.cp_a), 1);
                        fontColor = normal_color();
                        line += lineWidth;
                        draw_text_now(lineO, line, width, WLH, String.Format(Vocab.nondefault_costs, this.skill.speed - users[0].turn_red, this.skill.mp_cost, Vocab.mp), 1);
                        line += lineWidth;
                    }
                    if (this.skill.base_damage != 0)
                    {
                        // Magnitude is base plus sign(base) times the stat-weighted sum divided by
                        // 100, truncated, then made positive. A base of 50 with atk_f 100 and dmg
                        // 30 gives 50 + 3000/100 = 80; a base of -50 gives -80, shown as 80 and
                        // labelled as healing.
                        int dmgMag = Math.Abs(this.skill.base_damage + Math.Sign(this.skill.base_damage) * (int)((users[0].mdmg * this.skill.spi_f + users[0].dmg * this.skill.atk_f + users[0].def * this.skill.def_f + users[0].agi * this.skill.agi_f) / 100.0f));
                        string dmg = dmgMag.ToString();
                        if (this.skill.variance != 0)
                        {
                            // Variance is a percentage of the magnitude: 10 on 80 gives 8, shown
                            // as "72 ~ 88".
                            int min = dmgMag - (int)(dmgMag * this.skill.variance / 100.0f);
                            int max = dmgMag + (int)(dmgMag * this.skill.variance / 100.0f);
                            dmg = min + " ~ " + max;
                        }
                        draw_text_now(lineO, line, width, WLH, String.Format(this.skill.base_damage > 0 ? Vocab.damages : Vocab.heals, dmg, this.skill.damage_to_mp ? Vocab.mp : Vocab.hp), 1);
                        line += lineWidth;
                    }
                    if (specialString != "")
                    {
                        draw_text_now(lineO, line, width, WLH, String.Format(Vocab.specials, specialString), 1);
                        line += lineWidth;
                    }
                    if (this.skill.element_set.Length > 0)
                    {
                        int drawPeek = lineO;
                        // All three icon blocks indent by the measured width of Vocab.removes, so
                        // their icon columns start at the same x.
                        int textLength = (int)Globals.Fonts[0].MeasureString(Vocab.removes).X;
                        int numElements = this.skill.element_set.Length;
                        int maxInRow = numElements;
                        int inThisRow = 1;
                        // Adds rows until one row of 26-pixel icons plus the label fits in the
                        // width minus 4 * WLH; maxInRow is the ceiling of count / rows. For 7
                        // icons with a 60-pixel label, a width of 272 and a WLH of 24: 7*26+60 =
                        // 242 > 176, so two rows of up to 4 icons (164) are used.
                        while (maxInRow * 26 + textLength > rectangle.Width - WLH * 4)
                        {
                            inThisRow++;
                            maxInRow = numElements / inThisRow + (numElements % inThisRow > 0 ? 1 : 0);
                        }

                        // The label is moved down half a line per extra row so it sits vertically
                        // centred beside the icon rows.
                        draw_text_now(lineO, line + (inThisRow - 1) * WLH / 2, width, WLH, Vocab.element, 0);
                        lineO += textLength;
                        int curRow = 1;
                        for (int i = 0; i < this.skill.element_set.Length; i++)
                        {
                            int elem = this.skill.element_set[i];
                            draw_icon(elem + 991, lineO, line);
                            // curRow counts icons placed in the current row; once it passes
                            // maxInRow, drawing moves to the next line back at the label indent.
                            curRow++;
                            if (curRow > maxInRow)
                            {
                                lineO = drawPeek + textLength;
                                line += WLH;
                                curRow = 1;
                            }
                            lineO += 26;
                        }
                        // Restores the left margin so the next block starts from the same x.
                        lineO = drawPeek;
                    }
                    if (this.skill.plus_state_set.Length + this.skill.effect_icons.Length > 0)
                    {
                        int drawPeek = lineO;
                        int textLength = (int)Globals.Fonts[0].MeasureString(Vocab.removes).X;
                        int numElements = this.skill.plus_state_set.Length + this.skill.effect_icons.Length;
                        int maxInRow = numElements;
                        int inThisRow = 1;
                        // Effect icons come first, then the icon of each added state; state ids
                        // are 1-based, hence index - 1.
                        List<int> all = new List<int>(this.skill.effect_icons);
                        foreach (int index in this.skill.plus_state_set)
                        {
                            all.Add(Globals.data_states[index - 1].icon_index);
                        }
                        // Unlike the element block, this block and the removed-states block wrap
                        // against the full window width.
                        while (maxInRow * 26 + textLength > rectangle.Width)
                        {
                            inThisRow++;
                            maxInRow = numElements / inThisRow + (numElements % inThisRow > 0 ? 1 : 0);
                        }
                        
                        draw_text_now(lineO, line + (inThisRow - 1) * WLH / 2, width, WLH, Vocab.effect, 0);
                        lineO += textLength;
                        int curRow = 1;
                        for (int i = 0; i < all.Count; i++)
                        {
                            int elem = all[i];
                            draw_icon(elem, lineO, line);
                            curRow++;
                            if (curRow > maxInRow)
                            {
                                lineO = drawPeek + textLength;
                                line += WLH;
                                curRow = 1;
                            }
                            lineO += 26;
                        }
                        lineO = drawPeek;
                    }
                    if (this.skill.minus_state_set.Length > 0)
                    {
                        int drawPeek = lineO;
                        int textLength = (int)Globals.Fonts[0].MeasureString(Vocab.removes).X;
                        int numElements = this.skill.minus_state_set.Length;
                        int maxInRow = numElements;
                        int inThisRow = 1;
                        while (maxInRow * 26 + textLength > rectangle.Width)
                        {
                            inThisRow++;
                            maxInRow = numElements / inThisRow + (numElements % inThisRow > 0 ? 1 : 0);
                        }

                        draw_text_now(lineO, line + (inThisRow - 1) * WLH / 2, width, WLH, Vocab.removes, 0);
                        lineO += textLength;
                        int curRow = 1;
                        for (int i = 0; i < this.skill.minus_state_set.Length; i++)
                        {
                            int elem = this.skill.minus_state_set[i];
                            draw_icon(Globals.data_states[elem - 1].icon_index, lineO, line);
                            curRow++;
                            lineO += 26;
                            if (curRow > maxInRow)
                            {
                                lineO = drawPeek + textLength;
                                line += WLH;
                                curRow = 1;
                            }
                        }
                        lineO = drawPeek;
                    }

                    // Bottom prompt: red offers to unequip an already learned skill, green offers
                    // to equip it.
                    if (users[0].skill_learn(this.skill.id))
                    {
                        fontColor = Color.Red;
                    }
                    else
                    {
                        fontColor = Color.Green;
                    }
                    draw_text_now(lineO, rectangle.Height - lineWidth / 2 * 3, width, WLH, String.Format(users[0].skill_learn(this.skill.id) ? Vocab.to_unequip : Vocab.to_equip, " ", Vocab.press_a), 1);
                    fontColor = normal_color();
                }
            }
        }

        public override Rectangle item_rect(int index)
        {
            Rectangle rect = new Rectangle();
            // A negative index or a single user uses one inner rectangle with a 12-pixel margin
            // and hides the cursor, since there is nothing to choose between.
            if (index < 0 || users.Count == 1)
            {
                rect.Width = rectangle.Width - 24;
                rect.Height = rectangle.Height - 24;
                rect.X = 12;
                rect.Y = 12;
                hideCursor = true;
            }
            else
            {
                // Otherwise each user gets a column as wide as the xSpread used in Draw, so the
                // cursor roughly follows the drawn columns; with the two-user example, index 0
                // starts at 74 + 42 = 116.
                int width = (rectangle.Width - 2 * WLH) / (this.users.Count + 1);
                rect.X = (index + 1) * width + 42;
                rect.Y = WLH / 2 - 4;
                rect.Width = width;
                rect.Height = rectangle.Height - 2 * WLH + 4;
                hideCursor = false;
            }
            return rect;
        }

        public int draw_actor_equip(int actor_index, int x, int y)
        {
            // A negative actor_index draws nothing and returns y unchanged.
            if (actor_index >= 0)
            {
                // Centres the name, with the actor's character sprite drawn on each side of it.
                int offsetX = (rectangle.Width - (int)Globals.Fonts[0].MeasureString(Globals.game_party.actor(actor_index).loc_name).X) / 2;
                draw_actor_character(Globals.game_party.actor(actor_index), offsetX - 48, y);
                draw_actor_character(Globals.game_party.actor(actor_index), rectangle.Width - offsetX + 14, y);
                draw_actor_name(Globals.game_party.actor(actor_index), offsetX, y);
                y += 3 * WLH / 2;

                draw_actor_cp(Globals.game_party.actor(actor_index), WLH * 3, y);
                y += 3 * WLH / 2;

                draw_text_now(0, y, rectangle.Width, WLH, Vocab.skills_equipped, 1);

                y += WLH;

                // actor_index is a party slot here and picks that member's skill snapshot.
                int n = data[actor_index].Length;
                int width = rectangle.Width - WLH;
                // Up to 8 icons keep a 2-pixel gap. Beyond that, the gap shrinks so n icons and n
                // + 1 gaps fill the width: 10 icons in 248 pixels give (248 - 240) / 11, truncated
                // to 0.
                int margin = n > 8 ? (int)((width - 24f * n) / (1 + (float)n)) : 2;
                if (n > 0)
                {
                    // Centres the row: total width is n icons plus n + 1 gaps.
                    int x0 = (rectangle.Width - n * (24 + margin) - margin) / 2;
                    for (int i = 0; i < n; i++)
                    {
                        // Empty skill slots leave a gap instead of collapsing the row, so icon
                        // positions keep matching slot numbers.
                        if (data[actor_index][i] != null)
                        {
                            draw_icon(data[actor_index][i].icon_index, x0 + i * (24 + margin) + margin, y);
                        }
                        x += WLH;
                    }
                }
                else
                {
                    draw_text_now(0, y, rectangle.Width, WLH, "(" + Vocab.None + ")", 1);
                }
            }
            // Returns the y of the icon row, not the y below it; callers add their own spacing.
            return y;
        }

        public int draw_actor_parameter_change(int index, int x, int y)
        {
            int line = 0;
            // Index -1 draws the shared label column: the passive notice, the equip cost, the
            // names of stat types 4 to 11 and the equip or unequip prompt.
            if (index == -1)
            {
                draw_text_now(0, y, rectangle.Width, WLH, Vocab.always_active, 1);
                y += WLH;
                if (!users[0].skill_learn(this.skill.id) && this.skill.pp > users[0].cp)
                {
                    fontColor = Color.Red;
                }
                draw_text_now(0, y, rectangle.Width, WLH, String.Format(Vocab.to_equip, this.skill.pp, Vocab.cp_a), 1);
                fontColor = normal_color();
                y += WLH;
                fontColor = normal_color();
                for (int i = 4; i < 12; i++)
                {
                    draw_parameter(x, y + WLH * line, i, index);
                    line++;
                }
                if (users[0].skill_learn(this.skill.id))
                {
                    fontColor = Color.Red;
                }
                else
                {
                    fontColor = Color.Green;
                }
                draw_text_now(0, rectangle.Height - WLH / 2 * 3, rectangle.Width, WLH, String.Format(users[0].skill_learn(this.skill.id) ? Vocab.to_unequip : Vocab.to_equip, " ", Vocab.press_a), 1);
                fontColor = normal_color();
            }
            else
            {
                // Per-actor columns start two lines higher than y, so the values line up with the
                // labels, which sit below the two extra header rows of the label column.
                line = -2;
                fontColor = normal_color();
                if (new_actors[index] == null)
                {
                    return y;
                }
                for (int i = 4; i < 12; i++)
                {
                    draw_parameter(x, y + WLH * line, i, index);
                    line++;
                }
            }
            // Returns the y of the last drawn row: for the labels, 8 rows give y + 7 * WLH; for an
            // actor column, line ends at 6, giving y + 5 * WLH.
            return WLH * (line - 1) + y;
        }

        public RPG.Weapon weaker_weapon(Game_Actor actor)
        {
            // Returns whatever sits in the first weapon slot.
            return actor.weapons[0];
        }

        /// <summary>
        /// Must be called before drawing with a skill: it sets the skill, rebuilds users and data,
        /// and sizes the selectable grid to one column per user.
        /// </summary>
        public void set_new_parameters(Game_Actor[] temp_actors, Skill skill)
        {
            this.new_actors = temp_actors;
            this.skill = skill;
            data = new List<RPG.BaseItem[]>();
            users = new List<Game_Actor>();
            for (int i = 0; i < new_actors.Length; ++i)
            {
                if (new_actors[i] != null)
                {
                    users.Add(actors[i]);
                }
                // ToArray copies each member's skill list as it is now, and every slot gets an
                // entry whether or not it has a preview, so data stays indexed by slot.
                data.Add(actors[i].skills.ToArray());
            }
            column_max = users.Count;
            item_max = users.Count;
            // The cursor is reset because the old index may be past the end of the new users list.
            index = 0;
        }

        /// <summary>
        /// Compares a stat before and after equipping: a rise gets the power-up color, no change
        /// the normal color and a drop the power-down color.
        /// </summary>
        public Color new_parameter_color(int old_value, int new_value)
        {
            if (new_value > old_value)
            {
                return power_up_color;
            }
            else if (new_value == old_value)
            {
                return normal_color();
            }
            else
            {
                return power_down_color();
            }
        }

        public void draw_parameter(int x, int y, int type, int actor_index)
        {
            int new_value = -1;
            // Index -1 draws only the stat name, in the system color, as a row label.
            if (actor_index == -1)
            {
                fontColor = system_color();
                string text = Vocab.GetCharName(type);
                draw_text_now(x, y, 80, WLH, text);
                return;
            }
            int value = actors[actor_index].GetChar(type);
            // new_value stays -1 when the slot has no preview actor.
            if (new_actors[actor_index] != null)
            {
                new_value = new_actors[actor_index].GetChar(type);
            }
            fontColor = normal_color();
            // With a single user, the old value is shown, followed by an arrow and the colored new
            // value only when they differ; with several users, only the new value is shown,
            // colored against the old one.
            if (users.Count == 1)
            {
                draw_text_now(x, y, 30, WLH, value.ToString(), 2);
                if (new_value != value)
                {
                    fontColor = system_color();
                    draw_text_now(x + 32, y, 20, WLH, ">", 1);
                    fontColor = new_parameter_color(value, new_value);
                    draw_text_now(x + 52, y, 30, WLH, new_value.ToString(), 2);
                }
            }
            else
            {
                fontColor = new_parameter_color(value, new_value);
                draw_text_now(x, y, 30, WLH, new_value.ToString(), 2);
            }
        }
    }
}
