// MapTests: the map (Scene_Map) of a new game, run in the real Game1 under Xvfb over the built content:
// the new game from the title and the difficulty, a step, and the interpreter rules the map's events rest on.
using System;
using System.IO;
using System.Linq;
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    /// <summary>
    /// Every test here starts with host.NewGame, which clears the scene stack and goes from a new
    /// title through the difficulty to the map.
    /// </summary>
    [Collection("Game")]
    public class MapTests
    {
        private readonly GameHost host;

        public MapTests(GameHost host)
        {
            this.host = host;
        }

        private static EventCommand Command(int code, int indent, params object[] parameters)
        {
            return new EventCommand() { code = code, indent = indent, parameters = parameters };
        }

        private static void Accept()
        {
            GameHost.Accept();
        }

        private void Frames(int n)
        {
            host.Frames(n);
        }

        private Scene_Map NewGame()
        {
            return host.NewGame();
        }

        /// <summary>
        /// host.RunUntil gives up silently after 600 frames; the assert turns such a timeout into a
        /// failure.
        /// </summary>
        private void RunUntil(Func<bool> done)
        {
            host.RunUntil(done);
            Assert.True(done());
        }

        private void Run(params EventCommand[] list)
        {
            // Appends the Command(0, 0) that ends a list, then lets frames run until the map's
            // interpreter has finished it.
            Globals.game_map.interpreter.setup(list.Concat(new[] { Command(0, 0) }).ToArray());
            RunUntil(() => !Globals.game_map.interpreter.running());
        }

        /// <summary>Runs the event of the map with that name up to its message: the message's lines, then closes it.</summary>
        private string Says(string name)
        {
            // Single throws if no event or more than one has that name, so each name used must be
            // unique on the current map.
            Game_Event ev = Globals.game_map.events.Values.Single(e => e.eve.name == name);
            Globals.game_map.interpreter.setup(ev.list, ev.id);
            Window_Message window = Globals.scene.all_windows.OfType<Window_Message>().Single();
            // A paused window with no wait count left is showing its whole text and waiting for
            // the accept key; the texts are read only then.
            RunUntil(() => window.pause && window.wait_count == 0);
            string said = string.Join(" ", Globals.game_message.texts).Trim();
            Accept();
            // After the message is closed, the rest of the event still runs before the next Says
            // may set up the interpreter again.
            RunUntil(() => !Globals.game_map.interpreter.running());
            return said;
        }

        [Fact]
        public void NewGameStandsOnTheStartAndStepsOneTileWherePassableButNotIntoAWall()
        {
            NewGame();
            Game_Player player = Globals.game_player;
            Assert.Equal(Globals.data_system.start_map_id, Globals.game_map.map_id);
            Assert.Equal(Globals.data_system.start_x, player.x);
            Assert.Equal(Globals.data_system.start_y, player.y);

            // move_down changes y at once, while the step's animation goes on; y is still start_y
            // + 1 once moving is over.
            player.move_down();
            Assert.Equal(Globals.data_system.start_y + 1, player.y);
            RunUntil(() => !player.moving);
            Assert.Equal(Globals.data_system.start_y + 1, player.y);

            // Finds the first row whose column 1 is passable and checks that column 0 there is a
            // wall. Moving left from (1, y) must then leave the player in place after 10 frames.
            // First throws if no such row exists.
            int y = Enumerable.Range(0, Globals.game_map.height).First(j => Globals.game_map.passable(1, j));
            Assert.False(Globals.game_map.passable(0, y));
            player.moveto(1, y);
            player.move_left();
            Frames(10);
            Assert.Equal(1, player.x);
            Assert.Equal(y, player.y);
        }

        [Fact]
        public void AnExtraFollowerSetByAnEventWalksBehindAPartyOfThree()
        {
            NewGame();
            int[] party = Globals.game_party.actors.ToArray();
            Run(Command(122, 0, 101, 101, 0, 0, 1));              // variable 101: the extra follower, actor 1
            Frames(2);

            // The followers are the second and third members of the party, then actor 1 taken from
            // variable 101.
            Assert.Equal(new[] { party[1], party[2], 1 }, Globals.game_party.followers.Select(follower => follower.actor));
        }

        [Fact]
        public void MessageWithAChoiceRunsTheBranchOfTheChoiceMade()
        {
            NewGame();
            // The message asks a two-way choice. The first choice's block turns on switch 11 and
            // the second's turns on switch 12, so picking the second must leave 11 off and 12 on.
            Globals.game_map.interpreter.setup(new[]
            {
                Command(101, 0, "", 0, 0, 2),
                Command(401, 0, "Do you like it here?"),
                Command(102, 0, new[] { "Yes", "No" }, 2),
                Command(402, 0, 0, "Yes"),
                Command(121, 1, 11, 11, 0),
                Command(0, 1),
                Command(402, 0, 1, "No"),
                Command(121, 1, 12, 12, 0),
                Command(0, 1),
                Command(404, 0),
                Command(0, 0),
            });
            Window_Message window = Globals.scene.all_windows.OfType<Window_Message>().Single();
            // The window turns active when the choice takes input; waiting also for wait_count 0
            // keeps the Accept from landing while text is still being shown.
            RunUntil(() => window.active && window.wait_count == 0);
            Assert.True(Globals.game_message.visible);
            window.index = 1;
            Accept();
            RunUntil(() => !Globals.game_map.interpreter.running());

            Assert.False(Globals.game_switches[11]);
            Assert.True(Globals.game_switches[12]);
        }

        [Fact]
        public void NumberInputStoresTheNumberEnteredInItsVariable()
        {
            NewGame();
            // The number window opens with the current value of variable 5, so presetting 3 checks
            // that; 42 typed in then replaces it.
            Globals.game_variables[5] = 3;
            Globals.game_map.interpreter.setup(new[]
            {
                Command(101, 0, "", 0, 0, 2),
                Command(401, 0, "How many?"),
                Command(103, 0, 5, 2),
                Command(0, 0),
            });
            Window_Message window = Globals.scene.all_windows.OfType<Window_Message>().Single();
            Window_NumberInput number = Globals.scene.all_windows.OfType<Window_NumberInput>().Single();
            RunUntil(() => number.active && window.wait_count == 0);
            Assert.True(number.visible);
            Assert.Equal(3, number.number);
            number.number = 42;
            Accept();
            RunUntil(() => !Globals.game_map.interpreter.running());

            Assert.Equal(42, Globals.game_variables[5]);
            Assert.False(number.visible);
        }

        [Fact]
        public void ItemAndGoldAreGivenOnTheMap()
        {
            NewGame();
            Item potion = Globals.data_items[0];
            int gold = Globals.game_party.gold;
            int potions = Globals.game_party.item_number(potion);

            // Gives two potions and 100 gold. Both counts are read before, so the asserts hold
            // whatever the new game started with.
            Run(Command(126, 0, potion.id, 0, 0, 2), Command(125, 0, 0, 0, 100));
            Frames(5);

            Assert.Equal(potions + 2, Globals.game_party.item_number(potion));
            Assert.Equal(gold + 100, Globals.game_party.gold);
        }

        [Fact]
        public void SidequestOfItsDictionaryIsDoneByItsKillsAndOpensItsNextLevel()
        {
            NewGame();
            Game_Sidequest hunt = Globals.game_sidequests[0];
            Game_Sidequest next = Globals.game_sidequests[1];
            Assert.True(hunt.isEnabled);
            Assert.False(next.isEnabled);

            // The first sidequest needs two Slime kills: one kill gives a completion of 0.5, the
            // second 1.
            Globals.game_party.unlocks.add_kills("Slime");
            Assert.Equal(0.5f, hunt.getCompletion());
            Globals.game_party.unlocks.add_kills("Slime");
            Assert.Equal(1f, hunt.getCompletion());

            // Completing the level enables the second sidequest and raises the completed count to
            // 1.
            Globals.game_party.unlocks.complete_quest_level(hunt);
            Assert.True(next.isEnabled);
            Assert.Equal(1, Globals.completed_sidequests);
        }

        [Fact]
        public void VillageEventsTakeTheHardBranchWhenVariable66IsOneAndTheTrialBranchWhenSwitch400IsOn()
        {
            NewGame();
            // Variable 66 at 1 and switch 400 on are both set before the events run, so each
            // expected line comes from the branch those values choose.
            Globals.game_variables[66] = 1;
            Globals.game_switches[400] = true;

            Assert.Equal("The monsters will show you no mercy. Take care!", Says("Veteran"));
            Assert.Equal("The way on is for the full game.", Says("Road guard"));
        }

        [Fact]
        public void TransferTakesThePlayerToTheOtherMapAndBack()
        {
            NewGame();
            int start = Globals.game_map.map_id;
            // Goes to map 2 when the game starts on map 1, and to map 1 otherwise, so the transfer
            // always changes maps.
            int other = start == 1 ? 2 : 1;

            Run(Command(201, 0, 0, other, 3, 4, 2));
            // Run returns once the interpreter is done, but the player's transfer flag may still
            // be set; the map has only changed once it clears.
            RunUntil(() => !Globals.game_player.transfer);
            Assert.Equal(other, Globals.game_map.map_id);
            Assert.Equal(3, Globals.game_player.x);
            Assert.Equal(4, Globals.game_player.y);

            Run(Command(201, 0, 0, start, 5, 6, 8));
            RunUntil(() => !Globals.game_player.transfer);
            Assert.Equal(start, Globals.game_map.map_id);
            Assert.Equal(5, Globals.game_player.x);
            Assert.Equal(6, Globals.game_player.y);
            Assert.IsType<Scene_Map>(Globals.scene);
        }

        [Fact]
        public void BackToTitleFromThePauseMenuOfTheMapShowsTheTitle()
        {
            NewGame();
            // The pause key, held one frame and let go, opens the map's pause menu before its
            // index is set.
            host.Press(ProjectOne.Command.PAUSE.keys[0]);
            Scene_Base.window_pausemenu.index = 3;   // Back to title
            Accept();

            Assert.IsType<Scene_Title>(Globals.scene);
            // The pause menu is static on Scene_Base; clearing it keeps this map's menu from being
            // found by the next test in the collection.
            Scene_Base.window_pausemenu = null;
        }
    }
}
