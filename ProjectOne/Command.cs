/*
 * Groups the keyboard keys, gamepad buttons and stick directions that trigger each game action
 * into one Command object per action. Each private static property builds a new list of built-in
 * controls on every read. Setup appends the player's key and button for that action from
 * RPG.Preferences and hands the result to the constructor, which sorts each entry by type into the
 * sticks, keys or buttons list. The static LEFT through SUBTRACT fields stay null until Setup
 * runs, so Setup has to be called before any of them is read, while BACKBUTTON is built when the
 * class initializes.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Input;

namespace ProjectOne
{
    public class Command
    {
        /// <summary>
        /// Filled only by the constructor; each instance has its own three lists, so editing one
        /// command's controls leaves the others unchanged.
        /// </summary>
        public List<Sticks> sticks = new List<Sticks>();
        public List<Keys> keys = new List<Keys>();
        public List<Buttons> buttons = new List<Buttons>();
        /// <summary>
        /// Built-in controls for one action, typed as object so sticks, keys and buttons can share
        /// one list; the constructor splits them apart by type.
        /// </summary>
        private static List<object> _LEFT
        {
            get
            {
                return new List<object> { Sticks.LeftStickLeft};
            }
        }
        private static List<object> _RIGHT
        {
            get
            {
                return new List<object> { Sticks.LeftStickRight};
            }
        }
        private static List<object> _UP
        {
            get
            {
                return new List<object> { Sticks.LeftStickUp };
            }
        }
        private static List<object> _DOWN
        {
            get
            {
                return new List<object> { Sticks.LeftStickDown};
            }
        }
        private static List<object> _RUN
        {
            get
            {
                return new List<object> { Microsoft.Xna.Framework.Input.Keys.LeftShift, Sticks.RightStickRight };
            }
        }
        private static List<object> _ACCEPT
        {
            get
            {
                return new List<object> { Microsoft.Xna.Framework.Input.Keys.Enter, Sticks.RightStickResting };
            }
        }
         private static List<object> _BACK
        {
            get
            {
                return new List<object> { Sticks.RightStickLeft };
            }
        }
        /// <summary>
        /// Empty defaults: HELP, PAUSE, CTRL and SPACE end up with only the controls Setup reads
        /// from preferences.
        /// </summary>
        private static List<object> _HELP
        {
            get
            {
                return new List<object> { };
            }
        }
        private static List<object> _PAUSE
        {
            get
            {
                return new List<object> { };
            }
        }
        private static List<object> _CTRL
        {
            get
            {
                return new List<object> { };
            }
        }
        private static List<object> _SPACE
        {
            get
            {
                return new List<object> {};
            }
        }
        private static List<object> _PAGELEFT
        {
            get
            {
                return new List<object> { Sticks.RightStickUp };
            }
        }
        private static List<object> _PAGERIGHT
        {
            get
            {
                return new List<object> { Sticks.RightStickDown };
            }
        }
        private static List<object> _ADD
        {
            get
            {
                return new List<object> { Microsoft.Xna.Framework.Input.Keys.Add, Sticks.RightStickUp };
            }
        }
        private static List<object> _SUBTRACT 
        {
            get
            {
                return new List<object> { Microsoft.Xna.Framework.Input.Keys.Subtract, Sticks.RightStickDown };
            }
        }
        /// <summary>
        /// These stay null until Setup assigns them, so reading one earlier gives null.
        /// </summary>
        internal static Command LEFT;
        internal static Command RIGHT;
        internal static Command UP;
        internal static Command DOWN;
        internal static Command RUN;
        internal static Command BACK;
        internal static Command ACCEPT;
        internal static Command HELP;
        internal static Command PAUSE;
        internal static Command CTRL;
        internal static Command SPACE;

        internal static Command PAGELEFT;
        internal static Command PAGERIGHT;
        internal static Command ADD;
        internal static Command SUBTRACT;

        /// <summary>
        /// Each entry goes to the first list whose type it matches; anything else, including null,
        /// fails all three is checks and is dropped without error. For example { Keys.LeftShift,
        /// Sticks.RightStickRight } yields one key and one stick, with buttons left empty.
        /// </summary>
        public Command(List<object> controls)
        {
            foreach (object control in controls)
            {
                if (control is Sticks)
                {
                    sticks.Add((Sticks)control);
                }
                else if (control is Microsoft.Xna.Framework.Input.Keys)
                {
                    keys.Add((Microsoft.Xna.Framework.Input.Keys)control);
                }
                else if (control is Microsoft.Xna.Framework.Input.Buttons)
                {
                    buttons.Add((Microsoft.Xna.Framework.Input.Buttons)control);
                }
            }
        }
        /// <summary>
        /// Each line reads the action's default list, appends the preferred key and then the
        /// preferred button stored under the same name, and builds the command from the result.
        /// Calling Setup again replaces every command with one built from the current preferences.
        /// BACK looks up its preferences under "BACK/MENU" rather than "BACK".
        /// </summary>
        public static void Setup()
        {
            LEFT = new Command(_LEFT.push<object>(global::RPG.Preferences.instance.KKeys["LEFT"]).push<object>(global::RPG.Preferences.instance.Btns["LEFT"]));
            RIGHT = new Command(_RIGHT.push<object>(global::RPG.Preferences.instance.KKeys["RIGHT"]).push<object>(global::RPG.Preferences.instance.Btns["RIGHT"]));
            UP = new Command(_UP.push<object>(global::RPG.Preferences.instance.KKeys["UP"]).push<object>(global::RPG.Preferences.instance.Btns["UP"]));
            DOWN = new Command(_DOWN.push<object>(global::RPG.Preferences.instance.KKeys["DOWN"]).push<object>(global::RPG.Preferences.instance.Btns["DOWN"]));
            RUN = new Command(_RUN.push<object>(global::RPG.Preferences.instance.KKeys["RUN"]).push<object>(global::RPG.Preferences.instance.Btns["RUN"]));
            BACK = new Command(_BACK.push<object>(global::RPG.Preferences.instance.KKeys["BACK/MENU"]).push<object>(global::RPG.Preferences.instance.Btns["BACK/MENU"]));
            ACCEPT = new Command(_ACCEPT.push<object>(global::RPG.Preferences.instance.KKeys["ACCEPT"]).push<object>(global::RPG.Preferences.instance.Btns["ACCEPT"]));
            HELP = new Command(_HELP.push<object>(global::RPG.Preferences.instance.KKeys["HELP"]).push<object>(global::RPG.Preferences.instance.Btns["HELP"]));
            PAUSE = new Command(_PAUSE.push<object>(global::RPG.Preferences.instance.KKeys["PAUSE"]).push<object>(global::RPG.Preferences.instance.Btns["PAUSE"]));
            CTRL = new Command(_CTRL.push<object>(global::RPG.Preferences.instance.KKeys["CTRL"]).push<object>(global::RPG.Preferences.instance.Btns["CTRL"]));
            SPACE = new Command(_SPACE.push<object>(global::RPG.Preferences.instance.KKeys["SPACE"]).push<object>(global::RPG.Preferences.instance.Btns["SPACE"]));
            PAGELEFT = new Command(_PAGELEFT.push<object>(global::RPG.Preferences.instance.KKeys["PAGELEFT"]).push<object>(global::RPG.Preferences.instance.Btns["PAGELEFT"]));
            PAGERIGHT = new Command(_PAGERIGHT.push<object>(global::RPG.Preferences.instance.KKeys["PAGERIGHT"]).push<object>(global::RPG.Preferences.instance.Btns["PAGERIGHT"]));
            // ADD and SUBTRACT skip preferences and use only their built-in controls.
            ADD = new Command(_ADD);
            SUBTRACT = new Command(_SUBTRACT );
        }
        /// <summary>
        /// Setup never touches this one: it holds only the gamepad Back button and exists from
        /// class initialization on.
        /// </summary>
        internal static Command BACKBUTTON = new Command(new List<object> { Buttons.Back});
    }
}
