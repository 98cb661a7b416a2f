/*
 * Lists what the current shop sells. The shared goods list is sorted by shop priority, and each
 * entry is resolved to an item, weapon, armor or skill. Skills that any actor already has are
 * dropped, and a parallel price list is built alongside. Draw shows the visible rows with their
 * price or token cost, greyed out when the party can't afford an entry, already holds 999, or, for
 * skills, has no member able to learn it. The selected entry's description is sent to the help
 * window.
 */
using System;
using System.Collections.Generic;
using RPG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectOne
{
    class Window_ShopBuy : Window_Selectable
    {
        #region Fields
        private List<BaseItem> data;
        /// <summary>
        /// Each entry is {kind, 1-based id}, where kind 0 is an item, 1 a weapon, 2 an armor and 3
        /// a skill.
        /// </summary>
        private List<int[]> shop_goods;
        /// <summary>
        /// The price of data[i] is prices[i]. The lists stay aligned because a price is added only
        /// after its entry has been added to data.
        /// </summary>
        private List<int> prices = new List<int>();

        #endregion

        #region Constructor

        public Window_ShopBuy(int x, int y)
        {
            initialize(x, y);

        }

        #endregion

        #region Methods

        #region Initializer

        public void initialize(int x, int y)
        {
            base.initialize(new Rectangle(x, y, 304, 304));
            // Sorts the shared list in place before keeping a reference to it.
            Globals.game_temp.shop_goods.Sort(new Comparison<int[]>(Comparers.shopPriorityComparer));
            shop_goods = Globals.game_temp.shop_goods;
            refresh();
            index = 0;
            changed = true;
        }

        #endregion

        public BaseItem item
        {
            get
            {
                // Walks index down to the last entry when the list has shrunk. An empty list
                // leaves index at -1 and the getter returns null.
                while (index >= data.Count)
                { index = index - 1; }
                if (index < 0)
                {
                    return null;
                }
                else
                    return data[index];
            }
        }

        public void refresh()
        {
            data = new List<BaseItem>();
            prices = new List<int>();
            foreach (int[] goods_item in shop_goods)
            {
                BaseItem item;
                switch (goods_item[0])
                {
                    case 0:
                        // Ids are 1-based, so id 1 maps to element 0.
                        item = Globals.data_items[goods_item[1] - 1];
                        break;
                    case 1:
                        item = Globals.data_weapons[goods_item[1] - 1];
                        break;
                    case 2:
                        item = Globals.data_armors[goods_item[1] - 1];
                        break;
                    case 3:
                        item = Globals.data_skills[goods_item[1] - 1];
                        break;
                    default:
                        item = null;
                        break;
                }
                if (item != null)
                {
                    if (item is Skill)
                    {
                        bool skill_exists = false;
                        for (int i = 0; i < Globals.game_party.actors.Count; i++)
                        {
                            // A skill is hidden as soon as any party actor has acquired it.
                            skill_exists = skill_exists || Globals.game_party.actor(i).skill_acquired(item.id);
                        }
                        if (skill_exists)
                            continue;
                    }
                    data.Add(item);
                }
                if (item is Item)
                {
                    Item item2 = (Item)item;
                    prices.Add(item2.price);
                }
                else if (item is Weapon)
                {
                    Weapon weapon = (Weapon)item;
                    prices.Add(weapon.price);
                }
                else if (item is Armor)
                {
                    Armor armor = (Armor)item;
                    prices.Add(armor.price);
                }
                else if (item is Skill)
                {
                    Skill skill = (Skill)item;
                    prices.Add(skill.price);
                }
                else return;                
            }
            item_max = data.Count;
            index = Math.Min(data.Count, index);
            create_contents();
        }

        #endregion

        #region Methods

        public override void Draw()
        {
            if (visible)
            {
                base.Draw();
                // Only rows from top_row to bottom_row are drawn.
                for (int i = top_row; i < bottom_row + 1; i++)
                {
                    if (i < data.Count)
                    {
                        draw_item(i);
                    }
                }
            }
        }

        public void draw_item(int index)
        {
            BaseItem item = data[index];
            int price = prices[index];
            int num = Globals.game_party.item_number(item);
            Rectangle rct = item_rect(index);
            
            bool enabled = true;
            // Token-priced goods compare their tokens with the party's tokens, and all other goods
            // compare price with gold. In both cases holding 999 disables buying.
            if (item.tokens > 0)
            {
                enabled = enabled && (item.tokens <= Globals.game_party.tokens && num < 999);
            }
            else
            {
                enabled = enabled && ((price <= Globals.game_party.gold && num < 999));
            }

            if (item is Skill)
            {
                if (enabled)
                {
                    //can use at least once
                    bool result = false;
                    foreach (var actor in Globals.game_party.members())
                    {
                        // A skill stays enabled if at least one member can acquire it.
                        result = result || actor.skill_can_acquire((Skill)item);
                    }
                    enabled = enabled && result;
                }
            }
            draw_item_name(item, rct.X, rct.Y, enabled);
            if (item.tokens == 0)
            {
                draw_text_now(rct.X, rct.Y, rct.Width - 4, WLH, price.ToString(),2);
            }
            else
            {
                draw_text_now(rct.X, rct.Y, rct.Width - 4, WLH, item.tokens.ToString(), 2);
            }
        }

        public override void update_help()
        {
            help_window.set_text(item == null ? "" : item.description);
            help_window.time = selected_time;
        }

        #endregion
    }
}
