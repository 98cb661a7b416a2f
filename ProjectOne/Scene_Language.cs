/*
 * Lets the player choose a preferred language from a centered list, with a title window above it
 * and a window below naming the highlighted language. Accepting a different language saves it,
 * reloads the font and vocabulary dictionary, drops the cached pause menu, and pops the scene; the
 * game restarts if the scene underneath is an extra or map scene. When opened during loading,
 * accept always applies the choice and back quits the application. Creating the window sets the
 * input touch-override flag, and accept or a normal back clears it.
 */
using System;
using Microsoft.Xna.Framework;
using RPG;

namespace ProjectOne
{
    class Scene_Language : Scene_Base
    {
        private Window_Language language_window;
        private Window_Help top_help_window;
        private Window_Help bot_help_window;
        /// <summary>
        /// Set when the scene opens during loading. It changes how both accept and back behave.
        /// </summary>
        bool from_loading;

        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        public Scene_Language(bool from_loading) {
            this.from_loading = from_loading;
            this.start();
        }

        public override void start()
        {
            create_language_window();
            post_start();
        }

        public override void post_start()
        {
        }

        public override void pre_terminate()
        {
            close_command_window();
        }

        public override void terminate()
        {
            dispose_command_window();
            base.terminate();
        }
        
        protected override void returnScene()
        {
            // While loading, back quits the game rather than returning to a previous scene.
            if (from_loading)
            {
                ApplicationUtilities.ExitGame();
                return;
            }
            Globals.Sound.play_cancel();
            Globals.Input.override_touch_system = false;
            Globals.scene_stack_pop_last();
        }

        public override void Update()
        {            
            update_menu_background();
            language_window.Update();

            update_return_scene();

            // The language name below the list changes only when the highlight moves. Window
            // indexes start at 0 and language numbers at 1, so index 0 means language 1.
            if (language_window.changed)
            {
                this.bot_help_window.set_text(Preferences.index_to_language_full_name(language_window.index+1), 1);
                language_window.changed = false;
            }

            if (Globals.Input.click(Command.ACCEPT) ||
                Globals.Input.delayedAccept)
            {
                Globals.Sound.play_decision();
                int currentLang = Preferences.instance.favored_language;
                int newLang = language_window.index + 1;
                // During loading the choice is applied even when it matches the saved language.
                if (newLang != currentLang || from_loading)
                {
                    Preferences.instance.favored_language = newLang;
                    Preferences.Save();
                    Vocab.lang = Preferences.active_language_string;
                    Globals.LoadFont();
                    // The cached pause menu is disposed and cleared so no window built with the
                    // old language text is kept.
                    if (Scene_Base.window_pausemenu != null) { Scene_Base.window_pausemenu.Dispose(); }
                    Scene_Base.window_pausemenu = null;
                    // The dictionary path is Data/Vocab_ followed by the active language string.
                    Vocab.vocab_dictionary = Cache.LoadDictionary(string.Format("Data/Vocab_{0}", Vocab.lang));
                }
                Globals.scene_stack_pop_last();
                Globals.Input.override_touch_system = false;
                // After the pop, Globals.scene is the scene underneath. A restart happens only if
                // the language really changed and that scene is an extra or map scene.
                if (newLang != currentLang)
                {
                    if (Globals.scene is Scene_Extra || Globals.scene is Scene_Map)
                    {
                        ApplicationUtilities.restart_game();
                    }
                }
            }
        }

        //----------------------------------------------------------------------
        // ● confirm_player_location
        //----------------------------------------------------------------------
        public void confirm_player_location()
        {
            // A start map id of 0 means no start location is set, so this throws.
            if (Globals.data_system.start_map_id == 0)
            {
                throw new Exception("Player start location not set.");
            }
        }

        //----------------------------------------------------------------------
        // ● Update menu background
        //----------------------------------------------------------------------
        public void update_menu_background()
        {
        }

        //----------------------------------------------------------------------
        // ● create_language_window
        //----------------------------------------------------------------------
        public void create_language_window()
        {
            language_window = new Window_Language();
            language_window.center();
            language_window.openness = 255;
            // A stored language of 0 or less highlights the first entry.
            if (Preferences.instance.favored_language > 0) { language_window.index = Preferences.instance.favored_language - 1; }
            else { language_window.index = 0; }

            Rectangle rect = language_window.rectangle;
            // Both help windows are 56 tall and as wide as the list, one above it and one below.
            // For example, a list at Y 100 puts the top window at Y 44.
            top_help_window = new Window_Help
            (
                new Rectangle
                (
                    rect.X,
                    rect.Y - 56,
                    rect.Width,
                    56
                )
            );
            top_help_window.openness = 255;
            top_help_window.set_text(Vocab.language, 1);
            bot_help_window = new Window_Help(new Rectangle(rect.X, rect.Bottom, rect.Width, 56));
            bot_help_window.openness = 255; bot_help_window.set_text(Preferences.index_to_language_full_name(language_window.index + 1), 1);
            // The touch override stays on until accept or back clears it.
            Globals.Input.override_touch_system = true;
        }

        //----------------------------------------------------------------------
        // ● dispose_command_window
        //----------------------------------------------------------------------
        public void dispose_command_window()
        {
            language_window.Dispose();
        }

        //----------------------------------------------------------------------
        // ● open_command_window
        //----------------------------------------------------------------------
        public void open_command_window()
        {
            language_window.open();
        }

        //----------------------------------------------------------------------
        // ● close_command_window
        //----------------------------------------------------------------------
        public void close_command_window()
        {
            language_window.close();
        }

        //----------------------------------------------------------------------
        // ● command_to_title
        //----------------------------------------------------------------------
        public override void command_to_title()
        {
            // Music, ambient sound and music effects fade over 800 before this scene is popped and
            // bloom is turned back on.
            RPG.BGM.fade(800);
            RPG.BGS.fade(800);
            RPG.ME.fade(800);
            Globals.scene_stack_pop_last();
            Globals.bloom.Visible = true;
            close_command_window();
        }

        //----------------------------------------------------------------------
        // ● command_cancel
        //----------------------------------------------------------------------
        public void command_cancel()
        {
            Globals.Sound.play_decision();
            // The touch override is cleared here because command_to_title does not clear it.
            Globals.Input.override_touch_system = false;
            command_to_title();
        }

        /// <summary>
        /// Left empty, so this scene draws no background texture.
        /// </summary>
        protected override void DrawBackTex()
        {
        }
    }
}
