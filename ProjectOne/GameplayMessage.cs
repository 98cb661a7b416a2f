/*
 * Draws a timed text message in one of two styles: a speech balloon built from tiles of a shared
 * texture, or a string drawn one character at a time with an indexed font. Both styles animate
 * from the elapsed fraction time/life. Update advances that time and clears isAlive once it passes
 * life; Draw itself never checks isAlive. The static numbers fonts and the bigBalloon texture must
 * be assigned before Draw is called for the style that uses them.
 */
namespace ProjectOne
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    internal class GameplayMessage
    {
        /// <summary>
        /// Source tiles in bigBalloon are 4x4 corners with x at 0 or 28 and y at 0 or 18. Edge and
        /// center tiles are stretched to the text size, and the 12x30 spike is drawn below the
        /// bottom edge.
        /// </summary>
        private static Microsoft.Xna.Framework.Rectangle tl = new Microsoft.Xna.Framework.Rectangle(0, 0, 4, 4);
        private static Microsoft.Xna.Framework.Rectangle tr = new Microsoft.Xna.Framework.Rectangle(0x1c, 0, 4, 4);
        private static Microsoft.Xna.Framework.Rectangle bl = new Microsoft.Xna.Framework.Rectangle(0, 0x12, 4, 4);
        private static Microsoft.Xna.Framework.Rectangle br = new Microsoft.Xna.Framework.Rectangle(0x1c, 0x12, 4, 4);
        private static Microsoft.Xna.Framework.Rectangle t = new Microsoft.Xna.Framework.Rectangle(4, 0, 4, 4);
        private static Microsoft.Xna.Framework.Rectangle l = new Microsoft.Xna.Framework.Rectangle(0, 4, 4, 4);
        private static Microsoft.Xna.Framework.Rectangle r = new Microsoft.Xna.Framework.Rectangle(0x1c, 4, 4, 4);
        private static Microsoft.Xna.Framework.Rectangle b = new Microsoft.Xna.Framework.Rectangle(4, 0x12, 4, 4);
        private static Microsoft.Xna.Framework.Rectangle spike = new Microsoft.Xna.Framework.Rectangle(11, 0x12, 12, 30);
        private static Microsoft.Xna.Framework.Rectangle center = new Microsoft.Xna.Framework.Rectangle(4, 4, 4, 4);
        /// <summary>
        /// Fonts for the per-character style, indexed by fontIndex; entries are read only when
        /// fontIndex is 0 or above.
        /// </summary>
        public static Microsoft.Xna.Framework.Graphics.SpriteFont[] numbers;
        public static Texture2D bigBalloon;
        /// <summary>
        /// Lifetime in the same units as the dt passed to Update; time divided by life gives the
        /// animation fraction used throughout Draw.
        /// </summary>
        private float life = 0.8f;
        private Microsoft.Xna.Framework.Color color = Microsoft.Xna.Framework.Color.DarkBlue;
        public MessageBehaviour behaviour = MessageBehaviour.Stay;
        private float time;
        public bool isAlive;
        private string message;
        public int viewportIndex;
        /// <summary>
        /// Shared scratch destination rectangle, changed field by field in drawBalloon. Each Draw
        /// call there uses whichever X, Y, Width and Height were last assigned, so the order of
        /// assignments decides where each tile lands.
        /// </summary>
        private static Microsoft.Xna.Framework.Rectangle trect = new Microsoft.Xna.Framework.Rectangle(0, 0, 4, 4);
        public Sprite parent;
        /// <summary>
        /// A negative value selects the balloon style (see isBalloon).
        /// </summary>
        private int fontIndex = -1;
        /// <summary>
        /// Zero means unset: Draw then falls back to the viewport center or the parent, so a
        /// message placed exactly at the origin is treated as having no position.
        /// </summary>
        private Microsoft.Xna.Framework.Vector2 overridePos = Microsoft.Xna.Framework.Vector2.Zero;

        /// <summary>
        /// Keeps the field defaults: life 0.8, dark blue, Stay, balloon style, viewport 0, no
        /// parent or position.
        /// </summary>
        public GameplayMessage(string message)
        {
            this.message = message;
            this.time = 0f;
            this.isAlive = true;
        }

        public GameplayMessage(string message, int viewportIndex)
        {
            this.message = message;
            this.time = 0f;
            this.isAlive = true;
            this.viewportIndex = viewportIndex;
        }

        public GameplayMessage(string message, int viewportIndex, float life)
        {
            this.message = message;
            this.time = 0f;
            this.viewportIndex = viewportIndex;
            this.isAlive = true;
            this.life = life;
        }

        public GameplayMessage(string message, int viewportIndex, float life, Microsoft.Xna.Framework.Color color)
        {
            this.message = message;
            this.time = 0f;
            this.viewportIndex = viewportIndex;
            this.isAlive = true;
            this.life = life;
            this.color = color;
        }

        public GameplayMessage(string message, int viewportIndex, float life, Microsoft.Xna.Framework.Color color, Microsoft.Xna.Framework.Vector2 pos)
        {
            this.message = message;
            this.time = 0f;
            this.viewportIndex = viewportIndex;
            this.isAlive = true;
            this.life = life;
            this.color = color;
            this.overridePos = pos;
        }

        public GameplayMessage(string message, int viewportIndex, float life, Microsoft.Xna.Framework.Color color, Sprite parent)
        {
            this.message = message;
            this.time = 0f;
            this.viewportIndex = viewportIndex;
            this.isAlive = true;
            this.life = life;
            this.color = color;
            this.parent = parent;
        }

        /// <summary>
        /// The only constructor that sets fontIndex, and so the only way to get the per-character
        /// style; a fontIndex below zero still gives a balloon.
        /// </summary>
        public GameplayMessage(string message, float life, Microsoft.Xna.Framework.Vector2 pos, int fontIndex, MessageBehaviour behaviour)
        {
            this.message = message;
            this.time = 0f;
            this.viewportIndex = 0;
            this.isAlive = true;
            this.life = life;
            this.overridePos = pos;
            this.fontIndex = fontIndex;
            this.behaviour = behaviour;
        }

        /// <summary>
        /// Time keeps growing after isAlive turns false, so the fraction time/life can exceed 1 if
        /// the message is still drawn.
        /// </summary>
        public void Update(float dt)
        {
            this.time += dt;
            if (this.time > this.life)
            {
                this.isAlive = false;
            }
        }

        /// <summary>
        /// Frames the measured text with corner, edge and center tiles, puts the spike under it
        /// centered on pos.X, then draws the text. Only the text takes the color and alpha; the
        /// tiles are always drawn White.
        /// </summary>
        private void drawBalloon(string message, Microsoft.Xna.Framework.Graphics.SpriteFont font, Microsoft.Xna.Framework.Vector2 pos, float scale, byte alpha)
        {
            Microsoft.Xna.Framework.Vector2 pp = font.MeasureString(message);
            // The box is centered on pos, then its left edge is clamped to the render width.
            // Example: pos.X 10 and text width 60 give -20, clamped to 0. If the text is wider
            // than the render width, the Min step runs last, so the edge can end up negative.
            Microsoft.Xna.Framework.Vector2 upperleft = pos - pp / 2f;
            upperleft.X = Math.Max(0f, upperleft.X);
            upperleft.X = Math.Min(Globals.renderSize.X - pp.X, upperleft.X);
            // The distance the clamp moved the box, negative when it moved right. In the example
            // it is 10 - 30 - 0 = -20. It is later subtracted from pos.X so the text follows the
            // clamped box.
            float offsetX = pos.X - pp.X / 2f - upperleft.X;
            Microsoft.Xna.Framework.Point points = new Microsoft.Xna.Framework.Point((int) pp.X, (int) pp.Y);
            Microsoft.Xna.Framework.Point pixel = new Microsoft.Xna.Framework.Point((int) upperleft.X, (int) upperleft.Y);
            Microsoft.Xna.Framework.Point bottomRight = new Microsoft.Xna.Framework.Point(pixel.X + points.X, pixel.Y + points.Y);
            // Corners sit just outside the text rectangle: top-left at (pixel - 4), then
            // top-right, bottom-right and bottom-left. Each step changes only one coordinate of
            // trect.
            trect.X = pixel.X - 4;
            trect.Y = pixel.Y - 4;
            trect.Width = 4;
            trect.Height = 4;
            Globals.SpriteBatch.Draw(bigBalloon, trect, tl, Microsoft.Xna.Framework.Color.White);
            trect.X = bottomRight.X;
            Globals.SpriteBatch.Draw(bigBalloon, trect, tr, Microsoft.Xna.Framework.Color.White);
            trect.Y = bottomRight.Y;
            Globals.SpriteBatch.Draw(bigBalloon, trect, br, Microsoft.Xna.Framework.Color.White);
            trect.X = pixel.X - 4;
            Globals.SpriteBatch.Draw(bigBalloon, trect, bl, Microsoft.Xna.Framework.Color.White);
            // The bottom edge is split into two runs with a 10-pixel gap under the spike. The left
            // run ends 5 pixels before pos.X, and the right run starts 5 pixels after it. Max(0,
            // ...) keeps the widths from going negative when pos.X is near an edge.
            trect.X = pixel.X;
            trect.Width = Math.Max(0, ((int) pos.X) - trect.X - 5);
            Globals.SpriteBatch.Draw(bigBalloon, trect, b, Microsoft.Xna.Framework.Color.White);
            trect.X = trect.X + 10 + trect.Width;
            trect.Width = Math.Max(0, bottomRight.X - trect.X);
            Globals.SpriteBatch.Draw(bigBalloon, trect, b, Microsoft.Xna.Framework.Color.White);
            // Top edge is as wide as the text. The left and right edges and the center then take
            // the text height.
            trect.Width = points.X;
            trect.X = pixel.X;
            trect.Y = pixel.Y - 4;
            Globals.SpriteBatch.Draw(bigBalloon, trect, t, Microsoft.Xna.Framework.Color.White);
            trect.Width = 4;
            trect.Height = points.Y;
            trect.X = pixel.X - 4;
            trect.Y = pixel.Y;
            Globals.SpriteBatch.Draw(bigBalloon, trect, l, Microsoft.Xna.Framework.Color.White);
            trect.X = bottomRight.X;
            Globals.SpriteBatch.Draw(bigBalloon, trect, r, Microsoft.Xna.Framework.Color.White);
            trect.Width = points.X;
            trect.Height = points.Y;
            trect.X = pixel.X;
            Globals.SpriteBatch.Draw(bigBalloon, trect, center, Microsoft.Xna.Framework.Color.White);
            // The 12-pixel-wide spike spans pos.X - 6 to pos.X + 6 and hangs down from the bottom
            // of the text box. It uses the unclamped pos, so it keeps pointing at the target when
            // the box was shifted.
            trect.Width = spike.Width;
            trect.Height = spike.Height;
            trect.X = (int) (pos.X - (spike.Width / 2));
            trect.Y = bottomRight.Y;
            Globals.SpriteBatch.Draw(bigBalloon, trect, spike, Microsoft.Xna.Framework.Color.White);
            // With an origin of half the text size, the text is centered on the adjusted pos. In
            // the example pos.X becomes 30, putting its left edge at 0 to match the clamped box.
            pos.X -= offsetX;
            Globals.SpriteBatch.DrawString(font, message, pos, this.color.preMultiplied(alpha), 0f, pp / 2f, scale, SpriteEffects.None, 0.96f);
        }

        public void Draw(Microsoft.Xna.Framework.Graphics.GraphicsDevice device, Microsoft.Xna.Framework.Graphics.SpriteFont font)
        {
            // A null message draws nothing.
            if (this.message != null)
            {
                byte alpha = 0xff;
                float scale = 1f;
                Microsoft.Xna.Framework.Vector2 upperLeft;
                if (this.isBalloon)
                {
                    alpha = 0xff;
                    switch (this.behaviour)
                    {
                        case MessageBehaviour.Stay:
                            // Stay: above the parent sprite if one is set, else at the viewport
                            // center, else at overridePos, lifted by the texture height in both
                            // the parent and overridePos cases.
                            if (this.parent != null)
                            {
                                upperLeft = new Microsoft.Xna.Framework.Vector2(this.parent.x, this.parent.y - bigBalloon.Height);
                            }
                            else if (this.overridePos == Microsoft.Xna.Framework.Vector2.Zero)
                            {
                                upperLeft = new Microsoft.Xna.Framework.Vector2(device.Viewport.Width / 2, device.Viewport.Height / 2);
                            }
                            else
                            {
                                upperLeft = new Microsoft.Xna.Framework.Vector2(this.overridePos.X, this.overridePos.Y - bigBalloon.Height);
                            }
                            break;

                        case MessageBehaviour.ExitTop:
                            if (this.overridePos == Microsoft.Xna.Framework.Vector2.Zero)
                            {
                                // ExitTop without a position rises from mid-screen toward the top.
                                // Example: height 600 at half life gives 300 * (1 - 0.4) = 180.
                                // With a position it climbs 200 pixels over the full life.
                                upperLeft = new Microsoft.Xna.Framework.Vector2(device.Viewport.Width / 2, ((device.Viewport.Height / 2) * (1f - ((this.time / this.life) * 0.8f))));
                            }
                            else
                            {
                                upperLeft = new Microsoft.Xna.Framework.Vector2(this.overridePos.X, this.overridePos.Y - (200f * (this.time / this.life)));
                            }
                            break;
                        case MessageBehaviour.ThrowBounceRight:
                        case MessageBehaviour.ThrowBounceLeft:                        {
                                // Both throw cases share this path for balloons. x drifts left by
                                // tv * (32 - 16tv), which is 16 pixels at tv 1. y follows a damped
                                // bounce |e^(-5tv) sin(3πtv)| * 32 that touches zero at tv 0, 1/3,
                                // 2/3 and 1.
                                float tv = this.time / this.life;
                                float magx = 32f - ((tv / 2f) * 32f);
                                float magy = (float) (Math.Abs(Math.Exp(-tv * 5f) * Math.Sin((tv * 3f) * Math.PI)) * 32.0);
                                if (this.overridePos == Microsoft.Xna.Framework.Vector2.Zero)
                                {
                                    upperLeft = new Microsoft.Xna.Framework.Vector2(device.Viewport.Width / 2, device.Viewport.Height / 2);
                                }
                                else
                                {
                                    upperLeft = new Microsoft.Xna.Framework.Vector2(this.overridePos.X - (tv * magx), this.overridePos.Y - magy);
                                }
                                break;
                            }
                        default:
                            // Fade out: at tv 0 alpha is 255 * sin(π/2) = 255, and at tv 1 it is
                            // sin(π) = 0.
                            alpha = (byte) (255.0 * Math.Sin((0.5 + ((this.time / this.life) / 2f)) * Math.PI));
                            if (this.overridePos == Microsoft.Xna.Framework.Vector2.Zero)
                            {
                                upperLeft = new Microsoft.Xna.Framework.Vector2(device.Viewport.Width / 2, device.Viewport.Height / 2);
                            }
                            else
                            {
                                upperLeft = new Microsoft.Xna.Framework.Vector2(this.overridePos.X, this.overridePos.Y - bigBalloon.Height);
                            }
                            break;
                    }
                    // Without a parent both factors are 1, giving an offset of 20 up and 6 right.
                    // A parent 64 high doubles it to 40 up and 12 right.
                    float widthScale = (this.parent == null) ? 1f : (this.parent.height / 32f);
                    float heightScale = (this.parent == null) ? 1f : (this.parent.height / 32f);
                    this.drawBalloon(this.message, font, upperLeft + (((-Microsoft.Xna.Framework.Vector2.UnitY * 20f) * widthScale) + ((Microsoft.Xna.Framework.Vector2.UnitX * 6f) * heightScale)), scale, alpha);
                }
                else
                {
                    // Every character code is shifted down by 0x10 before it is measured or drawn
                    // with the numbers font.
                    char[] picks = this.message.ToCharArray();
                    for (int i = 0; i < picks.Length; i++)
                    {
                        picks[i] = (char) (picks[i] - 0x10);
                    }
                    string str = new string(picks);
                    // Half the full string width, used to center the default behaviour around
                    // overridePos.X.
                    int width = (int) (numbers[this.fontIndex].MeasureString(str).X / 2f);
                    float totalWidth = numbers[this.fontIndex].MeasureString(new string(picks)).X;
                    for (int j = 0; j < picks.Length; j++)
                    {
                        float tv;
                        switch (this.behaviour)
                        {
                            case MessageBehaviour.ThrowBounceRight:
                            {
                                // Characters are staggered by 0.1 of the life each. Character 0
                                // runs 0.1 ahead of the base fraction, and later ones lag behind,
                                // so tv can be negative for them early on.
                                tv = (this.time / this.life) - ((j - 1) * 0.1f);
                                float magx = (16f - (((tv / 2f) / 1f) * 16f)) * tv;
                                float magy;
                                char[] cs = new char[j];
                                for (int k = 0; k < cs.Length; k++)
                                {
                                    cs[k] = picks[k];
                                }
                                // cs holds the first j characters, so their measured width gives
                                // character j's offset within the string. Subtracting this value
                                // makes x = overridePos.X + magx + prefix width - 8, so the string
                                // drifts right as magx grows.
                                float widthOfVector = -magx - numbers[this.fontIndex].MeasureString(new string(cs)).X + 8f;
                                magy = ((float) (Math.Abs(Math.Exp(-tv * 5f) * Math.Sin((tv * 3f) * Math.PI)) * 32.0)) * 1f;
                                if (this.overridePos == Microsoft.Xna.Framework.Vector2.Zero)
                                {
                                    upperLeft = new Microsoft.Xna.Framework.Vector2(device.Viewport.Width / 2, device.Viewport.Height / 2);
                                }
                                else
                                {
                                    upperLeft = new Microsoft.Xna.Framework.Vector2(this.overridePos.X - widthOfVector, this.overridePos.Y - magy);
                                }
                                break;
                            }
                            case MessageBehaviour.ThrowBounceLeft:
                                tv = (this.time / this.life) - ((j - 1) * 0.1f);
                                {
                                    float magx = (16f - (((tv / 2f) / 1f) * 16f)) * tv;
                                    float magy;
                                    char[] cs = new char[j];
                                    for (int k = 0; k < cs.Length; k++)
                                    {
                                        cs[k] = picks[k];
                                    }
                                    // Here x = overridePos.X - magx + prefix width - totalWidth +
                                    // 8, so the string ends near overridePos.X and drifts left.
                                    float widthOfVector = magx - numbers[this.fontIndex].MeasureString(new string(cs)).X + totalWidth - 8f;
                                    magy = ((float) (Math.Abs(Math.Exp(-tv * 5f) * Math.Sin((tv * 3f) * Math.PI)) * 32.0)) * 1f;
                                    if (this.overridePos == Microsoft.Xna.Framework.Vector2.Zero)
                                    {
                                        upperLeft = new Microsoft.Xna.Framework.Vector2(device.Viewport.Width / 2, device.Viewport.Height / 2);
                                    }
                                    else
                                    {
                                        upperLeft = new Microsoft.Xna.Framework.Vector2(this.overridePos.X - widthOfVector, this.overridePos.Y - magy);
                                    }
                                    break;
                                }
                            default:
                            {
                                // The default behaviour staggers by 0.05 and clamps tv to [0, 1].
                                // Each character fades in through alpha = tv * 255 and rises up to
                                // 48 pixels along sin(tv·π/2).
                                tv = MathHelper.Max(MathHelper.Min((this.time / this.life) - ((j - 1) * 0.05f), 1f), 0f);
                                alpha = (byte) (tv * 255f);
                                char[] cs = new char[j];
                                for (int k = 0; k < cs.Length; k++)
                                {
                                    cs[k] = picks[k];
                                }
                                float offx = -numbers[this.fontIndex].MeasureString(new string(cs)).X;
                                float offy = (float) (Math.Sin((tv * Math.PI) / 2.0) * 48.0);
                                if (this.overridePos == Microsoft.Xna.Framework.Vector2.Zero)
                                {
                                    upperLeft = new Microsoft.Xna.Framework.Vector2(device.Viewport.Width / 2, device.Viewport.Height / 2);
                                }
                                else
                                {
                                    // overridePos.X + prefix width - half width centers the whole
                                    // string on overridePos.X.
                                    upperLeft = new Microsoft.Xna.Framework.Vector2((this.overridePos.X - offx) - width, this.overridePos.Y - offy);
                                }
                                break;
                            }
                        }
                        // The origin is the character's own measured size, so upperLeft marks its
                        // bottom-right corner. The gray color with matching alpha draws
                        // premultiplied white at that opacity. In the throw cases alpha stays at
                        // 255.
                        Globals.SpriteBatch.DrawString(numbers[this.fontIndex], picks[j].ToString(), upperLeft, new Microsoft.Xna.Framework.Color((int) alpha, alpha, alpha, alpha), 0f, numbers[this.fontIndex].MeasureString(picks[j].ToString()), scale, SpriteEffects.None, 1f);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the shared device and the first of Globals.Fonts for the balloon text.
        /// </summary>
        internal void Draw()
        {
            this.Draw(Globals.Device, Globals.Fonts[0]);
        }

        /// <summary>
        /// Releases only the parent reference; fonts and texture are static and untouched.
        /// </summary>
        internal void dispose()
        {
            this.parent = null;
        }

        /// <summary>
        /// True while fontIndex is negative, which is the default unless the fontIndex constructor
        /// set a non-negative index.
        /// </summary>
        public bool isBalloon
        {
            get
            {
                return (this.fontIndex < 0);
            }
        }
    }
}
