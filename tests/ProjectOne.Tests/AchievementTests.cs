// AchievementTests: achievements earned in play (Globals.game_achieves, Globals.AchiProvider over the Steam stand-in):
// an event's achievement on the map of a new game in the real Game1 under Xvfb, then the provider's rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using RPG;
using Steamworks;
using Xunit;

namespace ProjectOne.Tests
{
    [Collection("Game")]
    public class AchievementTests
    {
        /// <summary>
        /// Asking for the GameHost puts the shared running game in place first; nothing else is
        /// needed from it.
        /// </summary>
        public AchievementTests(GameHost host)
        {
        }

        [Fact]
        public void AnEventsAchievementIsAwardedOnceWithOnePopupAndPassedToSteam()
        {
            // A new provider, so this test does not use one an earlier test left in Globals.
            Globals.AchiProvider = new AchievementProvider();
            Globals.clear_stack();
            Globals.scene_stack_push(new Scene_Title(false, false));
            GameHost.Accept();   // New Game
            GameHost.Accept();   // the difficulty
            Scene_Map map = Assert.IsType<Scene_Map>(Globals.scene);
            Window_AchiMessage popup = map.all_windows.OfType<Window_AchiMessage>().Single();
            // Cleared after the new game has started, so only what the event passes on is counted.
            SteamUserStats.Achievements.Clear();

            // the quest giver's last page, talked to twice
            EventCommand[] unlock =
            {
                new EventCommand() { code = 355, indent = 0, parameters = new object[] { "#XNA achievement_unlock 31" } },
                new EventCommand() { code = 0, indent = 0, parameters = new object[0] },
            };
            // Counts frames where the popup turns visible. A popup that stays up over many frames
            // counts once, so a second popup would show as 2.
            int shown = 0;
            // The same event runs twice. The second run must raise no popup and add no step.
            for (int talk = 0; talk < 2; talk++)
            {
                Globals.game_map.interpreter.setup(unlock);
                // 200 frames per talk leave room for the event to finish and for the popup to
                // appear.
                for (int frame = 0; frame < 200; frame++)
                {
                    bool was_visible = popup.visible;
                    Globals.Update();        // a frame's update, as Game1 runs it (it skips frames while its window is not active)
                    if (popup.visible && !was_visible)
                        shown++;
                }
            }

            Assert.Equal(1, shown);
            // Still 1 after two talks: the second unlock added nothing.
            Assert.Equal(1, Globals.game_achieves[31].steps);
            Assert.True(SteamUserStats.Achievements["CgkI5PO5-MgNEAIQMQ"]);
        }
    }

    /// <summary>The provider's rules, without the device.</summary>
    public class AchievementRulesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own provider and the
        /// fresh game_achieves set in the constructor.
        /// </summary>
        private readonly AchievementProvider provider = new AchievementProvider();

        public AchievementRulesTests()
        {
            Globals.game_achieves = new Game_Achievements();
            SteamUserStats.Achievements.Clear();
        }

        [Fact]
        public void AnAchievementAlreadyEarnedIsNotAwardedAgain()
        {
            // Globals.game_sidequests is shared with other tests; the finally puts the list back.
            List<Game_Sidequest> sidequests = Globals.game_sidequests;
            try
            {
                // 13 "Free rewards!": four one-star sidequests completed
                Globals.game_sidequests = Enumerable.Range(0, 4).Select(i => new Game_Sidequest() { completed = true }).ToList();
                provider.check_achi(AchievementContext.SidequestStateChanged);
                Assert.True(SteamUserStats.Achievements["CgkI5PO5-MgNEAIQDQ"]);

                // Emptied so the second check shows whether anything is passed on again.
                SteamUserStats.Achievements.Clear();
                Globals.game_sidequests.Add(new Game_Sidequest() { completed = true });
                provider.check_achi(AchievementContext.SidequestStateChanged);
                Assert.Empty(SteamUserStats.Achievements);
                // With five sidequests completed, steps stays at 4: an earned achievement is left
                // as it was.
                Assert.Equal(4, Globals.game_achieves[13].steps);
            }
            finally
            {
                Globals.game_sidequests = sidequests;
            }
        }

        [Fact]
        public void SyncWalksAllAchievementsAndPassesTheEarnedOnes()
        {
            Globals.game_achieves[3].steps = 1;      // the first ones
            // 2 of 4 is not earned, so this one must not be passed on.
            Globals.game_achieves[13].steps = 2;     // on its way: 2 of 4
            Globals.game_achieves[44].steps = 180;   // the last one

            provider.syncronize();
            // syncronize works in the background; this polls for up to 200 × 50 ms = 10 s.
            for (int i = 0; i < 200 && provider.syncronizing; i++)
                Thread.Sleep(50);

            Assert.False(provider.syncronizing);
            // Sorted ordinally, so the check does not depend on dictionary order. Only the two
            // earned achievements appear.
            Assert.Equal(new[] { "CgkI5PO5-MgNEAIQAw", "CgkI5PO5-MgNEAIQLA" }, SteamUserStats.Achievements.Keys.OrderBy(k => k, StringComparer.Ordinal));
        }
    }
}
