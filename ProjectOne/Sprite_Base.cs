/*
 * Adds two timed effects on top of Sprite: a frame animation drawn through up to 15 child sprites,
 * and a fading colour flash overlay. start_animation loads the animation's two textures, creates
 * hidden children and fixes the anchor point animation_ox/oy once. update then counts
 * animation_duration down on every call and advances a frame on every fourth call. On each frame
 * step the children are placed from the frame's cell table and the timings for that frame play
 * sounds and start flashes. When the count reaches zero the animation is disposed, so isAnimation
 * turns false; Draw draws the children, then the sprite, then the flash texture.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;
using Color = Microsoft.Xna.Framework.Color;

namespace ProjectOne
{
    /// <summary>
    /// Class that can move and have animations. Allows you to easily 
    /// work with Jobs and such
    /// </summary>
    class Sprite_Base : Sprite
    {
        /// <summary>
        /// animation_duration counts the update calls left and starts at frame_max*4+1.
        /// </summary>
        internal Animation animation;
        private bool animation_mirror;
        private Texture2D animation_bitmap1;
        private Texture2D animation_bitmap2;
        private Texture2D flashTex;
        private bool flashDrawing = false;        
        private Color flash_color;
        private int flash_duration;
        private int animation_ox;
        private int animation_oy;
        private int animation_duration;
        /// <summary>
        /// One child sprite per cell slot; null when no animation is running.
        /// </summary>
        protected List<Sprite> animation_sprites;
        /// <summary>
        /// When false, start_animation creates no children; both initialize overloads set it true.
        /// </summary>
        private bool use_sprite = true;


        public Sprite_Base() {
            this.initialize();
        }
        public Sprite_Base(Rectangle viewport) {
            this.initialize(viewport);
        }

        public override void initialize()
        {
            base.initialize();
            use_sprite = true;
            animation_duration = 0;
        }

        public override void initialize(Rectangle viewport)
        {
            base.initialize(viewport);
            use_sprite = true;
            animation_duration = 0;
        }

        public override void dispose()
        {
            flashTex = null;
            base.dispose();
            dispose_animation();
        }

        public override void update()
        {
            base.update();
            if (animation != null)
            {
                // Decrement first, then test. With frame_max 3 the count starts at 13, so frames
                // 0, 1 and 2 are set at counts 12, 8 and 4, and the animation is disposed at 0.
                if (--this.animation_duration % 4 == 0)
                {
                    update_animation();
                }
            }
            else
            {
                // Without an animation the flash fades on every update; during one it fades only
                // on frame steps inside update_animation, which is four times slower.
                update_flash();
            }
        }

        public virtual bool isAnimation {
            get {
                return (animation != null);
            }
        }

        public void start_animation(Animation animation)
        {
            this.start_animation(animation, false);
        }

        public void start_animation(Animation animation, bool mirror)     
        {
            // Any running animation is cleared first, so passing null just stops the current one.
            dispose_animation();
            this.animation = animation;
            if (this.animation == null)
                return;

            this.animation_mirror = mirror;
            this.animation_duration = animation.frame_max * 4 + 1;
            load_animation_bitmap();
            this.animation_sprites = new List<Sprite>();
            if (use_sprite)
            {            
                // A fixed pool of 15 hidden children, matching the 15 slots read by
                // animation_set_sprites.
                for (int i = 0; i < 15; i++)
                {
                    Sprite sprite = new Sprite(viewport);
                    sprite.visible = false;
                    this.animation_sprites.Add(sprite);                   
                }
            }

            // Position 3 outside battle anchors at the viewport centre, or at the map centre when
            // the viewport has zero area. Otherwise the anchor is the frame centre, moved up by
            // half the height for position 0 and down for position 2. For x 100, oPos.X 16 and
            // width 32, animation_ox is 100. The anchor is computed only here, so later moves of
            // the sprite do not shift it.
            if (this.animation.position == 3 && !Globals.game_temp.in_battle)
            {
                if ((this.viewport.Width * this.viewport.Height) == 0)
                {
                    this.animation_ox = Globals.mapMaxWidth / 2;
                    this.animation_oy = Globals.mapMaxHeight  / 2;
                }
                else
                {
                    this.animation_ox = this.viewport.Width / 2;
                    this.animation_oy = this.viewport.Height / 2;
                }
            }
            else {
                animation_ox = this.x - (int)oPos.X + width / 2;
                animation_oy = this.y - (int)oPos.Y + height / 2;
                if (animation.position == 0) {
                    animation_oy -= height / 2;

                } else if (animation.position == 2) {
                    animation_oy += height / 2;
                }
            }
             
        }

        public void load_animation_bitmap()
        {
            // Both textures are fetched through the cache by name and hue; animation_set_sprites
            // chooses one of them per cell.
            string animation1_name = animation.animation1_name;
            int animation1_hue = animation.animation1_hue;
            string animation2_name = animation.animation2_name;
            int animation2_hue = animation.animation2_hue;

                this.animation_bitmap1 = Cache.Animation(animation1_name, animation1_hue);
                this.animation_bitmap2 = Cache.Animation(animation2_name, animation2_hue);        
        }

        public void dispose_animation()
        {
            if (this.animation_sprites != null)
            {
                foreach (Sprite s in this.animation_sprites)
                    s.dispose();
                this.animation_sprites.Clear();
                this.animation_sprites = null;
                // animation is reset only inside the child-list check, while both textures are
                // dropped in every case.
                this.animation = null;
            }
            this.animation_bitmap1 = null;
            this.animation_bitmap2 = null;
        }

        public void update_animation()
        {
           
            if (animation_duration > 0)
            {
                // Turns the remaining count into a zero-based frame index, as traced at the update
                // method.
                int frame_index = animation.frame_max - ((animation_duration + 3) / 4);
                this.animation_set_sprites(animation.frames[frame_index]);
                // Every timing whose frame matches runs, so one frame can trigger several sounds
                // or flashes.
                foreach (Timing timing in animation.timings)
                    if (timing.frame == frame_index)
                        animation_process_timing(timing);
                update_flash();
            }
            else {
                dispose_animation();
            }
        }

        public void animation_set_sprites(Frame frame) 
        {
            // For each slot i, cell_data[i, column, 0] is read by column as cell number (-1 means
            // empty), x offset, y offset, zoom, angle, mirror flag, opacity and blend type.
            Table cell_data = frame.cell_data;
            for (int i = 0; i < 15; i++)
            {   
                // Skips slots past the child count, for example when no children were created.
                if (animation_sprites.Count >= i+1)
                {
                    Sprite sprite = animation_sprites[i];
                    if (sprite != null)
                    {
                        // Get cell number from animation
                        int cell = cell_data[i, 0, 0];

                        // Decide sprite transmission source
                        if (cell == -1)
                        {
                            sprite.visible = false;
                        }
                        else
                        {
                            // set sprite's bitmap
                            if (cell < 100)
                            {
                                // Cells below 100 use the first texture, and cells of 100 or more
                                // use the second.
                                sprite.bitmap = animation_bitmap1;
                            }
                            else
                            {
                                sprite.bitmap = animation_bitmap2;
                            }

                            // Cells are 96-pixel squares in a five-column grid, taken by cell
                            // modulo 100. Cell 107 is column 2, row 1 of the second texture, at
                            // (192, 96).
                            sprite.visible = true;

                            // Set sourc rectangle
                            sprite.src_rect = new Rectangle((cell % 5) * 192/2, (cell % 100) / 5 * 192/2, 96, 96);
                            // Set sprites coordinates
                            if (animation_mirror)
                            {
                                // Mirroring negates the x offset, turns the angle to 360 minus its
                                // value and inverts the cell's mirror flag.
                                sprite.x = animation_ox - cell_data[i, 1, 0];
                                sprite.y = animation_oy + cell_data[i, 2, 0];
                                sprite.angle = 360 - cell_data[i, 4, 0];
                                sprite.mirror = (cell_data[i, 5, 0] == 0);
                            }
                            else
                            {
                                sprite.x = animation_ox + cell_data[i, 1, 0];
                                sprite.y = animation_oy + cell_data[i, 2, 0];
                                sprite.angle = cell_data[i, 4, 0];
                                sprite.mirror = (cell_data[i, 5, 0] == 1);
                            }
                            // Outside battle each slot gets its own depth 180+i; in battle they
                            // all share 180.
                            sprite.z = Globals.game_temp.in_battle ? 180 : 180+i;
                            // Set sprites zoom and opacity
                            sprite.oPos.X = 48;
                            // Origin 48,48 is the centre of a 96-pixel cell, so children rotate
                            // and scale about their centre.
                            sprite.oPos.Y = 48;
                            // The cell zoom is doubled, so a cell zoom of 50 becomes 100, which is
                            // unscaled.
                            sprite.zoom_x = cell_data[i, 3, 0] * 2;
                            sprite.zoom_y = cell_data[i, 3, 0] * 2;
                            // Cell opacity is scaled by this sprite's opacity, so 255 at opacity
                            // 128 gives 128.
                            sprite.opacity = (byte)(cell_data[i, 6, 0] * opacity / 255.0);
                            // Set sprites blend_type
                            sprite.blend_type = cell_data[i, 7, 0];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plays the timing's sound effect first. Flash scope 1 then flashes this sprite, and scope
        /// 2 flashes the whole screen: the battle screen when the scene is Scene_Battle, otherwise
        /// the map screen with the duration doubled.
        /// </summary>
        public void animation_process_timing(Timing timing) 
        {
            if (timing.SE != null)
            {
                timing.SE.play();
            }

            switch (timing.flash_scope)
            {
                case 1:
                    this.flash(timing.flash_color.toColor(), timing.flash_duration);
                    break;
                case 2:
                    if (viewport != null)
                    {
                        if (Globals.scene != null)
                        {
                            if (Globals.scene.GetType() == typeof(Scene_Battle))
                            {
                                BattleScreenHelper.start_flash(timing.flash_color.toColor(), timing.flash_duration);
                            }
                            else
                            {
                                Globals.game_map.screen.start_flash(timing.flash_color.Clone, timing.flash_duration * 2);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The flash texture is built from the current bitmap only the first time and then reused,
        /// even if bitmap changes later.
        /// </summary>
        public void flash(Color color, int duration)
        {
            flash_color = color;

            flash_duration = duration;
            if (bitmap != null)
            {
                if(flashTex == null)
                flashTex = Cache.Flash(bitmap);
            }
        }

        /// <summary>
        /// Each step scales every channel by (d-1)/d, so the flash fades linearly to zero on the
        /// last step. Alpha 200 with duration 4 goes 150, 100, 50, 0.
        /// </summary>
        public void update_flash()
        {
            if (flash_duration >= 1)
            {
                double d = flash_duration;
                flash_color.A = (byte)(flash_color.A * (d - 1) / d);
                flash_color.R = (byte)(flash_color.R * (d - 1) / d);
                flash_color.G = (byte)(flash_color.G * (d - 1) / d);
                flash_color.B = (byte)(flash_color.B * (d - 1) / d);
                flash_duration--;
            }
        }

        /// <summary>
        /// Children are drawn first. In battle every child is drawn normally; elsewhere type 0
        /// children are drawn, type 1 children are queued for additive drawing and other types are
        /// skipped.
        /// </summary>
        public override void Draw(int shake)
        {
            if (isAnimation && animation_sprites != null)
            {
                foreach (Sprite sprite in animation_sprites)
                {
                    if (sprite.bitmap != null)
                    {
                        if (Globals.game_temp.in_battle || sprite.blend_type == 0)
                            sprite.Draw(shake);
                        else if (sprite.blend_type == 1)
                            Globals.AdditiveBlendingSpriteList.Add(sprite);
                    }
                }
            }
            base.Draw(shake);

            // The overlay reuses the draw_pos set by base.Draw, so it must follow that call; its
            // layer is raised by 0.0001 above the sprite's own.
            if (flash_duration >= 1 && flashTex != null)
            {
                float layer = (z + (float)y / (float)Globals.Device.PresentationParameters.BackBufferHeight) / 200f;
                layer += 0.0001f;
                    if (src_rect.Width != 0 && src_rect.Height != 0)
                        Globals.SpriteBatch.Draw(flashTex, draw_pos, src_rect, flash_color,
                            rotation, oPos, zoomV, spriteEffect, layer);
                    else
                        Globals.SpriteBatch.Draw(flashTex, draw_pos, null, flash_color,
                            rotation, oPos, zoomV, spriteEffect, z / 200f);
            }
        }

        /// <summary>
        /// Swaps the flash texture with the true texture
        /// </summary>
        public void flashSwapTexture()
        {
            //Call the change
            flashDrawing = !flashDrawing;

            // Swaps bitmap with flashTex and the sprite colour with flash_color, so a second call
            // swaps the textures back. The colour goes through the bitmapColor property, which
            // applies tint and opacity when read.
            Texture2D helper;
            Color helperColor = bitmapColor;
            //Reassign the big structs
            bitmapColor = flash_color;
            flash_color = helperColor;
            helper = bitmap;
            bitmap = flashTex;
            flashTex = helper;
        }
    }
}
