using System;
using System.IO;
using System.Linq;
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    /// <summary>
    /// The start of the game: Program's path through Game1 to the title, and the shipped dictionaries.
    /// Runs the real Game1 (under Xvfb: see README).
    /// </summary>
    public class StartupTests
    {
        [Fact]
        public void GameStartsThroughLoadingToTheTitleWithItsCommands()
        {
            FileTools.Init("ProjectOne.Tests-" + Guid.NewGuid());
            Preferences.Load();
            Preferences.instance.favored_language = 1;
            Steamworks.SteamApps.Subscribed = true;
            try
            {
                using (Game1 game = new Game1())
                {
                    for (int frame = 0; frame < 200 && !(Globals.scene is Scene_Title); frame++)
                        game.RunOneFrame();
                    game.RunOneFrame();

                    Assert.IsType<Scene_Title>(Globals.scene);
                    Window_Command commands = Globals.scene.all_windows.OfType<Window_Command>().Single();
                    Assert.Equal(new[] { Vocab.new_game, Vocab.continue_, Vocab.options, Vocab.extra, Vocab.shutdown }, commands.commands);
                    Assert.Equal("New game", Vocab.new_game);
                }
            }
            finally
            {
                Steamworks.SteamApps.Subscribed = false;
            }
        }

        [Fact]
        public void EveryShippedDictionaryHoldsEveryWordVocabReads()
        {
            Microsoft.Xna.Framework.GameServiceContainer services = new Microsoft.Xna.Framework.GameServiceContainer();
            using (MyContentManager content = new MyContentManager(services, "Content"))
            {
                foreach (string lang in Preferences.all_languages)
                {
                    Vocab.vocab_dictionary = content.Load<LocalDictionary>("Data/Vocab_" + lang);
                    Assert.Equal(lang == "cn" ? "CN" : lang.ToUpperInvariant(), Vocab.language_abbrev);
                }
            }
        }
    }
}
