/*
 * Drives one battle sprite from its Game_Battler each frame. update copies the battler's screen
 * position, reloads the bitmap when name or hue changes, turns the battler's one-shot flags into a
 * timed effect, then advances that effect by one frame. The sprite consumes white_flash, blink,
 * collapse and animation_id by clearing them on the battler after reading, so each request fires
 * once. Only one effect runs at a time: effect_type and effect_duration are shared by
 * setup_new_effect and every update_ handler, and a later check in setup_new_effect replaces an
 * earlier one set in the same frame.
 */
namespace ProjectOne {
    using RPG;
    using System;
    using System.Runtime.CompilerServices;
    using Microsoft.Xna.Framework;

    internal class Sprite_Battler : Sprite_Base
    {
        /// <summary>
        /// Effect codes stored in effect_type; 0 means no effect, and update_effect matches no case
        /// for it.
        /// </summary>
        public const int WHITEN = 1;
        public const int BLINK = 2;
        public const int APPEAR = 3;
        public const int DISAPPEAR = 4;
        public const int COLLAPSE = 5;
        public Game_Battler battler;
        private bool battler_visible;
        private int effect_type;
        private int effect_duration;
        private string battler_name;
        private int battler_hue;
        private int width;
        private int height;

        public Sprite_Battler(Rectangle viewport)
        {
            this.initialize(viewport, null);
        }

        public Sprite_Battler(Rectangle viewport, Game_Battler battler)
        {
            this.initialize(viewport, battler);
        }

        public void initialize(Rectangle viewport, Game_Battler battler)
        {
            base.initialize(viewport);
            this.battler = battler;
            this.battler_visible = false;
            this.effect_type = 0;
            this.effect_duration = 0;
        }

        public override void update()
        {
            base.update();
            if (this.battler == null)
            {
                base.bitmap = null;
            }
            else
            {
                if (this.battler.use_sprite)
                {
                    this.x = this.battler.screen_x;
                    this.y = this.battler.screen_y;
                    // Depth grows with screen y, so lower battlers draw over higher ones: y 208
                    // gives 208/416*50 + 50 = 75, and y 416 gives 100.
                    this.z = ((int) ((this.y / 416f) * 50f)) + 50;
                    this.update_battler_bitmap();
                }
                this.setup_new_effect();
                this.update_effect();
                this.bitmapColor = Color.White;
            }
        }

        public void update_battler_bitmap()
        {
            // The cached name and hue start as null and 0, so the first update loads the bitmap
            // unless the battler also has those values; after that, only a change reloads it.
            if ((this.battler.battler_name != this.battler_name) || (this.battler.battler_hue != this.battler_hue))
            {
                this.battler_name = this.battler.battler_name;
                this.battler_hue = this.battler.battler_hue;
                base.bitmap = Cache.Battler(this.battler_name, this.battler_hue);
                this.width = base.bitmap.Width;
                this.height = base.bitmap.Height;
                // Origin at bottom centre, so screen_x and screen_y place the battler's feet.
                this.oPos.X = this.width / 2;
                this.oPos.Y = this.height;
                // Checked only when the bitmap loads: a dead or hidden battler gets opacity 0
                // here.
                if (this.battler.dead || this.battler.hidden)
                {
                    base.opacity = 0;
                }
            }
        }

        public void setup_new_effect()
        {
            // Durations are in frames: whiten 16, blink 20, appear 16, disappear 32, collapse 48.
            // Checks run in this order, so when several match in one frame the last one decides
            // effect_type, with collapse winning over the rest.
            if (this.battler.white_flash)
            {
                this.effect_type = WHITEN;
                this.effect_duration = 0x10;
                this.battler.white_flash = false;
            }
            if (this.battler.blink)
            {
                this.effect_type = BLINK;
                this.effect_duration = 20;
                this.battler.blink = false;
            }
            // battler_visible starts false, so the first update where the battler exists starts a
            // fade-in; setting it true keeps this from repeating.
            if (!this.battler_visible && this.battler.exist)
            {
                this.effect_type = APPEAR;
                this.effect_duration = 0x10;
                this.battler_visible = true;
            }
            if (this.battler_visible && this.battler.hidden)
            {
                this.effect_type = DISAPPEAR;
                this.effect_duration = 0x20;
                this.battler_visible = false;
            }
            // Collapse also clears battler_visible, so DISAPPEAR is not started for this battler
            // while it stays hidden.
            if (this.battler.collapse)
            {
                this.effect_type = COLLAPSE;
                this.effect_duration = 0x30;
                this.battler.collapse = false;
                this.battler_visible = false;
            }
            // animation_id is 1-based with 0 meaning none, so id 3 selects data_animations[2]; it
            // is reset to 0 so the animation starts only once.
            if (this.battler.animation_id != 0)
            {
                base.animation = Globals.data_animations[this.battler.animation_id - 1];
                base.mirror = this.battler.animation_mirror;
                base.start_animation(base.animation, base.mirror);
                this.battler.animation_id = 0;
            }
        }

        public void update_effect()
        {
            // Duration is decremented before the handler runs, so a 16-frame effect shows values
            // 15 down to 0 and then stops.
            if (this.effect_duration > 0)
            {
                this.effect_duration--;
                switch (this.effect_type)
                {
                    case WHITEN:
                        this.update_whiten();
                        break;

                    case BLINK:
                        this.update_blink();
                        break;

                    case APPEAR:
                        this.update_appear();
                        break;

                    case DISAPPEAR:
                        this.update_disappear();
                        break;

                    case COLLAPSE:
                        this.update_collapse();
                        break;
                }
            }
        }

        public void update_whiten()
        {
            base.blend_type = 0;
            // Alpha falls by 10 per frame from 128: duration 15 gives 128 - 1*10 = 118, and
            // duration 4 gives 8.
            this.bitmapColor = new Color(0xff, 0xff, 0xff, 0x80 - ((0x10 - this.effect_duration) * 10));
            base.opacity = 0xff;
        }

        public void update_blink()
        {
            base.blend_type = 0;
            this.bitmapColor = new Color(0, 0, 0, 0);
            base.opacity = 0xff;
            // Visible when duration mod 10 is below 5: over 19..0 the sprite is hidden for 19–15
            // and 9–5 and shown for 14–10 and 4–0, so it ends visible.
            base.visible = (this.effect_duration % 10) < 5;
        }

        public void update_appear()
        {
            base.blend_type = 0;
            this.bitmapColor = new Color(0, 0, 0, 0);
            // Fades in by 16 opacity per frame: duration 15 gives 16, and duration 0 gives 256,
            // which is clamped to 255 before the byte cast.
            base.opacity = (byte) Math.Min(0xff, (0x10 - this.effect_duration) * 0x10);
        }

        public void update_disappear()
        {
            base.blend_type = 0;
            this.bitmapColor = new Color(0, 0, 0, 0);
            // Fades out by 10 per frame from 256: duration 31 gives 246 and duration 7 gives 6;
            // from duration 6 down the value is negative and is clamped to 0.
            base.opacity = (byte) Math.Max(0, 0x100 - ((0x20 - this.effect_duration) * 10));
        }

        public void update_collapse()
        {
            base.blend_type = 1;
            this.bitmapColor = new Color(0xff, 0x80, 0x80, 0x80);
            // Fades out by 6 per frame: duration 47 gives 250 and duration 6 gives 4, while
            // duration 5 and below clamp to 0. Blend type 1 and the reddish colour apply for the
            // whole collapse.
            base.opacity = (byte) Math.Max(0, 0x100 - ((0x30 - this.effect_duration) * 6));
        }
    }
}
