// Scene_Options: the settings that the preferences keep and the game applies (full screen, resolution, sound,
// input scale, touch opacity, the keys and the gamepad buttons of the commands), saved as soon as they change.
// Reached from the title and from the pause menu.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The settings that the preferences keep: screen, sound, input, keys and buttons.
    /// </summary>
    class Scene_Options : Scene_Base
    {
        #region Variables

        // the rows of the options window, as Vocab.options_names and Vocab.options_helps name them
        internal const int FULLSCREEN = 0;
        /// <summary>
        /// Each row constant is also an index into options_window.enabledChoices and the values
        /// array built in refresh.
        /// </summary>
        internal const int RESOLUTION = 1;
        internal const int SOUND = 2;
        internal const int INPUT_SCALE = 3;
        internal const int TOUCH_OPACITY = 4;
        internal const int KEYBOARD = 5;
        internal const int GAMEPAD = 6;

        private bool from_title;
        private Window_Help help_window;
        private Window_Setting options_window;
        /// <summary>The commands and their keys (or buttons), then "restore defaults".</summary>
        private Window_Setting controls_window;
        /// <summary>
        /// Chooses whether the controls window shows and reassigns gamepad buttons or keyboard
        /// keys.
        /// </summary>
        private bool gamepad;
        /// <summary>
        /// True from the moment a command is picked until the key or button callback runs
        /// controls_assigned; meanwhile Update only updates the help window.
        /// </summary>
        private bool waiting_press;
        /// <summary>
        /// Command names taken once from the default key map; row i of the controls window is
        /// commands[i], and the same name is looked up in KKeys and Btns.
        /// </summary>
        private string[] commands;

        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        #endregion

        #region Constructors and Parent Methods

        public Scene_Options(bool from_title)
        {
            this.from_title = from_title;
            start();
        }

        public override void start()
        {
            commands = new List<string>(AccountPreferences.DefaultKKeys.Keys).ToArray();
            help_window = new Window_Help();
            options_window = new Window_Setting(352, Vocab.options_names, 1);
            // Centred across the 544 pixel width and within the 360 pixel band below the top 56;
            // for a height of 240, y is 56 + 60 = 116.
            options_window.setXY((544 - options_window.rectangle.Width) / 2, 56 + (360 - options_window.rectangle.Height) / 2);
            // One row per command plus "restore defaults" last, so index commands.Length means
            // restore.
            string[] rows = new string[commands.Length + 1];
            commands.CopyTo(rows, 0);
            rows[commands.Length] = Vocab.restore_defaults;
            controls_window = new Window_Setting(544, rows, 2);
            controls_window.setXY(0, 56 + (360 - controls_window.rectangle.Height) / 2);
            controls_window.visible = false;
            controls_window.active = false;
            // Values are filled before the window opens so the first frame shows the current
            // settings.
            refresh();
            post_start();
        }

        public override void post_start() { options_window.open(); }
        public override void pre_terminate() { options_window.close(); }

        public override void terminate()
        {
            help_window.Dispose();
            options_window.Dispose();
            controls_window.Dispose();
            base.terminate();
        }

        protected override void returnScene()
        {
            // Returns at once, without the fade that Scene_Menu uses.
            returnToBackGroundScene(true);
        }

        #endregion

        #region Update

        public override void Update()
        {
            help_window.Update();
            if (waiting_press)
                return;
            if (controls_window.active)
                update_controls();
            else
                update_options();
        }

        private void update_options()
        {
            options_window.Update();
            help_window.set_text(Vocab.options_helps[options_window.index]);
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                returnScene();
                return;
            }
            bool accept = Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept;
            // Consumed here so a delayed accept cannot change an option again on a later frame.
            Globals.Input.delayedAccept = false;
            int step = 0;
            // Accept and right both step forward, left steps back; the toggles ignore the
            // direction.
            if (accept || Globals.Input.click(Command.RIGHT))
                step = 1;
            else if (Globals.Input.click(Command.LEFT))
                step = -1;
            if (step == 0)
                return;
            int option = options_window.index;
            if (!options_window.enabledChoices[option])
            {
                Globals.Sound.play_buzzer();
                return;
            }
            // The key and button rows open only on accept; left and right do nothing on them.
            if (option == KEYBOARD || option == GAMEPAD)
            {
                if (accept)
                {
                    Globals.Sound.play_decision();
                    open_controls(option == GAMEPAD);
                }
                return;
            }
            Globals.Sound.play_cursor();
            change_option(option, step);
        }

        private void update_controls()
        {
            controls_window.Update();
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                close_controls();
                return;
            }
            // Here only a real accept click counts, not delayedAccept.
            if (!Globals.Input.click(Command.ACCEPT))
                return;
            Globals.Sound.play_decision();
            if (controls_window.index == commands.Length)
            {
                restore_defaults(gamepad);
                refresh();
                return;
            }
            // Copied to a local so the callback, run later when a key or button is pressed,
            // assigns to this command even if the cursor moves.
            string command = commands[controls_window.index];
            waiting_press = true;
            if (gamepad)
            {
                help_window.set_text(Vocab.press_a_button_to_assign_to + " " + command);
                Globals.Input.GetBtnPress(button => { assign_button(command, button); controls_assigned(); });
            }
            else
            {
                help_window.set_text(Vocab.press_a_key_to_assign_to + " " + command);
                Globals.Input.GetKeyPress(key => { assign_key(command, key); controls_assigned(); });
            }
        }

        private void controls_assigned()
        {
            waiting_press = false;
            // Restores the heading shown before the prompt and redraws the values with the new
            // assignment.
            help_window.set_text(gamepad ? Vocab.gamepad : Vocab.key_configuration);
            refresh();
        }

        #endregion

        #region Options

        /// <summary>Changes an option one step (step 1 or -1), applies it and saves the preferences.</summary>
        private void change_option(int option, int step)
        {
            switch (option)
            {
                case FULLSCREEN:
                    ApplicationUtilities.toggleFullscreen();
                    break;
                case RESOLUTION:
                    change_resolution(step);
                    break;
                case SOUND:
                    toggle_sound();
                    break;
                case INPUT_SCALE:
                    // Wraps within 5 to 15, shown as 50% to 150%; stepping right from 15 gives 5.
                    Preferences.inputScaleX = wrap(Preferences.inputScaleX + step, 5, 15);
                    break;
                case TOUCH_OPACITY:
                    Preferences.touchOpacityX = wrap(Preferences.touchOpacityX + step, 3, 10);
                    break;
            }
            // Every change is saved at once and redrawn.
            Preferences.Save();
            refresh();
        }

        private static int wrap(int value, int min, int max)
        {
            // For example, wrap(16, 5, 15) gives 5 and wrap(4, 5, 15) gives 15.
            if (value > max)
                return min;
            if (value < min)
                return max;
            return value;
        }

        /// <summary>The next (or previous) window size of Preferences.resolutions (0 and 1 are the same one).</summary>
        private static void change_resolution(int step)
        {
            // Entry 0 is left out of the cycle; the indices cycle from 1 to count.
            int count = Preferences.resolutions.Count - 1;
            int index = Preferences.instance.resolution;
            // A negative index means the size comes from resX and resY; if that size is not in the
            // list, IndexOf gives -1 and Math.Max treats it as 1.
            if (index < 0)
                index = Preferences.resolutions.IndexOf(new Point(Preferences.instance.resX, Preferences.instance.resY));
            // With 4 sizes (count 3), index 3 stepping +1 gives (2 + 1 + 3) % 3 + 1 = 1, and index
            // 1 stepping -1 gives (0 - 1 + 3) % 3 + 1 = 3.
            index = (Math.Max(1, index) - 1 + step + count) % count + 1;
            Preferences.instance.resolution = index;
            ApplicationUtilities.resolution = index;
            // The new size is applied to the device at once and Globals is set up again for it.
            Globals.DeviceManager.ApplyChanges();
            Globals.Initialize(true);
        }

        /// <summary>Sound on or off: the volumes stay as they were and are heard (or not) at once.</summary>
        private static void toggle_sound()
        {
            bool muted = !Preferences.IsMuted;
            // The two volumes are read while IsMuted is false, then the new mute state is set and
            // the same volumes written back so it is heard at once.
            Preferences.IsMuted = false;
            int music = Globals.Sound.MusicVolume_100;
            int sound = Globals.Sound.SoundVolume_100;
            Preferences.IsMuted = muted;
            Globals.Sound.MusicVolume_100 = music;
            Globals.Sound.SoundVolume_100 = sound;
        }

        private static string on_off(bool on)
        {
            return (on ? Vocab.@true : Vocab.@false).ToString();
        }

        private void refresh()
        {
            // A negative resolution index means the window size is the one stored in resX and
            // resY, for example "1280x720".
            Point size = Preferences.instance.resolution < 0
                ? new Point(Preferences.instance.resX, Preferences.instance.resY)
                : Preferences.resolutions[Preferences.instance.resolution];
            options_window.values = new string[]
            {
                on_off(Preferences.instance.fullscreen),
                Preferences.instance.fullscreen ? "" : size.X + "x" + size.Y,
                on_off(!Preferences.IsMuted),
                Preferences.inputScaleX * 10 + "%",
                Preferences.touchOpacityX * 10 + "%",
                "",
                ""
            };
            // When the screen settings are locked both rows are disabled; the resolution row is
            // also disabled in full screen.
            options_window.enabledChoices[FULLSCREEN] = !Globals.Fullscreen_Resolution_locked;
            options_window.enabledChoices[RESOLUTION] = !Globals.Fullscreen_Resolution_locked && !Preferences.instance.fullscreen;

            // The extra last slot, the restore row, stays null, and draw_item skips it.
            controls_window.values = new string[commands.Length + 1];
            for (int i = 0; i < commands.Length; i++)
                controls_window.values[i] = gamepad
                    ? Preferences.instance.Btns[commands[i]].ToString()
                    : Preferences.instance.KKeys[commands[i]].ToString();
        }

        #endregion

        #region Keys and buttons

        private void open_controls(bool gamepad)
        {
            this.gamepad = gamepad;
            // Refreshed first so the values match the mode just chosen.
            refresh();
            help_window.set_text(gamepad ? Vocab.gamepad : Vocab.key_configuration);
            options_window.visible = false;
            options_window.active = false;
            controls_window.index = 0;
            controls_window.visible = true;
            controls_window.active = true;
            controls_window.open();
        }

        private void close_controls()
        {
            controls_window.visible = false;
            controls_window.active = false;
            options_window.visible = true;
            options_window.active = true;
        }

        /// <summary>Gives the key to the command; a command that had that key takes the command's old one.</summary>
        internal static void assign_key(string command, Keys key)
        {
            // Builds the new map, hands it to the preferences, then Command.Setup rebuilds the
            // commands from it.
            Preferences.set_new_key_controls(assigned(Preferences.instance.KKeys, command, key));
            Command.Setup();
        }

        /// <summary>Gives the button to the command; a command that had that button takes the command's old one.</summary>
        internal static void assign_button(string command, Buttons button)
        {
            Preferences.set_new_btn_controls(assigned(Preferences.instance.Btns, command, button));
            Command.Setup();
        }

        private static Dictionary<string, T> assigned<T>(Dictionary<string, T> controls, string command, T control)
        {
            // The copy is written while the original is read, so the loop never changes the
            // dictionary it enumerates.
            Dictionary<string, T> result = new Dictionary<string, T>(controls);
            foreach (string other in controls.Keys)
                if (other != command && EqualityComparer<T>.Default.Equals(controls[other], control))
                    result[other] = controls[command];
            result[command] = control;
            return result;
        }

        /// <summary>The default keys (or buttons) of every command again.</summary>
        internal static void restore_defaults(bool gamepad)
        {
            // The gamepad branch saves the preferences here after restoring; the keyboard branch
            // only restores.
            if (gamepad)
            {
                Preferences.restore_btn_controls();
                Preferences.Save();
            }
            else
                Preferences.restore_key_controls();
            Command.Setup();
        }

        #endregion

        /// <summary>A command window with the value of each row drawn on its right.</summary>
        private class Window_Setting : Window_Command
        {
            public string[] values;

            public Window_Setting(int width, string[] names, int columns)
                : base(width, names, columns, 0, 32)
            {
                // Starts closed; the scene opens it with open().
                openness = 0;
            }

            public override void draw_item(int index, bool enabled)
            {
                Rectangle rect = item_rect(index);
                // The text is inset 4 pixels on each side.
                rect.X += 4;
                rect.Width -= 8;
                // Disabled rows use half alpha (128 of 255).
                fontColor = normal_color().preMultiplied(enabled ? (byte)255 : (byte)128);
                draw_text_now(rect.X, rect.Y, rect.Width, WLH, commands[index]);
                if (values != null && !string.IsNullOrEmpty(values[index]))
                {
                    fontColor = system_color().preMultiplied(enabled ? (byte)255 : (byte)128);
                    // The value is drawn right-aligned in the system colour, on the same line as
                    // the row's name.
                    draw_text_now(rect.X, rect.Y, rect.Width, WLH, values[index], 2);
                }
            }
        }
    }
}
