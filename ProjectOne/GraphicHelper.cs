// GraphicHelper: plain filled and gradient-filled rectangles (the gauges of Window_Base), drawn with a
// 1x1 white texture through Globals.SpriteBatch. Globals.GraphicHelper holds the one instance.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    internal class GraphicHelper
    {
        private readonly Texture2D pixel;

        public GraphicHelper()
        {
            // Globals.Device must be set before the one instance is built.
            pixel = global::RPG.TextureFactory.MakeTexture(Globals.Device, 1, 1, "GraphicHelper");
            pixel.SetData(new[] { Color.White });
        }

        public void fill_rect(Rectangle rect, Color color, float layer)
        {
            Globals.SpriteBatch.Draw(pixel, rect, null, color, 0, Vector2.Zero, SpriteEffects.None, layer);
        }

        /// <summary>Fills rect with a horizontal gradient, color1 at the left edge and color2 at the right.</summary>
        public void gradient_fill_rect(Rectangle rect, Color color1, Color color2, float layer)
        {
            Rectangle column = new Rectangle(rect.X, rect.Y, 1, rect.Height);
            for (int i = 0; i < rect.Width; i++)
            {
                column.X = rect.X + i;
                // The weights run evenly from 0 to 1 across the columns. A width of 5 gives 0,
                // .25, .5, .75 and 1. A width of 1 uses color1 only, and a width of 0 or less
                // draws nothing. Each column is its own Draw call.
                Color color = Color.Lerp(color1, color2, rect.Width > 1 ? i / (float)(rect.Width - 1) : 0f);
                Globals.SpriteBatch.Draw(pixel, column, null, color, 0, Vector2.Zero, SpriteEffects.None, layer);
            }
        }
    }
}
