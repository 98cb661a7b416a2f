/*
 * Mirrors one Game_Picture. Each update reloads the bitmap when the name differs from the cached
 * one and hides the sprite when the name is empty. Otherwise it copies origin, position, depth,
 * zoom, opacity, blend, angle and tone from the picture.
 */
namespace ProjectOne
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using RPG;

    internal class Sprite_Picture : Sprite
    {
        private Game_Picture picture;
        private Color tone;
        private string picture_name;

        public Sprite_Picture(Rectangle viewport, Game_Picture picture)
        {
            base.initialize(viewport);
            this.picture = picture;
            this.update();
        }

        public override void dispose()
        {
            base.dispose();
        }

        public override void update()
        {
            base.update();
            if (this.picture_name != this.picture.name)
            {
                // The cached name is the localized one; an empty result leaves the previous bitmap
                // in place, but the sprite is hidden below.
                this.picture_name = Vocab.localize(this.picture.name);
                if (this.picture_name != "")
                {
                    base.bitmap = Cache.Picture(this.picture_name);
                }
            }
            if (this.picture_name == "")
            {
                this.visible = false;
            }
            else
            {
                this.visible = true;
                // Origin 0 anchors the picture at its top-left; any other value anchors it at the
                // bitmap centre.
                if (this.picture.origin == 0)
                {
                    this.oPos = Vector2.Zero;
                }
                else
                {
                    this.oPos.X = base.bitmap.Width / 2;
                    this.oPos.Y = base.bitmap.Height / 2;
                }
                this.x = (int) this.picture.x;
                this.y = (int) this.picture.y;
                // The picture number raises depth above 171, so higher-numbered pictures draw over
                // lower ones.
                this.z = 0xab + this.picture.number;
                this.zoom_x = this.picture.zoom_x;
                this.zoom_y = this.picture.zoom_y;
                if (this.opacity != ((byte) this.picture.opacity))
                {
                    this.opacity = (byte) this.picture.opacity;
                }
                this.blend_type = this.picture.blend_type;
                this.angle = (int) this.picture.angle;
                this.tone = this.picture.tone;
            }
        }

        internal void center()
        {
            if (base.bitmap != null)
            {
                // Uses integer division, so a 101x51 bitmap gets origin (50, 25).
                this.oPos = new Vector2((float) (base.bitmap.Width / 2), (float) (base.bitmap.Height / 2));
            }
        }
    }
}
