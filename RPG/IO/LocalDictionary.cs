using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

/// <summary>
/// A dictionary of localized texts: each key has its words (the first is the text).
/// Read from Content/Data/*.xnb: Int32 count, then for each entry the key, Int32 count of words and the words.
/// </summary>
public class LocalDictionary : Dictionary<string, string[]>
{
    public LocalDictionary() { }

    /// <summary>
    /// The indexer overwrites, so a key repeated in the stream keeps the last words read. A count
    /// of zero gives an empty dictionary.
    /// </summary>
    public LocalDictionary(ContentReader input)
    {
        int count = input.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            string key = input.ReadString();
            string[] words = new string[input.ReadInt32()];
            for (int j = 0; j < words.Length; j++)
                words[j] = input.ReadString();
            this[key] = words;
        }
    }
}
