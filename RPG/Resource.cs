/*
 * Wraps one loaded object together with its file name, its directory name and a counter.
 * IncreaseCounter raises the counter and every typed getter resets it to zero, so Counter tells
 * how many increments have occurred since the object was last fetched. Dispose hands textures
 * other than Cache.TextureMissing to MC for immediate disposal and then drops the reference.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System;

namespace RPG
{
    public class Resource
    {
        internal Object resource;
        int counter;
        bool isDisposed;
        public int hue;
        public bool Disposable = true;

        public Resource(string filename, string dirname, Object resource)
        {
            this.filename = filename;
            this.dirname = dirname;
            counter = 0;
            this.resource = resource;
        } /* fine Resource */

        internal void IncreaseCounter()
        {
            counter++;
        } /* fine IncreaseCounter */

        internal Texture2D GetAsTexture()
        {
            counter = 0;
            // Returns null when the wrapped object is not a texture or has been disposed, but
            // still resets the counter.
            return resource as Texture2D;
        } /* fine GetAsTexture */

        internal SoundEffect GetAsSoundEffect()
        {
            counter = 0;
            return resource as SoundEffect;
        } /* fine GetAsSoundEffect */

        internal Song GetAsSong()
        {
            counter = 0;
            return resource as Song;
        } /* fine GetAsSong */

        internal SpriteFont GetAsFont()
        {
            counter = 0;
            return resource as SpriteFont;
        } /* fine GetAsFont */

        public int Counter { get { return counter; } }

        public void Dispose()
        {
            // Disposing a resource marked as non-disposable throws instead of releasing it.
            if (!Disposable)
                throw new NotImplementedException();
            // MC.Dispose with one argument disposes at once; sound, song and font objects are only
            // dereferenced here.
            if ((resource is Texture2D) && (resource != Cache.TextureMissing))
                MC.Dispose(resource as IDisposable);
            isDisposed = true;
            resource = null;
        }

        /// <summary>
        /// Attributo filename.
        /// </summary>
        /// <value>The filename.</value>
        public string filename { get; set; }

        /// <summary>
        /// Attributo dirname
        /// </summary>
        /// <value>The dirname.</value>
        public string dirname { get; set; }
    } /* fine Resource */
}
