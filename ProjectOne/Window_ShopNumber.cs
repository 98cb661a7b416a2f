/*
 * Picks how many of a good to buy. set resets the count to 1 and fixes the maximum, Update changes
 * the count with the arrow keys while the window is active, and Draw shows the item, the count and
 * the total cost.
 */
using System;
using RPG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectOne
{
    class Window_ShopNumber : Window_Base
    {
        #region Fields

        BaseItem item;
        int price;
        int max;
        public int number;
        public int mode;
        #endregion

        #region Constructor

        public Window_ShopNumber(int x, int y)
        {
            initialize(new Rectangle(x, y, 304, 304));
            this.item = null;
            this.max = 1;
            this.price = 0;
            this.number = 1;
        }

        #endregion

        #region Methods
        public void set(BaseItem item, int max, int price, int mode)
        {
            this.item = item;
            this.max = max;
            this.price = price;
            this.number = 1;
            this.mode = mode;
        }

        public override void Draw()
        {
            if (visible)
            {
                base.Draw();
                int y = 96;

                draw_item_name(item, WLH/2, y+WLH/2);
                fontColor = normal_color();
                draw_text_now(212 + WLH/2, y+WLH/2, 20, WLH, "×");
                draw_text_now(248 + WLH/2, y+WLH/2, 20, WLH, number.ToString(), 2);
                cursor_rect = new Rectangle(244 + WLH/2, y+WLH/2, 28, WLH);
                // Total cost is unit price times count; for example, 3 at 40 shows 120.
                draw_currency_value(price*number, 4, y+WLH*2, 244, mode);


            }
        }

        public override void Update()
        {
            base.Update();
            if (active)
            {
                int old_number = number;
                // Right and left step by one, up and down by ten. The guards keep the count within
                // 1..max, and ten-steps clamp to those bounds, so 5 with max 12 goes to 12 on up.
                // Several keys pressed in one frame are applied in this order.
                if (Globals.Input.multiclick(Command.RIGHT) && number < max)
                {
                    increase_by_one();
                }
                if (Globals.Input.multiclick(Command.LEFT) && number > 1)
                {
                    decrease_by_one();
                }
                if (Globals.Input.multiclick(Command.UP) && number < max)
                {
                    increase_by_ten();
                }
                if (Globals.Input.multiclick(Command.DOWN) && number > 1)
                {
                    decrease_by_ten();
                }
                // The cursor sound plays only when the count actually changed.
                if (number != old_number)
                {
                    Globals.Sound.play_cursor();
                }
            }
        }

        private void decrease_by_ten()
        {
            number = Math.Max(number - 10, 1);
           
        }

        private void increase_by_ten()
        {
            number = Math.Min(number + 10, max);

        }

        private void decrease_by_one()
        {
            number -= 1;
            
        }

        private void increase_by_one()
        {
            number += 1;
            
        }

        #endregion
    }
}
