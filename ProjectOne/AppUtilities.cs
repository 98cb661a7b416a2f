/*
 * Static bridge between game code and the running Game1 instance. Init stores the game and its
 * graphics manager, and must run before the exit, fullscreen, resolution and input-scale members,
 * because they all forward to that stored game. It also opens web pages through the Steam overlay
 * or the system browser, and it can restart the scene stack. It holds the one-shot Resumed event
 * and the LockGame flag that Game1 checks on every update.
 */
using Microsoft.Xna.Framework;
using Steamworks;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Threading;
using RPG;

namespace ProjectOne
{

    public static class ApplicationUtilities
    {
        public const string PingURI = "www.live.net";
        private static GraphicsDeviceManager graphics;
        private static Game1 game;
        public static event Action Resumed;
        public static bool isBenchmarkRunning;
        public static LocalDictionary broadCastMessage;
        /// <summary>
        /// Starts true, so Game1's first Update runs in locked mode and initializes Globals before
        /// any scene updates. Game1 sets it back to true on deactivation, on a window resize and
        /// when entering fullscreen.
        /// </summary>
        public static bool LockGame = true;

        #region Game Instance


        public static void Init(Game1 game1, GraphicsDeviceManager graphics1)
        {
            game = game1;
            graphics = graphics1;

            // Switches this thread to the invariant culture so number and date formatting do not
            // depend on the player's locale. Game1 saves the previous culture into
            // Globals.original_culture before calling Init.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public static void SetGraphic()
        {

        }
        #endregion
        #region Version Settings
        public static string GetVersionString()
        {
            return "1.7.9.9 " +
                (Globals.IsTrial ? "Trial" : "Full") + " ";
        }

        #endregion



        internal static void open_buy_screen()
        {
            start_browser("http://www.desura.com/games/doom-and-destiny");
        }

        internal static void open_rate_screen()
        {
            open_http("http://store.steampowered.com/recommended/recommendgame/318130");
        }

        public static void checkOnlineStatusAsync(Action if_online)
        {
            checkOnlineStatusAsync(if_online, () => { });
        }

        public static void checkOnlineStatusAsync(Action if_online, Action if_offline)
        {

            if_online();
            return;
        }

        internal static void open_http(string http)
        {
            // Prefers the Steam overlay so the page opens inside the game, and falls back to the
            // external browser when the overlay is disabled.
            if (SteamUtils.IsOverlayEnabled())
            {
                SteamFriends.ActivateGameOverlayToWebPage(http);
                return;
            }

            start_browser(http);
        }

        /// <summary>Hands the address to the system's browser opener; says so where there is none.</summary>
        private static void start_browser(string address)
        {
            try
            {
                // UseShellExecute lets the operating system pick the program registered for the
                // address instead of treating the address as an executable path.
                Process.Start(new ProcessStartInfo(address) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(string.Format("Could not open {0}: {1}", address, e.Message));
            }
        }

        internal static void ExitGame()
        {
            game.Exit();
        }

        internal static void toggleFullscreen()
        {
            game.toggleFullscreen();
        }

        internal static void changeRes()
        {
            game.changeRes();
        }

        public static int resolution
        {
            get { return game.resolution; }
            set { game.resolution = value; }
        }

        internal static void onResumed()
        {
            // Handlers run once, because the event is cleared after firing, so subscribers must
            // register again to hear about the next activation.
            if (Resumed != null)
            {
                Resumed();
                Resumed = null;
            }
        }


        internal static void restart_game()
        {
            // Empties the scene stack and clears the loaded flag first, so the new loading scene
            // starts from scratch rather than on top of old scenes.
            Globals.clear_stack( );
            Scene_Loading.game_loaded = false;
            Globals.scene_stack_push(new Scene_Loading());
            Globals.scene.start();
        }

        public static float GetInputScale(Point renderSize)
        {
            // Ratio of back buffer height to render height; for example, an 832-pixel back buffer
            // over a 416-pixel render gives 2.0.
            return game.GraphicsDevice.PresentationParameters.BackBufferHeight / (float)renderSize.Y;
        }

        internal static void NotifyDataLoaded()
        {

        }
    }
}
