/*
 * Signs in to the SkyDrive REST API with the OAuth authorization-code flow, then lists folders,
 * creates folders, uploads files and downloads files, all through one shared WebClient. Each
 * asynchronous call reports through one of four events. Each event fires once and then clears
 * itself, so a caller must subscribe before every request. UploadFile and DownloadFile block their
 * thread: they walk the folder path one name at a time and wait on an AutoResetEvent that the
 * network callbacks set. They leave any failure in the public Error field. The folder state (the
 * loaded id, the pending id, the folder info and its entries) is shared by these steps, and the
 * getters throw until the two ids agree.
 */
using System;
using System.Net;
using System.Collections.Generic;
using SimpleJson;
using System.IO;
using System.ComponentModel;
using System.Threading;

namespace ProjectOne
{
    /// <summary>
    /// Completion arguments for a download. Result is the unread response stream, or null when the
    /// request failed.
    /// </summary>
    public class DownloadCompletedResult : AsyncCompletedEventArgs
    {
        System.IO.Stream _result;
        public DownloadCompletedResult(System.IO.Stream result, System.Exception exception, bool cancelled, object userState) :
                    base(exception, cancelled, userState)
        {
            _result = result;
        }

        public System.IO.Stream Result { get { return _result; } }
    }

    /// <summary>
    /// Login completion arguments. OnLoginCompleted always passes a null Result, so success shows
    /// only as a null Error.
    /// </summary>
    public class LoginCompletedResult : AsyncCompletedEventArgs
    {
        string _result;
        public LoginCompletedResult(string result, System.Exception exception, bool cancelled, object userState) :
                    base(exception, cancelled, userState)
        {
            _result = result;
        }

        public string Result { get { return _result; } }
    }

    /// <summary>
    /// Carries either a parsed JSON response as nested dictionaries and lists, or the response
    /// headers of the login code poll. Result is null when the request or parsing failed.
    /// </summary>
    public class GetCompletedResult : AsyncCompletedEventArgs
    {
        Dictionary<string, object> _result;
        public GetCompletedResult(Dictionary<string, object> result, System.Exception exception, bool cancelled, object userState) :
                    base(exception, cancelled, userState)
        {
            _result = result;
        }

        public Dictionary<string, object> Result { get { return _result; } }
    }

    public class SkydriveClient
    {

        /// <summary>
        /// Each raising method copies the delegate, sets the event field to null and then invokes
        /// the copy. A handler therefore runs at most once and must be attached again before each
        /// request.
        /// </summary>
        public event EventHandler<GetCompletedResult> GetCompleted;
        public event EventHandler<DownloadCompletedResult> DownloadCompleted;
        public event EventHandler<LoginCompletedResult> LoginCompleted;
        public event EventHandler<AsyncCompletedEventArgs> UploadCompleted;

        public const string PingURI = "www.live.net";
        public const string BaseURI = "https://apis.live.net/v5.0/";
        // a setting: SKYDRIVE_API_URL / SKYDRIVE_AUTH_URL point the client at a replacement of the service (stubs/SkydriveService)
        static string ApiURI { get { return Environment.GetEnvironmentVariable("SKYDRIVE_API_URL") ?? BaseURI; } }
        /// <summary>
        /// The one SKYDRIVE_AUTH_URL override replaces three different hosts: authorize, token and
        /// code poll. A replacement service must therefore serve all of those paths.
        /// </summary>
        static string AuthURI(string own) { return Environment.GetEnvironmentVariable("SKYDRIVE_AUTH_URL") ?? own; }

        /// <summary>
        /// Every request goes through this single client, and each call replaces its headers. A
        /// WebClient runs one asynchronous operation at a time, so requests must not overlap.
        /// </summary>
        System.Net.WebClient Client = new WebClient();
        /// <summary>
        /// Path of the drive's root folder, relative to the API base. Every navigation starts here.
        /// </summary>
        string ROOT = "me/skydrive";

        /// <summary>
        /// One-shot countdown started while polling for the login code. It calls on_timed_out
        /// unless onCodeReceived disposes it first.
        /// </summary>
        Timer login_timeout_timer;
        TimerCallback on_timed_out;
        public void Login(TimerCallback on_timed_out)
        {
            this.on_timed_out = on_timed_out;

            // The same uniq value goes into the redirect URI and into the code poll in
            // ApplicationUtilities_Resumed. The redirect string is reused unchanged in the token
            // request, where OAuth requires it to match.
            SkydriveConstants.uniq = Globals.rangen.Next();
            // The redirect is already percent-encoded because it is inserted unescaped into both
            // the authorize query and the token form body.
            SkydriveConstants.redirect = string.Format("https%3A%2F%2Fwww.game-site.example%2Fapps%2Ftest.php?uniq={0}", SkydriveConstants.uniq);
            // With the overlay enabled, the return from the sign-in page is detected by the
            // overlay closing. Otherwise it is detected by the application's Resumed event.
            if (Steamworks.SteamUtils.IsOverlayEnabled())
            {
                overlay_func = Steamworks.Callback<Steamworks.GameOverlayActivated_t>.Create(on_overlay_activated);
            }
            else
            {
                // Removing the handler before adding it keeps repeated Login calls from attaching
                // it twice.
                ApplicationUtilities.Resumed -= ApplicationUtilities_Resumed;
                ApplicationUtilities.Resumed += new Action(ApplicationUtilities_Resumed);
            }
            // response_type=code selects the authorization-code flow, which onCodeReceived
            // finishes. The scopes request sign-in plus read and write access to the drive.
            ApplicationUtilities.open_http(string.Format(AuthURI("https://login.live.com/") + "oauth20_authorize.srf?client_id={0}&scope={1}&response_type=code&redirect_uri={2}",
                "YOUR_CLIENT_ID", "wl.signin,wl.skydrive,wl.skydrive_update", SkydriveConstants.redirect));

        }

        Steamworks.Callback<Steamworks.GameOverlayActivated_t> overlay_func;
        /// <summary>
        /// A callback with m_bActive nonzero means the overlay is opening, so it is ignored. On
        /// closing, login continues and the callback is unregistered so it acts only once.
        /// </summary>
        private void on_overlay_activated(Steamworks.GameOverlayActivated_t pCallback)
        {
            if (pCallback.m_bActive != 0)
                return;

            ApplicationUtilities_Resumed();
            overlay_func.Unregister();
            overlay_func = null;
        }

        /// <summary>
        /// Any earlier timer is disposed so only one countdown runs: 20000 ms, that is 20 s, fired
        /// once because the period is Timeout.Infinite. onCodeReceived is then attached to
        /// GetCompleted, which onGetCompleted raises after GetLogin.
        /// </summary>
        void ApplicationUtilities_Resumed()
        {
            if (login_timeout_timer != null)
                login_timeout_timer.Dispose();
            login_timeout_timer = new Timer(on_timed_out, null, 20000, Timeout.Infinite);
            GetCompleted -= onCodeReceived;
            GetCompleted += onCodeReceived;
            GetLogin(string.Format(AuthURI("https://www.game-site.example/apps/") + "get_request_code.php?uniq={0}", SkydriveConstants.uniq));
        }

        /// <summary>
        /// Handles the code poll. The timer is stopped first so the timeout no longer fires once a
        /// reply has arrived. The code is read from the poll's response headers, which
        /// onGetCompleted puts into the dictionary. It is then exchanged for a token by a
        /// form-encoded POST, and wc_UploadStringCompleted finishes the login. A failed poll or a
        /// missing code ends the login with an error.
        /// </summary>
        void onCodeReceived(object o, GetCompletedResult result)
        {
            GetCompleted -= onCodeReceived;

            if (login_timeout_timer != null)
            {
                login_timeout_timer.Dispose();
                login_timeout_timer = null;
            }

            if (result.Error != null)
            {
                OnLoginCompleted(result.UserState, result.Error);
                return;
            }
            object code = null;

            if (result.Result.TryGetValue("code", out code))
            {
                SkydriveConstants.access_code = (string)code;
                string uri = AuthURI("https://login.live.com/") + "oauth20_token.srf";
                string parameters = string.Format("client_id={0}&redirect_uri={1}&client_secret={2}&code={3}&grant_type=authorization_code",
                              "YOUR_CLIENT_ID",
                              SkydriveConstants.redirect,
                              "YOUR_CLIENT_SECRET",
                              SkydriveConstants.access_code);

                // Headers are replaced because the shared client keeps them between calls; this
                // request needs only the form content type.
                Client.Headers = new WebHeaderCollection();

                Client.Headers["Content-Type"] = "application/x-www-form-urlencoded";

                // The handler removes itself on completion, so it serves this single exchange.
                Client.UploadStringCompleted += new UploadStringCompletedEventHandler(wc_UploadStringCompleted);
                Client.UploadStringAsync(new Uri(uri), "POST", parameters);
            }
            else
            {
                OnLoginCompleted(result.UserState, new System.Exception("Code key not found in server response"));
            }
        }


        /// <summary>
        /// Parses the token JSON and stores access_token plus an expiry derived from expires_in.
        /// For example, an expires_in of 3600 gives an expiry one hour after now. A transport
        /// error, a missing key or an unparsable number becomes the login error. LoginCompleted is
        /// raised in every case from the finally block.
        /// </summary>
        private void wc_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            Client.UploadStringCompleted -= wc_UploadStringCompleted;
            Exception er = null;
            try
            {


                if (e.Error != null)
                    throw e.Error;

                string result = e.Result;
                Dictionary<string, object> dict;
                try
                {
                    JsonObject results = SimpleJson.SimpleJson.DeserializeObject<SimpleJson.JsonObject>(result);
                    dict = castToDictionary(results);

                }
                catch (Exception ex) { throw ex; }

                SkydriveConstants.access_token = dict["access_token"].ToString();
                SkydriveConstants.access_token_expiry = DateTime.Now + TimeSpan.FromSeconds(double.Parse(dict["expires_in"].ToString()));
            }
            catch (Exception ex) { er = ex; }
            finally
            {
                OnLoginCompleted(e.UserState, er);
            }
        }

        /// <summary>
        /// Raises LoginCompleted once and clears it. cancelled is reported true whenever there is
        /// an error.
        /// </summary>
        private void OnLoginCompleted(object UserState, Exception exception)
        {
            LoginCompletedResult res = new LoginCompletedResult(null, exception, exception != null, UserState);
            if (LoginCompleted != null)
            {
                var loginc = LoginCompleted;
                this.LoginCompleted = null;
                loginc(this, res);
            }
        }


        /// <summary>
        /// Fetches ApiURI plus path, with the escaped token in the query string, and raises
        /// GetCompleted with the parsed JSON. The request is started only when the shared client is
        /// idle.
        /// </summary>
        internal void GetAsync(string path, object user_state)
        {


            string uri = string.Format(ApiURI + "{0}?access_token={1}", path, Uri.EscapeUriString(SkydriveConstants.access_token));
            if (!Client.IsBusy)
            {
                Client.Headers = new WebHeaderCollection();
                Client.OpenReadCompleted += new OpenReadCompletedEventHandler(SkydriveClient_OpenReadCompleted);
                Client.OpenReadAsync(new Uri(uri), user_state);
            }
        }

        /// <summary>
        /// Reading ar.Result throws when the request failed, which routes that error into er.
        /// Otherwise the whole body is read and converted to plain dictionaries and lists.
        /// GetCompleted is raised once with either the data or the exception.
        /// </summary>
        private void SkydriveClient_OpenReadCompleted(object sender, System.Net.OpenReadCompletedEventArgs ar)
        {


            Client.OpenReadCompleted -= SkydriveClient_OpenReadCompleted;
            Dictionary<string, object> dict = null;
            Exception er = null;
            try
            {
                System.IO.Stream result = ar.Result;
                using (StreamReader sr = new StreamReader(result))
                {
                    string oResult = sr.ReadToEnd();
                    try
                    {
                        JsonObject results = SimpleJson.SimpleJson.DeserializeObject<SimpleJson.JsonObject>(oResult);
                        dict = castToDictionary(results);
                    }
                    catch (Exception ex) { throw ex; }
                }
            }
            catch (Exception ex) { er = ex; }
            finally
            {
                var result = new GetCompletedResult(dict, er, false, ar.UserState);
                if (GetCompleted != null)
                {
                    var getc = GetCompleted;
                    this.GetCompleted = null;
                    getc(this, result);
                }
            }
        }

        /// <summary>
        /// Recursively converts SimpleJson objects so callers can cast nested values to
        /// Dictionary&lt;string, object&gt; and List&lt;object&gt;, as navigationGetCompleted2
        /// does. For example, an object whose data key holds an array of one object becomes a
        /// dictionary whose data entry is a List holding one dictionary. Scalars are kept as
        /// SimpleJson produced them.
        /// </summary>
        private Dictionary<string, object> castToDictionary(JsonObject obj)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (string k in obj.Keys)
            {
                if (obj[k] is JsonObject)
                {
                    JsonObject valo = obj[k] as JsonObject;
                    dict.Add(k, castToDictionary(valo));
                }
                else if (obj[k] is JsonArray)
                {
                    JsonArray vala = obj[k] as JsonArray;
                    dict.Add(k, castToArray(vala));
                }
                else
                {
                    dict.Add(k, obj[k]);
                }
            }
            return dict;
        }

        /// <summary>
        /// Array counterpart of castToDictionary. It keeps element order and converts nested
        /// objects and arrays the same way.
        /// </summary>
        private List<object> castToArray(JsonArray ja)
        {
            List<object> list = new List<object>(ja.Count);

            foreach (object o in ja)
            {
                if (o is JsonObject)
                {
                    JsonObject valo = o as JsonObject;
                    list.Add(castToDictionary(valo));
                }
                else if (o is JsonArray)
                {
                    JsonArray vala = o as JsonArray;
                    list.Add(castToArray(vala));
                }
                else
                {
                    list.Add(o);
                }
            }

            return list;
        }

        /// <summary>
        /// Sends a plain GET with HttpWebRequest instead of the shared WebClient. The request and a
        /// null user state travel in an object array to onGetCompleted.
        /// </summary>
        private void GetLogin(string url)
        {
            var request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.BeginGetResponse(new AsyncCallback(onGetCompleted), new object[] { request, null });
        }

        /// <summary>
        /// Returns only the response headers as the dictionary, so the login code has to arrive as
        /// a header. GetCompleted is raised once, carrying the null user state from GetLogin.
        /// </summary>
        private void onGetCompleted(IAsyncResult ar)
        {
            Dictionary<string, object> dict = null;
            Exception er = null;
            try
            {
                var result = (ar.AsyncState as object[])[0] as HttpWebRequest;
                WebResponse response = result.EndGetResponse(ar);
                dict = new Dictionary<string, object>();
                foreach (String key in response.Headers.AllKeys)
                {
                    dict.Add(key, response.Headers[key]);
                }
            }
            catch (Exception ex) { er = ex; }
            finally
            {
                var result = new GetCompletedResult(dict, er, false, (ar.AsyncState as object[])[1]);
                if (GetCompleted != null)
                {
                    var getc = GetCompleted;
                    this.GetCompleted = null;
                    getc(this, result);
                }
            }
        }


        /// <summary>
        /// Starts a PUT to folder_id/files/filename, where the target is a folder id, not a path.
        /// The caller's state and the input stream travel together in an object array so the
        /// completion handler can copy the stream and still report the state.
        /// </summary>
        internal void UploadAsync(string currentFolder, string filename, Stream input, OverwriteOption overwriteOption, object user_state)
        {
            // https://apis.live.net/v5.0/folder_id/files/filename
            string uri = string.Format(ApiURI + "{0}/files/{1}?access_token={2}", currentFolder, filename, Uri.EscapeUriString(SkydriveConstants.access_token));

            Client.Headers = new WebHeaderCollection();
            Client.OpenWriteCompleted += new OpenWriteCompletedEventHandler(Client_OpenWriteCompleted);
            Client.OpenWriteAsync(new Uri(uri), "PUT", new object[] { user_state, input });
        }

        /// <summary>
        /// Copies the input in 2048-byte chunks into the request stream, and closing that stream
        /// completes the upload. For a 5000-byte input the loop writes 2048, 2048 and 904 bytes,
        /// then Read returns 0. Any failure, including failing to open the request, is reported
        /// with cancelled set true. The input stream is left open here.
        /// </summary>
        private void Client_OpenWriteCompleted(object sender, OpenWriteCompletedEventArgs e)
        {
            Client.OpenWriteCompleted -= Client_OpenWriteCompleted;
            bool cancelled = false;
            Exception er = null;
            var stream = (e.UserState as object[])[1] as Stream;
            try
            {
                if (e.Error != null)
                    throw e.Error;

                byte[] buffer = new byte[2048];
                int read = 0;
                while ((read = stream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    e.Result.Write(buffer, 0, read);
                }
                e.Result.Close();
            }
            catch (Exception ex) { er = ex; cancelled = true; }
            finally
            {
                OnUploadCompleted((e.UserState as object[])[0], cancelled, er);
            }
        }

        /// <summary>
        /// Raises UploadCompleted once and clears it, passing the caller's user state taken from
        /// the object array.
        /// </summary>
        private void OnUploadCompleted(object state, bool cancelled, Exception er)
        {
            if (UploadCompleted != null)
            {
                AsyncCompletedEventArgs res = new AsyncCompletedEventArgs(er, cancelled, state);
                var up = UploadCompleted;
                this.UploadCompleted = null;
                up(this, res);
            }
        }

        internal void DownloadAsync(string file_id)
        {
            DownloadAsync(file_id, null);
        }

        /// <summary>
        /// Requests file_id/content with download=true. The completion handler passes the response
        /// stream on unread, so the DownloadCompleted handler must read it.
        /// </summary>
        internal void DownloadAsync(string file_id, object user_state)
        {


            string uri = string.Format(ApiURI + "{0}/content?download=true&access_token={1}", file_id, Uri.EscapeUriString(SkydriveConstants.access_token));

            Client.Headers = new WebHeaderCollection();
            Client.OpenReadCompleted += new OpenReadCompletedEventHandler(SkydriveClient_DownloadCompleted);
            Client.OpenReadAsync(new Uri(uri), user_state);
        }

        private void SkydriveClient_DownloadCompleted(object sender, System.Net.OpenReadCompletedEventArgs e)
        {
            Client.OpenReadCompleted -= SkydriveClient_DownloadCompleted;
            Stream result = null;
            Exception er = null;
            try
            {
                if (e.Error != null)
                    throw e.Error;

                result = e.Result;
            }
            catch (Exception ex) { er = ex; }
            finally
            {
                var res = new DownloadCompletedResult(result, er, false, e.UserState);
                if (DownloadCompleted != null)
                {
                    var dc = DownloadCompleted;
                    this.DownloadCompleted = null;
                    dc(this, res);
                }
            }
        }

        /// <summary>
        /// new DateTime() is DateTime.MinValue, which is earlier than any current time.
        /// </summary>
        internal void Logout()
        {
            SkydriveConstants.access_token = null;
            SkydriveConstants.access_token_expiry = new DateTime();
        }

        /// <summary>
        /// Also disposes the shared WebClient, so this instance cannot make further requests.
        /// </summary>
        internal void Dispose()
        {
            SkydriveConstants.access_token = null;
            SkydriveConstants.access_token_expiry = new DateTime();
            Client.Dispose();
        }

        /// <summary>
        /// Blocking upload: it resolves the target's directory, creating missing folders, uploads
        /// the file there and sets ar_event when done. For example, saves/slot1/game.sav navigates
        /// to saves/slot1 and uploads game.sav. Error is null on success.
        /// </summary>
        internal void UploadFile(string file_path, string target_skydrive_friendly_path, AutoResetEvent ar_event)
        {
            Error = null;
            navigateToFolder(Path.GetDirectoryName(target_skydrive_friendly_path), true);

            if (this.Error != null)
            {
                ar_event.Set();
                return;
            }

            if (currentFolderInfo != null)
            {
                Stream o = FileTools.OpenStreamRead(file_path);
                // Clearing the event first leaves only this handler. The input stream doubles as
                // the user state so the handler can close it.
                UploadCompleted = null;
                UploadCompleted += (sender, e) =>
                {
                    Error = e.Error;
                    (e.UserState as Stream).Close();
                    ar_event.Set();
                };
                UploadAsync(currentFolderInfo["id"] as string, Path.GetFileName(target_skydrive_friendly_path), o, OverwriteOption.Rename, o);
            }
            else
            {
                this.Error = new System.Exception("Could not find Folder Info!");
                ar_event.Set();
            }
        }

        /// <summary>
        /// Walks from the root one name at a time, blocking on ar_event after each fetch. A name
        /// found among the current folder's entries is entered and removed from the list. When
        /// create is true, a missing name is created, the folder is reloaded, and the same name is
        /// looked up again on the next pass. For example, saves\slot1 splits on both slash kinds
        /// into saves and slot1; empty parts from doubled or trailing separators are dropped.
        /// </summary>
        private void navigateToFolder(string target_skydrive_folder_friendly_name, bool create)
        {
            List<string> folders = new List<string>(target_skydrive_folder_friendly_name.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries));
            AutoResetEvent ar_event = new AutoResetEvent(false);
            setCurrentFolder(ROOT, ar_event);

            ar_event.WaitOne();
            if (this.Error != null)
                return;

            while (folders.Count > 0)
            {
                string folder_name = folders[0];

                bool found = false;
                foreach (Dictionary<string, object> f in currentFolderFiles)
                {
                    if ((f["name"] as string) == folder_name)
                    {
                        //Navigate into
                        setCurrentFolder(f["id"] as string, ar_event);
                        ar_event.WaitOne();
                        if (Error != null)
                            return;
                        else
                        {
                            folders.RemoveAt(0);
                            found = true;
                            break;
                        }
                    }
                }
                if (found)
                    continue;

                if (create)
                {
                    //create
                    createFolder(folder_name, ar_event);
                    ar_event.WaitOne();
                    if (Error != null)
                        break;

                    //refresh folder info
                    RefreshFolderContent(ar_event);
                    // After RefreshFolderContent cleared _currentFolder, the ids match again only
                    // when the reload succeeds or its failure resets _navigatingToFolder to the
                    // cleared value. This loop waits for either outcome.
                    while (this._currentFolder != this._navigatingToFolder)
                    {
                        //wait for this folder to get loaded..
                        ar_event.WaitOne();
                    }
                    if (Error != null)
                        break;
                }
                else
                {
                    Error = new System.Exception("Save game folder not found");
                    break;
                }
            }
        }

        /// <summary>
        /// setCurrentFolder skips the fetch when the id is unchanged, so _currentFolder is cleared
        /// first to force the reload.
        /// </summary>
        private void RefreshFolderContent(AutoResetEvent ar_event)
        {
            var t = _currentFolder;
            _currentFolder = null;
            setCurrentFolder(t, ar_event);
        }

        /// <summary>
        /// Creates a child of the current folder by a synchronous JSON POST, with the token as a
        /// Bearer header, then sets ar_event itself. An HTTP failure throws out of UploadString
        /// instead of landing in Error.
        /// </summary>
        private void createFolder(string folder_name_to_create, AutoResetEvent ar_event)
        {
            string uri = string.Format(ApiURI + "{0}", currentFolderInfo["id"]);
            var data = new Dictionary<string, object>()
            {
                { "name", folder_name_to_create},
            };
            string str_data = SimpleJson.SimpleJson.SerializeObject(data);
            Client.Headers = new WebHeaderCollection();
            Client.Headers["Authorization"] = string.Format("Bearer {0}", Uri.EscapeUriString(SkydriveConstants.access_token));
            Client.Headers["Content-Type"] = "application/json";
            Client.UploadString(new Uri(uri), "POST", str_data);
            ar_event.Set();
        }

        private void Client_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            Client.UploadStringCompleted -= Client_UploadStringCompleted;
            (e.UserState as AutoResetEvent).Set();
        }

        /// <summary>
        /// Blocking download: it navigates without creating folders and finds an entry of type file
        /// with the requested name. It then writes the downloaded stream to save_path before
        /// setting ar_event. When several entries match, the last one in the listing is used.
        /// Failures are left in Error.
        /// </summary>
        internal void DownloadFile(string target_skydrive_file_name, string save_path, AutoResetEvent ar_event)
        {
            Error = null;
            navigateToFolder(Path.GetDirectoryName(target_skydrive_file_name), false);
            if (Error != null)
            {
                ar_event.Set();
                return;
            }
            string file_id = null;
            foreach (Dictionary<string, object> f in currentFolderFiles)
            {
                if ((f["type"] as string) == "file" && (f["name"] as string) == Path.GetFileName(target_skydrive_file_name))
                {
                    file_id = (f["id"] as string);
                }
            }
            if (file_id == null)
            {
                Error = new Exception("File not found");
                ar_event.Set();
                return;
            }
            DownloadCompleted = null;
            DownloadCompleted += (sender, e) =>
            {

                if (e.Error != null)
                    Error = e.Error;
                else
                    FileTools.FileFromStream(save_path, e.Result);

                ar_event.Set();
            };
            DownloadAsync(file_id);
        }

        /// <summary>
        /// Id of the folder whose info and entries are loaded. The three public getters throw while
        /// a navigation to a different id is pending.
        /// </summary>
        string _currentFolder;
        /// <summary>
        /// Returns current folder based id
        /// </summary>
        public string currentFolder
        {
            get
            {
                if (_currentFolder != _navigatingToFolder)
                    throw new System.Exception("Folder not yet synced");
                return _currentFolder;
            }
        }

        Dictionary<string, object> _currentFolderInfo;
        public Dictionary<string, object> currentFolderInfo
        {
            get
            {
                if (_currentFolder != _navigatingToFolder)
                    throw new Exception("Folder not yet synced");
                return _currentFolderInfo;
            }
        }

        List<Dictionary<string, object>> _currentFolderFiles;
        public List<Dictionary<string, object>> currentFolderFiles
        {
            get
            {
                if (_currentFolder != _navigatingToFolder)
                    throw new System.Exception("Folder not yet synced");
                return _currentFolderFiles;
            }
        }

        /// <summary>
        /// Starts a two-step load through GetAsync: first the folder info, then its entries.
        /// ar_event is set when both succeed or either fails. Error is cleared here so it reflects
        /// only this navigation. An id that is already current is not fetched again.
        /// </summary>
        public void setCurrentFolder(string value, AutoResetEvent ar_event)
        {
            if (_currentFolder != value)
            {
                _navigatingToFolder = value;

                GetCompleted = null;
                this.Error = null;
                this.GetCompleted += new EventHandler<GetCompletedResult>(navigationGetCompleted1);
                GetAsync(_navigatingToFolder, ar_event);
            }
            else
            { //we are at this folder already
                ar_event.Set();
            }
        }
        string _navigatingToFolder; //this folder is updated with the start of navigation.
        /// <summary>
        /// Last failure of a navigation, upload or download. The blocking methods leave it for
        /// their callers to read after the event is set.
        /// </summary>
        public System.Exception Error;

        /// <summary>
        /// First step. On success it fetches the folder's files, passing this result as user state
        /// so the second step can reach both the folder info and the waiting event. On failure the
        /// pending id is rolled back, so the getters work again with the previous folder.
        /// </summary>
        private void navigationGetCompleted1(object sender, GetCompletedResult e)
        {
            var ar = (e.UserState as AutoResetEvent);

            if (e.Error == null)
            {
                GetCompleted = null;

                this.GetCompleted += new EventHandler<GetCompletedResult>(navigationGetCompleted2);

                GetAsync(_navigatingToFolder + "/files", e);
            }
            else
            {
                _navigatingToFolder = _currentFolder;
                Error = e.Error;
                ar.Set();
            }
        }

        /// <summary>
        /// Second step. On success it commits the new id, the folder info from the first step, and
        /// the entries from the data array, which castToDictionary turned into a List of
        /// dictionaries. On failure it rolls back the pending id and keeps the old contents. The
        /// event is set in both cases.
        /// </summary>
        private void navigationGetCompleted2(object sender, GetCompletedResult e2)
        {
            var r1 = (e2.UserState as GetCompletedResult);
            var ar = (r1.UserState as AutoResetEvent);
            if (e2.Error == null)
            {
                _currentFolder = _navigatingToFolder;
                var list = (e2.Result["data"] as List<object>);
                _currentFolderFiles = list.ConvertAll<Dictionary<string, object>>(x => (Dictionary<string, object>)x);
                _currentFolderInfo = r1.Result;
            }
            else
            {
                _navigatingToFolder = _currentFolder;
                Error = e2.Error;
            }
            ar.Set();
        }

        /// <summary>
        /// Drops all folder state, so the next setCurrentFolder fetches even an id that was current
        /// before.
        /// </summary>
        public void Clear()
        {
            _currentFolder = null;
            _currentFolderInfo = null;
            _currentFolderFiles = null;
            _navigatingToFolder = null;
        }
    }
}
