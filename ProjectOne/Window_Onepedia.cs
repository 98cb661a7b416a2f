/*
 * Renders one encyclopedia page inside a game window. The page is either scrolling help text or a
 * laid-out sheet for a skill, enemy, item, weapon, armor or state. Draw() picks the data list from
 * section_index and the entry by id, then hands the entry to a typed Draw overload. Each overload
 * walks a y cursor down the window, drawing text rows through draw_text_now and icon rows through
 * draw_icon, and wraps long icon lists into evenly filled rows. The skill and enemy sheets set
 * vertical_spacing by dividing the window height by an estimated row count; the item, weapon,
 * armor and state sheets reuse whatever value that field last held. Each typed sheet stores its
 * final y in maxHeight, and the text page clamps y_scroll to the length of its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RPG;

namespace ProjectOne
{
    /// <summary>
    /// Window whose content is chosen by the public fields section_index and id, which Draw() reads
    /// each time it runs.
    /// </summary>
    class Window_Onepedia : Window_Base
    {
        /// <summary>
        /// Chooses the data source in Draw(): 0 help pages, 1 skills, 2 enemies, 3 items, 4
        /// weapons, 5 armors, 6 states; any other value goes to the default branch.
        /// </summary>
        public int section_index = 0;
        /// <summary>
        /// Zero-based index into the list picked by section_index. Any negative value skips all
        /// page drawing, so only the base window is drawn.
        /// </summary>
        public int id = -1;
        /// <summary>
        /// Pixel offset of the help text. Only Draw(string) reads it, and that method clamps it
        /// into 0..max_scroll on every call, so callers may overshoot in either direction.
        /// </summary>
        public int y_scroll = 0;

        /// <summary>
        /// Vertical distance between rows on the typed sheets. Draw(Skill) and Draw(Enemy)
        /// recompute it from the window height. The item, weapon, armor and state sheets use the
        /// value left by the last call, or 32 after construction or refresh().
        /// </summary>
        private int vertical_spacing = 32;
        /// <summary>
        /// Final y cursor of the most recent typed sheet, written at the end of each one.
        /// </summary>
        private int maxHeight = 0;

        /// <summary>
        /// Labels for the eight equipment bonuses. They are in the same order as the bonus arrays
        /// built in Draw(Weapon) and Draw(Armor), which look them up by index, so the lists must
        /// stay aligned.
        /// </summary>
        private string[] weapon_bonus_names = new string[] { "Max" + Vocab.hp, "Max" + Vocab.mp, Vocab.eva, Vocab.dmg, Vocab.cri, Vocab.mdmg, Vocab.ini, Vocab.res };
        /// <summary>
        /// Labels for the twelve state modifiers. They match, by index, both the rate array and the
        /// flat bonus array built in Draw(State).
        /// </summary>
        private string[] state_bonus_names = new string[] { Vocab.atk, Vocab.def, Vocab.spi, Vocab.agi, Vocab.dmg, "Max" + Vocab.hp, Vocab.mdmg, "Max" + Vocab.mp, Vocab.ini, Vocab.cri, Vocab.eva, Vocab.res };

        private Sprite_Character character = null;

        /// <summary>
        /// Forwards the screen rectangle to initialize, which hands it to the base window setup.
        /// </summary>
        public Window_Onepedia(Microsoft.Xna.Framework.Rectangle rect)
        {
            initialize(rect);
        }

        public void initialize(Microsoft.Xna.Framework.Rectangle rect)
        {
            base.initialize(rect);
        }

        /// <summary>
        /// The overload is chosen at compile time from the static type of each looked-up entry.
        /// base.Draw() runs after the switch whatever id holds.
        /// </summary>
        public override void Draw()
        {
            if (id >= 0)
            {
                switch (section_index)
                {
                    case 0:
                        // Help pages are already compiled to strings, so they take the scrolling
                        // text path.
                        Draw(Vocab.HelpPagesCompiled[id]);
                        break;
                    case 1:
                        // id indexes these lists directly, while the state and skill ids stored
                        // inside entries are 1-based and are shifted down by one before lookup.
                        Draw(Globals.data_skills[id]);
                        break;
                    case 2:
                        Draw(Globals.data_enemies[id]);
                        break;
                    case 3:
                        Draw(Globals.data_items[id]);
                        break;
                    case 4:
                        Draw(Globals.data_weapons[id]);
                        break;
                    case 5:
                        Draw(Globals.data_armors[id]);
                        break;
                    case 6:
                        Draw(Globals.data_states[id]);
                        break;
                    default:
                        Draw();
                        break;
                }
            }
            base.Draw();
        }

        /// <summary>
        /// Draws plain text one line at a time at a fixed 22-pixel pitch, clipped to the window and
        /// shifted up by y_scroll.
        /// </summary>
        internal void Draw(string text)
        {
            // Space left in the render viewport to the right of and below the window origin. If
            // either value is zero or negative, nothing is drawn.
            int width = Globals.renderTargetViewport.Width - (rectangle.X + Globals.renderTargetViewport.X);
            int height = Globals.renderTargetViewport.Height - (rectangle.Y + Globals.renderTargetViewport.Y);
            if (width > 0 && height > 0)
            {
                // Text starts 12 pixels below the window top, before scrolling is applied.
                int currY = 12;
                if (text != null)
                {
                    // Starts from the font's own line spacing, so that with null text the value
                    // written back later is unchanged.
                    int actual_spacing = Globals.Fonts[0].LineSpacing;
                    // Empty entries are dropped, so consecutive line breaks produce no blank rows.
                    string[] lines = text.Split(new string[] { "\r \n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    // Total text height at 22 pixels per line, minus the window height, plus 32 of
                    // margin. Example: 30 lines in a 400-pixel window give 660 - 400 + 32 = 292.
                    // Ten lines give a negative value, which the next line turns into 0, so short
                    // text cannot scroll.
                    int max_scroll = lines.Length * 22 - rectangle.Height + 32;
                    y_scroll = Math.Max(Math.Min(max_scroll, y_scroll), 0);
                    float fspacing = Globals.Fonts[0].Spacing;
                    // Tightens character spacing for the help text. The saved value is restored
                    // after the loop, so this change must stay paired with that restore.
                    Globals.Fonts[0].Spacing = -0.2f;
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // The fixed 20-pixel advance plus 2 gives the 22-pixel pitch assumed in
                        // max_scroll; changing one requires changing the other.
                        actual_spacing = 20;
                        // A line is drawn only if its shifted top lies strictly inside the window,
                        // with 24 pixels kept clear at the bottom. Lines outside that band are
                        // skipped but still advance currY, so later lines keep their positions.
                        if (currY - y_scroll > 0 && currY - y_scroll < rectangle.Height - 24)
                        {
                            // Indent is half a window line height plus 4; the width leaves 32
                            // pixels for the frame.
                            draw_text_now(4 + WLH / 2, currY - y_scroll, rectangle.Width - 32, Window_Base.WLH, lines[i]);
                        }
                        currY += actual_spacing + 2;
                    }
                    // After any non-empty text the font's LineSpacing is left at 20, while Spacing
                    // goes back to its saved value.
                    Globals.Fonts[0].LineSpacing = actual_spacing;
                    Globals.Fonts[0].Spacing = fspacing;
                }
            }
        }

        public override void Update()
        {
            // Adds nothing to the base update. Inside this class y_scroll is changed only by the
            // clamp in Draw(string).
            base.Update();
        }

        /// <summary>
        /// Restores the default row spacing that the item, weapon, armor and state sheets use until
        /// a skill or enemy sheet overwrites it.
        /// </summary>
        public void refresh()
        {
            vertical_spacing = 32;
        }

        /// <summary>
        /// Lays out a skill sheet from top to bottom: name, icon, description, passive or usage
        /// lines, damage formula, variance, special text, then wrapped icon rows for elements,
        /// added effects and removed states.
        /// </summary>
        internal void Draw(Skill skill)
        {
	        int x, y, width;
            if (skill != null)
            {
                x = WLH;
                y = WLH;
                width = rectangle.Width - 2 * WLH;

                // Added effects combine raw effect icons with the icons of added states, so both
                // count toward one wrapped block.
                int nr_effects = skill.plus_state_set.Length + skill.effect_icons.Length;
                // Nine base rows, plus one row per five entries in each icon list (integer
                // division), plus one per optional section below. Example: 3 elements, 6 added
                // states, no removed states and positive base damage give 9 + 0 + 1 + 0 + 1 + 1 +
                // 1 = 13 rows.
                int nr_lines = 9;
                nr_lines += skill.element_set.Length / 5;
                nr_lines += skill.plus_state_set.Length / 5;
                nr_lines += skill.minus_state_set.Length / 5;

                if (skill.base_damage > 0)
                {
                    nr_lines++;
                }
                if (skill.element_set.Length > 0)
                {
                    nr_lines++;
                }
                if (nr_effects > 0)
                {
                    nr_lines++;
                }
                if (skill.minus_state_set.Length > 0)
                {
                    nr_lines++;
                }
                // Integer division, so rows shrink as sections are added and the estimated rows
                // fill the height. Example: 13 rows in a 390-pixel window are 30 pixels apart. The
                // count can never be zero because it starts at nine.
                vertical_spacing = rectangle.Height / (nr_lines);

                //Name
                draw_text_now(x, y, width, WLH, skill.loc_name, Alignment.center);
                y += vertical_spacing;

                //Icon
                draw_icon(skill.icon_index, x + width / 2 - 12, y);
                y += vertical_spacing;

                //Description
                draw_text_now(x, y, width, WLH, skill.description, Alignment.center);
                y += vertical_spacing;

                // Passive skills show the equip cost (pp) instead of occasion, scope, speed and MP
                // cost. Both branches add two rows.
                if (skill.isPassive)
                {
                    draw_text_now(x, y, width, WLH, Vocab.always_active, Alignment.center);
                    y += vertical_spacing;
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.to_equip, skill.pp, Vocab.cp_a), Alignment.center);
                    // Text drawn after this point uses normal_color().
                    fontColor = normal_color();
                    y += vertical_spacing;
                }
                else
                {
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.usable_on, Vocab.OccasionToString(skill.occasion), Vocab.ScopeToString(skill.scope)), Alignment.center);
                    fontColor = normal_color();
                    y += vertical_spacing;

                    draw_text_now(x, y, width, WLH, string.Format(Vocab.default_costs, skill.speed, skill.mp_cost, Vocab.mp), Alignment.center);
                    y += vertical_spacing;
                }

                //Damage or heal
                if (skill.base_damage != 0)
                {
                    int num;
                    string formula;
                    string[] stats;
                    string[] values;

                    // The formula shows the magnitude of base_damage; the sign picks the damages
                    // or heals wording further down.
                    num = Math.Abs(skill.base_damage);
                    formula = num.ToString();
                    // Each stat factor is a percentage. A value of 0 or less omits the term,
                    // exactly 100 shows the stat label alone, and anything else shows the factor
                    // divided by 100 followed by "*" and the label. Example: base_damage -200,
                    // atk_f 100, spi_f 50 give "200+" then Vocab.dmg, "+0.5*" and Vocab.mdmg,
                    // shown with the heals wording.
                    stats = new string[]{
                        string.Format(((skill.atk_f > 0) ? ((skill.atk_f != 100) ? (skill.atk_f / 100f).ToString() + "*{0}":"{0}"):""), Vocab.dmg),
                        string.Format(((skill.spi_f > 0) ? ((skill.spi_f != 100) ? (skill.spi_f / 100f).ToString() + "*{0}":"{0}"):""), Vocab.mdmg),
                        string.Format(((skill.def_f > 0) ? ((skill.def_f != 100) ? (skill.def_f / 100f).ToString() + "*{0}":"{0}"):""), Vocab.def),
                        string.Format(((skill.agi_f > 0) ? ((skill.agi_f != 100) ? (skill.agi_f / 100f).ToString() + "*{0}":"{0}"):""), Vocab.agi)
                    };
                    // Empty terms are skipped, so the formula has a "+" only between terms that
                    // exist.
                    for (int i = 0; i < stats.Length; i++)
                    {
                        if (stats[i] != "")
                        {
                            formula += "+" + stats[i];
                        }
                    }
                    // damage_to_mp switches the target pool label between MP and HP.
                    draw_text_now(x, y, width, WLH, string.Format((skill.base_damage > 0 ? Vocab.damages : Vocab.heals), formula, (skill.damage_to_mp ? Vocab.mp : Vocab.hp)), Alignment.center);
                    y += vertical_spacing;

                    //Variance
                    if (skill.variance != 0)
                    {
                        // Variance appears only for skills that deal damage or heal, and only when
                        // it is non-zero.
                        draw_text_now(x, y, width, WLH, string.Format(Vocab.variance, skill.variance), Alignment.center);
                        y += vertical_spacing;
                    }
                }

                //Special
                string special = Vocab.SkillToSpecial(skill);
                // An empty special string leaves the row out entirely and keeps y unchanged.
                if (special != "")
                {
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.specials, special), Alignment.center);
                    y += vertical_spacing;
                }

                //Increase Elements
                int sx, elemstringwidth, elemsPerLine, nr_elemsPerLine, lines, lineCounter;
                // The element label is vertically centred against the rows it spans, and icons
                // wrap so each row holds at most elemsPerLine.
                if (skill.element_set.Length > 0)
                {
                    sx = x;
                    // All three icon sections of the skill sheet measure their label column from
                    // Vocab.removes, so their icons start at the same x.
                    elemstringwidth = (int)Globals.Fonts[0].MeasureString(Vocab.removes).X;
                    nr_elemsPerLine = skill.element_set.Length;
                    elemsPerLine = nr_elemsPerLine;
                    lines = 1;
                    // Adds rows until a row of 26-pixel icons plus the label fits within the
                    // window width minus 12. elemsPerLine is the count divided by the row count,
                    // rounded up. Example: 7 icons try 7 per row, then 4 with 2 rows, then 3 with
                    // 3 rows, so rows stay evenly filled.
                    while (elemsPerLine * 26 + elemstringwidth > rectangle.Width - 12)
                    {
                        lines++;
                        elemsPerLine = nr_elemsPerLine / lines + (nr_elemsPerLine % lines > 0 ? 1 : 0);
                    }
                    // Moves the label down half a line height per extra row, so it sits beside the
                    // middle of the icon block.
                    draw_text_now(x, y + (lines - 1) * WLH / 2, width, WLH, Vocab.element);
                    x += elemstringwidth;

                    lineCounter = 1;
                    // Each icon is drawn at x before x advances, so the first icon sits right
                    // against the label. After elemsPerLine icons, x returns to the label edge and
                    // y moves down one row.
                    for (int i = 0; i < skill.element_set.Length; i++)
                    {
                        int e = skill.element_set[i];
                        // The icon index is the element id plus 991.
                        draw_icon(e + 991, x, y);
                        lineCounter++;
                        x += 26;
                        if (lineCounter > elemsPerLine)
                        {
                            x = sx + elemstringwidth;
                            y += vertical_spacing;
                            lineCounter = 1;
                        }
                    }
                    // x returns to the section start for the next section.
                    x = sx;
                }

                //Plus States
                int effstringwidth, effectsPerLine, nr_effectsPerLine, elines, elineCounter;
                // Raw effect icons come first in the list, then one icon per added state.
                List<int> effects;
                if (nr_effects > 0)
                {
                    sx = x;
                    effstringwidth = (int)Globals.Fonts[0].MeasureString(Vocab.removes).X;
                    nr_effectsPerLine = nr_effects;
                    effectsPerLine = nr_effectsPerLine;
                    elines = 1;
                    effects = new List<int>(skill.effect_icons);
                    foreach (int s in skill.plus_state_set)
                    {
                        // Added state ids are 1-based, hence the minus one.
                        effects.Add(Globals.data_states[s - 1].icon_index);
                    }
                    // Same wrapping rule and width margin as the element row.
                    while (effectsPerLine * 26 + effstringwidth > rectangle.Width - 12)
                    {
                        elines++;
                        effectsPerLine = nr_effectsPerLine / elines + (nr_effectsPerLine % elines > 0 ? 1 : 0);
                    }
                    draw_text_now(x, y + (elines - 1) * WLH / 2, width, WLH, Vocab.effect);
                    x += effstringwidth;

                    elineCounter = 1;
                    for (int i = 0; i < effects.Count; i++)
                    {
                        int s = effects[i];
                        draw_icon(s, x, y);
                        elineCounter++;
                        x += 26;
                        if (elineCounter > effectsPerLine)
                        {
                            x = sx + effstringwidth;
                            y += vertical_spacing;
                            elineCounter = 1;
                        }
                    }
                    x = sx;
                }

                //Decrease States
                int removestringwidth, removisPerLine, nr_removisPerLine, rlines, rlineCounter;
                // Removed states wrap against the full window width, without the 12-pixel margin
                // used by the two rows above.
                if (skill.minus_state_set.Length > 0)
                {
                    sx = x;
                    removestringwidth = (int)Globals.Fonts[0].MeasureString(Vocab.removes).X;
                    nr_removisPerLine = skill.minus_state_set.Length;
                    removisPerLine = nr_removisPerLine;
                    rlines = 1;
                    while (removisPerLine * 26 + removestringwidth > rectangle.Width)
                    {
                        rlines++;
                        removisPerLine = nr_removisPerLine / rlines + (nr_removisPerLine % rlines > 0 ? 1 : 0);
                    }
                    draw_text_now(x, y + (rlines - 1) * WLH / 2, width, WLH, Vocab.removes);
                    x += removestringwidth;
                    rlineCounter = 1;
                    for (int i = 0; i < skill.minus_state_set.Length; i++)
                    {
                        int s = skill.minus_state_set[i];
                        // Each removed state is shown by its state icon, looked up by its 1-based
                        // id shifted down by one.
                        draw_icon(Globals.data_states[s - 1].icon_index, x, y);
                        rlineCounter++;
                        x += 26;
                        if (rlineCounter > removisPerLine)
                        {
                            x = sx + removestringwidth;
                            y += vertical_spacing;
                            rlineCounter = 1;
                        }
                    }
                    x = sx;
                }

                // Records the final y cursor of the skill sheet.
                maxHeight = y;
            }
        }

        /// <summary>
        /// Lays out an enemy sheet: name, two character sprites, paired stats, drops, a row of
        /// skill icons, then state and element resistance groups with one labelled icon block per
        /// rank.
        /// </summary>
        internal void Draw(Enemy enemy)
        {
            if (enemy != null)
            {
                int x = WLH;
                int y = WLH;
                int width = rectangle.Width - 2 * WLH;

                // Counts how many of the rank values 1 to 6 occur anywhere in the element rank
                // table, not how many elements are ranked. The break makes each rank count once.
                // Example: ranks {0,3,3,5} give 2.
                int nr_elems = 0;
                for (int i = 1; i < 7; i++)
                {
                    foreach (int s in enemy.element_ranks.data)
                    {
                        if (s == i)
                        {
                            nr_elems++;
                            break;
                        }
                    }
                }

                // Same distinct-rank count for the state table. Each count is at most six, and
                // both feed the row estimate.
                int nr_states = 0;
                for (int i = 1; i < 7; i++)
                {
                    foreach (int s in enemy.state_ranks.data)
                    {
                        if (s == i)
                        {
                            nr_states++;
                            break;
                        }
                    }
                }

                // Only actions whose skill() returns true get icons, so only they are counted.
                int nr_actions = 0;
                foreach (Enemy.Action a in enemy.actions)
                {
                    if (a.skill())
                    {
                        nr_actions++;
                    }
                }

                // Eleven fixed rows, plus one per distinct state rank and element rank, plus one
                // per five skill actions. Example: 2 state ranks, 3 element ranks and 7 skills
                // give 11 + 2 + 3 + 1 = 17 rows.
                int nr_lines = 11 + nr_states + nr_elems + nr_actions / 5;

                // The name below is centred in the middle half of the content width.
                vertical_spacing = rectangle.Height / (nr_lines);

                //Name
                draw_text_now(x + width / 4, y, width / 2, WLH, enemy.loc_name, Alignment.center);
                y += vertical_spacing;

                //Character
                if (Globals.EnemyToCharName.ContainsKey(enemy.name))
                {
                    // Enemies with a mapped character name get that sprite drawn twice, a third of
                    // the width right and left of centre, with the last flag false and then true.
                    // That row adds 4 extra pixels to y. Enemies without a mapping skip the row.
                    draw_enemy_character(Globals.EnemyToCharName[enemy.name].name, 0, x + width / 2 + width / 3, y, false);
                    draw_enemy_character(Globals.EnemyToCharName[enemy.name].name, 0, x + width / 2 - width / 3, y, true);
                    y += vertical_spacing + 4;
                }

                //Stats
                draw_text_now(x, y, width, WLH, string.Format("{0}: {1}", Vocab.hp, enemy.maxhp), Alignment.left);
                // Each stat row pairs a left-aligned and a right-aligned entry across the full
                // width at the same y.
                draw_text_now(x, y, width, WLH, string.Format("{0}: {1}", Vocab.mp, enemy.maxmp), Alignment.right);
                y += vertical_spacing;

                draw_text_now(x, y, width, WLH, string.Format("{0}: {1}", Vocab.dmg, enemy.atk), Alignment.left);
                draw_text_now(x, y, width, WLH, string.Format("{0}: {1}", Vocab.mdmg, enemy.spi), Alignment.right);
                y += vertical_spacing;

                draw_text_now(x, y, width, WLH, string.Format("{0}: {1}", Vocab.eva, enemy.eva), Alignment.right);
                // The def value is shown under the stun resistance label, and agi is shown on the
                // next row under the ini label.
                draw_text_now(x, y, width, WLH, string.Format(Vocab.stun_res, enemy.def), Alignment.left);
                y += vertical_spacing;

                draw_text_now(x, y, width, WLH, string.Format("{0}: {1}", Vocab.ini, enemy.agi), Alignment.right);
                // Enemies without has_critical show a critical value of 0, whatever cri holds.
                if (enemy.has_critical)
                {
                    draw_text_now(x, y, width, WLH, string.Format("{0}: {1}", Vocab.cri, enemy.cri), Alignment.left);
                }
                else
                {
                    draw_text_now(x, y, width, WLH, string.Format("{0}: {1}", Vocab.cri, 0), Alignment.left);
                }
                y += vertical_spacing;

                draw_text_now(x, y, width, WLH, string.Format("EXP: {0}", enemy.exp), Alignment.left);
                draw_text_now(x, y, width, WLH, string.Format("{0}: {1}", Vocab.gold, enemy.gold), Alignment.right);
                y += vertical_spacing;

                // The gold amount goes into the drops text only when it is positive; otherwise the
                // placeholder gets an empty string.
                string drops = string.Format(Vocab.drops, (enemy.gold > 0 ? string.Format("{0} {1}", enemy.gold, Vocab.gold) : ""));
                int xDropIke = 0;
                // The measured width of the drops text places the two drop icons right after it,
                // 26 pixels apart.
                int dropStringWidth = (int)Globals.Fonts[0].MeasureString(drops).X;
                draw_text_now(x, y, width, WLH, drops, Alignment.left);
                makeDropIcon(x + dropStringWidth, y, enemy.drop_item1);
                xDropIke = dropStringWidth + 26;
                makeDropIcon(x + xDropIke, y, enemy.drop_item2);
                y += vertical_spacing;

                //actions
                if (nr_actions > 0)
                {
                    int sx = x;
                    int string_width = 78;
                    int actionsPerLine = nr_actions;
                    int nr_actionsPerLine = actionsPerLine;
                    int lines = 1;
                    // Skill icons wrap against the width minus two line heights, beside a fixed
                    // 78-pixel label column.
                    while (actionsPerLine * 26 + string_width > rectangle.Width - 2 * WLH)
                    {
                        lines++;
                        actionsPerLine = nr_actionsPerLine / lines + (nr_actionsPerLine % lines > 0 ? 1 : 0);
                    }
                    draw_text_now(x, y + (lines - 1) * WLH / 2, 96, WLH, Vocab.skills);
                    x += string_width;
                    // i1 counts icons in the current row, starting at 1. x advances by 26 before
                    // each draw, so the first icon sits 26 pixels past the label column.
                    int i1 = 1;
                    for (int i = 0; i < enemy.actions.Length; i++)
                    {
                        if (enemy.actions[i].skill())
                        {
                            x += 26;
                            int num = enemy.actions[i].skill_id;
                            // Action skill ids are 1-based, hence the minus one.
                            draw_icon(Globals.data_skills[num - 1].icon_index, x, y);
                            i1++;
                            
                            // A row also ends at the last action, so the sections below start on a
                            // fresh row. This final break happens only when that last action is a
                            // skill.
                            if (i1 > actionsPerLine || i == enemy.actions.Length - 1)
                            {
                                x = sx + string_width;
                                y += vertical_spacing;
                                i1 = 1;
                            }
                        }
                    }
                    x = sx;
                }

                // Leaves half a row of gap. ys then marks the row where the state resistance
                // header will go, and icons start one row below it.
                y += vertical_spacing / 2;
                int ys = y;
                int resistances_drawn = 0;
                y += vertical_spacing;

                //immune states
                for (int eval = 1; eval < 7; eval++)
                {
                    // State ranks 2 and 3 are not listed. Ranks 1, 4, 5 and 6 each get their own
                    // labelled block.
                    if (eval != 3 && eval != 2)
                    {
                        int drawn_count = 0;
                        int rank_count = 0;
                        // Rank table index z pairs with data_states[z - 1]. The loop runs from 1
                        // up to two below the table length and skips states whose name is empty.
                        for (int z = 1; z < enemy.state_ranks.data.Length - 1; z++)
                        {
                            if (Globals.data_states[z - 1].name != "" && enemy.state_ranks.data[z] == eval)
                            {
                                rank_count++;
                            }
                        }
                        // A rank with no matching states draws nothing, not even its label.
                        if (rank_count > 0)
                        {
                            int sx = x;
                            // The block label comes from the rank number through
                            // Vocab.stateRankToString.
                            string difLable = string.Format("{0} : ", Vocab.stateRankToString(eval));
                            int string_width = 78; 
                            int actionsPerLine = rank_count;
                            int nr_actionsPerLine = actionsPerLine;
                            int lines = 1;
                            while (actionsPerLine * 26 + string_width > rectangle.Width - WLH)
                            {
                                lines++;
                                actionsPerLine = nr_actionsPerLine / lines + (nr_actionsPerLine % lines > 0 ? 1 : 0);
                            }
                            draw_text_now(x, y + (lines - 1) * WLH / 2, 78, WLH, difLable);
                            x += string_width;
                            int i1 = 1;
                            for (int z = 1; z < enemy.state_ranks.data.Length - 1; z++)
                            {
                                if (Globals.data_states[z - 1].name != "" && enemy.state_ranks.data[z] == eval)
                                {
                                    x += 26;
                                    draw_icon(Globals.data_states[z - 1].icon_index, x, y);
                                    resistances_drawn += 1;
                                    drawn_count++;
                                    i1++;
                                    // The block's last row also ends once all of this rank's icons
                                    // are drawn, so the next rank starts on a new row.
                                    if (i1 > actionsPerLine || drawn_count == rank_count)
                                    {
                                        x = sx + string_width;
                                        y += vertical_spacing;
                                        i1 = 1;
                                    }
                                }
                            }
                            x = sx;
                        }
                    }
                }
                // The header is drawn afterwards at the saved ys, because only now is it known
                // whether any icon appeared. With no icons, y moves up by one line height.
                if (resistances_drawn > 0)
                {
                    draw_text_now(x, ys, width, WLH, Vocab.state_resistances, Alignment.center);
                }
                else
                {
                    y -= WLH;
                }
                // The same reserve-then-label pattern starts again for elements.
                ys = y;
                resistances_drawn = 0;
                y += vertical_spacing;

                //immune elements
                for (int eval = 1; eval < 7; eval++)
                {
                    // Element rank 3 is not listed. Ranks 1, 2, 4, 5 and 6 each get a block.
                    if (eval != 3)
                    {
                        int rank_count = 0;
                        // Element rank index z pairs directly with
                        // Globals.data_system.elements[z]. Unnamed elements are skipped, and the
                        // loop stops one short of the table length.
                        for (int z = 0; z < enemy.element_ranks.data.Length - 1; z++)
                        {
                            if (Globals.data_system.elements[z] != "" && enemy.element_ranks.data[z] == eval)
                            {
                                rank_count++;
                            }
                        }
                        if (rank_count > 0)
                        {
                            int sx = x;
                            string difLable = string.Format("{0} : ", Vocab.elementRankToString(eval));
                            int string_width = 78;
                            int actionsPerLine = rank_count;
                            int nr_actionsPerLine = actionsPerLine;
                            int lines = 1;
                            // Element blocks wrap against the width minus four line heights.
                            while (actionsPerLine * 26 + string_width > rectangle.Width - 4 * WLH) 
                            {
                                lines++;
                                actionsPerLine = nr_actionsPerLine / lines + (nr_actionsPerLine % lines > 0 ? 1 : 0);
                            }
                            draw_text_now(x, y + (lines - 1) * WLH / 2, 96, WLH, difLable);
                            x += string_width;

                            int i1 = 1;
                            for (int z = 0; z < enemy.element_ranks.data.Length - 1; z++)
                            {
                                if (Globals.data_system.elements[z] != "" && enemy.element_ranks.data[z] == eval)
                                {
                                    x += 26;
                                    // As on the other sheets, the icon index is the element index
                                    // plus 991.
                                    draw_icon(z + 991, x, y);
                                    resistances_drawn += 1;
                                    i1++;
                                    // Rows break only when full, so a partly filled last row
                                    // leaves y on that row when the next rank begins.
                                    if (i1 > actionsPerLine)
                                    {
                                        x = sx + string_width;
                                        y += vertical_spacing;
                                        i1 = 1;
                                    }
                                }
                            }
                            x = sx;
                        }
                    }
                }
                // Unlike the state header, y is not adjusted when no element icon was drawn.
                if (resistances_drawn > 0)
                {
                    draw_text_now(x, ys, width, WLH, Vocab.elemental_resistances, Alignment.center);
                }

                // Records the final y cursor of the enemy sheet.
                maxHeight = y;
            }
        }

        /// <summary>
        /// Draws the icon of one drop. Kind 1 is an item, 2 a weapon and 3 an armor, each looked up
        /// by its 1-based id. Any other kind draws nothing and leaves the spot empty.
        /// </summary>
        private void makeDropIcon(int x, int y, Enemy.DropItem dropItem)
        {
            switch (dropItem.kind)
            {
                case 1:
                    draw_icon(Globals.data_items[dropItem.item_id - 1].icon_index, x, y);
                    break;
                case 2:
                    draw_icon(Globals.data_weapons[dropItem.weapon_id - 1].icon_index, x, y);
                    break;
                case 3:
                    draw_icon(Globals.data_armors[dropItem.armor_id - 1].icon_index, x, y);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the localized name of a drop, using the same kind mapping as makeDropIcon, or
        /// Vocab.None for any other kind.
        /// </summary>
        private string makeDropString(Enemy.DropItem dropItem)
        {
            switch (dropItem.kind)
            {
                case 1:
                    return Globals.data_items[dropItem.item_id - 1].loc_name;
                case 2:
                    return Globals.data_weapons[dropItem.weapon_id - 1].loc_name;
                case 3:
                    return Globals.data_armors[dropItem.armor_id - 1].loc_name;
                default:
                    return Vocab.None;
            }
        }

        /// <summary>
        /// Lays out an item sheet below the shared name, icon and description header: usage, price,
        /// damage, recovery, special text and wrapped state icon rows, all spaced by
        /// vertical_spacing as it currently stands.
        /// </summary>
        internal void Draw(Item item)
        {
            if (item != null)
            {
                int x = WLH;
                int y = WLH;
                int width = rectangle.Width - 2 * WLH;

                y = DrawItemBasicInfos(item, x, y, width);

                // Rations show the after-battles wording in place of their occasion. The scope is
                // shown for every item.
                draw_text_now(x, y, width, WLH, string.Format(Vocab.usable_on, (item.isRation ? Vocab.AfterBattles : Vocab.OccasionToString(item.occasion)), Vocab.ScopeToString(item.scope)), Alignment.center);
                y += vertical_spacing;

                //Price
                draw_text_now(x, y, width, WLH, string.Format(Vocab.PriceIsX, item.price), Alignment.left);
                // The consumable tag shares the price row, right-aligned.
                if (item.consumable)
                {
                    draw_text_now(x, y, width, WLH, Vocab.Consumable, Alignment.right);
                }
                y += vertical_spacing;

                //Damage or heal
                if (item.base_damage != 0)
                {
                    // Damage rows appear only for non-zero base damage. The sign picks the damage
                    // or heal wording and only the magnitude is shown, with variance beside it and
                    // both force values on the next row.
                    draw_text_now(x, y, width, WLH, string.Format((item.base_damage > 0 ? Vocab.BaseDmg : Vocab.BaseHeal), Math.Abs(item.base_damage)), Alignment.left);
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.ItemVariance, item.variance), Alignment.right);
                    y += vertical_spacing;

                    draw_text_now(x, y, width, WLH, string.Format(Vocab.AttackForce, item.atk_f), Alignment.left);
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.SpiritForce, item.spi_f), Alignment.right);
                    y += vertical_spacing;
                }

                //HP & MP
                if (item.hp_recovery > 0 || item.hp_recovery_rate > 0)
                {
                    // The HP row appears if either the flat amount or the rate is positive, and
                    // both values are shown even if one of them is zero.
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.XRecoveredY, Vocab.hp, item.hp_recovery), Alignment.left);
                    draw_text_now(x, y, width, WLH, string.Format("+ {0} %", item.hp_recovery_rate), Alignment.right);
                    y += vertical_spacing;
                }
                if (item.mp_recovery > 0 || item.mp_recovery_rate > 0)
                {
                    // The MP row follows the same rule with the MP values.
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.XRecoveredY, Vocab.mp, item.mp_recovery), Alignment.left);
                    draw_text_now(x, y, width, WLH, string.Format("+ {0} %", item.mp_recovery_rate), Alignment.right);
                    y += vertical_spacing;
                }

                //Special
                draw_text_now(x, y, width, WLH, string.Format(Vocab.specials, Vocab.SkillToSpecial(item)), Alignment.center);
                // Unlike the skill sheet, the special row is always drawn here, even when the
                // special text is empty.
                y += vertical_spacing;

                //Plus States
                if (item.plus_state_set.Length > 0)
                {
                    int sx = x;
                    // Label column width is measured from the effect label itself.
                    int string_width = (int)Globals.Fonts[0].MeasureString(Vocab.effect).X;
                    // A positive stun adds one more entry to the wrap calculation for its icon.
                    int nr_effectsPerLine = item.plus_state_set.Length + (item.stun > 0 ? 1 : 0);
                    int effectsPerLine = nr_effectsPerLine;
                    int lines = 1;
                    while (effectsPerLine * 26 + string_width > rectangle.Width - 4 * WLH)
                    {
                        lines++;
                        effectsPerLine = nr_effectsPerLine / lines + (nr_effectsPerLine % lines > 0 ? 1 : 0);
                    }

                    draw_text_now(x, y + (lines - 1) * WLH / 2, width, WLH, Vocab.effect, Alignment.left);
                    x += string_width;

                    int eline = 1;
                    for (int i = 0; i < item.plus_state_set.Length; i++)
                    {
                        // x moves before each draw, so the first icon sits 26 pixels past the
                        // label.
                        x += 26;
                        int num = item.plus_state_set[i];
                        draw_icon(Globals.data_states[num - 1].icon_index, x, y);
                        eline++;
                        if (eline > effectsPerLine)
                        {
                            x = sx + string_width;
                            y += vertical_spacing;
                            eline = 1;
                        }
                    }

                    if (item.stun > 0)
                    {
                        // The stun icon goes right after the last state icon, at index stun plus
                        // 975.
                        draw_icon(item.stun + 975, x, y);
                    }
                    // y moves one more row after the block, so the next section starts below it.
                    x = sx;
                    y += vertical_spacing;
                }

                //Minus States
                if (item.minus_state_set.Length > 0)
                {
                    int sx = x;
                    int string_width = (int)Globals.Fonts[0].MeasureString(Vocab.removes).X;
                    int nr_actionsPerLine = item.minus_state_set.Length;
                    int actionsPerLine = nr_actionsPerLine;
                    int lines = 1;
                    while (actionsPerLine * 26 + string_width > rectangle.Width - 4 * WLH)
                    {
                        lines++;
                        actionsPerLine = nr_actionsPerLine / lines + (nr_actionsPerLine % lines > 0 ? 1 : 0);
                    }

                    draw_text_now(x, y + (lines - 1) * WLH / 2, width, WLH, Vocab.removes, Alignment.left);
                    x += string_width;

                    int eline = 1;
                    for (int i = 0; i < item.minus_state_set.Length; i++)
                    {
                        x += 26;
                        int num = item.minus_state_set[i];
                        draw_icon(Globals.data_states[num - 1].icon_index, x, y);
                        eline++;
                        if (eline > actionsPerLine)
                        {
                            x = sx + string_width;
                            // Rows in this block advance by WLH instead of vertical_spacing.
                            y += WLH;
                            eline = 1;
                        }
                    }
                    x = sx;
                    y += vertical_spacing;
                }
                maxHeight = y;
            }
        }

        /// <summary>
        /// Lays out a weapon sheet: the shared header, the price when positive, non-zero stat
        /// bonuses two per row, then wrapped element and state icon rows.
        /// </summary>
        internal void Draw(Weapon weapon)
        {
            if (weapon != null)
            {
                int x = WLH;
                int y = WLH;
                int width = rectangle.Width - 2 * WLH;

                y = DrawItemBasicInfos(weapon, x, y, width);

                if (weapon.price > 0)
                {
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.PriceIsX, weapon.price), Alignment.left);
                    y += vertical_spacing;
                }

                // The order must match weapon_bonus_names, which supplies each label by the same
                // index.
                int[] bonus = new int[] { weapon.maxhp_plus, weapon.maxmp_plus, weapon.eva_plus, weapon.dmg_plus, weapon.cri_plus, weapon.mdmg_plus, weapon.ini_plus, weapon.res_plus };
                int counter = 0;
                string formatS = "";
                for (int i = 0; i < bonus.Length; i++)
                {
                    // Zero bonuses are skipped. Positive ones get an explicit plus sign; negatives
                    // already carry their minus.
                    if (bonus[i] != 0)
                    {
                        if (bonus[i] > 0)
                        {
                            formatS = "{0} : +{1}";
                        }
                        else
                        {
                            formatS = "{0} : {1}";
                        }
                        // counter, 0 or 2, is passed in the alignment position, so two bonuses
                        // share one row before y advances.
                        draw_text_now(x, y, width, WLH, string.Format(formatS, weapon_bonus_names[i], bonus[i]), counter);

                        counter += 2;
                        if (counter > 2)
                        {
                            counter = 0;
                            // Weapon bonus rows advance by WLH / 2 * 3, with the integer division
                            // done first; with a line height of 24 that is 36 pixels.
                            y += WLH / 2 * 3;
                        }
                    }
                }
                // A half-filled last row still needs y moved down before the next section.
                if (counter == 2)
                {
                    y += vertical_spacing;
                }

                if (weapon.element_set.Length > 0)
                {
                    int sx = x;
                    // Label column width is measured from the element label itself.
                    int string_width = (int)Globals.Fonts[0].MeasureString(Vocab.element).X;
                    int nr_actionsPerLine = weapon.element_set.Length;
                    int actionsPerLine = nr_actionsPerLine;
                    int lines = 1;
                    while (actionsPerLine * 26 + string_width > rectangle.Width - 4 * WLH)
                    {
                        lines++;
                        actionsPerLine = nr_actionsPerLine / lines + (nr_actionsPerLine % lines > 0 ? 1 : 0);
                    }

                    draw_text_now(x, y + (lines - 1) * WLH / 2, width, WLH, Vocab.element, Alignment.left);
                    x += string_width;

                    int i = 1;
                    for (int k = 0; k < weapon.element_set.Length; k++)
                    {
                        x += 26;
                        int num = weapon.element_set[k];
                        // The element icon index is the element id plus 991, as on the other
                        // sheets.
                        draw_icon(num + 991, x, y);
                        i++;
                        if (i > actionsPerLine)
                        {
                            x = sx + string_width;
                            y += vertical_spacing;
                            i = 1;
                        }
                    }
                    x = sx;
                    y += vertical_spacing;
                }

                if (weapon.state_set.Length > 0)
                {
                    int sx = x;
                    // Label column width is measured from the Causes text itself.
                    int string_width = (int)Globals.Fonts[0].MeasureString(Vocab.Causes).X;
                    int nr_actionsPerLine = weapon.state_set.Length;
                    int actionsPerLine = nr_actionsPerLine;
                    int lines = 1;
                    while (actionsPerLine * 26 + string_width > rectangle.Width - 4 * WLH)
                    {
                        lines++;
                        actionsPerLine = nr_actionsPerLine / lines + (nr_actionsPerLine % lines > 0 ? 1 : 0);
                    }

                    draw_text_now(x, y + (lines - 1) * WLH / 2, width, WLH, Vocab.Causes, Alignment.left);
                    x += string_width;

                    int i = 1;
                    for (int k = 0; k < weapon.state_set.Length; k++)
                    {
                        x += 26;
                        int num = weapon.state_set[k];
                        // State ids in state_set are 1-based, hence the minus one.
                        draw_icon(Globals.data_states[num - 1].icon_index, x, y);
                        i++;
                    
                        if (i > actionsPerLine)
                        {
                            x = sx + string_width;
                            y += vertical_spacing;
                            i = 1;
                        }
                    }
                    x = sx;
                    y += vertical_spacing;
                }
                maxHeight = y;
            }
        }

        /// <summary>
        /// Lays out an armor sheet. The shared header adds a kind line for armor, and the rest
        /// follows the weapon sheet with guard and immunity labels.
        /// </summary>
        internal void Draw(Armor armor)
        {
            if (armor != null)
            {
                int x = WLH;
                int y = WLH;
                int width = rectangle.Width - 2 * WLH;

                y = DrawItemBasicInfos(armor, x, y, width);

                if (armor.price > 0)
                {
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.PriceIsX, armor.price), Alignment.left);
                    y += vertical_spacing;
                }

                // Labels come from weapon_bonus_names by index, so this array's order must match
                // that list. The evasion slot reads armor.eva.
                int[] bonus = new int[] { armor.maxhp_plus, armor.maxmp_plus, armor.eva, armor.dmg_plus, armor.cri_plus, armor.mdmg_plus, armor.ini_plus, armor.res_plus };
                int counter = 0;
                string formatS = "";
                for (int i = 0; i < bonus.Length; i++)
                {
                    if (bonus[i] != 0)
                    {
                        if (bonus[i] > 0)
                        {
                            formatS = "{0} : +{1}";
                        }
                        else
                        {
                            formatS = "{0} : {1}";
                        }
                        draw_text_now(x, y, width, WLH, string.Format(formatS, weapon_bonus_names[i], bonus[i]), counter);

                        counter += 2;
                        if (counter > 2)
                        {
                            counter = 0;
                            // Armor bonus rows advance by vertical_spacing, while weapon bonus
                            // rows use a fixed one and a half WLH.
                            y += vertical_spacing;
                        }
                    }
                }
                if (counter == 2)
                {
                    y += vertical_spacing;
                }

                if (armor.element_set.Length > 0)
                {
                    int sx = x;
                    // Label column width is measured from the GuardsFrom text.
                    int string_width = (int)Globals.Fonts[0].MeasureString(Vocab.GuardsFrom).X;
                    int nr_actionsPerLine = armor.element_set.Length;
                    int actionsPerLine = nr_actionsPerLine;
                    int lines = 1;
                    while (actionsPerLine * 26 + string_width > rectangle.Width - 4 * WLH)
                    {
                        lines++;
                        actionsPerLine = nr_actionsPerLine / lines + (nr_actionsPerLine % lines > 0 ? 1 : 0);
                    }

                    draw_text_now(x, y + (lines - 1) * WLH / 2, width, WLH, Vocab.GuardsFrom, Alignment.left);
                    x += string_width;

                    int i = 1;
                    for (int k = 0; k < armor.element_set.Length; k++)
                    {
                        x += 26;
                        int num = armor.element_set[k];
                        draw_icon(num + 991, x, y);
                        i++;
                        if (i > actionsPerLine)
                        {
                            x = sx + string_width;
                            y += vertical_spacing;
                            i = 1;
                        }
                    }
                    x = sx;
                    y += vertical_spacing;
                }

                if (armor.state_set.Length > 0)
                {
                    int sx = x;
                    // Label column width is measured from the ImmunityTo text.
                    int string_width = (int)Globals.Fonts[0].MeasureString(Vocab.ImmunityTo).X;
                    int nr_actionsPerLine = armor.state_set.Length;
                    int actionsPerLine = nr_actionsPerLine;
                    int lines = 1;
                    while (actionsPerLine * 26 + string_width > rectangle.Width - 4 * WLH)
                    {
                        lines++;
                        actionsPerLine = nr_actionsPerLine / lines + (nr_actionsPerLine % lines > 0 ? 1 : 0);
                    }

                    draw_text_now(x, y + (lines - 1) * WLH / 2, width, WLH, Vocab.ImmunityTo, Alignment.left);
                    x += string_width;

                    int i = 1;
                    for (int k = 0; k < armor.state_set.Length; k++)
                    {
                        x += 26;
                        int num = armor.state_set[k];
                        draw_icon(Globals.data_states[num - 1].icon_index, x, y);
                        i++;
                        if (i > actionsPerLine)
                        {
                            x = sx + string_width;
                            y += vertical_spacing;
                            i = 1;
                        }
                    }
                    x = sx;
                    y += vertical_spacing;
                }
                maxHeight = y;
            }
        }

        /// <summary>
        /// Lays out a state sheet: name, icon, restriction, how the state ends, slip damage,
        /// percentage and flat modifiers, then guarded elements and removed states.
        /// </summary>
        internal void Draw(State state)
        {
            if (state != null)
            {            
                int x = WLH;
                int y = WLH;
                int width = rectangle.Width - 2 * WLH;

                //Name
                draw_text_now(x, y, width, WLH, state.name, Alignment.center);
                y += vertical_spacing;

                //Icon
                draw_icon(state.icon_index, x + width / 2 - 12, y);
                y += vertical_spacing;

                // A restriction of 0 adds no row.
                if (state.restriction != 0)
                {
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.restriction, Vocab.stateRestrictionToString(state.restriction)), Alignment.center);
                    y += vertical_spacing;
                }

                // Release text by probability and turns. A probability of 0 never auto-releases,
                // 100 releases after hold_turn turns, a zero hold_turn means a chance every turn,
                // and otherwise both values are shown. Example: probability 50 with hold_turn 3
                // shows the after-3-turns text with 50.
                if (state.auto_release_prob == 0)
                {
                    draw_text_now(x, y, width, WLH, Vocab.LastsUntilRemoved, Alignment.center);
                }
                else if (state.auto_release_prob == 100)
                {
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.CancelsAfterXTurns, state.hold_turn), Alignment.center);
                }
                else if (state.hold_turn == 0)
                {
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.CancelsEveryTurnXProb, state.auto_release_prob), Alignment.center);
                }
                else
                {
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.CancelsAfterXTurnsYProb, state.hold_turn, state.auto_release_prob), Alignment.center);
                }

                // Each extra line moves y down before drawing, so it lands below the release text.
                // y moves once more after the last of these lines.
                if (state.release_by_damage)
                {
                    y += vertical_spacing;
                    draw_text_now(x, y, width, WLH, Vocab.OrReceivesDamage, Alignment.center);
                }

                if (state.slip_damage)
                {
                    y += vertical_spacing;
                    // A negative fixed or ratio part makes the row a healing line, and both parts
                    // are shown as absolute values.
                    if (state.slip_damage_fixed < 0 || state.slip_damage_ratio < 0)
                    {
                        draw_text_now(x, y, width, WLH, string.Format(Vocab.XPercentYFixedHealing, Vocab.hp, Math.Abs(state.slip_damage_ratio), Math.Abs(state.slip_damage_fixed)), Alignment.center);
                    }
                    else
                    {
                        draw_text_now(x, y, width, WLH, string.Format(Vocab.XPercentYFixedDamage, Vocab.hp, state.slip_damage_ratio, state.slip_damage_fixed), Alignment.center);
                    }                
                }
                y += vertical_spacing;

                // Rates are percentages where 100 is neutral. After subtracting 100, 120 shows
                // +20% and 80 shows -20%, and unchanged stats are skipped.
                int[] bonus = new int[] { state.atk_rate, state.def_rate, state.spi_rate, state.agi_rate, state.dmg_rate, state.hp_rate, state.mdmg_rate, state.mp_rate, state.ini_rate, state.cri_rate, state.eva_rate, state.res_rate };
                int counter = 0;
                string formatS = "";
                for (int i = 0; i < bonus.Length; i++)
                {
                    // Only the local array value changes; the state keeps its original rates.
                    bonus[i] -= 100;
                    if (bonus[i] != 0)
                    {
                        if (bonus[i] > 0)
                        {
                            formatS = "{0} : +{1}%";
                        }
                        else
                        {
                            formatS = "{0} : {1}%";
                        }
                        draw_text_now(x, y, width, WLH, string.Format(formatS, state_bonus_names[i], bonus[i]), counter);

                        counter += 2;
                        if (counter > 2)
                        {
                            counter = 0;
                            y += vertical_spacing;
                        }
                    }
                }

                // Flat bonuses use the same label order as the rates.
                bonus = new int[] { state.atk_plus, state.def_plus, state.spi_plus, state.agi_plus, state.dmg_plus, state.hp_plus, state.mdmg_plus, state.mp_plus, state.ini_plus, state.cri_plus, state.eva_plus, state.res_plus };
                counter = 0;
                formatS = "";
                for (int i = 0; i < bonus.Length; i++)
                {
                    if (bonus[i] != 0)
                    {
                        if (bonus[i] > 0)
                        {
                            formatS = "{0} : +{1}";
                        }
                        else
                        {
                            formatS = "{0} : {1}";
                        }
                        draw_text_now(x, y, width, WLH, string.Format(formatS, state_bonus_names[i], bonus[i]), counter);

                        counter += 2;
                        if (counter > 2)
                        {
                            counter = 0;
                            y += vertical_spacing;
                        }
                    }
                }
                // A half-filled last row of flat bonuses moves y down before the icon sections.
                if (counter == 2)
                {
                    y += vertical_spacing;
                }

                if (state.element_set.Length > 0)
                {
                    int sx = x;
                    // Guarded elements measure their label column from the GuardsFrom text, as on
                    // the armor sheet.
                    int string_width = (int)Globals.Fonts[0].MeasureString(Vocab.GuardsFrom).X;
                    int nr_actionsPerLine = state.element_set.Length;
                    int actionsPerLine = nr_actionsPerLine;
                    int lines = 1;
                    while (actionsPerLine * 26 + string_width > rectangle.Width - 4 * WLH)
                    {
                        lines++;
                        actionsPerLine = nr_actionsPerLine / lines + (nr_actionsPerLine % lines > 0 ? 1 : 0);
                    }

                    draw_text_now(x, y + (lines - 1) * WLH / 2, width, WLH, Vocab.GuardsFrom, Alignment.left);
                    x += string_width;

                    int i = 1;
                    for (int k = 0; k < state.element_set.Length; k++)
                    {
                        x += 26;
                        int num = state.element_set[k];
                        // Element icon index is the element id plus 991.
                        draw_icon(num + 991, x, y);
                        i++;
                        if (i > actionsPerLine)
                        {
                            x = sx + string_width;
                            y += vertical_spacing;
                            i = 1;
                        }
                    }
                    x = sx;
                    y += vertical_spacing;
                }

                if (state.state_set.Length > 0)
                {
                    int sx = x;
                    int string_width = (int)Globals.Fonts[0].MeasureString(Vocab.removes).X;
                    int nr_actionsPerLine = state.state_set.Length;
                    int actionsPerLine = nr_actionsPerLine;
                    int lines = 1;
                    // Removed states wrap against the width minus three line heights.
                    while (actionsPerLine * 26 + string_width > rectangle.Width - 3 * WLH)
                    {
                        lines++;
                        actionsPerLine = nr_actionsPerLine / lines + (nr_actionsPerLine % lines > 0 ? 1 : 0);
                    }

                    draw_text_now(x, y + (lines - 1) * WLH / 2, width, WLH, Vocab.removes, Alignment.left);
                    x += string_width;

                    int i = 1;
                    for (int k = 0; k < state.state_set.Length; k++)
                    {
                        x += 26;
                        int num = state.state_set[k];
                        // Removed state ids are 1-based, hence the minus one.
                        draw_icon(Globals.data_states[num - 1].icon_index, x, y);
                        i++;
                        if (i > actionsPerLine)
                        {
                            x = sx + string_width;
                            y += vertical_spacing;
                            i = 1;
                        }
                    }
                    x = sx;
                    y += vertical_spacing;
                }

                // Records the final y cursor of the state sheet.
                maxHeight = y;
            }
        }

        #region shared code

        /// <summary>
        /// Draws the name, icon and description shared by items, weapons and armors, and returns
        /// the y cursor below them. Callers continue their layout from the returned value.
        /// </summary>
        private int DrawItemBasicInfos(BaseItem item, int x, int y, int width)
        {
            //Name
            draw_text_now(x, y, width, WLH, item.loc_name, Alignment.center);
            // Armor gets its kind in parentheses one WLH below the name, which pushes everything
            // after it down by that amount.
            if (item is Armor)
            {
                y += WLH;
                draw_text_now(x, y, width, WLH, string.Format("({0})", Vocab.armorKindToString((item as Armor).kind)), Alignment.center);
            }
            y += vertical_spacing;

            //Icon
            draw_icon(item.icon_index, x + width / 2 - 12, y);
            // The icon row sits 12 pixels left of the content centre, like the skill and state
            // icons.
            y += vertical_spacing;

            //Description
            draw_text_now(x, y, width, WLH, item.description, Alignment.center);
            y += vertical_spacing;
            return y;
        }

        #endregion
    }
}
