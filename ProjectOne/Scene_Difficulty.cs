/*
 * Presents a three-way difficulty choice and, on confirm, starts a new game with it. The
 * constructor builds and opens the window with the middle entry preselected. Each frame polls the
 * window, lets the base handle a cancel, and on accept stores the difficulty, resets the scene
 * stack to a fresh map scene and fades out the music. Cancel pops back to the previous scene after
 * fading all audio.
 */
#region Using Statements
using System;
using RPG;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace ProjectOne
{
    class Scene_Difficulty : Scene_Base
    {
        #region Variables and Such

        Window_Command command_window;

        /// <summary>
        /// An enum containing the wanted screen type by the scene.
        /// </summary>
        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        /// <summary>
        /// An enum containing the scene type.
        /// </summary>
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        #endregion

        #region Constructors Methods
        public Scene_Difficulty()
        {
            start();
        }
        #endregion

        #region Parent Methods
        /// <summary>
        /// When the scene is pushed into the stack and is to be activated.
        /// </summary>
        public override void start()
        {
            create_command_window();
            // Index 1 is the middle entry, so the window opens on the normal choice.
            command_window.index = 1;
            post_start();
        }
        /// <summary>
        /// Called right after the scene has been pushed onto the stack and activated.
        /// </summary>
        public override void post_start() { open_command_window(); }
        /// <summary>
        /// Called right before the scene is popped off the scene stack.
        /// </summary>
        public override void pre_terminate() { close_command_window(); }
        /// <summary>
        /// When the scene is poped off the scene stack and is to be terminated.
        /// </summary>
        public override void terminate()
        {
            dispose_command_window();
            base.terminate();
        }
        protected override void returnScene()
        {
            // A cancel plays its sound and then leaves the same way as choosing to return to the
            // title.
            Globals.Sound.play_cancel();
            command_to_title();
        }
        /// <summary>
        /// The scene's main process method. Called each DirectX frame.
        /// </summary>
        public override void Update()
        {
            this.update_menu_background();
            this.command_window.Update();

            update_return_scene();

            // delayedAccept lets a confirm raised elsewhere be handled the same way as a pressed
            // accept key.
            if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            { this.command_new_game(command_window.index); }
        }
        #endregion

        #region Command Window

        private void command_new_game(int index)
        {
            // Maps the window row to a signed level: row 0 gives -1, row 1 gives 0, row 2 gives 1.
            Globals.game_options.Difficulty = index - 1;
            // A trial build sets only is_trial and leaves is_free as it was; a full build clears
            // both flags.
            if (Globals.IsTrial)
            {
                Globals.game_switches.is_trial = true;
            }
            else
            {
                Globals.game_switches.is_trial = false;
                Globals.game_switches.is_free = false;
            }
            // The stack is cleared before the push, so the map scene is the only one left; it runs
            // one update at once, before map autoplay and bloom content loading.
            Globals.clear_stack();
            Globals.scene_stack_push(new Scene_Map());
            Globals.scene.Update();
            Globals.game_map.autoplay();
            Globals.bloom.LoadContentNow();
            BGM.fade(1500);
            command_window.close();
            Globals.Graphics.wait(40);
            // The frame count restarts at zero after the 40-frame wait, and the version field gets
            // the same value that a finished load stamps.
            Globals.Graphics.frame_count = 0;
            Globals.Sound.stop_BGM();
            Globals.game_variables.game_version = 1799;
        }

        //-Misc Subroutines ---------------------------------------------------
        public void confirm_player_location()
        {
            if (Globals.data_system.start_map_id == 0)
            {
                // A start map id of 0 counts as unset and aborts with an exception.
                throw new Exception("Player start location not set.");
            }
        }
        public void update_menu_background()
        { }

        //--------------------------------------------------------------------------
        public void create_command_window()
        {
            String[] commands = new String[3];
            String com_easy = Vocab.easy;
            String com_normal = Vocab.normal;
            String com_hard = Vocab.hard;
            commands[0] = com_easy;
            commands[1] = com_normal;
            commands[2] = com_hard;
            command_window = new Window_Command(172, commands, 1, 3, 4, 1);
            // Centred on the 544 by 416 layout: each offset is half of the space the window leaves
            // free.
            command_window.setXY(
              (544 - command_window.rectangle.Width) / 2,
              (416 - command_window.rectangle.Height) / 2);
            command_window.openness = 255;
        }
        //--------------------------------------------------------------------------
        public void dispose_command_window()
        {
            command_window.Dispose();
        }
        //--------------------------------------------------------------------------
        public void open_command_window()
        {
            command_window.open();
        }
        //--------------------------------------------------------------------------
        public void close_command_window()
        {
            command_window.close();
        }
        public override void command_to_title()
        {
            // Fades BGM, BGS and ME with the same duration, pops this scene, and turns the bloom
            // layer back on before closing the window.
            BGM.fade(800);
            BGS.fade(800);
            ME.fade(800);
            Globals.scene_stack_pop_last();
            Globals.bloom.Visible = true;
            close_command_window();
        }
        public void command_cancel()
        {
            Globals.Sound.play_decision();
            command_to_title();
        }
        protected override void DrawBackTex()
        { }
        #endregion End Of Command Window Methods
    }
}
