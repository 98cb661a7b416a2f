/*
 * Draws a pool of 40 sprites as rain, storm or snow over the map. Three small textures are painted
 * in code at construction, and setting type swaps which one all sprites share. max sets how many
 * sprites are visible, and ox and oy shift every sprite's origin with the scroll. Each update
 * moves the active sprites diagonally and fades them, respawning any that drop below opacity 64 at
 * a random spot in an 800 by 480 area offset by ox and oy. The caller therefore sets these
 * properties each frame before calling update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using RPG;
using ProjectOne;

namespace ProjectOne
{
    class Spriteset_Weather
    {
        public Texture2D bitmap;
        /// <summary>
        /// Also used as the grey channel value (80) in the weather colors below.
        /// </summary>
        public const int spriteLimit = 80;
        List<Sprite> sprites = new List<Sprite>();

        private int _type;
        /// <summary>
        /// Rain texture, 7 by 56, painted in initialize.
        /// </summary>
        private Texture2D rain_bitmap = TextureFactory.MakeTexture(Globals.Device, 7, 56, "SpriteSet_Weather");
        private Texture2D storm_bitmap;
        private Texture2D snow_bitmap;
        private int _ox;
        private int _oy;
        private int _max;

        public Spriteset_Weather()
        {
            initialize();
        }

        public void initialize()
        {
            initialize(null);
        }

        /// <summary>
        /// Resets state and paints the textures. Rain is seven 1 by 6 strokes stepping one pixel
        /// left every 6 rows: stroke 0 sits at x 6, y 0 and stroke 6 at x 0, y 36.
        /// </summary>
        public void initialize(Rectangle? viewport)
        {
            this.type = 0;
            this.max = 0;
            this.ox = 0;
            this.oy = 0;
            Microsoft.Xna.Framework.Color strong_color = new Microsoft.Xna.Framework.Color(spriteLimit, spriteLimit, spriteLimit, 160);
            Microsoft.Xna.Framework.Color faint_color = new Microsoft.Xna.Framework.Color(spriteLimit, spriteLimit, spriteLimit, spriteLimit);
            for (int i = 0; i <= 6; i++)
            {
                Ext_Texture2D.fill_rect(rain_bitmap, 6 - i, i * 6, 1, 6, strong_color);
            }
            this.storm_bitmap = TextureFactory.MakeTexture(Globals.Device, 34, 64, "SpriteSet_Weather.Initialize");

            // The storm texture is a 3-pixel-wide diagonal. For each row pair i, the strong pixel
            // at x 32 - i is flanked by faint ones at 33 - i and 31 - i, so i = 0 fills x 31 to 33
            // at y 0.
            for (int i = 0; i <= 31; i++)
            {
                Ext_Texture2D.fill_rect(storm_bitmap, 33 - i, i * 2, 1, 2, faint_color);
                Ext_Texture2D.fill_rect(storm_bitmap, 32 - i, i * 2, 1, 2, strong_color);
                Ext_Texture2D.fill_rect(storm_bitmap, 31 - i, i * 2, 1, 2, faint_color);
            }
            this.snow_bitmap = TextureFactory.MakeTexture(Globals.Device, 6, 6, "SpriteSet_Weather.Initialize");
            // Snow is a faint 6 by 6 rounded square with a strong cross in the middle.
            Ext_Texture2D.fill_rect(snow_bitmap, 0, 1, 6, 4, faint_color);
            Ext_Texture2D.fill_rect(snow_bitmap, 1, 0, 4, 6, faint_color);
            Ext_Texture2D.fill_rect(snow_bitmap, 1, 2, 4, 2, strong_color);
            Ext_Texture2D.fill_rect(snow_bitmap, 2, 1, 2, 4, strong_color);

            // Sprites start hidden and at opacity 0, which is below 64, so update respawns each
            // one the first time it moves it.
            this.sprites = new List<Sprite>();
            for (int i = 0; i < 40; i++)
            {
                Sprite sprite = new Sprite();
                sprite.visible = false;
                sprite.opacity = 0;
                this.sprites.Add(sprite);
            }
        }

        public void dispose()
        {
            foreach (Sprite i in sprites)
            {
                i.dispose();
            }
            MC.Dispose(rain_bitmap);
            MC.Dispose(storm_bitmap);
            MC.Dispose(snow_bitmap);
        }

        /// <summary>
        /// A new type picks the shared bitmap (1 rain, 2 storm, 3 snow, anything else none) and
        /// reapplies visibility from max to every sprite; an unchanged value returns early.
        /// </summary>
        public int type
        {
            set
            {
                if (this._type == value)
                {
                    return;
                }
                this._type = value;
                switch (this._type)
                {
                    case 1:
                        this.bitmap = rain_bitmap;
                        break;
                    case 2:
                        this.bitmap = this.storm_bitmap;
                        break;
                    case 3:
                        this.bitmap = this.snow_bitmap;
                        break;
                    default:
                        this.bitmap = null;
                        break;
                }
                for (int i = 0; i < this.sprites.Count; i++)
                {
                    Sprite sprite = this.sprites[i];
                    sprite.visible = i <= this._max;
                    sprite.bitmap = this.bitmap;
                }
            }
            get
            {
                return this._type;
            }
        }
        /// <summary>
        /// A changed offset is written to every sprite's origin, and respawn positions add it as
        /// well.
        /// </summary>
        public int ox
        {
            set
            {
                if (this._ox == value)
                {
                    return;
                }
                this._ox = value;
                foreach (Sprite i in sprites)
                {
                    i.oPos.X = _ox;
                }
            }
            get
            {
                return _ox;
            }
        }
        public int oy
        {
            set
            {
                if (this._oy == value)
                {
                    return;
                }
                this._oy = value;
                foreach (Sprite i in sprites)
                {
                    i.oPos.Y = _oy;
                }
            }
            get
            {
                return _oy;
            }
        }

        public int max
        {
            set
            {
                if (this._max == value)
                {
                    return;
                }
                // The value is clamped to 0..40 before visibility is reapplied, so 55 becomes 40;
                // sprites whose index is at most max are shown.
                this._max = Math.Min(Math.Max(value, 0), 40);
                for (int i = 0; i < 40; i++)
                {
                    Sprite sprite = this.sprites[i];
                    if (sprite != null)
                    {
                        sprite.visible = i <= this._max;
                    }
                }
            }
            get
            {
                return _max;
            }
        }

        public void update()
        {
            if (this.type == 0)
            {
                return;
            }
            // Only the first max sprites move, each by a per-type step: rain 2 left, 16 down and
            // fading 8; storm 8 left, 16 down and fading 12; snow 2 left, 8 down and fading 8.
            // From 255, a rain sprite drops under 64 after 24 updates and respawns.
            for (int i = 0; i < this.max; i++)
            {
                Sprite sprite = this.sprites[i];
                if (sprite == null)
                {
                    return;
                }
                sprite.z = 195;
                if (this.type == 1)
                {
                    sprite.x -= 2;
                    sprite.y += 16;
                    sprite.opacity -= 8;

                }
                if (this.type == 2)
                {
                    sprite.x -= 8;
                    sprite.y += 16;
                    sprite.opacity -= 12;

                }
                if (this.type == 3)
                {
                    sprite.x -= 2;
                    sprite.y += 8;
                    sprite.opacity -= 8;
                }
                if (sprite.opacity < 64)
                {
                    sprite.x = Globals.rangen.Next(800) + this.ox;
                    sprite.y = Globals.rangen.Next(480) - 100 + this.oy;
                    sprite.opacity = 255;
                }
            }
        }

        /// <summary>
        /// Every sprite in the pool is drawn with no shake offset, regardless of max.
        /// </summary>
        internal void draw()
        {
            foreach (Sprite i in sprites)
            {
                i.Draw(0);
            }
        }
    }
}
