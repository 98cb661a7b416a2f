/*
 * Represents a colour tone as four float channels and converts it into XNA types for rendering.
 * Values stream as four singles in red, green, blue, gray order. toColors splits the signed
 * channels into an additive and a subtractive colour. toAlphaMultiplyColor reduces the tone to
 * per-channel multipliers. Neither of those two conversions reads gray.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;

namespace RPG
{
    [Serializable]
    [Preserve(AllMembers = true)]
    public class MyTone : IBinarizable
    {
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(red);
            bw.Write(green);
            bw.Write(blue);
            bw.Write(gray);
        }

        /// <summary>
        /// Each channel defaults to 1, while the conversions below treat channel values on a ±255
        /// scale.
        /// </summary>
        public float red = 1f;
        public float green = 1f;
        public float blue = 1f;
        public float gray = 1f;

        public MyTone() { }
        public MyTone(float red, float green, float blue, float gray)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
            this.gray = gray;
        }

        public MyTone(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_read(BinaryReader br)
        {
            red = br.ReadSingle();
            green = br.ReadSingle();
            blue = br.ReadSingle();
            gray = br.ReadSingle();
        }


        public override bool Equals(object target)
        {
            // Only an exact MyTone matches, so a derived type or null compares unequal. Channels
            // are compared for exact float equality.
            if (target == null || target.GetType() != typeof(MyTone)) return false;

            MyTone other = ((MyTone)target);
            return other.red == red && other.green == green && other.blue == blue && other.gray == gray;
        }

        public void copy(MyTone tone)
        {
            blue = tone.blue;
            red = tone.red;
            gray = tone.gray;
            green = tone.green;
        }

        public bool isDefault
        {
            get
            {
                // True only when all four channels are exactly 0, which the 1-valued defaults are
                // not.
                return !(red != 0.0 || green != 0.0 || blue != 0.0 || gray != 0.0);
            }
        }

        public Vector4 ToVector4()
        {
            // Divides every channel, gray included, by 255, so 255 maps to 1 and −127.5 maps to
            // −0.5.
            return new Vector4(red, green, blue, gray) / 255f;
        }

        /// <summary>
        /// This method mimics the behavour of a neon shader for the RGSSx engine
        /// The color values range from -255 to 255. Therefore, we need to split them into two objects.
        /// The applied color will be linear combination of the colorPlus * color + ( 1 - color) * colorMinus
        /// One wonders how well hardware acceleration can handle this
        /// </summary>
        /// <param name="colorPlus"></param>
        /// <param name="colorMinus"></param>
        public void toColors(out Color colorPlus, out Color colorMinus)
        {
            // Positive channels go into colorPlus scaled by 1/255; the magnitudes of negative
            // channels go into colorMinus. No channel lands in both. With red 128, green −64 and
            // blue 0, colorPlus holds red 128 and colorMinus holds green 64.
            colorPlus = new Color(red > 0 ? red / 255 : 0,
                                       green > 0 ? green / 255 : 0,
                                       blue > 0 ? blue / 255 : 0,
                                       0);
            Vector3 v = colorPlus.ToVector3();
            // if any of the additive channels are 1, the alpha channel is 1... 
            // i.e. the independant color will be mapped to 1
            // We need this to get full control for alpha channels
            if(v.Length() > 0) colorPlus.A = 255;

            colorMinus = new Color(red < 0 ? -red / 255 : 0,
                                       green < 0 ? -green / 255 : 0,
                                       blue < 0 ? -blue / 255 : 0,
                                       0);
            // Alpha starts at 0 and becomes 255 only when some channel of colorMinus is non-zero,
            // the same rule applied to colorPlus above.
            if (colorMinus.ToVector3().Length() > 0) colorMinus.A = 255;
        }

        public Vector4 toAlphaMultiplyColor()
        {
            // W stays 1 and only X, Y and Z change. A tone whose three channels are equal returns
            // all ones if positive; otherwise each channel becomes 1 + value/256, so −128 gives
            // 0.5.
            Vector4 tone = Vector4.One;
            if (red == green && red == blue)
            {
                if (red > 0) return tone;
                tone.X = 1 + red / 256;
                tone.Y = 1 + red / 256;
                tone.Z = 1 + red / 256;

            }
            else
                if (red > green && red > blue)
                {
                    // The strictly largest channel picks the branch, with ties falling through to
                    // green and then blue. If that channel is negative, all three scale as 1 +
                    // value/256. Otherwise it stays 1 and the others drop by their gap to it
                    // divided by 256. With red 100, green 36 and blue −28, Y = 1 − 64/256 = 0.75
                    // and Z = 1 − 128/256 = 0.5.
                    if (red < 0)
                    {
                        tone.X = 1 + red / 256;
                        tone.Y = 1 + green / 256;
                        tone.Z = 1 + blue / 256;
                    }
                    else
                    {
                        tone.X = 1;
                        tone.Y = 1 - (red - green) / 256;
                        tone.Z = 1 - (red - blue) / 256;
                    }
                }
                else
                    if (green > blue)
                    {
                        if (green < 0)
                        {
                            tone.X = 1 + red / 256;
                            tone.Y = 1 + green / 256;
                            tone.Z = 1 + blue / 256;
                        }
                        else
                        {
                            tone.X = 1 - (green - red) / 256;
                            tone.Y = 1;
                            tone.Z = 1 - (green - blue) / 256;
                        }
                    }
                    else
                        if (blue < 0)
                        {
                            tone.X = 1 + red / 256;
                            tone.Y = 1 + green / 256;
                            tone.Z = 1 + blue / 256;
                        }
                        else
                        {
                            tone.X = 1 - (blue - red) / 256;
                            tone.Y = 1 - (blue - green) / 256;
                            tone.Z = 1;
                        }
            return tone;
        }


        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
