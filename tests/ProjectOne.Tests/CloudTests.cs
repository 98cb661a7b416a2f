// Cloud saves: export and import through SkydriveClient against the local SkyDrive replacement
// (stubs/SkydriveService), started here in-process on a free port of 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;
using SkydriveSupport;
using Steamworks;
using Xunit;

namespace ProjectOne.Tests
{
    /// <summary>
    /// Shares the Game collection, so these tests do not run alongside the other game tests.
    /// </summary>
    [Collection("Game")]
    public class CloudTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance, holding the fake drive and the device roots; Dispose
        /// deletes it.
        /// </summary>
        private readonly string temp = Path.Combine(Path.GetTempPath(), "cloudtests-" + Guid.NewGuid().ToString("N"));
        private readonly string drive;
        private readonly string url;
        private readonly SkydriveService.Service service;
        /// <summary>
        /// The save root is taken before any test moves it, so Dispose can restore it.
        /// </summary>
        private readonly string oldRoot = FileTools.root;

        public CloudTests(GameHost host)
        {
            // Port 0 asks the system for a free port; the listener is stopped so the service can
            // bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            url = "http://127.0.0.1:" + port + "/";
            drive = Path.Combine(temp, "drive");
            service = SkydriveService.Service.Start(url, drive);
            // Both endpoints point at the local service set up above.
            Environment.SetEnvironmentVariable("SKYDRIVE_API_URL", url + "v5.0/");
            Environment.SetEnvironmentVariable("SKYDRIVE_AUTH_URL", url);
            SkydriveConstants.client = new SkydriveClient();
            // A token valid for an hour, so calls run without asking for a sign-in.
            SkydriveConstants.access_token = "token";
            SkydriveConstants.access_token_expiry = DateTime.Now.AddHours(1);
        }

        /// <summary>
        /// Stops the service and undoes every global setting above, so later tests see the game's
        /// normal cloud setup.
        /// </summary>
        public void Dispose()
        {
            service.Stop();
            FileTools.root = oldRoot;
            SkydriveConstants.access_token = null;
            Environment.SetEnvironmentVariable("SKYDRIVE_API_URL", null);
            Environment.SetEnvironmentVariable("SKYDRIVE_AUTH_URL", null);
            Directory.Delete(temp, true);
        }

        /// <summary>
        /// Maps each file's path, relative to the folder, to its bytes in Base64; sorted keys let
        /// two folders compare as equal dictionaries.
        /// </summary>
        private static SortedDictionary<string, string> FilesUnder(string folder)
        {
            SortedDictionary<string, string> files = new SortedDictionary<string, string>();
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                files[Path.GetRelativePath(folder, file)] = Convert.ToBase64String(File.ReadAllBytes(file));
            return files;
        }

        /// <summary>
        /// The callback records any exception and signals; the test fails if it is not called
        /// within 10 seconds or reports an error.
        /// </summary>
        private static void Wait(Action<Action<Exception>> call)
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            Exception error = null;
            call(e => { error = e; done.Set(); });
            Assert.True(done.Wait(10000));
            Assert.Null(error);
        }

        [Fact]
        public void ExportedSavesComeBackWhenImportedIntoAnEmptySaveFolder()
        {
            FileTools.root = Path.Combine(temp, "device1");
            FileTools.writeTextToFile(Scene_File.make_filename(0) + "base.bin", "slot one");
            FileTools.writeTextToFile(Scene_File.make_filename(0) + "party.bin", "Johnny Francis");
            FileTools.writeTextToFile(Scene_File.make_filename(2) + "base.bin", "slot three");
            // The expected contents are taken before the export, to compare with what the import
            // writes.
            SortedDictionary<string, string> saved = FilesUnder(FileTools.root);

            Wait(done => Scene_PickFile.export_saves("me/skydrive", Scene_PickFile.save_folders(), done));

            // A second, empty root, so everything found after the import comes from the archive.
            FileTools.root = Path.Combine(temp, "device2");
            Directory.CreateDirectory(FileTools.root);
            AutoResetEvent listed = new AutoResetEvent(false);
            // The listing runs in the background and signals listed when the folder's files are
            // known.
            SkydriveConstants.client.setCurrentFolder("me/skydrive", listed);
            Assert.True(listed.WaitOne(10000));
            // Single fails unless the export left exactly one file in the drive folder.
            Dictionary<string, object> archive = SkydriveConstants.client.currentFolderFiles.Single();
            Assert.EndsWith(".ded", archive["name"] as string);

            Wait(done => Scene_PickFile.import_saves(archive["id"] as string, done));

            Assert.Equal(saved, FilesUnder(FileTools.root));
        }

        [Fact]
        public void OnlyDedArchivesAndFoldersAreOfferedForImport()
        {
            // One folder and three files; only the folder and the .ded file should be listed, the
            // folder first.
            Directory.CreateDirectory(Path.Combine(drive, "Old saves"));
            File.WriteAllText(Path.Combine(drive, "DeD_saves.ded"), "archive");
            File.WriteAllText(Path.Combine(drive, "notes.txt"), "notes");
            File.WriteAllText(Path.Combine(drive, "DeD_saves.zip"), "zip");

            Window_PickFile picker = new Window_PickFile();
            picker.help_window = new Window_Help();
            picker.progressBar = new ProgressBar();
            picker.intent = "files";
            picker.NavigateTo(null, "me/skydrive");
            // Polls up to 100 times 100 ms, 10 seconds, for the background listing to end.
            for (int i = 0; i < 100 && picker.is_working; i++)
                Thread.Sleep(100);

            Assert.False(picker.is_working);
            Assert.Equal(new[] { "Old saves", "DeD_saves.ded" }, picker.commands);
        }

        [Fact]
        public void ExpiredTokenAsksToLogInAgainAndTheSignInHandsOutANewOne()
        {
            // One second past its expiry, so must_log_in reports a sign-in is needed.
            SkydriveConstants.access_token_expiry = DateTime.Now.AddSeconds(-1);
            Assert.True(Scene_PickFile.must_log_in());

            // With the overlay on, opening the sign-in page records it in LastOverlay and queues
            // the overlay's open and close results; finally turns it off again.
            SteamUtils.OverlayEnabled = true;
            try
            {
                ManualResetEventSlim loggedIn = new ManualResetEventSlim();
                Exception error = null;
                // Subscribed before Login, so the completion is not missed.
                SkydriveConstants.client.LoginCompleted += (sender, e) => { error = e.Error; loggedIn.Set(); };
                SkydriveConstants.client.Login(state => { });
                Assert.StartsWith(url + "oauth20_authorize.srf", SteamFriends.LastOverlay);
                SteamAPI.RunCallbacks();         // the sign-in page closes: the game asks for the code, then the token
                Assert.True(loggedIn.Wait(10000));
                Assert.Null(error);
            }
            finally
            {
                SteamUtils.OverlayEnabled = false;
            }

            // The sign-in replaced the token set in the constructor with a new one that has not
            // expired.
            Assert.NotEqual("token", SkydriveConstants.access_token);
            Assert.False(Scene_PickFile.must_log_in());
        }
    }
}
