/*
 * A small 128x64 picker for a guard duration kept between min and max. Each Update places two
 * windowskin arrows one line below the top of the contents and then reads input. Right or down
 * lowers the value by one, left or up raises it by one, page right jumps to min and page left
 * jumps to max. Each change plays the cursor sound. Draw hides whichever arrow points toward a
 * limit already reached.
 */
using System;
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    class Window_Guard:Window_Base
    {
        public int duration;
        private int max;
        private int min;
        private Sprite left_arrow;
        private Sprite right_arrow;

        public bool changed;

        public Window_Guard(int duration, int max, int min)
        {
            this.duration = duration;
            this.max = max;
            this.min = min;
            initialize(new Rectangle(0, 0, 128, 64));
            left_arrow = new Sprite();
            right_arrow = new Sprite();
            // Set the position of X cursor
            contents_x = 12;
            // Contents are offset 12 pixels across and 8 down, and the arrows are placed from
            // these offsets.
            contents_y = 8;
            // Graphic toggle arrow is set
            left_arrow.bitmap = Window.windowskin;
            right_arrow.bitmap = Window.windowskin;
            // The two arrows are different 16x16 cells of the windowskin.
            left_arrow.src_rect = new Rectangle(74, 24, 16, 16);
            right_arrow.src_rect = new Rectangle(102, 24, 16, 16);
            left_arrow.z = 195;
            right_arrow.z = 195;
            left_arrow.bitmapColor = Globals.game_options.Fontc;
            right_arrow.bitmapColor = Globals.game_options.Fontc;
        }


        public override void Dispose()
        {
            left_arrow.dispose();
            right_arrow.dispose();
            base.Dispose();
        }

        /// <summary>
        /// Reuses the window with a new range; the values are stored as given, without clamping.
        /// </summary>
        public void setup(int duration, int max, int min)
        {
            this.duration = duration;
            this.max = max;
            this.min = min;
        }

        public override void Update()
        {
            base.Update();
            left_arrow.x = contents_x + rectangle.X;
            left_arrow.y = contents_y + rectangle.Y + WLH + 2;
            right_arrow.x = rectangle.Right - contents_x - right_arrow.src_rect.Width;
            right_arrow.y = contents_y + rectangle.Y + WLH + 2;

            left_arrow.update();
            right_arrow.update();
            // Every branch returns after a change, so one update applies at most one adjustment.
            // Input at a limit falls through to the next check without sound. With min 1 and
            // duration 1, pressing right does nothing.
            if (Globals.Input.multiclick(Command.RIGHT, 10) || Globals.Input.multiclick(Command.DOWN, 10))
            {
                if (duration > min)
                {
                    duration = Math.Max(min, duration - 1);
                    Globals.Sound.play_cursor();
                    return;
                }
            }
            if (Globals.Input.multiclick(Command.LEFT, 10) || Globals.Input.multiclick(Command.UP, 10))
            {
                if (duration < max)
                {
                    duration = Math.Min(max, duration + 1);
                    Globals.Sound.play_cursor();
                    return;
                }
            }
            // The page keys jump straight to a limit rather than stepping.
            if (Globals.Input.click(Command.PAGERIGHT))
            {
                if (duration > min)
                {
                    duration = min;
                    Globals.Sound.play_cursor();
                    return;
                }
            }
            if (Globals.Input.click(Command.PAGELEFT))
            {
                if (duration < max)
                {
                    duration = max;
                    Globals.Sound.play_cursor();
                }

            }
        }
        public override void Draw()
        {
            base.Draw();
            if (visible == true)
            {
                // Left raises the value, so the left arrow is hidden at max; the right arrow is
                // hidden at min.
                if (duration != max)
                    left_arrow.Draw(0);
                if (duration != min)
                    right_arrow.Draw(0);
                draw_text_now(0, 0, 104, 24, Vocab.guard_duration, 1);
                draw_text_now(0, 24, 104, 24, duration.ToString(), 1);
            }
        }

    }
}
