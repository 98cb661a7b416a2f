/*
 * Draws its bitmap repeated in a grid to fill the battle screen or the visible map area, scrolled
 * by oPos. Draw walks columns, then rows within each column, clipping the source and destination
 * rectangles at the area edges so partial tiles show only the part inside.
 */
namespace ProjectOne
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using RPG;
    using System;

    internal class Sprite_Wrapped : Sprite
    {
        private static Rectangle helperSource = default(Rectangle);
        /// <summary>
        /// Both helpers are shared by every instance and rewritten for each tile, so no values
        /// carry between draws.
        /// </summary>
        private static Rectangle helperDest = default(Rectangle);

        public Sprite_Wrapped(Rectangle viewport)
        {
            this.initialize(viewport);
        }

        public override void initialize(Rectangle viewport)
        {
            base.initialize(viewport);
        }

        public override void Draw(int shake)
        {
            if (base.visible && (base.bitmap != null))
            {
                int width = base.bitmap.Width;
                int height = base.bitmap.Height;
                // The positive modulo keeps the first tile start in (−width, 0]: oPos.X −10 with
                // width 64 gives −54, and 70 gives −6.
                int start_x = -((int) (((this.oPos.X % width) + width) % width));
                int start_y = -((int) (((this.oPos.Y % height) + height) % height));
                int area_width;
                int area_height;
                if (Globals.game_temp.in_battle)
                {
                    area_width = Globals.renderSize.X;
                    area_height = Globals.renderSize.Y;
                }
                else
                {
                    // On the map, the area is the map size in pixels, capped at the maximum map
                    // view.
                    area_width = Math.Min(Globals.mapMaxWidth, Globals.game_map.width * TileMap2D.tileSize_destination);
                    area_height = Math.Min(Globals.mapMaxHeight, Globals.game_map.height * TileMap2D.tileSize_destination);
                }
                helperSource.X = helperSource.Y = 0;
                helperSource.Width = helperDest.Width = base.bitmap.Width;
                helperSource.Height = helperDest.Height = base.bitmap.Height;
                for (int i = start_x; i < area_width; i += width)
                {
                    int dest_x = i + shake;
                    // A tile starting left of the screen is cut on its left side: dest_x −54 with
                    // width 64 draws the last 10 source pixels at x = shake.
                    if (dest_x < 0)
                    {
                        helperDest.X = shake;
                        helperDest.Width = width + dest_x;
                        helperSource.X = width - helperDest.Width;
                    }
                    else
                    {
                        helperDest.X = dest_x;
                        // The last column is cut to the remaining area width.
                        if (i >= (area_width - width))
                        {
                            helperDest.Width = area_width - i;
                        }
                        else
                        {
                            helperDest.Width = width;
                        }
                        helperSource.X = 0;
                    }
                    for (int j = start_y; j < area_height; j += height)
                    {
                        // Rows use the same clipping; shake is not applied vertically.
                        if (j < 0)
                        {
                            helperDest.Y = 0;
                            helperDest.Height = height + j;
                            helperSource.Y = height - helperDest.Height;
                        }
                        else
                        {
                            helperDest.Y = j;
                            if (j > (area_height - height))
                            {
                                helperDest.Height = area_height - j;
                            }
                            else
                            {
                                helperDest.Height = height;
                            }
                            helperSource.Y = 0;
                        }
                        helperSource.Width = helperDest.Width;
                        helperSource.Height = helperDest.Height;
                        // Depth is z / 200, so z 100 maps to layer 0.5.
                        Globals.SpriteBatch.Draw(base.bitmap, helperDest, helperSource, this.bitmapColor, this.rotation, Vector2.Zero, SpriteEffects.None, this.z / 200f);
                    }
                }
            }
        }
    }
}
