// Stand-in for the bloom post-process renderer (BloomComponent, BloomSettings).
// Its effects (.fx) cannot be compiled on Linux, so no bloom is drawn: the frame passes through
// unchanged. ApplyToTex copies the source to the target (or to the back buffer when the target is
// null) with a SpriteBatch; Settings are kept but not applied.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    public class BloomComponent : DrawableGameComponent
    {
        SpriteBatch spriteBatch;

        public BloomSettings Settings { get; set; }

        public BloomComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            if (spriteBatch == null || spriteBatch.IsDisposed)
                spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        public void LoadContentNow()
        {
            LoadContent();
        }

        /// <summary>
        /// Draws source over the whole of target (the back buffer when target is null),
        /// then gives back the render targets that were set.
        /// </summary>
        public void ApplyToTex(Texture2D source, RenderTarget2D target)
        {
            LoadContent();
            RenderTargetBinding[] previous = GraphicsDevice.GetRenderTargets();
            GraphicsDevice.SetRenderTarget(target);
            Rectangle dest = target != null ? target.Bounds
                : new Rectangle(0, 0, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);
            spriteBatch.Draw(source, dest, Color.White);
            spriteBatch.End();
            if (previous.Length == 0)
                GraphicsDevice.SetRenderTarget(null);
            else
                GraphicsDevice.SetRenderTargets(previous);
        }
    }

    public class BloomSettings
    {
        public readonly string Name;

        public BloomSettings(string name)
        {
            Name = name;
        }

        /// <summary>The named presets of the bloom renderer; Game1 picks index 5 ("Subtle").</summary>
        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings("Default"),
            new BloomSettings("Soft"),
            new BloomSettings("Desaturated"),
            new BloomSettings("Saturated"),
            new BloomSettings("Blurry"),
            new BloomSettings("Subtle"),
        };
    }
}
