/*
 * A set of values that can itself serve as a key: two sets holding the same values are equal and
 * hash alike whatever the order they were added in, so a dictionary keyed by species sets finds an
 * entry from any set with the same species. ToString lists the values separated by commas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.BaseLayer.Arrays
{
    [Serializable]
    public class KeySet<T> : HashSet<T>
    {
        public KeySet()
        {
        }

        public KeySet(IEnumerable<T> values) : base(values)
        {
        }

        public KeySet(T value)
        {
            Add(value);
        }

        protected KeySet(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public void AddRange(IEnumerable<T> values)
        {
            UnionWith(values);
        }

        public KeySet<T> Clone()
        {
            return new KeySet<T>(this);
        }

        public override bool Equals(object obj)
        {
            return obj is KeySet<T> other && Count == other.Count && SetEquals(other);
        }

        public override int GetHashCode()
        {
            // XOR does not depend on the order of the values.
            int hash = 0;
            foreach (var value in this)
                hash ^= value == null ? 0 : Comparer.GetHashCode(value);
            return hash;
        }

        public override string ToString()
        {
            return string.Join(", ", this.Select(v => v?.ToString()));
        }
    }
}
