/*
 * Shows the title picture dimmed behind the credit lines and scrolls the lines upward, driven only
 * by elapsed time. The text is read once at construction with blank lines dropped. Each draw works
 * out from the time since the scene began which lines can be on screen.
 */
#region Using Statements
using System;
using System.Linq;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace ProjectOne
{
    class Scene_Credits : Scene_Base
    {
        const float speed = 25;
        float start_t;
        public override Screen_Type screen_type { get { return Screen_Type.FullScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }
        protected override void returnScene()
        {
            Globals.scene_stack_pop_last();
        }
        public Scene_Credits()
        {
            start();
            start_t = t;
        }
        public override void start()
        {
            title = RPG.Cache.System("Title");
            StreamReader reader = new StreamReader(TitleContainer.OpenStream(Paths.Credits));
            creditLines = reader.ReadToEnd().Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            reader.Close();
        }

        public override void post_start() { }
        public override void pre_terminate() { }
        string[] creditLines;

        public override void Update()
        {
            update_return_scene();
        }
        Texture2D title;

        public override void draw()
        {
            // clear the background to black
            if (RPG.Constants.EnabledFeatures.HasFlag(EnabledFeatures.Editor))
                Globals.Device.Clear(Color.Black);

            Globals.SpriteBatchBegin(DrawContext.Menu, SpriteSortMode.Deferred, BlendState.AlphaBlend);
            Globals.SpriteBatch.Draw(title, new Vector2((544 - title.Width), (416 - title.Height)) / 2, null, Color.DarkSlateGray);
            Globals.SpriteBatch.End();
            base.draw();
        }
        public override void post_draw()
        {
            Globals.SpriteBatchBegin(DrawContext.Menu, SpriteSortMode.Deferred, BlendState.AlphaBlend);
            DrawCredits();
            Globals.SpriteBatch.End();
        }
        const int lineheight = 32;
        void DrawCredits()
        {
            int firstline = (int)((start_t - t) * speed + (Globals.renderSize.Y / 2));
            Vector2 pos = Vector2.Zero;

            // First line whose slot may still touch the screen; e.g. firstline -100 gives
            // (int)(-1+3.125) = 2, and maxLine adds 14 more, so about 448 units of lines are
            // drawn.
            int minLine = (int)(-1f - firstline / (float)lineheight);
            int maxLine = minLine + (13) + 1;

            pos.X = 272;
            for (int i = Math.Max(0, minLine); i < Math.Min(maxLine, creditLines.Length); i++)
            {
                pos.Y = firstline + i * lineheight;
                Vector2 d = Globals.Fonts[0].MeasureString(creditLines[i]);
                // An origin at half the measured size centres each line on x 272, which is half
                // the 544 width used to centre the title.
                Globals.SpriteBatch.DrawString(Globals.Fonts[0], creditLines[i], pos, Color.White, 0, d / 2, 1, SpriteEffects.None, 0.5f);
            }
        }
    }
}
