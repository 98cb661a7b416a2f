using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// Loads what depends on the chosen language (the dictionaries and the font) once per start
    /// or restart, then opens the title; while no language is chosen yet (the first start) the language is chosen first.
    /// </summary>
    class Scene_Loading : Scene_Base
    {
        public static bool game_loaded;

        public override Screen_Type screen_type { get { return Screen_Type.FullScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        public override void start()
        {
            image = Cache.System("Loading");
        }

        protected override void returnScene()
        {
        }

        public override void Update()
        {
            // No language chosen yet, so the language scene is pushed over this one. Update runs
            // again once it pops with a language set.
            if (Preferences.instance.favored_language == 0)
            {
                Globals.scene_stack_push(new Scene_Language(true));
                return;
            }
            // game_loaded is static: only the first pass loads the dictionaries and the font,
            // while the title is pushed on every pass.
            if (!game_loaded)
            {
                Vocab.lang = Preferences.active_language_string;
                Globals.LoadDictionaries();
                Globals.LoadFont(true);
                game_loaded = true;
                ApplicationUtilities.NotifyDataLoaded();
            }
            // The stack is cleared so the title is the only scene left.
            Globals.clear_stack();
            Globals.scene_stack_push(new Scene_Title(true, Globals.IsTrial));
        }

        public override void draw()
        {
            Globals.SpriteBatchBegin(DrawContext.Menu, SpriteSortMode.Deferred);
            // The image is stretched over 544x416, the same area the menu windows fill.
            Globals.SpriteBatch.Draw(image, new Rectangle(0, 0, 544, 416), Color.White);
            Globals.SpriteBatch.End();
        }
    }
}
