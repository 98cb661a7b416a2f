using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RPG;

namespace RPG
{
    /// <summary>
    /// Stores all information and services managed/initilized in the XNA Game class.
    /// Used as a way to pass this information back and forth with the various RPG_RT classes.
    /// </summary>
    public class GameServices
    {
        /// <summary>
        /// These fields stay null until the game assigns them.
        /// </summary>
        public GraphicsDevice GraphicsDevice;
        public GraphicsDeviceManager graphics;
        /// <summary>
        /// Typed as object, so callers must cast it before use.
        /// </summary>
        public object spriteBatch;
        public ContentManager contentManager;
    }
}
