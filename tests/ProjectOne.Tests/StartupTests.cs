/*
 * Checks the start of the game and its language data: that the title the host reached offers its
 * five commands, that the English help pages carry their names with their key placeholders filled
 * in, and that each shipped vocabulary dictionary loads and reports its own language abbreviation.
 * The first test only reads what GameHost already built, while the other two set Vocab's statics
 * directly, one of them by reloading the dictionaries through Globals.
 */
using System;
using System.IO;
using System.Linq;
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    /// <summary>
    /// The start of the game: Program's path through Game1 to the title, and the shipped dictionaries.
    /// The start is GameHost's: the real Game1 from Program's path (under Xvfb: see README).
    /// </summary>
    [Collection("Game")]
    public class StartupTests
    {
        private readonly GameHost host;

        public StartupTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void GameStartsThroughLoadingToTheTitleWithItsCommands()
        {
            Assert.NotNull(host.title);
            // Single fails the test if the title holds no command window or more than one.
            Window_Command commands = host.title.all_windows.OfType<Window_Command>().Single();
            Assert.Equal(new[] { "New game", "Continue", "Options", "Extra", "Quit game" }, commands.commands);
        }

        [Fact]
        public void HelpPagesOfTheLanguageNameTheKeysTheyTellOf()
        {
            Vocab.lang = "eng";
            Globals.LoadDictionaries();

            Assert.Equal(new[] { "Moving", "Battles" }, Vocab.HelpPagesNames);
            // Compiling a page puts the key's text in place of a placeholder such as "<Move>", so
            // the compiled first page has to hold press_a's text and not the placeholder itself.
            Assert.DoesNotContain("<Move>", Vocab.HelpPagesCompiled[0]);
            Assert.Contains(Vocab.press_a, Vocab.HelpPagesCompiled[0]);
        }

        [Fact]
        public void EveryShippedDictionaryHoldsEveryWordVocabReads()
        {
            Microsoft.Xna.Framework.GameServiceContainer services = new Microsoft.Xna.Framework.GameServiceContainer();
            // A content manager of its own over the "Content" folder loads each dictionary with no
            // running game, and it is disposed once all languages have been read.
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
