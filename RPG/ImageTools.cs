/*
 * Shifts the hue of a texture by a number of degrees, either on the GPU with two shader passes or
 * on the CPU by converting each pixel to HSV and back. ModifyHue allocates a fresh render target
 * and runs the GPU path into it. The CPU path writes into a target supplied by the caller and
 * caches each source texture's HSV conversion, so repeated shifts skip the GetData and RGB-to-HSV
 * work.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace RPG
{
    public static class ImageTools
    {
        /// <summary>
        /// Keyed by texture reference; an entry is added on the first CPU shift of that texture,
        /// and nothing in this class removes it. The companion dictionary holds the pixel array
        /// that doubles as the output buffer.
        /// </summary>
        private static Dictionary<Texture2D, float[][]> tex2HSVmap = new Dictionary<Texture2D, float[][]>(); 
        private static Dictionary<Texture2D, Color[]> tex2emptydata = new Dictionary<Texture2D, Color[]>();

        private static Effect rgb2hsvEffect, hsv2rgbEffect;

        public static Texture2D ModifyHue(int delta, Texture2D immagine)
        {
            RenderTarget2D retValue = new RenderTarget2D(Cache.Device, immagine.Width, immagine.Height, false, SurfaceFormat.Color, DepthFormat.None, 1, RenderTargetUsage.PreserveContents); // empty image
            ModifyHue_Gpu(delta, immagine, ref retValue);
            return retValue;
        }

        /// <summary>
        /// Loads each effect only while its field is still null, so repeated calls reuse the loaded
        /// effects.
        /// </summary>
        public static void init()
        {
            rgb2hsvEffect = rgb2hsvEffect ?? Cache.Content.Load<Effect>("FX/rgb2hsv");
            hsv2rgbEffect = hsv2rgbEffect ?? Cache.Content.Load<Effect>("FX/hsv2rgb");
        }

        public static void ModifyHue_Gpu(int delta, Texture2D immagine, ref RenderTarget2D output)
        {
            // Any exception from either pass is swallowed, leaving output with whatever it held;
            // when called from ModifyHue, that is the new blank target.
            try
            {
                init();

                // do rgb2hsv
                RenderTarget2D rt = new RenderTarget2D(Cache.Device, immagine.Width, immagine.Height); // empty image, correct size
                Cache.Device.SetRenderTarget(rt);
                Cache.Device.Clear(Color.Black);
                Cache.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, rgb2hsvEffect);
                if (rgb2hsvEffect != null)
                    rgb2hsvEffect.Parameters["deltaH"].SetValue(delta);
                Cache.SpriteBatch.Draw(immagine, Vector2.Zero, Color.White);
                Cache.SpriteBatch.End();

                // back to screen
                Cache.Device.SetRenderTarget(null);
                Cache.Device.SetRenderTarget(output);

                // do hsv2rgb
                Cache.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, hsv2rgbEffect);
                Cache.SpriteBatch.Draw(rt, Vector2.Zero, Color.White);
                Cache.SpriteBatch.End();

                // back to screen
                Cache.Device.SetRenderTarget(null);
            }
            catch (Exception)
            {
            }
        }

        public static void ModifyHue_Cpu(int delta, Texture2D immagine, ref RenderTarget2D output)
        {
            float[][] hsvMap;
            Color[] rgbMap;
            if (!tex2HSVmap.ContainsKey(immagine))
            {
                rgbMap = new Color[immagine.Width * immagine.Height];
                hsvMap = new float[immagine.Width * immagine.Height][];
                immagine.GetData(rgbMap);
                for (int i = 0; i < rgbMap.Length; i++)
                {
                    Color col = rgbMap[i];
                    hsvMap[i] = RGBtoHSV(ref col);
                }
                tex2HSVmap.Add(immagine, hsvMap);
                tex2emptydata.Add(immagine, rgbMap);
            }
            else
            {
                hsvMap = tex2HSVmap[immagine];
                rgbMap = tex2emptydata[immagine];
            }

            // The hue is shifted, converted, then shifted back, so the cached HSV values stay
            // those of the source and the next call applies its own delta from scratch. Alpha is
            // carried over from the buffer's current pixel.
            for (int i = 0; i < hsvMap.Length; i++)
            {
                hsvMap[i][0] += delta;
                float[] rgbpix = HSVtoRGB(hsvMap[i]);
                rgbMap[i] = new Color(rgbpix[0], rgbpix[1], rgbpix[2], rgbMap[i].A / 255f);
                hsvMap[i][0] -= delta;
            }

            output.SetData(rgbMap);
        }

        private static float[] HSVtoRGB(float[] HSV)
        {
            // Picks the 60-degree sector and the fraction within it; hues past 360 wrap through %
            // 6, so 450 gives sector 7 % 6 = 1 and f = 0.5.
            int H = (int)Math.Floor(HSV[0] / 60) % 6;
            float f = HSV[0] / 60 - (float)Math.Floor(HSV[0] / 60);

            float p = HSV[2] * (1 - HSV[1]);
            float q = HSV[2] * (1 - (f * HSV[1]));
            float t = HSV[2] * (1 - ((1 - f) * HSV[1]));

            // Example: hue 90, saturation 1 and value 1 give sector 1, f 0.5, p 0 and q 0.5, so
            // RGB is 0.5, 1, 0.
            switch (H)
            {
                case 0:
                    return new[] { HSV[2], t, p };
                case 1:
                    return new[] { q, HSV[2], p };
                case 2:
                    return new[] { p, HSV[2], t };
                case 3:
                    return new[] { p, q, HSV[2] };
                case 4:
                    return new[] { t, p, HSV[2] };
                default:
                    return new[] { HSV[2], p, q };
            }
        }

        private static float[] RGBtoHSV(ref Color color)
        {
            float r = color.R / 255f;
            float g = color.G / 255f;
            float b = color.B / 255f;

            float max = Math.Max(Math.Max(r, g), b);
            float min = Math.Min(Math.Min(r, g), b);
            float chroma = max - min;
            float hue;

            // Greys have zero chroma and get hue 0; otherwise the largest channel picks the base
            // angle. For R 255, G 0, B 51, chroma is 1 and red is max, so (60 * -0.2 + 360) % 360
            // gives 348.
            if (chroma < 0.0000000000000000001)
                hue = 0;
            else if (r == max)
                hue = (60f * (g - b) / chroma + 360) % 360;
            else if (g == max)
                hue = 60f * (b - r) / chroma + 120;
            else
                hue = 60f * (r - g) / chroma + 240;

            float saturation;

            // Saturation is chroma divided by max, written as 1 - min / max; black would divide by
            // zero, so its saturation is pinned to 0.
            if (max == 0)
                saturation = 0;
            else
                saturation = 1 - min / max;

            float value = max;

            if (float.IsNaN(hue))
                hue = 0;

            return new[] { hue, saturation, value };
        } 
    }
}
