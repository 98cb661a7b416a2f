/*
 * Shows the status window for one party member and lets the page keys move to neighbouring
 * members. A move does not refresh the window; it pops this scene and pushes a new one for the new
 * index, so that member's window is built through start again.
 */
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    class Scene_Status : Scene_Base
    {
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
        private int actor_index;
        private Game_Actor actor;
        private Window_Status status_window;
        public Scene_Status()
        {
            initialize(0);
        }
        public Scene_Status(int actor_index)
        {
            initialize(actor_index);
        }
        public void initialize(int actor_index)
        {
            this.actor_index = actor_index;
            start();
        }
        public override void start()
        {
            can_pause = true;
            // actor_index is a position in the members list, so it must be within the party.
            actor = Globals.game_party.members()[actor_index] as Game_Actor;
            status_window = new Window_Status(actor);
            status_window.transitionBehav = TransitionBehaviour.top;
            base.start();
        }
        public override void terminate()
        {
            status_window.Dispose();
            base.terminate();
        }
        /// <summary>
        /// Wraps forward; with 3 members, 2 becomes 0.
        /// </summary>
        public void next_actor()
        {
            actor_index = actor_index + 1;
            actor_index %= Globals.game_party.members().Count;
            Globals.scene_stack_pop_last();
            Globals.scene_stack_push(new Scene_Status(actor_index));
        }
        public void prev_actor()
        {
            // Adds count - 1 so the index stays non-negative; with 3 members, 0 becomes 2.
            actor_index = actor_index + Globals.game_party.members().Count - 1;
            actor_index %= Globals.game_party.members().Count;
            Globals.scene_stack_pop_last();
            Globals.scene_stack_push(new Scene_Status(actor_index));
        }
        public override void Update()
        {
            Globals.game_party.stats.time_spent_in_menus += (long)Globals.ElapsedGameTime.TotalMilliseconds;
            base.Update();
            if (!transitioning && !paused_this_frame)
            {
                status_window.Update();
                update_return_scene();

                if (Globals.Input.click(Command.PAGERIGHT))
                {
                    Globals.Sound.play_cursor();
                    next_actor();
                }
                else if (Globals.Input.click(Command.PAGELEFT))
                {
                    Globals.Sound.play_cursor();
                    prev_actor();
                }
            }
        }
        /// <summary>
        /// Plays the cancel sound and pops this scene once the transition out ends.
        /// </summary>
        protected override void returnScene()
        {
            Globals.Sound.play_cancel();
            StartTransitionOut();
            onTransitionOutFinished = Globals.scene_stack_pop_last;
        }
        public override void post_draw()
        {
            base.post_draw();
        }
    }
}
