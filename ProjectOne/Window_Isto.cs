/*
 * Draws a bar chart from either an int array (data) or a long array (datal) in a window spanning
 * the width of a 416-high screen below y. Setting an array copies it and records its largest value
 * for scaling. Four values or fewer become labelled horizontal bars, one per row. Longer arrays
 * become vertical bars read from element 11 onward, one per party level, and can scroll sideways.
 * The index setter picks a vertical bar and scrolls it into view using the spacing and scroll
 * limit left by the last Draw. Drawing restarts the sprite batch in the menu context and ends with
 * a plain batch.
 */
using System;
using RPG;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    internal class Window_Isto : Window_Base
    {
        private int[] _data;
        /// <summary>
        /// Largest value of the current array; all bar lengths are scaled against it.
        /// </summary>
        private long max;
        /// <summary>
        /// Number of bars to draw, which is not always the array length.
        /// </summary>
        private int data_count;
        private long[] _datal;

        public string[] data_name;
        public int[] data {
            get { return _data; }
            set {
                if (value != null)
                {
                    // Copies the array, so later changes by the caller do not alter the chart.
                    _data = (int[])value.Clone();
                    max = 0;
                    data_count = 0;
                    // Up to four values: each element is one horizontal bar.
                    if (_data.Length <= max_horiz_bars)
                    {
                        for (int i = 0; i < _data.Length; ++i)
                            max = Math.Max(_data[i], max);
                        data_count = _data.Length;
                    }
                    else
                    {
                        // Elements 0 to 10 are skipped both for the maximum and for drawing. The
                        // bar count is the party's max level, not the array length.
                        for (int i = 11; i < _data.Length; ++i)
                            max = Math.Max(_data[i], max);

                        episode_count = 0;
                        level_count = Globals.game_party.max_level; 
                        data_count = episode_count + level_count;
                    }
                }
                else
                {
                    _data = null;
                }
            }
        }
        public long[] datal {
            get { return _datal; }
            set {
                if (value != null)
                {
                    _datal = (long[])value.Clone();
                    max = 0;
                    data_count = 0;
                    if (_datal.Length <= max_horiz_bars)
                    {
                        for (int i = 0; i < _datal.Length; ++i)
                            max = Math.Max(_datal[i], max);
                        data_count = _datal.Length;
                    }
                    else
                    {
                        for (int i = 11; i < _datal.Length; ++i)
                            max = Math.Max(_datal[i], max);
                        episode_count = 0;
                        level_count = Globals.game_party.max_level;
                        data_count = episode_count + level_count;
                    }
                }
                else
                        _datal = null;
            }
        }

        /// <summary>
        /// Threshold between horizontal and vertical layouts; it is set before the constructor
        /// runs, so the setters can rely on it.
        /// </summary>
        private int max_horiz_bars = 4;
        private Texture2D tex;
        private Rectangle target_rect = new Rectangle();
        /// <summary>
        /// One colour per horizontal bar, matching max_horiz_bars.
        /// </summary>
        public Color[] colors = new Color[] { Color.Blue, Color.Yellow, Color.Red, Color.Green };
        public int x_scroll;
        public int max_scroll;
        private int episode_count;
        private int level_count;
        private int deltax;
        private int _index;
        private Color non_selected_color;
        

        public Window_Isto(int x, int y)
        {
            initialize(x, y);
            // Dimmed grey for the labels of bars that are not selected.
            non_selected_color = new Color(156, 156, 156, 156);
        }
        

        public override void Dispose()
        {
            tex.Dispose();
            base.Dispose();
        }

        public void initialize(int x, int y)
        {
            initialize(new Rectangle(x, y, 544, 416 - y));
            // White 2x2 texture that is tinted to each bar's colour when drawn.
            tex = TextureFactory.MakeTexture(Globals.Device, 2, 2, "Window_Isto.initialize");
            tex.SetData<Color>(new Color[] { Color.White, Color.White, Color.White, Color.White });
        }

        public override void Draw()
        {
            // Longest horizontal bar and tallest vertical bar, in pixels.
            int max_ancho = 388;
            int max_altura = 96;
            base.Draw();
            int x_ancho = Globals.renderTargetViewport.Width - (rectangle.X + Globals.renderTargetViewport.X);
            int y_alto = Globals.renderTargetViewport.Height - (rectangle.Y + Globals.renderTargetViewport.Y);
            // Bars are drawn only while the window sits at its target y and its corner lies inside
            // the render viewport.
            if (target.Y == rectangle.Y && x_ancho > 0 && y_alto > 0)
            {
                Globals.SpriteBatch.End();
                // Deferred sorting keeps bars and labels in the order they are drawn.
                Globals.SpriteBatchBegin(DrawContext.Menu, SpriteSortMode.Deferred);

                fontColor = Color.White;
                // Data is just a bar
                if (data != null)
                {
                    if (data.Length <= max_horiz_bars)
                    {
                        target_rect.X = rectangle.X + 96 + contents_x;
                        // Splits the height into one more slot than there are bars. A 300-pixel
                        // window with 3 bars gives 75-pixel slots and 67-pixel bars, the first
                        // starting 37 pixels down.
                        int new_h = rectangle.Height / (_data.Length + 1);
                        target_rect.Y = rectangle.Y + new_h / 2 + contents_y;
                        target_rect.Height = new_h - 8;
                        x_scroll = 0;
                        max_scroll = 0;
                        for (int i = 0; i < data_count; ++i)
                        {
                            // Math.Max keeps the divisor at least 1 when every value is zero. A
                            // value of 50 against a maximum of 200 gives a 97-pixel bar.
                            target_rect.Width = (int)(_data[i] / (float)Math.Max(max, 1) * max_ancho);
                            Globals.SpriteBatch.Draw(tex, target_rect, colors[i]);
                            draw_text_now(WLH / 2, target_rect.Y - rectangle.Y, 64, WLH, data_name[i]);
                            target_rect.Y += new_h;
                        }
                    }
                    else
                    {
                        int max_ancho_bars = rectangle.Width - WLH;
                        // Spreads the bars over the width minus one line; spacing below 24 is
                        // raised to 24 and the total width grows to match. With 520 pixels and 40
                        // bars, 520/41 is 12, so the spacing becomes 24 and the total becomes 984.
                        deltax = max_ancho_bars / (data_count + 1);
                        if (deltax < 24)
                        {
                            max_ancho_bars = 24 * (data_count + 1);
                            deltax = 24;
                        }
                        // Scroll limit is the part that overflows the visible width: 464 in the
                        // example above.
                        max_scroll = Math.Max(0, max_ancho_bars - (rectangle.Width - WLH));
                        // Bars start half a spacing in from the left and shift left by the current
                        // scroll.
                        target_rect.X = (rectangle.X + contents_x) + deltax / 2 - x_scroll;
                        target_rect.Width = deltax - 2;
                        for (int i = 11; i < data_count + 11; ++i)
                        {
                            // Vertical bars grow up to 96 pixels and stand on a baseline two lines
                            // above the bottom.
                            target_rect.Height = (int)(_data[i] / (float)Math.Max(max, 1) * max_altura);
                            target_rect.Y = rectangle.Y + rectangle.Height - target_rect.Height - WLH * 2;
                            Globals.SpriteBatch.Draw(tex, target_rect, colors[i]);
                           // Labels are dimmed only while a vertical bar is selected; otherwise
                           // they stay white.
                           if(_index > 10)
                            {
                                if(i == _index)
                                    fontColor = Color.White;
                                else
                                    fontColor = non_selected_color;
                            } 
                            draw_text_now(target_rect.X,rectangle.Height - WLH * 2,
                                target_rect.Width, WLH, data_name[i],1);
                            
                            target_rect.X += deltax;
                        }
                        
                    }
                }
                else if (datal != null)
                {
                    if (datal.Length <= max_horiz_bars)
                    {
                        target_rect.X = rectangle.X + 128;
                        int new_h = rectangle.Height / (_datal.Length + 1);
                        target_rect.Y = rectangle.Y + new_h / 2 + 8;
                        target_rect.Height = new_h - 8;
                        max_scroll = 0;
                        x_scroll = 0;
                        for (int i = 0; i < data_count; ++i)
                        {
                            target_rect.Width = (int)(_datal[i] / (float)Math.Max(max, 1) * max_ancho);
                            Globals.SpriteBatch.Draw(tex, target_rect, colors[i]);
                            draw_text_now(WLH / 2, target_rect.Y - rectangle.Y, 64, WLH, data_name[i]);
                            target_rect.Y += new_h;
                        }
                    }
                    else
                    {
                        int max_ancho_bars = rectangle.Width - WLH;
                        deltax = max_ancho_bars / (data_count + 1);
                        if (deltax < 24)
                        {
                            max_ancho_bars = 24 * (data_count + 1);
                            deltax = 24;
                        }

                        target_rect.X = rectangle.X  + contents_x + deltax / 2 - x_scroll;
                        target_rect.Width = deltax - 2;
                        max_scroll = Math.Max(0, max_ancho_bars - (rectangle.Width - WLH));
                        for (int i = 11; i < data_count + 11; ++i)
                        {

                            target_rect.Height = (int)(_datal[i] / (float)Math.Max(max, 1) * max_altura);
                            target_rect.Y = rectangle.Y + rectangle.Height - target_rect.Height - WLH * 2;
                            Globals.SpriteBatch.Draw(tex, target_rect, colors[i]);
                            if (_index > 10)
                            {
                                if (i == _index)
                                    fontColor = Color.White;
                                else
                                    fontColor = non_selected_color;
                            }
                            draw_text_now(target_rect.X, rectangle.Height - WLH * 2,
                                target_rect.Width, WLH, data_name[i], 1);

                            target_rect.X += deltax;
                        }
                    }
                }
            }
            // Ends whichever batch is open, including the one left by base.Draw when nothing is
            // drawn, and begins a default one for the drawing that follows.
            Globals.SpriteBatch.End();
            Globals.SpriteBatch.Begin();
        }

        public int index {
            get { return _index; }
            set {
                _index = value;
                if (value > 10  && value < level_count + 10)
                {
                    // Centres on the chosen bar within 0 and max_scroll: with spacing 24, index 11
                    // gives 12 and index 20 gives 228. Before the first Draw, spacing and limit
                    // are zero, so the scroll stays 0.
                    x_scroll = Math.Max(0, Math.Min(max_scroll, (int)((value - 10.5f) * deltax)));
                }
                else
                    x_scroll = 0;
            }
        }
    }
}
