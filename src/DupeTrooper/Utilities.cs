/*
 * Makes the comparison texts the scan passes work on: a name's text in lower case with its white
 * space runs made single spaces, and the lower-case names of an entry's folder and its parents.
 * CountedEntry holds a text with its count.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DupeTrooper
{
    internal static class Utilities
    {
        internal static string RemoveRedundantSpaces(string text)
        {
            return Regex.Replace(text.ToLower(), @"\s+", " ").Trim();
        }

        internal static List<string> LinksBaseNames(PathContainer container, int count, Guid pathId)
        {
            return container.NormalizedParentDirs(count, pathId);
        }
    }

    /// <summary>
    /// Holds a key and the count it was made from.
    /// </summary>
    internal sealed class CountedEntry<K, C>
    {
        internal K Key;
        internal C Count;

        internal CountedEntry(K key, C count)
        {
            Key = key;
            Count = count;
        }
    }
}
