/*
 * Shows a minimap that slides down from the top of the screen on overworld maps outside battle.
 * update toggles the open state and moves minimapOpennes by 0.1 per frame toward 1 or 0. Draw uses
 * that value for the slide offset and crops a 256x192 window of the minimap texture around the
 * player, at 2 pixels per tile. It then draws the player cross and any pins.
 */
namespace ProjectOne {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using RPG;
    using System;
    using System.Collections.Generic;

    internal class Sprite_Minimap : Sprite
    {
        private bool minimap_open;
        private float minimapOpennes;
        public List<Vector2> minimapPins;
        private Texture2D miniMap;
        private Texture2D cross;
        private Texture2D flag;

        public Sprite_Minimap()
        {
            this.miniMap = Cache.System("minimap");
            this.cross = Cache.System("cross");
            this.flag = Cache.System("flag");
            this.minimapPins = new List<Vector2>();
            this.z = 180;
            base.initialize();
        }

        public override void dispose()
        {
            this.miniMap = null;
            this.cross = null;
            this.flag = null;
            this.minimapPins.Clear();
            base.dispose();
        }

        public override void update()
        {
            // Toggling only at 0 or 1 stops a held SPACE from reversing a slide halfway; while it
            // is held, the state flips again each time a 10-frame slide ends.
            if (Globals.Input.hold(Command.SPACE) && ((this.minimapOpennes == 0f) || (this.minimapOpennes == 1f)))
            {
                this.minimap_open = !this.minimap_open;
            }
            if (this.minimap_open)
            {
                this.minimapOpennes = Math.Min(this.minimapOpennes + 0.1f, 1f);
            }
            else
            {
                this.minimapOpennes = Math.Max(0f, this.minimapOpennes - 0.1f);
            }
        }

        public override void Draw(int shake)
        {
            if (((!Globals.game_temp.in_battle && (this.minimapOpennes > 0f)) && Globals.game_map.isOverworldMap))
            {
                int draw_x = 0;
                // Slides from −192 to 0; openness 0.5 gives −96.
                int draw_y = (int) (192f * (this.minimapOpennes - 1f));
                // The window starts 64 tiles left of the player and is kept between 0 and the
                // texture's last 128 tiles: player x 100 on a 512-wide texture gives (min(100,
                // 192) − 64) * 2 = 72.
                int src_x = Math.Max(0, Math.Min(Globals.game_player.x, (this.miniMap.Width / 2) - 0x40) - 0x40) * 2;
                int src_y = Math.Max(0, Math.Min(Globals.game_player.y, (this.miniMap.Height / 2) - 0x30) - 0x30) * 2;
                Globals.SpriteBatch.Draw(this.miniMap, new Vector2(draw_x, draw_y), new Rectangle(src_x, src_y, 0x100, 0xc0), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.95f);
                // Player tile times 2, minus the window start, shifted 4 pixels up and left: x 100
                // gives 200 − 72 − 4 = 124.
                Globals.SpriteBatch.Draw(this.cross, new Vector2(((draw_x + ((Globals.game_player.x * 2) - src_x)) - 4), ((draw_y + ((Globals.game_player.y * 2) - src_y)) - 4)), null, Color.Red, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.96f);
                foreach (Vector2 vector in this.minimapPins)
                {
                    // Pins are skipped only when they fall past the right or bottom edge of the
                    // window.
                    if (((vector.X * 2f) - src_x) < 256f && ((vector.Y * 2f) - src_y) < 182f)
                    {
                        Globals.SpriteBatch.Draw(this.flag, new Vector2((draw_x + ((vector.X * 2f) - src_x)) - 4, (draw_y + ((vector.Y * 2f) - src_y)) - 4), null, Color.Silver, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0.96f);
                    }
                }
            }
        }

        internal void add_pin(int x, int y)
        {
            // Pins hold tile coordinates, which are scaled by 2 when drawn.
            this.minimapPins.Add(new Vector2(x, y));
        }
    }
}
