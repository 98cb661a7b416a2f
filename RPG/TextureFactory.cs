/*
 * Creates textures and render targets, placing each constructor call between MC.preRegister and
 * MC.register along with a caller-supplied source label. Overloads that take a format create Color
 * instead of Dxt5 when either side is not a power of two.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace RPG
{
    public static class TextureFactory
    {
        /// <summary>
        /// Tests each side for a base-2 logarithm with no fractional part: 256 gives 8 and passes,
        /// 300 gives about 8.23 and fails. Zero gives negative infinity and a negative size gives
        /// NaN; the remainder is NaN either way, so both fail.
        /// </summary>
        public static bool is_pow2(int width, int height)
        {
            if ((Math.Log(width, 2) % 1) != 0)
                return false;
            if ((Math.Log(height, 2) % 1) != 0)
                return false;

            return true;
        }

        public static Texture2D MakeTexture(GraphicsDevice graphicsDevice, int width, int height, string from)
        {
            // preRegister runs before the constructor, and register after it with the new object
            // and the from label. Every factory here keeps this pairing.
            MC.preRegister();
            var v = new Texture2D(graphicsDevice, width, height);
            MC.register(v, from);
            return v;
        }

        public static Texture2D MakeTexture(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, string from)
        {
            // A Dxt5 request with a non-power-of-two side, such as 256 x 200, is created as Color
            // instead.
            if (preferredFormat == SurfaceFormat.Dxt5)
            {
                if (is_pow2(width, height) == false)
                {
                    preferredFormat = SurfaceFormat.Color;
                }
            }
            MC.preRegister();
            var v = new Texture2D(graphicsDevice, width, height, mipMap, preferredFormat);
            MC.register(v, from);
            return v;
        }

        public static RenderTarget2D MakeRenderTarget(GraphicsDevice graphicsDevice, int width, int height, string from)
        {
            MC.preRegister();
            // Each side is capped at 4096, so a 5000 x 3000 request yields a 4096 x 3000 target.
            var v = new RenderTarget2D(graphicsDevice, Math.Min(width, 4096), Math.Min(height, 4096));
            MC.register(v, from);
            return v;
        }

        public static RenderTarget2D MakeRenderTarget(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat, string from)
        {
            if (preferredFormat == SurfaceFormat.Dxt5)
            {
                if (is_pow2(width, height) == false)
                {
                    preferredFormat = SurfaceFormat.Color;
                }
            }
            MC.preRegister();
            var v = new RenderTarget2D(graphicsDevice, width, height, mipMap, preferredFormat, preferredDepthFormat);
            MC.register(v, from);
            return v;
        }

        /// <summary>
        /// Extension method on GraphicsDevice. preferredMultiSampleCount is accepted but not used;
        /// the constructor receives 0.
        /// </summary>
        public static RenderTarget2D MakeRenderTarget(this GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat, int preferredMultiSampleCount, RenderTargetUsage usage, string from)
        {
            if (preferredFormat == SurfaceFormat.Dxt5)
            {
                if (is_pow2(width, height) == false)
                {
                    preferredFormat = SurfaceFormat.Color;
                }
            }
            MC.preRegister();
            // MonoGame's OpenGL targets with multisampling come out empty here (Mesa): no multisampling
            var v = new RenderTarget2D(graphicsDevice, width, height, mipMap, preferredFormat, preferredDepthFormat, 0, usage);
            MC.register(v, from);
            return v;

        }
    }
}
