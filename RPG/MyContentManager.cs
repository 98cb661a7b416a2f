/*
 * Content manager whose Load reads each asset through ReadAsset directly, passing a callback that
 * ignores every disposable object it is handed, so this manager keeps no record of them to
 * dispose. MC is called before and after each read.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace RPG
{
    public class MyContentManager : ContentManager
    {
        private Boolean disposed;

        public MyContentManager(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public MyContentManager(IServiceProvider serviceProvider, string rootDirectory)
            : base(serviceProvider, rootDirectory)
        {
        }

        ~MyContentManager()
        {
            if (!disposed)
                this.Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Set after the base dispose so the finalizer skips a second Dispose call.
            disposed = true;
        }

        public override T Load<T>(string assetName)
        {
            MC.preRegister();
            T t = ReadAsset<T>(assetName, IgnoreDisposableAsset);
            MC.register(t, assetName);
            return t;
        }

        void IgnoreDisposableAsset(IDisposable disposable)
        {
            // Do nothing! We need the assets to remain while in the cache.
        }
    }
}
