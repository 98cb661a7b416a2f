/*
 * Builds data-file locations from the current language. The dictionary and quest paths use
 * Vocab.lang, the script and text-file paths use Vocab.language_abbrev, and item_en is fixed to
 * English. Each path is rebuilt on every read, so a language change applies on the next read.
 */
using System;

namespace ProjectOne
{
    static class Paths
    {
        public static string item { get { return String.Format("Data/Item_Dictionary_{0}", Vocab.lang); } }
        public static string item_en { get { return "Data/Item_Dictionary_eng"; } }
        public static string data { get { return String.Format("Data/Event_Dictionary_{0}", Vocab.lang); } }
        public static string quests { get { return String.Format("Data/QuestLog_{0}", Vocab.lang); } }
        public static string Sidequests { get { return String.Format("Scripts/Sidequests_{0}", Vocab.language_abbrev); } }
        public static string HelpPages { get { return String.Format("Content/Data/HelpPages_{0}.txt", Vocab.language_abbrev); } }
        public static string Credits { get { return String.Format("Content/Data/Credits_{0}.txt", Vocab.language_abbrev); } }
    }
}
