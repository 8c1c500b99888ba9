/*
 * Keeps pairs in two Dictionary instances, one mapping keys to values and one mapping values back
 * to keys, so a lookup in either direction is a single hash lookup. Every change goes through Add,
 * RemoveByKey or RemoveByValue. Each of these updates both maps and the counter together, so the
 * two maps stay mirror images and count equals their size. Add checks both sides before writing to
 * either map, so a rejected pair leaves everything unchanged. Looking up a missing key or value
 * throws instead of returning a default.
 */
using System;
using System.Collections.Generic;

namespace DupeTrooper {
    /// <summary>
    /// A dictionary that contains two cross-referential dictionaries, allowing a quick search of pairs either by key or by value.
    /// </summary>
    /// <typeparam name="A">The type of the keys of the dictionary.</typeparam>
    /// <typeparam name="B">The type of the values of the dictionary.</typeparam>
    public sealed class ValueSearchableDictionary<A, B> {
        /// <summary>
        /// The mutating methods keep this in step with the maps by hand. It is a long so that
        /// IndexedStringList can hand it out directly as the next number.
        /// </summary>
        private long count = 0;
        private Dictionary<A, B> dictionary = new Dictionary<A, B>(); 
        private Dictionary<B, A> reverseDictionary = new Dictionary<B, A>();

        /// <summary>
        /// Create a new, empty object.
        /// </summary>
        public ValueSearchableDictionary() {
        }

        /// <summary>
        /// Gets the number of pairs in the dictionary.
        /// </summary>
        public long Count {
            get { return count; }
        }

        /// <summary>
        /// Adds a new pair to the dictionary.
        /// </summary>
        /// <param name="key">The key of the new pair.</param>
        /// <param name="value">The value of the new pair.</param>
        /// <exception cref="ArgumentException">Thrown when the key or the value are already present in the dictionary</exception>
        public void Add(A key, B value) {
            // Both checks run before either map is written, so a duplicate on the value side
            // cannot leave a half-added pair in the forward map. A null key or value makes the
            // underlying Dictionary throw ArgumentNullException here.
            if (ContainsKey(key)) {
                throw new ArgumentException(string.Format("{0} already present", key));
            }
            if (ContainsValue(value)) {
                throw new ArgumentException(string.Format("{0} already present", value));
            }
            dictionary.Add(key, value);
            // The checks above ensure this mirror entry cannot collide, so both maps always grow
            // together.
            reverseDictionary.Add(value, key);
            ++count;
        }

        /// <summary>
        /// Removes from the dictionary the pair with the specified key.
        /// </summary>
        /// <param name="key">The key of the pair to remove.</param>
        /// <exception cref="ArgumentException">Thrown when specified key isn't present in the dictionary.</exception>
        public void RemoveByKey(A key) {
            if (!ContainsKey(key)) {
                throw new ArgumentException(string.Format("{0} not present", key));
            }
            // The value must be read before the forward entry is removed, because it is the only
            // way to find the matching entry in the reverse map.
            B value = dictionary[key];
            dictionary.Remove(key);
            reverseDictionary.Remove(value);
            --count;
        }

        /// <summary>
        /// Removes from the dictionary the pair with the specified value.
        /// </summary>
        /// <param name="value">The value of the pair to remove.</param>
        /// <exception cref="ArgumentException">Thrown when specified value isn't present in the dictionary.</exception>
        public void RemoveByValue(B value) {
            if (!ContainsValue(value)) {
                throw new ArgumentException(string.Format("{0} not present", value));
            }
            // The reverse map supplies the key needed to remove the forward entry, mirroring
            // RemoveByKey.
            A key = reverseDictionary[value];
            reverseDictionary.Remove(value);
            dictionary.Remove(key);
            --count;
        }

        /// <summary>
        /// Searches the value of a pair by its key.
        /// </summary>
        /// <param name="key">The key to look for.</param>
        /// <returns>The value of the pair that contains the specified key.</returns>
        /// <exception cref="KeyNotFoundException">Thrown when key is not present in the dictionary.</exception>
        public B ValueOf(A key) {
            // A missing key throws KeyNotFoundException straight from the Dictionary indexer, so
            // callers that are not sure should check ContainsKey first.
            return dictionary[key];
        }

        /// <summary>
        /// Searches the key of a pair by its value.
        /// </summary>
        /// <param name="value">The value to look for.</param>
        /// <returns>The key of the pair that contains the specified value.</returns>
        /// <exception cref="KeyNotFoundException">Thrown when value is not present in the dictionary.</exception>
        public A KeyOf(B value) {
            return reverseDictionary[value];
        }

        /// <summary>
        /// Gets whether the dictionary contains a specified key.
        /// </summary>
        /// <param name="key">The key to look for in the dictionary.</param>
        /// <returns>True if the key is present, otherwise false.</returns>
        public bool ContainsKey(A key) {
            return dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Gets whether the dictionary contains a specified value.
        /// </summary>
        /// <param name="value">The value to look for in the dictionary.</param>
        /// <returns>True if the value is present, otherwise false.</returns>
        public bool ContainsValue(B value) {
            return reverseDictionary.ContainsKey(value);
        }
    }
}
