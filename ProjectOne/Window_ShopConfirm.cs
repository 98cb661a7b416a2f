/*
 * Asks whether to buy a chosen good. set stores the item, price and currency mode, and Draw shows
 * the name, the price and a Yes/No pair. The two choices sit side by side in fixed rectangles that
 * item_rect hands to the selection logic.
 */
using System;
using RPG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectOne
{
    class Window_ShopConfirm : Window_Selectable
    {
        #region Fields
        BaseItem item;
        Rectangle[] confirm_rects;
        int price;

        public int mode;

        #endregion

        #region Constructor

        public Window_ShopConfirm(int x, int y)
        {
            this.item = null;
            this.price = 0;
            this.initialize(new Rectangle(x,y,304,304));
            this.column_max = 2;
            this.item_max = 2;
            int top = 128;
            int left = 108;
            // Yes is index 0 and No is index 1, placed 64 px apart three lines below y 128.
            confirm_rects = new Rectangle[]
            {
                new Rectangle(left,top+WLH*3,48,32),
                new Rectangle(left+64,top+WLH*3,48,32)
            };
            index = 0;
        }

        #endregion


        #region Methods

        public void set(BaseItem item, int price, int mode)
        {
            this.item = item;
            this.price = price;
            this.mode = mode;
        }

        public override void Draw()
        {
            if (visible)
            {
                base.Draw();
                int y = 96;
                draw_text_now(0, y-WLH, rectangle.Width, WLH, " "+Vocab.ShopBuy+" ", 1);
                int x = 0;
                // Centres the name while treating its width as at most 172 px. item must be set
                // through set before the window is drawn.
                x = (rectangle.Width-24 -WLH-Math.Min(172,(int)(Globals.Fonts[0].MeasureString(item.loc_name).X))) /2;
                draw_item_name(item, x, y);
                fontColor = normal_color();
                 draw_text_now(WLH*3, y+WLH, rectangle.Width, WLH, Vocab.ShopFor, 0);
                 // The mode given to set is passed through to pick how the price is shown.
                 draw_currency_value(price, -WLH, y+WLH, 244, mode);
                 fontColor = normal_color();
                draw_text_now(0, y+2*WLH, rectangle.Width, WLH, Vocab.ShopConfirm, 1);
                draw_text_now(confirm_rects[0].X, confirm_rects[0].Y+6, confirm_rects[0].Width, WLH, Vocab.Yes, 1);
                draw_text_now(confirm_rects[1].X, confirm_rects[1].Y+6, confirm_rects[1].Width, WLH, Vocab.No, 1);
                
            }
        }

        public override void Update()
        {
            base.Update();
        }
        public override Rectangle item_rect(int index)
        {
            return confirm_rects[index];
        }
        #endregion
    }
}
