// Scene_Extra: the extras of the title: the credits, the language, the achievements (the service's own screen)
// and the cloud file management.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The extras: credits, language, achievements and cloud file management.
    /// </summary>
    class Scene_Extra : Scene_Base
    {
        private Window_Action command_window;

        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        public Scene_Extra()
        {
            start();
        }

        public override void start()
        {
            string[] commands = { Vocab.credits, Vocab.language, Vocab.show_achievements, Vocab.could_file_management, Vocab.gallery };
            // Parallel to commands: choosing entry i runs actions[i], so both arrays must keep the
            // same order and length.
            Action[] actions =
            {
                delegate { call_scene(new Scene_Credits()); },
                delegate { call_scene(new Scene_Language(false)); },
                delegate { Globals.AchiProvider.show_achievements(); },
                delegate { call_scene(new Scene_PickFile()); },
                delegate { call_scene(new Scene_Promo()); },
            };
            command_window = new Window_Action(256, commands, actions, 1, commands.Length, 32);
            command_window.center();
            // Starts fully closed, so the open() call in post_start brings the window in from
            // openness 0.
            command_window.openness = 0;
            post_start();
        }

        public override void post_start() { command_window.open(); }
        public override void pre_terminate() { command_window.close(); }

        public override void terminate()
        {
            // The window is disposed before the base scene is torn down.
            command_window.Dispose();
            base.terminate();
        }

        protected override void returnScene()
        {
            returnToBackGroundScene(true);
        }

        public override void Update()
        {
            // Runs every frame, so the achievements entry follows the provider's state as it
            // changes; index 2 must stay the position of Vocab.show_achievements in the commands
            // array and of its delegate in actions.
            command_window.enabledChoices[2] = Globals.AchiProvider.can_show_achievements && Globals.AchiProvider.Connected;
            command_window.Update();
            update_return_scene();
        }
    }
}
