/*
 * Two generic maps: DualKeyDictionary stores one value per key pair by nesting an inner dictionary
 * under each first key, and MultiValueDictionary groups a HashSet of distinct values under each
 * key. Each keeps a private count field that its add and remove paths adjust alongside the
 * collections. DualKeyDictionary checks Contains before every add, remove or lookup and throws on
 * a duplicate or missing pair.
 */
using Analysis;
namespace DupeTrooper
{
    public sealed class DualKeyDictionary<A, B, C>
    {
        /// <summary>
        /// Inner dictionaries exist only while they hold at least one entry, because Remove drops
        /// any that it empties.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<A, System.Collections.Generic.Dictionary<B, C>> dictionary = new System.Collections.Generic.Dictionary<A, System.Collections.Generic.Dictionary<B, C>>();
        public int Count
        {
            get
            {
                return count;
            }
        }

        public bool Contains(A key1, B key2)
        {
            return this.dictionary.ContainsKey(key1) && this.dictionary[key1].ContainsKey(key2);
        }

        public void Add(A key1, B key2, C value)
        {
            if (this.Contains(key1, key2))
            {
                throw new System.ArgumentException(EmbeddedStringTable.ReadString(941));
            }
            // The inner dictionary for key1 is created lazily, on the first Add that uses that
            // key.
            if (!this.dictionary.ContainsKey(key1))
            {
                this.dictionary.Add(key1, new System.Collections.Generic.Dictionary<B, C>());
            }
            this.dictionary[key1].Add(key2, value);
            this.count++;
        }

        public void Remove(A key1, B key2)
        {
            if (!this.Contains(key1, key2))
            {
                throw new System.ArgumentException(EmbeddedStringTable.ReadString(1016));
            }
            this.dictionary[key1].Remove(key2);
            this.count--;
            // Dropping the emptied inner dictionary keeps the outer map free of empty entries and
            // makes ContainsKey(key1) false again.
            if (this.dictionary[key1].Count == 0)
            {
                this.dictionary.Remove(key1);
            }
        }

        public C Value(A key1, B key2)
        {
            if (!this.Contains(key1, key2))
            {
                throw new System.ArgumentException(EmbeddedStringTable.ReadString(1016));
            }
            return this.dictionary[key1][key2];
        }
        private int count;
    }
    public sealed class MultiValueDictionary<A, B>
    {
        private System.Collections.Generic.Dictionary<A, System.Collections.Generic.HashSet<B>> dictionary = new System.Collections.Generic.Dictionary<A, System.Collections.Generic.HashSet<B>>();
        public int Count
        {
            get
            {
                return count;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown key. The returned set is the stored one, so
        /// changes made through it bypass count.
        /// </summary>
        public System.Collections.Generic.HashSet<B> ValueOf(A key)
        {
            return this.dictionary[key];
        }

        public void Add(A key, B value)
        {
            if (!this.dictionary.ContainsKey(key))
            {
                this.dictionary.Add(key, new System.Collections.Generic.HashSet<B>());
            }
            // A value already in the set is skipped, so count moves only for new values. Adding
            // "x" twice under one key leaves one entry.
            if (!this.dictionary[key].Contains(value))
            {
                this.dictionary[key].Add(value);
                this.count++;
            }
        }

        public bool ContainsKey(A key)
        {
            return this.dictionary.ContainsKey(key);
        }

        public void RemoveKey(A key)
        {
            if (this.dictionary.ContainsKey(key))
            {
                // The set's size is read and subtracted from count before the key is removed, so this
                // step must run while the set is still reachable.
                this.count -= this.dictionary[key].Count;
                this.dictionary.Remove(key);
            }
        }

        /// <summary>
        /// This is a live view of the keys, so calling Add or RemoveKey while enumerating it
        /// invalidates the enumeration.
        /// </summary>
        public System.Collections.Generic.Dictionary<A, System.Collections.Generic.HashSet<B>>.KeyCollection Keys
        {
            get
            {
                return this.dictionary.Keys;
            }
        }
        private int count;
    }
}
