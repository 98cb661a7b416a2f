/*
 * Draws one prerendered block of map tiles. Static fields hold state shared by every block: the
 * scrolled block offset (lastI, lastJ), block size in tiles, tile size, pixel origin and current
 * animation frame. These must be set before Draw runs. Draw places the block from its own i and j
 * plus that offset, corrects and wraps the position on looping maps, and skips blocks outside the
 * map area. It then draws either the current frame texture or the first one.
 */
namespace ProjectOne {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using RPG;

    internal class Sprite_MaxiTile : Sprite
    {
        public static int lastI;
        public static int lastJ;
        public static int sizeInTiles;
        public static int tileSize;
        public static int oPosX;
        public static int oPosY;
        public static int maxAnimations;
        public static int animatedTilesTime;
        private int i;
        private int j;
        public Texture2D[] sourceTex;
        public Rectangle bounds;
        /// <summary>
        /// Shared by every instance and rewritten on each Draw, so its contents are only meaningful
        /// during one call.
        /// </summary>
        private static Rectangle utilityRectDest = default(Rectangle);
        public bool animated;
        public bool isEmpty;

        internal Sprite_MaxiTile Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the sourceTex array, and disposing
            // either one disposes the textures both use.
            return (Sprite_MaxiTile)this.MemberwiseClone();
        }

        public override void dispose()
        {
            foreach (Texture2D texd in this.sourceTex)
            {
                MC.Dispose(texd);
            }
            this.sourceTex = null;
            base.dispose();
        }

        public Sprite_MaxiTile(Texture2D[] sourceTex, Rectangle bounds, int z, bool animated, int i, int j)
        {
            this.sourceTex = sourceTex;
            this.bounds = bounds;
            this.z = z;
            this.animated = animated;
            // Passing add_to_mg as true runs base.initialize, while the two-argument overload only
            // moves the block to a new i and j.
            this.initialize(i, j, true);
        }

        public void initialize(int i, int j)
        {
            this.i = i;
            this.j = j;
        }

        public void initialize(int i, int j, bool add_to_mg)
        {
            this.i = i;
            this.j = j;
            if (add_to_mg)
            {
                base.initialize();
            }
        }

        public override void Draw(int shake)
        {
            if (!this.isEmpty)
            {
                // Block position in pixels: lastI 2, i 1, sizeInTiles 4 and tileSize 32 give
                // (2+1)*4*32 = 384 before the bounds offset and origin are applied.
                utilityRectDest.X = ((lastI + this.i) * sizeInTiles) * tileSize;
                utilityRectDest.Y = ((lastJ + this.j) * sizeInTiles) * tileSize;
                this.FixLoop(this.i, this.j);
                utilityRectDest.Width = this.bounds.Width;
                utilityRectDest.Height = this.bounds.Height;
                utilityRectDest.X +=
                    this.bounds.X - oPosX;
                utilityRectDest.Y +=
                    this.bounds.Y - oPosY;
                // On a horizontally looping map, a position left of mapMaxWidth - width*32 + 32 is
                // moved one map width to the right.
                if (Globals.game_map.loop_horizontal && (utilityRectDest.X < (Globals.mapMaxWidth - (Globals.game_map.width * 0x20) + 0x20)))
                {
                    utilityRectDest.X = (Globals.game_map.width * 0x20) + utilityRectDest.X;
                }
                // Culls blocks wholly outside [−Width, mapMaxWidth] horizontally; the same test
                // follows vertically.
                if ((utilityRectDest.X <= Globals.mapMaxWidth) && (utilityRectDest.X >= -utilityRectDest.Width))
                {
                    if (Globals.game_map.loop_vertical && (utilityRectDest.Y < (Globals.mapMaxHeight - (Globals.game_map.height * 0x20))))
                    {
                        utilityRectDest.Y = (Globals.game_map.height * 0x20) + utilityRectDest.Y;
                    }
                    if ((utilityRectDest.Y <= Globals.mapMaxHeight) && (utilityRectDest.Y >= -utilityRectDest.Height))
                    {
                        utilityRectDest.X += shake;
                        // animatedTilesTime indexes sourceTex directly, so it must stay below the
                        // array length; with one animation frame the first texture is used.
                        if (this.animated && (maxAnimations > 1))
                        {
                            Globals.SpriteBatch.Draw(this.sourceTex[animatedTilesTime], utilityRectDest, this.bounds, Globals.tintColor, 0f, Vector2.Zero, SpriteEffects.None, 0f);
                        }
                        else
                        {
                            Globals.SpriteBatch.Draw(this.sourceTex[0], utilityRectDest, this.bounds, Globals.tintColor, 0f, Vector2.Zero, SpriteEffects.None, 0f);
                        }
                    }
                }
            }
        }

        private void FixLoop(int i, int j)
        {
            // On a looping map, a block starting past the map edge is pulled back by its start
            // modulo the map size, taken within the block. Width 30, sizeInTiles 4 and a start of
            // 32 give (32 % 30) % 4 = 2 tiles.
            if (Globals.game_map.loop_horizontal && ((lastI + i) * sizeInTiles) > Globals.game_map.width)
            {
                utilityRectDest.X -= (((lastI + i) * sizeInTiles) % Globals.game_map.width) % sizeInTiles * tileSize;
            }
            if (Globals.game_map.loop_vertical && ((lastJ + j) * sizeInTiles) > Globals.game_map.height)
            {
                utilityRectDest.Y -= (((lastJ + j) * sizeInTiles) % Globals.game_map.height) % sizeInTiles * tileSize;
            }
        }
    }
}
