/*
 * Holds a drawable texture region with integer position, depth, angle in degrees, zoom
 * percentages, opacity, tint and mirroring, and submits it to the shared Globals.SpriteBatch. Draw
 * computes a depth layer from z and y, and sends blend type 1 sprites to
 * Globals.AdditiveBlendingSpriteList instead of drawing them. Other sprites are drawn once, or
 * twice when bush_depth is set. Every draw path first calls createPos, which writes the shared
 * draw_pos field, so draw_pos holds the position of the most recent draw. The DrawAt, DrawClone
 * and DrawInstant variants reuse the same texture and origin at a position, rotation and colour
 * given by the caller.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectOne
{
    /// <summary>
    /// Draws a graphic. Can move and rotate
    /// </summary>
    class Sprite
    {
        /// <summary>
        /// Zoom is kept as a percentage, where 100 means unscaled.
        /// </summary>
        private float _zoom_x = 100;
        private float _zoom_y = 100;
        public int x, y, z, angle;
        public bool visible = true;
        /// <summary>
        /// Setting zoom also updates zoomV, the scale factor passed to SpriteBatch, so zoom_x = 75
        /// gives zoomV.X = 0.75; writing _zoom_x directly would leave zoomV unchanged.
        /// </summary>
        public float zoom_x {
            get { return _zoom_x; }
            set {
                _zoom_x = value;
                zoomV.X = _zoom_x / 100;
            }
        }
        public float zoom_y
        {
            get { return _zoom_y; }
            set
            {
                _zoom_y = value;
                zoomV.Y = _zoom_y / 100;
            }
        }
        /// <summary>
        /// Recomputed only when mirror changes value, so spriteEffect follows mirror.
        /// </summary>
        private SpriteEffects _spriteEffect;
        public SpriteEffects spriteEffect { get { return _spriteEffect; } }
        private bool _mirror;
        public bool mirror {
            get { return _mirror; }
            set
            {
                if (_mirror != value)
                {
                    _mirror = value;
                    _spriteEffect = _mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                }
            }
        }
        public int bush_depth = 0;
        public Texture2D bitmap;
        internal Rectangle viewport;
        /// <summary>
        /// On read the stored colour is multiplied component-wise by the global tint and by
        /// opacity/255, so a white colour and white tint at opacity 128 yield about half-strength
        /// RGBA. The setter stores its value as given, so a colour read and written back has tint
        /// and opacity applied again.
        /// </summary>
        public Color bitmapColor
        { get { return new Color(_bitmapColor * Globals.tintColor.ToVector4() * opacity /255f); }
            set { _bitmapColor = value.ToVector4(); }
        }
        public Vector4 _bitmapColor = Vector4.One;
        internal Rectangle src_rect;
        /// <summary>
        /// Screen bounds: the top-left corner is the position minus oPos, and the size is src_rect
        /// scaled by zoom, with rotation ignored. For src_rect 24x24, zoom 75, oPos (12,12) and
        /// position (100,100) this gives (88,88,18,18).
        /// </summary>
        public Rectangle rect { get { return new Rectangle((int)(x - oPos.X), (int)(y - oPos.Y), (int)(src_rect.Width * zoom_x/100f), (int)(src_rect.Height * zoom_y / 100f)); } }
        public byte opacity { get { return _opacity; } 
                                set { _opacity = value; } }
        public byte _opacity = 255;
        

        /// <summary>
        /// Falls back to the full texture height when src_rect has no height, and to 0 when there
        /// is no texture either; width follows the same rule.
        /// </summary>
        public int height
        {
            get { if (src_rect.Height == 0)
                {
                    if (bitmap != null)
                        return bitmap.Height;
                    return 0;
                }
                return src_rect.Height; 
                }
            
        }
        public int width
        {
            get
            {
                if (src_rect.Width== 0)
                {
                    if (bitmap != null)
                        return bitmap.Width;
                    return 0;
                }
                return src_rect.Width;
            }
        }

        /// <summary>
        /// A value of 1 defers the draw to Globals.AdditiveBlendingSpriteList; other values draw
        /// normally.
        /// </summary>
        public int blend_type = 0;
        /// <summary>
        /// Origin in source pixels, used as the pivot for rotation and scaling.
        /// </summary>
        public Vector2 oPos;
        protected Vector2 zoomV = new Vector2(1f, 1f);
        /// <summary>
        /// Scratch position written by createPos before each SpriteBatch call; subclasses reuse it
        /// after base.Draw.
        /// </summary>
        protected Vector2 draw_pos = Vector2.Zero;

        public Sprite() { }
        public Sprite(Rectangle viewport) {
            this.initialize(viewport);
        }

        public virtual void initialize() { }

        public virtual void initialize(Rectangle viewport) {
            this.viewport = viewport;
        }

        public virtual void dispose() {
            this.bitmap = null;
        }

        public virtual void update() { }

        public virtual void Draw(int shake)
        {      
            if (visible && bitmap != null)
            {
                // The layer mixes z with y as a fraction of the back-buffer height, so at equal z
                // the y position orders sprites. For z 10 and y 360 on a 720-high buffer it is (10
                // + 0.5) / 200 = 0.0525.
                float layer = (z + (float)y / (float)Globals.Device.PresentationParameters.BackBufferHeight) / 200f;            

                // Additive sprites are only added to the shared list here, and the method returns
                // without drawing them in this pass.
                if (blend_type == 1)
                {
                    Globals.AdditiveBlendingSpriteList.Add(this);
                    return;
                }
                
                // Shake shifts only the x of the draw position; x itself is not changed.
                this.createPos(x+shake, y, rotation);

                if (bush_depth == 0)
                {
                    // Without a source rectangle the whole texture is drawn, and the layer uses z
                    // alone rather than the y-adjusted value.
                    if (src_rect.Width != 0 && src_rect.Height != 0)
                        Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, bitmapColor, rotation, oPos, zoomV, spriteEffect, layer);
                    else
                        Globals.SpriteBatch.Draw(bitmap, draw_pos, null, bitmapColor,
                            rotation, oPos, zoomV, spriteEffect, z / 200f);
                }
                else
                {
                    // Bush effect: first the full frame is drawn at half RGB and alpha 128, one z
                    // step behind. Then the frame minus its bottom bush_depth rows is drawn over
                    // it at full colour.
                    Color halfColor = new Color(bitmapColor.R/2, bitmapColor.G/2, bitmapColor.B/2, 128);
                    Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, halfColor, rotation, oPos, zoomV, spriteEffect, (z - 1) / 200f);
                    
                    // src_rect is a struct field, so it is cropped only for the second draw and
                    // restored right after; returning between the two lines would leave it
                    // cropped.
                    src_rect.Height -= bush_depth; //use the sprites height without
                    //And draw a smaller version
                    Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, bitmapColor, rotation, oPos, zoomV, spriteEffect, z / 200f);
                    src_rect.Height += bush_depth; //And add back in the rest later
                }

            }
                
        }

        /// <summary>
        /// Draws sprites with the same bush logic as Draw, but every layer uses z alone.
        /// </summary>
        public virtual void DrawAdditive(int shake)
        {
            this.createPos(x + shake, y, rotation);
            if (bush_depth == 0)
            {
                if (src_rect.Width != 0 && src_rect.Height != 0)
                    Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, bitmapColor, rotation, oPos, zoomV, spriteEffect, z / 200f);
                else
                    Globals.SpriteBatch.Draw(bitmap, draw_pos, null, bitmapColor,
                        rotation, oPos, zoomV, spriteEffect, z / 200f);
            }
            else
            {
                Color halfColor = new Color(bitmapColor.R/2, bitmapColor.G/2, bitmapColor.B/2, 128);
                Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, halfColor, rotation, oPos, zoomV, spriteEffect, (z - 1) / 200f);

                src_rect.Height -= bush_depth; //use the sprites height without
                //And draw a smaller version
                Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, bitmapColor, rotation, oPos, zoomV, spriteEffect, z / 200f);
                src_rect.Height += bush_depth; //And add back in the rest later
            }
        }

        /// <summary>
        /// Sets draw_pos. At zero angle it is the given point; otherwise it is shifted by the gap
        /// between oPos.Y and half the frame height, turned by the angle. For height 96, oPos.Y 96
        /// and 90 degrees the gap is 48, giving (x2 - 48, y2 - 48).
        /// </summary>
        protected void createPos(float x2, float y2, float angleInRadians)
        {
            if (angleInRadians == 0)
            {
                draw_pos.X = x2;
                draw_pos.Y = y2;
                return;
            }

            // Here we use some trig to determine the draw position
            draw_pos.X = x2 - (oPos.Y - height / 2) * (float)Math.Sin(angleInRadians);
            draw_pos.Y = y2 - (oPos.Y - height / 2) * (float)(1.0 - Math.Cos(angleInRadians));
        }

        /// <summary>
        /// Ignores oPos and uses a fixed origin of half the frame width minus 16 across and the
        /// frame height minus 32 down, with the caller's colour and a layer of zzz/200; the mirror
        /// field picks the flip.
        /// </summary>
        public virtual void DrawInstant(Vector2 position, int zzz, Color c)
        {
            if (bitmap == null)
                return;

            Vector2 oPos2 = new Vector2(src_rect.Width / 2 - 16, src_rect.Height - 32);
            Globals.SpriteBatch.Draw(bitmap, position, src_rect, c
                        , rotation, oPos2, zoomV, mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None, zzz / 200f);       
        }

        /// <summary>
        /// Draws a copy at another position with its own rotation and alpha while keeping the
        /// sprite's RGB; like Draw, the layer uses the y of the given position.
        /// </summary>
        public virtual void DrawClone(Vector2 position, float rotation, byte alpha)
        {
            if (bitmap == null)
                return;

            float layer = (z + position.Y / (float)Globals.Device.PresentationParameters.BackBufferHeight) / 200f;

            this.createPos(position.X, position.Y, rotation);
            Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, new Color((int)bitmapColor.R, (int)bitmapColor.G, (int)bitmapColor.B, alpha)
                        , rotation, oPos, zoomV, spriteEffect, layer);
        }

        /// <summary>
        /// The DrawAt overloads draw at a given position without changing x, y or angle. They
        /// differ only in which of alpha, mirror, colour, scale and layer the caller supplies, and
        /// each does nothing when there is no texture.
        /// </summary>
        public virtual void DrawAt(Vector2 position, float rotation, byte alpha) {
            if (bitmap == null)
                return;

            createPos(position.X, position.Y, rotation);
            Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, new Color((int)bitmapColor.R, (int)bitmapColor.G, (int)bitmapColor.B, alpha)
                        , rotation, oPos, zoomV, spriteEffect, z / 200f);
        }

        public virtual void DrawAt(Vector2 position, float rotation, byte alpha, bool mirror)
        {
            if (bitmap == null)
                return;

            createPos(position.X, position.Y, rotation);
            Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, new Color((int)bitmapColor.R, (int)bitmapColor.G, (int)bitmapColor.B, alpha)
                        , rotation, oPos, zoomV, mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None, z / 200f);
        }

        public virtual void DrawAt(Vector2 position, float rotation, bool mirror, Color color)
        {
            if (bitmap == null)
                return;

            createPos(position.X, position.Y, rotation);
            Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, color
                        , rotation, oPos, zoomV, mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None, z / 200f);
        }

        /// <summary>
        /// The single float scale replaces zoomV, so zoom_x and zoom_y have no effect here.
        /// </summary>
        public virtual void DrawAt(Vector2 position, float rotation, bool mirror, Color color, float scale)
        {
            if (bitmap == null)
                return;

            createPos(position.X, position.Y, rotation);
            Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, color
                        , rotation, oPos, scale, mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None, z / 200f);
        }

        public virtual void DrawAt(Vector2 position, float rotation, bool mirror, Color color, float scale, float layer)
        {
            if (bitmap == null)
                return;

            createPos(position.X, position.Y, rotation);
            Globals.SpriteBatch.Draw(bitmap, draw_pos, src_rect, color
                        , rotation, oPos, scale, mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None, layer);
        }

        /// <summary>
        /// Converts the integer degree angle to radians, so angle 180 gives about 3.1416.
        /// </summary>
        public float rotation
        {
            get { return angle / 180f * 3.14159265359f; }
        }

    }
}
