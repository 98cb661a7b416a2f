/*
 * A narrower party list showing face, name, HP and MP in 96-pixel rows, with its own cursor
 * handling. refresh ties item_max to the party size. update_cursor keeps the selected row inside
 * the tracked visible range and shifts the cursor by the scroll offset.
 */
namespace ProjectOne
{
    using Microsoft.Xna.Framework;
    using RPG;

    internal class Window_MenuStatusSmall : Window_Selectable
    {
        // Methods
        public Window_MenuStatusSmall(int x, int y)
        {
            this.initialize(x, y);
        }
 
        public void initialize(int x, int y)
        {
            base.initialize(new Rectangle(x, y, 270, 416));
            this.refresh();
            base.active = false;
            // Starts inactive with index -1, so the cursor stays hidden.
            base.index = -1;
        }

        public void refresh()
        {
            base.item_max = Globals.game_party.members().Count;
        }

        /// <summary>
        /// Same index scheme as the wider status list: negative hides, in range is one row, 100 and
        /// up is row index - 100, anything else covers all rows.
        /// </summary>
        public override Rectangle item_rect(int index)
        {
            if (index < 0)
            {
                return new Rectangle();
            }
            if (index < base.item_max)
            {
                return new Rectangle(Window_Base.WLH / 2, (index * 96) + (Window_Base.WLH / 2), base.contents.Width, 96);
            }
            if (index >= 100)
            {
                return new Rectangle(Window_Base.WLH / 2, ((index - 100) * 96) + (Window_Base.WLH / 2), base.contents.Width, 96);
            }
            return new Rectangle(Window_Base.WLH / 2, Window_Base.WLH / 2, base.contents.Width, base.item_max * 96);
        }

        public override void update_cursor()
        {
            if (base.index < 0)
            {
                base.cursor_Width = 0;
                base.cursor_Height = 0;
            }
            else if (base.index < base.item_max)
            {
                // Widens the tracked visible row range so it includes the selected row.
                int row = base.index / base.column_max;
                if (row < base.top_row)
                {
                    base.top_row = row;
                }
                if (row > base.bottom_row)
                {
                    base.bottom_row = row;
                }
                Rectangle rectangle = this.item_rect(base.index);
                // Row positions are content-relative, so the scroll offset oPos.Y is taken off to
                // put the cursor where the row appears.
                rectangle.Y -= (int)this.oPos.Y;
                base.cursor_rect = rectangle;
            }
            else
            {
                // Out-of-range indices use item_rect as is, with no scroll adjustment.
                base.cursor_rect = this.item_rect(base.index);
            }
        }

        public override void Draw()
        {
            base.Draw();
            if (base.visible)
            {
                foreach (Game_Actor actor in Globals.game_party.members())
                {
                    int x = 0x68 + (Window_Base.WLH / 2);
                    int y = (actor.index * 0x60) + (Window_Base.WLH / 2);
                    // Face goes at the left of the row with a 2-pixel inset, and name, HP and MP
                    // stack to its right.
                    this.draw_actor_face(actor.actor, 2 + (Window_Base.WLH / 2), (actor.index * 0x60) + (2 + (Window_Base.WLH / 2)), 0x5c);
                    this.draw_actor_name(actor, x, y);
                    this.draw_actor_hp(actor, x, y + Window_Base.WLH);
                    this.draw_actor_mp(actor, x, y + (Window_Base.WLH * 2));
                }
            }
        }
    }
}
