// Window_NumberInput: the number the interpreter asks for (Show Text + Input Number, command 103), shown by
// Window_Message under its text: digits_max digits, a cursor on one digit, Up/Down change that digit, Left/Right
// move between the digits (RPG Maker VX's Window_NumberInput).
using System;
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    internal class Window_NumberInput : Window_Base
    {
        #region Fields

        private int _number;
        private int _digits_max;
        /// <summary>
        /// The digit under the cursor; 0 is the leftmost, most significant digit.
        /// </summary>
        private int index;

        #endregion

        #region Constructor

        public Window_NumberInput()
        {
            initialize(new Rectangle(0, 0, 544, 64));
            _number = 0;
            _digits_max = 6;
            index = 0;
            opacity = 0;
            active = false;
            z = 195;
            update_cursor();
        }

        #endregion

        #region Properties

        public int number
        {
            get { return _number; }
            set
            {
                // Clamps the value to what digits_max digits can show: with 6 digits, 1234567
                // becomes 999999 and -5 becomes 0. The cursor then returns to the leftmost digit.
                _number = Math.Min(Math.Max(value, 0), (int)Math.Pow(10, _digits_max) - 1);
                index = 0;
                update_cursor();
            }
        }

        public int digits_max
        {
            get { return _digits_max; }
            // Only stored: _number is not clamped again here, so the clamp uses whatever width is
            // in force when number is next set.
            set { _digits_max = value; }
        }

        #endregion

        #region Methods

        public void cursor_right(bool wrap)
        {
            // Without wrap, the cursor stops at the last digit. With wrap, it goes from the last
            // digit (5 of 6) back to 0.
            if (index < _digits_max - 1 || wrap)
            {
                index = (index + 1) % _digits_max;
            }
        }

        public void cursor_left(bool wrap)
        {
            if (index > 0 || wrap)
            {
                index = (index + _digits_max - 1) % _digits_max;
            }
        }

        public override void Update()
        {
            base.Update();
            if (active)
            {
                if (Globals.Input.multiclick(Command.UP) || Globals.Input.multiclick(Command.DOWN))
                {
                    Globals.Sound.play_cursor();
                    // Changes one digit without carrying into its neighbours. With 6 digits, index
                    // 2 and 123456: place is 1000 and n is 3, so the number drops to 120456, and
                    // Up makes it 124456. Down from a 0 gives 9.
                    int place = (int)Math.Pow(10, _digits_max - 1 - index);
                    int n = _number / place % 10;
                    _number -= n * place;
                    if (Globals.Input.press(Command.UP))
                    {
                        n = (n + 1) % 10;
                    }
                    else
                    {
                        n = (n + 9) % 10;
                    }
                    _number += n * place;
                }
                int last_index = index;
                if (Globals.Input.multiclick(Command.RIGHT))
                {
                    // The cursor passes an end only when Input.click is true for that key;
                    // otherwise it stops at the end.
                    cursor_right(Globals.Input.click(Command.RIGHT));
                }
                if (Globals.Input.multiclick(Command.LEFT))
                {
                    cursor_left(Globals.Input.click(Command.LEFT));
                }
                // Compared with the index from before both keys, so the cursor sound plays once
                // per move and not at all when the cursor is stopped at an end.
                if (index != last_index)
                {
                    Globals.Sound.play_cursor();
                }
                update_cursor();
            }
        }

        public void update_cursor()
        {
            // Uses the same x formula as the digits in Draw: each digit has a 16-pixel cell,
            // starting WLH / 2 + 24 from the left.
            cursor_rect = new Rectangle(WLH / 2 + 24 + index * 16, WLH / 2, 16, WLH);
        }

        public override void Draw()
        {
            base.Draw();
            fontColor = normal_color();
            // Leading zeros fill the width, so 42 with 6 digits reads "000042" and every cell has
            // a character.
            string s = _number.ToString().PadLeft(_digits_max, '0');
            for (int i = 0; i < _digits_max; i++)
            {
                draw_text_now(WLH / 2 + 24 + i * 16, WLH / 2, 16, WLH, s.Substring(i, 1), 1);
            }
        }

        #endregion
    }
}
