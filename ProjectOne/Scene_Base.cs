/*
 * Abstract base for the game's scenes. Each scene keeps a list of windows that slide in from
 * off-screen points chosen by their TransitionBehaviour, while backColor fades from startA to
 * targetA; UpdateTransitions advances both from Update. One pause menu is shared by all scenes
 * through static fields: it is built once, added to each scene's window list, refreshed each frame
 * while paused, and left out of terminate's disposal. Navigation goes through the global scene
 * stack: call_scene snapshots the current frame before pushing, and command_to_title and
 * command_shutdown clear the stack. Menu and shop scenes draw that snapshot under a dark overlay
 * before their windows.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// represents a collection of windows overlayed or associated with a background image
    /// and center-aligned sprites.
    /// </summary>
    internal abstract class Scene_Base
    {
        /// <summary>
        /// Windows this scene transitions and draws; the constructor adds the shared pause menu
        /// when it already exists, and terminate disposes every other entry.
        /// </summary>
        internal List<Window> all_windows = new List<Window>();
        public Color backColor = Color.White;
        /// <summary>
        /// Shared by all scenes: created lazily on the first show or hide, and skipped by every
        /// scene's terminate.
        /// </summary>
        internal static Window_Action window_pausemenu;
        protected bool _paused;
        /// <summary>
        /// createPauseMenu fills it with a single black value at alpha 164, and drawDarkOverlay
        /// stretches it over the render area; it must already exist when createPauseMenu runs.
        /// </summary>
        public static Texture2D pauseMenuOverlay;
        private Rectangle backRect = new Rectangle( 0, 0, Globals.renderSize.X, Globals.renderSize.Y );
        protected static Rectangle overlayRect;
        public bool can_pause = false;
        /// <summary>The pause menu was open in this frame's update, or opened or closed in it: the scene takes no keys.</summary>
        protected bool paused_this_frame;
        /// <summary>
        /// Positions of the pause menu items whose label or enabled state changes at run time; -1
        /// means the item was not added. They are set while the menu is built and read by
        /// updatePauseMenu.
        /// </summary>
        private static int login_achi_menuIndex = -1;
        private static int sync_achi_menuIndex = -1;
        private static int show_achi_menuIndex = -1;
        /// <summary>
        /// Called once, when an outward transition reaches the end; terminate clears it.
        /// </summary>
        protected Action onTransitionOutFinished;
        protected bool transitioningIn = false;
        protected bool transitioningOut = false;
        /// <summary>
        /// Alpha endpoints of the backColor fade, from 0 to 255; call_scene sets the new scene's
        /// startA to 0 so it fades up to targetA.
        /// </summary>
        internal int startA = 255;
        internal int targetA = 255;
        /// <summary>
        /// Progress added per UpdateTransitions call: 0 to 1 takes about 15 calls, and
        /// MathHelper.Min clamps the last step to exactly 1.
        /// </summary>
        public float transitionDelta = 4f / 60f;
        private float transitionTimer = 0f;
        /// <summary>
        /// Off-screen start point for each sliding window, filled by StartTransitionIn and reused
        /// as the exit target by StartTransitionOut.
        /// </summary>
        private Dictionary<Window, Point> windowToTargetOut = new Dictionary<Window, Point>();
        internal bool returnToMap;
        protected Texture2D image;

        public Scene_Base()
        {
            if( Globals.screenTex != null )
            {
                overlayRect = new Rectangle( 0, 0, Globals.screenTex.Width, Globals.screenTex.Height );
            }
            if( window_pausemenu != null )
            {
                all_windows.Add( window_pausemenu );
            }
            // Registers the scene as Globals.new_scene; this runs before the subclass constructor
            // body.
            Globals.new_scene = this;
        }

        public void Initialize()
        {
        }

        protected static void restore_gauges( List<Game_Battler> members )
        {
            foreach( Game_Battler actor in members )
            {
                actor.hp_change = 0;
                actor.mp_change = 0;
            }
        }
        public abstract Scene_Type scene_type { get; }
        public abstract Screen_Type screen_type { get; }

        public bool paused
        {
            get { return _paused; }
            // Setting the flag also shows or hides the pause menu and pauses or resumes music and
            // background sounds.
            set
            {
                _paused = value;
                if( _paused )
                {
                    showPauseMenu();
                } else
                {
                    hidePauseMenu();
                }
            }
        }

        /// <summary>
        /// Off by default; subclasses that return true enable both the save and the options items,
        /// indices 1 and 2, of the pause menu.
        /// </summary>
        protected virtual bool savegame_enabled
        {
            get { return false; }
        }

        private void showPauseMenu()
        {
            if( window_pausemenu == null )
            {
                createPauseMenu();
            }
            // A scene built before the menu existed does not have it in its list yet.
            if( !all_windows.Contains( window_pausemenu ) )
            {
                all_windows.Add( window_pausemenu );
            }
            window_pausemenu.z = 195;
            window_pausemenu.openness = 0;
            open_command_window();
            window_pausemenu.center();
            // Refreshed on every show because the menu is shared and each scene decides whether
            // saving is allowed.
            window_pausemenu.enabledChoices[1] = savegame_enabled;
            window_pausemenu.enabledChoices[2] = savegame_enabled;
            window_pausemenu.visible = true;
            window_pausemenu.active = true;
            BGM.Pause();
            BGS.Pause();
        }
        protected abstract void returnScene();

        /// <summary>
        /// Leaves the current scene and sets bloom to the given state; snapshot_for_background
        /// turns bloom off whenever a scene is pushed over another.
        /// </summary>
        protected void returnToBackGroundScene( bool bloomEnabled )
        {
            Globals.scene_stack_pop_last();
            Globals.bloom.Enabled = bloomEnabled;
            Globals.bloom.Visible = bloomEnabled;
        }

        private void hidePauseMenu()
        {
            // Creating the menu here keeps the field accesses below valid even if the menu was
            // never shown.
            if( window_pausemenu == null )
            {
                createPauseMenu();
            }
            window_pausemenu.visible = false;
            window_pausemenu.active = false;
            BGM.Unpause();
            BGS.Unpause();
        }

        /// <summary>
        /// Builds the shared menu from parallel lists of labels and actions, whose order fixes each
        /// item's index: resume 0, save 1, options 2, title 3, then the optional login item, sync,
        /// the optional show-achievements item, and shutdown last. With both optional items present
        /// sync is 5 and shutdown 7; with neither, sync is 4 and shutdown 5.
        /// </summary>
        private void createPauseMenu()
        {
            List<string> commands;
            List<Action> actions;
            List<bool> enabledChoices;
            commands = new List<string>();
            actions = new List<Action>();
            enabledChoices = new List<bool>();
            commands.Add( Vocab.resume );
            actions.Add( delegate
            {
                // Acts on Globals.scene, the current scene, because the menu is shared by all
                // scenes.
                Globals.scene.paused = false;
            } );
            enabledChoices.Add( true );
            commands.Add( Vocab.save_game );
            // Hides the menu but leaves _paused true, so when this scene updates again, Update
            // finds it paused with the menu hidden and shows the menu again.
            actions.Add( delegate
            {
                hidePauseMenu();
                call_scene( new Scene_File( true, FromScene.Pause ) );
            } );
            enabledChoices.Add( savegame_enabled );
            commands.Add( Vocab.options );
            actions.Add( delegate
            {
                hidePauseMenu();
                call_scene( new Scene_Options( false ) );
            } );
            enabledChoices.Add( savegame_enabled );
            commands.Add( Vocab.to_title );
            actions.Add( delegate
            {
                hidePauseMenu();
                command_to_title();
            } );
            enabledChoices.Add( true );
            if( Globals.AchiProvider.CanDisconnect )
            {
                // Recorded as commands.Count before the Add, which is the index the new item gets.
                login_achi_menuIndex = commands.Count;
                // Uses the logout wording when connected; updatePauseMenu rewrites this label
                // every paused frame.
                commands.Add( string.Format( ( ( Globals.AchiProvider.Connected && Globals.AchiProvider.CanDisconnect ) ? Vocab.logout_format : Vocab.login_format ), Vocab.game_service ) );
                actions.Add( delegate
                {
                    Globals.AchiProvider.loginLogout();
                    hidePauseMenu();
                } );
                enabledChoices.Add( Globals.AchiProvider.Connected ? Globals.AchiProvider.CanDisconnect : true );
            }
            sync_achi_menuIndex = commands.Count;
            commands.Add( Vocab.sync_achievements );
            actions.Add( delegate
            {
                Globals.AchiProvider.syncronize();
            } );
            enabledChoices.Add( !Globals.AchiProvider.syncronizing );
            if( Globals.AchiProvider.can_show_achievements )
            {
                show_achi_menuIndex = commands.Count;
                commands.Add( Vocab.show_achievements );
                actions.Add( delegate
                {
                    hidePauseMenu();
                    Globals.AchiProvider.show_achievements();
                } );
                enabledChoices.Add( !Globals.AchiProvider.syncronizing );
            }
            commands.Add( Vocab.shutdown );
            actions.Add( delegate
            {
                hidePauseMenu();
                command_shutdown();
            } );
            enabledChoices.Add( true );
            window_pausemenu = new Window_Action( 256, commands.ToArray(), actions.ToArray(), 1, commands.Count,
                                                  24 );
            window_pausemenu.padding = 1;
            pauseMenuOverlay.SetData( new[]
                                      {
                                          Color.Black.preMultiplied( 164 )
                                      } );
            overlayRect = new Rectangle( 0, 0, Globals.Device.Viewport.Bounds.Width, Globals.Device.Viewport.Bounds.Height );
        }

        /// <summary>
        /// Plays a pending menu beep once, captures the current frame as the background before
        /// pushing, then sets startA of Globals.scene to 0 so its back color fades in from
        /// transparent.
        /// </summary>
        public void call_scene( Scene_Base scene )
        {
            if( Globals.game_temp.menu_beep )
            {
                Globals.Sound.play_decision();
                Globals.game_temp.menu_beep = false;
            }
            Globals.game_temp.next_scene = null;
            snapshot_for_background();
            Globals.scene_stack_push( scene );
            Globals.scene.startA = 0;
        }

        /// <summary>
        /// Runs each paused frame: refreshes the labels and enabled flags of the run-time items,
        /// updates the window and unpauses on Back. While syncing, the sync item shows progress
        /// built from current_sync_id and the achievement count, and it is enabled only when
        /// connected and idle.
        /// </summary>
        protected void updatePauseMenu()
        {
            if( login_achi_menuIndex >= 0 )
            {
                if( Globals.AchiProvider.Connected )
                {
                    window_pausemenu.commands[login_achi_menuIndex] = string.Format( Vocab.logout_format, Vocab.game_service );
                } else
                {
                    window_pausemenu.commands[login_achi_menuIndex] = string.Format( Vocab.login_format, Vocab.game_service );
                }
                window_pausemenu.enabledChoices[login_achi_menuIndex] =
                    Globals.AchiProvider.Connected ? Globals.AchiProvider.CanDisconnect : true;
            }
            if( sync_achi_menuIndex >= 0 )
            {
                if( !Globals.AchiProvider.syncronizing )
                {
                    window_pausemenu.commands[sync_achi_menuIndex] = Vocab.sync_achievements;
                } else
                {
                    window_pausemenu.commands[sync_achi_menuIndex] = string.Format( Vocab.sync_status_format,
                                                                                    Globals.AchiProvider
                                                                                          .current_sync_id,
                                                                                    Globals.game_achieves.Count );
                }
                window_pausemenu.enabledChoices[sync_achi_menuIndex] = Globals.AchiProvider.Connected && !Globals.AchiProvider.syncronizing;
            }
            if( show_achi_menuIndex >= 0 )
            {
                window_pausemenu.enabledChoices[show_achi_menuIndex] = Globals.AchiProvider.Connected;
            }
            window_pausemenu.Update();
            if( Globals.Input.click( Command.BACK ) )
            {
                paused = false;
            }
        }

        public void StartTransitionIn()
        {
            // Cleared first because Dictionary.Add below throws for a window that is already a
            // key.
            windowToTargetOut.Clear();
            foreach( Window window in all_windows )
            {
                // An X of -1 marks an unset in-target, so the window's current position becomes
                // the place it slides to.
                if( window.targetIn.X == -1 )
                {
                    window.targetIn = window.topLeftPoint;
                }

                switch( window.transitionBehav )
                {
                    // Example: a window 200 wide sitting at (100, 50) with behaviour left starts
                    // at (-200, 50) and slides to (100, 50); right and bottom starts use x 544 and
                    // y 416.
                    case TransitionBehaviour.left:
                        windowToTargetOut.Add( window, new Point( -window.rectangle.Width, window.targetIn.Y ) );
                        break;
                    case TransitionBehaviour.top:
                        windowToTargetOut.Add( window, new Point( window.targetIn.X, -window.rectangle.Height ) );
                        break;
                    case TransitionBehaviour.right:
                        windowToTargetOut.Add( window, new Point( 544, window.targetIn.Y ) );
                        break;
                    case TransitionBehaviour.bottom:
                        windowToTargetOut.Add( window, new Point( window.targetIn.X, 416 ) );
                        break;
                    case TransitionBehaviour.topleft:
                        windowToTargetOut.Add( window,
                            new Point( -window.rectangle.Width, -window.rectangle.Height ) );
                        break;
                    case TransitionBehaviour.topright:
                        windowToTargetOut.Add( window, new Point( 544, -window.rectangle.Height ) );
                        break;
                    case TransitionBehaviour.bottomleft:
                        windowToTargetOut.Add( window, new Point( -window.rectangle.Width, 416 ) );
                        break;
                    case TransitionBehaviour.bottomright:
                        windowToTargetOut.Add( window, new Point( 544, 416 ) );
                        break;
                    default:
                        // Other behaviours leave the window where it is and out of
                        // windowToTargetOut, so it also stays put on the way out.
                        continue;
                }
                window.topLeftPoint = windowToTargetOut[window];
                window.target = window.targetIn;
            }
            transitionTimer = 0f;
            transitioningIn = true;
            // One step runs at once, so progress begins at transitionDelta rather than 0.
            UpdateTransitions();
        }

        /// <summary>
        /// Only windows recorded by the last StartTransitionIn get an exit target; the others stay
        /// in place.
        /// </summary>
        protected void StartTransitionOut()
        {
            Point target;
            foreach( Window window in all_windows )
            {
                if( windowToTargetOut.TryGetValue( window, out target ) )
                {
                    window.target = target;
                }
            }
            transitioningOut = true;
            transitionTimer = 0f;
        }

        protected void UpdateTransitions()
        {
            // An outward transition takes precedence and cancels any inward one still running.
            if( transitioningOut )
            {
                transitioningIn = false;
                transitionTimer = MathHelper.Min( 1f, transitionTimer + transitionDelta );
                // Alpha is interpolated and truncated to a byte: with startA 0, targetA 255 and
                // progress 0.5 it is 127.
                byte a = (byte)MathHelper.Lerp( startA, targetA, transitionTimer );
                backColor = Color.White.preMultiplied( a );
                foreach( Window window in all_windows )
                {
                    window.UpdateTransition( transitionTimer );
                }
                // The exact comparison works because the timer is clamped to 1; the callback fires
                // on that one frame only, since transitioningOut then turns false.
                var finished = transitionTimer == 1f;
                transitioningOut = !finished;
                if( finished && onTransitionOutFinished != null )
                {
                    onTransitionOutFinished();
                }
            } else if( transitioningIn )
            {
                transitionTimer = MathHelper.Min( 1f, transitionTimer + transitionDelta );
                byte a = (byte)MathHelper.Lerp( startA, targetA, transitionTimer );
                backColor = Color.White.preMultiplied( a );
                foreach( Window window in all_windows )
                {
                    window.UpdateTransition( transitionTimer );
                }
                var finished = transitionTimer == 1f;
                transitioningIn = !finished;
            }
        }

        public bool transitioning
        {
            // Based on the timer alone, so it also reads true before any transition has started,
            // while the timer is still 0.
            get { return transitionTimer < 1f; }
        }

        /// <summary>
        /// Draws the background snapshot, if there is one, over the whole render area with the dark
        /// overlay on top, in one batch.
        /// </summary>
        protected virtual void DrawBackTex()
        {
            Globals.SpriteBatchBegin( DrawContext.Null, SpriteSortMode.Deferred );
            if( Globals.screenTex != null )
            {
                Globals.SpriteBatch.Draw( Globals.screenTex, backRect, Color.White );
            }
            drawDarkOverlay();
            Globals.SpriteBatch.End();
        }

        protected void drawDarkOverlay()
        {
            // Tinted by backColor, so the overlay fades along with the transition alpha.
            Globals.SpriteBatch.Draw( pauseMenuOverlay, backRect, null, backColor, 0f, Vector2.Zero, SpriteEffects.None, .925f );
        }

        private void open_command_window()
        {
            window_pausemenu.open();
        }

        private void close_command_window()
        {
            window_pausemenu.close();
        }

        /// <summary>
        /// Fades all audio, drops the map data and the background snapshot, clears the scene stack,
        /// pushes a fresh title scene and reinitializes the globals; the shared pause menu is
        /// closed if it exists, since it outlives this scene.
        /// </summary>
        public virtual void command_to_title()
        {
            Globals.Sound.play_decision();
            BGM.fade( 800 );
            BGS.fade( 800 );
            ME.fade( 800 );
            Globals.data_map = null;
            Globals.screenTex = null;
            Globals.clear_stack();
            Globals.scene_stack_push( new Scene_Title( false, false ) );
            Globals.Initialize( false );
            Globals.bloom.Visible = true;
            if( window_pausemenu != null )
            {
                close_command_window();
            }
        }

        /// <summary>
        /// Fades audio and clears the scene stack before asking the application to exit.
        /// </summary>
        public void command_shutdown()
        {
            Globals.Sound.play_decision();
            BGM.fade( 800 );
            BGS.fade( 800 );
            ME.fade( 800 );
            Globals.clear_stack();
            ApplicationUtilities.ExitGame();
        }

        /// <summary>
        /// Overrides that skip this call give their windows no inward slide.
        /// </summary>
        public virtual void start()
        {
            StartTransitionIn();
        }

        public virtual void perform_transition()
        {
        }

        public virtual void post_start()
        {
        }

        public virtual void Update()
        {
            // Taken before and again after this frame's pause handling, so it is true if the scene
            // was paused at either point.
            paused_this_frame = paused;
            UpdateTransitions();
            if( paused )
            {
                // The menu can be hidden while paused, for example after the save or options item,
                // so it is shown again here.
                if( !window_pausemenu.visible )
                {
                    showPauseMenu();
                    window_pausemenu.Update();
                } else
                {
                    updatePauseMenu();
                }
            } else if( can_pause && Globals.Graphics.can_pause && Globals.Input.click( Command.PAUSE ) )
            {
                paused = true;
            }
            paused_this_frame |= paused;
        }

        /// <summary>
        /// For subclasses to call from Update: a generic back press plays the cancel sound and runs
        /// returnScene.
        /// </summary>
        protected void update_return_scene()
        {
            if( Globals.Input.generic_back() )
            {
                Globals.Sound.play_cancel();
                returnScene();
            }
        }

        public virtual void pre_draw()
        {
        }

        public virtual void draw()
        {
        }

        public virtual void post_draw()
        {
            // The background snapshot is drawn only when images are enabled and only for menu and
            // shop scenes; windows only when the UI is enabled.
            if( (Constants.EnabledFeatures & Features.HaveImages) != 0 )
            {
                if( scene_type == Scene_Type.Menu || scene_type == Scene_Type.Shop )
                {
                    DrawBackTex();
                }
            }
            if( Globals.UIEnabled )
            {
                DrawWindows();
            }
        }

        protected void DrawWindows()
        {
            // One sprite batch, sorted front to back, is opened only if some window is visible.
            var any_visible = false;
            foreach( Window window in all_windows )
            {
                any_visible |= window.visible;
            }
            if( all_windows.Count > 0 )
            {
                if( any_visible )
                {
                    Globals.SpriteBatchBegin( DrawContext.Menu, SpriteSortMode.FrontToBack );
                    foreach( Window window in all_windows )
                    {
                        if( window.visible )
                        {
                            window.Draw();
                        }
                    }
                    Globals.SpriteBatch.End();
                }
            }
        }

        public virtual void pre_terminate()
        {
        }

        /// <summary>
        /// Disposes every window except the shared pause menu, which later scenes keep using, then
        /// empties the list.
        /// </summary>
        public virtual void terminate()
        {
            windowToTargetOut.Clear();
            onTransitionOutFinished = null;
            foreach( Window window in all_windows )
            {
                if( window != window_pausemenu )
                {
                    window.Dispose();
                }
            }
            all_windows.Clear();
        }

        public void snapshot_for_background()
        {
            // Without the image feature nothing is captured.
            if( ( Constants.EnabledFeatures & Features.HaveImages ) == 0 )
            {
                return;
            }
            if( Globals.screenTex == null )
            {
                // Created once and then reused; PreserveContents keeps its contents when it is
                // bound as a render target again.
                Globals.screenTex =
                    Globals.Device.MakeRenderTarget( Globals.renderSize.X, Globals.renderSize.Y, false, SurfaceFormat.Color,
                        DepthFormat.None, 1, RenderTargetUsage.PreserveContents, "SnapshotForBack" );
            }
            Globals.bloom.ApplyToTex( Globals.BufferToTarget, Globals.screenTex as RenderTarget2D );
            // Bloom is turned off after the capture; returnToBackGroundScene takes the state to
            // restore.
            Globals.bloom.Enabled = false;
            Globals.bloom.Visible = false;
        }

        protected float t
        {
            get { return (float)Globals.TotalGameTime.TotalSeconds + Globals.timeoffset; }
        }

        protected void load_background_content()
        {
        }

        protected virtual void saveScreenTo( RenderTarget2D target )
        {
        }

        internal virtual void reset()
        {
        }

        public void go_foreground()
        {
        }

        public void go_background()
        {
        }

        internal void reset_window( Window w )
        {
        }
    }
}
