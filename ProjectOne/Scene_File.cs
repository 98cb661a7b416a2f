/*
 * Drives the save and load menu: four slot windows, a help window and a file info window, with a
 * cursor that the player moves across the slots and confirms to write or read a save. Saving
 * writes each piece of global game state into a temporary "<slot>.new" directory, and only then
 * replaces the slot directory with it. Loading reads the pieces back into Globals, from binary
 * files or from an XML layout, chosen by the selected slot window. A successful read sets a flag,
 * so that the next Update rebuilds the map and replaces the scene stack with a map scene. The
 * static last_bgm/last_bgs fields carry the saved music from the read or write step to
 * continue_loading.
 */
#region Using Statements
using System;
using RPG;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace ProjectOne
{
    /// <summary>
    /// Built with the saving mode and the origin scene; the constructor itself calls start, so
    /// every window exists as soon as the object does.
    /// </summary>
    class Scene_File : Scene_Base
    {
        #region Variables
        /// <summary>
        /// Number of slots; it is also the number of slot windows and the modulus for the cursor
        /// and window-index arithmetic.
        /// </summary>
        internal const int MAX_SAVEFILES = 4;

        public bool saving;
        /// <summary>
        /// Absolute slot under the cursor, 0 to MAX_SAVEFILES - 1; the latest_file_index and
        /// oldest_or_free_file_index getters overwrite it as they scan.
        /// </summary>
        private int index;
        private int item_max;
        private int top_row = 0;
        /// <summary>
        /// Index before this frame's cursor moves; it is compared afterwards to decide whether the
        /// info window needs refreshing.
        /// </summary>
        private int last_index;
        /// <summary>
        /// Maps the absolute index to a window position; adding MAX_SAVEFILES before the modulo
        /// keeps the result non-negative. Example: index 1 with top_row 1 gives (1 - 2 + 4) % 4 =
        /// 3; with top_row 0 the result equals index.
        /// </summary>
        public int selected_window_index { get { return ((index - (top_row * 2)) + MAX_SAVEFILES) % MAX_SAVEFILES; } }

        /// <summary>
        /// Static so that the static save, load and continue_loading methods share the music,
        /// recorded at save time or read from base.bin; continue_loading plays these after fading
        /// the current tracks.
        /// </summary>
        private static RPG.BGM last_bgm;
        private static RPG.BGS last_bgs;

        public FromScene from = FromScene.NotSet;
        private Window_Help help_window;
        private Window_FileInfo fileinfo_window;

        private List<Window_SaveFile> savefile_windows;
        /// <summary>
        /// Set by do_load after a successful read; the next Update consumes it and finishes the
        /// load instead of handling input.
        /// </summary>
        bool wait_one_frame_to_load;
        private Stream stream;
        /// <summary>
        /// Stream used by the XML reader; it is kept as a field so that read_save_data's error
        /// handler can close whichever file was open when the exception happened.
        /// </summary>
        private Stream fs;
        private StorageContainer _container;


        /// <summary>
        /// Window position selected before this frame's moves; refreshFileinfos uses it to clear
        /// the old highlight.
        /// </summary>
        public int last_selected_window_index;
        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }
        #endregion

        #region Constructors Methods
        /// <summary>
        /// Initalizes a new instance of the Scene_File class.
        /// </summary>
        /// <param name="saving">If the Scene is in saving mode</param>
        public Scene_File(bool saving, FromScene from)
        {
            this.from = from;
            this.saving = saving;
            // Both fields must be assigned before this call, because start branches on saving and
            // on from.
            start();

        }
        #endregion

        #region Main Process Method
        /// <summary>
        /// When the scene is pushed into the stack and is to be activated.
        /// </summary>
        public override void start()
        {
            // The help window must exist before SelectLatestFileIndex, which sets its text.
            help_window = new Window_Help();
            // Slot windows must exist before SelectLatestFileIndex, since loading mode scans their
            // time stamps, and before the info window, which reads the selected window's filename.
            create_savefile_windows();

            SelectLatestFileIndex();
            create_showfileinfo_windows();

            // When opened from the title, the scene loads its own background and uses the info
            // window's picture as the scene image; DrawBackTex skips the base background in that
            // case. From any other scene, bloom is hidden instead.
            if (from == FromScene.Title)
            {
                load_background_content();
                for (int i = 0; i < savefile_windows.Count; i++)
                { savefile_windows[i].Update(); }
                help_window.Update();
                fileinfo_window.Update();
                this.image = fileinfo_window.pic;
            }
            else
            {
                for (int i = 0; i < savefile_windows.Count; i++)
                { savefile_windows[i].Update(); }
                help_window.Update();
                fileinfo_window.Update();
                Globals.bloom.Visible = false;
            }

            // Highlights the starting slot; later moves shift the highlight in refreshFileinfos.
            savefile_windows[selected_window_index].selected = true;

        }

        private void SelectLatestFileIndex()
        {
            // Saving starts on the slot last used for a save or load (game_temp.last_file_index);
            // loading starts on the slot with the newest time stamp.
            if (saving)
            {
                index = Globals.game_temp.last_file_index;
                help_window.set_text(Vocab.SaveMessage);
            }
            else
            {
                index = latest_file_index;
                help_window.set_text(Vocab.LoadMessage);
            }
        }

        /// <summary>
        /// Lets a caller point at a slot directly. A different slot moves the cursor and refreshes
        /// the info. Choosing the slot already selected sets delayedAccept, which
        /// update_savefile_selection treats like an accept press on its next run.
        /// </summary>
        protected void ChangeIndexOrConfirm(int newindex)
        {
            if (index != newindex)
            {
                last_index = index;
                index = newindex;
                refreshFileinfos();
            }
            else
            { Globals.Input.delayedAccept = true; }
        }
        /// <summary>
        /// When the scene is poped off the scene stack and is to be terminated.
        /// </summary>
        public override void terminate()
        {
            // Disposes every window this scene created, then lets FileTools clean up before the
            // base class finishes.
            help_window.Dispose();
            dispose_item_windows();
            fileinfo_window.Dispose();

            FileTools.CleanUp();
            base.terminate();
        }
        protected override void returnScene()
        {
            // Passes true when the menu was opened from the title, the pause menu or an event, and
            // false for any other origin.
            returnToBackGroundScene(from == FromScene.Title || from == FromScene.Pause || from == FromScene.Event);
        }
        /// <summary>
        /// The scene's main process method. Called each DirectX frame.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // While a load is pending, this frame only finishes it: continue_loading replaces the
            // scene stack, so no window or input updates run on this scene afterwards.
            if (wait_one_frame_to_load)
            {
                wait_one_frame_to_load = false;
                continue_loading();
                return;
            }

            help_window.Update();

            this.update_savefile_windows();
            this.update_savefile_selection();

        }
        #endregion

        #region Windows

        //-Savefile Window Methods - Public -------------------------------------
        public void create_savefile_windows()
        {
            // Generate Item Sprite List
            savefile_windows = new List<Window_SaveFile>();
            // One window per slot, with window position equal to slot index, so the first layout
            // needs no row offset.
            for (int i = 0; i < MAX_SAVEFILES; i++)
            {
                savefile_windows.Add(new Window_SaveFile(i, make_filename(i), i));
            }
            this.item_max = MAX_SAVEFILES;
        }
        //--------------------------------------------------------------------------
        private void create_showfileinfo_windows()
        {
            // Built for the slot chosen by SelectLatestFileIndex.
            fileinfo_window = new Window_FileInfo(index, savefile_windows[selected_window_index].filename);
        }
        //--------------------------------------------------------------------------
        public void dispose_item_windows()
        {
            foreach (Window window in savefile_windows)
            {
                window.Dispose();
            }
        }
        //--------------------------------------------------------------------------
        public void update_savefile_windows()
        {
            foreach (Window save_window in savefile_windows)
            {
                save_window.Update();
            }
        }
        //--------------------------------------------------------------------------
        public void update_savefile_selection()
        {

            // Input is ignored while a load waits for the next frame.
            if (!wait_one_frame_to_load)
            {
                update_return_scene();
                // delayedAccept, set by ChangeIndexOrConfirm, confirms without a key press.
                if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
                {
                    determine_savefile();
                    return;
                }
                // Snapshot taken before moving, so a change can be detected and the previous
                // highlight cleared.
                last_index = index;
                last_selected_window_index = selected_window_index;
                // The wrap argument is the same click result tested by the if, so it is true
                // whenever cursor_down runs here; moving down from the last slot wraps to 0.
                if (Globals.Input.click(Command.DOWN))
                { cursor_down(Globals.Input.click(Command.DOWN)); }
                if (Globals.Input.click(Command.UP))
                { cursor_up(Globals.Input.click(Command.UP)); }
                // Left and right move two slots at a time with wrapping. From index 1, right gives
                // 3; from 3, right gives 1 (3 to 0 to 1).
                if (Globals.Input.click(Command.RIGHT))
                {
                    cursor_down(true);
                    cursor_down(true);
                }
                if (Globals.Input.click(Command.LEFT))
                {
                    cursor_up(true);
                    cursor_up(true);
                }
                // Only a real change plays the cursor sound and rebuilds the info window.
                if (index != last_index)
                {
                    refreshFileinfos();
                }
            }
        }

        /// <summary>
        /// Plays the cursor sound and moves the highlight from the window in
        /// last_selected_window_index to the current one. It then reinitializes the info window for
        /// the new slot and uses its picture as the scene image.
        /// </summary>
        private void refreshFileinfos()
        {
            Globals.Sound.play_cursor();

            savefile_windows[last_selected_window_index].selected = false;
            savefile_windows[selected_window_index].selected = true;

            fileinfo_window.initialize(index, savefile_windows[selected_window_index].filename);
            fileinfo_window.Update();
            this.image = fileinfo_window.pic;
        }
        //--------------------------------------------------------------------------
        public void determine_savefile()
        {
            // Saving may target any slot. Loading an empty slot only plays the buzzer and returns
            // before last_file_index is touched.
            if (saving)
            {
                do_save();
            }
            else
            {
                if (savefile_windows[selected_window_index].file_exist)
                {
                    Globals.Sound.play_load();
                    do_load();
                }
                else
                {
                    Globals.Sound.play_buzzer();
                    return;
                }
            }
            // Recorded after a save attempt, or a load attempt on an existing file, whether or not
            // it succeeded; saving mode starts from this slot next time.
            Globals.game_temp.last_file_index = index;
        }
        /// <summary>
        /// Acts only when game_version is below 1 and the map has events. It looks for an event
        /// named SAFEPLACE, where the last match wins if several share the name, and reserves a
        /// transfer of the player to that tile on the current map, keeping the facing. With no
        /// match, x and y stay -1 and nothing is reserved.
        /// </summary>
        private static void fix_player_position()
        {
            if (Globals.game_variables.game_version < 1 && Globals.game_map.events != null)
            {
                // Fix Player's positon in the safeplace
                var events = new Game_Event[(Globals.game_map.events).Count];
                (Globals.game_map.events).Values.CopyTo(events, 0);
                int x = -1, y = -1;
                foreach (var eve in events)
                {
                    if (eve.eve.name == "SAFEPLACE")
                    { x = eve.x; y = eve.y; }
                }
                if (x >= 0 && y >= 0)
                {
                    Globals.game_player.reserve_transfer(Globals.game_map.map_id, x, y, Globals.game_player.direction);
                }
            }
        }
        //-Cursor Methods -------------------------------------------------------
        public void cursor_down(bool wrap)
        {
            // Without wrap, the cursor stops at the last slot; with wrap, index 3 becomes 0.
            if (index < item_max - 1 || wrap)
                index = (index + 1) % item_max;
            while ((index - (top_row * 2) + item_max) % item_max >= MAX_SAVEFILES)
                row_down();
        }
        void row_down()
        {
            this.top_row = (this.top_row + 1 + (MAX_SAVEFILES / 2)) % (MAX_SAVEFILES / 2);
            for (int i = 0; i < savefile_windows.Count; i++)
            {
                int index = (this.top_row * 2 + i) % MAX_SAVEFILES;
                this.savefile_windows[i].initialize(index, make_filename(index), i);
            }
        }
        //--------------------------------------------------------------------------
        public void cursor_up(bool wrap)
        {
            // Without wrap, the cursor stops at 0; with wrap, adding item_max before the modulo
            // turns 0 into 3 instead of -1.
            if (this.index > 0 || wrap)
            {
                this.index = (this.index - 1 + this.item_max) % this.item_max;
            }
        }
        void row_up()
        {
            this.top_row = (this.top_row - 1 + (MAX_SAVEFILES / 2)) % (MAX_SAVEFILES / 2);
            for (int i = 0; i < savefile_windows.Count; i++)
            {
                int index = (this.top_row * 2 + i) % MAX_SAVEFILES;
                this.savefile_windows[i].initialize(index, make_filename(index), i);
            }
        }
        //--------------------------------------------------------------------------
        public static string make_filename(int file_index)
        {
            // Slot 0 becomes "Save01//", or "TrialSave01//" in trial mode, since the two-digit
            // format pads with a zero. save trims the trailing slashes to build its temporary
            // directory name.
            string trialstring = "TrialSave{0:00}//";
            string savestring = "Save{0:00}//";
            if (Globals.IsTrial)
                return String.Format(trialstring, (file_index + 1));
            else
                return String.Format(savestring, (file_index + 1));

        }
        /// <summary>
        /// Picks the slot window with the newest time stamp, keeping the first on ties. max starts
        /// at DateTime(0), the smallest DateTime, so a slot is picked only if its stamp is later;
        /// if none is, slot 0 is returned. The getter also writes its result into index.
        /// </summary>
        public int latest_file_index
        {
            get
            {
                index = 0;
                DateTime max = new DateTime(0);
                for (int i = 0; i < savefile_windows.Count; i++)
                {
                    if (savefile_windows[i].time_stamp > max)
                    {
                        max = savefile_windows[i].time_stamp;
                        index = i;
                    }
                }
                return index;
            }
        }
        /// <summary>
        /// Counterpart of latest_file_index: returns the slot with the earliest time stamp, the
        /// first on ties, defaulting to 0, and also stores it in index.
        /// </summary>
        public int oldest_or_free_file_index
        {
            get
            {
                index = 0;
                DateTime min = DateTime.MaxValue;
                for (int i = 0; i < savefile_windows.Count; i++)
                {
                    DateTime stamp = savefile_windows[i].time_stamp;
                    if (stamp < min)
                    {
                        min = stamp;
                        index = i;
                    }
                }
                return index;

            }
        }
        /// <summary>
        /// Refuses slots whose window reports a generic file error. On success it plays the save
        /// sound and leaves the menu; on failure it plays the buzzer and stays. Returns null on
        /// success, otherwise the error message.
        /// </summary>
        public string do_save()
        {
            string exception = null;
            if (savefile_windows[selected_window_index].file_error != FileError.Generic)
            {
                exception = try_write_save_data(savefile_windows[selected_window_index].filename);
                if (exception == null)
                {
                    Globals.Sound.play_save();
                    returnScene();
                }
                else
                {
                    Globals.Sound.play_buzzer();
                }
            }
            else
            {
                Globals.Sound.play_buzzer();
            }
            return exception;
        }

        /// <summary>
        /// A failed read leaves the menu and returns the message. A successful read only fills
        /// Globals; the map rebuild and scene change wait for the next Update through
        /// wait_one_frame_to_load, after the fade has started.
        /// </summary>
        public string do_load()
        {
            string exception = read_save_data(savefile_windows[selected_window_index].filename);
            // exception is not null 
            if (exception != null)
            {
                // File is corrupt 
                returnScene();
                return exception;
            }
            wait_one_frame_to_load = true;
            Globals.Graphics.fadein(20);
            return null;
        }


        /// <summary>
        /// Must run while Globals.scene is this Scene_File, since the as cast gives null otherwise
        /// and reading from would throw. It sets up the loaded map by id, runs the player fix,
        /// drops the stored screen texture, loads bloom content when coming from the title, then
        /// clears the scene stack and pushes a map scene. Current music is faded and the tracks
        /// stored by the read step are played.
        /// </summary>
        public static void continue_loading()
        {
            Globals.game_map.setup(Globals.game_map._map_id);
            fix_player_position();
            Globals.screenTex = null;
            if ((Globals.scene as Scene_File).from == FromScene.Title)
            { Globals.bloom.LoadContentNow(); }
            Globals.clear_stack();
            Globals.scene_stack_push(new Scene_Map());
            BGM.fade(1500);
            BGS.fade(1500);
            if (last_bgm != null)
            { last_bgm.play(); }
            if (last_bgs != null)
            { last_bgs.play(); }
        }

        /// <summary>
        /// Turns save failures into a return value: null on success, otherwise the message of the
        /// innermost exception, which is the root cause when errors are wrapped.
        /// </summary>
        public string try_write_save_data(string filename)
        {
            try
            {
                save_data(filename);
                return null;
            }
            catch (Exception ex)
            {
                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch { }
                }
                while (ex.InnerException != null)
                    ex = ex.InnerException;
                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch { }
                }

                return ex.Message;
            }
        }

        static void save_data(string dirname)
        {
            save(dirname);
        }

        /// <summary>
        /// Writes to "&lt;slot&gt;.new" first, removing any leftover one, and swaps it in only
        /// after every file is written, so an exception partway leaves the existing slot directory
        /// as it was. Example: "Save01//" is written to "Save01.new", which is then moved to
        /// "Save01//".
        /// </summary>
        public static void save(string dirname)
        {
          string slot = dirname;
          dirname = dirname.TrimEnd('/') + ".new";
          if(FileTools.DirectoryExists(dirname))
            {FileTools.DeleteDirectory(dirname);}
            FileTools.CreateDirectory(dirname);
            // prepareDataBase must run before game_data is built: it increments save_count and
            // sets version_id on game_system, which game.bin then stores.
            var base_data = prepareDataBase();
            FileTools.writeToFile(Path.Combine(dirname, "base.bin"), base_data);
            var game_data = new SaveDataGame() { game_message = Globals.game_message, game_switches = Globals.game_switches,
              game_system=Globals.game_system, game_variables=Globals.game_variables};
            FileTools.writeTextToFile(Path.Combine(dirname , "platform.txt"), Environment.OSVersion.ToString());
            FileTools.writeToFile(Path.Combine(dirname, "game.bin"), game_data);
            FileTools.writeToFile(Path.Combine(dirname , "self_switches.bin"), Globals.game_self_switches);
            FileTools.writeToFile(Path.Combine(dirname , "map.bin"), Globals.game_map);
            FileTools.writeToFile(Path.Combine(dirname , "actors.bin"), Globals.game_actors);
            FileTools.writeToFile(Path.Combine(dirname , "party.bin"), Globals.game_party);
            FileTools.writeToFile(Path.Combine(dirname , "player.bin"), Globals.game_player);
            FileTools.writeToFile(Path.Combine(dirname , "autolight.bin"), Globals.AutolightSettings);
            FileTools.writeToFile(Path.Combine(dirname , "options.bin"), Globals.game_options);
            FileTools.writeToFile(Path.Combine(dirname , "achieves.bin"), Globals.game_achieves);
            // A screenshot is saved only when a screen texture exists. Each crop argument is the
            // texture size minus the map size times 32, clamped at 0: a 1280-wide texture and a
            // 30-wide map give 1280 - 960 = 320.
            if (Globals.screenTex != null)
            {
                int x = Math.Max(Globals.screenTex.Width - Globals.game_map.width * 32, 0);
                int y = Math.Max(Globals.screenTex.Height - Globals.game_map.height * 32, 0);
                var pic = Ext_Texture2D.Crop(Globals.screenTex, Globals.Device, 0, 0, x, y);
                FileTools.SavePng(Path.Combine(dirname , "pic"), pic);
                // The cropped copy is disposed right after writing; screenTex itself is left
                // alone.
                pic.Dispose();
            }
            // The old slot is removed only after all writes have succeeded, then the new directory
            // takes its name.
            if(FileTools.DirectoryExists(slot))
            {FileTools.DeleteDirectory(slot);}
            FileTools.MoveDirectory(dirname, slot);
        }

        /// <summary>
        /// Builds the slot summary: the party members' character names, character indexes and
        /// levels, as parallel lists in party order. As side effects, it increments save_count,
        /// stamps the current data version into game_system and stores the current music in the
        /// static fields.
        /// </summary>
        static SaveDataBase prepareDataBase()
        {
            var names = new List<string>();
            var indxs = new List<int>();
            var lvls = new List<int>();
            foreach (Game_Actor actor in Globals.game_party.members())
            {
                names.Add(actor.character_name);
                indxs.Add(actor.character_index);
                lvls.Add(actor.level);
            }
            Globals.game_system.save_count++;
            Globals.game_system.version_id = Globals.data_system.version_id;
            last_bgm = Globals.Sound.LastBGM;
            last_bgs = Globals.Sound.LastBGS;
            // episode is clamped to 1..7, so 0 becomes 1 and 9 becomes 7; ticks holds the current
            // local time.
            return new SaveDataBase
            {
                names = names,
                indxs = indxs,
                lvls = lvls,
                ticks = DateTime.Now.Ticks,
                last_BGM = last_bgm,
                last_BGS = last_bgs,
                timeplayed = Globals.game_party.stats.total_time(),
                episode = Math.Min(Math.Max(Globals.game_variables.episode_number, 1), 7)
            };
        }

        /// <summary>
        /// Reads only the summary file; besides returning it, it sets the static music fields that
        /// continue_loading later plays.
        /// </summary>
        internal static SaveDataBase loadDb(string filename)
        {
            var base_db = FileTools.readFromFile<SaveDataBase>(filename + "/base.bin");
            last_bgs = base_db.last_BGS;
            last_bgm = base_db.last_BGM;
            return base_db;
        }

        /// <summary>
        /// Binary load; each read replaces a Globals object. Order matters here:
        /// actor_reset_leader_passive runs on the new party, options are applied right after they
        /// are read, and the version check needs game_system, game_map and game_player already
        /// loaded.
        /// </summary>
        internal static void load(string filename)
        {
            loadDb(filename);
            var game = FileTools.readFromFile<SaveDataGame>(filename + "/game.bin");

            Globals.game_system = game.game_system;
            Globals.game_message = game.game_message;
            Globals.game_switches = game.game_switches;
            Globals.game_variables = game.game_variables;
            if (Globals.game_variables.extra_follower == 0)
            {
                Globals.game_variables.extra_follower = 0;
            }
            Globals.game_self_switches = FileTools.readFromFile<Game_SelfSwitches>(filename + "/self_switches.bin");
            Globals.game_actors = FileTools.readFromFile<Game_Actors>(filename + "/actors.bin");
            Globals.game_party = FileTools.readFromFile<Game_Party>(filename + "/party.bin");
            Globals.game_party.actor_reset_leader_passive();

            Globals.game_map = FileTools.readFromFile<Game_Map>(filename + "/map.bin");
            // game_set refers to the same map object.
            Globals.game_set = Globals.game_map;

            Globals.game_player = FileTools.readFromFile<Game_Player>(filename + "/player.bin");
            Globals.AutolightSettings = FileTools.readFromFile<Autolight_Settings>(filename + "/autolight.bin");
            Globals.game_options = FileTools.readFromFile<Game_Options>(filename + "/options.bin");
            Globals.game_options.apply();

            // A save made under another data version gets its map set up again and the player
            // recentered.
            if (Globals.game_system.version_id != Globals.data_system.version_id)
            {
                Globals.game_map.setup(Globals.game_map.map_id);
                Globals.game_player.center(Globals.game_player.x, Globals.game_player.y);
            }
            // Achievements start from a fresh set, and only the saved step counts are copied in by
            // id. Any exception here is swallowed, so counts copied before the failure are kept
            // and the rest stay fresh.
            Globals.game_achieves = new Game_Achievements();
            try
            {
                var achieves_save = FileTools.readFromFile<Game_Achievements>(filename + "/achieves.bin");
                foreach (var k in achieves_save.Values)
                {
                    Globals.game_achieves[k.id].steps = k.steps;
                }
            }
            catch (Exception)
            { }
            // fix_stuff runs after all data is in place, because it works on the loaded actors and
            // party.
            fix_stuff();
            Globals.game_variables.game_version = 1799;
        }
        /// <summary>
        /// XML layout, read in the same order of assignments as load, plus a troop file. It has no
        /// achievements step and does not reset game_achieves. Every stream goes through fs, so
        /// read_save_data can close the open one on failure.
        /// </summary>
        void read_xml_save(string filename)
        {
            // OPEN FILE
            fs = FileTools.OpenStreamRead(filename + "/base.xml");
            var names = new List<string>();
            var indxs = new List<int>();
            var serializer = new XmlSerializer(typeof(SaveDataBase));
            var base_db = serializer.Deserialize(fs) as SaveDataBase;
            names = base_db.names;
            indxs = base_db.indxs;
            last_bgs = base_db.last_BGS;
            last_bgm = base_db.last_BGM;

            // LOAD DATA

            // OPEN FILE
            fs = FileTools.OpenStreamRead(filename + "/game.xml");
            serializer = new XmlSerializer(typeof(SaveDataGame));

            var game = serializer.Deserialize(fs) as SaveDataGame;
            fs.Close();

            Globals.game_system = game.game_system;
            Globals.game_message = game.game_message;
            Globals.game_switches = game.game_switches;
            Globals.game_variables = game.game_variables;
            if (Globals.game_variables.extra_follower == 0)
            {
                Globals.game_variables.extra_follower = 0;
            }
            fs = FileTools.OpenStreamRead(filename + "/self_switches.xml");
            serializer = new XmlSerializer(typeof(Game_SelfSwitches));

            Globals.game_self_switches = serializer.Deserialize(fs) as Game_SelfSwitches;
            fs.Close();
            fs = FileTools.OpenStreamRead(filename + "/actors.xml");
            serializer = new XmlSerializer(typeof(Game_Actors));

            Globals.game_actors = serializer.Deserialize(fs) as Game_Actors;
            fs.Close();

            fs = FileTools.OpenStreamRead(filename + "/party.xml");
            serializer = new XmlSerializer(typeof(Game_Party));

            Globals.game_party = serializer.Deserialize(fs) as Game_Party;
            fs.Close();
            Globals.game_party.actor_reset_leader_passive();

            fs = FileTools.OpenStreamRead(filename + "/map.xml");
            serializer = new XmlSerializer(typeof(Game_Map));

            var game_map = serializer.Deserialize(fs) as Game_Map;
            Globals.game_map = game_map;
            Globals.game_set = game_map;
            fs.Close();

            fs = FileTools.OpenStreamRead(filename + "/troop.xml");
            serializer = new XmlSerializer(typeof(Game_Troop));
            var game_troop = serializer.Deserialize(fs) as Game_Troop;
            Globals.game_troop = game_troop;
            fs.Close();

            fs = FileTools.OpenStreamRead(filename + "/player.xml");
            serializer = new XmlSerializer(typeof(Game_Player));

            Globals.game_player = (serializer.Deserialize(fs) as Game_Player);
            fs.Close();

            fs = FileTools.OpenStreamRead(filename + "/autolight.xml");
            serializer = new XmlSerializer(typeof(Autolight_Settings));

            Globals.AutolightSettings = serializer.Deserialize(fs) as Autolight_Settings;
            fs.Close();

            fs = FileTools.OpenStreamRead(filename + "/options.xml");
            serializer = new XmlSerializer(typeof(Game_Options));

            Globals.game_options = serializer.Deserialize(fs) as Game_Options;
            Globals.game_options.apply();
            fs.Close();

            if (Globals.game_system.version_id != Globals.data_system.version_id)
            {
                Globals.game_map.setup(Globals.game_map.map_id);
                Globals.game_player.center(Globals.game_player.x, Globals.game_player.y);
            }
            fix_stuff();
            Globals.game_variables.game_version = 1799;
        }
        /// <summary>
        /// Chooses the reader from the selected slot window's filemode_xml flag. Any exception
        /// becomes the innermost message after fs is closed and cleared; null means success.
        /// Globals may already hold part of the loaded data when an error occurs.
        /// </summary>
        public string read_save_data(string filename)
        {
            try
            {
                if (!savefile_windows[selected_window_index].filemode_xml)
                {
                    load(filename);
                    return null;
                }
                else
                {
                    read_xml_save(filename);
                    return null;
                }
            }
            catch (Exception ex)
            {
                while (ex.InnerException != null)
                { ex = ex.InnerException; }

                // ERROR
                if (fs != null) { fs.Close(); fs = null; }
                return ex.Message;

            }
        }

        /// <summary>
        /// Rebuilds the experience lists for the actors with ids 1 to 4, then runs the party's
        /// onepedia reset and quest fix on the loaded data.
        /// </summary>
        static void fix_stuff()
        {
            for (int i = 1; i <= 4; i++)
            { Globals.game_actors[i].make_exp_list(); }
            Globals.game_party.reset_onepedia();
            Globals.game_party.fix_quests();
        }



        #endregion

        public override void draw()
        {
            base.draw();
        }

        /// <summary>
        /// When opened from the title, the base background is skipped; start sets the info picture
        /// as the scene image instead.
        /// </summary>
        protected override void DrawBackTex()
        {
            if (this.from != FromScene.Title)
            {
                base.DrawBackTex();
            }
        }
    }
}
