/*
 * Shows the loading picture full screen for a frame, then replaces itself on the scene stack with
 * Scene_Loading and starts it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The first scene: shows the loading picture for a frame so that something is on screen,
    /// then hands over to Scene_Loading.
    /// </summary>
    class Scene_Pre_Loading : Scene_Base
    {
        /// <summary>
        /// Counts Update calls.
        /// </summary>
        private int frames;

        public override Screen_Type screen_type { get { return Screen_Type.FullScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        public Scene_Pre_Loading()
        {
            start();
        }

        public override void start()
        {
            image = Cache.System("Loading");
        }

        /// <summary>
        /// Left empty: returning does nothing in this scene.
        /// </summary>
        protected override void returnScene()
        {
        }

        public override void Update()
        {
            // The first Update only counts to 1 and returns, so the picture can be drawn before
            // the second Update reaches 2 and moves on.
            if (++frames < 2)
                return;
            Globals.scene_stack_pop_last();
            Globals.scene_stack_push(new Scene_Loading());
            Globals.scene.start();
        }

        public override void draw()
        {
            Globals.SpriteBatchBegin(DrawContext.Menu, SpriteSortMode.Deferred);
            // Drawn stretched over the whole 544 by 416 screen.
            Globals.SpriteBatch.Draw(image, new Rectangle(0, 0, 544, 416), Color.White);
            Globals.SpriteBatch.End();
        }
    }
}
