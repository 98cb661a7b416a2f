/*
 * Round-trips the preferences through FileTools in a new folder. Load there returns false yet
 * leaves an instance to fill in. Several fields, the mute flag and an ignored message are then set
 * and saved. The instance is cleared so Load must read them from the file, and the folder is
 * deleted at the end.
 */
using System;
using System.IO;
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    public class PreferencesTests
    {
        [Fact]
        public void PreferencesSavedThroughFileToolsAreLoadedAgain()
        {
            FileTools.Init("ProjectOne.Tests-" + Guid.NewGuid());
            Assert.False(Preferences.Load());
            Preferences.instance.fullscreen = true;
            Preferences.instance.resolution = 3;
            Preferences.instance.favored_language = 2;
            Preferences.IsMuted = true;
            Preferences.ignore_message("news-1", new DateTime(2030, 1, 2));

            Assert.Equal("Preferences saved successfully", Preferences.Save());
            Preferences.instance = null;

            Assert.True(Preferences.Load());
            Assert.True(Preferences.instance.fullscreen);
            Assert.Equal(3, Preferences.instance.resolution);
            Assert.Equal(2, Preferences.instance.favored_language);
            Assert.True(Preferences.IsMuted);
            Assert.True(Preferences.is_ignore_message("news-1"));
            Directory.Delete(FileTools.root, true);
        }
    }
}
