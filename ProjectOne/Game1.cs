/*
 * Hosts the XNA game loop. The constructor starts Steam, builds the content and graphics managers
 * and hands them to ApplicationUtilities; Initialize then applies the fullscreen and resolution
 * preferences, adds the bloom component and hooks the activation events. Update and Draw alternate
 * through the doUpdate and doDraw flags, so each batch of scene updates is followed by a draw
 * before the next batch runs. After deactivation, a window resize or entering fullscreen, the game
 * enters a locked state: it draws black and counts down resume_timer updates, then
 * lockgame_elapsed rebuilds Globals and releases the lock. Alt shortcuts toggle fullscreen or
 * cycle the preset resolutions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Steamworks;
using System;
using System.Globalization;

namespace ProjectOne
{
    /// <summary>
    /// Game class used to launch the application.
    /// Well, it doesn't do much, just holds a reference to a scene stack
    /// and calls Update/Draw on the topmost scene and its children each frame
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        public SpriteBatch spriteBatch;
        public GraphicsDeviceManager graphics;
        public BloomComponent bloom;
        private const string gameFolderName = "Doom and Destiny";

        private bool first_frame = true;

        /// <summary>
        /// Smallest windowed client size; Window_ClientSizeChanged clamps both the back buffer and
        /// the form to it.
        /// </summary>
        private const int minsizex = 544; 
        private const int minsizey = 416;
        /// <summary>
        /// Index into RPG.Preferences.resolutions, as interpreted by the resolution setter.
        /// Initialize overwrites it from the saved preferences.
        /// </summary>
        private int _resolution = 7; //0 == default resolution



        public Game1()
        {

            // Paired with SteamAPI.Shutdown in OnExiting. Callbacks are pumped by
            // SteamAPI.RunCallbacks on each Update that reaches its end.
            SteamAPI.Init();

            Window.AllowUserResizing = true;
            Window.ClientSizeChanged += new EventHandler<EventArgs>(Window_ClientSizeChanged);

            Init_Web_Services();
            Globals.current_version_string = ApplicationUtilities.GetVersionString( );

            // Read before ApplicationUtilities.Init replaces the thread culture with the invariant
            // one, so this keeps the player's own culture.
            Globals.original_culture = CultureInfo.CurrentCulture;

            base.Content = new RPG.MyContentManager(this.Services, "Content");

            graphics = new GraphicsDeviceManager(this);

            // Must come before any ApplicationUtilities member that forwards to the game instance.
            ApplicationUtilities.Init(this, graphics);

            ApplicationUtilities.SetGraphic();
        }

        private void Init_Web_Services()
        {
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            init_console();

            base.Initialize();
            Globals.DeviceManager = graphics;

            Globals.saveDisplayMode(graphics.GraphicsDevice.DisplayMode);
            //respect steam full screen
            if (Environment.GetEnvironmentVariable("SteamTenfoot") == "1")
            {
                RPG.Preferences.instance.fullscreen = true;
                // Also makes updateCallFullscreen ignore the Alt shortcuts, so the forced
                // fullscreen cannot be switched off from the keyboard.
                Globals.Fullscreen_Resolution_locked = true;
            }
            graphics.IsFullScreen = RPG.Preferences.instance.fullscreen;
            // Goes through the resolution setter, which only sets the preferred back buffer sizes.
            // ApplyChanges on the next line makes them take effect together with the fullscreen
            // flag.
            resolution = RPG.Preferences.instance.resolution; //0 == default resolution
            graphics.ApplyChanges();



            bloom = new BloomComponent(this);
            bloom.Settings = BloomSettings.PresetSettings[5];
            bloom.Initialize();
            Globals.bloom = bloom;

            Components.Add(bloom);
            Globals.bloom.LoadContentNow();


            Vocab.lang = RPG.Preferences.active_language_string;

            this.Activated += this.Game1_Activated;
            this.Deactivated += this.Game1_Deactivated;
            this.Exiting += this.Game1_Exiting;


            if( RPG.Preferences.instance.fullscreen )
            {
                // Runs the activation handler once at startup when in fullscreen, which fires any
                // pending Resumed handlers; sound is skipped while Globals.game_options is null.
                Game1_Activated( null , null);
            }
        }



        private void Game1_Exiting(object sender, System.EventArgs e)
        {


        }

        private void init_console()
        {
            return;
        }


        void Game1_Activated(object sender, System.EventArgs e)
        {
            ApplicationUtilities.onResumed();

            if (Globals.game_options == null)
                return;

            if (Globals.Sound != null)
                Globals.Sound.OnGameActivated();
        }

        void Game1_Deactivated(object sender, System.EventArgs e)
        {

            // Locks the game for 30 updates. Update returns early while the window is inactive, so
            // the countdown only starts once focus returns.
            ApplicationUtilities.LockGame = true;
            doDraw = false;
            doUpdate = false;
            ResumingTexture = null;
            resume_timer = 30;

            if (Globals.Sound != null)
                Globals.Sound.OnGameDeActivated();
        }

        private Texture2D ResumingTexture;
        /// <summary>
        /// Static and zero until a lock sets it, so the very first locked Update calls
        /// lockgame_elapsed immediately.
        /// </summary>
        private static int resume_timer;

        /// <summary>
        /// Runs when the lock countdown reaches zero. The first time, it calls Globals.Initialize;
        /// later locks only reset sizes. It then refreshes trial state, sound and fonts, clears
        /// LockGame and allows one update.
        /// </summary>
        private void lockgame_elapsed()
        {
            if (Globals.initialized)
                Globals.reset_resize();
            else
                Globals.Initialize(false);
            
            Globals.UpdateTrial();

            if (Globals.Sound != null)
                Globals.Sound.CheckResume();


            Globals.LoadFont(true);


            ApplicationUtilities.LockGame = false;

            if (Globals.Sound != null)
                Globals.Sound.OnGameActivated();



            doUpdate = true;
        }

        void Game1_SizeChanged(object sender, EventArgs e)
        {
            Globals.reset_resize();
        }


        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            RPG.GameServices gameservices = createGameServices();

            Globals.LoadContent(gameservices);
        }

        /// <summary>
        /// Creates the sprite batch that Dispose later releases, and bundles it with the content
        /// manager, graphics manager and device for Globals.LoadContent.
        /// </summary>
        private RPG.GameServices createGameServices()
        {
            spriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(base.GraphicsDevice);

            // create gameservices object
            return new RPG.GameServices()
            {
                contentManager = this.Content,
                graphics = this.graphics,
                GraphicsDevice = this.GraphicsDevice,
                spriteBatch = this.spriteBatch,
            };
        }




        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }


        /// <summary>
        /// Alternation flags: Update runs scene logic only when doUpdate is set and then sets
        /// doDraw, and Draw renders only when doDraw is set and then sets doUpdate. With both false
        /// neither runs, as during a lock.
        /// </summary>
        bool doUpdate, doDraw;
        /// <summary>
        /// Number of Globals.Update calls per drawn frame; for example, 2 runs the scene logic
        /// twice before each draw.
        /// </summary>
        public int updatePerFrame = 1;

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // An inactive window runs nothing here, including the resume countdown and the Steam
            // callbacks.
            if (!IsActive)
                return;


            //switch-out / switching / minimize 
            if (ApplicationUtilities.LockGame)
            {
                base.Update(gameTime);
                // Counts down one locked update at a time; after a deactivation, 30 active updates
                // pass before lockgame_elapsed runs.
                if (resume_timer > 0)
                    resume_timer--;
                else
                    lockgame_elapsed();


                // The first time Globals is initialized, the providers are created, the
                // pre-loading scene is pushed and this frame falls through to a normal update.
                // Every other locked frame returns here, including the one that has just released
                // the lock.
                if (first_frame && Globals.initialized)
                {
                    first_frame = false;

                    doUpdate = true;

                    Globals.AdProvider = new AdProvider();
                    Globals.AchiProvider = new AchievementProvider(this);
                    Globals.UpdateTrial();
                    Globals.scene_stack_push(new Scene_Pre_Loading());
                }
                else return;
            }


            if (doUpdate) 
            {
                Globals.ElapsedGameTime = gameTime.ElapsedGameTime; Globals.TotalGameTime = gameTime.TotalGameTime;

                updateCallFullscreen();

                for (int i = 0; i < updatePerFrame; i++)
                {
                    Globals.Update();
                }
                doUpdate = false;
                doDraw = true;
            }

            Bench_PerformanceTools.Update();

            SteamAPI.RunCallbacks();
            base.Update(gameTime);
        }

        private void updateCallFullscreen()
        {
            if (Globals.Fullscreen_Resolution_locked)
                return;

            if (Globals.Input.keyHold(Keys.LeftAlt))
            {
                if (Globals.Input.keyClick(Keys.Enter))
                {
                    InputHelper.Sleep(5);
                    Globals.Input.Update();
                    toggleFullscreen( );
                }

                // Resolution cycling only works in windowed mode. Globals.Initialize(true) runs
                // after changeRes has already called Globals.Initialize(false).
                if (!graphics.IsFullScreen && Globals.Input.keyClick(Keys.P))
                {
                    InputHelper.Sleep(5);
                    Globals.Input.Update();
                    changeRes();
                    Globals.Initialize(true);
                }
            }
        }



        /// <summary>
        /// Locked frames draw only a black screen; a failing Clear leaves the frame as it is.
        /// </summary>
        private void Draw_Locked()
        {
            try
            {
                GraphicsDevice.Clear(Color.Black);
            }
            catch
            {
                //means device is resetting
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        { 
            // An inactive fullscreen game skips drawing entirely, while an inactive windowed game
            // still reaches the branches below.
            if (!IsActive && graphics.IsFullScreen)                
                return;
           

            if (ApplicationUtilities.LockGame)
            { 
              Draw_Locked();
              base.Draw(gameTime);
              return; 
            }

            // Scene drawing waits until Update has produced a new frame; each draw then hands
            // control back to Update.
            if (doDraw)
            {
                DoDraw();
                DrawTextOverlays();
                doDraw = false;
                doUpdate = true;

                // The input layer is drawn in its own batch after the scene, so it appears above
                // it.
                Globals.SpriteBatchBegin(DrawContext.Null, SpriteSortMode.Deferred);
                Globals.Input.Draw();
                Globals.SpriteBatch.End();

                Bench_PerformanceTools.Draw();
            }

            base.Draw(gameTime);
        }

        private static void DrawGame()
        {
            // While input help is shown, the scene is replaced by a black clear.
            if (!(Globals.Input.showingHelp))
            {
                Globals.Draw();
            }
            else
                Globals.Device.Clear(Color.Black);
        }

        private void DoDraw()
        {
            DrawGame();
        }

        private void DrawTextOverlays()
        {

        }

        protected override void OnExiting(object sender, EventArgs args)
        {

            // Shuts down the Steam API started in the constructor before the base exit handling
            // runs.
            SteamAPI.Shutdown();

            base.OnExiting(sender, args);
        }


        protected override void Dispose(bool disposing)
        {
            spriteBatch.Dispose();
            base.Dispose( disposing );
        }

        #region Graphic Preferences / resolution

        private void Window_ClientSizeChanged(object sender, EventArgs e)
        {
            // Only reacts in windowed mode after Globals is initialized; a zero client width is
            // ignored.
            if (Globals.initialized && Window.ClientBounds.Width != 0
            && ! RPG.Preferences.instance.fullscreen)
            {

                var form = (System.Windows.Forms.Form)System.Windows.Forms.Control.FromHandle(Window.Handle);
                form.MinimumSize = new System.Drawing.Size(minsizex, minsizey);
                // -1 marks a custom size, so the resolution setter later reads resX and resY
                // instead of a preset.
                RPG.Preferences.instance.resolution = -1;
                if (graphics.PreferredBackBufferWidth != Window.ClientBounds.Width ||
                    graphics.PreferredBackBufferHeight != Window.ClientBounds.Height)
                {
                    // Clamped to the minimum; for example, dragging the window to 400x300 gives a
                    // 544x416 back buffer and saved size.
                    graphics.PreferredBackBufferWidth = Math.Max(Window.ClientBounds.Width, minsizex);
                    graphics.PreferredBackBufferHeight = Math.Max(Window.ClientBounds.Height, minsizey);
                    graphics.ApplyChanges();
                    RPG.Preferences.instance.resX = Math.Max(Window.ClientBounds.Width, minsizex);
                    RPG.Preferences.instance.resY =  Math.Max(Window.ClientBounds.Height, minsizey);
                }


                // Saves and locks even when the size already matched, restarting the 30-update
                // countdown so that lockgame_elapsed resets sizes afterwards.
                RPG.Preferences.Save();
                ApplicationUtilities.LockGame = true;
                resume_timer = 30;
                doDraw = false;
                doUpdate = false;
            }
        }

        internal void toggleFullscreen()
        {
            // The new mode is the opposite of the current one.
            RPG.Preferences.instance.fullscreen = !graphics.IsFullScreen;
            if (RPG.Preferences.instance.fullscreen)
            {
                // Fullscreen uses the display's current mode size, then saves the preferences and
                // enters the lock just as a resize does.
                graphics.PreferredBackBufferWidth = graphics.GraphicsDevice.DisplayMode.Width; 
                graphics.PreferredBackBufferHeight = graphics.GraphicsDevice.DisplayMode.Height;
                graphics.IsFullScreen = true;
                graphics.ApplyChanges();

                RPG.Preferences.Save();
                ApplicationUtilities.LockGame = true;
                resume_timer = 30;
                doDraw = false;
                doUpdate = false;
                return;
            }

            // Leaving fullscreen first applies windowed mode, then a fixed 768x448 back buffer in
            // a second ApplyChanges. Preferences are neither saved nor locked on this path.
            graphics.IsFullScreen = false;
            graphics.ApplyChanges();

            graphics.PreferredBackBufferWidth = 768;
            graphics.PreferredBackBufferHeight = 448;
            graphics.ApplyChanges();
        }

        internal void changeRes()
        {
            // Cycles the preset index through 0 to 6; for example, 6 becomes 0, and a custom -1
            // becomes 0.
            resolution = (_resolution + 1) % 7;
   
            graphics.PreferMultiSampling = true;
            graphics.ApplyChanges();

            Globals.Initialize(false);
        }

        /// <summary>
        /// Setting it only changes the preferred back buffer size, so callers must call
        /// ApplyChanges. In fullscreen, zero or a negative value gives the display size. In a
        /// window, zero gives resolutions[0] and a negative value gives the saved resX and resY. A
        /// positive value selects resolutions[value] in either mode.
        /// </summary>
        internal int resolution
        {
            get { return _resolution; }
            set { _resolution = value;
            if(resolution <= 0)
            {
                if (RPG.Preferences.instance.fullscreen)
                {
                    graphics.PreferredBackBufferWidth = GraphicsDevice.DisplayMode.Width;
                    graphics.PreferredBackBufferHeight = GraphicsDevice.DisplayMode.Height;
                }
                else
                    if (resolution < 0)
                    {
                        graphics.PreferredBackBufferWidth = RPG.Preferences.instance.resX;
                        graphics.PreferredBackBufferHeight = RPG.Preferences.instance.resY;
                    }
                    else
                    {
                        graphics.PreferredBackBufferWidth = RPG.Preferences.resolutions[0].X;
                        graphics.PreferredBackBufferHeight = RPG.Preferences.resolutions[0].Y;
                    }
            }
            else
            {
                graphics.PreferredBackBufferWidth = RPG.Preferences.resolutions[value].X;
                graphics.PreferredBackBufferHeight = RPG.Preferences.resolutions[value].Y;
            }
        }
}
        #endregion

        
    }
}
