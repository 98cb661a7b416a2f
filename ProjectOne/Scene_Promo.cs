/*
 * Shows a gallery of 31 promo images, each scaled down to fit the render area and centred, with a
 * numbered command window for picking one. When the selection changes, every image except the one
 * being left is parked off-screen at opacity 0. Update then fades the chosen image in by 5 per
 * frame while sliding it to the centre, from the right for a higher number or the left for a lower
 * one, pushing the old image out the other side, and keeps the window inactive until the fade
 * ends. The base window list, pause menu and slide transitions are not used here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using RPG;

namespace ProjectOne
{
    class Scene_Promo : Scene_Base
    {
        private List<Sprite> promo_pictures;
        private const int max_promo_pics = 31;
        private const string sf = "Promo/Promo {0}";
        private List<string> commands;
        private Window_Command command_window;

        int last_index = 0;
        protected override void returnScene()
        {
            command_to_title();
        }
        public override Screen_Type screen_type
        {
            get { return Screen_Type.MenuScreen; }
        }
        public override Scene_Type scene_type
        {
            get { return Scene_Type.Menu; }
        }
        public Scene_Promo()
        {
            start();
            Globals.bloom.Enabled = false;
            Globals.bloom.Visible = false;
        }

        public override void start()
        {
            // base.start is not called, so the base slide-in never runs; a global transition of
            // 120 is requested instead.
            Globals.Graphics.transition(120);
            commands = new List<string>();
            // Must come after the list is created, since create_promo_graphic adds one label per
            // image to commands.
            create_promo_graphic();
            command_window = new Window_Command(544, commands.ToArray(), Math.Min(9, max_promo_pics), 1, 24);
            command_window.index = 0;
            // Marking it changed makes the first Update hide every image except image 0, which
            // stays centred because last_index is also 0.
            command_window.changed = true;
        }
        public override void terminate()
        {
            command_window.Dispose();
            dispose_promo_graphic();
            base.terminate();
        }

        public override void Update()
        {
            command_window.Update();
            if (command_window.changed)
            {
                update_selected();
                command_window.changed = false;
            }
            // Opacity runs from 0 to 255 in 51 steps of 5, so this test ends the fade exactly;
            // meanwhile the outgoing image loses the same 5 per frame.
            if (promo_pictures[command_window.index].opacity != 255)
            {
                command_window.active = false;
                promo_pictures[command_window.index].opacity += 5;
                promo_pictures[last_index].opacity -= 5;
                Sprite sprite = promo_pictures[command_window.index];
                float origZoom = calc_zoom(sprite);
                // origGap is the horizontal space left empty by the scaled image, and norm, half
                // of it, is its centred x.
                int origGap = (int)(Globals.renderSize.X - sprite.width * origZoom);
                int norm = origGap / 2;
                float factor = promo_pictures[command_window.index].opacity / 255f;
                if (last_index > command_window.index)
                {
                    sprite.x = (int)MathHelper.Lerp( ( -Globals.renderSize.X + origGap / 2 ), norm, factor );
                    Sprite last = promo_pictures[last_index];
                    float zoom = calc_zoom( last );
                    int gap = (int)( Globals.renderSize.X - last.width * zoom );
                    // The outgoing image is kept to the right of the incoming one: incoming x plus
                    // its scaled width plus both half gaps, so the two centred positions stay one
                    // render width apart.
                    last.x = ( int )(sprite.x + sprite.width*origZoom + origGap/2 + gap/2);
                }else
                {
                    sprite.x = (int)MathHelper.Lerp( ( Globals.renderSize.X + origGap / 2 ), norm, factor );
                    Sprite last = promo_pictures[last_index];
                    float zoom = calc_zoom( last );
                    int gap = (int)( Globals.renderSize.X - last.width * zoom );
                    last.x = ( int )(sprite.x - origGap/2 - last.width*zoom - gap/2);
                }
                
            }else
            {
                // Once the fade is done, the current index becomes the one to slide out next time,
                // and input is accepted again.
                last_index = command_window.index;
                command_window.active = true;
            }
            update_return_scene();
        }

        /// <summary>
        /// Uniform scale that fits the image in the render area without enlarging it: a 1000×500
        /// image in an 800×600 area gives min(1, 0.8, 1.2) = 0.8.
        /// </summary>
        float calc_zoom(Sprite sprite)
        {
            return Math.Min(1f, Math.Min((float)Globals.renderSize.X/sprite.width, (float)Globals.renderSize.Y/sprite.height));
        }

        void next_picture()
        {
            // Wraps to 0 after the last image: index 30 gives (31 + 31) % 31 = 0.
            command_window.index = ((command_window.index + 1) + max_promo_pics)%max_promo_pics;
        }

        private void update_selected()
        {
            for (int i = 0; i < max_promo_pics; i++)
            {
                // The image being left keeps its place and opacity so Update can slide it out.
                if (last_index != i)
                {
                    Sprite sprite = promo_pictures[i];
                    float zoom = calc_zoom(sprite);
                    int origGap = (int)(Globals.renderSize.X - sprite.width * zoom);
                    sprite.x = ( int )( -sprite.width * zoom - origGap );
                    sprite.opacity = 0;
                }
            }
        }
        public override void perform_transition()
        {
         
        }
        public void create_promo_graphic()
        {
            promo_pictures = new List<Sprite>();
            for (int i = 0; i < max_promo_pics; i++)
            {
                Sprite sprite = new Sprite();
                // Images are loaded as "Promo/Promo 1" to "Promo/Promo 31"; dispose_promo_graphic
                // releases them under the same names.
                sprite.bitmap = Cache.System(string.Format(sf, i+1));

                float zoom = calc_zoom(sprite);
                commands.Add(string.Format("{0}", i+1));
                sprite.zoom_x = sprite.zoom_y = zoom*100;
                sprite.x = (int)( ( Globals.renderSize.X - sprite.width * zoom ) / 2f );
                sprite.y = (int)( ( Globals.renderSize.Y - sprite.height * zoom ) / 2f );
                sprite.update();
                promo_pictures.Add(sprite);
            }
        }

        public void dispose_promo_graphic()
        {
            for (int i = 0; i < max_promo_pics; i++)
            {
                promo_pictures[i].dispose();
                Cache.ReleaseSystem(string.Format(sf, i+1));
            }
            promo_pictures.Clear();
        }
        public override void post_draw()
        {
            // The images are drawn in one batch and the command window in a later one, so the
            // window is on top; base.post_draw is not called, so no background snapshot is drawn.
            Globals.SpriteBatchBegin(DrawContext.Map, SpriteSortMode.Deferred);
            foreach(Sprite sprite in promo_pictures)
            {
                sprite.Draw(0);
            }
            Globals.SpriteBatch.End();
            Globals.SpriteBatchBegin(DrawContext.Menu, SpriteSortMode.Deferred);
            command_window.Draw();
            Globals.SpriteBatch.End();
        }
        public override void post_start()
        {
        }
        public override void pre_terminate()
        {
        }

    }
}
