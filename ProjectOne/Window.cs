// Window: the base of every window (Window_Base and the Window_* classes). A rectangle drawn from the
// RPG Maker VX windowskin (back, frame, cursor), with the cursor, the openness, the draw depths of its
// parts and the slide-in that Scene_Base drives.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    internal class Window
    {
        #region Fields

        // windowskin layout (RPG Maker VX, 128x128)
        private static readonly Rectangle back_source = new Rectangle(0, 0, 64, 64);
        private static readonly Rectangle frame_source = new Rectangle(64, 0, 64, 64);
        private static readonly Rectangle cursor_source = new Rectangle(64, 64, 32, 32);
        private const int frame_edge = 16;
        private const int cursor_edge = 8;

        // draw depths inside the band of a window: Scene_Base draws the windows in one batch,
        // SpriteSortMode.FrontToBack, so a higher depth is drawn later, on top
        private const float z_to_layer = 1f / 200f;
        private const float gradient_offset = 0.000f;
        private const float border_offset = 0.0004f;
        private const float cursor_offset = 0.0008f;
        private const float content_offset = 0.0012f;
        private const float gauge1_offset = 0.0016f;
        private const float gauge2_offset = 0.0020f;
        private const float gauge3_offset = 0.0024f;
        private const float faces_offset = 0.0028f;
        private const float chars_offset = 0.0032f;
        private const float icons_offset = 0.0036f;
        private const float text_offset = 0.0040f;

        public static Texture2D windowskin;
        public static Color normalFontColor = Color.White;
        public static Color disabledFontColor = new Color(128, 128, 128, 128);

        public Rectangle rectangle;
        /// <summary>Client area: the rectangle less the frame, as large as the drawn content.</summary>
        public Rectangle contents;
        /// <summary>Scroll origin of the contents.</summary>
        public Vector2 oPos;
        /// <summary>Cursor, relative to the window's top left corner.</summary>
        public Rectangle cursor_rect;
        public int cursorAlpha = 255;
        public bool hideCursor;
        public Rectangle viewport;
        public Color fontColor;

        public bool visible;
        public bool active;
        public bool pause;
        public int openness;
        public int z;
        public int opacity;
        public int back_opacity;
        /// <summary>Frames updated since the window was made.</summary>
        public int t;

        public TransitionBehaviour transitionBehav = TransitionBehaviour.none;
        /// <summary>Where the window rests once it has slid in; (-1, -1) until Scene_Base takes it.</summary>
        public Point targetIn = new Point(-1, -1);
        private Point _target;
        private Point transitionStart;

        #endregion

        #region Properties

        public int cursor_X
        {
            get { return cursor_rect.X; }
            set { cursor_rect.X = value; }
        }

        public int cursor_Y
        {
            get { return cursor_rect.Y; }
            set { cursor_rect.Y = value; }
        }

        public int cursor_Width
        {
            get { return cursor_rect.Width; }
            set { cursor_rect.Width = value; }
        }

        public int cursor_Height
        {
            get { return cursor_rect.Height; }
            set { cursor_rect.Height = value; }
        }

        /// <summary>The rectangle as drawn now: its height shrinks toward the middle with the openness.</summary>
        public Rectangle current_rectangle
        {
            get
            {
                // Multiplying before dividing keeps a partial openness from truncating to 0.
                // Height 100 at openness 128 gives h = 50, placed 25 px down, so the window
                // shrinks toward its middle.
                int h = rectangle.Height * openness / 255;
                return new Rectangle(rectangle.X, rectangle.Y + (rectangle.Height - h) / 2, rectangle.Width, h);
            }
        }

        public Point topLeftPoint
        {
            get { return new Point(rectangle.X, rectangle.Y); }
            set
            {
                rectangle.X = value.X;
                rectangle.Y = value.Y;
            }
        }

        /// <summary>Where the window slides to; setting it starts the slide from where the window is now.</summary>
        public Point target
        {
            get { return _target; }
            set
            {
                // The start is captured when target is set. Set it only once the window sits where
                // the slide should begin; setting it again mid-slide restarts the slide from the
                // current spot.
                transitionStart = topLeftPoint;
                _target = value;
            }
        }

        public float layer_gradient { get { return z * z_to_layer + gradient_offset; } }
        public float layer_border { get { return z * z_to_layer + border_offset; } }
        public float layer_cursor { get { return z * z_to_layer + cursor_offset; } }
        public float layer_content { get { return z * z_to_layer + content_offset; } }
        public float layer_gauge1 { get { return z * z_to_layer + gauge1_offset; } }
        public float layer_gauge2 { get { return z * z_to_layer + gauge2_offset; } }
        public float layer_gauge3 { get { return z * z_to_layer + gauge3_offset; } }
        public float layer_faces { get { return z * z_to_layer + faces_offset; } }
        public float layer_chars { get { return z * z_to_layer + chars_offset; } }
        public float layer_icons { get { return z * z_to_layer + icons_offset; } }
        public float layer_text { get { return z * z_to_layer + text_offset; } }

        #endregion

        #region Methods

        private Scene_Base owner;

        public virtual void initialize(Rectangle rectangle)
        {
            // the scene being made draws its windows
            if (owner == null && Globals.new_scene != null)
            {
                owner = Globals.new_scene;
                owner.all_windows.Add(this);
            }
            if (windowskin == null)
            {
                // Shared by all windows and loaded on first use.
                windowskin = Cache.System("Window");
            }
            this.rectangle = rectangle;
            oPos = Vector2.Zero;
            cursor_rect = new Rectangle();
            fontColor = normalFontColor;
            visible = true;
            active = true;
            pause = false;
            openness = 255;
            z = 0;
            opacity = 255;
            back_opacity = 255;
            t = 0;
        }

        public void setXY(int x, int y)
        {
            rectangle.X = x;
            rectangle.Y = y;
        }

        /// <summary>Moves the window along its slide, amount 0 at the start and 1 at the target.</summary>
        public void UpdateTransition(float amount)
        {
            // A window with TransitionBehaviour.none ignores the slide and stays at its rectangle.
            if (transitionBehav == TransitionBehaviour.none)
            {
                return;
            }
            rectangle.X = (int)MathHelper.Lerp(transitionStart.X, _target.X, amount);
            rectangle.Y = (int)MathHelper.Lerp(transitionStart.Y, _target.Y, amount);
        }

        public virtual void Update()
        {
            t++;
            // the cursor of the active window blinks
            cursorAlpha = active ? 175 + 4 * Math.Abs(20 - t % 40) : 255;
        }

        public virtual void Draw()
        {
            if (!visible || openness <= 0)
            {
                return;
            }
            Rectangle rect = current_rectangle;
            if (opacity > 0)
            {
                draw_back(rect);
                draw_frame(rect);
            }
            // The cursor appears only at full openness and non-zero size. It is placed from
            // rectangle, not current_rectangle.
            if (openness >= 255 && !hideCursor && cursor_rect.Width > 0 && cursor_rect.Height > 0)
            {
                draw_cursor();
            }
        }

        public virtual void Dispose()
        {
            // Only hides the window; nothing here takes it out of the owner's all_windows.
            visible = false;
        }

        private void draw_back(Rectangle rect)
        {
            // The back's alpha is the product of both opacities: 255 and 200 give about 0.78.
            Color color = Color.White * (opacity * back_opacity / (255f * 255f));
            Rectangle dest = new Rectangle(rect.X + 2, rect.Y + 2, rect.Width - 4, rect.Height - 4);
            // An almost closed window, drawn less than 5 px high, has no back left after the 2 px
            // inset.
            if (dest.Height <= 0)
            {
                return;
            }
            Globals.SpriteBatch.Draw(windowskin, dest, back_source, color, 0, Vector2.Zero, SpriteEffects.None, layer_gradient);
        }

        private void draw_frame(Rectangle rect)
        {
            Color color = Color.White * (opacity / 255f);
            // The frame's centre is not filled, so the back shows through; the cursor fills its
            // centre.
            draw_nine_slice(rect, frame_source, frame_edge, color, layer_border, false);
        }

        private void draw_cursor()
        {
            Rectangle rect = new Rectangle(rectangle.X + cursor_rect.X, rectangle.Y + cursor_rect.Y, cursor_rect.Width, cursor_rect.Height);
            Color color = Color.White * (cursorAlpha / 255f);
            draw_nine_slice(rect, cursor_source, cursor_edge, color, layer_cursor, true);
        }

        /// <summary>Draws the corners of source at their size and stretches its edges (and its centre) over dest.</summary>
        private static void draw_nine_slice(Rectangle dest, Rectangle source, int edge, Color color, float layer, bool fill_center)
        {
            // The corners shrink to half the destination when it is too small. A 20 px wide cursor
            // with edge 8 keeps ew = 8 and dw = 4. A 12 px one gets ew = 6 and dw = 0, so its
            // middle column is skipped.
            int ew = Math.Min(edge, dest.Width / 2);
            int eh = Math.Min(edge, dest.Height / 2);
            int sw = source.Width - 2 * edge;
            int sh = source.Height - 2 * edge;
            int dw = dest.Width - 2 * ew;
            int dh = dest.Height - 2 * eh;
            int[] src_x = { source.X, source.X + edge, source.Right - edge };
            int[] src_y = { source.Y, source.Y + edge, source.Bottom - edge };
            int[] src_w = { edge, sw, edge };
            int[] src_h = { edge, sh, edge };
            int[] dst_x = { dest.X, dest.X + ew, dest.Right - ew };
            int[] dst_y = { dest.Y, dest.Y + eh, dest.Bottom - eh };
            int[] dst_w = { ew, dw, ew };
            int[] dst_h = { eh, dh, eh };
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    if (row == 1 && col == 1 && !fill_center)
                    {
                        continue;
                    }
                    if (dst_w[col] <= 0 || dst_h[row] <= 0)
                    {
                        continue;
                    }
                    Globals.SpriteBatch.Draw(windowskin,
                        new Rectangle(dst_x[col], dst_y[row], dst_w[col], dst_h[row]),
                        new Rectangle(src_x[col], src_y[row], src_w[col], src_h[row]),
                        color, 0, Vector2.Zero, SpriteEffects.None, layer);
                }
            }
        }

        #endregion
    }
}
