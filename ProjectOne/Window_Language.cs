/*
 * Shows one flag image per available locale in a grid of at most three columns, as a selectable
 * command list whose entries are the locale names. initialize sizes the window from the locale
 * count and loads the flags in command order, so item index, command and flag line up. item_rect
 * lays out the grid inside the window, and screen_rect turns a cell into inset screen coordinates
 * for draw_item.
 */
namespace ProjectOne
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using RPG;
    using System;
    using System.Collections.Generic;

    internal class Window_Language : Window_Command
    {
        // Fields
        private List<Texture2D> flags = new List<Texture2D>();
        private int flag_size = 96;
        private Dictionary<int, int> touches_indexes = new Dictionary<int, int>();

        // Methods
        public Window_Language()
        {
            this.initialize();
        }

        private void initialize()
        {
            // Each locale name serves both as the command and as the image name under Flags/.
            this.commands = Preferences.all_locales;
            int count = this.commands.Length;
            int columns = Math.Min(count, 3);
            base.spacing = 6;
            // e.g. 5 locales give 3 columns of 102 pixels plus 6 of margin, 312 wide, and 2 rows,
            // 2 * 96 + 32 = 224 tall.
            int width = (columns * (this.flag_size + base.spacing)) + base.spacing;
            int rows = 0;
            if (rows == 0)
            {
                rows = (this.commands.Length + (columns - 1)) / columns;
            }
            ((Window_Selectable)this).initialize(new Rectangle(0, 0, width, ((rows == 0) ? ((this.commands.Length + (columns - 1)) / columns) : rows) * this.flag_size + 0x20), base.spacing);
            for (int i = 0; i < this.commands.Length; i++)
            {
                this.flags.Add(Cache.System(string.Format("Flags/{0}", new object[] { this.commands[i] })));
            }
            // Every locale stays selectable.
            this.enabledChoices = new bool[this.commands.Length];
            for (int j = 0; j < this.enabledChoices.Length; j++)
            {
                this.enabledChoices[j] = true;
            }
            this.item_max = this.commands.Length;
            this.column_max = columns;
            this.index = 0;
        }

        public override Rectangle item_rect(int index)
        {
            Rectangle rectangle = new Rectangle(0, 0, 0, 0);
            // Splits the contents width into column_max cells with spacing between them; the X and
            // Y terms centre the contents area in the window.
            rectangle.Width = ((base.contents.Width + base.spacing) / this.column_max) - base.spacing;
            rectangle.Height = this.flag_size;
            rectangle.X = ((index % this.column_max) * (rectangle.Width + base.spacing)) + ((base.rectangle.Width - base.contents.Width) / 2);
            rectangle.Y = ((index / this.column_max) * (this.flag_size + base.spacing)) + ((base.rectangle.Height - base.contents.Height) / 2);
            return rectangle;
        }

        public override void draw_item(int index, bool enabled)
        {
            Rectangle rectangle = this.screen_rect(index);
            Globals.SpriteBatch.Draw(this.flags[index], rectangle, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, base.layer_icons);
        }

        private Rectangle screen_rect(int index)
        {
            Rectangle rectangle = this.item_rect(index);
            // Moves the cell into screen coordinates and insets it by spacing on each side,
            // leaving a gap between neighbouring flags.
            rectangle.X += (base.contents_x + base.rectangle.X) + base.spacing;
            rectangle.Y += (base.contents_y + base.rectangle.Y) + base.spacing;
            rectangle.Height -= base.spacing * 2;
            rectangle.Width -= base.spacing * 2;
            return rectangle;
        }

        public override void Update()
        {
            base.Update();
        }
    }
}
