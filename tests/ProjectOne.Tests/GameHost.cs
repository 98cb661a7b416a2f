using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    /// <summary>
    /// One real Game1 for the tests that need the graphics device (run under Xvfb, see README), started as
    /// Program.Main starts it: FileTools in a folder of its own, the preferences, Game1's frames through
    /// Scene_Pre_Loading and Scene_Loading to the title.
    /// </summary>
    public class GameHost : IDisposable
    {
        public Game1 game;
        /// <summary>The first title that the start reached.</summary>
        internal Scene_Title title;
        private string root;

        public GameHost()
        {
            // From here on, relative paths resolve against the test output folder, where the built
            // content is.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // Each host gets a new folder, so saves and preferences from other runs never reach
            // it; Dispose deletes the folder.
            FileTools.Init("ProjectOne.Tests-" + Guid.NewGuid());
            root = FileTools.root;
            Preferences.Load();
            // This is set after Load, so it overrides whatever the preferences file held.
            Preferences.instance.favored_language = 1;
            game = new Game1();
            // Game1's own frames carry the start through the loading scenes. If 600 frames pass
            // without reaching the title, title is left null.
            RunUntil(() => Globals.scene is Scene_Title);
            title = Globals.scene as Scene_Title;
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                game.RunOneFrame();
        }

        public void RunUntil(Func<bool> done)
        {
            // The 600-frame cap keeps a condition that never holds from hanging the run. Callers
            // that need the condition must check done() themselves afterwards.
            for (int i = 0; i < 600 && !done(); i++)
                game.RunOneFrame();
        }

        /// <summary>The accept key for one update of the top scene.</summary>
        public static void Accept()
        {
            // The flag is set only around this one Update, so no later frame sees the key again.
            Globals.Input.delayedAccept = true;
            Globals.scene.Update();
            Globals.Input.delayedAccept = false;
        }

        /// <summary>A key held for one frame, as SDL hands it to MonoGame's keyboard, then let go for one frame.</summary>
        public void Press(Keys key)
        {
            // MonoGame's private static key list is written through reflection. The frame after
            // the release lets a later press of the same key count as new.
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            keys.Add(key);
            Frames(1);
            keys.Remove(key);
            Frames(1);
        }

        /// <summary>New Game on a new title, the difficulty accepted: the map of the new game, its wait over.</summary>
        internal Scene_Map NewGame()
        {
            Globals.clear_stack();
            Globals.scene_stack_push(new Scene_Title(false, false));
            Accept();
            Assert.IsType<Scene_Difficulty>(Globals.scene);
            Accept();
            Scene_Map map = Assert.IsType<Scene_Map>(Globals.scene);
            // The new map starts out waiting, and tests act on it only once that wait is over.
            RunUntil(() => !Globals.Graphics.waiting);
            return map;
        }

        public void Dispose()
        {
            Globals.clear_stack();
            game.Dispose();
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }
    }

    /// <summary>
    /// Every class in the "Game" collection shares this one host, and xunit runs a collection's
    /// classes one after another.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHost>
    {
    }
}
