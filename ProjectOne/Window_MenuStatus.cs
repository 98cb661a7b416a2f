/*
 * Lists every party member in 96-pixel rows showing face, name, class, level, CP, HP, MP and
 * state, as a selectable window that starts inactive with no cursor. refresh sets the number of
 * selectable rows to the party size and has to run again when the party changes. item_rect maps a
 * cursor index to one row, to a row offset by 100, or to a block over all rows. baseinitialize and
 * baseDraw give callers the base window setup and frame alone.
 */
namespace ProjectOne
{
    using Microsoft.Xna.Framework;
    using RPG;

    internal class Window_MenuStatus : Window_Selectable
    {
        // Methods
        public Window_MenuStatus(int x, int y)
        {
            this.initialize(x, y);
        }

        /// <summary>
        /// Runs only the base setup, skipping refresh and the cursor defaults that initialize sets.
        /// </summary>
        public void baseinitialize(Rectangle rect)
        {
            base.initialize(rect);
        }

        public virtual void initialize(int x, int y)
        {
            base.initialize(new Rectangle(x, y, 0x180, 0x1a0));
            this.refresh();
            // Inactive with index -1, so no row is highlighted until a caller activates the
            // window.
            base.active = false;
            base.index = -1;
        }

        public void refresh()
        {
            base.item_max = Globals.game_party.members().Count;
        }

        public override Rectangle item_rect(int index)
        {
            if (index < 0)
            {
                // A negative index gives an empty rectangle, hiding the cursor.
                return new Rectangle();
            }
            if (index < base.item_max)
            {
                return new Rectangle(Window_Base.WLH / 2, (index * 0x60) + (Window_Base.WLH / 2), base.contents.Width, 0x60);
            }
            // Indices from 100 up address row index - 100; e.g. 101 gives the same rectangle as 1.
            if (index >= 100)
            {
                return new Rectangle(Window_Base.WLH / 2, ((index - 100) * 0x60) + (Window_Base.WLH / 2), base.contents.Width, 0x60);
            }
            // Indices from item_max to 99 give one rectangle over every member row; e.g. 4 members
            // give a 384-pixel-tall cursor.
            return new Rectangle(Window_Base.WLH / 2, Window_Base.WLH / 2, base.contents.Width, base.item_max * 0x60);
        }

        public override void Draw()
        {
            base.Draw();
            if (base.visible)
            {
                foreach (Game_Actor actor in Globals.game_party.members())
                {
                    int x = 0x68 + (Window_Base.WLH / 2);
                    // Rows are placed by each actor's index field at the same 96-pixel pitch as
                    // item_rect, and the text starts right of the 92-pixel face.
                    int y = (actor.index * 0x60) + (Window_Base.WLH / 2);
                    this.draw_actor_face(actor.actor, 2 + (Window_Base.WLH / 2), (actor.index * 0x60) + (2 + (Window_Base.WLH / 2)), 0x5c);
                    this.draw_actor_name(actor, x, y);
                    this.draw_actor_class(actor, x + 120, y);
                    this.draw_actor_level(actor, x, y + Window_Base.WLH);
                    this.draw_actor_cp_only(actor, x, y + (Window_Base.WLH * 2), 0x38);
                    this.draw_actor_hp(actor, x + 120, y + Window_Base.WLH);
                    this.draw_actor_mp(actor, x + 120, y + (Window_Base.WLH * 2));
                    this.draw_actor_state(actor, x, (y + (Window_Base.WLH * 3)) - 2);
                }
            }
        }

        /// <summary>
        /// Equipment layout: weapons are stacked under the name, followed by armors[0], and armors
        /// 1 to 3 sit in a second column three lines to the right, so armors needs at least four
        /// entries.
        /// </summary>
        private void Draw_Equip()
        {
            base.Draw();
            if (base.visible)
            {
                foreach (Game_Actor actor in Globals.game_party.members())
                {
                    int i;
                    int x = 0x68 + (Window_Base.WLH / 2);
                    int y = (actor.index * 0x60) + (Window_Base.WLH / 2);
                    this.draw_actor_face(actor.actor, x - 102, y + 2, 0x5c);
                    this.draw_actor_name((Game_Battler)actor, x, y);
                    y += Window_Base.WLH;
                    for (i = 0; i < actor.weapons.Count; i++)
                    {
                        this.draw_item_bonus(actor.weapons[i], x, y);
                        y += Window_Base.WLH;
                    }
                    this.draw_item_bonus(actor.armors[0], x, y);
                    y = (actor.index * 0x60) + (Window_Base.WLH / 2);
                    x += 3 * Window_Base.WLH;
                    this.draw_item_bonus(actor.armors[1], x, y);
                    y += Window_Base.WLH;
                    this.draw_item_bonus(actor.armors[2], x, y);
                    y += Window_Base.WLH;
                    this.draw_item_bonus(actor.armors[3], x, y);
                    y += Window_Base.WLH;
                }
            }
        }

        /// <summary>
        /// Draws only the base window, without the actor rows.
        /// </summary>
        internal void baseDraw()
        {
            base.Draw();
        }
    }
}
