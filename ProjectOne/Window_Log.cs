/*
 * Shows a six-line scrolling view of the battle log in a fixed 544 by 128 window. Update jumps to
 * the newest lines whenever the log flags a new line, and otherwise scrolls one line per up or
 * down input. Draw fetches six lines from the current position and draws them at three-quarter
 * scale.
 */
namespace ProjectOne
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using RPG;
    using System;
    using System.Collections.Generic;

    internal class Window_Log : Window_Base
    {
        // Fields
        private int currentLine;

        // Methods
        public Window_Log()
        {
            this.initialize();
        }

        public void initialize()
        {
            base.initialize(new Rectangle(0x80, 0x80, 0x220, 0x80));
            base.back_opacity = 0xff;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Update()
        {
            if (Globals.game_battlelog.newline)
            {
                // Brings the last six lines into view; with fewer than six lines this goes
                // negative, and texts clamps it to 0.
                this.currentLine = Globals.game_battlelog.lines - 6;
                // The flag is consumed so the view jumps only once per new line and the player can
                // scroll freely afterwards.
                Globals.game_battlelog.newline = false;
            }
            else if (Globals.Input.multiclick(Command.UP))
            {
                this.currentLine = Math.Max(this.currentLine - 1, 0);
            }
            else if (Globals.Input.multiclick(Command.DOWN))
            {
                // Scrolling down stops once the newest line reaches the bottom of the view.
                this.currentLine = Math.Min(this.currentLine + 1, Globals.game_battlelog.lines - 6);
            }
            base.z = 190;
            base.Update();
        }

        public override void Draw()
        {
            if (base.visible)
            {
                base.Draw();
                List<string> texts = this.texts;
                int y = 0;
                foreach (string str in texts)
                {
                    if (str != null)
                    {
                        // Text is drawn at 0.75 scale with a three-quarter line pitch; null
                        // entries are skipped but still advance a row.
                        this.draw_text_now(Window_Base.WLH / 2, (Window_Base.WLH / 2) + y, 0x220, 0x18, str, 0, 0.75f);
                    }
                    y += (Window_Base.WLH * 3) / 4;
                }
            }
        }

        // Properties
        private List<string> texts
        {
            get
            {
                return Globals.game_battlelog.GetLines(Math.Max(this.currentLine, 0), 6);
            }
        }
    }
}
