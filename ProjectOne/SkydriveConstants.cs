// The shared state of the SkyDrive (Live) sign-in and file picker: the one client, its token and the chosen file.
using System;
using System.Collections.Generic;

namespace ProjectOne
{
    public static class SkydriveConstants
    {
        public static SkydriveClient client = new SkydriveClient();
        /// <summary>The sign-in redirect address (url-encoded); a setting, SKYDRIVE_REDIRECT. Login sets its own.</summary>
        public static string redirect = Environment.GetEnvironmentVariable("SKYDRIVE_REDIRECT") ?? "http%3A%2F%2Flocalhost%2F";
        /// <summary>
        /// Set anew by each Login.
        /// </summary>
        public static int uniq;
        public static string access_code;
        public static string access_token;
        /// <summary>
        /// Computed from expires_in when the token arrives.
        /// </summary>
        public static DateTime access_token_expiry;
        /// <summary>The save file picked in Window_PickFile (its SkyDrive item: id, name, type...).</summary>
        public static Dictionary<string, object> chosen_file;
    }
}
