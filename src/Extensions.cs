/*
 * Adds two small helpers: finding the position of the first matching element in any sequence, and
 * cutting a string to a maximum length.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace RPG
{
    public static class Extensions
    {
        /// <summary>
        /// Returns the zero-based position of the first match, or -1 when nothing matches or the
        /// sequence is empty.
        /// </summary>
        public static int FindIndex<T>(this IEnumerable<T> source, Predicate<T> predicate)
        {
            int index = 0;
            foreach (var item in source)
            {
                if (predicate(item))
                    return index;
                index++;
            }
            return -1;
        }

        public static string LimitLength(this string source, int maxLength)
        {
            if (source.Length <= maxLength) return source;
            return source.Substring(0, maxLength);
        }
        public static string LimitLength(this string source, int maxLength, bool add_dots)
        {
            if (source.Length <= maxLength) return source;
            // The dots are added beyond maxLength, e.g. "abcdef" with 3 gives "abc..", which is
            // five characters.
            if (add_dots) return source.Substring(0, maxLength) + "..";
            return source.Substring(0, maxLength);
        }
    }
}
