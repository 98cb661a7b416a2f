/*
 * Extension helpers that give lists, dictionaries, arrays and integer sequences stack- and
 * queue-style operations, removal of default entries, random selection and counting. The random
 * helpers share Globals.rangen; the rest keep no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RPG;
using ProjectOne;

public static class Ext_Enumerable
{
    /// <summary>
    /// Runs func over every element right away and returns a new list, not a lazy sequence.
    /// </summary>
    public static IEnumerable<Tout> ConvertAll<Tin, Tout>(this IEnumerable<Tin> list, Func<Tin, Tout> func)
    {

        List<Tout> result = new List<Tout>();
        foreach (Tin e in list)
        {
            result.Add(func(e));
        }
        return result;
    }
    public static void Compact<T1, T2>(this Dictionary<T1, T2> dict)
        where T2:IEquatable<T2>
    {
        // Keys and values are copied first so entries can be removed while looping; Dictionary
        // enumerates Keys and Values in matching order, so index i pairs them.
        List<T1> keys = dict.Keys.ToList();
        List<T2> vals = dict.Values.ToList();
        T2 nullval = default(T2);

        for (int i = 0; i < vals.Count; i++)
        {
            if (EqualityComparer<T2>.Default.Equals(vals[i], nullval))
                dict.Remove(keys[i]);
        }
    }
    public static bool Contains(this int[] values, int value)
    {
        foreach (int i in values)
        {
            if (i == value)
                return true;
        }
        return false;
    }

    public static T pop<T>(this List<T> a)
    {
        if (a.Count > 0)
        {
            var r = a[a.Count - 1];
            a.RemoveAt(a.Count - 1);
            return r;
        }
        // An empty list gives default(T) rather than throwing, so callers cannot tell an empty
        // list from a stored default.
        return default(T);
    }
    public static T shift<T>(this List<T> a)
    {
        if (a.Count > 0)
        {
            var r = a[0];
            a.Remove(r);
            return r;
        }
        return default(T);
    }

    /// <summary>
    /// Moves each null slot's first later non-null value into it, keeping order and Count: [null,
    /// a, null, b] becomes [a, b, null, null].
    /// </summary>
    public static void Compact<T>(this List<T> a)
    {
        if (a.Count > 0)
        {
            for (int i = 0; i < a.Count - 1; i++)
            {
                if (a[i] == null)
                {
                    for (int j = i + 1; j < a.Count; j++)
                    {
                        if (a[j] != null)
                        {
                            a[i] = a[j];
                            a[j] = default(T);
                            break;
                        }
                    }
                }
            }
        }
    }

    public static void unshift<T>(this List<T> a, T data)
    {
        // When the list is full to its current capacity, the last element is dropped first, so the
        // front insert does not grow the list.
        if (a.Count > 0 && a.Capacity == a.Count)
            a.RemoveAt(a.Count - 1);
        a.Insert(0, data);
    }
    public static List<T> push<T>(this List<T> a, T data)
    {
        a.Add(data);
        return a;
    }
    public static T random<T>(this IEnumerable<T> a)
    {
        // The sequence may be enumerated twice, once to count and once to reach the picked index.
        int c = a.Count();
        if (c == 0) return default(T);
        return a.ElementAt(Globals.rangen.Next(c));
    }
    public static List<T> shuffle<T>(this List<T> a)
    {
        // Each element gets a random key and the sorted list orders them by key, which gives the
        // new order.
        SortedList<int, T> test = new SortedList<int, T>();
        foreach (T c in a)
        {
            test.Add(Globals.rangen.Next(), c);
        }

        return test.Values.ToList();
    }
    public static int sum(this List<int> a)
    {
        int r = 0;
        foreach (int i in a)
        {
            r += i;
        }
        return r;
    }
    public static int max(this List<int> a)
    {
        // An empty list returns int.MinValue.
        int r = int.MinValue;
        foreach (int i in a)
        {
            if (i > r) r = i;
        }
        return r;
    }

    /// <summary>
    /// Count the number of occurences of an int inside an IEnumerable of int
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public static Dictionary<int, int> CountEach(this IEnumerable<int> a)
    {
        var ret = new Dictionary<int, int>();
        int curr;
        foreach (int val in a)
        {
            curr = 0;
            ret.TryGetValue(val, out curr);
            ret[val] = curr + 1;
        }
        return ret;
    }
    /// <summary>
    /// Counts as above, then scales each count by mult; the cast truncates, so 3 occurrences with
    /// mult 0.5 give 1.
    /// </summary>
    public static Dictionary<int, int> CountEach(this IEnumerable<int> a, float mult)
    {
        var ret = new Dictionary<int, int>();
        int curr;
        foreach (int val in a)
        {
            curr = 0;
            ret.TryGetValue(val, out curr);
            ret[val] = curr + 1;
        }
        int[] keys = ret.Keys.ToArray();
        foreach (int k in keys)
        {
            ret[k] = (int)(ret[k] * mult);
        }
        return ret;
    }
}
