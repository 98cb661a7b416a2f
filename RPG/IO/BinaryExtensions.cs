/*
 * Writes lists and arrays as an Int32 count followed by each element, in the form of its runtime
 * type. Reads back lists, arrays and dictionaries of fixed element types. Nothing records the
 * element type, so a reader must call the method that matches what was written, in the same order.
 * Dictionaries are rebuilt from two lists read one after the other, keys first, and joined by
 * position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

/// <summary>
/// Binary form of the lists, arrays and dictionaries that the game and database objects save:
/// Int32 count, then each element (an IBinarizable element after a bool that says it is there);
/// a dictionary is its keys as a list, then its values as a list.
/// </summary>
public static class BinaryExtensions
{
    private static void WriteElement(BinaryWriter bw, object value)
    {
        // The type tests run in this order. A null element matches none of them and reaches the
        // null branch.
        if (value is int) bw.Write((int)value);
        else if (value is bool) bw.Write((bool)value);
        else if (value is string) bw.Write((string)value);
        else if (value is float) bw.Write((float)value);
        else if (value is long) bw.Write((long)value);
        else if (value is double) bw.Write((double)value);
        else if (value is DateTime) bw.Write(((DateTime)value).Ticks);
        else if (value is Color) bw.Write(((Color)value).PackedValue);
        else if (value is IBinarizable)
        {
            // The true flag marks a present IBinarizable object, while a null element writes
            // false. A reader can therefore tell the two apart before reading the object.
            bw.Write(true);
            ((IBinarizable)value).binary_write(bw);
        }
        else if (value == null)
            bw.Write(false);
        else
            throw new NotSupportedException("binary_write of " + value.GetType());
    }

    public static void binary_write<T>(this List<T> list, BinaryWriter bw)
    {
        // The count comes first, so a reader can size its result before reading the elements.
        bw.Write(list.Count);
        foreach (T item in list)
            WriteElement(bw, item);
    }

    public static void binary_write<T>(this T[] array, BinaryWriter bw)
    {
        bw.Write(array.Length);
        foreach (T item in array)
            WriteElement(bw, item);
    }

    public static int[] ReadArrayInt32(this BinaryReader br)
    {
        // Uses the same stream layout as a list, so an Int32 array and an Int32 list can read each
        // other's data.
        return ReadListInt32(br).ToArray();
    }

    public static long[] ReadArrayInt64(this BinaryReader br)
    {
        // A negative count read from damaged data makes this array allocation throw
        // OverflowException. The list readers throw ArgumentOutOfRangeException from the List
        // capacity in the same case.
        long[] result = new long[br.ReadInt32()];
        for (int i = 0; i < result.Length; i++)
            result[i] = br.ReadInt64();
        return result;
    }

    public static bool[] ReadArrayBool(this BinaryReader br)
    {
        return ReadListBool(br).ToArray();
    }

    public static List<int> ReadListInt32(this BinaryReader br)
    {
        int count = br.ReadInt32();
        List<int> result = new List<int>(count);
        for (int i = 0; i < count; i++)
            result.Add(br.ReadInt32());
        return result;
    }

    public static List<string> ReadListString(this BinaryReader br)
    {
        int count = br.ReadInt32();
        List<string> result = new List<string>(count);
        for (int i = 0; i < count; i++)
            result.Add(br.ReadString());
        return result;
    }

    public static List<float> ReadListSingle(this BinaryReader br)
    {
        int count = br.ReadInt32();
        List<float> result = new List<float>(count);
        for (int i = 0; i < count; i++)
            result.Add(br.ReadSingle());
        return result;
    }

    public static List<bool> ReadListBool(this BinaryReader br)
    {
        int count = br.ReadInt32();
        List<bool> result = new List<bool>(count);
        for (int i = 0; i < count; i++)
            result.Add(br.ReadBoolean());
        return result;
    }

    private static SDictionary<TKey, TValue> Zip<TKey, TValue>(List<TKey> keys, List<TValue> values)
    {
        SDictionary<TKey, TValue> result = new SDictionary<TKey, TValue>(keys.Count);
        // keys drives the loop, so extra values are ignored, and fewer values than keys throw
        // ArgumentOutOfRangeException.
        for (int i = 0; i < keys.Count; i++)
            result[keys[i]] = values[i];
        return result;
    }

    public static SDictionary<int, int> ReadDictionaryInt32Int32(this BinaryReader br)
    {
        // C# evaluates arguments left to right, so the key list is read before the value list,
        // which matches the order they were written in.
        return Zip(ReadListInt32(br), ReadListInt32(br));
    }

    public static SDictionary<string, int> ReadDictionaryStringInt32(this BinaryReader br)
    {
        return Zip(ReadListString(br), ReadListInt32(br));
    }

    public static SDictionary<int, bool> ReadDictionaryInt32Bool(this BinaryReader br)
    {
        return Zip(ReadListInt32(br), ReadListBool(br));
    }

    public static Color ReadColor(this BinaryReader br)
    {
        return new Color() { PackedValue = br.ReadUInt32() };
    }
}
