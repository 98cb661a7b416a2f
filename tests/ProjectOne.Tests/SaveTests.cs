// SaveTests: save and continue (Scene_File) in GameHost's real Game1 under Xvfb over the built content: a game
// saved from the pause menu and continued from the title comes back the same; the slot rules Scene_File rests on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    [Collection("Game")]
    public class SaveTests : IDisposable
    {
        private readonly GameHost host;

        public SaveTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>The slots, the Steam stand-in and the pause menu as the start left them, for the next test.</summary>
        public void Dispose()
        {
            // Each slot is a folder under the save root, so deleting every subfolder leaves no
            // save behind for the next test.
            foreach (string slot in Directory.GetDirectories(FileTools.root))
                Directory.Delete(slot, true);
            Steamworks.SteamApps.Subscribed = false;
            Globals.UpdateTrial();
            Scene_Base.window_pausemenu = null;
        }

        private Scene_Map NewGame(bool paid)
        {
            // Setting the subscription and then calling UpdateTrial decides whether the new game
            // is a trial, before the host starts it.
            Steamworks.SteamApps.Subscribed = paid;
            Globals.UpdateTrial();
            return host.NewGame();
        }

        [Fact]
        public void GameSavedFromThePauseMenuAndContinuedFromTheTitleIsTheSame()
        {
            NewGame(true);
            Globals.game_player.moveto(3, 4);
            Globals.game_player.set_direction(6);
            Globals.game_party.gain_item(Globals.data_items[0], 3);
            Globals.game_party.gain_gold(250);
            Globals.game_switches[7] = true;
            Globals.game_variables[8] = 42;
            Globals.game_party.actor(0).hp = 1;
            int map = Globals.game_map.map_id;
            int[] party = Globals.game_party.actors.ToArray();
            int potions = Globals.game_party.item_number(Globals.data_items[0]);
            int gold = Globals.game_party.gold;
            // A couple of frames let the map settle before the pause menu is used.
            host.Frames(2);

            Globals.scene.paused = true;
            // Item 1 of the pause menu leads to the save screen, where the first accept saves into
            // the first slot.
            Scene_Base.window_pausemenu.index = 1;
            GameHost.Accept();
            Assert.IsType<Scene_File>(Globals.scene);
            GameHost.Accept();
            Assert.IsType<Scene_Map>(Globals.scene);
            Assert.True(FileTools.FileExists("Save01/base.bin"));

            Globals.scene.command_to_title();
            // Returning to the title clears the party's gold. The title's cursor then starts on
            // Continue at index 1, because a save exists.
            Assert.Equal(0, Globals.game_party.gold);
            Assert.Equal(1, Globals.scene.all_windows.OfType<Window_Command>().First(w => w != Scene_Base.window_pausemenu).index);
            GameHost.Accept();
            Assert.IsType<Scene_File>(Globals.scene);
            GameHost.Accept();
            // Three frames let the loaded map and player set up before their state is compared
            // with what was saved.
            host.Frames(3);

            Assert.IsType<Scene_Map>(Globals.scene);
            Assert.Equal(map, Globals.game_map.map_id);
            Assert.Equal(3, Globals.game_player.x);
            Assert.Equal(4, Globals.game_player.y);
            Assert.Equal(6, Globals.game_player.direction);
            Assert.Equal(party, Globals.game_party.actors.ToArray());
            Assert.Equal(1, Globals.game_party.actor(0).hp);
            Assert.Equal(potions, Globals.game_party.item_number(Globals.data_items[0]));
            Assert.Equal(gold, Globals.game_party.gold);
            Assert.True(Globals.game_switches[7]);
            Assert.Equal(42, Globals.game_variables[8]);
        }

        [Fact]
        public void ASaveThatCannotBeWrittenKeepsTheFilesOpenInsteadOfGoingBackAsSaved()
        {
            string slot = Path.Combine(FileTools.root, "Save01");
            // An empty file at the slot's folder path makes the folder creation in
            // FileTools.CreateFile fail, so the save cannot be written.
            File.WriteAllText(slot, "");                          // a file where the slot's folder goes
            try
            {
                NewGame(true);
                host.Frames(2);
                Globals.scene.paused = true;
                Scene_Base.window_pausemenu.index = 1;
                GameHost.Accept();
                Assert.IsType<Scene_File>(Globals.scene);
                GameHost.Accept();

                // The failed save leaves the save screen open instead of going back to the map.
                Assert.IsType<Scene_File>(Globals.scene);
            }
            finally
            {
                // The blocking file is deleted here, because Dispose removes only folders.
                File.Delete(slot);
            }
        }

        [Fact]
        public void ASaveThatFailsPartWayKeepsTheSaveItWasToReplace()
        {
            NewGame(true);
            // A first save fills slot 0, and its files are what the failed save must leave in
            // place.
            Scene_File.save(Scene_File.make_filename(0));
            Game_SelfSwitches self_switches = Globals.game_self_switches;
            Globals.game_self_switches = null;                   // its file cannot be written
            try
            {
                Globals.scene.paused = true;
                Scene_Base.window_pausemenu.index = 1;
                GameHost.Accept();
                GameHost.Accept();
                Assert.IsType<Scene_File>(Globals.scene);
            }
            finally
            {
                // The self switches are put back even if an assertion fails, so later tests get a
                // complete game.
                Globals.game_self_switches = self_switches;
            }

            // The map file of the earlier save is still there after the failed attempt.
            Assert.True(FileTools.FileExists("Save01/map.bin"));
        }

        [Fact]
        public void AMoveRouteForcedOverAnotherAndSavedGoesBackToTheOtherAfterContinue()
        {
            NewGame(true);
            MoveCommand wait = new MoveCommand() { code = 15, parameters = new object[] { 10 } };
            MoveCommand end = new MoveCommand();
            wait.ReverseDigest();
            end.ReverseDigest();
            MoveRoute route = new MoveRoute() { repeat = false, list = new[] { wait, end } };
            Globals.game_player.force_move_route(route);
            // The same route is forced a second time over the first, so the player has a forced
            // route on top of a forced route when the game is saved.
            Globals.game_player.force_move_route(route);
            Scene_File.save(Scene_File.make_filename(0));

            Globals.scene.command_to_title();
            GameHost.Accept();
            GameHost.Accept();
            // After Continue, the frames run until the loaded player is no longer forced, and the
            // route it goes back to must not be null.
            host.RunUntil(() => Globals.scene is Scene_Map && !Globals.game_player.move_route_forcing);

            Assert.IsType<Scene_Map>(Globals.scene);
            Assert.NotNull(Globals.game_player.move_route);
        }

        [Fact]
        public void NewGameUnpaidIsATrialGameSavedByTheEventToATrialSlotAndPaidToASaveSlot()
        {
            foreach (bool paid in new[] { false, true })
            {
                NewGame(paid);
                Assert.Equal(!paid, Globals.game_switches.is_trial);
                Globals.game_map.interpreter.setup(new[] { new EventCommand() { code = 352, parameters = new object[0] }, new EventCommand() });
                host.RunUntil(() => Globals.scene is Scene_File);
                GameHost.Accept();
                // A trial game saves into the TrialSave01 folder, and a paid game saves into
                // Save01; the other folder stays empty.
                Assert.Equal(!paid, FileTools.FileExists("TrialSave01/base.bin"));
                Assert.Equal(paid, FileTools.FileExists("Save01/base.bin"));
                // The folder is deleted on each pass, so the next pass checks only its own save.
                FileTools.DeleteDirectory(paid ? "Save01" : "TrialSave01");
            }
        }

        [Fact]
        public void AnEmptySlotCannotBeLoaded()
        {
            NewGame(true);
            // Only slot 0 holds a save, so the second slot, one step down, is empty.
            Scene_File.save(Scene_File.make_filename(0));
            Globals.game_party.gain_gold(10);
            Globals.scene.call_scene(new Scene_File(false, FromScene.Title));
            Scene_File files = (Scene_File)Globals.scene;
            Assert.Equal(0, files.selected_window_index);
            files.cursor_down(true);
            GameHost.Accept();
            host.Frames(2);

            Assert.Same(files, Globals.scene);
            // Accepting on the empty slot leaves the file screen open and does not replace the
            // party, so the 10 gold gained after saving is still there.
            Assert.Equal(10, Globals.game_party.gold);
        }

        [Fact]
        public void LoadingOpensOnTheSlotWithTheLatestTimeStamp()
        {
            NewGame(true);
            long[] ticks = { 300, 900, 600 };
            for (int i = 0; i < ticks.Length; i++)
            {
                // Each save record sets only the fields the file screen lists, and ticks is the
                // timestamp compared when choosing a slot.
                FileTools.writeToFile(Scene_File.make_filename(i) + "base.bin", new SaveDataBase()
                {
                    names = new List<string>(), indxs = new List<int>(), lvls = new List<int>(), ticks = ticks[i],
                });
            }
            Globals.scene.call_scene(new Scene_File(false, FromScene.Title));
            // Of the ticks 300, 900 and 600, the largest is in slot 1, so the cursor opens there.
            Assert.Equal(1, ((Scene_File)Globals.scene).selected_window_index);
        }

        [Fact]
        public void SaveThatAppearsWhileExtraIsOpenIsOfferedByContinueWhenTheTitleIsBack()
        {
            Globals.clear_stack();
            Globals.scene_stack_push(new Scene_Title(false, false));
            Window_Command commands = Globals.scene.all_windows.OfType<Window_Command>().First(w => w != Scene_Base.window_pausemenu);
            // Without a save, Continue at index 1 starts disabled.
            Assert.False(commands.enabledChoices[1]);
            commands.index = 3;
            GameHost.Accept();
            Assert.IsType<Scene_Extra>(Globals.scene);

            FileTools.writeToFile(Scene_File.make_filename(0) + "base.bin", new SaveDataBase()
            {
                names = new List<string>(), indxs = new List<int>(), lvls = new List<int>(), ticks = 300,
            });
            // Popping Extra goes back to the same title instance, so commands still refers to its
            // command window.
            Globals.scene_stack_pop_last();   // back from Extra
            Assert.IsType<Scene_Title>(Globals.scene);
            commands.index = 1;
            GameHost.Accept();

            // Continue now opens the file screen, so the title rechecked for saves when it came
            // back.
            Assert.IsType<Scene_File>(Globals.scene);
        }
    }
}
