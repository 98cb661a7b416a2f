/*
 * Lists the party's items of one category chosen by itemType, putting items currently equipped by
 * party members ahead of the sorted inventory. refresh rebuilds the list along with a map from row
 * to the equipping member's party slot. equippingActor reads that map for the selection, and
 * add_draw_item uses it to draw equipped rows enabled and marked with the member's icon instead of
 * a count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RPG;

namespace ProjectOne
{
    class Window_MultiItem : Window_Item
    {
        public int itemType = 0;
        private Dictionary<int, int> indexToActor;

        public Window_MultiItem()
            : base()
        {
        }

        public Window_MultiItem(Rectangle rect) : base() { initialize(rect.X, rect.Y, rect.Width, rect.Height); }
        public Window_MultiItem(int x, int y, int width, int height) : base() { initialize(x, y, width, height); }

        /// <summary>
        /// itemType 0 keeps consumable items, 1 weapons, 2 any armor, and 4 to 7 armor of kind 0 to
        /// 3; any other value keeps whatever is neither armor, weapon nor consumable item.
        /// </summary>
        public override bool include(RPG.BaseItem item)
        {
            if (item == null) { return false; }
            if (itemType == 0)
            {
                return item is Item && (item as Item).consumable;
            }
            else if (itemType == 1)
            {
                return item is Weapon;
            }
            else if (itemType == 2)
            {
                return item is Armor;
            }
            else if (itemType == 4)
            {
                return item is Armor && (item as Armor).kind == 0;
            }
            else if (itemType == 5)
            {
                return item is Armor && (item as Armor).kind == 1;
            }
            else if (itemType == 6)
            {
                return item is Armor && (item as Armor).kind == 2;
            }
            else if (itemType == 7)
            {
                return item is Armor && (item as Armor).kind == 3;
            }
            return !(item is Armor) && !(item is Weapon) && (!(item is Item) || !(item as Item).consumable);
        }

        public List<RPG.BaseItem> items
        {
            get { return data; }
        }

        public override bool enable(RPG.BaseItem item)
        {
            // Items with occasion 1 or 3 are shown disabled; every other item, and every non-Item,
            // is enabled.
            if (item is Item)
            {
                if ((item as Item).occasion == 1 || (item as Item).occasion == 3)
                {
                    return false;
                }
            }
            return true;
        }

        public int equippingActor
        {
            // Returns the party slot of the member wearing the selected row's item, or -1 for an
            // inventory row.
            get
            {
                if (indexToActor.ContainsKey(index))
                {
                    return indexToActor[index];
                }
                return -1;
            }
        }

        public override void refresh()
        {
            data = new List<BaseItem>();

            List<BaseItem> objs = Globals.game_party.items;
            // Sorts the party's item list with the priority comparer before it is filtered.
            objs.Sort(Comparers.itemPriorityComparer);
            indexToActor = new Dictionary<int, int>();
            // Equipped items are added first, so their rows, which are the keys of indexToActor,
            // come before every inventory row.
            for (int i = 0; i < Globals.game_party.actors.Count; i++)
            {
                foreach (BaseItem bI in Globals.game_party.actor(i).equips)
                {
                    if (this.include(bI))
                    {
                        indexToActor[data.Count] = i;
                        data.Add(bI);
                    }
                }
            }

            foreach (RPG.BaseItem item in objs)
            {
                if (include(item))
                {
                    data.Add(item);
                }
            }

            if (include(null))
            {
                data.Add(null);
            }
            item_max = data.Count;
            // Pulls the selection back inside the rebuilt list; an empty list leaves index at -1.
            while (index >= data.Count)
                --index;
            create_contents();
        }

        public override void add_draw_item(int index)
        {
            Rectangle rect = item_rect(index);
            BaseItem item = data[index];
            // Skips null items and rows that fall outside the visible area once scrolled by
            // top_row.
            if (item == null || rect.Bottom - top_row * WLH >= rectangle.Height || rect.Top - top_row * WLH <= 0) { return; }
            if (indexToActor.ContainsKey(index))
            {
                rect.Width = rect.Width - 4;
                fontColor = normal_color();
                if (index == _index && item.loc_name_short != null)
                {
                    draw_scrolling_item_name(item, rect.X, rect.Y, true, selected_time);
                }
                else
                {
                    draw_item_name(item, rect.X, rect.Y, true);
                }
                // The marker icon is taken from the value in party.actors at the equipping slot
                // and drawn at the row's right edge.
                draw_icon(544 + Globals.game_party.actors[indexToActor[index]] - 1, rect.Right - 24, rect.Y - (int)oPos.Y);
            }
            else
            {
                // Inventory rows show the held count right-aligned and are greyed out according to
                // enable.
                int number = Globals.game_party.item_number(item);
                bool en = enable(item);
                rect.Width = rect.Width - 4;
                if (index == _index && item.loc_name_short != null)
                {
                    draw_scrolling_item_name(item, rect.X, rect.Y, en, selected_time);
                }
                else
                {
                    draw_item_name(item, rect.X, rect.Y, en);
                }
                draw_text_now(rect.X, rect.Y, rect.Width, rect.Height, number.ToString(), 2);
            }
        }

        public override void update_help()
        {
            help_window.set_text(item == null ? "" : item.description);
            help_window.time = selected_time;
        }
    }
}
