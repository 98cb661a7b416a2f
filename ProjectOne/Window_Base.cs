/*
 * Provides the shared drawing toolkit for game windows. It adds an open/close animation to the
 * base Window, a lazily built 32-entry color palette, and helpers that draw icons, faces, sprites,
 * actor stats, HP/MP/CP gauges, item names and text through the global SpriteBatch. Most text
 * helpers set the inherited fontColor and then call draw_text_now, which reads it, so the last
 * color set carries into later text. Gauges reuse one scratch rectangle in a fixed order:
 * background, fill, then change strip. Draw renders the base window and then the queued text and
 * icon items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

// ReSharper disable once CheckNamespace
namespace ProjectOne
{
    /// <summary>
    /// Window subclass that most game windows build on; it holds the per-window drawing offsets,
    /// the queued text list and the open/close flags that Update advances.
    /// </summary>
    internal class Window_Base : Window
    {
        #region Fields

        /// <summary>
        /// Line height in pixels, used as the row step and text height by every helper here. It is
        /// static and mutable, so changing it affects all windows at once.
        /// </summary>
        public static int WLH = 24;

        /// <summary>
        /// Set by open and cleared by Update once openness reaches full; while set, Update raises
        /// openness each frame.
        /// </summary>
        public bool opening;
        /// <summary>
        /// Set by close and cleared by Update once openness reaches zero; while set, Update lowers
        /// openness each frame. open and close always clear the opposite flag, so the two are never
        /// set together.
        /// </summary>
        public bool closing;

        /// <summary>
        /// Extra offset added to the window position by draw_text_now, draw_icon and DrawText,
        /// shifting all content inside the frame.
        /// </summary>
        public int contents_x = 0;
        public int contents_y = 0;
        /// <summary>
        /// Queue of text and icon items drawn by DrawText on every Draw. Nothing here removes
        /// entries, so each one keeps being drawn until other code clears the list.
        /// </summary>
        internal List<MessageItem> textToDraw = new List<MessageItem>();
        /// <summary>
        /// Source rectangles in the windowskin texture for the scroll arrows drawn by
        /// draw_continuation_arrow and draw_actor_state_compact_on_selection.
        /// </summary>
        private static readonly Rectangle arrow_up_source = new Rectangle(88, 16, 16, 8);
        private static readonly Rectangle arrow_down_source = new Rectangle(88, 40, 16, 8);
        /// <summary>
        /// Palette behind text_color. It stays null until the first lookup that is not served by
        /// the index-0 shortcut, which then fills all 32 entries.
        /// </summary>
        public static Color[] _text_color;

        /// <summary>
        /// Scratch rectangle shared by the HP, MP and generic gauge methods. Each call resets X, Y,
        /// Width and Height before use and then changes them step by step, so no value survives
        /// between calls.
        /// </summary>
        private Rectangle gaugeRect = new Rectangle();

        /// <summary>
        /// Fixed table of four colors kept as a static array for other code to index.
        /// </summary>
        internal  static Color[] statColor = new Color[]
        { 
            new Color(255, 64, 64, 255), new Color(64, 200, 255, 255), new Color(255, 255, 64, 255), new Color(64, 255, 64, 255) 
        };

        public static Color rpgBrown = new Color(80, 58, 58, 255);
        #endregion

        #region Methods

        /// <summary>
        /// Leaves the window uninitialized, so the caller must call initialize before drawing.
        /// </summary>
        public Window_Base() { }
        public Window_Base(Rectangle rectangle)
        {
            // Runs the full setup, so the window exists fully open with its contents area already
            // built.
            initialize(rectangle);
        }

        /// <summary>
        /// The base initialization runs first so that rectangle is set before create_contents reads
        /// its size. The window then starts fully open (openness 255) with neither animation
        /// running, drawn at z 100 with a partly transparent background.
        /// </summary>
        public void initialize(Rectangle rectangle)
        {
            base.initialize(rectangle);
            z = 100;
            back_opacity = 200;
            openness = 255;
            create_contents();
            opening = false;
            closing = false;
        }

        /// <summary>
        /// Adds no cleanup of its own and only hands off to the base Dispose.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
        /// <summary>
        /// Sizes the client area as the window rectangle minus 16 px of frame on each side. For
        /// example, a 300×200 window gets a 268×168 contents rectangle at the origin; subclasses
        /// may override this to change the size.
        /// </summary>
        public virtual void create_contents()
        {
            // create client area (subtract total width of frame border from rect size)
            contents = new Rectangle(0, 0, rectangle.Width - 32, rectangle.Height - 32);
        }

        /// <summary>
        /// Steps the open/close animation by 48 openness units per call after the base update.
        /// Closing from 255 runs 207, 159, 111, 63, 15, and that last value meets the threshold,
        /// snaps to 0 and ends the animation. Opening snaps to 255 once the value reaches 245.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (opening)
            {
                openness += 48;
                    if (openness >= 245)
                    {
                        openness = 255;
                        opening = false;
                    }
            }
            else if (closing)
            {
                openness -= 48;
                    if (openness <= 15)
                    {
                        openness = 0;
                        closing = false;
                    }
            }
        }

        /// <summary>
        /// Starts the opening animation only when the window is not already fully open. It always
        /// cancels a running close, so calling open in the middle of a close reverses it from the
        /// current openness.
        /// </summary>
        public virtual void open()
        {
            if (openness < 255)
            {
                opening = true;
            }
            closing = false;
        }

        /// <summary>
        /// Mirror of open: starts closing only if any openness remains and always cancels a running
        /// open.
        /// </summary>
        public virtual void close()
        {
            if (openness > 0)
            {
                closing = true;
            }
            opening = false;
        }
        /// <summary>
        /// Maps a palette index to a color. Index 0 returns the shared normal font color whenever
        /// game options exist, which skips the table. Otherwise the table is built on first use,
        /// and an index of 32 or more falls back to entry 0.
        /// </summary>
        public Color text_color(int n)
        {
            if (n == 0 && Globals.game_options != null)
                return ProjectOne.Window.normalFontColor;
            if (_text_color == null)
            {
                _text_color = new Color[32];
                _text_color[0] = new Color(255, 255, 255, 255);
                _text_color[1] = new Color(32, 160, 214, 255);
                _text_color[2] = new Color(255, 120, 76, 255);
                _text_color[3] = new Color(102, 204, 64, 255);
                _text_color[4] = new Color(153, 204, 255, 255);
                _text_color[5] = new Color(204, 192, 255, 255);
                _text_color[6] = new Color(255, 255, 160, 255);
                _text_color[7] = new Color(128, 128, 128, 255);
                _text_color[8] = new Color(192, 192, 192, 255);
                _text_color[9] = new Color(32, 128, 204, 255);
                _text_color[10] = new Color(255, 56, 16, 255);
                _text_color[11] = new Color(0, 160, 16, 255);
                _text_color[12] = new Color(62, 154, 222, 255);
                _text_color[13] = new Color(160, 152, 255, 255);
                _text_color[14] = new Color(255, 204, 32, 255);
                _text_color[15] = new Color(0, 0, 0, 255);
                _text_color[16] = new Color(132, 170, 255, 255);
                _text_color[17] = new Color(255, 255, 64, 255);
                _text_color[18] = new Color(255, 32, 32, 255);
                _text_color[19] = new Color(32, 32, 64, 255);
                _text_color[20] = new Color(224, 128, 64, 255);
                _text_color[21] = new Color(240, 192, 64, 255);
                _text_color[22] = new Color(64, 128, 192, 255);
                _text_color[23] = new Color(64, 192, 240, 255);
                _text_color[24] = new Color(128, 255, 128, 255);
                _text_color[25] = new Color(192, 128, 128, 255);
                _text_color[26] = new Color(128, 128, 255, 255);
                _text_color[27] = new Color(255, 128, 255, 255);
                _text_color[28] = new Color(0, 160, 64, 255);
                _text_color[29] = new Color(0, 224, 96, 255);
                _text_color[30] = new Color(160, 96, 224, 255);
                _text_color[31] = new Color(192, 128, 255, 255);
            }
            return (n < _text_color.Length) ? _text_color[n] : _text_color[0];
        }

        /// <summary>
        /// Reads the base window's shared normal font color directly and ignores the palette.
        /// </summary>
        public Color normal_color()
        {
            return ProjectOne.Window.normalFontColor;
        }

        /// <summary>
        /// The named colors below are fixed palette indices used by the stat and gauge helpers.
        /// Changing a palette entry recolors every caller of the matching method.
        /// </summary>
        public Color system_color()
        {
            return text_color(16);
        }

        public Color crisis_color()
        {
            return text_color(17);
        }

        public Color knockout_color()
        {
            return text_color(18);
        }

        public Color gauge_back_color()
        {
            return text_color(19);
        }
        
        public Color hp_gauge_color1()
        {
            return text_color(20);
        }

        public Color hp_gauge_color2()
        {
            return text_color(21);
        }

        public Color mp_gauge_color1()
        {
            return text_color(22);
        }

        public Color mp_gauge_color2()
        {
            return text_color(23);
        }

        /// <summary>
        /// The CP gauge gradient draws on two lower palette entries rather than the 20–23 block
        /// used by the HP and MP gauges.
        /// </summary>
        public Color cp_gauge_color1()
        {
            return text_color(13);
        }

        public Color cp_gauge_color2()
        {
            return text_color(5);
        }

        /// <summary>
        /// Exposed as a property, unlike the other color getters, which are methods;
        /// draw_actor_parameter reads it without parentheses.
        /// </summary>
        public Color power_up_color
        {
            get
            {
                return text_color(24);
            }
        }

        public Color power_down_color()
        {
            return text_color(25);
        }
        /// <summary>
        /// Draws the icon at full brightness.
        /// </summary>
        public void draw_icon(int icon_index, int x, int y)
        {
            draw_icon(icon_index, x, y, true);
        }

        /// <summary>
        /// Icons come from a 16-column sheet of 24 px cells. Index 37, for example, gives column 5
        /// and row 2, so the source is (120, 48, 24, 24). A disabled icon is tinted with 128 in all
        /// four channels and so looks dimmer. The position adds the window and contents offsets but
        /// not oPos, so callers that scroll subtract oPos themselves.
        /// </summary>
        public void draw_icon(int icon_index, int x, int y, bool enabled)
        {
            Texture2D texture = Cache.System("IconSet");
            Rectangle dest_rect = new Rectangle((icon_index % 16) * 24, (icon_index / 16) * 24, 24, 24);
            var opac = (byte)(enabled ? 255 : 128);
            Globals.SpriteBatch.Draw(texture, new Vector2(x + rectangle.X + contents_x, y + rectangle.Y + contents_y), dest_rect, new Color(opac, opac, opac, opac), 0, Vector2.Zero, 1.0f, SpriteEffects.None /*mirror: false*/, layer_icons);
        }
        /// <summary>
        /// Same sheet lookup as above, but the caller supplies the tint directly.
        /// </summary>
        public void draw_icon(int icon_index, int x, int y, Color c)
        {
            Texture2D texture = Cache.System("IconSet");
            Rectangle dest_rect = new Rectangle((icon_index % 16) * 24, (icon_index / 16) * 24, 24, 24);
            Globals.SpriteBatch.Draw(texture, new Vector2(x + rectangle.X + contents_x, y + rectangle.Y + contents_y), dest_rect, c, 0, Vector2.Zero, 1.0f, SpriteEffects.None /*mirror: false*/, layer_icons);
        }

        /// <summary>
        /// Draws a full 96 px face with no mirroring.
        /// </summary>
        public void draw_face(string face_name, int face_index, int x, int y)
        {
            draw_face(face_name, face_index, x, y, 96, false);
        }

        public void draw_face(string face_name, int face_index, int x, int y, bool mirror)
        {
            draw_face(face_name, face_index, x, y, 96, mirror);
        }

        /// <summary>
        /// Faces come from a sheet with 4 cells of 96 px per row. A smaller size crops from the
        /// cell centre, and the +1 and -2 trim a one-pixel edge. For example, index 5 at size 92
        /// gives X = 96 + 2 + 1 = 99, Y = 99, and a 90×90 source. A missing face texture draws
        /// nothing. The position adds only the window origin, with no contents or scroll offset.
        /// </summary>
        public void draw_face(string face_name, int face_index, int x, int y, int size, bool mirror)
        {
            Texture2D bitmap = Cache.Face(face_name);
            if (bitmap == null) return;
            Rectangle src_rect = new Rectangle(0,0,0,0);
            src_rect.X = (face_index % 4 * 96) + (96 - size) / /*floor*/2 + 1;
            src_rect.Y = (face_index / 4 * 96) + (96 - size) / /*floor*/2 + 1;
            src_rect.Width = size - 2;
            src_rect.Height = size - 2;
            Globals.SpriteBatch.Draw(bitmap, new Vector2(x + rectangle.X, y + rectangle.Y), src_rect, Color.White, 0, Vector2.Zero, 1, mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None, layer_faces);
        }

        /// <summary>
        /// Uses the full 96 px cell, so the source is (col*96+1, row*96+1, 94, 94), and stretches
        /// it into the given screen rectangle. That rectangle is already in screen space, so no
        /// window offset is added.
        /// </summary>
        public void draw_face(string face_name, int face_index, Rectangle rec)
        {
            int size = 96;
            Texture2D bitmap = Cache.Face(face_name);
            if (bitmap == null) return;
            Rectangle src_rect = new Rectangle(0, 0, 0, 0);
            src_rect.X = (face_index % 4 * 96) + (96 - size) / /*floor*/2 + 1;
            src_rect.Y = (face_index / 4 * 96) + (96 - size) / /*floor*/2 + 1;
            src_rect.Width = size - 2;
            src_rect.Height = size - 2;
            Globals.SpriteBatch.Draw(bitmap, rec, src_rect, Color.White, 0, Vector2.Zero, SpriteEffects.None, layer_faces);
        }

        /// <summary>
        /// A name containing "$" is read as one character laid out as 3 frames by 4 rows. Any other
        /// name is a 12×8 sheet holding 4×2 characters. The source takes the middle frame and top
        /// row of character n's block; for example, n = 5 picks column 4*cw and row 4*ch. The
        /// sprite is drawn with x as its horizontal centre and y as its bottom edge.
        /// </summary>
        public void draw_character(string character_name, int n, int x, int y)
        {
            if (character_name == null) return;
            bool isVXA;
            Texture2D bitmap = Cache.Character(character_name, out isVXA);
            int cw, ch;

            if (character_name.Contains("$"))
            {
                cw = bitmap.Width / 3;
                ch = bitmap.Height / 4;
            }
            else
            {
                cw = bitmap.Width / 12;
                ch = bitmap.Height / 8;
            }
            Rectangle src_rect = new Rectangle((((n % 4) * 3 + 1) * cw), ((n / 4) * 4) * ch, cw, ch);
            Globals.SpriteBatch.Draw(bitmap, new Vector2(rectangle.X + x - cw / /*floor*/2, rectangle.Y + y - ch), src_rect, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, layer_chars);
        }

        /// <summary>
        /// The frame size comes from the name suffix where one is recognized. A "$" name gives
        /// three frames in a single row, and anything else gives a 12×8 grid. Frame column 1 and
        /// row n are drawn.
        /// </summary>
        public void draw_enemy_character(string character_name, int n, int x, int y, bool mirror)
        {
            if (character_name == null) return;
            Texture2D bitmap = Cache.Battler(character_name, 0);

            int cw, ch;
            if (character_name.EndsWith("192x256"))
            {
                cw = 64;
                ch = 64;
            }
            else if (character_name.EndsWith("96x128"))
            {
                cw = 32;
                ch = 32;
            }
            else if (character_name.EndsWith("192x256"))
            {
                cw = 64;
                ch = 64;
            }
            else if (character_name.EndsWith("96x192"))
            {
                cw = 32;
                ch = 48;
            }
            else if (character_name.Contains("$"))
            {
                cw = bitmap.Width / 3;
                ch = bitmap.Height;
            }
            else
            {
                cw = bitmap.Width / 12;
                ch = bitmap.Height / 8;
            }
            // Only shrinks, so the longer side is at most 64 px. A 32×48 frame stays at scale 1,
            // while a 96-wide frame scales by 64/96 ≈ 0.67.
            float scale = Math.Min(1, 64f / Math.Max(cw, ch));

            Rectangle src_rect = new Rectangle((1 * cw), n * ch, cw, ch);
            // The origin (0 or cw, ch) anchors the sprite's bottom edge at y. When mirrored, the
            // origin moves to the right edge so the flipped sprite still covers the same spot.
            Globals.SpriteBatch.Draw(bitmap, new Vector2(rectangle.X + x, rectangle.Y + y), src_rect, Color.White, 0, new Vector2(mirror ? cw : 0, ch), scale, mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None, layer_chars);
        }

        /// <summary>
        /// Reads from the Classes subfolder and always treats the sheet as 3 frames by 4 rows, then
        /// picks and places the frame the same way as draw_character.
        /// </summary>
        protected void draw_classcharacter(string character_name, int n, int x, int y)
        {
            if (character_name == null) return;
            bool isVXA;
            Texture2D bitmap = Cache.Character("Classes/" + character_name, out isVXA);
            int cw = bitmap.Width / 3;
            int ch = bitmap.Height / 4;
            Rectangle src_rect = new Rectangle((((n % 4) * 3 + 1) * cw), ((n / 4) * 4) * ch, cw, ch);
            Globals.SpriteBatch.Draw(bitmap, new Vector2(rectangle.X + x - cw / 2, rectangle.Y + y - ch), src_rect, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None /* don't mirror */, layer_chars);
        }

        /// <summary>
        /// Checks knockout before crisis, so 0 HP never shows the crisis color. With a cached max
        /// of 100 the threshold is 25: an HP of 24 is crisis and 25 is normal.
        /// </summary>
        public Color hp_color(Game_Battler actor)
        {
            if (actor.hp == 0)
                return knockout_color();
            if (actor.hp < actor.cached_maxhp / 4)
                return crisis_color();
            return normal_color();
        }

        /// <summary>
        /// Takes an actor but returns the normal color whatever its state.
        /// </summary>
        public Color cp_color(Game_Actor actor)
        {
            return normal_color();
        }

        /// <summary>
        /// Uses the same quarter-of-max rule as hp_color but has no knockout case. When max MP is
        /// 0, the test 0 &lt; 0 fails and the normal color is returned.
        /// </summary>
        public Color mp_color(Game_Battler actor)
        {
            if (actor.mp < actor.cached_maxmp/4)
                return crisis_color();
            return normal_color();
        }

        public void draw_actor_graphic(Actor actor, int x, int y)
        {
            draw_character(actor.character_name, actor.character_index, x, y);
        }

        /// <summary>
        /// Draws the full-size 96 px face without mirroring.
        /// </summary>
        public void draw_actor_face(Actor actor, int x, int y)
        {
            draw_actor_face(actor, x, y, 96);
        }

        public void draw_actor_face(Actor actor, int x, int y, int size)
        {
            draw_face(actor.face_name, actor.face_index, x, y, size, false);
        }
        public void draw_actor_face(Actor actor, int x, int y, int size, bool flip)
        {
            draw_face(actor.face_name, actor.face_index, x, y, size, flip);
        }

        /// <summary>
        /// Passes face_index + 1, so the face drawn is the cell after the actor's own index.
        /// </summary>
        public void draw_actor_face_to_rect(Actor actor, Rectangle rect)
        {
            draw_face(actor.face_name, actor.face_index + 1, rect);
        }
        /// <summary>
        /// Chooses a dedicated face texture by actor id. Id 4 and every id outside 1–3 share the
        /// last case. A null source rectangle draws the whole texture stretched into rect.
        /// </summary>
        public void draw_actor_hd_face_to_rect(Actor actor, Rectangle rect)
        {
            Texture2D bitmap;
            switch(actor.id)
            {
                case 1:
                    bitmap = Cache.Face("ni");
                    break;
                case 2:
                    bitmap = Cache.Face("mi");
                    break;
                case 3:
                    bitmap = Cache.Face("jj");
                    break;
                default:
                case 4:
                    bitmap = Cache.Face("na");
                    break;
            }
            Globals.SpriteBatch.Draw(bitmap, rect, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, layer_faces);
        }

        /// <summary>
        /// Colors the name by HP state, so knocked-out or critical actors show their name in the
        /// matching color. The fontColor it sets stays in effect after the call.
        /// </summary>
        public void draw_actor_name(Game_Battler actor, int x, int y)
        {
            fontColor = hp_color(actor);
            draw_text_now(x, y, 108, WLH, actor.loc_name);
        }

        public void draw_actor_name(Game_Battler actor, int x, int y, int width)
        {
            fontColor = hp_color(actor);
            draw_text_now(x, y, width, WLH, actor.loc_name);
        }

        /// <summary>
        /// Reads a fixed 32×32 frame. Each character takes a 96×128 block (3 frames by 4 rows of 32
        /// px), and the middle frame of the top row is used. The frame is drawn into a 32×32 screen
        /// box at the window-relative position.
        /// </summary>
        public void draw_actor_character(Game_Actor actor, int x, int y)
        {
            fontColor = hp_color(actor);
            bool isVXA;
            Texture2D bitmap = Cache.Character(actor.character_name, out isVXA);
            Globals.SpriteBatch.Draw(bitmap, new Rectangle(x + rectangle.X, y + rectangle.Y, 32, 32),
                new Rectangle(actor.character_index%4 * 96 + 32, actor.character_index/4 * 128, 32, 32), Color.White, 0, Vector2.Zero, SpriteEffects.None, layer_chars);
        }

        /// <summary>
        /// Same block lookup as above, but facing selects the row: facing × 32 is added to the
        /// source Y, so 0–3 pick the four rows.
        /// </summary>
        public void draw_actor_character(Game_Actor actor, int x, int y, int facing)
        {
            fontColor = hp_color(actor);
            bool isVXA;
            Texture2D bitmap = Cache.Character(actor.character_name, out isVXA);
            Globals.SpriteBatch.Draw(bitmap, new Rectangle(x + rectangle.X, y + rectangle.Y, 32, 32),
                new Rectangle(actor.character_index % 4 * 96 + 32, actor.character_index / 4 * 128 + facing * 32, 32, 32), Color.White, 0, Vector2.Zero, SpriteEffects.None, layer_chars);
        }

        public void draw_actor_class(Game_Actor actor, int x, int y)
        {
            fontColor = normal_color();
            draw_text_now(x, y, 108, WLH, actor.data_class.name);
        }

        /// <summary>
        /// The label takes a 32 px cell, and the number is right-aligned (indent 2) in the 24 px
        /// cell after it.
        /// </summary>
        public void draw_actor_level(Game_Actor actor, int x, int y)
        {
            fontColor = system_color();
            draw_text_now(x, y, 32, WLH, Vocab.level_a);
            fontColor = normal_color();
            draw_text_now(x + 32, y, 24, WLH, actor.level.ToString(), 2);
        }

        public void draw_actor_state(Game_Battler actor, int x, int y)
        {
            draw_actor_state(actor, x, y, 96);
        }

        /// <summary>
        /// When the icons would not fit in width (24 px each), the starting state rotates with t /
        /// 90 so that all states get shown over time. For example, with 6 states, width 96 and
        /// x_start 2, states 2–5 land at 0, 24, 48 and 72, while states 0 and 1 map to 96 and 120
        /// and are skipped.
        /// </summary>
        public void draw_actor_state(Game_Battler actor, int x, int y, int width)
        {
            int state_count = actor.states.Count;
            if (state_count == 0) return;

            int x_start = (state_count * 24 > width) ? (t / 90) % state_count : 0;

            for (int i = 0; i < actor.states.Count; i++)
            {
                int n = (i - x_start + state_count) % state_count;
                int x2 = n * 24;
                if (x2 < width)
                    draw_icon(actor.states[i].icon_index, x2 + x, y);
            }
        }

        /// <summary>
        /// Draws a 92 px face plus up and down arrows from the windowskin at fixed offsets from x,
        /// as a selection marker.
        /// </summary>
        internal void draw_actor_state_compact_on_selection(int x, int y, Game_Actor actor)
        {
            draw_actor_face(actor.actor, (x + 200) / 2, y, 92);

            Globals.SpriteBatch.Draw(windowskin, new Vector2(x + 150, y + 10), arrow_up_source, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, layer_border);
            Globals.SpriteBatch.Draw(windowskin, new Vector2(x + 150, y + 78), arrow_down_source, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, layer_border);
        }

        /// <summary>
        /// Lays out a face on the left and name, class, HP and MP stacked 96 px to its right, one
        /// WLH row apart. The gauges are raised 6 px.
        /// </summary>
        internal void draw_actor_state_compact(int x, int y, Game_Actor actor)
        {
            draw_actor_face(actor.actor, x, y, 92);
            draw_actor_name(actor, x + 96, y, 96);
            draw_actor_class(actor, x + 96, y + 24);
            draw_actor_hp(actor, x + 96, y + (WLH * 2) - 6, 96);
            draw_actor_mp(actor, x + 96, y + (WLH * 3) - 6, 96);
        }
        /// <summary>
        /// The requested changes are clamped to what the actor can take. With HP 80 of 100, a
        /// change of +50 becomes +20; with MP 10, a change of -30 becomes -10. The clamped values
        /// are written onto the actor only so the gauges draw a preview strip, and are reset to 0
        /// right after, so the preview must be drawn between these steps.
        /// </summary>
        internal void draw_actor_state_small(int x, int y, Game_Actor actor, int hp_change, int mp_change)
        {
            y += 6;
            int offs = 16;
            draw_actor_character(actor, x + offs, y-2);
            draw_text_now(x - 6, y + 28, ((rectangle.Width / 2) - 2 * offs), WLH, actor.loc_name, 1);
            actor.mp_change = (int)MathHelper.Clamp(mp_change, -actor.mp, actor.cached_maxmp - actor.mp);
            actor.hp_change = (int)MathHelper.Clamp(hp_change, -actor.hp, actor.cached_maxhp - actor.hp);
            draw_actor_hp(actor, x + offs + (24 * 3) + 2, y - 2, (124 - offs));
            draw_actor_mp(actor, x + offs + (24 * 3) + 2, y + WLH - 2, (124 - offs));
            actor.hp_change = 0;
            actor.mp_change = 0;
        }
        /// <summary>
        /// Packs a 42 px face into the left corner, with HP and MP bars stacked beside it.
        /// </summary>
        internal void draw_actor_state_super_compact(int x, int y, Game_Actor actor)
        {
            draw_actor_face_to_rect(actor.actor, new Rectangle(x + rectangle.X + 6, y + rectangle.Y + 6, 42, 42));
            draw_actor_hp(actor, x + 54 + 4, y, 96);
            draw_actor_mp(actor, x + 54 + 4, y + WLH, 96);
        }

        /// <summary>
        /// Uses the default 120 px width, which is wide enough for the "current / max" layout.
        /// </summary>
        public void draw_actor_hp(Game_Battler actor, int x, int y)
        {
            draw_actor_hp(actor, x, y, 120);
        }

        /// <summary>
        /// The gauge is drawn first, then the label, then the numbers. Below 120 px only the
        /// current value fits, right-aligned in the last 44 px. At 120 or more, the current value
        /// sits at xr-99, the slash at xr-55 and the max at xr-44. A hidden-HP actor shows ??? in
        /// place of both numbers.
        /// </summary>
        public void draw_actor_hp(Game_Battler actor, int x, int y, int width)
        {
            draw_actor_hp_gauge(actor, x, y, width);
            fontColor = system_color();
            draw_text_now(x, y, 30, WLH, Vocab.hp_a);
            fontColor = hp_color(actor);
            int xr = x + width;
            string hpText = actor.hiddenHp ? "???" : actor.hp.ToString();
            string hpText2 = actor.hiddenHp ? "???" : actor.cached_maxhp.ToString();
            if (width < 120)
            {
                draw_text_now(xr - 44, y, 44, WLH, hpText, 2);
            }
            else
            {
                draw_text_now(xr - 99, y, 44, WLH, hpText, 2);
                fontColor = normal_color();
                draw_text_now(xr - 55, y, 11, WLH, "/", 2);
                draw_text_now(xr - 44, y, 44, WLH, hpText2, 2);
            }
        }
        
        public void draw_actor_hp_gauge(Game_Battler actor, int x, int y)
        {
            draw_actor_hp_gauge(actor, x, y, 120);
        }

        /// <summary>
        /// The fill uses slow_hp capped at the max, over a max of at least 1. With width 120, max
        /// 200 and slow_hp 150, the fill is 90 px. The bar is 6 px tall and sits at y + WLH - 8,
        /// near the bottom of the text row.
        /// </summary>
        public void draw_actor_hp_gauge(Game_Battler actor, int x, int y, int width)
        {
            int gw = (int)((float)width * Math.Min(actor.slow_hp, actor.cached_maxhp) / Math.Max(1,actor.cached_maxhp));
            gaugeRect.X = x + rectangle.X - (int)oPos.X;
            gaugeRect.Y = y + WLH - 8 + rectangle.Y - (int)oPos.Y;
            gaugeRect.Width = width;
            gaugeRect.Height = 6;

            Globals.GraphicHelper.fill_rect(gaugeRect, gauge_back_color(), layer_gauge1);
            gaugeRect.Width = gw;
            Globals.GraphicHelper.gradient_fill_rect(gaugeRect, hp_gauge_color1(), hp_gauge_color2(), layer_gauge2);
            // While slow_hp still lags hp, a strip shows the gap: green after the fill when
            // rising, red at the end of the fill when falling. With width 120, max 200, slow 150
            // and hp 170, the strip is 12 px at 90–102. The early return skips the hp_change
            // preview.
            if (actor.slow_hp != actor.hp)
            {
                int effect_w = (int)(width * (Math.Abs((float)actor.hp - actor.slow_hp)) / Math.Max(1, actor.cached_maxhp));
                gaugeRect.Width = effect_w;
                if (actor.slow_hp < actor.hp)
                {
                    gaugeRect.X += gw;
                    Globals.GraphicHelper.fill_rect(gaugeRect, Color.Green, layer_gauge3);
                }
                else
                {
                    gaugeRect.X += (gw - effect_w);
                    Globals.GraphicHelper.fill_rect(gaugeRect, Color.Red, layer_gauge3);
                }
                return;
            }

            // draw change
            if (actor.hp_change != 0 && !actor.hiddenHp)
            {
                int effect_w = (int)(width * (Math.Abs((float)actor.hp_change)) / Math.Max(1,actor.cached_maxhp));
                gaugeRect.Width = effect_w;
                if (actor.hp_change > 0)
                {
                    gaugeRect.X += gw;
                    Globals.GraphicHelper.fill_rect(gaugeRect, Color.Green, layer_gauge3);
                }
                else
                {
                    gaugeRect.X += (gw - effect_w);
                    Globals.GraphicHelper.fill_rect(gaugeRect, Color.Red, layer_gauge3);
                }
            }
        }

        public void draw_actor_mp(Game_Battler actor, int x, int y)
        {
            draw_actor_mp(actor, x, y, 120);
        }

        /// <summary>
        /// Same layout as draw_actor_hp, but the text color comes from mp_color. The MP numbers are
        /// hidden by the actor's hiddenHp flag as well.
        /// </summary>
        public void draw_actor_mp(Game_Battler actor, int x, int y, int width)
        {
            draw_actor_mp_gauge(actor, x, y, width);
            fontColor = system_color();
            draw_text_now(x, y, 30, WLH,  Vocab.mp_a);
            fontColor = mp_color(actor);
            int xr = x + width;
            string mpText = actor.hiddenHp ? "???" : actor.mp.ToString();
            string mpText2 = actor.hiddenHp ? "???" : actor.cached_maxmp.ToString();
            if (width < 120)
            {
                draw_text_now(xr - 44, y, 44, WLH, mpText, 2);
            }
            else
            {
                draw_text_now(xr - 99, y, 44, WLH, mpText, 2);
                fontColor = normal_color();
                draw_text_now(xr - 55, y, 11, WLH, "/", 2);
                draw_text_now(xr - 44, y, 44, WLH, mpText2, 2);
            }
        }

        public void draw_actor_mp_gauge(Game_Battler actor, int x, int y)
        {
            draw_actor_mp_gauge(actor, x, y, 120);
        }

        /// <summary>
        /// Same order as the HP gauge (background, fill, lag or preview strip), with the fill from
        /// slow_mp. Rising and pending-gain strips are dark orange; falling and pending-loss strips
        /// are light salmon.
        /// </summary>
        public void draw_actor_mp_gauge(Game_Battler actor, int x, int y, int width)
        {
            int gaugeWidth = width * Math.Min(actor.slow_mp, actor.cached_maxmp) / Math.Max(actor.cached_maxmp, 1);
            gaugeRect.X = x + rectangle.X - (int)oPos.X;
            gaugeRect.Y = y + WLH - 8 + rectangle.Y - (int)oPos.Y;
            gaugeRect.Width = width;
            gaugeRect.Height = 6;


            Globals.GraphicHelper.fill_rect(gaugeRect, gauge_back_color(), layer_gauge1);
            gaugeRect.Width = gaugeWidth;

            Globals.GraphicHelper.gradient_fill_rect(gaugeRect, mp_gauge_color1(), mp_gauge_color2(), layer_gauge2);
            if (actor.slow_mp != actor.mp)
            {
                int effect_w = (int)(width * (Math.Abs((float)actor.mp - actor.slow_mp)) / Math.Max(1, actor.cached_maxmp));
                gaugeRect.Width = effect_w;
                if (actor.slow_mp < actor.mp)
                {
                    gaugeRect.X += gaugeWidth;
                    Globals.GraphicHelper.fill_rect(gaugeRect, Color.DarkOrange, layer_gauge3);
                }
                else
                {
                    gaugeRect.X += (gaugeWidth - effect_w);
                    Globals.GraphicHelper.fill_rect(gaugeRect, Color.LightSalmon, layer_gauge3);
                }
                return;
            }

            if (actor.mp_change != 0)
            {
                int effect_w = (int)(width * (Math.Abs((float)actor.mp_change)) / Math.Max(1, actor.cached_maxmp));
                gaugeRect.Width = effect_w;
                if (actor.mp_change > 0)
                {
                    gaugeRect.X += gaugeWidth;
                    Globals.GraphicHelper.fill_rect(gaugeRect, Color.DarkOrange, layer_gauge3);
                }
                else
                {
                    gaugeRect.X += (gaugeWidth - effect_w);
                    Globals.GraphicHelper.fill_rect(gaugeRect, Color.LightSalmon, layer_gauge3);
                }
            }
        }

        /// <summary>
        /// Convenience overloads: the fill grows from the left and no change strip is drawn.
        /// </summary>
        public void draw_generic_gauge(int x, int y, int width, int full, int current, int color_1, int color_2)
        {
            draw_generic_gauge(x, y, width, full, current, color_1, color_2, false, 0);
        }
        public void draw_generic_gauge(int x, int y, int width, int full, int current, int color_1, int color_2, bool reversed)
        {
            draw_generic_gauge(x, y, width, full, current, color_1, color_2, reversed, 0);
        }

        /// <summary>
        /// full is raised to at least current and at least 1, so the fill never exceeds width and
        /// the division is never by zero. The color arguments are palette indices passed to
        /// text_color. For example, width 100, full 50 and current 20 give a 40 px fill.
        /// </summary>
        public void draw_generic_gauge(int x, int y, int width, int full, int current, int color_1, int color_2, bool reversed, int change)
        {
            full = Math.Max(current, full);
            full = Math.Max(1, full);
            int current_width = width * current / full;
            gaugeRect.X = x + rectangle.X - (int)oPos.X;
            gaugeRect.Y = y + WLH - 8 + rectangle.Y - (int)oPos.Y;
            gaugeRect.Width = width;
            gaugeRect.Height = 6;

            Globals.GraphicHelper.fill_rect(gaugeRect, gauge_back_color(), layer_gauge1);
            // A reversed gauge grows from the right: in the example above the fill covers 60–100.
            if (reversed)
            {
                gaugeRect.X += (width - current_width);
            }
            gaugeRect.Width = current_width;

            Globals.GraphicHelper.gradient_fill_rect(gaugeRect, text_color(color_1), text_color(color_2), layer_gauge2);
            // draw change
            if (change != 0)
            {
                int effect_width = (int)(width * ((float)Math.Abs(change)) / Math.Max(1, full));
                gaugeRect.Width = effect_width;
                if (change > 0)
                {
                    if (!reversed)
                        gaugeRect.X += current_width;
                    Globals.GraphicHelper.fill_rect(gaugeRect, Color.Green, layer_gauge3);
                }
                else
                {
                    if (!reversed)
                        gaugeRect.X += (current_width - effect_width);
                    Globals.GraphicHelper.fill_rect(gaugeRect, Color.Red, layer_gauge3);
                }
            }
        }

        public void draw_actor_cp(Game_Actor actor, int x, int y)
        {
            draw_actor_cp(actor, x, y, 120);
        }
        /// <summary>
        /// Same label and number layout as draw_actor_hp. The values come from cp and maxcp and are
        /// always shown in the normal color.
        /// </summary>
        public void draw_actor_cp(Game_Actor actor, int x, int y, int width)
        {
            draw_actor_cp_gauge(actor, x, y, width);
            fontColor = system_color();
            draw_text_now(x, y, 30, WLH,  Vocab.cp_a);
            fontColor = normal_color();
            int xr = x + width;
            if (width < 120)
            {
                draw_text_now(xr - 44, y, 44, WLH, actor.cp.ToString(), 2);
            }
            else
            {
                draw_text_now(xr - 99, y, 44, WLH, actor.cp.ToString(), 2);
                fontColor = normal_color();
                draw_text_now(xr - 55, y, 11, WLH, "/", 2);
                draw_text_now(xr - 44, y, 44, WLH, actor.maxcp.ToString(), 2);
            }
        }

        /// <summary>
        /// Draws the same text as draw_actor_cp without the gauge underneath.
        /// </summary>
        public void draw_actor_cp_only(Game_Actor actor, int x, int y, int width)
        {
            fontColor = system_color();
            draw_text_now(x, y, 30, WLH, Vocab.cp_a);
            fontColor = normal_color();
            int xr = x + width;
            if (width < 120)
            {
                draw_text_now(xr - 44, y, 44, WLH, actor.cp.ToString(), 2);
            }
            else
            {
                draw_text_now(xr - 99, y, 44, WLH, actor.cp.ToString(), 2);
                fontColor = normal_color();
                draw_text_now(xr - 55, y, 11, WLH, "/", 2);
                draw_text_now(xr - 44, y, 44, WLH, actor.maxcp.ToString(), 2);
            }
        }

        public void draw_actor_cp_gauge(Game_Actor actor, int x, int y)
        {
            draw_actor_cp_gauge(actor, x, y, 120);
        }
        /// <summary>
        /// Builds new rectangles instead of using the scratch one. It has no lag or preview strip,
        /// and unlike the HP and MP gauges it does not subtract oPos from the position.
        /// </summary>
        public void draw_actor_cp_gauge(Game_Actor actor, int x, int y, int width)
        {
            int gaugeWidth = width * actor.cp / Math.Max(actor.maxcp, 1);
            var color1 = cp_gauge_color1();
            var color2 = cp_gauge_color2();
            
            Globals.GraphicHelper.fill_rect(new Rectangle(x + rectangle.X, y + WLH - 8 + rectangle.Y, width, 6), gauge_back_color(), layer_gauge1);
            Globals.GraphicHelper.gradient_fill_rect(new Rectangle(x + rectangle.X, y + WLH - 8 + rectangle.Y, gaugeWidth, 6), color1, color2, layer_gauge2);
        }

        public void draw_actor_parameter(Game_Actor actor, int x, int y, int type, int bonus)
        {
            draw_actor_parameter(actor, x, y, type, bonus, this.system_color());
        }
        /// <summary>
        /// Uses a default total width of 112 px, which gives a 67 px label and a 44 px value column
        /// for types 0–3.
        /// </summary>
        public void draw_actor_parameter(Game_Actor actor, int x, int y, int type, int bonus, Color fontColor)
        {
            draw_actor_parameter(actor, x, y, 112, type, bonus, fontColor);
        }
        /// <summary>
        /// The value is colored by the sign of bonus: normal when 0, power-up when positive,
        /// power-down when negative. For types 0–3 the label column is 60% of total_w; the other
        /// types fix it at 84 (or 128 for CP). The value column is always 40% of total_w,
        /// right-aligned.
        /// </summary>
        public void draw_actor_parameter(Game_Actor actor, int x, int y, int total_w, int type, int bonus, Color fontColor)
        {
            string str;
            int param;
            float      bns;
            Color        value_color = (bonus == 0) ? normal_color() : ((bonus > 0) ? power_up_color : power_down_color());
            int w1 = (int)(total_w * 0.6f);
            switch (type)
            {
                case 0:
                    str = Vocab.atk;
                    param = actor.atk;
                    bns = bonus;
                    break;
                case 1:
                    str = Vocab.spi;
                    param = actor.spi;
                    bns = bonus;
                    break;
                case 2:
                    str = Vocab.def;
                    param = actor.def;
                    bns = bonus;
                    break;
                case 3:
                    str = Vocab.agi;
                    param = actor.agi;
                    bns = bonus;
                    break;
                case 4:
                    str = Vocab.hp;
                    // Types 4–8 are derived stats: the bonus is multiplied by the matching
                    // Game_Battler conversion factor, so the figure shown is the bonus in derived
                    // units.
                    param = actor.cached_maxhp;
                    bns = bonus * Game_Battler.atk_to_hp;
                    w1 = 84;
                    break;
                case 5:
                    str = Vocab.dmg;
                    param = actor.dmg;
                    bns = bonus * Game_Battler.atk_to_dmg;
                    w1 = 84;
                    break;
                case 6:
                    str = Vocab.mp;
                    param = actor.cached_maxmp;
                    bns = bonus * Game_Battler.spi_to_mp;
                    w1 = 84;
                    break;
                case 7:
                    str = Vocab.mdmg;
                    param = actor.mdmg;
                    bns = bonus * Game_Battler.spi_to_matk;
                    w1 = 84;
                    break;
                case 8:
                    str = Vocab.res;
                    param = actor.res;
                    bns = bonus * Game_Battler.def_to_res;
                    w1 = 84;
                    break;
                case 9:
                    str = Vocab.cri;
                    param = actor.cri;
                    // Types 9–11 show the derived stat with the bonus minus the derived stat
                    // without it. The base value is divided by the conversion factor both with and
                    // without the bonus, and the difference of the two results is shown.
                    bns = ((actor.def + bonus) / Game_Battler.cri_to_def) - (actor.def / Game_Battler.cri_to_def);
                    w1 = 84;
                    break;
                case 10:
                    str = Vocab.eva;
                    param = actor.eva;
                    bns = ((actor.agi + bonus) / Game_Battler.eva_to_agi) - (actor.agi / Game_Battler.eva_to_agi);
                    w1 = 84;
                    break;
                case 11:
                    str = Vocab.ini;
                    param = actor.ini;
                    bns = ((actor.agi + bonus) / Game_Battler.ini_to_agi) - (actor.agi / Game_Battler.ini_to_agi);
                    w1 = 84;
                    break;
                case 12:
                    str = Vocab.cp;
                    // CP is shown as current cp plus CP_CALC_USED added back, with a wider 128 px
                    // label.
                    param = actor.cp + (int)actor.CP_CALC_USED;
                    bns = bonus;
                    w1 = 128;
                    break;
                case 13:
                    str = Vocab.xp_plus;
                    param = actor.xpbon;
                    bns = bonus;
                    w1 = 84;
                    break;
                default:
                    str = "Boh";
                    param = 0;
                    w1 = 84;
                    bns = bonus / Game_Battler.ini_to_agi;
                    break;

            }
            this.fontColor = fontColor;
            draw_text_now(x, y, w1, WLH, str);
            this.fontColor = value_color;
            // The bonus is cut to an integer for display, so a scaled bonus of 2.7 shows as "+ 2".
            // A zero bonus shows the bare value.
            if (bns != 0)
            {
                draw_text_now(x + w1, y, (int)(total_w * 0.4f), WLH, param + " + " + (int)bns, 2);
            }
            else
            {
                draw_text_now(x + w1, y, (int)(total_w * 0.4f), WLH, param.ToString(), 2);
            }
        }

        public void draw_item_name(BaseItem item, int x, int y)
        {
            draw_item_name(item, x, y, true);
        }

        /// <summary>
        /// Disabled items halve every channel of the normal color, so white 255 becomes 127 with
        /// alpha 127. Text starts 34 px to the right of x to leave room for the 24 px icon. The
        /// short localized name is used when present. Nothing is drawn while the window is hidden.
        /// </summary>
        public void draw_item_name(BaseItem item, int x, int y, bool enabled)
        {
            if (item == null) return;
            if (visible)
            {
                fontColor = normal_color();
                if (!enabled)
                {
                    fontColor.R /= 2;
                    fontColor.G /= 2;
                    fontColor.B /= 2;
                    fontColor.A = (byte)(fontColor.A / 2);
                }
                draw_text_now(x + 34, y, 172, WLH, item.loc_name_short ?? item.loc_name);
                draw_icon(item.icon_index, x - (int)oPos.X, y - (int)oPos.Y, enabled);
            }
        }
        /// <summary>
        /// Same as draw_item_name, but long names scroll. Up to 16 characters show at once, and
        /// after frame 45 of time the window moves one character every 12 frames.
        /// </summary>
        public void draw_scrolling_item_name(BaseItem item, int x, int y, bool enabled, int time)
        {
            if (item == null) return;
            if (visible)
            {
                fontColor = normal_color();
                if (!enabled)
                {
                    fontColor.R /= 2;
                    fontColor.G /= 2;
                    fontColor.B /= 2;
                    fontColor.A = (byte)(fontColor.A / 2);
                }
                draw_scrolling_text_now(x + 34, y, 172, WLH, item.loc_name, 0, time, 45, /*speed*/12, 16);
                draw_icon(item.icon_index, x - (int)oPos.X, y - (int)oPos.Y, enabled);
            }
        }

        /// <summary>
        /// A nonzero padding is passed as draw_text_now's alignment. The returned screen x of the
        /// text is turned back into window space (minus 34 and rectangle.X), so the icon stays 34
        /// px left of wherever the aligned text begins.
        /// </summary>
        public void draw_item_name(BaseItem item, int x, int y, bool enabled, int padding)
        {
            if (item == null) return;
            if (visible)
            {
                fontColor = normal_color();
                if (!enabled)
                {
                    fontColor.R /= 2;
                    fontColor.G /= 2;
                    fontColor.B /= 2;
                    fontColor.A = (byte)(fontColor.A / 2);
                }
                if (padding != 0)
                {
                    float rt = draw_text_now(x + 34, y, 172, WLH, item.loc_name, padding);
                    draw_icon(item.icon_index, (int)(rt - 34 - rectangle.X), y - (int)oPos.Y, enabled);
                }
                else
                {
                    draw_text_now(x + 34, y, 172, WLH, item.loc_name, padding);
                    draw_icon(item.icon_index, x - (int)oPos.X, y - (int)oPos.Y, enabled);
                }

            }
        }

        /// <summary>
        /// Same as the padding overload, but the caller supplies the base color before disabled
        /// dimming.
        /// </summary>
        public void draw_item_name(BaseItem item, int x, int y, bool enabled, int padding, Color c)
        {
            if (item == null) return;
            if (visible)
            {
                fontColor = c;
                if (!enabled)
                {
                    fontColor.R /= 2;
                    fontColor.G /= 2;
                    fontColor.B /= 2;
                    fontColor.A = (byte)(fontColor.A / 2);
                }
                if (padding != 0)
                {
                    float rt = draw_text_now(x + 34, y, 172, WLH, item.loc_name, padding);
                    draw_icon(item.icon_index, (int)(rt - 34 - rectangle.X), y - (int)oPos.Y, enabled);
                }
                else
                {
                    draw_text_now(x + 34, y, 172, WLH, item.loc_name, padding);
                    draw_icon(item.icon_index, x - (int)oPos.X, y - (int)oPos.Y, enabled);
                }

            }
        }

        /// <summary>
        /// A null item draws a placeholder word instead of returning silently. The text width is
        /// width - 64. fontColor is not reset here, so the caller's current color is used and, when
        /// disabled, halved.
        /// </summary>
        public void draw_item_name(BaseItem item, int x, int y, bool enabled, int padding, int width)
        {
            if (item == null)
            {
                draw_text_now(x + 34, y, width - 64, WLH, "Null", padding);
                return;
            }
            if (!visible)
                return;
            
            if (!enabled)
            {
                fontColor.R /= 2;
                fontColor.G /= 2;
                fontColor.B /= 2;
                fontColor.A = (byte)(fontColor.A / 2);
            }
            if (padding != 0)
            {
                float rt = draw_text_now(x + 34, y, width - 64, WLH, item.loc_name, padding);
                draw_icon(item.icon_index, (int)(rt - 34 - rectangle.X), y - (int)oPos.Y, enabled);
            }
            else
            {
                draw_text_now(x + 34, y, width - 64, WLH, item.loc_name, padding);
                draw_icon(item.icon_index, x - (int)oPos.X, y - (int)oPos.Y, enabled);
            }


        }

        /// <summary>
        /// Draws the name without the icon. A disabled item keeps its color and only drops to alpha
        /// 128.
        /// </summary>
        public void draw_item_name_only(BaseItem item, int x, int y, bool enabled)
        {
            if (item == null) return;
            if (visible)
            {
                fontColor = normal_color();
                fontColor.A = (byte)(enabled ? 255 : 128);
                draw_text_now(x + 34 - (int)oPos.X, y - (int)oPos.Y, 172, WLH, item.loc_name); 
            }
        }

        /// <summary>
        /// Draws only the item's icon, at full brightness.
        /// </summary>
        public void draw_item_bonus(BaseItem item, int x, int y)
        {
            if (item == null) return;
            if (visible)
            {
                draw_icon(item.icon_index, x - (int)oPos.X, y - (int)oPos.Y, true);
            }
        }

        /// <summary>
        /// Mode 0 shows gold and mode 1 shows tokens; any other mode draws nothing. The unit label
        /// is right-aligned across the full width. The number is right-aligned in the width minus
        /// the measured label width and 2 px, so it ends just before the label.
        /// </summary>
        public void draw_currency_value(int value, int x, int y, int width, int mode)
        {
            int cw = 0;
            switch (mode)
            {
                case 0:
                    cw = (int)Globals.Fonts[0].MeasureString(Vocab.gold).X;
                    fontColor = normal_color();
                    draw_text_now(x, y, width - cw - 2, WLH, value.ToString(), 2);
                    fontColor = system_color();
                    draw_text_now(x, y, width, WLH, Vocab.gold, 2);
                    break;
                case 1:
                    cw = (int)Globals.Fonts[0].MeasureString(Vocab.tokens).X;
                    fontColor = normal_color();
                    draw_text_now(x, y, width - cw - 2, WLH, value.ToString(), 2);
                    fontColor = system_color();
                    draw_text_now(x, y, width, WLH, Vocab.tokens, 2);
                    break;

                default:
                    return;
            }

        }

        /// <summary>
        /// Centres the window within a 544×416 area. A 300-wide window, for example, gets x = 122.
        /// </summary>
        internal void center()
        {
            setXY((544 - rectangle.Width) / 2, (416 - rectangle.Height) / 2);
        }

        /// <summary>
        /// Left-aligned text at scale 1.
        /// </summary>
        internal void draw_text_now(int x, int y, int width, int WLH, string text)
        {
            draw_text_now(x, y, width, WLH, text, 0, 1.0f);
        }
        internal float draw_text_now(int x, int y, int width, int WLH, string text, int indent)
        { return draw_text_now(x, y, width, WLH, text, indent, 1.0f);
        
        
        }
        /// <summary>
        /// Draws only while the window is visible, and then returns the screen x where the text
        /// starts (0 when hidden). Text wider than width is shrunk step by step, with font spacing
        /// down 0.1 and scale down 0.01, and re-measured at the new scale until it fits. Indent 1
        /// centres and indent 2 right-aligns the fitted width. Scroll offset oPos is subtracted.
        /// </summary>
        internal float draw_text_now(int x, int y, int width, int WLH, string text, int indent, float scale)
        {
            if ( visible)
            {
                float saved_spacing    = Globals.Fonts[0].Spacing * scale;

                int cw = (int)Globals.Fonts[0].MeasureString(text).X;
                    while (cw > width)
                    {
                        Globals.Fonts[0].Spacing -= 0.1f;
                        scale -= 0.01f;
                        cw = (int)(Globals.Fonts[0].MeasureString(text).X * scale);

                    }
                    switch (indent)
                    {
                        case 1:
                            x += (width - cw) / 2;
                            break;
                        case 2:
                            x += (width - cw);
                            break;
                    }
	            float xx;
	            float yy;
                xx= x + contents_x + rectangle.X - oPos.X;
                yy = y + contents_y + rectangle.Y - oPos.Y;
                Globals.SpriteBatch.DrawString(Globals.Fonts[0], text,
                    (xx * Vector2.UnitX) + (yy * Vector2.UnitY),
                    fontColor, 0,
                    Vector2.Zero, scale, SpriteEffects.None, layer_text);
                // Spacing is set back to the value captured at entry (spacing times the requested
                // scale), so the shrink loop's changes to the shared font do not carry into later
                // text.
                Globals.Fonts[0].Spacing = saved_spacing;
                return xx;
            }
            return 0;
        }

        /// <summary>
        /// Shows a sliding window of allowable_length characters. The start index advances once per
        /// frames_speed after time_start_scroll and stops where the window reaches the end. For a
        /// 20-character text, a 16-character window, start 45 and speed 12: time 69 gives index 2
        /// with "." on both sides, and time 93 or later gives index 4 with ".." in front.
        /// </summary>
        internal void draw_scrolling_text_now(int x, int y, int width, int WLH, string text, int indent, int time, int time_start_scroll, int frames_speed, int allowable_length)
        {
	        int al = Math.Min(allowable_length, text.Length);
	        int st_i = Math.Min(Math.Max((time - time_start_scroll) / frames_speed, 0), Math.Max(text.Length - al, 0));
	        int e_i = st_i + al;
	        string new_t = text.Substring(st_i, al);
	        new_t = (e_i == text.Length ? "..": (st_i > 0 ? "." : "")) + new_t + (st_i == 0? "..": e_i < text.Length ? ".": "");
	        draw_text_now(x, y, width, WLH, new_t, indent);
        }

        /// <summary>
        /// Only the rectangle's top-left corner is used; its size and the align argument do not
        /// reach the result.
        /// </summary>
        internal TextToDraw make_ttd(Rectangle rect, string c, int align)
        {
            return make_ttd(rect.X, rect.Y, 0, WLH, c, 0);
        }
        internal TextToDraw make_ttd(int contents_x, int contents_y, int p, int WLH, string c)
        {
            return make_ttd(contents_x, contents_y, p, WLH, c, 0);
        }
        /// <summary>
        /// Captures fontColor at creation, so a queued item keeps the color that was current when
        /// it was made, not the color current at draw time.
        /// </summary>
        internal TextToDraw make_ttd(int contents_x, int contents_y, int p, int WLH, string c, int align)
        {
            var result = new TextToDraw();
            result.text = c;
            result.color = this.fontColor;
            result.pos.X = contents_x;
            result.pos.Y = contents_y;
            return result;
        }
        #endregion

        /// <summary>
        /// The frame is drawn first, then the queued items, so text and icons appear over the
        /// window.
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            DrawText();
        }
        /// <summary>
        /// Queued text is placed relative to the window and contents offsets and truncated to whole
        /// pixels. Unlike draw_text_now, it does not subtract oPos and does not shrink to fit. Icon
        /// items go through draw_icon. Other kinds of MessageItem, and text items with null text,
        /// are skipped.
        /// </summary>
        public void DrawText()
        {
            if (!visible)
                return;
            foreach (var c in textToDraw)
            {
                if (c is TextToDraw)
                {
                    var ttd = c as TextToDraw;
                    if (ttd.text == null) continue;
                    
                        var shadowLoc = new Vector2((int)(ttd.pos.X + (contents_x + rectangle.X + 1))
                            , (int)(ttd.pos.Y + (contents_y + rectangle.Y + 1)));
                        shadowLoc.X -= 1;
						shadowLoc.Y -= 1;
						Globals.SpriteBatch.DrawString(Globals.Fonts[0], ttd.text,
						        shadowLoc,
                            ttd.color, 0,
                            Vector2.Zero, 1, SpriteEffects.None, layer_text);
                }
                else if (c is IconToDraw)
                {
					var itd = c as IconToDraw;
					draw_icon(itd.index, (int)itd.pos.X, (int)itd.pos.Y);
                }
            }
        }
        /// <summary>
        /// Reads the argument as two flags: values above 1 draw the down arrow and subtract 2, and
        /// any remainder draws the up arrow. So 1 draws up, 2 draws down and 3 draws both, centred
        /// on the current rectangle.
        /// </summary>
        protected void draw_continuation_arrow(int continuation_arrow)
        {
            if (continuation_arrow > 0)
            {
                if (continuation_arrow > 1)
                {
                    // just draw the down arrow
                    Globals.SpriteBatch.Draw(windowskin, new Vector2( current_rectangle.Center.X - 8, current_rectangle.Bottom - 12), arrow_down_source, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, layer_border);
                    continuation_arrow -= 2;
                }
                if (continuation_arrow > 0)
                {
                    // draw the up arrow
                    Globals.SpriteBatch.Draw(windowskin, new Vector2(current_rectangle.Center.X - 8, current_rectangle.Top + 6), arrow_up_source, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, layer_border);
                }
            }
        }
    }
}
