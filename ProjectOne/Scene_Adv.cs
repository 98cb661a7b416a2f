/*
 * Shows a full-screen purchase image under a two-choice menu, "buy now" and "maybe later". The
 * second choice stays disabled and shows a seconds countdown until the timer runs out, then gets
 * its real label and becomes selectable. Either choice only sets ready_to_close; the next Update
 * pops the scene off the scene stack, and post_draw draws nothing from then on. The image is taken
 * from the cache when the scene starts and released in terminate under the same name, kept in
 * texname.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using RPG;

namespace ProjectOne
{
    class Scene_Adv : Scene_Base
    {
        private const int max_timer_seconds = 5;

        /// <summary>
        /// Set by each constructor, so it refers to the most recently built instance.
        /// </summary>
        private static Scene_Adv _instance;
        public static Scene_Adv instance
        {
            get { return _instance; }
        }
        /// <summary>
        /// Countdown in frames: 5 seconds times the frame rate, for example 300 at 60 frames per
        /// second.
        /// </summary>
        private int timer = max_timer_seconds * Globals.Graphics.frame_rate;
        private bool _isPromoTime;
        private Window_Action menu_window;
        private string texname = "";
        private bool ready_to_close;
        private Texture2D tex;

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
        public Scene_Adv(bool isPromoTime)
        {
            _instance = this;
            _isPromoTime = isPromoTime;
            start();
            Globals.bloom.Enabled = false;
            Globals.bloom.Visible = false;
        }

        public override void start()
        {
            base.start();
            var commands = new[]
                           {
                               Vocab.buy_now, Vocab.maybe_later,
                           };
            var actions = new[]
                          {
                              new Action( buy_now ), new Action( maybe_later ),
                          };

            menu_window = new Window_Action(544, commands, actions, actions.Length, 1, 24);
            menu_window.padding = 1;
            // Choice 1 starts disabled; Update enables it once the timer reaches zero.
            menu_window.enabledChoices[1] = false;
            menu_window.setXY(0, 374);
            menu_window.rectangle.Height = 197 - 155;
            menu_window.visible = false;
            create_graphic();
        }

        public override void terminate()
        {
            dispose_graphic();
            base.terminate();
           
        }

        public void create_graphic()
        {
            // In promo mode a language-specific image is tried first; an empty Name on the loaded
            // texture is taken as not found, and the generic image is used instead.
            if (_isPromoTime)
            {
                texname = string.Format( "Promo/BuyFull_{0}", Vocab.language_abbrev);
                tex = Cache.System( texname );
                if (tex.Name == "")
                {
                    tex = Cache.System("Promo/BuyFull");
                    texname = "Promo/BuyFull";
                }
            }else
            {
                tex = Cache.System( "Promo/BuyFull" );
                texname = "Promo/BuyFull";
            }
        }
        public void dispose_graphic()
        {
            tex.Dispose();
            // texname always holds the name the texture was loaded under, so this releases the
            // same cache entry that create_graphic took.
            Cache.ReleaseSystem(texname);
        }
        private void buy_now()
        {
            close();
            ApplicationUtilities.open_buy_screen();
        }

        private void maybe_later()
        {
            close();
        }

        public override void Update()
        {
            base.Update();
            // The window appears once more than 0.3 s have passed: at 60 fps, 5 - timer/60 > 0.3
            // means timer < 282, which is first true on the 20th Update.
            if((5f - timer/(float)(Globals.Graphics.frame_rate)) > 0.3f && !menu_window.visible)
            {
                menu_window.active = true;
                menu_window.visible = true;
            }
            menu_window.Update();
            if (timer <= 0)
            {
                menu_window.commands[1] = Vocab.maybe_later;
                menu_window.enabledChoices[1] = true;
            }else
            {
                timer--;
                // The label is the seconds left, rounded up: at 60 fps timer 299 shows 5, timer 60
                // shows 2 and timer 0 shows 1 on the last counting frame.
                menu_window.commands[1] = ((1+timer / Globals.Graphics.frame_rate)).ToString();
            }
            
            if (ready_to_close)
            {
                Globals.scene_stack_pop_last();
            }
        }

        public override void post_draw()
        {
            // Skips all drawing once a choice has been made.
            if (ready_to_close)return;

            base.post_draw();
            Globals.SpriteBatchBegin( DrawContext.Menu, SpriteSortMode.Deferred );
            Globals.SpriteBatch.Draw( tex, Vector2.Zero, Color.White );
            Globals.SpriteBatch.End();
            
            // Drawing the windows again after the image keeps the menu above the purchase image.
            DrawWindows();
        }

        public override void post_start()
        {
            base.post_start();
        }

        public override void pre_terminate()
        {
            base.pre_terminate();
        }

        public void close()
        {
            ready_to_close = true;
        }
    }
}
