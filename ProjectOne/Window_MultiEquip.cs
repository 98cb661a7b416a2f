/*
 * Compares an item's effect on several party members at once. A label column lists the equipment
 * slots and parameter names, and each affected actor gets a column with sprite, equipment icons
 * and parameter values. A caller sets item and unequipping, then calls set_new_parameters with an
 * array indexed by party slot holding actors as they would be after the change. Its non-null
 * entries pick the users, every actor's current equipment is snapshotted, and the cursor moves
 * across the users' columns. draw_parameter colours gains and losses against current values, and
 * selected_actor returns the user under the cursor.
 */
namespace ProjectOne
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using RPG;

    internal class Window_MultiEquip : Window_Selectable
    {
        // Fields
        public BaseItem item;
        /// <summary>
        /// Switches the bottom prompt between unequip text in red and equip text in green.
        /// </summary>
        public bool unequipping;
        /// <summary>
        /// Snapshot of each party actor's equipment, indexed like actors, taken in
        /// set_new_parameters.
        /// </summary>
        private List<BaseItem[]> data;
        /// <summary>
        /// Actors with a prospective copy in new_actors, in party order; the cursor index picks
        /// among them.
        /// </summary>
        public List<Game_Actor> users;

        // Methods
        public Window_MultiEquip(int x, int y)
        {
            this.users = new List<Game_Actor>();
            this.initialize(new Rectangle(x, y, 272, 0x1a0));
            // Sized from the actors list but filled from members(), so members() needs at least
            // that many entries.
            this.actors = new Game_Actor[Globals.game_party.actors.Count];
            for (int i = 0; i < Globals.game_party.actors.Count; i++)
            {
                this.actors[i] = (Game_Actor)Globals.game_party.members()[i];
            }
            this.item = null;
            base.index = 0;
        }

        public override void Update()
        {
            base.Update();
            if (base.changed)
            {
                base.changed = false;
            }
        }

        public override void Draw()
        {
            if (base.visible)
            {
                base.Draw();
                // Nothing beyond the frame is drawn until an item is set.
                if (this.item != null)
                {
                    base.fontColor = base.normal_color();
                    int x = Window_Base.WLH / 2;
                    int y = Window_Base.WLH;
                    // The helpers take x before y, so here WLH is the horizontal start and WLH/2
                    // the vertical one; the returned last slot row plus a gap becomes where the
                    // parameter list starts.
                    int offset = this.draw_actor_equip(-1, y, x) + (Window_Base.WLH * 2) - 4;
                    this.draw_actor_parameter_change(-1, y, x + offset);
                    // One column for the labels plus one per user; e.g. two users split the width
                    // inside the margins three ways.
                    int columnWidth = (base.rectangle.Width - (2 * Window_Base.WLH)) / (this.users.Count + 1);
                    int index = 1;
                    foreach (Game_Actor actor in this.users)
                    {
                        // Each user's column starts a further columnWidth to the right, by its
                        // position in users.
                        offset = this.draw_actor_equip(actor.index, y + (columnWidth * index) + Window_Base.WLH, x) + (Window_Base.WLH * 2) - 4;
                        this.draw_actor_parameter_change(actor.index, y + (columnWidth * index) + Window_Base.WLH, x + offset);
                        index++;
                    }
                    if (this.unequipping)
                    {
                        base.fontColor = Color.Red;
                    }
                    else
                    {
                        base.fontColor = Color.Green;
                    }
                    // The Vocab format string gets a space and the press-A text as its two
                    // arguments.
                    this.draw_text_now(0, base.rectangle.Height - ((Window_Base.WLH / 2) * 3), base.rectangle.Width, Window_Base.WLH, string.Format(this.unequipping ? Vocab.to_unequip : Vocab.to_equip, " ", Vocab.press_a), 1);
                    base.fontColor = base.normal_color();
                }
            }
        }

        public override Rectangle item_rect(int index)
        {
            Rectangle rectangle = new Rectangle();
            // With no selection or a single user, the cursor frames the whole window inside a
            // 12-pixel margin.
            if ((index < 0) || (this.users.Count == 1))
            {
                rectangle.Width = base.rectangle.Width - 24;
                rectangle.Height = base.rectangle.Height - 24;
                rectangle.X = 12;
                rectangle.Y = 12;
            }
            else
            {
                int columnWidth = (base.rectangle.Width - (2 * Window_Base.WLH)) / (this.users.Count + 1);
                // index + 1 skips the label column, so the cursor lines up with the user columns
                // that Draw offsets the same way.
                rectangle.X = ((index + 1) * columnWidth) + 0x2a;
                rectangle.Y = (Window_Base.WLH / 2) - 4;
                rectangle.Width = columnWidth;
                rectangle.Height = base.rectangle.Height - (2 * Window_Base.WLH) + 4;
            }
            return rectangle;
        }

        public int draw_actor_equip(int actor_index, int x, int y)
        {
            // Label column: the slot that item would occupy is highlighted, the weapon slot for a
            // Weapon and slots 1 to 4 for armour kinds 0 to 3.
            if (actor_index == -1)
            {
                base.fontColor = base.system_color();
                y += 2 * Window_Base.WLH;
                Color g = base.system_color();
                base.fontColor = (this.item is Weapon) ? base.power_up_color : g;
                this.draw_text_now(x, y, 0x40, Window_Base.WLH, Vocab.weapon);
                y += Window_Base.WLH;
                base.fontColor = ((this.item is Armor) && (this.item.kind == 0)) ? base.power_up_color : g;
                this.draw_text_now(x, y, 0x40, Window_Base.WLH, Vocab.armor1);
                y += Window_Base.WLH;
                base.fontColor = ((this.item is Armor) && (this.item.kind == 1)) ? base.power_up_color : g;
                this.draw_text_now(x, y, 0x40, Window_Base.WLH, Vocab.armor2);
                y += Window_Base.WLH;
                base.fontColor = ((this.item is Armor) && (this.item.kind == 2)) ? base.power_up_color : g;
                this.draw_text_now(x, y, 0x40, Window_Base.WLH, Vocab.armor3);
                y += Window_Base.WLH;
                base.fontColor = ((this.item is Armor) && (this.item.kind == 3)) ? base.power_up_color : g;
                this.draw_text_now(x, y, 0x40, Window_Base.WLH, Vocab.armor4);
                return y;
            }
            // Actor column: sprite, then one icon per slot from the snapshot; an empty slot draws
            // nothing but still takes a row, and the result is the y of the last slot row.
            this.draw_actor_character(Globals.game_party.actor(actor_index), x, y);
            y += 2 * Window_Base.WLH;
            for (int i = 0; i < this.data[actor_index].Length; i++)
            {
                if (this.data[actor_index][i] != null)
                {
                    this.draw_icon(this.data[actor_index][i].icon_index, x + 8, y);
                }
                y += Window_Base.WLH;
            }
            return y - Window_Base.WLH;
        }

        public int draw_actor_parameter_change(int index, int x, int y)
        {
            // line starts at -1, so the first of parameters 4 to 11 sits one row above y; after
            // eight rows the result, y + 6 * WLH, is the row of the last one.
            int line = -1;
            if (index == -1)
            {
                base.fontColor = base.normal_color();
                for (int i = 4; i < 12; i++)
                {
                    this.draw_parameter(x, y + (Window_Base.WLH * line), i, -1);
                    line++;
                }
                return (Window_Base.WLH * (line - 1)) + y;
            }
            base.fontColor = base.normal_color();
            // An actor with no prospective copy gets no parameter list.
            if (this.new_actors[index] == null)
            {
                return y;
            }
            for (int j = 4; j < 12; j++)
            {
                this.draw_parameter(x, y + (Window_Base.WLH * line), j, index);
                line++;
            }
            return (Window_Base.WLH * (line - 1)) + y;
        }

        public Weapon weaker_weapon(Game_Actor actor)
        {
            // Returns whatever is in the first weapon slot.
            return actor.weapons[0];
        }

        public void set_new_parameters(Game_Actor[] temp_actors)
        {
            // temp_actors is indexed by party slot, with null for actors the item leaves
            // untouched; it must not be longer than actors.
            this.new_actors = temp_actors;
            this.data = new List<BaseItem[]>();
            this.users = new List<Game_Actor>();
            for (int i = 0; i < this.new_actors.Length; i++)
            {
                if (this.new_actors[i] != null)
                {
                    this.users.Add(this.actors[i]);
                }
                // Equipment is captured for every actor, not only users, so data can be indexed by
                // actor index.
                this.data.Add(this.actors[i].equips.ToArray());
            }
            // One column and one cursor stop per user, so the cursor moves sideways.
            base.column_max = this.users.Count;
            base.item_max = this.users.Count;
            base.index = 0;
        }

        /// <summary>
        /// e.g. 10 to 12 gives power_up_color and 12 to 10 gives power_down_color.
        /// </summary>
        public Color new_parameter_color(int old_value, int new_value)
        {
            if (new_value > old_value)
            {
                return base.power_up_color;
            }
            if (new_value == old_value)
            {
                return base.normal_color();
            }
            return this.power_down_color();
        }

        public void draw_parameter(int x, int y, int type, int actor_index)
        {
            int new_value = -1;
            if (actor_index == -1)
            {
                base.fontColor = base.system_color();
                string charName = Vocab.GetCharName(type);
                this.draw_text_now(x, y, 80, Window_Base.WLH, charName);
            }
            else
            {
                int old_value;
                // Users other than the one under the cursor show only their current value.
                if (actor_index != this.users[base.index].index)
                {
                    old_value = this.actors[actor_index].GetChar(type);
                    this.draw_text_now(x, y, 30, Window_Base.WLH, old_value.ToString(), 2);
                }
                else
                {
                    old_value = this.actors[actor_index].GetChar(type);
                    if (this.new_actors[actor_index] != null)
                    {
                        new_value = this.new_actors[actor_index].GetChar(type);
                    }
                    base.fontColor = base.normal_color();
                    // With one user the row reads "old > new", the arrow and new value only when
                    // they differ; e.g. 10 and 12 draw "10 > 12" with 12 in power_up_color.
                    if (this.users.Count == 1)
                    {
                        this.draw_text_now(x, y, 30, Window_Base.WLH, old_value.ToString(), 2);
                        if (new_value != old_value)
                        {
                            base.fontColor = base.system_color();
                            this.draw_text_now(x + 0x20, y, 20, Window_Base.WLH, ">", 1);
                            base.fontColor = this.new_parameter_color(old_value, new_value);
                            this.draw_text_now(x + 0x34, y, 30, Window_Base.WLH, new_value.ToString(), 2);
                        }
                    }
                    else
                    {
                        // With several users only the new value is shown, coloured by its
                        // comparison with the old one.
                        base.fontColor = this.new_parameter_color(old_value, new_value);
                        this.draw_text_now(x, y, 30, Window_Base.WLH, new_value.ToString(), 2);
                    }
                }
            }
        }

        // Properties
        public Game_Actor selected_actor
        {
            get
            {
                // Valid only while index lies within users.
                return this.users[base.index];
            }
        }

        // Fields
        private Game_Actor[] actors = new Game_Actor[4];
        /// <summary>
        /// Replaced in set_new_parameters; entry i belongs to party slot i.
        /// </summary>
        private Game_Actor[] new_actors = new Game_Actor[4];
    }
}
