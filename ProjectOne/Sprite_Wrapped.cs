namespace ProjectOne
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using RPG;
    using System;

    internal class Sprite_Wrapped : Sprite
    {
        private static Rectangle helperSource = default(Rectangle);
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
                int num3 = -((int) (((this.oPos.X % width) + width) % width));
                int num4 = -((int) (((this.oPos.Y % height) + height) % height));
                int num5;
                int num6;
                if (Globals.game_temp.in_battle)
                {
                    num5 = Globals.renderSize.X;
                    num6 = Globals.renderSize.Y;
                }
                else
                {
                    num5 = Math.Min(Globals.mapMaxWidth, (int) (Globals.game_map.width * TileMap2D.tileSize_destination));
                    num6 = Math.Min(Globals.mapMaxHeight, (int) (Globals.game_map.height * TileMap2D.tileSize_destination));
                }
                helperSource.X = helperSource.Y = 0;
                helperSource.Width = helperDest.Width = base.bitmap.Width;
                helperSource.Height = helperDest.Height = base.bitmap.Height;
                for (int i = num3; i < num5; i += width)
                {
                    int num8 = i + shake;
                    if (num8 < 0)
                    {
                        helperDest.X = shake;
                        helperDest.Width = width + num8;
                        helperSource.X = width - helperDest.Width;
                    }
                    else
                    {
                        helperDest.X = num8;
                        if (i >= (num5 - width))
                        {
                            helperDest.Width = num5 - i;
                        }
                        else
                        {
                            helperDest.Width = width;
                        }
                        helperSource.X = 0;
                    }
                    for (int j = num4; j < num6; j += height)
                    {
                        if (j < 0)
                        {
                            helperDest.Y = 0;
                            helperDest.Height = height + j;
                            helperSource.Y = height - helperDest.Height;
                        }
                        else
                        {
                            helperDest.Y = j;
                            if (j > (num6 - height))
                            {
                                helperDest.Height = num6 - j;
                            }
                            else
                            {
                                helperDest.Height = height;
                            }
                            helperSource.Y = 0;
                        }
                        helperSource.Width = helperDest.Width;
                        helperSource.Height = helperDest.Height;
                        Globals.SpriteBatch.Draw(base.bitmap, helperDest, new Rectangle?(helperSource), this.bitmapColor, this.rotation, Vector2.Zero, SpriteEffects.None, this.z / 200f);
                    }
                }
            }
        }
    }
}
