/*
 * Tracks keyboard and gamepad input one frame at a time, keeping the previous and current snapshot
 * of each so callers can tell a fresh click (down now, up before), a hold (down in both frames)
 * and a plain press (down now). Update must run once per frame before any query. It honours a
 * static sleep counter that blanks all input, feeds one-shot key or button capture callbacks,
 * turns the left thumbstick into a direction state, toggles the help overlay and fades the help
 * icon. Command objects group buttons, stick directions and keys, and each command query succeeds
 * when any member does, while Draw renders the help screen, the help icon with a label chosen by
 * the last-used input mode, and a wait notice during indefinite sleep.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace ProjectOne
{
    // Assuming pad + keyboard support
    public class InputHelper
    {
        /// <summary>
        /// Per-stick state rebuilt each frame by TestSticks; Resting means tracked but not pushed
        /// past StickSensibility, Inactive means TestStick leaves the stick alone.
        /// </summary>
        enum StickState {Inactive, Resting, Up, Down, Left, Right, NotSet, Holding, Moved};

        /// <summary>
        /// Buttons scanned while a GetBtnPress callback is waiting; because the scan keeps
        /// overwriting its result, the last pressed button in this order is the one reported.
        /// </summary>
        private static Buttons[] ButtonList = new Buttons[] { Buttons.DPadUp,
Buttons.DPadDown,
Buttons.DPadLeft,
Buttons.DPadRight,
Buttons.Start,
Buttons.Back,
Buttons.LeftStick,
Buttons.RightStick,
Buttons.LeftShoulder,
Buttons.RightShoulder,
Buttons.BigButton,
Buttons.A,
Buttons.B,
Buttons.X,
Buttons.Y,
Buttons.LeftThumbstickLeft,
Buttons.RightTrigger,
Buttons.LeftTrigger,
Buttons.RightThumbstickUp,
Buttons.RightThumbstickDown,
Buttons.RightThumbstickRight,
Buttons.RightThumbstickLeft,
Buttons.LeftThumbstickUp,
Buttons.LeftThumbstickDown,
Buttons.LeftThumbstickRight
};
        /// <summary>
        /// Name format for help screen textures: the first slot takes the InputMode name and the
        /// second the language abbreviation, e.g. Help_Keyboard_ENG.
        /// </summary>
        const string input_help_pattern = "Help_{0}_{1}";
        /// <summary>
        /// Shared by every instance: a positive value counts frames of blanked input left, a
        /// negative value blanks input until Wake, and zero means input is live.
        /// </summary>
        static int _sleeping = 0;
        /// <summary>
        /// Deflection length the left stick must exceed to count as a direction; also the lower
        /// bound of the analog run range in run().
        /// </summary>
        public static float StickSensibility = .5f;
        const int rumble_buffer_size = 300;

        #region  // Keys

        public bool showingHelp = false;

        Texture2D HelpIcon=null;
        Texture2D PauseIcon=null;
        Texture2D PlayIcon=null;
        Texture2D HelpScreen=null;
        bool content_loaded=false;
        bool help_screen_loc_not_found=false;

        Rectangle[,] move_rects;

        KeyboardState keyboard;
        KeyboardState oldKeyboard;
        GamePadState gamepad;
        GamePadState oldGamepad;
        public bool connected;
        public InputMode favoriteInput = InputMode.Keyboard;

        /// <summary>
        /// Gamepad slot polled by Update; it stays 0 until wait_press_start finds a pad pressing
        /// Start, and clearPlayerIndex sets -1 to stop polling.
        /// </summary>
        int _activePlayerIndex;
        /// <summary>
        /// One-shot capture callbacks set by GetKeyPress and GetBtnPress; Update invokes each once
        /// with the captured input and then nulls it.
        /// </summary>
        Action<Keys> waiting_keyboard_press;
        Action<Buttons> waiting_button_press;
        internal int pause_touch_input;

        /// <summary>
        /// Previous frame's stick states, copied from stick_states at the start of TestSticks so
        /// stickClick can detect a change.
        /// </summary>
        StickState[] old_stick_states = new StickState[] { StickState.NotSet, StickState.NotSet };
        StickState[] stick_states = new StickState[] { StickState.NotSet, StickState.NotSet };
        bool[] vjoypad_active = new bool[2];
        Color[] vjoypad_color = new Color[] { new Color(255, 255, 255, 0), new Color(255, 255, 255, 0) };
        /// <summary>
        /// Keeps the array vjoypad_active pointed to before the last refresh; updateVirtualJoypad
        /// then assigns a new array, so the two never alias.
        /// </summary>
        bool[] old_vjoypad_active = new bool[2];
        Vector2[] vjoypad_position = new Vector2[2];
        Vector2[] vjoypad_px_neutral= new Vector2[2];
        Vector2[] vjoypad_px_current = new Vector2[2];
        /// <summary>
        /// Frames between repeats for multiclick; Update advances a nonzero multiclick_timer and
        /// wraps it to 0 at this value.
        /// </summary>
        private int multiclick_delay = 15;
        private int multiclick_timer;
        public bool delayedAccept=false;
        public bool touchRun=false;
        private bool _touchMainMenu;

        public int activePlayerIndex
        {
            get { return _activePlayerIndex; }
        }

        /// <summary>
        /// Edge test for a key: true only on the frame it goes down. Any true result from the key
        /// helpers also switches favoriteInput to Keyboard, which picks the help icon label.
        /// </summary>
        public bool keyClick(Keys key)
        {
            if (keyboard.IsKeyDown(key) && oldKeyboard.IsKeyUp(key))
            {
                this.favoriteInput = InputMode.Keyboard;
                return true;
            }

            return false;
        }
        /// <summary>
        /// True only when the key is down in both this frame and the last, so it is false on the
        /// first frame keyClick reports.
        /// </summary>
        public bool keyHold(Keys key)
        {
            if (keyboard.IsKeyDown(key) && oldKeyboard.IsKeyDown(key))
            {
                this.favoriteInput = InputMode.Keyboard;
                return true;
            }

            return false;
        }
        public bool keyPress(Keys key)
        {
            if (keyboard.IsKeyDown(key))
            {
                this.favoriteInput = InputMode.Keyboard;
                return true;
            }

            return false;
        }

        /// <summary>
        /// For the four directions this matches stickPress and ignores the previous frame.
        /// LeftStickResting is true for any state but Inactive, RightStickResting only for Resting,
        /// RightStickActive for anything but Inactive; values not listed return false.
        /// </summary>
        public bool stickHold(Sticks sticks)
        {
            switch (sticks)
            {
                case Sticks.LeftStickDown: return stick_states[0] == StickState.Down;
                case Sticks.LeftStickUp: return stick_states[0] == StickState.Up;
                case Sticks.LeftStickRight: return stick_states[0] == StickState.Right;
                case Sticks.LeftStickLeft: return stick_states[0] == StickState.Left;
                case Sticks.LeftStickResting: return stick_states[0] != StickState.Inactive;
                case Sticks.RightStickDown: return stick_states[1] == StickState.Down;
                case Sticks.RightStickUp: return stick_states[1] == StickState.Up;
                case Sticks.RightStickRight: return stick_states[1] == StickState.Right;
                case Sticks.RightStickLeft: return stick_states[1] == StickState.Left;
                case Sticks.RightStickResting: return stick_states[1] == StickState.Resting;
                case Sticks.RightStickActive: return stick_states[1] != StickState.Inactive;
            }
            return false;
        }
        public bool stickPress(Sticks sticks)
        {
            switch (sticks)
            {
                case Sticks.LeftStickDown: return stick_states[0] == StickState.Down;
                case Sticks.LeftStickUp: return stick_states[0] == StickState.Up;
                case Sticks.LeftStickRight: return stick_states[0] == StickState.Right;
                case Sticks.LeftStickLeft: return stick_states[0] == StickState.Left;
                case Sticks.RightStickDown: return stick_states[1] == StickState.Down;
                case Sticks.RightStickUp: return stick_states[1] == StickState.Up;
                case Sticks.RightStickRight: return stick_states[1] == StickState.Right;
                case Sticks.RightStickLeft: return stick_states[1] == StickState.Left;
            }
            return false;
        }
        /// <summary>
        /// Direction cases fire on the frame the stick enters that direction. The Resting cases
        /// fire when a stick goes from Resting to Inactive, and LeftStickHolding when the state
        /// becomes Holding.
        /// </summary>
        public bool stickClick(Sticks sticks)
        {
            switch (sticks)
            {
                case Sticks.LeftStickDown: return stick_states[0] == StickState.Down && old_stick_states[0] != StickState.Down;
                case Sticks.LeftStickUp: return stick_states[0] == StickState.Up && old_stick_states[0] != StickState.Up;
                case Sticks.LeftStickRight: return stick_states[0] == StickState.Right && old_stick_states[0] != StickState.Right;
                case Sticks.LeftStickLeft: return stick_states[0] == StickState.Left && old_stick_states[0] != StickState.Left;
                case Sticks.LeftStickResting: return stick_states[0] == StickState.Inactive && old_stick_states[0] == StickState.Resting;
                case Sticks.LeftStickHolding: return stick_states[0] == StickState.Holding && old_stick_states[0] != StickState.Holding;
                case Sticks.RightStickDown: return stick_states[1] == StickState.Down && old_stick_states[1] != StickState.Down;
                case Sticks.RightStickUp: return stick_states[1] == StickState.Up && old_stick_states[1] != StickState.Up;
                case Sticks.RightStickRight: return stick_states[1] == StickState.Right && old_stick_states[1] != StickState.Right;
                case Sticks.RightStickLeft: return stick_states[1] == StickState.Left && old_stick_states[1] != StickState.Left;
                case Sticks.RightStickResting: return stick_states[1] == StickState.Inactive && old_stick_states[1] == StickState.Resting;
                
            }
            return false;
        }
        /// <summary>
        /// Gamepad edge and level tests against the snapshots taken in Update; unlike the key
        /// helpers they leave favoriteInput alone.
        /// </summary>
        public bool buttonClick(Buttons key)
        {
            return gamepad.IsButtonDown(key) && !oldGamepad.IsButtonDown(key);
        }
        public bool buttonHold(Buttons key)
        {
            return gamepad.IsButtonDown(key) && oldGamepad.IsButtonDown(key);
        }
        public bool buttonPress(Buttons key)
        {
            return gamepad.IsButtonDown(key);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Command.Setup runs here, before any Command field is read by the query methods.
        /// </summary>
        public InputHelper()
        {
            Command.Setup();
        }

        /// <summary>
        /// True: command has been held
        /// </summary>
        /// <param name="controls"></param>
        /// <returns></returns>
        public bool hold(Command controls)
        {
            // Uses |= rather than || so every binding is evaluated; each key check can therefore
            // switch favoriteInput to Keyboard even when a button already matched.
            bool u = false;
            foreach (Buttons bt in controls.buttons)
                u |= buttonHold(bt);

            foreach (Sticks st in controls.sticks)
                u |= stickHold(st);            

            foreach (Keys key in controls.keys)
                u |= keyHold(key);

            return u;
        }
        public bool click(Command controls)
        {
            bool u = false;

            foreach (Buttons bt in controls.buttons)
                u |= buttonClick(bt);

            foreach (Sticks st in controls.sticks)
                u |= stickClick(st);

            foreach (Keys key in controls.keys)
                u |= keyClick(key);
            return u;
        }
        internal bool multiclick(Command list, int timer)
        {
            // Folding the counter into the caller's period shortens the repeat. With timer 5,
            // after a fire the counter goes 1, 2, 3, 4, then Update makes it 5, which wraps to 0
            // here and fires again, so about every 4 frames. A timer of 0 throws
            // DivideByZeroException.
            multiclick_timer %= timer;

            return multiclick(list);
        }
        /// <summary>
        /// Fires only while multiclick_timer is 0 and the command is pressed, then sets the counter
        /// to 1; Update advances it one per frame and wraps it at multiclick_delay, so with the
        /// default 15 a held command repeats every 14 frames.
        /// </summary>
        internal bool multiclick(Command list)
        {
            bool r=false;

            if (multiclick_timer == 0)
                r = r || press(list);

            if (r)
                multiclick_timer++;

            return r;
        }
        public bool press(Command controls)
        {
            bool u = false;

            foreach (Buttons bt in controls.buttons)
                u |= buttonPress(bt);

            foreach (Sticks st in controls.sticks)
                u |= stickPress(st);

            foreach (Keys key in controls.keys)
                u |= keyPress(key);

            return u;
        }
        /// <summary>
        /// Action is executed whenever keyboard reads a KeyDown
        /// </summary>
        /// <param name="action"></param>
        public void GetKeyPress(Action<Keys> action)
        {
            // Input is blanked for 10 frames before the callback can receive a key; the capture
            // itself happens in Update.
            InputHelper.Sleep(10);
            waiting_keyboard_press = action;
        }
        public void GetBtnPress(Action<Buttons> action)
        {
            InputHelper.Sleep(10);
            waiting_button_press = action;
        }
        public void Update()
        {
            // While sleeping every snapshot is replaced with an empty state, so no click, hold or
            // press query can succeed, and the next live frame compares against all-up previous
            // states.
            if (_sleeping != 0)
            {
                // A negative count is left as it is, which keeps input asleep until Wake.
                if (_sleeping > 0)
                    _sleeping--;
                gamepad = new GamePadState();
                oldGamepad = new GamePadState();
                keyboard = new KeyboardState();
                oldKeyboard = new KeyboardState();
                return;
            }

            // input delays
            {
                // A zero timer stays zero until multiclick fires; otherwise it counts up and wraps
                // to 0 at multiclick_delay.
                if (multiclick_timer > 0)
                    multiclick_timer = (multiclick_timer+1) % multiclick_delay;
            }
            
            // Copied before the new read so buttonClick compares against the last frame; with a
            // negative player index the pad is not read and the old snapshot is kept.
            this.oldGamepad = gamepad;
            if (this.activePlayerIndex >= 0)
            {
                this.gamepad = GamePad.GetState((PlayerIndex)this.activePlayerIndex);
                update_rumble();

                if (this.waiting_button_press != null)
                {
                    Buttons? result = null;
                    // No early exit: if several listed buttons are down, the one latest in
                    // ButtonList wins.
                    foreach (Buttons btn in ButtonList)
                    {
                        if (this.buttonPress(btn))
                            result = btn;
                    }
                    if (result != null)
                    {
                        this.waiting_button_press(result.Value);
                        this.waiting_button_press = null;
                        // After a capture, all input sleeps for 30 frames.
                        InputHelper.Sleep(30);
                    }
                    // While a button capture is pending, resolved or not, this frame's pad state
                    // is hidden from every other query.
                    this.gamepad = new GamePadState();
                }
            }


            {
                this.oldKeyboard = this.keyboard;
                this.keyboard = Keyboard.GetState();


                if (this.waiting_keyboard_press != null)
                {
                    // Only the first key GetPressedKeys returns is passed on.
                    Keys[] keys = this.keyboard.GetPressedKeys();
                    if (keys.Length > 0)
                    {
                        this.waiting_keyboard_press(keys[0]);
                        this.waiting_keyboard_press = null;
                        InputHelper.Sleep(30);
                    }
                    // As with the pad, a pending key capture hides this frame's keys from other
                    // queries.
                    this.keyboard = new KeyboardState();
                }
            }

            // Back on the pad closes an open help screen first, so the toggle below sees
            // showingHelp false for that same click.
            if (this.showingHelp && this.buttonClick(Buttons.Back))
                showingHelp=false;

            // && binds tighter than ||, so HELP toggles the screen either way, while BACK, ACCEPT
            // and PAUSE only close it when it is open. These click calls can switch favoriteInput
            // to Keyboard before the pad check below.
            if(this.click(Command.HELP)
                || this.showingHelp && 
                     (this.click(Command.BACK)
                      || this.click(Command.ACCEPT)
                      || this.click(Command.PAUSE)))
                this.showingHelp = !this.showingHelp;


            // With a pad connected the mode is forced back to Gamepad every frame; only keyboard
            // queries made after Update can leave it at Keyboard.
            if (gamepad.IsConnected)
                this.favoriteInput = InputMode.Gamepad;

                // Runs on every live frame regardless of the pad check above it.
                TestSticks();
            // Minimum icon opacity is 32, raised while the scene runs and the party's average
            // level is under 5. Example: average level 2.5 gives (2.5 / 5 * 128) + 32 = 96, and
            // level 0 gives 160.
            if (Globals.scene != null
                && !Globals.scene.paused
                )
            {
                if (Globals.game_party != null && Globals.game_party.avg_level<5)
                {
                    min_opacity=(((int)((5f - Globals.game_party.avg_level) / 5 * 128))+32);
                }else
                    min_opacity = 32;
            }
            else
                min_opacity = 32;

            // The icon fades by one step per frame down to min_opacity and never below it; when
            // the minimum rises the opacity jumps straight up to it.
            HelpIconOpacity = (byte)Math.Max(min_opacity,HelpIconOpacity - 1);
            HelpIconColor.A = HelpIconOpacity;
            
            // Setting RGB equal to alpha fades the white icon toward transparent black in step
            // with its alpha.
            HelpIconColor.R = HelpIconColor.G = HelpIconColor.B = HelpIconColor.A;
        }
        
        private decimal min_opacity=32;
        Vector2 off = new Vector2(128, 64) / 2;
        Vector2 c1 = Vector2.One * 64;
        Vector2 c2 = new Vector2(128, 64);
        int jpx = 1, jpy = 2;
        private void Update_Keyboard()
        {
            oldKeyboard = keyboard;
            keyboard = Keyboard.GetState();

            if (waiting_keyboard_press != null)
            {
                Keys[] keys = keyboard.GetPressedKeys();
                if (keys.Length > 0)
                {
                    waiting_keyboard_press(keys[0]);
                    waiting_keyboard_press = null;
                    InputHelper.Sleep(30);
                }
                keyboard = new KeyboardState();
            }
        }

        /// <summary>
        /// Updates the virtual joypad, saves the current state in vjoypad_position[0]
        /// </summary>
        private void updateVirtualJoypad()
        {
            int virtualX = Globals.Device.PresentationParameters.BackBufferWidth / 2;
            {
                bool left = false;
                bool right = false;

                // Every frame starts from zeroed positions with the left stick Resting and the
                // right stick Inactive, so TestStick never classifies the right stick.
                vjoypad_px_current[1] = Vector2.Zero;
                vjoypad_position[1] = Vector2.Zero;
                vjoypad_px_current[0] = Vector2.Zero;
                vjoypad_position[0] = Vector2.Zero;
                stick_states[0] = StickState.Resting;
                stick_states[1] = StickState.Inactive;


                if (this.gamepad.IsConnected) 
                {
                    // if the pad is being used, the position will be chosen by the axis
                    var ts = this.gamepad.ThumbSticks.Left;
                    
                    // Positions were just zeroed, so any nonzero left thumbstick reading is copied
                    // into vjoypad_position[0].
                    if (ts.Length() > this.vjoypad_position[0].Length())
                    {
                        this.stick_states[0] = StickState.Resting;
                        this.vjoypad_position[0] = this.gamepad.ThumbSticks.Left;
                    }
                }

                old_vjoypad_active = vjoypad_active;
                // With auto-hide on, both pads are marked inactive, as left and right are never
                // set true here; otherwise both are active and anchored to the bottom corners of
                // the back buffer, scaled by inputScale. Example: 1280x720 at scale 1 puts them at
                // (100, 620) and (1130, 570).
                if (RPG.Preferences.instance.inputModeAutoHide)
                {
                    vjoypad_active = new bool[] { left, right };
                }
                else
                {
                    vjoypad_active = new bool[] { true, true };

                    vjoypad_px_neutral[0] = new Vector2(100 * RPG.Preferences.instance.inputScale, Globals.Device.PresentationParameters.BackBufferHeight - 100* RPG.Preferences.instance.inputScale);
                    vjoypad_px_neutral[1] = new Vector2(Globals.Device.PresentationParameters.BackBufferWidth - 150 * RPG.Preferences.instance.inputScale, Globals.Device.PresentationParameters.BackBufferHeight - 150* RPG.Preferences.instance.inputScale);
                }

            }
        }
        /// <summary>
        /// Saves last frame's states before updateVirtualJoypad overwrites them; stickClick depends
        /// on this order.
        /// </summary>
        private void TestSticks()
        {
            this.old_stick_states[0] = this.stick_states[0];
            this.old_stick_states[1] = this.stick_states[1];

            updateVirtualJoypad();
            if (this.gamepad.IsConnected)
            {
                
                TestStick(vjoypad_position[0],0);
                TestStick(vjoypad_position[1],1);
            }
            else
            {
                // Without a pad both sticks report Resting, so no direction can fire.
                this.stick_states[0] = StickState.Resting;
                this.stick_states[1] = StickState.Resting;
            }
        }
        /// <summary>
        /// Classifies a deflection longer than StickSensibility by its dominant axis; ties go to
        /// the vertical axis and positive Y is Up. Example: (0.6, -0.3) has length 0.67 with |X|
        /// &gt; |Y|, giving Right; (0.3, 0.3) has length 0.42 and keeps the state
        /// updateVirtualJoypad set.
        /// </summary>
        private void TestStick(Vector2 state, int pos)
        {
            if (this.stick_states[pos] == StickState.Inactive)
                return;
            //  State tells how much the stick has moved
            if (state.Length() > StickSensibility)
            {
                if (Math.Abs(state.X) > Math.Abs(state.Y))
                {
                    if (state.X > 0)
                        this.stick_states[pos] = StickState.Right;
                    else
                        this.stick_states[pos] = StickState.Left;
                }
                else
                {
                    if (state.Y > 0)
                        this.stick_states[pos] = StickState.Up;
                    else
                        this.stick_states[pos] = StickState.Down;
                }
            }
        }
        /// <summary>
        /// Clears all possible input triggers. Used after a menu closes to clear some old cache data.
        /// </summary>
        public void clear()
        {
            // Both old and current states become Resting, so a stick still held at the next Update
            // reads as a fresh stickClick. Keyboard and pad snapshots are not touched.
            this.old_stick_states = new StickState[] { StickState.Resting, StickState.Resting };
            this.stick_states = new StickState[] { StickState.Resting, StickState.Resting };
            this.vjoypad_active=new bool[2];
            this.vjoypad_position = new Vector2[] { Vector2.Zero, Vector2.Zero };
        }

        #endregion

        /// <summary>
        /// Returns 8 for UP, 2 for DOWN, 4 for LEFT, 6 for RIGHT and 0 for none; when several are
        /// held the earlier test in that order wins.
        /// </summary>
        internal int GetMoveDir()
        {
            if (this.hold(Command.UP))
                return 8;
            if (this.hold(Command.DOWN))
                return 2;
            if (this.hold(Command.LEFT))
                return 4;
            if (this.hold(Command.RIGHT))
                return 6;
            return 0;
        }        

        /// <summary>
        /// Read-once flag: a true read clears it, so a second read in the same frame returns false.
        /// </summary>
        public bool touchMainMenu
        {
            get
            {
                if (_touchMainMenu)
                {
                    _touchMainMenu = false;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A negative index makes Update skip pad polling until wait_press_start assigns a slot.
        /// </summary>
        public void clearPlayerIndex()
        {
            this._activePlayerIndex=-1;
        }


        #region  // Help and back icons
        /// <summary>
        /// Does nothing until LoadContent has set HelpIcon. The help icon sits at the top right of
        /// the render-target viewport and the back icon at its top left; both rectangles take the
        /// help icon's scaled size.
        /// </summary>
        internal void InitializeIcons()
        {
            if (this.content_loaded)
            {
                // faz a medida no caso de mudança de resolução em jogo.
                HelpIconPosition = new Vector2(Globals.Device.PresentationParameters.BackBufferWidth - Globals.bufferToRTViewport.X - (this.HelpIcon.Width) * RPG.Preferences.instance.inputScale, Globals.bufferToRTViewport.Y);
                BackIconPosition = new Vector2(Globals.bufferToRTViewport.X, Globals.bufferToRTViewport.Y);

                HelpIconRect = new Rectangle((int)HelpIconPosition.X, (int)HelpIconPosition.Y,
                    (int)(this.HelpIcon.Width * RPG.Preferences.instance.inputScale),
                    (int)(this.HelpIcon.Height * RPG.Preferences.instance.inputScale));
                BackIconRect = new Rectangle((int)BackIconPosition.X, (int)BackIconPosition.Y,
                    (int)(this.HelpIcon.Width * RPG.Preferences.instance.inputScale),
                    (int)(this.HelpIcon.Height * RPG.Preferences.instance.inputScale));
            }
        }

        internal void LoadContent()
        {
            // The flag must be set before InitializeIcons runs, since that method checks it.
            this.HelpIcon = RPG.Cache.System("HelpIcon");
            this.content_loaded = true;

            InitializeIcons();
        }
        Rectangle helpPicRect = new Rectangle(0, 0, 0, 0);
        Rectangle videoHelpRect = new Rectangle(0, 300, 400, 174);

        /// <summary>
        /// Static, so every InputHelper shares one icon layout and the last InitializeIcons call
        /// wins.
        /// </summary>
        static Vector2 HelpIconPosition;
        static Vector2 BackIconPosition;

        static Rectangle HelpIconRect;
        static Rectangle BackIconRect;

        internal void Draw()
        {
            if (!Globals.UIEnabled) return;

            if (this.override_touch_system)
                return;
            if (!this.content_loaded)
                return;

            if (this.showingHelp)
            {
                // Update the image if the player is on a different language


                //help pic
                string r;

                // Reloads only when the cached texture's name differs from the expected one; once
                // a localized lookup has failed the expected language is ENG, which stops a reload
                // every frame.
                if (HelpScreen == null
                    || (HelpScreen.Name != string.Format(input_help_pattern,
                    this.favoriteInput.ToString(),
                    help_screen_loc_not_found ? "ENG" : Vocab.language_abbrev)))
                {
                    r = this.favoriteInput.ToString();
                    HelpScreen = RPG.Cache.System(string.Format(input_help_pattern,
                        r,
                        Vocab.language_abbrev));
                    // A texture with an empty Name is treated as a failed lookup and the English
                    // variant is loaded instead.
                    if (HelpScreen.Name=="")
                    {
                        HelpScreen = RPG.Cache.System(string.Format(input_help_pattern,
                            r,"ENG"));
                        help_screen_loc_not_found = true;
                    }else
                        help_screen_loc_not_found = false;
                }

                // Work the RenderTarget area
                helpPicRect = Globals.bufferToRTViewport.Bounds;
                // Scale-to-fit: the axis with the larger image-to-viewport ratio limits the size
                // and the other axis is centred. Example: a 1920x1080 image in a 1280x960 viewport
                // gives ratios 1.5 and 1.125, so the height becomes 720 and the image starts 120
                // pixels down.
                float x_r = (float)HelpScreen.Width / helpPicRect.Width;
                float y_r = (float)HelpScreen.Height / helpPicRect.Height;
                //Depends on the image original size
                if (x_r > y_r)
                {
                    // Recalculates the scale to fit the screen
                    int new_height = (int)(HelpScreen.Height / x_r);

                    // keeps the image inside the screen
                    helpPicRect.Y += (helpPicRect.Height - new_height) / 2;
                    helpPicRect.Height = new_height;
                }
                else
                {
                    // Recalculates the scale to fit the screen
                    int new_width = (int)(HelpScreen.Width / y_r);

                    // keeps the image inside the screen
                    helpPicRect.X += (helpPicRect.Width - new_width) / 2;
                    helpPicRect.Width = new_width;
                }

                
                Globals.SpriteBatch.Draw(HelpScreen, helpPicRect, Color.White);
                
            }
            {// Helpicon
                // The label follows favoriteInput: the pad button name, the F1 key, or the
                // localized help word for touch and any other mode.
                if (HelpIconColor.A > 0)
                {
                    {
                        Globals.SpriteBatch.Draw(this.HelpIcon, HelpIconPosition, null, this.HelpIconColor, 0, Vector2.Zero, RPG.Preferences.instance.inputScale, SpriteEffects.None, 0);

                        switch (this.favoriteInput)
                        {
                            case InputMode.Gamepad:
                                Globals.SpriteBatch.DrawString(Globals.Fonts[0],
                                    "Back",
                                    HelpIconPosition + new Vector2(16, 12) * RPG.Preferences.instance.inputScale,
                                    this.HelpIconColor, 0, Vector2.Zero, RPG.Preferences.instance.inputScale, SpriteEffects.None, 1);
                                break;

                            case InputMode.Keyboard:
                                Globals.SpriteBatch.DrawString(Globals.Fonts[0],
                                    "  F1",
                                    HelpIconPosition + new Vector2(16, 12) * RPG.Preferences.instance.inputScale,
                                    this.HelpIconColor, 0, Vector2.Zero, RPG.Preferences.instance.inputScale, SpriteEffects.None, 1);
                                break;

                            case InputMode.Touch:
                            default:
                                Globals.SpriteBatch.DrawString(Globals.Fonts[0],
                                    Vocab.help,
                                    HelpIconPosition + new Vector2(16, 12) * RPG.Preferences.instance.inputScale,
                                    this.HelpIconColor, 0, Vector2.Zero, RPG.Preferences.instance.inputScale, SpriteEffects.None, 1);
                                break;
                        }
                    }
                }
            }
            {// Sleeping
                // Shown only for an indefinite sleep from Sleep(); a counted sleep shows nothing.
                if (InputHelper._sleeping < 0)
                {
                    Globals.SpriteBatch.DrawString(Globals.Fonts[0],
                            "Please wait...",
                            Vector2.One * 16,
                        Color.Red, 0f,
                            Vector2.Zero, 1, SpriteEffects.None, 1);
                }
            }
        }

        
        #endregion

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the analog case needs a left-stick deflection above
        /// StickSensibility and below 0.9; e.g. 0.7 runs, a full 1.0 push does not.
        /// </summary>
        public bool run()
        {
            return this.hold(Command.RUN) || vjoypad_position[0].Length()>StickSensibility && vjoypad_position[0].Length()<.9f;
        }

        public bool turbo
        {
            get
            {
                return this.hold(Command.CTRL);
            }
        }

        internal void set_rumble(float max_f, int frames)
        {
            frames %= rumble_buffer_size;
        }
        internal void update_rumble()
        {
        }

        /// <summary>
        /// Polls slots 0 to 3 once and takes the first pad holding Start; if none is pressed the
        /// index stays as it was, and gamepad is left with the state of the last slot polled.
        /// </summary>
        internal void wait_press_start()
        {
            for (int i = 0; i < 4; i++)
            {
                this.gamepad = GamePad.GetState((PlayerIndex)i);

                if (this.gamepad.IsButtonDown(Buttons.Start))
                {
                    this._activePlayerIndex = i;
                    return;
                }
            }
        }

        internal bool generic_back()
        {
            return this.click(Command.BACK);
        }

        /// <summary>The command a script names (LEFT, ACCEPT, BACK ...).</summary>
        internal static Command CommandFromString(string name)
        {
            // Matching is case-insensitive, so "accept" works; an unknown name throws
            // ArgumentException and a null name throws NullReferenceException.
            switch (name.ToUpperInvariant())
            {
                case "LEFT": return Command.LEFT;
                case "RIGHT": return Command.RIGHT;
                case "UP": return Command.UP;
                case "DOWN": return Command.DOWN;
                case "RUN": return Command.RUN;
                case "BACK": return Command.BACK;
                case "ACCEPT": return Command.ACCEPT;
                case "HELP": return Command.HELP;
                case "PAUSE": return Command.PAUSE;
                case "CTRL": return Command.CTRL;
                case "SPACE": return Command.SPACE;
                case "PAGELEFT": return Command.PAGELEFT;
                case "PAGERIGHT": return Command.PAGERIGHT;
                case "ADD": return Command.ADD;
                case "SUBTRACT": return Command.SUBTRACT;
                default: throw new ArgumentException("Unknown command " + name);
            }
        }

        /// <summary>
        /// Overwrites any running count rather than adding to it; the counter is static, so input
        /// pauses for every instance.
        /// </summary>
        internal static void Sleep(int frames)// Input(being in one above the scene priority list)
        {
            _sleeping = frames;
        }
        /// <summary>
        /// Sleeps until Wake, and makes Draw show the wait notice meanwhile.
        /// </summary>
        internal static void Sleep()// Input(being in one above the scene priority list)
        {
            _sleeping = -1;
        }
        internal static void Wake()
        {
            _sleeping = 0;
        }

        /// <summary>
        /// Help-icon tint, rebuilt each Update from HelpIconOpacity.
        /// </summary>
        public Color HelpIconColor = Color.White;
        public byte HelpIconOpacity=0;
        /// <summary>
        /// When true, Draw returns at once and renders nothing.
        /// </summary>
        public bool override_touch_system = false;
        
    }
}
