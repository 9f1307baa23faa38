/*
 * A dictionary that can be saved: binary serialization as Dictionary does it, and XML through
 * XmlSerializer (which refuses a plain dictionary), one <item> a pair holding the <key> and the
 * <value> as XmlSerializer writes them. Two of them are equal when they hold the same pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Teldevex.Heureka.BaseLayer.Collections
{
    [Serializable]
    public class DictionarySerializable<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private const string ITEM = "item";
        private const string KEY = "key";
        private const string VALUE = "value";

        public DictionarySerializable()
        {
        }

        protected DictionarySerializable(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// A new dictionary with the same pairs in the same order (the values themselves are not
        /// copied).
        /// </summary>
        public DictionarySerializable<TKey, TValue> Clone()
        {
            var clone = new DictionarySerializable<TKey, TValue>();
            foreach (var pair in this)
                clone.Add(pair.Key, pair.Value);
            return clone;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (!(obj is DictionarySerializable<TKey, TValue> other) || other.Count != Count)
                return false;
            return this.All(pair => other.TryGetValue(pair.Key, out var value) && Equals(pair.Value, value));
        }

        public override int GetHashCode()
        {
            // Independent of the order of the pairs, as Equals is.
            return this.Aggregate(Count, (hash, pair) => hash ^ pair.Key.GetHashCode());
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            bool isEmpty = reader.IsEmptyElement;
            reader.Read();
            if (isEmpty)
                return;
            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement(ITEM);
                reader.ReadStartElement(KEY);
                var key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement(VALUE);
                var value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                this[key] = value;
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (var pair in this)
            {
                writer.WriteStartElement(ITEM);
                writer.WriteStartElement(KEY);
                keySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement(VALUE);
                valueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
