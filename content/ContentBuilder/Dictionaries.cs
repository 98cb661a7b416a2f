// Dictionaries: the LocalDictionary .xnb files (reader ProjectOne.CustomLocalDictionary): Data/Vocab_<lang> from
// content/Vocab/Vocab_<lang>.txt, and Data/Event_Dictionary_<lang>, Item_Dictionary_<lang>, QuestLog_<lang>, Scripts/Sidequests_<LANG>
// from Texts.cs. Payload: Int32 count, then for each entry the key, Int32 count of words and the words.
using System;
using System.Collections.Generic;
using System.IO;

namespace ContentBuilder
{
    static class Dictionaries
    {
        /// <summary>
        /// The language index l selects both the file suffix and the text column in Texts.Of, so
        /// Program.Languages and the Texts tables must use the same order.
        /// </summary>
        public static void Write(string data, string vocabFolder)
        {
            for (int l = 0; l < Program.Languages.Length; l++)
            {
                string lang = Program.Languages[l];
                string vocab = Path.Combine(vocabFolder, "Vocab_" + lang + ".txt");
                // A missing vocab file skips only that one dictionary and prints a warning; the
                // other four are still written.
                if (File.Exists(vocab))
                    WriteDictionary(Path.Combine(data, "Vocab_" + lang + ".xnb"), ReadVocab(vocab));
                else
                    Console.Error.WriteLine("ContentBuilder: no " + vocab + "; Data/Vocab_" + lang + " skipped");
                WriteDictionary(Path.Combine(data, "Event_Dictionary_" + lang + ".xnb"), Texts.Of(Texts.Events, l));
                WriteDictionary(Path.Combine(data, "Item_Dictionary_" + lang + ".xnb"), Texts.Of(Texts.ItemNames, l));
                WriteDictionary(Path.Combine(data, "QuestLog_" + lang + ".xnb"), Texts.Of(Texts.Quests, l));
                // Scripts is a sibling of the data folder and is created before the write. The
                // name uses the upper-case language, so "en" gives Sidequests_EN.xnb.
                Directory.CreateDirectory(Path.Combine(data, "..", "Scripts"));
                WriteDictionary(Path.Combine(data, "..", "Scripts", "Sidequests_" + lang.ToUpperInvariant() + ".xnb"), Texts.Of(Texts.Sidequests, l));
            }
        }

        /// <summary>Lines "key TAB word TAB word...", "#" comment lines, "\n" a newline inside a word.</summary>
        public static List<KeyValuePair<string, string[]>> ReadVocab(string path)
        {
            List<KeyValuePair<string, string[]>> entries = new List<KeyValuePair<string, string[]>>();
            foreach (string line in File.ReadAllLines(path))
            {
                // Empty lines and lines starting with "#" are skipped; all other lines become
                // entries in file order, duplicates included.
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] parts = line.Split('\t');
                // A line with only a key still gets one empty word. For example, "title" gives [""
                // ], while "yes\tSi\tOk" gives key "yes" with ["Si", "Ok"].
                string[] words = new string[Math.Max(1, parts.Length - 1)];
                for (int i = 0; i < words.Length; i++)
                    words[i] = i + 1 < parts.Length ? parts[i + 1].Replace("\\n", "\n") : "";
                entries.Add(new KeyValuePair<string, string[]>(parts[0], words));
            }
            return entries;
        }

        static void WriteDictionary(string path, List<KeyValuePair<string, string[]>> entries)
        {
            Xnb.Write(path, Xnb.Reader("CustomLocalDictionary"), bw =>
            {
                bw.Write(entries.Count);
                foreach (KeyValuePair<string, string[]> e in entries)
                {
                    // BinaryWriter.Write(string) writes a length prefix and then UTF-8 bytes.
                    bw.Write(e.Key);
                    bw.Write(e.Value.Length);
                    foreach (string w in e.Value)
                        bw.Write(w);
                }
            });
        }
    }
}
