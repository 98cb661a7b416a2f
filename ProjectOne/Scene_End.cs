#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace ProjectOne
{
    /// <summary>
    /// End menu with three commands: to title, shutdown and cancel.
    /// </summary>
    class Scene_End : Scene_Base
    {
        #region Variables

        Window_Command command_window;
        /// <summary>
        /// Back/cancel input pops this scene off the stack.
        /// </summary>
        protected override void returnScene() { Globals.scene_stack_pop_last(); }
        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }
        #endregion

        #region Constructors Methods
        public Scene_End()
        {
            // start() runs in the constructor, so the window is created and opening before the
            // scene is pushed.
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
        #endregion

        #region Return Methods
        /// <summary>
        /// Returns to the scene stack.
        /// </summary>
        public void return_scene()
        {
            Globals.scene_stack_pop_last();
        }
        /// <summary>
        /// The scene's main process method. Called each DirectX frame.
        /// </summary>
        public override void Update()
        {
            this.command_window.Update();
            update_return_scene();

            if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            {
                // A disabled choice only plays the buzzer and runs no command.
                if (this.command_window.enabledChoices[this.command_window.index])
                {
                    // The case numbers must match the order of commands in create_command_window.
                    switch (this.command_window.index)
                    {
                        case 0: command_to_title(); break;
                        case 1: command_shutdown(); break;
                        case 2: command_cancel(); break;
                    }
                }
                else
                {
                    Globals.Sound.play_buzzer();
                }

            }


        }
        #endregion

        #region Command Window

        //-Command Window Methods - Public -------------------------------------
        public void create_command_window()
        {
            String[] commands = new String[3];
            commands[0] = Vocab.to_title;
            commands[1] = Vocab.shutdown;
            commands[2] = Vocab.cancel;
            command_window = new Window_Command(172, commands);
            // While disable_to_title is set, choice 0 stays visible but is disabled and buzzes
            // when confirmed.
            if (Globals.game_switches.disable_to_title)
                command_window.enabledChoices[0] = false;

            // Centred on the 544x416 screen, the same way as Scene_Difficulty.
            command_window.setXY(
              (544 - command_window.rectangle.Width) / 2,
              (416 - command_window.rectangle.Height) / 2
            );
            // Starts at openness 0. post_start then calls open().
            command_window.openness = 0;

        }
        //--------------------------------------------------------------------------
        public void dispose_command_window()
        {
            command_window.Dispose();
        }
        //--------------------------------------------------------------------------
        public void open_command_window()
        {
            this.command_window.open();
        }
        //--------------------------------------------------------------------------
        public void close_command_window()
        {
            this.command_window.close();
        }
        //--------------------------------------------------------------------------
        public void command_cancel()
        {
            Globals.Sound.play_decision();
            // Cancel pops back to the previous scene. It does not go to the title.
            return_scene();
        }
        #endregion End Of Command Window Methods
    }
}
