/*
 * Plots a set of statistics either as up to four labelled horizontal bars or as a wide chart with
 * one column per episode followed by one per level. A caller assigns an int array through data or
 * a long array through datal. Each setter copies the array and stores its largest value in max as
 * the common scale. For any length other than four, the setter also reads the episode and level
 * counts from the game globals. Draw picks the layout from the array length: the int chart is a
 * joined area graph of triangle strips drawn through a BasicEffect, which needs the shared sprite
 * batch closed and reopened, while the long chart uses sprite columns cut from a tinted white
 * texture.
 */
namespace ProjectOne
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using RPG;

    internal class Window_Isto_new : Window_Base
    {
        /// <summary>
        /// Values set through data and copied on assignment; outside the four-entry layout, index 0
        /// is left out of both the scale and the chart.
        /// </summary>
        private int[] _data;
        /// <summary>
        /// Largest value of whichever array was assigned last, shared by both; every bar length or
        /// height is value / max times the layout's maximum extent.
        /// </summary>
        private long max;
        private int data_count;
        /// <summary>
        /// Long-valued form of _data, set through datal and drawn only while _data is null.
        /// </summary>
        private long[] _datal;
        /// <summary>
        /// Labels for the horizontal layout, read with the same index as the bar, so it needs at
        /// least as many entries as the array.
        /// </summary>
        public string[] data_name;
        private BasicEffect effect;
        /// <summary>
        /// 2x2 white texture; tinting it in SpriteBatch.Draw gives solid bars of any colour.
        /// </summary>
        private Texture2D tex;
        /// <summary>
        /// Entries 1 to episode_count are drawn as episode columns.
        /// </summary>
        private int episode_count;
        /// <summary>
        /// Entries 11 to level_count + 10 are drawn as level columns, so levels start at index 11
        /// whatever episode_count is.
        /// </summary>
        private int level_count;
        /// <summary>
        /// Rebuilt on every DrawPolygon call and released in Dispose.
        /// </summary>
        private VertexBuffer vertexBuffer;
        private VertexDeclaration vertexDeclaration;
        private Matrix projectionMatrix;
        private Matrix viewMatrix;
        private Vector3 cameraPos;
        
        // Fields
        private int max_horiz_bars = 4;
        /// <summary>
        /// Scratch rectangle that Draw moves along in place from bar to bar.
        /// </summary>
        private Rectangle target_rect = new Rectangle();
        /// <summary>
        /// One tint per horizontal bar, which limits that layout to four entries; the column charts
        /// always use the first colour.
        /// </summary>
        public Color[] colors = new Color[] { Color.Blue, Color.Yellow, Color.Red, Color.Green };

        // Methods
        public Window_Isto_new(int x, int y)
        {
            // Vertex colours are enabled so each vertex of the graph carries its own colour
            // instead of a single effect colour.
            this.initialize(x, y);
            this.effect = new BasicEffect(Globals.Device);
            this.effect.VertexColorEnabled = true;
        }

        public void initialize(int x, int y)
        {
            // Height 416 - y keeps the window's bottom edge at 416 whatever its top.
            this.initialize(new Rectangle(x, y, 544, 0x1a0 - y));
            this.tex = TextureFactory.MakeTexture(Globals.Device, 2, 2, "Window_Isto_new.Initialize");
            this.tex.SetData<Color>(new Color[] { Color.White, Color.White, Color.White, Color.White });
        }

        public override void Draw()
        {
            // The longest horizontal bar is 388 pixels and the tallest column 96, both reached
            // only by an entry equal to max.
            int maxBarLength = 0x184;
            int maxBarHeight = 0x60;
            base.Draw();
            if (this.data != null)
            {
                if (this.data.Length <= this.max_horiz_bars)
                {
                    this.target_rect.X = base.rectangle.X + 0x80;
                    // The height is split into one more row than there are entries; e.g. height
                    // 300 with 4 entries gives 60-pixel rows, the first bar at top + 38 and 52
                    // pixels tall.
                    int rowHeight = base.rectangle.Height / (this._data.Length + 1);
                    this.target_rect.Y = (base.rectangle.Y + (rowHeight / 2)) + 8;
                    this.target_rect.Height = rowHeight - 8;
                    for (int i = 0; i < this._data.Length; i++)
                    {
                        // Scaled against the largest value; with max 200, an entry of 50 is 50 /
                        // 200 * 388 = 97 pixels long.
                        this.target_rect.Width = (int)((((float)this._data[i]) / ((float)this.max)) * maxBarLength);
                        Globals.SpriteBatch.Draw(this.tex, this.target_rect, this.colors[i]);
                        // The name is drawn level with its bar, inside the 128 pixels left of it.
                        this.draw_text_now(Window_Base.WLH / 2, this.target_rect.Y - base.rectangle.Y, 0x40, Window_Base.WLH, this.data_name[i]);
                        this.target_rect.Y += rowHeight;
                    }
                    return;
                }
                // The width is shared by one slot per episode and per level plus 2.5 slots of
                // margin and gap; e.g. width 544 with 3 episodes and 20 levels gives 544 / 25.5,
                // truncated to 21-pixel columns.
                int barWidth = (int)(base.rectangle.Width / ((this.episode_count + this.level_count) + 2.5));
                this.target_rect.X = base.rectangle.X + barWidth;
                this.target_rect.Width = barWidth;
                // Thins level labels to about ten: 20 levels give 2.49, truncated to a step of 2,
                // and anything under 16 levels gives step 1.
                int labelStep = (int)Math.Max((((float)this.level_count) / 10f) + 0.49f, 1f);
                // This first pass only draws the axis numbers and advances X; the graph is drawn
                // afterwards.
                for (int j = 1; j < this._data.Length; j++)
                {
                    if (j <= this.episode_count)
                    {
                        this.draw_text_now(this.target_rect.X - base.rectangle.X, base.rectangle.Height - ((Window_Base.WLH / 2) * 3), this.target_rect.Width, Window_Base.WLH, j.ToString(), 1);
                        this.target_rect.X += barWidth;
                        continue;
                    }
                    // Indices between episode_count and 11 match neither test and take no column.
                    if ((j > 10) && (j <= (this.level_count + 10)))
                    {
                        if (j == 11)
                        {
                            // One empty column separates the episode group from the level group.
                            this.target_rect.X += barWidth;
                        }
                        // With step 2 this labels indices 11, 13, 15…, shown as levels 1, 3, 5….
                        if (((j - 1) % labelStep) == 0)
                        {
                            this.draw_text_now((this.target_rect.X - base.rectangle.X) - (this.target_rect.Width / 2), base.rectangle.Height - ((Window_Base.WLH / 2) * 3), this.target_rect.Width + 0x10, Window_Base.WLH, (j - 10).ToString(), 1);
                        }
                        this.target_rect.X += barWidth;
                    }
                }
                // A max of 0 would make every height a division by zero, so no graph is drawn
                // then.
                if (this.max != 0L)
                {
                    // The sprite batch is ended so the effect can draw straight to the device,
                    // then restarted for whatever draws next.
                    Globals.SpriteBatch.End();
                    this.PreparePolygonDraw();
                    Vector4 color = this.colors[0].ToVector4();
                    // left_value carries the previous entry's height, so each segment slopes from
                    // its neighbour's height to its own; e.g. heights 20 then 60 give a quad
                    // rising from 20 to 60.
                    int left_value = 0;
                    // The baseline sits two text lines above the window bottom, leaving room for
                    // the axis numbers.
                    Vector2 bottom_left = new Vector2(base.rectangle.X + barWidth, base.rectangle.Bottom - (Window_Base.WLH * 2));
                    int width = this.target_rect.Width;
                    int right_value = 0;
                    for (int k = 1; k < this._data.Length; k++)
                    {
                        if (k <= this.episode_count)
                        {
                            right_value = (int)((((float)this._data[k]) / ((float)this.max)) * maxBarHeight);
                            this.DrawBar(bottom_left, left_value, right_value, width, color);
                            bottom_left.X += barWidth;
                        }
                        else if ((k > 10) && (k <= (this.level_count + 10)))
                        {
                            if (k == 11)
                            {
                                // The level group restarts from the baseline instead of continuing
                                // from the last episode's height.
                                left_value = 0;
                                bottom_left.X += barWidth;
                            }
                            right_value = (int)((((float)this._data[k]) / ((float)this.max)) * maxBarHeight);
                            this.DrawBar(bottom_left, left_value, right_value, width, color);
                            bottom_left.X += barWidth;
                        }
                        // For indices without a column right_value is unchanged, so the carried
                        // height stays that of the last drawn segment.
                        left_value = right_value;
                    }
                    Globals.SpriteBatch.Begin();
                }
            }
            else if (this.datal != null)
            {
                if (this.datal.Length <= this.max_horiz_bars)
                {
                    this.target_rect.X = base.rectangle.X + 0x80;
                    int rowHeight = base.rectangle.Height / (this._datal.Length + 1);
                    this.target_rect.Y = (base.rectangle.Y + (rowHeight / 2)) + 8;
                    this.target_rect.Height = rowHeight - 8;
                    for (int l = 0; l < this._datal.Length; l++)
                    {
                        this.target_rect.Width = (int)((((float)this._datal[l]) / ((float)this.max)) * maxBarLength);
                        Globals.SpriteBatch.Draw(this.tex, this.target_rect, this.colors[l]);
                        this.draw_text_now(Window_Base.WLH / 2, this.target_rect.Y - base.rectangle.Y, 0x40, Window_Base.WLH, this.data_name[l]);
                        this.target_rect.Y += rowHeight;
                    }
                    return;
                }
                int barWidth = (int)(base.rectangle.Width / ((this.episode_count + this.level_count) + 2.5));
                this.target_rect.X = base.rectangle.X + barWidth;
                this.target_rect.Width = barWidth;
                int labelStep = (int)Math.Max((((float)this.level_count) / 10f) + 0.49f, 1f);
                for (int m = 1; m < this._datal.Length; m++)
                {
                    if (m <= this.episode_count)
                    {
                        // Long values become separate sprite columns rather than a joined graph; Y
                        // is set so each column stands on the same baseline as the polygon
                        // version.
                        this.target_rect.Height = (int)((((float)this._datal[m]) / ((float)this.max)) * maxBarHeight);
                        this.target_rect.Y = (base.rectangle.Bottom - this.target_rect.Height) - (Window_Base.WLH * 2);
                        Globals.SpriteBatch.Draw(this.tex, this.target_rect, this.colors[0]);
                        this.draw_text_now(this.target_rect.X - base.rectangle.X, base.rectangle.Height - ((Window_Base.WLH / 2) * 3), this.target_rect.Width, Window_Base.WLH, m.ToString(), 1);
                        this.target_rect.X += barWidth;
                        continue;
                    }
                    if ((m > 10) && (m <= (this.level_count + 10)))
                    {
                        if (m == 11)
                        {
                            this.target_rect.X += barWidth;
                        }
                        this.target_rect.Height = (int)((((float)this._datal[m]) / ((float)this.max)) * maxBarHeight);
                        this.target_rect.Y = (base.rectangle.Bottom - this.target_rect.Height) - (Window_Base.WLH * 2);
                        Globals.SpriteBatch.Draw(this.tex, this.target_rect, this.colors[0]);
                        if (((m - 1) % labelStep) == 0)
                        {
                            this.draw_text_now((this.target_rect.X - base.rectangle.X) - (this.target_rect.Width / 2), base.rectangle.Height - ((Window_Base.WLH / 2) * 3), this.target_rect.Width + 0x10, Window_Base.WLH, (m - 10).ToString(), 1);
                        }
                        this.target_rect.X += barWidth;
                    }
                }
            }
        }
        
        public override void Dispose()
        {
            // The texture exists from initialize on; the vertex buffer exists only after a graph
            // was drawn, and it is unbound from the device before release.
            this.tex.Dispose();
            if (this.vertexBuffer != null)
            {
                Globals.Device.SetVertexBuffer(null);
                this.vertexBuffer.Dispose();
                this.vertexBuffer = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Builds a quad in triangle-strip order: bottom-left, bottom-right, top-left left_value
        /// above the baseline, top-right right_value above it. Heights are subtracted because Y
        /// grows downward, and the colour is returned unchanged.
        /// </summary>
        private Vector4 DrawBar(Vector2 bottom_left, int left_value, int right_value, int width, Vector4 color)
        {
            VertexData[] verts = new VertexData[] { new VertexData(new Vector3(bottom_left, 0f), color), new VertexData(new Vector3(bottom_left.X + width, bottom_left.Y, 0f), color), new VertexData(new Vector3(bottom_left.X, bottom_left.Y - left_value, 0f), color), new VertexData(new Vector3(bottom_left.X + width, bottom_left.Y - right_value, 0f), color) };
            this.DrawPolygon(verts);
            return color;
        }

        private void DrawPolygon(VertexData[] verts)
        {
            // A strip needs at least three vertices; fewer draws nothing.
            if (verts.Length > 2)
            {
                if (this.vertexDeclaration == null)
                {
                    // Must match VertexData: a 12-byte Vector3 position at offset 0, then the
                    // Vector4 colour at offset 12.
                    this.vertexDeclaration = new VertexDeclaration(new VertexElement[] { new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0), new VertexElement(12, VertexElementFormat.Vector4, VertexElementUsage.Color, 0) });
                }
                // A new buffer sized to this call's vertices is made each time, so the previous
                // one is unbound and released first.
                if (this.vertexBuffer != null)
                {
                    Globals.Device.SetVertexBuffer(null);
                    this.vertexBuffer.Dispose();
                }
                this.vertexBuffer = new VertexBuffer(Globals.Device, this.vertexDeclaration, verts.Length, BufferUsage.WriteOnly);
                this.vertexBuffer.SetData<VertexData>(verts);
                foreach (EffectPass pass in this.effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    Globals.Device.SetVertexBuffer(this.vertexBuffer);
                    // A strip of n vertices forms n - 2 triangles, so each DrawBar quad is two.
                    Globals.Device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, verts.Length - 2);
                }
            }
        }

        private void PreparePolygonDraw()
        {
            int width = Globals.mapMaxWidth;
            int height = Globals.mapMaxHeight;
            // Camera sits at the centre of the map area looking along +Z with -Y as up, so world Y
            // grows downward. The orthographic box is mapMaxWidth by mapMaxHeight around it,
            // putting world (0,0) at the area's top-left corner.
            this.cameraPos = new Vector3(width / 2, height / 2, -10f);
            this.viewMatrix = Matrix.CreateLookAt(this.cameraPos, new Vector3(width / 2, height / 2, 0f), new Vector3(0f, -1f, 0f));
            this.projectionMatrix = Matrix.CreateOrthographic(width, height, 1f, 200f);
            // Culling is off so the strip triangles show whatever their winding.
            Globals.Device.RasterizerState = RasterizerState.CullNone;
            Globals.Device.BlendState = BlendState.AlphaBlend;
            // View and projection are folded into World, so this one matrix takes vertex positions
            // to the screen.
            this.effect.World = this.viewMatrix * this.projectionMatrix;
        }

        // Properties
        public int[] data
        {
            get
            {
                return this._data;
            }
            set
            {
                // A null value only clears the array; max and the counts keep their previous
                // values.
                if (value != null)
                {
                    this._data = (int[])value.Clone();
                    this.max = 0L;
                    this.data_count = 0;
                    // An array of exactly four is scaled over all entries, index 0 included, for
                    // the horizontal layout.
                    if (this._data.Length == 4)
                    {
                        for (int i = 0; i < this._data.Length; i++)
                        {
                            this.max = Math.Max((long)this._data[i], this.max);
                        }
                        this.data_count = 4;
                    }
                    else
                    {
                        // Index 0 is left out of the scale, matching Draw, which starts at 1.
                        for (int j = 1; j < this._data.Length; j++)
                        {
                            this.max = Math.Max((long)this._data[j], this.max);
                        }
                        this.episode_count = Globals.game_temp.episode;
                        this.level_count = Globals.game_party.max_level;
                        this.data_count = this.episode_count + this.level_count;
                    }
                }
                else
                {
                    this._data = null;
                }
            }
        }

        public long[] datal
        {
            get
            {
                return this._datal;
            }
            set
            {
                if (value != null)
                {
                    // Same copying and scaling rules as the data setter.
                    this._datal = (long[])value.Clone();
                    this.max = 0L;
                    this.data_count = 0;
                    if (this._datal.Length == 4)
                    {
                        for (int i = 0; i < this._datal.Length; i++)
                        {
                            this.max = Math.Max(this._datal[i], this.max);
                        }
                        this.data_count = 4;
                    }
                    else
                    {
                        for (int j = 1; j < this._datal.Length; j++)
                        {
                            this.max = Math.Max(this._datal[j], this.max);
                        }
                        this.episode_count = Globals.game_temp.episode;
                        this.level_count = Globals.game_party.max_level;
                        this.data_count = this.episode_count + this.level_count;
                    }
                }
                else
                {
                    this._datal = null;
                }
            }
        }

        /// <summary>
        /// Vertex of the area graph; field order and sizes must match the declaration built in
        /// DrawPolygon.
        /// </summary>
        private struct VertexData
        {
            public Vector3 position;
            public Vector4 color;
            public VertexData(Vector3 position, Vector4 color)
            {
                this.position = position;
                this.color = color;
            }
        }
    }
}
