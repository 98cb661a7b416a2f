// OptionsTests: an option changed in Scene_Options, opened from the title of the real Game1 under Xvfb, is in the
// preferences file and read back by Preferences.Load; then the rules of the key assignment the options rest on.
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    [Collection("Game")]
    public class OptionsTests
    {
        /// <summary>
        /// Taking the GameHost makes xUnit create the collection fixture, and so start Game1,
        /// before these tests run.
        /// </summary>
        public OptionsTests(GameHost host)
        {
        }

        [Fact]
        public void SoundTurnedOffInTheOptionsOfTheTitleIsKeptInThePreferencesFile()
        {
            try
            {
                Globals.clear_stack();
                Globals.scene_stack_push(new Scene_Title(false, false));
                // The title's third command opens the options.
                Globals.scene.all_windows.OfType<Window_Command>().First(w => w.commands.Contains(Vocab.options)).index = 2;
                GameHost.Accept();
                Assert.IsType<Scene_Options>(Globals.scene);

                Assert.False(Preferences.IsMuted);
                // The == compares array references, so this finds the window built on
                // Vocab.options_names itself. Accepting its SOUND entry mutes and writes
                // Options.rvdata.
                Globals.scene.all_windows.OfType<Window_Command>().Single(w => w.commands == Vocab.options_names).index = Scene_Options.SOUND;
                GameHost.Accept();

                Assert.True(FileTools.FileExists("Options.rvdata"));
                // Clearing the instance forces Load to read the file back, so the mute that
                // follows comes from the disk.
                Preferences.instance = null;
                Assert.True(Preferences.Load());
                Assert.True(Preferences.IsMuted);
            }
            finally
            {
                // Unmuting and clearing the stack in finally leaves the shared Game1 as the next
                // test expects, even if an assert failed.
                Preferences.IsMuted = false;
                Globals.clear_stack();
            }
        }

        [Fact]
        public void KeyThatAnotherCommandHasIsSwappedWithIt()
        {
            // A new FileTools root gives a folder with no preferences file, so Load starts from
            // the default keys.
            FileTools.Init("ProjectOne.Tests-" + Guid.NewGuid());
            Preferences.Load();

            // X belonged to BACK/MENU. Assigning it to RUN gives BACK/MENU the key A in exchange,
            // so no key is held by two commands. The Distinct count checks that.
            Scene_Options.assign_key("RUN", Keys.X);

            Assert.Equal(Keys.X, Preferences.instance.KKeys["RUN"]);
            Assert.Equal(Keys.A, Preferences.instance.KKeys["BACK/MENU"]);
            Assert.Contains(Keys.X, Command.RUN.keys);
            Assert.DoesNotContain(Keys.X, Command.BACK.keys);
            Assert.Equal(Preferences.instance.KKeys.Count, Preferences.instance.KKeys.Values.Distinct().Count());
            Preferences.instance = null;
            // Loading again shows the swap was written to the file, not only kept in memory.
            Preferences.Load();
            Assert.Equal(Keys.A, Preferences.instance.KKeys["BACK/MENU"]);
            Directory.Delete(FileTools.root, true);
        }

        [Fact]
        public void RestoringTheDefaultKeysGivesEveryCommandItsDefaultKeyAgain()
        {
            FileTools.Init("ProjectOne.Tests-" + Guid.NewGuid());
            Preferences.Load();
            // Two keys are moved off their defaults, so the restore has something to undo, both in
            // the preferences and in the commands' key lists.
            Scene_Options.assign_key("ACCEPT", Keys.Enter);
            Scene_Options.assign_key("LEFT", Keys.J);

            Scene_Options.restore_defaults(false);

            Assert.Equal(AccountPreferences.DefaultKKeys, Preferences.instance.KKeys);
            Assert.Contains(Keys.Left, Command.LEFT.keys);
            Assert.DoesNotContain(Keys.J, Command.LEFT.keys);
            Preferences.instance = null;
            Preferences.Load();
            Assert.Equal(AccountPreferences.DefaultKKeys, Preferences.instance.KKeys);
            Directory.Delete(FileTools.root, true);
        }
    }
}
