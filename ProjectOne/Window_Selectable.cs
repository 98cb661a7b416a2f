/*
 * Provides a scrolling grid menu window whose cursor index is moved by direction and page
 * commands. It also provides a text command list built on that window, an action list that runs a
 * delegate for the accepted entry, and a remote folder browser that refills that list from
 * asynchronous responses. Row count, page size and item rectangles all derive from item_max and
 * column_max. top_row is kept in step with oPos.Y so the cursor row stays visible. The browser
 * chains an info request and a listing request, then rebuilds commands, actions and icons as
 * parallel arrays.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    #region Placeholders

    internal abstract class Window_Selectable : Window_Base
    {


        /// <summary>
        /// Number of entries; initialize sets it to -1 until a subclass assigns a count, and the
        /// wrapping cursor moves use it as their modulus.
        /// </summary>
        public int item_max;
        /// <summary>
        /// Backing store for index; writing it directly skips the cursor, help and timer updates
        /// that the index setter performs.
        /// </summary>
        public int _index;
        public Window_Help help_window;
        /// <summary>
        /// Horizontal gap in pixels between columns, used by item_rect to split the content width.
        /// </summary>
        public int spacing;
        /// <summary>
        /// When true, cursor_movable refuses all movement regardless of the other conditions.
        /// </summary>
        public bool cursorFix;
        /// <summary>
        /// Set to true by Update whenever the index moved during that frame; this class never sets
        /// it back to false.
        /// </summary>
        public bool changed;
        /// <summary>
        /// When true, Update ignores PAGERIGHT and PAGELEFT so the page commands are left to other
        /// handlers.
        /// </summary>
        public bool remapped_page_controls;
        /// <summary>
        /// Frames since the current selection was made, reset by the index setter and wrapped at
        /// 6000 in Update; draw_item passes it to the scrolling text so long labels scroll from
        /// their start.
        /// </summary>
        internal int selected_time;
        public int column_max = 1;
        /// <summary>
        /// Chooses between multiclick-driven movement, which wraps only on a click, and click-only
        /// movement, which always wraps.
        /// </summary>
        internal bool multiclick_allowed = true;

        public Window_Selectable()
            : base()
        {
        }

        public Window_Selectable(Rectangle rect)
            : base(rect)
        {
            initialize(rect);
        }

        public Window_Selectable(Rectangle rect, int spacing)
            : base(rect)
        {
            initialize(rect, spacing);
        }

        public void initialize(Rectangle rect)
        {
            // Default column spacing is 32 pixels.
            initialize(rect, 32);
        }

        public void initialize(Rectangle rect, int spacing)
        {
            base.initialize(rect);
            // An item count and index of -1 mark an empty, unselected window; the index goes
            // through its setter, which skips the cursor and help updates for negative values.
            item_max = -1;
            column_max = 1;
            index = -1;
            this.spacing = spacing;
        }

        public override void create_contents()
        {
            // Content is 32 pixels narrower than the window and at least as tall as its inner
            // area, growing to row_max * WLH so every row exists and can be reached by scrolling
            // oPos.Y.
            contents = new Rectangle(0, 0, rectangle.Width - 32, System.Math.Max(rectangle.Height - 32, row_max * WLH));
        }

        public int index
        {
            get
            {
                return this._index;
            }
            set
            {
                // Negative values are stored but change nothing else; a non-negative value
                // repositions the cursor (scrolling if needed), refreshes help and restarts the
                // selection timer.
                this._index = value;
                if (this._index >= 0)
                {
                    update_cursor();
                    call_update_help();
                    selected_time = 0;
                }
            }
        }

        public int row_max
        {
            get
            {
                // Ceiling division: 7 items in 2 columns give (7 + 2 - 1) / 2 = 4 rows.
                return (item_max + column_max - 1) / column_max;
            }
        }

        public int top_row
        {
            get
            {
                // The first visible row is the vertical scroll offset divided by the row height,
                // so top_row and oPos.Y always agree.
                return (int)oPos.Y / WLH;
            }
            set
            {
                // Clamps to the range 0 to row_max - 1 before scrolling; with row_max 4, asking
                // for row 9 stores 3 and sets oPos.Y to 3 * WLH.
                int row = value;
                if (row < 0)
                {
                    row = 0;
                }
                if (row > row_max - 1)
                {
                    row = row_max - 1;
                }
                oPos.Y = row * WLH;
            }
        }

        public virtual int page_row_max
        {
            get
            {
                // Rows that fit in the window height minus 32 pixels, with any partial row
                // dropped.
                return (rectangle.Height - 32) / WLH;
            }
        }

        public int page_item_max
        {
            get
            {
                return page_row_max * column_max;
            }
        }

        public int bottom_row
        {
            get
            {
                // Last fully shown row, derived from top_row and the page height.
                return top_row + page_row_max - 1;
            }
            set
            {
                // Scrolls so the given row becomes the last one shown: with page_row_max 5, value
                // 7 gives top_row 3, showing rows 3 to 7, and top_row's setter then clamps it.
                top_row = value - (page_row_max - 1);
            }
        }

        /// <summary>
        /// Returns the item's box in content coordinates without the scroll offset; callers such as
        /// update_cursor subtract oPos.Y themselves.
        /// </summary>
        public virtual Rectangle item_rect(int index)
        {
            Rectangle rect = new Rectangle(0, 0, 0, 0);
            // Column width shares the content width evenly after the gaps: width 480, spacing 32
            // and 2 columns give (480 + 32) / 2 - 32 = 224.
            rect.Width = (contents.Width + spacing) / column_max - spacing;
            rect.Height = WLH;
            // Index 3 in 2 columns sits in column 1 and row 1, so X is 1 * (224 + 32) + WLH / 2 =
            // 256 + WLH / 2 and Y is WLH + WLH / 2.
            rect.X = index % column_max * (rect.Width + spacing) + WLH / 2;
            rect.Y = index / column_max * WLH + WLH / 2;
            return rect;
        }

        public void set_help_window(Window_Help help_window)
        {
            this.help_window = help_window;
            // Refreshes at once so the new help window shows the current entry if this window is
            // active.
            call_update_help();
        }

        /// <summary>
        /// Gate for all input handling in Update: the window must be visible, active, not opening
        /// or closing, not fixed, and have a valid index with items.
        /// </summary>
        public bool cursor_movable()
        {
            if (!visible || !active)
            {
                return false;
            }
            if (this.index < 0 || this.index > item_max || item_max == 0)
            {
                return false;
            }
            if (opening || closing)
            {
                return false;
            }
            if (cursorFix)
            {
                return false;
            }
            return true;
        }

        public virtual void cursor_down()
        {
            cursor_down(false);
        }

        public virtual void cursor_down(bool wrap)
        {
            // Moves one row down; without wrap it moves only if a full row exists below, and wrap
            // is allowed only in a single column. With item_max 7 and 2 columns, index 3 goes to
            // 5, while 5 stays put; in one column with wrap, index 6 goes to (6 + 1) % 7 = 0.
            if (index < this.item_max - this.column_max || (wrap && this.column_max == 1))
            {
                index = (index + this.column_max) % this.item_max;
            }
        }

        public virtual void cursor_up()
        {
            cursor_up(false);
        }

        public virtual void cursor_up(bool wrap)
        {
            if (index >= this.column_max || (wrap && this.column_max == 1))
            {
                // Adding item_max keeps the operand non-negative before the modulo: index 0 with 7
                // items and wrap gives (0 - 1 + 7) % 7 = 6.
                index = (index - this.column_max + this.item_max) % this.item_max;
            }
        }

        public void cursor_right()
        {
            cursor_right(false);
        }

        public void cursor_right(bool wrap)
        {
            // Horizontal moves apply only in a grid of two or more columns and step through the
            // linear index, so moving right from the last column lands on the first column of the
            // next row.
            if (this.column_max >= 2)
            {
                // Wrapping past the last item is allowed only when the window shows a single row.
                if (index < this.item_max - 1 || (wrap && page_row_max == 1))
                {
                    index = (index + 1) % this.item_max;
                }
            }
        }

        public void cursor_left()
        {
            cursor_left(false);
        }

        public void cursor_left(bool wrap)
        {
            if (column_max >= 2)
            {
                if (this.index > 0 || (wrap && page_row_max == 1))
                {
                    // Same scheme as cursor_right: the added item_max keeps the result in 0 to
                    // item_max - 1 when wrapping from index 0.
                    index = (index - 1 + this.item_max) % this.item_max;
                }
            }
        }

        public virtual void cursor_pagedown()
        {
            // Pages down only if rows remain below the current page. With 30 items, 2 columns and
            // page_row_max 5, page_item_max is 10, so index 4 becomes 14 and the view scrolls 5
            // rows, clamped by top_row's setter.
            if (this.top_row + page_row_max < this.row_max)
            {
                this.index = System.Math.Min(index + page_item_max, item_max - 1);
                this.top_row += page_row_max;
            }
        }

        public virtual void cursor_pageup()
        {
            if (this.top_row > 0)
            {
                // Moves a page up with the index floored at 0; the scroll happens after the index
                // setter has already scrolled to keep the cursor visible.
                index = System.Math.Max(index - page_item_max, 0);
                this.top_row -= page_row_max;
            }
        }

        public override void Update()
        {
            // Counts frames for the scrolling label, wrapping so the counter never grows without
            // bound.
            this.selected_time = (this.selected_time + 1) % 6000;
            // Captured before base.Update and the input checks so any move made during this frame
            // is detected below.
            int last_index = this.index;
            base.Update();
            if (cursor_movable())
            {
                if (this.multiclick_allowed)
                {
                    // Only the first matching direction is handled, so at most one move happens
                    // per frame; wrap is passed only when click also reports the command.
                    if (Globals.Input.multiclick(Command.DOWN))
                    {
                        this.cursor_down(Globals.Input.click(Command.DOWN));
                    }
                    else if (Globals.Input.multiclick(Command.UP))
                    {
                        this.cursor_up(Globals.Input.click(Command.UP));
                    }
                    else if (Globals.Input.multiclick(Command.RIGHT))
                    {
                        this.cursor_right(Globals.Input.click(Command.RIGHT));
                    }
                    else if (Globals.Input.multiclick(Command.LEFT))
                    {
                        this.cursor_left(Globals.Input.click(Command.LEFT));
                    }
                }
                else
                {
                    // Without multiclick, only clicks move the cursor, and every such move wraps.
                    if (Globals.Input.click(Command.DOWN))
                    {
                        this.cursor_down(true);
                    }
                    else if (Globals.Input.click(Command.UP))
                    {
                        this.cursor_up(true);
                    }
                    else if (Globals.Input.click(Command.RIGHT))
                    {
                        this.cursor_right(true);
                    }
                    else if (Globals.Input.click(Command.LEFT))
                    {
                        this.cursor_left(true);
                    }
                }
                if (!this.remapped_page_controls)
                {
                    if (Globals.Input.click(Command.PAGERIGHT))
                    {
                        this.cursor_pagedown();
                    }
                    else if (Globals.Input.click(Command.PAGELEFT))
                    {
                        this.cursor_pageup();
                    }
                }
                // A changed index plays the cursor sound and raises changed; an attempted move
                // that hits an edge plays nothing.
                if (this.index != last_index)
                {
                    Globals.Sound.play_cursor();
                    changed = true;
                }
            }
            // Runs every frame even when input is blocked, so an index set from outside still gets
            // a correct cursor and help text.
            update_cursor();
            call_update_help();
        }

        public virtual void update_cursor()
        {
            if (this.index < 0)
            {
                // A negative index hides the cursor by giving it zero size.
                cursor_Width = 0;
                cursor_Height = 0;
                return;
            }
            // Scrolls just enough to bring the cursor's row into view, then converts the item box
            // to window-relative coordinates by subtracting the scroll.
            int row = this.index / this.column_max;
            if (row < this.top_row)
            {
                this.top_row = row;
            }
            if (row > this.bottom_row)
            {
                this.bottom_row = row;
            }
            Rectangle item = item_rect(index);
            item.Y -= (int)oPos.Y;
            cursor_rect = item;
        }

        public void call_update_help()
        {
            // Help is refreshed only while this window is active and has a help window attached.
            if (active && this.help_window != null)
            {
                update_help();
            }
        }

        /// <summary>
        /// Empty hook; subclasses write the help text for the current index here.
        /// </summary>
        public virtual void update_help()
        {
        }

        public override void Draw()
        {
            base.Draw();
        }
    }


    internal class Window_Command : Window_Selectable
    {
        /// <summary>
        /// Labels, one per item; item_max is set to their count.
        /// </summary>
        internal string[] commands;
        /// <summary>
        /// Parallel to commands; all start enabled, disabled entries are drawn at half alpha, and
        /// Window_Action rejects them with the buzzer.
        /// </summary>
        public bool[] enabledChoices;
        /// <summary>
        /// Passed to the text drawing calls as their padding argument.
        /// </summary>
        public int padding;
        private Texture2D arrow;
        /// <summary>
        /// Index of the entry marked with an arrow in Draw; a value of zero or less draws no arrow.
        /// </summary>
        private int suggested_item;
        private Vector2 arrowPos = Vector2.Zero;

        public Window_Command()
            : base()
        {
        }

        public Window_Command(int width, string[] commands)
            : base()
        {
            initialize(width, commands);

        }

        public Window_Command(int width, string[] commands, int column_max, int row_max, int spacing = 32)
            : base()
        {
            initialize(width, commands, column_max, row_max, spacing);
        }

        public Window_Command(int width, string[] commands, int column_max, int row_max, int spacing, int padding)
        {
            // Stored before initialize so it is in place before any drawing.
            this.padding = padding;
            initialize(width, commands, column_max, row_max, spacing);

        }

        public Window_Command(Rectangle rect, string[] commands, int column_max, int row_max, int spacing)
            : base()
        {
            initialize(rect, commands, column_max, row_max, spacing);
        }

        public void initialize(int width, string[] commands)
        {
            // The window is tall enough for every command in one column plus 32 pixels.
            base.initialize(new Rectangle(0, 0, width, commands.Length * WLH + 32), 32);
            this.commands = commands;
            enabledChoices = new bool[commands.Length];
            for (int i = 0; i < enabledChoices.Length; i++)
                enabledChoices[i] = true;
            this.item_max = this.commands.Length;
            this.column_max = 1;
            // Assigned last so the setter's cursor update sees the final item_max and column_max.
            this.index = 0;
        }

        public void initialize(int width, string[] commands, int column_max, int row_max, int spacing)
        {
            // A row_max of 0 means "fit all commands": 5 commands in 2 columns give 3 rows, so the
            // window height is 3 * WLH + 32.
            if (row_max == 0)
                row_max = (commands.Length + column_max - 1) / column_max;
            base.initialize(new Rectangle(0, 0, width, (row_max == 0 ? (commands.Length + column_max - 1) / column_max : row_max) * WLH + 32), spacing);
            this.commands = commands;
            enabledChoices = new bool[commands.Length];
            for (int i = 0; i < enabledChoices.Length; i++)
                enabledChoices[i] = true;
            this.item_max = commands.Length;
            this.column_max = column_max;
            this.index = 0;
        }

        /// <summary>
        /// Uses the given rectangle as is; only the grid shape and spacing come from the arguments.
        /// </summary>
        public void initialize(Rectangle rect, string[] commands, int column_max, int row_max, int spacing)
        {
            if (row_max == 0)
                row_max = (commands.Length + column_max - 1) / column_max;
            base.initialize(rect, spacing);
            this.commands = commands;
            enabledChoices = new bool[commands.Length];
            for (int i = 0; i < enabledChoices.Length; i++)
                enabledChoices[i] = true;
            this.item_max = commands.Length;
            this.column_max = column_max;
            this.index = 0;
        }

        public void refresh()
        {
            // Draws every item as enabled, ignoring enabledChoices.
            for (int i = 0; i < this.item_max; i++)
            {
                draw_item(i);
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public void draw_item(int index)
        {
            draw_item(index, true);
        }

        public virtual void draw_item(int index, bool enabled)
        {
            // The item box is inset 4 pixels on each side before text is placed.
            Rectangle rect = item_rect(index);
            rect.X += 4;
            rect.Width -= 8;
            // Character budget of one per 10 pixels of width: a 200-pixel box allows 20
            // characters.
            int shorter = rect.Width / 10;
            // Only items lying strictly inside the window's height after scrolling are drawn.
            if (rect.Bottom - this.top_row * WLH < this.rectangle.Height && rect.Top - this.top_row * WLH > 0)
            {
                fontColor = normal_color();
                // Disabled entries are drawn at alpha 128 instead of 255.
                fontColor = fontColor.preMultiplied(enabled ? (byte)255 : (byte)128);
                // Labels more than two characters over the budget are shortened: the selected one
                // scrolls using selected_time, and the others show the first characters plus "..",
                // so 25 characters with a budget of 20 show 20 characters and "..".
                if (commands[index].Length > shorter + 2)
                {
                    if (index == this._index)
                    {
                        draw_scrolling_text_now(rect.X, rect.Y, rect.Width, WLH, commands[index],
                          padding, selected_time, 60, 15, shorter);
                    }
                    else
                        draw_text_now(rect.X, rect.Y, rect.Width, WLH, commands[index].Substring(0, shorter) + "..", padding);
                }
                else
                    draw_text_now(rect.X, rect.Y, rect.Width, WLH, commands[index], padding);
            }
        }

        public override void Draw()
        {
            // The window frame is drawn first so items and the arrow appear on top.
            base.Draw();

            for (int i = 0; i < item_max; i++)
                draw_item(i, enabledChoices[i]);
            if (suggested_item > 0)
                draw_suggestion_arrow(suggested_item);


        }

        private void draw_suggestion_arrow(int index)
        {
            // The arrow texture is loaded on first use and reused; Dispose drops the reference.
            if (arrow == null)
                arrow = global::RPG.Cache.System("MenuArrow");
            Rectangle rect = item_rect(index);
            // Converts the item box to screen space by adding the window position and content
            // offsets, right-aligning the arrow and centring it vertically on the item.
            arrowPos.X = rect.Right - arrow.Width + this.rectangle.X + this.contents_x;
            arrowPos.Y = rect.Center.Y + -arrow.Height / 2 + this.rectangle.Y + this.contents_y;
            Globals.SpriteBatch.Draw(arrow, arrowPos, null, Color.White, 0, Vector2.Zero, 1,
           SpriteEffects.None, layer_icons);

        }

        public override void Dispose()
        {
            arrow = null;
            base.Dispose();
        }

        internal void set_suggested_item(int item)
        {
            suggested_item = item;
        }


        internal void setup(string[] commands)
        {
            // Replaces the commands while keeping the current rectangle, column count and spacing;
            // all entries become enabled and the index returns to 0.
            initialize(rectangle, commands, column_max, row_max, spacing);

        }

        public string selected_command
        {
            get
            {
                // An index outside the command array yields an empty string.
                if (index >= 0 && index < commands.Length)
                {
                    return commands[this.index];
                }
                return "";
            }
            set
            {
                // Selects the first exact match; if no command matches, the index falls back to 0.
                for (int i = 0; i < commands.Length; i++)
                    if (commands[i] == value)
                    {
                        index = i;
                        return;
                    }
                index = 0;
                return;
            }
        }
    }

    internal class Window_Action : Window_Command
    {
        /// <summary>
        /// Parallel to commands; the entry at the current index runs when it is accepted.
        /// </summary>
        public System.Action[] actions;
        string[] helps;
        /// <summary>
        /// Silences only the decision sound on accept; buzzers still play.
        /// </summary>
        public bool suppress_sound = false;

        public Window_Action()
        {
        }

        public Window_Action(int stdw, string[] commands, System.Action[] actions, int cmax, int rmax, int spacing)
            : base(stdw, commands, cmax, rmax, spacing)
        {
            this.actions = actions;

        }

        public Window_Action(int stdw, string[] commands, System.Action[] actions, string[] helps, int cmax, int rmax, int spacing)
            : base(stdw, commands, cmax, rmax, spacing)
        {
            this.actions = actions;
            this.helps = helps;
        }

        public void initialize(int width, string[] commands, System.Action[] actions, int column_max, int row_max, int spacing)
        {
            // Actions are stored before the base initialize, and the window is centred only after
            // it has been sized.
            this.actions = actions;
            initialize(width, commands, column_max, row_max, spacing);
            center();

        }

        public void processChoice()
        {
            processChoice(false);
        }

        public void processChoice(bool mute)
        {
            // Runs the chosen action directly without needing an accept input; mute silences both
            // the decision and the buzzer sounds.
            if (enabledChoices[index])
            {
                if (!mute)
                    Globals.Sound.play_decision();
                //Invoke the event
                actions[index].Invoke();
            }
            else
            {
                if (!mute)
                    Globals.Sound.play_buzzer();
            }
        }

        public override void Dispose()
        {
            actions = null;
            base.Dispose();
        }

        public override void Update()
        {
            // The cursor moves first, so an accept in the same frame applies to the new index.
            base.Update();

            if (!visible || !active)
                return;


            // Accept comes from a click or from the delayedAccept flag.
            if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            {
                if (enabledChoices[index])
                {
                    //Invoke event if one exists
                    if (actions[index] != null)
                    {
                        if (!suppress_sound)
                            Globals.Sound.play_decision();
                        actions[index].Invoke();
                    }
                    else
                        Globals.Sound.play_buzzer();
                }
                else
                {
                    Globals.Sound.play_buzzer();
                }
            }
        }
    }

    internal class Window_PickFile : Window_Action
    {
        /// <summary>
        /// Folder id at which the browse-back entry is never offered.
        /// </summary>
        const string ROOT = "me/skydrive";
        const int stdw = 544;
        /// <summary>
        /// Must be assigned before any navigation because the currentFolder setter writes to it.
        /// </summary>
        public SkydriveSupport.ProgressBar progressBar;

        /// <summary>
        /// Committed only when a listing arrives; _navigatingToFolder holds the pending target used
        /// to build request paths.
        /// </summary>
        string _currentFolder;
        string _navigatingToFolder;

        List<object> _files;
        List<object> _folders;
        public string currentFolder
        {
            get { return this._currentFolder; }
            private set
            {
                if (value != _currentFolder)
                {
                    this._navigatingToFolder = value;
                    // Each navigation adds the handler to the shared client's completion event and
                    // requests the folder's info with user state "infos"; the window stays
                    // inactive until a listing or an error arrives.
                    SkydriveConstants.client.GetCompleted += new EventHandler<GetCompletedResult>(client_GetCompleted);
                    this.progressBar.Value = 0;
                    this.progressBar.IsIndeterminate = true;
                    this.progressBar.visible = true;
                    this.is_working = true;
                    SkydriveConstants.client.GetAsync(_navigatingToFolder, "infos");
                    this.active = false;
                }
            }
        }

        /// <summary>
        /// Completion handler for all requests, dispatched on the user state string passed to
        /// GetAsync.
        /// </summary>
        void client_GetCompleted(object sender, GetCompletedResult e)
        {
            if (e.Error != null)
            {
                // On error the message is shown in the help window and input returns, while
                // _currentFolder keeps the previous folder.
                this.help_window.set_text(e.Error.Message);
                this.is_working = false;
                this.progressBar.visible = false;
                this.active = true;
                return;
            }

            switch (e.UserState as string)
            {
                case "files":
                    {
                        var r = (List<object>)e.Result["data"];
                        List<object> filteredList = new List<object>();
                        foreach (Dictionary<string, object> item in r)
                        {
                            // Keeps folders and files whose extension is exactly ".ded"; the
                            // comparison is case-sensitive and includes the dot.
                            if ((string)item["type"] == "folder" || ((string)item["type"] == "file"
                                && System.IO.Path.GetExtension((string)item["name"]) == ".ded"))
                                filteredList.Add(item);
                        }
                        // The pending folder becomes current just before the list is rebuilt, so
                        // AddBrowseBackCommand checks the new folder.
                        _currentFolder = _navigatingToFolder;
                        this.files = filteredList;
                        // The second half of the progress; info plus listing reach 1, which hides
                        // the bar below.
                        this.progressBar.Value += 0.5f;
                        this.is_working = false;
                        break;
                    }
                case "folders":
                    {
                        var r = (List<object>)e.Result["data"];
                        List<object> filteredList = new List<object>();
                        foreach (Dictionary<string, object> item in r)
                        {
                            if ((string)item["type"] == "folder")
                                filteredList.Add(item);

                        }
                        _currentFolder = _navigatingToFolder;
                        this.folders = filteredList;
                        this.progressBar.Value += 0.5f;
                        this.is_working = false;
                        break;
                    }

                case "infos":
                    {
                        // The folder info is stored first because the list builders read its
                        // parent_id.
                        var r = e.Result;
                        currentFolderInfo = r;
                        this.help_window.set_text(currentFolderInfo["name"] as string);
                        this.progressBar.Value += 0.5f;


                        SkydriveConstants.client.GetCompleted += new EventHandler<GetCompletedResult>(client_GetCompleted);
                        // The intent picks the listing: both request the folder's "/files" path
                        // and differ only in user state and filter. Any other intent sends no
                        // listing request, so the window stays inactive.
                        switch (this.intent)
                        {
                            case "files":
                                SkydriveConstants.client.GetAsync(_navigatingToFolder + "/files", "files");
                                break;
                            case "folders":
                                SkydriveConstants.client.GetAsync(_navigatingToFolder + "/files", "folders");
                                break;
                        }
                        break;
                    }
            }
            if (this.progressBar.Value >= 1)
            {
                this.progressBar.visible = false;
            }

        }

        public List<object> files
        {
            get { return this._files; }
            set
            {
                this._files = value;

                // Labels, actions and icon indices are built in step so that position i means the
                // same entry in each.
                List<string> titems = new List<string>();
                List<System.Action> tactions = new List<System.Action>();
                List<int> ticons = new List<int>();

                // When allowed, the back entry is placed first, ahead of all folder contents.
                AddBrowseBackCommand(titems, tactions, ticons);

                foreach (Dictionary<string, object> item in this._files)
                {
                    var word = (string)item["name"];
                    word = global::RPG.Extensions.LimitLength(word, 20);


                    if (item["type"] as string == "file")
                    {
                        // Each action captures its own entry, so choosing a file stores that entry
                        // and asks the current scene, cast to Scene_PickFile, to go to
                        // confirmation.
                        var localItem = item;
                        tactions.Add(delegate
                        {
                            SkydriveConstants.chosen_file = localItem;
                            (Globals.scene as Scene_PickFile).goToConfirmation();

                        });
                        titems.Add(word);
                        // Files and folders get different icon indices; -1 marks a text-only
                        // entry.
                        ticons.Add(550);
                    }
                    else
                    {

                        var name = item["name"] as string;
                        var id = item["id"] as string;
                        tactions.Add(delegate
                        {
                            this.NavigateTo(name, id);
                        });
                        titems.Add(word);
                        ticons.Add(549);
                    }
                }
                // initialize replaces commands and actions and repositions the window; icons are
                // assigned after it and stay parallel to commands.
                this.initialize(titems, tactions);
                this.active = true;
                this.icons = ticons.ToArray();

            }
        }
        public List<object> folders
        {
            get
            {
                return this._folders;
            }
            set
            {
                this._folders = value;
                List<string> titems = new List<string>();
                List<System.Action> tactions = new List<System.Action>();
                List<int> ticons = new List<int>();

                AddBrowseBackCommand(titems, tactions, ticons);

                // The upload entry comes after the back entry, and its action is taken from the
                // scene current when the list is built.
                tactions.Add((Globals.scene as Scene_PickFile).SendFileToFolder);
                titems.Add("[UPLOAD HERE]");
                ticons.Add(-1);
                foreach (Dictionary<string, object> item in this._folders)
                {
                    var name = (string)item["name"];
                    var id = (string)item["id"];
                    var word = global::RPG.Extensions.LimitLength(name, 20);
                    tactions.Add(delegate
                    {
                        this.NavigateTo(name, id);
                    });
                    titems.Add(word);
                    ticons.Add(549);
                }
                this.initialize(titems, tactions);
                this.active = true;
                this.icons = ticons.ToArray();
            }
        }
        string infoTextBlockText;
        string titleBarText;
        Dictionary<string, object> currentFolderInfo;
        internal string intent;
        public bool is_working;

        private void initialize(List<string> titems, List<System.Action> tactions)
        {
            // Lists are always two columns and twelve rows, 544 wide with spacing 16, placed just
            // under the help window, which must already be set.
            initialize(stdw, titems.ToArray(), tactions.ToArray(), 2, 12, 16);
            this.setXY(0, help_window.rectangle.Bottom);
        }

        private void AddBrowseBackCommand(List<string> titems, List<System.Action> tactions, List<int> ticons)
        {
            var parent_id = currentFolderInfo["parent_id"];
            // "[..]" is offered only outside ROOT and when the folder info carries a non-empty
            // parent id; its action navigates to that parent.
            if (this.currentFolder != ROOT && parent_id != null && parent_id.ToString().Length > 0)
            {
                tactions.Add(BackOne);
                titems.Add("[..]");
                ticons.Add(-1);
            }
        }
        int[] icons;
        public override void draw_item(int index, bool enabled)
        {
            Rectangle rect = item_rect(index);
            rect.X += 4;
            rect.Width -= 8;
            if (rect.Bottom - this.top_row * WLH < this.rectangle.Height && rect.Top - this.top_row * WLH > 0)
            {
                // Entries with an icon draw their text 34 pixels to the right and the icon at the
                // item's left edge; other entries draw text only.
                if (icons != null && icons[index] >= 0)
                {
                    fontColor = normal_color();
                    fontColor = fontColor.preMultiplied(enabled ? (byte)255 : (byte)128);
                    draw_text_now(rect.X + 34, rect.Y, rect.Width - 34, WLH, commands[index], 0);
                    draw_icon(icons[index], rect.X, rect.Y - (int)this.oPos.Y, enabled);
                }
                else
                {
                    fontColor = normal_color();
                    fontColor = fontColor.preMultiplied(enabled ? (byte)255 : (byte)128);
                    draw_text_now(rect.X, rect.Y, rect.Width, WLH, commands[index], 0);
                }
            }
        }
        public void NavigateTo(string name, string id)
        {

            // Only the id drives navigation; assigning the current id again starts no request.
            this.currentFolder = id;
        }

        public void BackOne()
        {
            // Deactivates before navigating to the parent; any exception while reading the parent
            // id or starting the request plays the buzzer instead.
            try
            {
                this.active = false;
                this.currentFolder = currentFolderInfo["parent_id"] as string;
            }
            catch
            {
                Globals.Sound.play_buzzer();
            }
        }

    }
    #endregion





}
