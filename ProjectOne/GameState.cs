/*
 * Hooks the game window so that any change in its client size calls Globals.reset_resize, and
 * records the window, its starting client bounds and a starting WindowState of Full.
 */
namespace ProjectOne
{
    using Microsoft.Xna.Framework;
    using System;
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;

    public static class GameState
    {
        public static Microsoft.Xna.Framework.GameWindow _window;
        public static WindowState _windowState;
        private static Microsoft.Xna.Framework.Rectangle _windowsBounds;

        public static void Initialize(Microsoft.Xna.Framework.GameWindow win)
        {
            _window = win;
            _windowsBounds = _window.ClientBounds;
            _windowState = WindowState.Full;
            // Initialize must run before any resize for this handler to fire; calling it twice
            // subscribes the handler twice.
            _window.ClientSizeChanged += new EventHandler<EventArgs>(GameState._window_SizeChanged);
        }

        private static void _window_SizeChanged(object sender, EventArgs args)
        {
            Globals.reset_resize();
        }
    }
}
