/*
 * The settings of the plugins chosen in a control table, by setting key. It is saved with the
 * table, and a cloned table gets its own copy, so changing a setting in the copy leaves the
 * original as it was.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.Collections;

namespace Teldevex.Heureka.BaseLayer.PluginHandling
{
    [Serializable]
    public class PluginDictionarySerializable<TKey, TValue> : DictionarySerializable<TKey, TValue>
    {
        public PluginDictionarySerializable()
        {
        }

        protected PluginDictionarySerializable(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public PluginDictionarySerializable<TKey, TValue> Clone()
        {
            var clone = new PluginDictionarySerializable<TKey, TValue>();
            foreach (var pair in this)
                clone.Add(pair.Key, pair.Value);
            return clone;
        }
    }
}
