/*
 * Shows a tactics window under a help window and returns to the previous scene on back. The help
 * window is handed to the tactics window both through its constructor and through its property.
 */
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    class Scene_Tactics : Scene_Base
    {
        Window_Help help_window;
        Window_Tactics tactics_window;
        public override Screen_Type screen_type
        {
            get
            {
                return Screen_Type.MenuScreen;
            }
        }
        public override Scene_Type scene_type
        {
            get
            {
                return Scene_Type.Menu;
            }
        }
        public Scene_Tactics()
        {
            initialize(0, 0);
        }
        public void initialize(int actor_index, int equip_index)
        {
            start();
        }
        public override void start()
        {
            can_pause = true;
            help_window = new Window_Help();
            tactics_window = new Window_Tactics(0, 56, 544, 360, help_window);
            tactics_window.help_window = help_window;
            tactics_window.active = true;
            help_window.transitionBehav = TransitionBehaviour.top;
            tactics_window.transitionBehav = TransitionBehaviour.bottom;
            base.start();
        }
        /// <summary>
        /// Windows take input only outside transitions and pauses, but menu time is counted on
        /// every frame.
        /// </summary>
        public override void Update()
        {
            if (!transitioning && !paused_this_frame)
            {
                update_return_scene();
                tactics_window.Update();
                help_window.Update();
            }
            Globals.game_party.stats.time_spent_in_menus += (long)Globals.ElapsedGameTime.TotalMilliseconds;
            base.Update();
        }

        /// <summary>
        /// Pops this scene from the stack once the transition out completes.
        /// </summary>
        protected override void returnScene()
        {
            // ne svira zvuk
            StartTransitionOut();
            onTransitionOutFinished = Globals.scene_stack_pop_last;
        }

        public override void terminate()
        {
            tactics_window.Dispose();
            help_window.Dispose();
            base.terminate();
        }
    }
}
