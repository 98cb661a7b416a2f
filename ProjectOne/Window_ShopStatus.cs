/*
 * Draws a shop's status panel for the highlighted item, read from the public item field on every
 * Draw. A consumable Item gets a detailed layout: owned count, name, icon, when and on whom it is
 * used, damage and recovery figures, special flags, and the states it causes or removes. Any other
 * item gets the party's owned count, its weapon or armor kind, and a comparison table. The table
 * has one column of parameter names and one column per affected actor, showing each stat of the
 * real actor against a preview actor. Preview actors and the list of affected users come from
 * set_new_parameters, which must run before a comparison is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RPG;

namespace ProjectOne
{
    internal class Window_ShopStatus : Window_Base
    {
        public BaseItem item;
        /// <summary>
        /// Party actors by slot, copied once at construction. A slot stays null when the party has
        /// fewer than four members, and a party of more than four would overrun the array.
        /// </summary>
        private readonly Game_Actor[] actors = new Game_Actor[4];
        private string[] weapon_bonus_names = {"Max" + Vocab.hp, "Max" + Vocab.mp, Vocab.eva,    Vocab.dmg, Vocab.cri, 
                                               Vocab.mdmg, Vocab.ini, Vocab.res};




        private string[] state_bonus_names = {Vocab.atk, Vocab.def, Vocab.spi, Vocab.agi,      Vocab.dmg, "Max" + Vocab.hp, 
                                              Vocab.mdmg, "Max" + Vocab.mp, Vocab.ini, Vocab.cri,      Vocab.eva, Vocab.res };
        /// <summary>
        /// Preview actors indexed like actors; a null slot means that actor is not affected and
        /// gets no comparison column.
        /// </summary>
        private Game_Actor[] new_actors = new Game_Actor[4];
        /// <summary>
        /// Real actors whose preview slot is non-null, in slot order. Its count sets the column
        /// spacing and decides whether old and new values are both shown.
        /// </summary>
        private List<Game_Actor> users = new List<Game_Actor>(); 
        /// <summary>
        /// Snapshot of every actor's equipment, rebuilt on each set_new_parameters call.
        /// </summary>
        private List<BaseItem[]> data = new List<BaseItem[]>();


        public Window_ShopStatus(int x, int y)
        {
            initialize(new Rectangle(x, y, 240, 304));
           
            var temp_actors = Globals.game_party.members();
            for (var i = 0; i < temp_actors.Count; i++)
                actors[i] = (Game_Actor) temp_actors[i];
            item = null;
            active = false;
        }

        public override void Draw()
        {
            // A hidden window skips even the base frame.
            if (!visible) return;
            
            base.Draw();
            if (item != null)
            {
                fontColor = normal_color();
                var x = WLH;
                var y = WLH;
                // Only consumable Items use the detailed info layout; everything else falls
                // through to the stat comparison.
                if (item is Item)
                {
                    y = WLH/2;
                    DrawItemInfo(ref x, ref y);
                }
                else
                {
                    
                    // The owned count adds copies equipped on members to copies in the inventory.
                    draw_text_now(y - WLH / 2, x - WLH/2, rectangle.Width - WLH, WLH, "Owned: "+(Globals.game_party.equipped_number(item) + 
                                  Globals.game_party.item_number(item)), 2);
                    draw_text_now(WLH, x - WLH/2, rectangle.Width - WLH, WLH, (item is Weapon ? Vocab.weapon : armorKindToString(item.kind)) ,0);
                    // Index -1 draws no sprite; the returned offset plus half a line positions the
                    // column of parameter names.
                    var h = draw_actor_equip(-1, y, x) + WLH/2;
                    draw_actor_parameter_change(-1, y, x + h);
                    // Space is split into users.Count + 1 equal steps so the names column and each
                    // user column get one step each; e.g. usable size 192 with two users gives
                    // steps of 64.
                    var divisor = (rectangle.Width - 2 * WLH) / (users.Count + 1);
                    var count = 1;
                    foreach (var a in users)
                    {
                        h = draw_actor_equip(a.index, y + divisor*count + WLH/2, x) + WLH/2;
                        draw_actor_parameter_change(a.index, y + divisor * count + WLH / 2, x + h);
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Lays the Item's details out top to bottom, advancing the position after each row; the
        /// ref parameters carry the final position back to the caller. Rows holding two values pass
        /// alignment 0 and 2 to place them at the two ends of one line.
        /// </summary>
        private void DrawItemInfo(ref int y, ref int x)
        {
            var usable_item = (Item) item;
            var width = rectangle.Width - WLH;
            draw_text_now(x, y, width, WLH, "Owned: "+Globals.game_party.item_number(usable_item), 1);
            y += WLH;
            y = DrawItemBasicInfos(usable_item, x, y, width);
            
            // Rations show a fixed note instead of their occasion and target.
            if (usable_item.isRation)
                draw_text_now(x, y, width, WLH, "Automatic use after winn. a battle", 1);
            else
                draw_text_now(x, y, width, WLH, "Usable " + OccasionToString(usable_item.occasion)+ " on " + ScopeToString(usable_item.scope), 1);
            // WLH / 2 * 3 is a line and a half in integer math, so WLH 24 gives 36, and WLH 25
            // also gives 36 (12 * 3).
            y += WLH / 2 * 3;
            // A positive base damage is shown as damage, a negative one as healing by its absolute
            // value; zero hides the whole block.
            if (usable_item.base_damage != 0)
            {
                draw_text_now(x, y, width, WLH, (usable_item.base_damage > 0 ? "Base Dmg: " : "Base HP healing: ") + Math.Abs(usable_item.base_damage), 0);
                draw_text_now(x, y, width, WLH, "Variance: " + usable_item.variance, 2);
                y += WLH / 2 * 3;
                draw_text_now(x, y, width, WLH, "Attack Force: " + usable_item.atk_f, 0);
                draw_text_now(x, y, width, WLH, "Spirit Force: " + usable_item.spi_f, 2);
                y += WLH / 2 * 3;
                draw_text_now(x, y, width, WLH, "Attack Force: " + usable_item.atk_f, 0);
                draw_text_now(x, y, width, WLH, "Spirit Force: " + usable_item.spi_f, 2);
                y += WLH / 2 * 3;
            }
            // When both a flat and a percentage recovery exist they share one row; otherwise each
            // non-zero one gets its own centred row, and with neither nothing is drawn.
            if (usable_item.hp_recovery > 0 && usable_item.hp_recovery_rate > 0)
            {
                draw_text_now(x, y, width, WLH, "HP recovered: " + usable_item.hp_recovery, 0);
                draw_text_now(x, y, width, WLH, "+ " + usable_item.hp_recovery_rate + " %", 2);
                y += WLH / 2 * 3;
            } 
            else
            {
                if (usable_item.hp_recovery > 0)
                {
                    draw_text_now(x, y, width, WLH, "HP recovered: " + usable_item.hp_recovery, 1);
                    y += WLH / 2 * 3;
                } 
                if (usable_item.hp_recovery_rate > 0)
                {
                    draw_text_now(x, y, width, WLH, "HP recovered: " + usable_item.hp_recovery_rate + " %", 1);
                    y += WLH / 2 * 3;
                }
            }
            // MP recovery follows the same row rules as HP recovery.
            if (usable_item.mp_recovery > 0 && usable_item.mp_recovery_rate > 0)
            {
                draw_text_now(x, y, width, WLH, "MP recovered: " + usable_item.mp_recovery, 0);
                draw_text_now(x, y, width, WLH, "+ " + usable_item.mp_recovery_rate + " %", 2);
                y += WLH / 2 * 3;
            }
            else
            {
                if (usable_item.mp_recovery > 0)
                {
                    draw_text_now(x, y, width, WLH, "MP recovered: " + usable_item.mp_recovery, 1);
                    y += WLH / 2 * 3;
                }
                if (usable_item.mp_recovery_rate > 0)
                {
                    draw_text_now(x, y, width, WLH, "MP recovered: " + usable_item.mp_recovery_rate + " %", 1);
                    y += WLH / 2 * 3;
                }
            }          
            // An empty result means the item has neither special flag, so the row is skipped.
            var effect = SkillToSpecial(usable_item);
            if (effect != "")
            {
                draw_text_now(x, y, width, WLH, "Specials : " + SkillToSpecial(usable_item), 1);
                y += WLH / 2 * 3;
            }
            // Icons are wrapped into rows of at most a per row, with a = ceiling(count / pages).
            // For example, 10 states, an 80 px label and a 200 px limit give: 10*26+80 = 340 is
            // too wide, pages 2 gives a = 5 and 210 is still too wide, pages 3 gives a = 4 and 184
            // fits, so there are 4 icons per row.
            if (usable_item.plus_state_set.Length > 0)
            {
                var init = x;
                var offset = (int)Globals.Fonts[0].MeasureString("Causes : ").X;
                var state_cnt = usable_item.plus_state_set.Length;
                var a = state_cnt;
                var pages = 1;
                while (a*26 + offset > rectangle.Width - WLH*2)
                {
                    pages++;
                    a = state_cnt/pages + (state_cnt%pages > 0 ? 1 : 0);
                }
                // The label drops half a line for each extra row so it sits centred against the
                // block of icons.
                draw_text_now(x, y + (pages - 1)*WLH/2, width, WLH, "Causes : ", 0);
                x = x + offset;
                var count = 1;
                for (var i = 0; i < usable_item.plus_state_set.Length; i++)
                {
                    x = x + 26;
                    var id = usable_item.plus_state_set[i];
                    // State ids are 1-based, hence id - 1 into data_states.
                    draw_icon(Globals.data_states[id - 1] .icon_index, x, y);
                    count++;
                    // After a icons the row wraps back to the column just past the label.
                    if (count > a)
                    {
                        x = init + offset;
                        y = y + WLH;
                        count = 1;
                    }
                }
                x = init;
                y = y + WLH / 2*3;
            }
            // Removed states use the same wrapping, but measured against the width minus one WLH
            // instead of two.
            if (usable_item.minus_state_set.Length > 0)
            {
                var init = x;
                var offset = (int)Globals.Fonts[0].MeasureString("Removes : ").X;
                var state_cnt = usable_item.minus_state_set.Length;
                var a = state_cnt;
                var pages = 1;
                while (a*26 + offset > rectangle.Width - WLH)
                {
                    pages++;
                    a = state_cnt/pages + (state_cnt%pages > 0 ? 1 : 0);
                }
                draw_text_now(x, y + (pages - 1)*WLH/2, width, WLH, "Removes : ", 0);
                x = x + offset;
                var count = 1;
                for (var i = 0; i < usable_item.minus_state_set.Length; i++)
                {
                    var id = usable_item.minus_state_set[i];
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
                y = y + WLH / 2 * 3;
            }
        }

        /// <summary>
        /// Builds the special-effect text from the MP-damage and absorb flags. It returns an empty
        /// string when neither flag is set; when both are set the two phrases are joined directly.
        /// </summary>
        private string SkillToSpecial(UsableItem skill)
        {
            var count = 0;
            var message = "";
            if (skill.damage_to_mp)
            {
                message = "MP damage";
                count++;
            }
            if (skill.absorb_damage)
            {
                if (count == 0)
                {
                    message = "Absorb effect";
                    count++;
                } else
                    message += "Absorb effect";
            }
            return message;
        }

        /// <summary>
        /// Maps occasion codes 0–3 to text; any other code reads as "always".
        /// </summary>
        private string OccasionToString(int occasion)
        {
            switch (occasion)
            {
                case 0:
                    return "always";
                case 1:
                    return "in battle";
                case 2:
                    return "from menu";
                case 3:
                    return "passive";
                default:
                    return "always";
            }
        }

        /// <summary>
        /// Maps target scope codes 0–11 to text; any other code reads as "no-one".
        /// </summary>
        private string ScopeToString(int scope)
        {
            switch (scope)
            {
                case 0:
                    return "no-one";
                case 1:
                    return "1 opponent";
                case 2:
                    return "all enemies";
                case 3:
                    return "1 opponent dual";
                case 4:
                    return "1 random opponent";
                case 5:
                    return "2 random opponents";
                case 6:
                    return "3 random opponents";
                case 7:
                    return "1 ally";
                case 8:
                    return "all allies";
                case 9:
                    return "1 dead ally";
                case 10:
                    return "all dead allies";
                case 11:
                    return "the caster";
                default:
                    return "no-one";
            }
        }

        /// <summary>
        /// A negative index draws no sprite. Either way the result is y advanced by two lines,
        /// which callers use as the offset of the stats beside it.
        /// </summary>
        public int draw_actor_equip(int actor_index, int x, int y)
        {
            if (actor_index >= 0)
                draw_actor_character(Globals.game_party.actor(actor_index), x, y + WLH);
            y += 2 * WLH;
            return y;
        }

        /// <summary>
        /// Draws the name centred, adds a kind line for Armor, then the icon centred; returns the
        /// position below the icon.
        /// </summary>
        private int DrawItemBasicInfos(BaseItem item, int x, int y, int width)
        {
            draw_text_now(x, y, width, WLH, item.loc_name, 1);
            if (item is Armor)
            {
                y += WLH;
                draw_text_now(x, y, width, WLH, "(" + armorKindToString(((Armor) item).kind) + ")", 1);
            }
            y += WLH / 2 * 3;
            // Subtracting 12 centres the 24 px icon on the middle of the width.
            draw_icon(item.icon_index, x + width / 2 - 12, y); // Icon Size 24x24
            y += WLH / 2 * 3;
            return y;
        }

        /// <summary>
        /// Armor kinds 0–3 map to the four Vocab armor names; anything else shows "Not-Set".
        /// </summary>
        private string armorKindToString(int kind)
        {
            switch (kind)
            {
                case 0:
                    return Vocab.armor1;
                case 1:
                    return Vocab.armor2;
                case 2:
                    return Vocab.armor3;
                case 3:
                    return Vocab.armor4;
                default:
                    return "Not-Set";
            }
        }

        /// <summary>
        /// Draws parameter types 4 through 11 as eight rows stepping by WLH along the third
        /// argument, starting one line before it. Index -1 draws the names column; any other index
        /// draws that actor's values.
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
                // An actor without a preview gets no rows, and the position comes back unchanged.
                if (new_actors[index] == null)
                    return y;
                for (var i = 4; i < 12; i++)
                {
                    draw_parameter(x, y + WLH*count, i, index);
                    count++;
                }
            }
            // count ends at 7 after eight rows, so the result is y + 6 * WLH.
            return WLH*(count-1) + y;
        }


        /// <summary>
        /// Returns the first entry of the actor's weapons.
        /// </summary>
        public Weapon weaker_weapon(Game_Actor actor)
        {
            return actor.weapons[0];
        }

        /// <summary>
        /// Stores the preview actors and rebuilds users and data from them. The array is indexed by
        /// party slot, so preview i is compared with actors[i].
        /// </summary>
        public void set_new_parameters(Game_Actor[] temp_actors)
        {
            new_actors = temp_actors;
            data = new List<BaseItem[]>();
            users = new List<Game_Actor>();
            for (var i = 0; i < new_actors.Length; i++)
            {
                if (new_actors[i] != null)
                {
                    users.Add(actors[i]);
                }
                // Equipment is read for every slot up to the passed array's length, whether or not
                // that slot has a preview, so each of those slots must hold a party actor.
                data.Add(actors[i].equips.ToArray());
            }

        }

        /// <summary>
        /// Picks the colour by comparing values: 10 → 12 uses power_up_color, 12 → 12 normal, 12 →
        /// 10 power_down_color.
        /// </summary>
        public Color new_parameter_color(int old_value, int new_value)
        {
            if (new_value > old_value)
                return power_up_color;
            if (new_value == old_value)
                return normal_color();
            return power_down_color();
        }

        /// <summary>
        /// Actor index -1 draws the parameter's name instead of values. Otherwise it reads the same
        /// stat type from the real and the preview actor.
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
            // With a single user there is room for "old > new"; the arrow and new value are drawn
            // only when the stat changes.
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
            // With several users only the new value fits, coloured by its change from the current
            // one.
            fontColor = new_parameter_color(current_value, new_value);
            draw_text_now(x, y, 30, WLH, new_value.ToString(), 2);
        }
      
       
    }
}
