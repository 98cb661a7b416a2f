/*
 * Exports the save folders to a cloud folder as one packed archive, or downloads an archive and
 * unpacks it over the saves. Update hands input to one step, checked in order: the Yes/No
 * confirmation, the open picker, or the export/import command list. No step gets input while busy
 * marks a pending login, upload or download. Callbacks posted to FrameContext, which is the
 * current SynchronizationContext between start and terminate, run at the top of each Update.
 * Export starts at SendFileToFolder, import at goToConfirmation followed by Yes, and both finish
 * in on_cloud_done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;
using SkydriveSupport;

namespace ProjectOne
{
    /// <summary>
    /// Cloud file management: export the saves to the cloud folder, import an archive back.
    /// The saves are packed by ZipTools into one .ded archive; the player picks the cloud folder
    /// (export) or the archive (import) in Window_PickFile, through SkydriveConstants.client.
    /// </summary>
    class Scene_PickFile : Scene_Base
    {
        /// <summary>
        /// Starting folder of every picker: open_picker navigates here first.
        /// </summary>
        const string ROOT = "me/skydrive";
        /// <summary>The archive as it is packed before the upload and kept after the download.</summary>
        internal const string ARCHIVE = "cloud.ded";

        private Window_Help help_window;
        private Window_Command command_window;
        private Window_Command confirm_window;
        /// <summary>
        /// Null while no picker is open, and Update uses that to pick the command step. It stays
        /// set, though inactive, while the confirmation is shown.
        /// </summary>
        private Window_PickFile picker;
        /// <summary>
        /// Set while a cloud call runs; Update then skips all input until a completion clears it.
        /// </summary>
        private bool busy;
        /// <summary>
        /// Holds callbacks posted from cloud completions until Update drains it.
        /// </summary>
        private FrameContext context = new FrameContext();
        /// <summary>
        /// The context that was current before start; terminate puts it back.
        /// </summary>
        private SynchronizationContext previous_context;

        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        public Scene_PickFile()
        {
            // The scene builds its windows and installs its context as soon as it is constructed.
            start();
        }

        public override void start()
        {
            // the cloud calls end on the game's thread, between frames (XNA's window loop did so)
            previous_context = SynchronizationContext.Current;
            // Installed before any cloud call starts, so completions that post to the current
            // context land in this queue.
            SynchronizationContext.SetSynchronizationContext(context);

            help_window = new Window_Help();
            help_window.set_text(Vocab.could_file_management);
            string[] commands = { Vocab.export_saved_games, Vocab.import_saved_games };
            command_window = new Window_Command(272, commands);
            command_window.center();
            confirm_window = new Window_Command(172, new string[] { Vocab.Yes, Vocab.No });
            confirm_window.center();
            confirm_window.z = 150;
            confirm_window.visible = false;
            confirm_window.active = false;
            post_start();
        }

        public override void post_start()
        {
            command_window.open();
        }

        public override void pre_terminate()
        {
            command_window.close();
        }

        public override void terminate()
        {
            // Restored so the queue this scene drains does not stay the current context after the
            // scene ends.
            SynchronizationContext.SetSynchronizationContext(previous_context);
            help_window.Dispose();
            command_window.Dispose();
            confirm_window.Dispose();
            base.terminate();
        }

        protected override void returnScene()
        {
            Globals.scene_stack_pop_last();
        }

        public override void Update()
        {
            base.Update();
            // Posted callbacks run before the busy check, so a completion that clears busy lets
            // input through in this same frame.
            context.run();
            help_window.Update();
            if (busy)
            {
                return;
            }
            // The confirmation is tested before the picker because the picker is still non-null,
            // only inactive, while the question is shown.
            if (confirm_window.active)
            {
                update_confirmation();
            }
            else if (picker != null)
            {
                update_picker();
            }
            else
            {
                update_command();
            }
        }

        private void update_command()
        {
            command_window.Update();
            update_return_scene();
            if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            {
                Globals.Input.delayedAccept = false;
                Globals.Sound.play_decision();
                // Index 0 exports, so the picker lists folders; any other index imports and lists
                // files.
                string intent = command_window.index == 0 ? "folders" : "files";
                // With a live token the picker opens at once; otherwise it opens only after a
                // successful login.
                when_logged_in(() => open_picker(intent));
            }
        }

        private void update_picker()
        {
            picker.Update();
            // Back drops the picker along with its navigation and returns to the command list.
            if (picker != null && Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                close_picker();
                help_window.set_text(Vocab.could_file_management);
            }
        }

        private void update_confirmation()
        {
            confirm_window.Update();
            // Read once so the test and the branch below see the same back press.
            bool back = Globals.Input.generic_back();
            if (Globals.Input.click(Command.ACCEPT) || back)
            {
                confirm_window.visible = false;
                confirm_window.active = false;
                // Only accepting on Yes (index 0) downloads; No, or back on either choice, returns
                // control to the picker.
                if (confirm_window.index == 0 && !back)
                {
                    Globals.Sound.play_decision();
                    help_window.set_text(Vocab.downloading_saves_to_device);
                    busy = true;
                    // The id of the archive picked in the picker; the as cast gives null if the
                    // entry is not a string.
                    import_saves(SkydriveConstants.chosen_file["id"] as string, on_cloud_done);
                }
                else
                {
                    Globals.Sound.play_cancel();
                    picker.active = true;
                    help_window.set_text(SkydriveConstants.chosen_file["name"] as string);
                }
            }
        }

        /// <summary>No token yet, or its time is over: the player signs in again.</summary>
        internal static bool must_log_in()
        {
            // A token whose expiry equals the current local time already counts as expired.
            return SkydriveConstants.access_token == null || SkydriveConstants.access_token_expiry <= DateTime.Now;
        }

        /// <summary>
        /// Runs then right away when must_log_in is false. Otherwise it sets busy, shows the
        /// logging-in text and starts a login whose two outcomes are both posted to the context, so
        /// then runs inside Update.
        /// </summary>
        private void when_logged_in(Action then)
        {
            if (!must_log_in())
            {
                then();
                return;
            }
            busy = true;
            help_window.set_text(Vocab.logging_in);
            // Success runs then; an error only shows the connection message and leaves the command
            // list active for another try.
            SkydriveConstants.client.LoginCompleted += (sender, e) => context.Post(state =>
            {
                busy = false;
                if (e.Error == null)
                    then();
                else
                    help_window.set_text(Vocab.unable_to_connect_to_account);
            }, null);
            // The callback given to Login shows the timeout text, and it also clears busy so input
            // returns.
            SkydriveConstants.client.Login(timer_state => context.Post(state =>
            {
                busy = false;
                help_window.set_text(Vocab.login_timeout);
            }, null));
        }

        /// <summary>The cloud folders (export) or the folders and archives (import), from the root.</summary>
        private void open_picker(string intent)
        {
            picker = new Window_PickFile();
            // The picker sits under the help window, 544 pixels wide and 64 high.
            picker.initialize(new Rectangle(0, help_window.rectangle.Bottom, 544, 64));
            picker.visible = false;
            picker.active = false;
            picker.help_window = help_window;
            picker.progressBar = new ProgressBar();
            picker.intent = intent;
            // The command list stays hidden and inactive until close_picker brings it back.
            command_window.visible = false;
            command_window.active = false;
            picker.NavigateTo(null, ROOT);
        }

        private void close_picker()
        {
            picker.Dispose();
            // Removed from the scene's all_windows list as well as disposed, then nulled so Update
            // returns to the command step.
            all_windows.Remove(picker);
            picker = null;
            command_window.visible = true;
            command_window.active = true;
        }

        /// <summary>An archive was picked for import: the player confirms that it overwrites the saves.</summary>
        public void goToConfirmation()
        {
            picker.active = false;
            help_window.set_text(Vocab.download_saves_warning);
            // The cursor starts on No, so a hasty accept does not overwrite the saves.
            confirm_window.index = 1;
            confirm_window.visible = true;
            confirm_window.active = true;
        }

        /// <summary>[UPLOAD HERE]: the saves go, packed, into the folder the picker is at.</summary>
        public void SendFileToFolder()
        {
            List<string> folders = save_folders();
            // With no save folders the method returns before busy is set, so the picker keeps
            // taking input.
            if (folders.Count == 0)
            {
                help_window.set_text(Vocab.no_saved_games_found_to_upload);
                return;
            }
            help_window.set_text(Vocab.uploading_saves);
            busy = true;
            // Uploads into the folder the picker currently shows.
            export_saves(picker.currentFolder, folders, on_cloud_done);
        }

        /// <summary>
        /// Shared ending of export and import. Input returns, the picker closes either way, and
        /// help shows success or the exception's message.
        /// </summary>
        private void on_cloud_done(Exception error)
        {
            busy = false;
            close_picker();
            help_window.set_text(error == null ? Vocab.cloud_completed : Vocab.cloud_error + ": " + error.Message);
        }

        /// <summary>The save folders that hold a save (Scene_File's names), as ZipTools packs them.</summary>
        internal static List<string> save_folders()
        {
            List<string> folders = new List<string>();
            // Each of the MAX_SAVEFILES slots is checked and a slot whose folder is absent is
            // skipped, so the list holds only saves that exist.
            for (int i = 0; i < Scene_File.MAX_SAVEFILES; i++)
            {
                // Trailing slashes are trimmed from the slot's path before the existence check.
                string folder = Scene_File.make_filename(i).TrimEnd('/');
                if (FileTools.DirectoryExists(folder))
                    folders.Add(folder);
            }
            return folders;
        }

        /// <summary>Packs the folders into the archive and uploads it into the cloud folder; done gets the error or null.</summary>
        internal static void export_saves(string folder_id, List<string> folders, Action<Exception> done)
        {
            // The archive is built locally under ARCHIVE before it is opened as the upload stream.
            ZipTools.packFiles(ARCHIVE, folders);
            Stream archive = FileTools.OpenStreamRead(ARCHIVE);
            // The upload name carries the local date and time to the minute, so two uploads in the
            // same minute share a name. OverwriteOption.Rename is passed for that clash.
            string name = "DeD_" + DateTime.Now.ToString("yyMMdd_HHmm") + ".ded";
            SkydriveConstants.client.UploadCompleted += (sender, e) =>
            {
                // The stream is closed before the local archive is deleted, and done gets the
                // upload's error, or null on success.
                archive.Close();
                FileTools.DeleteFile(ARCHIVE);
                done(e.Error);
            };
            SkydriveConstants.client.UploadAsync(folder_id, name, archive, OverwriteOption.Rename, null);
        }

        /// <summary>Downloads the cloud archive and extracts it into the save folders; done gets the error or null.</summary>
        internal static void import_saves(string file_id, Action<Exception> done)
        {
            SkydriveConstants.client.DownloadCompleted += (sender, e) =>
            {
                // On an error nothing is written or extracted, but done still gets the error.
                if (e.Error == null)
                {
                    // The downloaded stream is stored as ARCHIVE and closed, then the archive is
                    // unpacked over the save folders and deleted.
                    FileTools.FileFromStream(ARCHIVE, e.Result);
                    e.Result.Close();
                    ZipTools.extractFile(ARCHIVE);
                    FileTools.DeleteFile(ARCHIVE);
                }
                done(e.Error);
            };
            SkydriveConstants.client.DownloadAsync(file_id);
        }

        /// <summary>Keeps what is posted to it until the scene's Update runs it.</summary>
        private class FrameContext : SynchronizationContext
        {
            /// <summary>
            /// Locked because Post can be called from a thread other than the one running run.
            /// </summary>
            private Queue<KeyValuePair<SendOrPostCallback, object>> posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (posted)
                    posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public void run()
            {
                // Drains until the queue is empty, so callbacks posted while earlier ones run are
                // handled in this same call.
                while (true)
                {
                    KeyValuePair<SendOrPostCallback, object> next;
                    lock (posted)
                    {
                        if (posted.Count == 0)
                            return;
                        next = posted.Dequeue();
                    }
                    // The callback runs outside the lock, so it can post again without blocking.
                    next.Key(next.Value);
                }
            }
        }
    }
}
