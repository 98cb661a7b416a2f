/*
 * Shows the game-over picture after stopping field audio and playing the game-over ME, and returns
 * to the title on accept or cancel. start builds the sprite that post_draw renders each frame, and
 * terminate disposes it along with its cache entry.
 */
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
  #region Using Statements

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    #endregion

    class Scene_Gameover : Scene_Base
    {
        #region Variables 
        Sprite sprite;

        protected override void returnScene()
        {
            command_to_title();
        }
        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }
        #endregion

        #region Constructors Methods
        public Scene_Gameover()
        {
            this.start();
            // Bloom is disabled and hidden only after start has run.
            Globals.bloom.Enabled = false;
            Globals.bloom.Visible = false;
        }
        #endregion

        #region Parent Methods
        /// <summary>
        /// When the scene is pushed into the stack and is to be activated.
        /// </summary>
        public override void start()
        {
            Globals.Sound.stop_BGM();
            Globals.Sound.stop_BGS();
            Globals.data_system.gameover_me.play();
            // Audio is stopped before the ME plays, so only the game-over theme is heard, and the
            // 120-frame transition begins before the sprite is created.
            Globals.Graphics.transition(120);
            this.create_gameover_graphic();
        }
        /// <summary>
        /// When the scene is poped off the scene stack and is to be terminated.
        /// </summary>
        public override void terminate()
        {
            this.dispose_gameover_graphic();
            base.terminate();
        }
        /// <summary>
        /// The scene's main process method. Called each DirectX frame.
        /// </summary>
        public override void Update()
        {
            this.update_return_scene();
            if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            {
                // Accept goes the same way as cancel: both end in command_to_title.
                this.returnScene();
            }
        }

        public override void perform_transition()
        {
        }
        #endregion

        //---------------------------------------------------------------------------
        public void create_gameover_graphic()
        {
            sprite = new Sprite();
            sprite.bitmap = RPG.Cache.System("GameOver");
        }
        public void dispose_gameover_graphic()
        {
            sprite.dispose();
            // Releasing the cached GameOver image here pairs with the Cache.System load in
            // create_gameover_graphic.
            RPG.Cache.ReleaseSystem("GameOver");
        }

        public override void post_draw()
        {
            Globals.SpriteBatchBegin(DrawContext.Menu, SpriteSortMode.Deferred);
            // z 199 is set on every draw, just before the sprite draws itself.
            sprite.z = 199;
            sprite.Draw(0);
            Globals.SpriteBatch.End();
        }

        public override void post_start() { }
        public override void pre_terminate() { }
    }
}
