/*
 * Binary reader and writer extensions for lists, dictionaries and arrays stored as an Int32 count
 * followed by the entries, each entry preceded by a Boolean presence flag. Read<T> and Write<T>
 * mirror each other: a null element is written as false and read back as null, while ReadListSWK
 * stores a default key for an absent entry. ReadDictionarySWKBool reads the whole key list first,
 * then the whole value list, and pairs them by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using RPG;
using ProjectOne;

public static class Ext_Binary
{

    public static List<SelfSwitchKey> ReadListSWK(this BinaryReader br)
    {

        int count = br.ReadInt32();
        List<SelfSwitchKey> result = new List<SelfSwitchKey>(count);
        for (int i = 0; i < count; i++)
        {
            if (br.ReadBoolean())
                result.Add(new SelfSwitchKey(br));
            else
                result.Add(default(SelfSwitchKey));
        }
        return result;
    }

    public static SDictionary<SelfSwitchKey, bool> ReadDictionarySWKBool(this BinaryReader br)
    {
        List<SelfSwitchKey> keys = ReadListSWK(br);
        List<bool> values = br.ReadListBool();

        SDictionary<SelfSwitchKey, bool> sd = new SDictionary<SelfSwitchKey, bool>(keys.Count);

        // Pairs keys and values by index, so the value list must be at least as long as the key
        // list.
        for (int i = 0; i < keys.Count; i++)
            sd[keys[i]] = values[i];

        return sd;
    }

    public static T[] Read<T>(this BinaryReader br) where T : IBinarizable, new()
    {

        int count = br.ReadInt32();
        T[] array = new T[count];
        for (int i = 0; i < count; i++)
        {
            if (br.ReadBoolean())
            {
                array[i] = new T();
                array[i].binary_read(br);
            }
        }
        return array;
    }

    public static void Write<T>(this BinaryWriter bw, T[] array) where T : IBinarizable, new()
    {
        int count = array.Length;
        bw.Write(count);
        for (int i = 0; i < count; i++)
        {
            if (array[i] != null)
            {
                bw.Write(true);
                array[i].binary_write(bw);
            }
            else
                bw.Write(false);
        }
    }
}
