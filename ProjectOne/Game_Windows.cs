/*
 * Builds the game's on-screen windows: help bars, a timed popup, battle command, status and help
 * panels, the dialogue window and its battle variant, and the equipment and inventory lists. Most
 * of them share one pattern, where state is set through setter or refresh methods, then advanced
 * in Update and rendered in Draw through the inherited Window_Base drawing helpers. The dialogue
 * window is a per-frame state machine driven by Globals.game_message. It joins the pending lines
 * into one string and consumes it character by character, acting on embedded control codes, then
 * hands off to a pause, a choice cursor or a number-input child window. The item and equipment
 * lists rebuild their data from party or actor state on refresh and push the selected item's
 * description into a help window along with the selection time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using RPG;
using System.Text.RegularExpressions;

namespace ProjectOne
{
    /// <summary>
    /// Single-line text bar drawn at a fixed inset; text that is too long is drawn scrolling
    /// instead of static.
    /// </summary>
    class Window_Help : Window_Base
    {
        protected string text;
        protected int align;
        public int time;
        /// <summary>
        /// Length threshold for the static-versus-scrolling switch in Draw, which adds a slack of
        /// 8: a 56-character string is drawn static and a 57-character one scrolls.
        /// </summary>
        private static int max_drawable_length = 48;
        public Window_Help() { initialize(); }
        public Window_Help(Rectangle rect) { initialize(rect); }

        public void initialize()
        {
            // Default layout is the full 544-pixel width, one text row tall plus 32 pixels of
            // frame.
            base.initialize(new Rectangle(0, 0, 544, WLH + 32));
        }

        public void initialize(Rectangle rect)
        {
            base.initialize(rect);
        }

        public virtual void set_text(string text)
        {
            set_text(text, 0);
        }

        public virtual void set_text(string text, int align)
        {
            // Colour and fields are reset only when text or alignment actually changes, so calling
            // again with the same values every frame leaves the current font colour alone.
            if (this.text != text || this.align != align)
            {
                fontColor = normal_color();
                this.text = text;
                this.align = align;
            }
        }

        public override void Draw()
        {
            base.Draw();
            if (text != null)
            {
                if (text.Length > max_drawable_length + 8)
                {
                    // The public time counter, which owners such as Window_Item set from their
                    // selection time, is passed through so the scroll offset follows it.
                    draw_scrolling_text_now(4 + WLH / 2, WLH / 2, rectangle.Width - 40, WLH, text, align, time, 90, 10, max_drawable_length);
                }
                else
                {
                    draw_text_now(4 + WLH / 2, WLH / 2, rectangle.Width - 40, WLH, text, align);
                }
            }
        }
    }

    /// <summary>
    /// Popup that shows itself on every set_text and hides again after time_Max Update calls.
    /// </summary>
    class Window_AchiMessage : Window_Help
    {
        /// <summary>
        /// Number of Update calls the popup stays up after each set_text.
        /// </summary>
        private int time_Max = 180;
        public int timeTemp;
        public bool haveToStop;
        public Window_AchiMessage()
        {
            timeTemp = 0;
            visible = false;
        }

        public override void set_text(string text)
        {
            set_text(text, 0);
        }

        public override void set_text(string text, int align)
        {
            // The countdown restarts on every call, even when the text is unchanged and the base
            // class skips storing it.
            timeTemp = time_Max;
            visible = true;
            base.set_text(text, align);
        }

        public override void Update()
        {
            // With time_Max of 180, the popup stays visible for the next 180 Updates and is hidden
            // on the 181st, which also clears haveToStop.
            if (timeTemp > 0)
            {
                visible = true;
                timeTemp--;
            }
            else
            {
                visible = false;
                haveToStop = false;
            }
            base.Update();
        }
    }

    /// <summary>
    /// Battle command list that always holds four entries (attack, skill, guard, item), filled per
    /// battler by setup.
    /// </summary>
    class Window_ActorCommand : Window_Command
    {


        public Window_ActorCommand()
        {
            initialize();
        }

        public void initialize()
        {
            // Created with an empty command array and inactive; setup must run before the list has
            // any entries.
            initialize(128, new string[0], 1, 4, WLH);
            active = false;
        }

        /// <summary>
        /// Starts from the Vocab defaults. Only a Game_Actor whose class has skill_name_valid set
        /// replaces the skill label, so any other battler keeps the default. Every entry is
        /// re-enabled and the cursor is reset to the first command.
        /// </summary>
        public void setup(Game_Battler battler)
        {
            string attackName;
            string skillName;
            string guardName;
            string itemName;

            attackName = Vocab.attack;
            skillName = Vocab.skill;
            guardName = Vocab.guard;
            itemName = Vocab.item;
            if (battler is Game_Actor)
            {
                Game_Actor actor = battler as Game_Actor;
                if (actor.data_class.skill_name_valid)
                {
                    skillName = actor.data_class.skill_name;
                }
            }

            commands = new string[] { attackName, skillName, guardName, itemName };
            item_max = 4;
            // Sized from commands so that disableAll and enableAll cover each of the four entries.
            enabledChoices = new bool[commands.Length];
            for (int i = 0; i < enabledChoices.Length; ++i)
            {
                enabledChoices[i] = true;
            }
            index = 0;
        }

        internal void disableAll()
        {
            for (int i = 0; i < enabledChoices.Length; ++i)
            {
                enabledChoices[i] = false;
            }
        }

        internal void enableAll()
        {
            for (int i = 0; i < enabledChoices.Length; ++i)
            {
                enabledChoices[i] = true;
            }
        }
    }

    /// <summary>
    /// Pairs a screen rectangle with a delegate. The two-argument constructor sets click_required
    /// to true, and the three-argument one lets the caller choose.
    /// </summary>
    class TouchHandle
    {
        public Delegate evt;
        public Rectangle rect;
        public bool click_required;
        public TouchHandle(Rectangle rect, Delegate evt)
        {
            this.rect = rect;
            this.evt = evt;
            this.click_required = true;
        }
        public TouchHandle(Rectangle rect, Delegate evt, bool click_required)
        {
            this.rect = rect;
            this.evt = evt;
            this.click_required = click_required;
        }
    }

    /// <summary>
    /// Battle help bar that shows either plain text or one battler's name, state, HP and MP on a
    /// single row; setting one mode clears the other.
    /// </summary>
    class Window_BattleHelp : Window_Help
    {

        private Game_Battler battler;
        public Window_BattleHelp() { initialize(); }
        public void initialize()
        {
            base.initialize();
        }

        public override void set_text(string text)
        {
            set_text(text, 0);
        }

        public override void set_text(string text, int align)
        {
            if (this.text != text || this.align != align)
            {
                fontColor = normal_color();
                this.text = text;
                this.align = align;
            }
            // The battler is dropped on every call, even when the text did not change, so text
            // mode always takes over.
            this.battler = null;
        }

        public void set_battler(Game_Battler battler)
        {
            this.battler = battler;
            // Text is nulled so the base Draw skips its text and only the battler row is drawn.
            this.text = null;
        }

        public override void Draw()
        {
            if (visible)
            {
                base.Draw();
                if (battler != null)
                {
                    // Fields sit at fixed x offsets along one row: name, then state at +200, HP at
                    // +302 and MP at +438 from the half-row margin.
                    draw_actor_name(battler, WLH / 2, WLH / 2, 200);
                    draw_actor_state(battler, WLH / 2 + 200, WLH / 2, 96);
                    draw_actor_hp(battler, WLH / 2 + 174 + 128, WLH / 2, 120);
                    draw_actor_mp(battler, WLH / 2 + 310 + 128, WLH / 2, 70);
                }
            }
        }
    }

    /// <summary>
    /// Dialogue window. It pulls lines from Globals.game_message, types them out with control codes
    /// for colour, waits, pauses and icons, and then runs a pause, choice or number-input step
    /// before clearing the message.
    /// </summary>
    class Window_Message : Window_Selectable
    {
        Regex getChar = new Regex(@"[\S\s]");
        protected string text;
        private int line_count;
        public int wait_count;
        private int background;
        public static Texture2D dimBackground;
        private int position = 2;
        private bool show_fast;
        private bool line_show_fast;
        private bool pause_skip;
        /// <summary>
        /// Lines per page. When a fourth line break is reached with text still left, typing pauses
        /// and the next confirm starts a new page.
        /// </summary>
        private static int MAX_LINE = 4;
        /// <summary>
        /// Source rectangle of the pause arrow in the windowskin; input_pause moves it to animate
        /// the arrow.
        /// </summary>
        private Rectangle small_arrow_rectangle = new Rectangle(97, 65, 14, 14);
        private bool nextLine;
        private bool p;
        private Window_NumberInput number_input_window;

        public Window_Message() { initialize(true); }
        public Window_Message(bool has_gold_window) { initialize(has_gold_window); }

        /// <summary>
        /// Starts fully closed (openness 0), inactive and with no cursor (index -1).
        /// </summary>
        public void initialize(bool has_gold_window)
        {
            base.initialize(new Rectangle(0, 288, 544, 128));
            z = 190;
            active = false;
            index = -1;
            openness = 0;
            opening = false;
            closing = false;
            text = null;
            contents_x = 0;
            contents_y = 0;
            line_count = 0;
            wait_count = 0;
            background = 0;
            position = 2;
            show_fast = false;
            line_show_fast = false;
            pause_skip = false;
            if (has_gold_window)
            {
                create_gold_window();
            }
            create_number_input_window();
            create_back_sprite();
        }

        public override void Dispose()
        {
            base.Dispose();
            dispose_number_input_window();
            dispose_back_sprite();
        }

        /// <summary>
        /// Child windows and the fast-forward flag are updated first. While no open or close
        /// animation is running, exactly one branch runs per frame, in priority order: count down a
        /// wait, handle pause input, handle choice input, handle number input, type more text,
        /// start a pending message, or else close.
        /// </summary>
        public override void Update()
        {
            base.Update();
            update_gold_window();
            update_number_input_window();
            update_back_sprite();
            update_show_fast();
            if (!opening && !closing)
            {
                if (wait_count > 0)
                {
                    wait_count--;
                }
                else if (pause)
                {
                    input_pause();
                }
                else if (active)
                {
                    input_choice();
                }
                else if (number_input_window.active)
                {
                    input_number();
                }
                else if (text != null)
                {
                    update_message();
                }
                else if (@continue)
                {
                    start_message();
                    open();
                    // The shared visible flag follows the window, so other code can see that a
                    // message is showing.
                    Globals.game_message.visible = true;
                }
                else if (!(this is Window_BattleMessage) || ((Window_BattleMessage)this).lines.Count == 0)
                {
                    close();
                    // closing is true while the close animation runs, so visible stays true until
                    // the window has finished closing.
                    Globals.game_message.visible = closing;
                }
            }
            // The battle subclass is left to manage its own visibility.
            if (!(this is Window_BattleMessage))
            {
                visible = Globals.game_message.visible;
            }
        }

        public void create_gold_window()
        {

        }

        public void create_number_input_window()
        {
            number_input_window = new Window_NumberInput();
            number_input_window.visible = false;
        }

        public void create_back_sprite()
        {

        }

        public void dispose_gold_window()
        {

        }

        public void dispose_number_input_window()
        {
            number_input_window.Dispose();
        }

        public void dispose_back_sprite()
        {

        }

        public void update_gold_window()
        {

        }

        public void update_number_input_window()
        {
            number_input_window.Update();
        }

        public void update_back_sprite()
        {

        }

        /// <summary>
        /// Fast-forward is off while paused or not fully open. An accept click turns it on only
        /// when wait_count is below 2, it stays on while accept is held, and releasing accept turns
        /// it off.
        /// </summary>
        public void update_show_fast()
        {
            if (pause || openness < 255)
            {
                show_fast = false;
            }
            else if ((Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept) && wait_count < 2)
            {
                show_fast = true;
            }
            else if (!Globals.Input.press(Command.ACCEPT) && !Globals.Input.delayedAccept)
            {
                show_fast = false;
            }
            // Together with the decrement in Update this removes two wait ticks per frame, so a
            // 15-tick wait ends after about 8 frames.
            if (show_fast && wait_count > 0)
            {
                wait_count--;
            }
        }

        /// <summary>
        /// Tells Update whether a new message may start. A pending number input counts even with no
        /// text, and otherwise the texts must be non-empty.
        /// </summary>
        public bool @continue
        {
            get
            {
                if (Globals.game_message.num_input_variable_id > 0)
                {
                    return true;
                }
                if (Globals.game_message.texts == null)
                {
                    return false;
                }
                if (Globals.game_message.texts.Count == 0)
                {
                    return false;
                }
                // Outside battle, an already open window whose background or position differs from
                // the new message returns false. Update then closes it, and once openness reaches
                // 0 the message starts with the new layout.
                if (openness > 0 && !Globals.game_temp.in_battle)
                {
                    if (background != Globals.game_message.background)
                    {
                        return false;
                    }
                    if (position != Globals.game_message.position)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Each line is terminated by '\0', and lines from choice_start onward are indented four
        /// spaces to leave room for the cursor. For example, texts Hi, Yes, No with choice_start 1
        /// give "Hi\0    Yes\0    No\0".
        /// </summary>
        public void start_message()
        {
            text = "";
            for (int i = 0; i < Globals.game_message.texts.Count; i++)
            {
                if (i >= Globals.game_message.choice_start)
                {
                    text += "    ";
                }
                text += Globals.game_message.texts[i] + "\0";
            }
            item_max = Globals.game_message.choice_max;

            // reset_window must run before new_page, because new_page reads the position it sets.
            reset_window();
            new_page();

            Globals.game_message.update();
        }

        /// <summary>
        /// Clears the positioned glyph list and resets line and fast-forward state. For positions
        /// below 4 the content origin returns to the top left, shifted right by 112 pixels when a
        /// face is shown. Position 4 keeps the origin set by reset_window.
        /// </summary>
        public void new_page()
        {
            textToDraw = new List<MessageItem>();
            if (position < 4)
            {
                if (Globals.game_message.face_name == "")
                {
                    contents_x = 0;
                }
                else
                {
                    index = -1;
                    contents_x = 112;
                }

                contents_y = 0;
            }
            line_count = 0;
            nextLine = false;
            show_fast = false;
            line_show_fast = false;
            pause_skip = false;
            fontColor = text_color(0);
        }

        public void new_line()
        {
            line_count++;
            line_show_fast = false;
        }

        public void convert_special_characters()
        {

        }

        /// <summary>
        /// Copies background and position from the message data, and only background 0 gets an
        /// opaque frame. In battle only the vertical slot changes, while elsewhere positions 0 to 2
        /// set a full-width box and position 4 builds a bubble sized to its text.
        /// </summary>
        public void reset_window()
        {
            background = Globals.game_message.background;
            position = Globals.game_message.position;
            if (background == 0)
            {
                opacity = 255;
            }
            else
            {
                opacity = 0;
            }
            if (Globals.scene is Scene_Battle)
            {
                switch (position)
                {
                    case 0:
                        rectangle.Y = 0;
                        break;
                    case 1:
                        rectangle.Y = 144;
                        break;
                    case 2:
                        rectangle.Y = 288;
                        break;
                }
            }
            else
            {
                switch (position)
                {
                    case 0:
                        setXY(0, 0);
                        rectangle.Width = 544;
                        rectangle.Height = 128;
                        break;
                    case 1:
                        setXY(0, 144);
                        rectangle.Width = 544;
                        rectangle.Height = 128;
                        break;
                    case 2:
                        setXY(0, 288);
                        rectangle.Width = 544;
                        rectangle.Height = 128;
                        break;
                    case 4:
                        Vector2 size = MeasureText(text);

                        float spaceWidth = (Globals.Fonts[0].MeasureString(" ").X);
                        // Centres each line inside the widest one by adding one space on both
                        // sides for every two spaces' width of slack. With a slack of 5 spaces the
                        // loop runs for 5 and 3 and stops at 1, so the line gets two spaces on
                        // each side.
                        foreach (string line in text.Split(new char[] { '\0', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            string padded = line;
                            for (float lineSpaceWidth = (size.X - MeasureText(line).X); lineSpaceWidth > 2 * spaceWidth; lineSpaceWidth -= 2 * spaceWidth)
                            {
                                padded = " " + padded + " ";
                            }
                            text = text.Replace(line, padded);
                        }
                        // The text is measured again because padding changed the line widths.
                        size = MeasureText(text);

                        // The bubble is the text width plus one row height of margin, with a fixed
                        // height of 64.
                        int width = (int)size.X + WLH;
                        int height = 64;
                        rectangle.Width = width;
                        rectangle.Height = height;

                        if (Globals.scene is Scene_Map)
                        {
                            // The bubble is centred on the player horizontally and placed 40
                            // pixels above them. Both coordinates are clamped to the map size, and
                            // x is then shifted left by half of the map width beyond 544.
                            setXY(Math.Min(Math.Max(Globals.game_player.screen_x - width / 2, 0), Globals.getMapSize().X - width) - (Globals.getMapSize().X - 544) / 2, Math.Min(Math.Max(Globals.game_player.screen_y - height - 40, 0), Globals.getMapSize().Y - height));
                        }
                        else
                        {
                            center();
                        }

                        contents_x = WLH / 2;
                        contents_y = WLH / 2 - 4;
                        break;
                }
            }
        }

        /// <summary>
        /// Runs the same layout rules as update_message without drawing or changing window state,
        /// returning the right and bottom extent of the glyphs placed. Only the first MAX_LINE
        /// lines are counted, and control codes are skipped along with their argument characters.
        /// </summary>
        private Vector2 MeasureText(string text)
        {
            List<MessageItem> ttd = new List<MessageItem>();
            int width = 0;
            int height = 0;
            int lineAmount = 0;
            bool nextLine = false;
            while (true)
            {
                if (text == "")
                {
                    break;
                }
                char c = text[0];
                text = text.Substring(1);
                switch (c)
                {
                    case '\0':
                        lineAmount++;
                        if (lineAmount >= MAX_LINE)
                        {
                            // Emptying the local copy ends the measuring loop once the line limit
                            // is reached.
                            text = "";
                        }
                        else
                        {
                            nextLine = true;
                        }
                        break;
                    case '\x0001':
                        text = text.Remove(0, 2);
                        continue;
                    case '\x0002':
                        text = text.Remove(0, 4);
                        continue;
                    case '\x0003':
                    case '\x0004':
                    case '\x0005':
                    case '\x0006':
                    case '\x0007':
                    case '\x0008':
                        text = text.Remove(0, 1);
                        break;
                    case '\x0009':
                        text = text.Remove(0, 4);
                        IconToDraw iTD = new IconToDraw();
                        if (nextLine)
                        {
                            iTD.pos.X = 0;
                            iTD.pos.Y = lineAmount * Window_Base.WLH;
                            nextLine = false;
                        }
                        else
                        {
                            if (ttd.Count == 0)
                            {
                                iTD.pos.X = contents_x;
                                iTD.pos.Y = lineAmount * Window_Base.WLH;
                            }
                            else
                            {
                                iTD.pos.X = ttd[ttd.Count - 1].right + 4;
                                iTD.pos.Y = lineAmount * Window_Base.WLH;
                            }
                        }
                        ttd.Add(iTD);
                        break;

                    default:
                        if (ttd.Count == 0)
                        {
                            // The first glyph goes at the origin. Each later glyph starts at the
                            // previous one's right edge, or at x 0 on the next row right after a
                            // line break.
                            ttd.Add(make_ttd(0, 0, 40, WLH, "" + c, 0));
                        }
                        else
                        {
                            float x;
                            float y;
                            if (nextLine)
                            {
                                x = 0;
                                y = Window_Base.WLH * lineAmount;
                                nextLine = false;
                            }
                            else
                            {
                                x = ttd[ttd.Count - 1].right;
                                y = Window_Base.WLH * lineAmount;
                            }
                            ttd.Add(make_ttd((int)x, (int)y, 40, WLH, "" + c, 0));
                        }
                        break;
                }
                // The extent is updated after every character, so the widest line wins even when a
                // later line is shorter.
                if (ttd.Count > 0)
                {
                    width = (int)Math.Max(width, ttd[ttd.Count - 1].right);
                    height = (int)Math.Max(height, ttd[ttd.Count - 1].bottom);
                }
            }
            if (ttd.Count > 0)
            {
                width = (int)Math.Max(width, ttd[ttd.Count - 1].right);
                height = (int)Math.Max(height, ttd[ttd.Count - 1].bottom);
            }

            return new Vector2(width, height);
        }

        public void terminate_message()
        {
            active = false;
            pause = false;
            index = -1;

            Globals.game_message.fireMainProc();
            textToDraw = new List<MessageItem>();
            Globals.game_message.Clear();
        }

        /// <summary>
        /// Consumes the text from the front. Normal characters are appended as glyphs placed after
        /// the previous one, and codes 1 to 9 change colour, wait, pause, fast-line mode, skip mode
        /// or insert an icon.
        /// </summary>
        public void update_message()
        {
            while (true)
            {
                if (text == "")
                {
                    finish_message();
                    break;
                }
                char c = text[0];
                text = text.Substring(1);
                switch (c)
                {
                    case '\0':
                        new_line();
                        // A page is full after MAX_LINE breaks; pausing only when text remains
                        // leaves the last page to finish_message.
                        if (line_count >= MAX_LINE && (text != ""))
                        {
                            pause = true;
                        }
                        nextLine = true;
                        break;
                    case '\x0001':
                        char fT = text[0];
                        // Colour code: the next two characters are a decimal palette index, so
                        // "\x0001" followed by "03" selects text_color(3).
                        int n = int.Parse(fT + "" + text[1]);
                        text = text.Remove(0, 2);
                        fontColor = text_color(n);
                        continue;
                    case '\x0002':
                        // The four characters after this code are dropped without effect.
                        text = text.Remove(0, 4);
                        continue;

                    case '\x0003':
                        // Waits of 15 and 60 ticks are counted down in Update before any more text
                        // is consumed.
                        wait_count = 15;
                        break;
                    case '\x0004':
                        wait_count = 60;
                        break;
                    case '\x0005':
                        pause = true;
                        break;
                    case '\x0006':
                        line_show_fast = true;
                        break;
                    case '\x0007':
                        line_show_fast = false;
                        break;
                    case '\x0008':
                        pause_skip = true;
                        break;
                    case '\x0009':
                        try
                        {
                            // Icon code: up to four following characters are removed and parsed as
                            // the icon index, so "0012" gives icon 12. The characters are removed
                            // before parsing, so an unparsable index drops them and places no
                            // icon.
                            string sIcon = text.Substring(0, Math.Min(text.Length, 4));
                            text = text.Remove(0, sIcon.Length);
                            int icon = int.Parse(sIcon);
                            IconToDraw iTD = new IconToDraw();
                            iTD.index = icon;
                            if (nextLine)
                            {
                                iTD.pos.X = 0;
                                iTD.pos.Y = line_count * Window_Base.WLH;
                                nextLine = false;
                            }
                            else
                            {
                                if (textToDraw.Count == 0)
                                {
                                    iTD.pos.X = 0;
                                    iTD.pos.Y = line_count * Window_Base.WLH;
                                }
                                else
                                {
                                    // An icon after other glyphs is placed 4 pixels past the
                                    // previous glyph's right edge.
                                    iTD.pos.X = textToDraw[textToDraw.Count - 1].right + 4;
                                    iTD.pos.Y = line_count * Window_Base.WLH;
                                }
                            }
                            textToDraw.Add(iTD);
                        }
                        catch
                        {
                        }
                        break;
                    default:
                        if (textToDraw.Count == 0)
                        {
                            textToDraw.Add(make_ttd(0, 0, 40, WLH, "" + c));
                        }
                        else
                        {
                            float x;
                            float y;
                            if (nextLine)
                            {
                                x = 0;
                                y = Window_Base.WLH * line_count;
                                nextLine = false;
                            }
                            else
                            {
                                x = textToDraw[textToDraw.Count - 1].right;
                                y = Window_Base.WLH * line_count;
                            }
                            textToDraw.Add(make_ttd((int)x, (int)y, 40, WLH, "" + c));
                        }
                        break;
                }
                // Only in fast-forward mode does the loop go on to the next character in the same
                // frame, and it stops early for line_show_fast, a pending wait, or a break after
                // the fourth line. Otherwise one character is consumed per frame.
                if (!show_fast || line_show_fast || wait_count > 0 || (nextLine && line_count > 3))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Chooses what follows the typed text: choices, then number input, then immediate
        /// termination when pause_skip was set, otherwise a pause waiting for confirm. The 10-tick
        /// wait stops a still-held confirm from acting at once, and a null text stops
        /// update_message from running again.
        /// </summary>
        public void finish_message()
        {
            if (Globals.game_message.choice_max > 0)
            {
                start_choice();
            }
            else if (Globals.game_message.num_input_variable_id > 0)
            {
                start_number_input();
            }
            else if (pause_skip)
            {
                terminate_message();
            }
            else
            {
                pause = true;
            }
            wait_count = 10;
            text = null;
        }

        public void start_choice()
        {
            active = true;
            index = 0;
        }

        /// <summary>
        /// Seeds the input from the target game variable and puts it under the last typed line,
        /// shifted 112 pixels right when a face is shown.
        /// </summary>
        public void start_number_input()
        {
            number_input_window.digits_max = Globals.game_message.num_input_digits_max;
            number_input_window.number = Globals.game_variables[Globals.game_message.num_input_variable_id];
            if (Globals.game_message.face_name == "")
            {
                number_input_window.setXY(rectangle.X, rectangle.Y + line_count * WLH);
            }
            else
            {
                number_input_window.setXY(rectangle.X + 112, rectangle.Y + line_count * WLH);
            }
            number_input_window.active = true;
            number_input_window.visible = true;
        }

        public override void update_cursor()
        {
            if (index >= 0)
            {
                cursor_rect = item_rect(index);
            }
            else
            {
                cursor_rect = new Rectangle();
            }
        }

        public override Rectangle item_rect(int index)
        {
            Rectangle rect = new Rectangle(0, 0, 0, 0);
            // Choice rows start at the choice_start line. For choice_start 1 and index 0, Y is
            // WLH/2 + WLH. The 112-pixel face offset is dropped when there is no face or the face
            // is drawn on the right.
            rect.X = WLH / 2 + (Globals.game_message.face_name.Length == 0 || Globals.game_message.reverse_face ? 0 : 112);
            rect.Y = WLH / 2 + (Globals.game_message.choice_start + index) * WLH;
            rect.Width = contents.Width - rect.X;
            rect.Height = WLH;
            return rect;
        }

        /// <summary>
        /// Back or accept both confirm a pause.
        /// </summary>
        public void input_pause()
        {
            if (Globals.Input.click(Command.BACK) || Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            {
                closeMessageEvt();
            }
            // The arrow cycles through four cells in the windowskin, advancing every 10 ticks of
            // t: t 0 to 9 gives offset (0,0), 10 to 19 gives (16,0), 20 to 29 gives (0,16) and 30
            // to 39 gives (16,16).
            small_arrow_rectangle.X = 96 + (t / 10 % 2) * 16 + 1;
            small_arrow_rectangle.Y = 64 + ((t / 10 % 4) / 2) * 16 + 1;
        }

        /// <summary>
        /// With text left and a full page, a new page starts. With text left after a \x0005 pause
        /// on a page that is not full, typing just resumes on the same page. With no text left the
        /// message ends.
        /// </summary>
        public void closeMessageEvt()
        {
            pause = false;
            if (text != null && text != "")
            {
                if (line_count >= MAX_LINE)
                {
                    new_page();
                }
            }
            else
            {
                terminate_message();
            }
        }

        /// <summary>
        /// Back cancels only when choice_cancel_type is positive, and reports choice_cancel_type -
        /// 1 as the chosen index. Accept reports the cursor index.
        /// </summary>
        public void input_choice()
        {
            if (Globals.Input.click(Command.BACK))
            {
                if (Globals.game_message.choice_cancel_type > 0)
                {
                    Globals.Sound.play_cancel();
                    Globals.game_message.fireChoiceProc(Globals.game_message.choice_cancel_type - 1);
                    terminate_message();
                }
            }
            else if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            {
                Globals.Sound.play_decision();
                Globals.game_message.fireChoiceProc(index);
                terminate_message();
            }
        }

        public void input_number()
        {
            if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            {
                Globals.Sound.play_decision();
                // The entered number is written to its game variable, and the map is flagged for
                // refresh so the new value can take effect.
                Globals.game_variables[Globals.game_message.num_input_variable_id] = number_input_window.number;
                Globals.game_map.need_refresh = true;
                number_input_window.active = false;
                number_input_window.visible = false;
                terminate_message();
            }
        }

        public override void Draw()
        {
            if (!visible)
            {
                return;
            }
            // Background 0 draws the normal frame and background 1 adds the dim texture over it
            // before the text, while any other value draws the text only.
            if (background == 0)
            {
                base.Draw();
            }
            else if (background == 1)
            {
                base.Draw();
                Globals.SpriteBatch.Draw(dimBackground, current_rectangle,
                    null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, layer_gradient);
                DrawText();
            }
            else
            {
                DrawText();
            }
            // For non-bubble positions the text origin is set again on every draw: WLH with no
            // face, or 112 + WLH/2 with a face on the left.
            if (position != 4)
            {
                contents_y = WLH / 2;
                if (Globals.game_message.face_name == "")
                {
                    contents_x = WLH;
                }
                else
                {
                    contents_x = 112 + WLH / 2;
                    // The face is skipped while the window is animating. reverse_face puts it at
                    // the right edge and moves the text back to the left margin.
                    if (!opening && !closing)
                    {
                        string face_name = Globals.game_message.face_name;
                        int face_index = Globals.game_message.face_index;
                        if (Globals.game_message.reverse_face)
                        {
                            contents_x = WLH;
                            draw_face(face_name, face_index, rectangle.Width - WLH / 2 - 96, WLH / 2 + 4, true);
                        }
                        else
                        {
                            draw_face(face_name, face_index, WLH / 2, WLH / 2 + 4);
                        }
                    }
                }
                if (pause)
                {
                    Globals.SpriteBatch.Draw(Window.windowskin, new Vector2(rectangle.Center.X - 8, rectangle.Bottom - 24),
                        small_arrow_rectangle, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, layer_cursor);
                }
            }
        }
    }

    /// <summary>
    /// Dialogue window kept fully open in battle that also holds a list of log lines, which the
    /// base Update checks before closing.
    /// </summary>
    class Window_BattleMessage : Window_Message
    {
        public List<string> lines;
        private int life;
        public Window_BattleMessage() { initialize(); }

        public void initialize()
        {
            initialize(false);
            // The window starts at full openness instead of opening from closed like the base
            // window.
            openness = 255;
            z = 190;
            lines = new List<string>();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void open()
        {
            base.open();
        }

        public override void close()
        {

        }

        public void clear()
        {
            lines.Clear();
            base.Update();
        }

        public int line_number
        {
            get { return lines.Count; }
        }

        public void back_one()
        {
            lines.pop();
            Update();
        }

        /// <summary>
        /// Removes lines from the end until at most line_number remain; it does nothing when there
        /// are already that many or fewer.
        /// </summary>
        public void back_to(int line_number)
        {
            while (lines.Count > line_number)
            {
                lines.pop();
            }
            Update();
        }

        public void add_instant_text(string text)
        {
            lines.Add(text);
            // Every added or replaced line adds 240 to life.
            life += 240;
            Update();
        }

        /// <summary>
        /// Replaces the most recent line with the new text.
        /// </summary>
        public void replace_instant_text(string text)
        {
            life += 240;
            lines.pop();
            lines.Add(text);
            Update();
        }

        public string last_instant_text
        {
            get
            {
                return "";
            }
        }

        public void refresh()
        {
        }

        public override void Draw()
        {
            if (visible)
            {
                base.Draw();
            }
        }

        /// <summary>
        /// Draws stored line index on row index, inset 4 pixels on each side, in the normal colour.
        /// </summary>
        public void draw_line(int index)
        {
            Rectangle rect = new Rectangle(0, 0, 0, 0);
            rect.X += 4;
            rect.Y += index * WLH;
            rect.Width = contents.Width - 8;
            rect.Height = WLH;
            fontColor = normal_color();
            draw_text_now(rect.X, rect.Y, rect.Width, rect.Height, lines[index]);
        }
    }

    /// <summary>
    /// Battle party status list. The cursor skips dead members, or with only_dead it skips living
    /// members instead.
    /// </summary>
    class Window_BattleStatus : Window_Selectable
    {
        public bool only_dead;
        private Game_Unit left_unit;
        public bool targeting = false;
        public Window_BattleStatus(Game_Unit left_unit)
        {
            this.left_unit = left_unit;
            initialize();
        }

        public Window_BattleStatus(bool only_dead, Game_Unit left_unit)
        {
            this.left_unit = left_unit;
            this.only_dead = only_dead;
            initialize();
        }

        public void setup(Game_Unit left_unit)
        {
            this.left_unit = left_unit;
            // item_max follows the unit's current member count.
            item_max = this.left_unit.members().Count;
        }

        public void initialize()
        {
            initialize(new Rectangle(0, 0, 416, 128));
            refresh();
            active = false;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public void refresh()
        {
            Update();
        }

        /// <summary>
        /// item_max is recomputed from the unit before the base update, and the old index is kept
        /// to tell which way the cursor moved.
        /// </summary>
        public override void Update()
        {
            item_max = left_unit.members().Count;
            int i = index;
            base.Update();

            // A dead member under the cursor is skipped in the direction of travel. For example,
            // moving from 2 to 1 onto a dead member gives i 2 > 1, so the cursor moves up to 0. At
            // index 0 it goes down, and at index 3 it goes up. The loop returns early when no
            // living actor remains.
            while (!only_dead && index >= 0 && (index < 4) && (left_unit.member(index).dead))
            {
                if (left_unit.existing_members.Count(m => m is Game_Actor) == 0)
                {
                    return;
                }
                if (i > index && index != 0 || index == 3)
                {
                    i = index;
                    cursor_up(true);
                }
                else
                {
                    i = index;
                    cursor_down(true);
                }
            }

            // In only_dead mode the cursor moves down until it rests on a dead member.
            while (only_dead && index >= 0 && (index < 4) && (!left_unit.member(index).dead))
            {
                cursor_down(true);
            }
        }

        /// <summary>
        /// The cursor_up and cursor_down overrides repeat the step through themselves, so in
        /// only_dead mode every manual move passes over living members.
        /// </summary>
        public override void cursor_up(bool wrap)
        {
            base.cursor_up(wrap);
            while (only_dead && index >= 0 && (index < 4) && (!left_unit.member(index).dead))
            {
                cursor_up(true);
            }
        }

        public override void cursor_down(bool wrap)
        {
            base.cursor_down(wrap);
            while (only_dead && index >= 0 && (index < 4) && (!left_unit.member(index).dead))
            {
                cursor_down(true);
            }
        }

        public void draw_item(int cindex)
        {
            Rectangle rect = item_rect(cindex);
            // A row is drawn only when it lies strictly inside the window after the top_row
            // scroll.
            if (rect.Bottom - top_row * WLH < rectangle.Height &&
                rect.Top - top_row * WLH > 0)
            {
                fontColor = normal_color();
                Game_Battler battler = left_unit.members()[cindex];
                draw_actor_name(battler, rect.X + 4, rect.Y);
                draw_actor_state(battler, rect.X + 74, rect.Y, 96);
                draw_actor_hp(battler, rect.X + 174, rect.Y, 120);
                draw_actor_mp(battler, rect.X + 310, rect.Y, 70);
            }
        }

        public override void Draw()
        {
            if (visible)
            {
                if (cursorFix)
                {
                    cursorAlpha = 200;
                }
                base.Draw();
                for (int i = 0; i < item_max; i++)
                {
                    draw_item(i);
                }
            }
        }
    }

    /// <summary>
    /// Shows the actor's five equipment slots with their labels. data copies actor.equips in order,
    /// and Draw reads entries 0 to 4.
    /// </summary>
    class Window_Equip : Window_Selectable
    {
        private Game_Actor actor;
        private List<BaseItem> data;
        public Window_Equip(int x, int y, Game_Actor actor)
        {
            initialize(new Rectangle(x, y, 336, WLH * 5 + 32));
            this.actor = actor;
            refresh();
            index = 0;
        }

        /// <summary>
        /// Reads the entry at the cursor. An empty slot can be null, and update_help then shows an
        /// empty description.
        /// </summary>
        public BaseItem item
        {
            get { return data[index]; }
        }

        public void refresh()
        {
            data = new List<BaseItem>();
            foreach (BaseItem item in actor.equips)
            {
                data.Add(item);
            }
            item_max = data.Count;
        }

        public override void update_help()
        {
            help_window.set_text(item == null ? "" : item.description);
            help_window.time = selected_time;
        }

        public override void Draw()
        {
            base.Draw();
            this.fontColor = system_color();

            this.draw_text_now(4 + WLH / 2, WLH / 2, 92, WLH, Vocab.weapon);
            this.draw_text_now(4 + WLH / 2, WLH + WLH / 2, 92, WLH, Vocab.armor1);
            this.draw_text_now(4 + WLH / 2, WLH * 2 + WLH / 2, 92, WLH, Vocab.armor2);
            this.draw_text_now(4 + WLH / 2, WLH * 3 + WLH / 2, 92, WLH, Vocab.armor3);
            this.draw_text_now(4 + WLH / 2, WLH * 4 + WLH / 2, 92, WLH, Vocab.armor4);
            this.draw_item_name(this.data[0], 92 + WLH / 2, WLH / 2);
            this.draw_item_name(this.data[1], 92 + WLH / 2, WLH + WLH / 2);
            this.draw_item_name(this.data[2], 92 + WLH / 2, WLH * 2 + WLH / 2);
            this.draw_item_name(this.data[3], 92 + WLH / 2, WLH * 3 + WLH / 2);
            this.draw_item_name(this.data[4], 92 + WLH / 2, WLH * 4 + WLH / 2);
        }
    }

    /// <summary>
    /// Two-column list of the party's items with quantities. Subclasses can override include and
    /// enable to change what is listed and what is shown as usable.
    /// </summary>
    class Window_Item : Window_Selectable
    {
        protected List<BaseItem> data;
        public Window_Item() { }
        public Window_Item(Rectangle rect) { initialize(rect.X, rect.Y, rect.Width, rect.Height); }
        public Window_Item(int x, int y, int width, int height) { initialize(x, y, width, height); }

        public void initialize(Rectangle rect)
        {
            base.initialize(rect);
            column_max = 2;
            index = 0;
            refresh();
        }

        public void initialize(int x, int y, int width, int height)
        {
            base.initialize(new Rectangle(x, y, width, height));
            column_max = 2;
            index = 0;
            refresh();
        }

        public BaseItem item
        {
            get
            {
                if (index < data.Count && index >= 0)
                {
                    return data[index];
                }
                return null;
            }
        }

        public virtual bool include(BaseItem item)
        {
            if (item == null)
            {
                return false;
            }
            // In battle only objects whose exact type is RPG.Item are listed, so other item kinds
            // and subclasses are filtered out.
            if (Globals.game_temp.in_battle && item.GetType() != typeof(RPG.Item))
            {
                return false;
            }
            return true;
        }

        public virtual bool enable(BaseItem item)
        {
            return Globals.game_party.item_can_use(item);
        }

        public virtual void refresh()
        {
            data = new List<BaseItem>();
            foreach (BaseItem item in Globals.game_party.items)
            {
                if (include(item))
                {
                    data.Add(item);
                }
            }
            // The base include rejects null, so a null entry is appended only when an override
            // accepts it.
            if (include(null))
            {
                data.Add(null);
            }
            data.Sort(Comparers.itemPriorityComparer);
            // Outside the shop scene the cursor jumps to the last used item, and the last match in
            // the sorted list wins.
            for (int i = 0; i < data.Count; i++)
            {
                BaseItem item = data[i];
                if (!(Globals.scene is Scene_Shop) && item is RPG.Item && item.id == Globals.game_party.last_item_id)
                {
                    index = i;
                }
            }
            item_max = data.Count;
            // The index is clamped into range after the data shrinks, and an empty list leaves it
            // at -1.
            while (index >= data.Count)
            {
                index--;
            }
            create_contents();
        }

        /// <summary>
        /// Empty entries and rows outside the visible area are skipped. The selected item scrolls
        /// its name using the selection time when it has a short name, and the quantity is drawn
        /// right-aligned with align 2.
        /// </summary>
        public virtual void add_draw_item(int index)
        {
            Rectangle rect = item_rect(index);
            BaseItem item = data[index];
            if (item != null && rect.Bottom - top_row * WLH < rectangle.Height
                && rect.Top - top_row * WLH > 0)
            {
                int number = Globals.game_party.item_number(item);
                bool enabled = enable(item);
                rect.Width = rect.Width - 4;
                if (index == _index && item.loc_name_short != null)
                {
                    draw_scrolling_item_name(item, rect.X, rect.Y, enabled, selected_time);
                }
                else
                {
                    draw_item_name(item, rect.X, rect.Y, enabled);
                }
                draw_text_now(rect.X, rect.Y, rect.Width, rect.Height, number.ToString(), 2);
            }
        }

        public override void Update()
        {
            // The help text is refreshed only for a real item, so an empty or out-of-range cell
            // leaves the previous description showing.
            if (item != null)
            {
                update_help();
            }
            base.Update();
        }

        public override void update_help()
        {
            help_window.set_text(item == null ? "" : item.description);
            help_window.time = selected_time;
        }

        public override void Draw()
        {
            if (visible)
            {
                base.Draw();
                for (int cindex = 0; cindex < item_max; ++cindex)
                {
                    add_draw_item(cindex);
                }
            }
        }
    }
}
