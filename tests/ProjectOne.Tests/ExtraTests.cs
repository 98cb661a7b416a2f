// ExtraTests: the extras of the title (Scene_Extra) in GameHost's real Game1 under Xvfb over the built content:
// the promo gallery (Scene_Promo) opened from them.
using System;
using System.Linq;
using Xunit;

namespace ProjectOne.Tests
{
    /// <summary>
    /// The "Game" collection hands this class the shared GameHost, so it drives the one real Game1
    /// and runs in sequence with the other classes of the collection.
    /// </summary>
    [Collection("Game")]
    public class ExtraTests
    {
        private readonly GameHost host;

        public ExtraTests(GameHost host)
        {
            this.host = host;
        }

        [Fact]
        public void GalleryOfTheExtrasMovesToTheSecondPictureAndBackGoesToTheTitle()
        {
            Globals.clear_stack();
            Globals.scene_stack_push(new Scene_Title(false, false));
            // Picks the fourth command of the title's command window; Accept then runs one update
            // of the title with the accept key.
            Globals.scene.all_windows.OfType<Window_Command>().First(w => w.commands.Contains(Vocab.extra)).index = 3;
            GameHost.Accept();
            // Only the extras' command window lists the credits. The gallery's place is looked up
            // in its commands rather than fixed.
            Window_Command extras = Globals.scene.all_windows.OfType<Window_Command>().Single(w => w.commands.Contains(Vocab.credits));
            extras.index = Array.IndexOf(extras.commands, Vocab.gallery);
            GameHost.Accept();

            Scene_Promo promo = Assert.IsType<Scene_Promo>(Globals.scene);
            // The pause menu is a static of Scene_Base and sits among the scene's windows, so it
            // is left out to find the pictures' list.
            Window_Command pictures = promo.all_windows.OfType<Window_Command>().Single(w => w != Scene_Base.window_pausemenu);
            host.Frames(2);
            // RIGHT moves the list to the second picture and leaves it inactive; RunUntil then
            // waits, at most 600 frames, for it to take input again.
            host.Press(Command.RIGHT.keys[0]);
            Assert.Equal(1, pictures.index);
            Assert.False(pictures.active);
            host.RunUntil(() => pictures.active);
            Assert.True(pictures.active);
            Assert.Same(promo, Globals.scene);

            // BACK from the gallery returns to the title directly, without passing through the
            // extras.
            host.Press(Command.BACK.keys[0]);
            Assert.IsType<Scene_Title>(Globals.scene);
        }
    }
}
