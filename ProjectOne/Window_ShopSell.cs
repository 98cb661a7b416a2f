/*
 * Lists party items for selling through the inherited item window, including every non-null entry
 * and greying out those with no sale price.
 */
using RPG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectOne
{
    class Window_ShopSell : Window_Item
    {
        #region Fields

        /// <summary>
        /// Per-item flag filled by refresh: an armor, weapon or item is sellable only when its
        /// price is above 0.
        /// </summary>
        private SDictionary<BaseItem, bool> enabled = new SDictionary<BaseItem, bool>();

        #endregion

        #region Constructor

        public Window_ShopSell(int x, int y, int width, int height) 
        {
            initialize(new Rectangle(x, y, width, height));
        }

        #endregion


        #region Methods

        public override void refresh()
        {
            base.refresh();
            foreach (BaseItem item in data)
            {
                if (item is Armor)
                {
                   enabled[item] =  ((Armor)item).price > 0;
                }
                if (item is Weapon)
                {
                    enabled[item] = ((Weapon)item).price > 0;
                }
                if (item is Item)
                {
                    enabled[item] = ((Item)item).price > 0;
                }
            }
        }

        public override bool include(BaseItem item)
        {
            if (item == null)
            { return false; }
            else
                return true; 

        }

        public override bool enable(BaseItem item)
        {
            // Looks up the flag built in refresh, so refresh must have run for the current data
            // before enable is called.
            return (enabled[item]);
        }

        #endregion
    }
}
