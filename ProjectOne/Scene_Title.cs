/*
 * Runs the title menu. Building the scene replaces every global game object, shows the title image
 * and opens a five-entry command window. Its entries start a new game, open the file, options or
 * extra scenes, or shut down. start does all the setup and calls post_start itself, so the window
 * opens as soon as the scene is made, and terminate disposes it. When trial is set, the first
 * Update pushes the upsell scene before the menu takes any input. The Continue entry is enabled or
 * disabled on every update, depending on whether any save slot holds a base file.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The title screen: new game, continue, options, extras and shutdown.
    /// </summary>
    class Scene_Title : Scene_Base
    {
        private Window_Action command_window;
        private bool from_loading;
        private bool trial;

        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        /// <param name="from_loading">Reached from Scene_Loading (the start of the game).</param>
        /// <param name="trial">The trial's upsell screen comes first.</param>
        public Scene_Title(bool from_loading, bool trial)
        {
            this.from_loading = from_loading;
            this.trial = trial;
            start();
        }

        public override void start()
        {
            create_game_objects();
            image = Cache.System("Title");
            create_command_window();
            Globals.data_system.title_bgm.play();
            base.start();
            post_start();
        }

        public override void post_start()
        {
            command_window.open();
        }

        public override void pre_terminate()
        {
            command_window.close();
        }

        public override void terminate()
        {
            command_window.Dispose();
            base.terminate();
        }

        protected override void returnScene()
        {
        }

        /// <summary>A new set of game objects, as a new game starts from.</summary>
        public static void create_game_objects()
        {
            // Every global is replaced by a fresh object, so any state left from an earlier game
            // is dropped. Both start and command_new_game call this.
            Globals.game_temp = new Game_Temp();
            Globals.game_message = new Game_Message();
            Globals.game_system = new Game_System();
            Globals.game_switches = new Game_Switches();
            Globals.game_variables = new Game_Variables();
            Globals.game_self_switches = new Game_SelfSwitches();
            Globals.game_actors = new Game_Actors();
            Globals.game_party = new Game_Party();
            Globals.game_troop = new Game_Troop();
            Globals.game_map = new Game_Map();
            Globals.game_battle = new Game_Battle();
            // game_set refers to the same Game_Map object as game_map, so it must be assigned
            // after game_map is replaced.
            Globals.game_set = Globals.game_map;
            Globals.game_player = new Game_Player();
            Globals.game_battlelog = new Game_BattleLog();
            Globals.game_options = new Game_Options();
            Globals.game_achieves = new Game_Achievements();
            Globals.AutolightSettings = new Autolight_Settings();
            // The sidequest list is not rebuilt: the existing entries stay, and only their
            // completed flags are cleared.
            foreach (Game_Sidequest sidequest in Globals.game_sidequests)
                sidequest.completed = false;
        }

        private void create_command_window()
        {
            string[] commands = { Vocab.new_game, Vocab.continue_, Vocab.options, Vocab.extra, Vocab.shutdown };
            // Actions pair with commands by position, so both arrays must keep the same order.
            // Entry 1 (Continue) opens Scene_File, and it is the entry that the save check
            // enables.
            Action[] actions =
            {
                command_new_game,
                delegate { call_scene(new Scene_File(false, FromScene.Title)); },
                delegate { call_scene(new Scene_Options(true)); },
                delegate { call_scene(new Scene_Extra()); },
                command_shutdown,
            };
            command_window = new Window_Action(172, commands, actions, 1, commands.Length, 32);
            // Centres the window on the 544-wide screen and puts its bottom edge 32 pixels above
            // the bottom of the 416-high screen.
            command_window.setXY((544 - command_window.rectangle.Width) / 2, 416 - command_window.rectangle.Height - 32);
            command_window.enabledChoices[1] = any_save_exists();
            // The cursor starts on Continue when a save exists, and on New Game otherwise.
            command_window.index = command_window.enabledChoices[1] ? 1 : 0;
            // The window starts closed; post_start opens it.
            command_window.openness = 0;
        }

        private static bool any_save_exists()
        {
            // Checks slots 0 to MAX_SAVEFILES - 1 and stops at the first slot whose base.bin
            // exists. With no slots, or no saves, the result is false.
            for (int i = 0; i < Scene_File.MAX_SAVEFILES; i++)
                if (FileTools.FileExists(Scene_File.make_filename(i) + "base.bin"))
                    return true;
            return false;
        }

        public override void Update()
        {
            base.Update();
            if (trial)
            {
                // trial is cleared before the push, so the upsell scene is pushed only once.
                // Returning early skips the command window's update for that frame.
                trial = false;
                Globals.scene_stack_push(new Scene_Adv(Globals.AdProvider.isPromoTime));
                return;
            }
            // Checked every frame, so Continue follows saves that the scenes called from here
            // write or delete.
            command_window.enabledChoices[1] = any_save_exists();
            command_window.Update();
        }

        /// <summary>The party and the player on the start map, then the difficulty.</summary>
        private void command_new_game()
        {
            // Fresh objects come first, so the party, map and player setup act on new state. The
            // player is placed and refreshed after the map is set up, and then the difficulty
            // choice follows.
            create_game_objects();
            Globals.game_party.setup_starting_members();
            Globals.game_map.setup(Globals.data_system.start_map_id);
            Globals.game_player.moveto(Globals.data_system.start_x, Globals.data_system.start_y);
            Globals.game_player.refresh();
            call_scene(new Scene_Difficulty());
        }

        public override void draw()
        {
            Globals.SpriteBatchBegin(DrawContext.Menu, SpriteSortMode.Deferred);
            // Stretches the title image over the whole 544x416 screen.
            Globals.SpriteBatch.Draw(image, new Rectangle(0, 0, 544, 416), Color.White);
            Globals.SpriteBatch.End();
        }

        protected override void DrawBackTex()
        {
        }
    }
}
