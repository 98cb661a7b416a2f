/*
 * Draws a skill shop's panel for the selected skill. For a passive skill it shows a parameter
 * comparison like the equipment shop: a column of names and, for each user, the actor sprite with
 * old and new stat values taken from preview actors. For any other skill it shows the first user's
 * sprite and name, then a block anchored to the window's bottom. That block holds the skill's
 * name, icon, usage, point and turn costs, an estimated damage range, specials, elements, added
 * effects and removed states. set_new_parameters must run before Draw so that users and the
 * preview actors exist.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RPG;

namespace ProjectOne
{
    internal class Window_SkillShopStatus : Window_Base
    {
        public Skill skill;
        public List<Game_Actor> users;

        private readonly Game_Actor[] actors = new Game_Actor[4];
        private Game_Actor[] new_actors = new Game_Actor[4];

        public Window_SkillShopStatus(int x, int y)
        {
            initialize(new Rectangle(x, y, 240, 304));
            skill = null;

            // All four party slots are copied.
            for (var i = 0; i < 4; i++)
                    actors[i] = Globals.game_party.actor(i);
        }

        /// <summary>
        /// Stores the preview actors and the skill, and collects the real actor for each non-null
        /// preview slot into users.
        /// </summary>
        public void set_new_parameters(Game_Actor[] temp_actors, Skill skill)
        {
            new_actors = temp_actors;
            this.skill = skill;
            users = new List<Game_Actor>();
            for (var i = 0; i < new_actors.Length; i++)
            {
                if (new_actors[i] != null)
                {
                    users.Add(actors[i]);
                }
            }
        }

        /// <summary>
        /// For a passive skill it draws only the sprite. Otherwise it centres the actor's name with
        /// a sprite on each side. Both paths return y plus a line and a half.
        /// </summary>
        public int draw_actor_equip(int actor_index, int x, int y)
        {
            if (skill != null && skill.isPassive)
            {
                draw_actor_character(Globals.game_party.actor(actor_index), x, y);
                return y + 3 * WLH/2;
            }
            // Centring uses the name width of users[0], so users must not be empty here.
            var mid_point = (rectangle.Width - (int) Globals.Fonts[0].MeasureString(users[0].loc_name).X)/2;
            draw_actor_character(Globals.game_party.actor(actor_index), mid_point - 48, y);
            draw_actor_character(Globals.game_party.actor(actor_index), rectangle.Width - mid_point + 14, y);
            draw_actor_name(Globals.game_party.actor(actor_index), mid_point, y);
            fontColor = Window.normalFontColor;
            y += 3 * WLH/2;
            return y;
        }

        public override void Draw()
        {
            if (!visible) return;
            base.Draw();
            if (skill != null)
            {
                if (skill.isPassive)
                {
                    fontColor = normal_color();
                    var x = WLH/2;
                    var y = WLH;
                    var height = 4 * WLH;
                    draw_actor_parameter_change(-1, y, x + height);
                    // Space is split into users.Count + 1 steps, one for the names column and one
                    // per user.
                    var divisor = (rectangle.Width - 2 * WLH) / (users.Count + 1);
                    var count = 1;
                    foreach (var a in users)
                    {
                        draw_actor_equip(a.index, y + divisor * count + WLH, x);
                        draw_actor_parameter_change(a.index, y + divisor * count, x + height);
                        count++;
                    }
                }
                else
                {
                    // An active skill with no users draws nothing beyond the frame.
                    if (users.Count == 0) return;
                    var x = WLH/2;
                    var y = WLH/2;
                    var width = rectangle.Width - WLH;
                    var height = WLH;
                    draw_actor_equip(users[0].index, x + 3 * WLH, y);

                    var effect = Vocab.SkillToSpecial(skill);
                    // Counts the rows the details need so the block can end at the window's
                    // bottom. (n + 4) / 5 is n / 5 rounded up, one row per five icons. For
                    // example, damage, no special, 3 elements, 2 added states and nothing removed
                    // give 6 + 1 + 0 + 1 + 0 + 1 + 0 + 0 = 9 rows.
                    var lines_high = height * (6 +
                                               (skill.base_damage == 0 ? 0 : 1) +
                                               (effect == "" ? 0 : 1) +
                                               (skill.element_set.Length == 0 ? 0 : 1) +
                                               (skill.element_set.Length/5) +
                                               ((skill.plus_state_set.Length + skill.effect_icons.Length + 4)/5) +
                                               (skill.minus_state_set.Length == 0 ? 0 : 1) +
                                               (skill.minus_state_set.Length/5));
                    // Bottom-anchors the details by starting lines_high above the window's bottom
                    // edge.
                    y = rectangle.Height - lines_high;
                    draw_text_now(x, y, width, WLH, skill.loc_name, 1);
                    y += height;
                    draw_icon(skill.icon_index, x + width/2 - 12, y); // Icon Size 24x24
                    y += height;
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.usable_on, Vocab.OccasionToString(skill.occasion), Vocab.ScopeToString(skill.scope)), 1);
                    y += height;
                    // The point cost turns red when the first user has not learned the skill and
                    // lacks the points.
                    if (!users[0].skill_learn(skill.id) && skill.pp > users[0].cp)
                        fontColor = Color.Red;
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.to_equip, skill.pp, Vocab.cp_a), 1);
                    fontColor = normal_color();
                    y += height;
                    // The turn cost is reduced by the user's turn_red but never below 1; speed 3
                    // with turn_red 5 shows 1.
                    draw_text_now(x, y, width, WLH, string.Format(Vocab.nondefault_costs, System.Math.Max(skill.speed - users[0].turn_red, 1), skill.mp_cost, Vocab.mp), 1);
                    y += height;
                    if (skill.base_damage != 0)
                    {
                        // The estimate adds the user's stats weighted by the skill's factors,
                        // divided by 100 and truncated, in the direction of base_damage's sign.
                        // For example, base 50, dmg 20, atk_f 100 and other factors 0 give 50 + 20
                        // = 70; base -50 gives |-50 - 20| = 70 healing.
                        var value = System.Math.Abs(skill.base_damage + System.Math.Sign(skill.base_damage)*
                                                    (int) ((users[0].mdmg*skill.spi_f + users[0].dmg*skill.atk_f + users[0].def*skill.def_f +
                                                            users[0].agi*skill.agi_f)/100f));
                        if (skill.variance != 0)
                        {
                            // Variance widens the estimate by a truncated percentage either way:
                            // 70 with variance 10 shows 63 ~ 77.
                            var minvalue = value - (int) (value*skill.variance/100f);
                            var maxvalue = value + (int) (value*skill.variance/100f);
                            draw_text_now(x, y, width, WLH, string.Format(skill.base_damage > 0 ? Vocab.damages : Vocab.heals, minvalue + " ~ " + maxvalue, skill.damage_to_mp ? Vocab.mp : Vocab.hp), 1);
                        }
                        else{
                            draw_text_now(x, y, width, WLH, string.Format(skill.base_damage > 0 ? Vocab.damages : Vocab.heals, value, skill.damage_to_mp ? Vocab.mp : Vocab.hp), 1);
                        }
                        y += height;
                    }
                    if (effect != "")
                    {
                        draw_text_now(x, y, width, WLH, string.Format(Vocab.specials, effect), 1);
                        y += height;
                    }
                    if (skill.element_set.Length > 0)
                    {
                        var init = x;
                        var offset = (int) Globals.Fonts[0].MeasureString(Vocab.removes).X;
                        var element_cnt = skill.element_set.Length;
                        var a = element_cnt;
                        var pages = 1;
                        // Same row wrapping as the other icon blocks, checked against the full
                        // window width.
                        while (a*26 + offset > rectangle.Width)
                        {
                            pages++;
                            a = element_cnt/pages + (element_cnt%pages > 0 ? 1 : 0);
                        }
                        draw_text_now(x, y + (pages - 1) * WLH / 2, width, WLH, Vocab.element, 0);
                        x = x + offset;
                        var count = 1;
                        for (var i = 0; i < skill.element_set.Length; i++)
                        {
                            var id = skill.element_set[i];
                            // Element icons come from a fixed offset added to the element id
                            // rather than from a data table.
                            draw_icon(id + 991, x, y);
                            count++;
                            x = x + 26;
                            if (count > a)
                            {
                                x = init + offset;
                                y = y + WLH;
                                count = 1;
                            }
                        }
                        x = init;
                    }
                    // Effect icons come first, followed by the icons of each added state.
                    var effects = skill.effect_icons.ToList();
                    foreach (var state_icon in skill.plus_state_set)
                    {
                        // State ids are 1-based, hence id - 1 into data_states.
                        effects.Add(Globals.data_states[state_icon - 1].icon_index);
                    }
                    if ((skill.effect_icons.Length + skill.plus_state_set.Length) > 0)
                    {
                        var init = x;
                        var offset = (int) Globals.Fonts[0].MeasureString(Vocab.removes).X;
                        var state_cnt = skill.effect_icons.Length + skill.plus_state_set.Length;
                        var a = state_cnt;
                        var pages = 1;
                        while (a*26 + offset > rectangle.Width)
                        {
                            pages++;
                            a = state_cnt/pages + (state_cnt%pages > 0 ? 1 : 0);
                        }
                        draw_text_now(x, y + (pages - 1) * WLH / 2, width, WLH, Vocab.effect, 0);
                        x = x + offset;
                        var count = 1;
                        for (var i = 0; i < effects.Count; i++)
                        {
                            var id = effects[i];
                            draw_icon(id, x, y);
                            count++;
                            x = x + 26;
                            if (count > a)
                            {
                                x = init + offset;
                                y = y + WLH;
                                count = 1;
                            }
                        }
                        x = init;
                    }
                    if (skill.minus_state_set.Length > 0)
                    {
                        var init = x;
                        var offset = (int)Globals.Fonts[0].MeasureString(Vocab.removes).X;
                        var state_cnt = skill.minus_state_set.Length;
                        var a = state_cnt;
                        var pages = 1;
                        while (a * 26 + offset > rectangle.Width)
                        {
                            pages++;
                            a = state_cnt / pages + (state_cnt % pages > 0 ? 1 : 0);
                        }
                        // The label moves down half a line per extra row so it sits centred
                        // against its icons.
                        draw_text_now(x, y + (pages - 1) * WLH / 2, width, WLH, Vocab.removes, 0);
                        x = x + offset;
                        var count = 1;
                        for (var i = 0; i < skill.minus_state_set.Length; i++)
                        {
                            var id = skill.minus_state_set[i];
                            draw_icon(Globals.data_states[id - 1].icon_index, x, y);
                            count++;
                            x = x + 26;
                            if (count > a)
                            {
                                x = init + offset;
                                y = y + WLH;
                                count = 1;
                            }
                        }
                        x = init;
                    }
                }
            }
        }

        /// <summary>
        /// Actor index -1 draws the parameter's name. Otherwise it shows "old &gt; new" for a
        /// single user and only the coloured new value for several users. new_value is -1 when the
        /// slot has no preview.
        /// </summary>
        public void draw_parameter(int x, int y, int type, int actor_index)
        {
            var new_value = -1;

            if (actor_index == -1)
            {
                fontColor = system_color();
                var name = Vocab.GetCharName(type);
                draw_text_now(x, y, 80, WLH, name);
                return;
            }

            var current_value = actors[actor_index].GetChar(type);
            if (new_actors[actor_index] != null)
                new_value = new_actors[actor_index].GetChar(type);


            fontColor = normal_color();
            if (users.Count == 1)
            {
                draw_text_now(x, y, 30, WLH, current_value.ToString(), 2);
                if (new_value != current_value)
                {
                    fontColor = system_color();
                    draw_text_now(x + 32, y, 20, WLH, ">", 1);
                    fontColor = new_parameter_color(current_value, new_value);
                    draw_text_now(x + 52, y, 30, WLH, new_value.ToString(), 2);
                }
                return;
            }
            fontColor = new_parameter_color(current_value, new_value);
            draw_text_now(x, y, 30, WLH, new_value.ToString(), 2);
        }

        /// <summary>
        /// Draws types 4 to 11 as eight rows starting one line before y. It returns y + 6 * WLH, or
        /// y unchanged when that actor has no preview.
        /// </summary>
        public int draw_actor_parameter_change(int index, int x, int y)
        {
            var count = -1; 
            if (index == -1)
            {
                fontColor = normal_color();
                for (var i = 4; i < 12; i++)
                {
                    draw_parameter(x, y + WLH * count, i, -1);
                    count++;
                }
            } else
            {
                fontColor = normal_color();
                if (new_actors[index] == null)
                    return y;
                for (var i = 4; i < 12; i++)
                {
                    draw_parameter(x, y + WLH*count, i, index);
                    count++;
                }
            }
            return WLH*(count-1) + y;
        }


        /// <summary>
        /// Higher values use power_up_color, equal values normal_color, and lower values
        /// power_down_color.
        /// </summary>
        public Color new_parameter_color(int old_value, int new_value)
        {
            if (new_value > old_value)
                return power_up_color;
            if (new_value == old_value)
                return normal_color();
            return power_down_color();
        }
    
    }
}
