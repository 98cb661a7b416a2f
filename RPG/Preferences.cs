/*
 * Static front end over one shared AccountPreferences object, which every member reads or writes
 * and which Load or SetToDefault must provide first. Load reads Options.rvdata and falls back to
 * defaults on any exception. Most of the methods that change message or control settings write the
 * whole object back through Save. Derived settings such as inputScale and touchOpacity are
 * recomputed from their clamped base values whenever those are set, and the language choice maps
 * an index to a code or display name.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace RPG
{
    public static class Preferences
    {
        private static AccountPreferences _instance;
        public static AccountPreferences instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        public static void clear_ignore_messages()
        {
            instance.broadcast_message_ignore = new SDictionary<string, DateTime>();
            Save();
        }

        public static bool is_ignore_message(string message_id)
        {
            DateTime ignore_until;
            // A "*" entry silences every message until its time passes; once it expires it is
            // removed and saved, and the check falls through to the entry for the given message.
            if (instance.broadcast_message_ignore != null && instance.broadcast_message_ignore.TryGetValue("*", out ignore_until))
            {
                if (DateTime.Now > ignore_until)
                    remove_ignore("*");
                else
                    return true;
            }
            // Example: an entry for an id set to one hour from now returns true for that hour; the
            // first check after it returns false and deletes the entry.
            if (instance.broadcast_message_ignore != null && instance.broadcast_message_ignore.TryGetValue(message_id, out ignore_until))
            {
                if (DateTime.Now > ignore_until)
                    remove_ignore(message_id);
                else
                    return true;
            }
            return false;
        } /* fine is_ignore_message */

        static void remove_ignore(string message_id)
        {
            instance.broadcast_message_ignore.Remove(message_id);
            // Each removal rewrites the options file immediately.
            Save();
        } /* fine remove_ignore */

        public static void ignore_message(string message_id, DateTime time)
        {
            // The dictionary is created lazily here because the preferences object may hold none,
            // which the null checks in is_ignore_message also allow for.
            if (instance.broadcast_message_ignore == null)
                instance.broadcast_message_ignore = new SDictionary<string, DateTime>();
            instance.broadcast_message_ignore.Add(message_id, time);
            Save();
        } /* fine ignore_message */

        public static bool IsMuted
        {
            get { return instance._isMuted; }
            set { instance._isMuted = value; }
        }

        public static string user_id { get { return instance._user_id; } }

        public static string[] all_languages = new[] { "eng", "ita", "rus", "spa", "ger", "cn" };

        public static string[] all_locales = new[] { "en", "it", "ru", "es", "de", "cn" };
        /// <summary>
        /// One more than the number of language codes, giving 7, because index 0 stands for
        /// automatic detection.
        /// </summary>
        public static int max_languages = all_languages.Length + 1;

        public static string Language
        {
            get
            {
                return index_to_language_full_name(instance.favored_language);
            }
        }

        public static string index_to_language_full_name(int index)
        {
            // Indices 1 to 6 follow the order of all_languages. Index 0 shows the detected code,
            // for example "Auto [ita]" on an Italian culture, and any other value falls through to
            // "Automatic".
            switch (index)
            {
                case 0:
                    return string.Format("Auto [{0}]", CultureToSupportedCulture());
                case 1:
                    return "English";
                case 2:
                    return "Italian";
                case 3:
                    return "Russian";
                case 4:
                    return "Spanish";
                case 5:
                    return "Deutsch";
                case 6:
                    return "Simp. Chinese";
                default:
                    return "Automatic";
            }
        }

        public static string CultureToSupportedCulture()
        {
            // Matching is by prefix on the culture name, so "de-AT" and "de-DE" both give "ger";
            // any name without a matching prefix gives "eng".
            string currentCulture = CultureInfo.CurrentCulture.Name;
            if (currentCulture.StartsWith("ru"))
                return "rus";
            if (currentCulture.StartsWith("it"))
                return "ita";
            if (currentCulture.StartsWith("es"))
                return "spa";
            if (currentCulture.StartsWith("de"))
                return "ger";
            if (currentCulture.StartsWith("zh") || currentCulture.StartsWith("cn"))
                return "cn";
            return "eng";
        }

        public static string active_language_string
        {
            // An index n above 0 maps to all_languages[n - 1], so 3 gives "rus"; favored_language
            // must stay within 0 to 6, or this indexes past the end of the array.
            get { return instance.favored_language == 0 ? CultureToSupportedCulture() : all_languages[instance.favored_language - 1]; }
        }

        /// <summary>
        /// The first two entries are identical, so indices 0 and 1 select the same size;
        /// SetToDefault picks index 0.
        /// </summary>
        public static List<Point> resolutions = new List<Point>
                                                    {
                                                        new Point(768, 480), //reference resolution iPhone(r) 3GS
                                                        new Point(768, 480), //reference resolution iPhone(r) 3GS
                                                        new Point(1920, 1080),
                                                        new Point(1366, 768),
                                                        new Point(1280, 1024),
                                                        new Point(1680, 1050),
                                                        new Point(1600, 900),
                                                        new Point(1440, 900),
                                                        new Point(1024, 768),
                                                        new Point(1280, 800),
                                                        new Point(1920, 1200),
                                                        new Point(1360, 768),
                                                        new Point(1280, 720),
                                                        new Point(1152, 864),
                                                        new Point(2560, 1140),
                                                        new Point(1280, 768),
                                                        new Point(1280, 960),
                                                        new Point(1600, 1200),
                                                        new Point(1024, 600),
                                                        new Point(800, 600),
                                                        new Point(640, 480),
                                                        new Point(544, 416),
                                                        new Point(480, 320)
                                                    };

        internal static void SetToDefault()
        {
            // Reuses an existing instance, resetting only the fields named here, and creates a new
            // one only when none exists.
            instance = instance ?? new AccountPreferences(0);
            instance.fullscreen = false;
            instance.CutWidth = true;
            instance.stretch = true;
            IsMuted = false;
            instance.resolution = 0;
            // restore_key_controls calls Save, so resetting to defaults also writes the options
            // file.
            restore_key_controls();
            restore_btn_controls();

            // A user id is generated only when missing, so an existing id survives a reset to
            // defaults.
            if (instance._user_id == null)
                instance._user_id = global::System.Guid.NewGuid().ToString();
        }

        public static bool run = false;

        public static bool Load()
        {
            try
            {
                // The stretch flag is forced on whether loading succeeds or falls back to
                // defaults; the return value tells the caller which happened.
                try_load_options();
                instance.stretch = true;
                return true;	// success
            }
            catch (Exception)
            {
                inhibit_save = true;
                SetToDefault();
                instance.stretch = true;
                inhibit_save = false;
                return false;
            }
        }

        private static bool inhibit_save;

        public static string Save()
        {
            try
            {
                // Never throws: any exception becomes a message returned to the caller.
                try_save_options();
                return "Preferences saved successfully";
            }
            catch (Exception e)
            {
                return string.Format("Could not save preferences : {0}", e.Message);	// error during saving
            }
        }

        public static void try_save_options()
        {
            string[] sections = { "Options" };
            foreach (string baseName in sections)
            {
                string fileName = string.Format("{0}.rvdata", baseName);
                // The old file is deleted before a new one is created and the whole object is
                // written to it.
                FileTools.DeleteFile(fileName);
                Stream stream = FileTools.CreateFile(fileName);
                using (stream)
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(stream))
                    {
                        instance.binary_write(binaryWriter);
                    }
                }
            }
        }

        internal static void try_load_options()
        {
            using (Stream stream = FileTools.OpenStreamRead("Options.rvdata"))
            {
                using (BinaryReader binaryReader = new BinaryReader(stream))
                {
                    // instance is replaced before reading, so if reading throws partway through,
                    // the fallback in Load keeps this partly read object and resets only the
                    // fields that SetToDefault names.
                    instance = new AccountPreferences(0);
                    instance.binary_read(binaryReader);
                    // Passing the loaded values back through the setters re-clamps them and
                    // recomputes inputScale and touchOpacity.
                    IsMuted = instance._isMuted;
                    inputScaleX = instance._inputScaleX;
                    touchOpacityX = instance._touchOpacityX;
                }
            }
        }

        /* Control members */

        public static void restore_key_controls()
        {
            // Entries are copied into a fresh dictionary, so later edits to the key bindings never
            // touch the defaults.
            instance.KKeys = new Dictionary<string, Keys>();
            foreach (string command in AccountPreferences.DefaultKKeys.Keys)
                instance.KKeys[command] = AccountPreferences.DefaultKKeys[command];
            Save();
        }

        public static void set_new_key_controls(Dictionary<string, Keys> temp_commands)
        {
            instance.KKeys = new Dictionary<string, Keys>();
            // Copies the caller's entries, so changing temp_commands afterwards has no effect on
            // the stored controls.
            foreach (string command in temp_commands.Keys)
                instance.KKeys[command] = temp_commands[command];
            Save();
        }

        public static void restore_btn_controls()
        {
            // Makes the same copy as restore_key_controls, but without a Save call.
            instance.Btns = new Dictionary<string, Buttons>();
            foreach (string command in AccountPreferences.DefaultBtns.Keys)
                instance.Btns[command] = AccountPreferences.DefaultBtns[command];
        }

        // set gamepad controls
        public static void set_new_btn_controls(Dictionary<string, Buttons> temp_commands)
        {
            instance.Btns = new Dictionary<string, Buttons>();
            foreach (string command in temp_commands.Keys)
                instance.Btns[command] = temp_commands[command];
            Save();
        }

        static float _baseInputScale = 0.75f;
        public static float baseInputScale
        {
            get
            {
                return _baseInputScale;
            }
            set
            {
                _baseInputScale = value;
                // inputScale is the stored step divided by 10, times this base; for example, step
                // 10 with base 0.75 gives 0.75.
                instance.inputScale = (instance._inputScaleX / 10.0f) * _baseInputScale;
            }
        }

        public static int inputScaleX
        {
            get
            {
                return instance._inputScaleX;
            }
            set
            {
                // Clamped to 5..15, so a value of 20 is stored as 15, giving an inputScale of 1.5
                // * 0.75 = 1.125 with the default base.
                instance._inputScaleX = Math.Max(Math.Min(15, value), 5);
                instance.inputScale = (instance._inputScaleX / 10.0f) * _baseInputScale;
            }
        }

        public static int touchOpacityX
        {
            get
            {
                return instance._touchOpacityX;
            }
            set
            {
                // Clamped to 3..10, then scaled to a byte with integer math: 7 gives 7 * 255 / 10
                // = 178, and the whole range is 76 to 255.
                instance._touchOpacityX = Math.Max(Math.Min(10, value), 3);
                instance.touchOpacity = (byte)Math.Min((Math.Max(0, instance._touchOpacityX * 255 / 10)), 255);
            }
        }

        public static int DefaultKKeysCount
        {
            get { return AccountPreferences.DefaultKKeys.Count; }
        }

        public static int DefaultBtnsCount
        {
            get { return AccountPreferences.DefaultBtns.Count; }
        }

    }
}
