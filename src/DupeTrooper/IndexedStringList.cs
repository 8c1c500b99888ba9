/*
 * Gives each distinct text a lasting number by storing number-text pairs in a
 * ValueSearchableDictionary, so a text can be turned into its number and back. Numbers start at 1
 * and rise by one for each new text, and nothing here removes entries.
 */
using System.Collections.Generic;

namespace DupeTrooper {
    /// <summary>
    /// A class where are stored many strings, indexed by numbers.
    /// </summary>
    public sealed class IndexedStringList {
        private ValueSearchableDictionary<long, string> list =
            new ValueSearchableDictionary<long, string>();

        /// <summary>
        /// Create a new, empty IndexedStringList.
        /// </summary>
        public IndexedStringList() { }

        /// <summary>
        /// Adds a specified string to the list if it's not present, and return its index.
        /// </summary>
        /// <param name="text">The string to add. If it's already present, the
        /// function will return the existing index.</param>
        /// <returns>The index of the specified string.</returns>
        public long AddIfNotPresent(string text) {
            if (!list.ContainsValue(text)) {
                // No entries are ever removed, so Count+1 is always unused. The first text gets 1
                // and a second distinct text gets 2. Adding the first text again returns 1 without
                // growing the list.
                long index = list.Count + 1;
                list.Add(index, text);
                return index;
            } else
                return list.KeyOf(text);
        }

        /// <summary>
        /// Gets a string stored in the list, searching by its index.
        /// </summary>
        /// <param name="index">The index of the string to search.</param>
        /// <returns>The string stored at the specified index.</returns>
        /// <exception cref="KeyNotFoundException">Thrown when index not present in list.</exception>
        public string this[long index] {
            get { return list.ValueOf(index); }
        }
    }
}
