using System;
using System.Collections.Generic;

namespace RPG
{
    /// <summary>
    /// Extension functions used by the prerendered interface.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Returns the index of the first element in this list that satisfies given predicate.
        /// </summary>
        /// <typeparam name="T">Type of elements.</typeparam>
        /// <param name="source">The enumerable to iterate.</param>
        /// <param name="predicate">The condition to satisfy.</param>
        /// <returns>The index of the first item in this enumerable owning the specified predicate.</returns>
        public static int FindIndex<T>(this IEnumerable<T> source, Predicate<T> predicate)
        {
            int i = 0;
            // Indexes follow enumeration order, and the loop stops at the first match; -1 means no
            // element matched, including an empty source.
            foreach (var item in source)
            {
                if (predicate(item))
                    return i;
                ++i;
            }
            return -1;
        }
        public static string LimitLength(this string source, int maxLength)
        {
            // A negative maxLength throws from Substring once the string is longer than it.
            if (source.Length <= maxLength) return source;
            return source.Substring(0, maxLength);
        }

        /// <summary>
        /// With add_dots the result can exceed maxLength by two characters: "abcdef" limited to 4
        /// gives "abcd..".
        /// </summary>
        public static string LimitLength(this string source, int maxLength, bool add_dots)
        {
            if (source.Length <= maxLength) return source;
            if (add_dots)
                return source.Substring(0, maxLength) + "..";
            return source.Substring(0, maxLength);
        }
    }
}
