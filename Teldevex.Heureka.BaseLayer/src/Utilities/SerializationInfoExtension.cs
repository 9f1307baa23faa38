using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class SerializationInfoExtension
    {
        /// <summary>
        /// Look for a value in the <see cref="SerializationInfo"/> for a value of type <typeparamref name="T"/> with the <paramref name="key"/>, returns if there is one, put the value in out value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool TryGetValue<T>(this SerializationInfo info, string key, out T value)
        {
            // SerializationInfo has no lookup that reports absence without throwing, so entries
            // are scanned by name; this is linear in the entry count.
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Name == key)
                {
                    // The cast throws if the stored value cannot be converted to T; only a missing
                    // key returns false.
                    value = (T)info.GetValue(key, typeof (T));
                    return true;
                }
            }
            // Missing key leaves value as default(T).
            value = default(T);
            return false;
        }

        public static bool ContainsKey(this SerializationInfo info, string key)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Name == key)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Serializes and adds a collection to the save info.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info"></param>
        /// <param name="name"></param>
        /// <param name="data"></param>
        public static void AddCollection<T>(this SerializationInfo info, string name, ICollection<T> data)
        {
            // The collection is written into a single binary blob stored under one name; read it
            // back with GetCollection using the same T.
            using (var writer = SerializationWriter.GetWriter())
            {
                writer.Write(data);
                writer.AddToInfo(info, name);
            }
        }

        /// <summary>
        /// Reads the serialized collection with name <paramref name="name"/> from the save info.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static IList<T> GetCollection<T>(this SerializationInfo info, string name)
        {
            using (var reader = SerializationReader.GetReader(info, name))
            {
                return reader.ReadList<T>();
            }
        }

        /// <summary>
        /// Serializes and adds a dictionary to the save info.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info"></param>
        /// <param name="name"></param>
        /// <param name="dictionary"></param>
        public static void AddDictionary<T, U>(this SerializationInfo info, string name,
                                                 IDictionary<T, U> dictionary)
            where U : ISerializable
        {
            using (var writer = SerializationWriter.GetWriter())
            {
                ((BinaryWriter)writer).Write(dictionary.Count);
                foreach (var kv in dictionary)
                {
                    writer.WriteObject(kv.Key);
                    writer.WriteObject(kv.Value);
                }
                writer.AddToInfo(info, name);
            }
            
        }

        /// <summary>
        /// Reads the serialized dictionary with name <paramref name="name"/> from the save info.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="info"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static IDictionary<T, U> GetDictionary<T,U>(this SerializationInfo info, string name)
        {
            // Values may not be of type U and Convert.ChangeType then throws, since it requires
            // IConvertible for a real conversion.
            IDictionary<T, U> dictionary = new Dictionary<T, U>();
            using (var reader = SerializationReader.GetReader(info, name))
            {
                var count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    // Keys are converted with Convert.ChangeType, so a stored int can come back as
                    // another numeric T.
                    var key = (T)Convert.ChangeType(reader.ReadObject(), typeof(T));
                    var value = (U)Convert.ChangeType(reader.ReadObject(), typeof(U));
                    // Null keys are dropped, and a repeated key keeps its last value instead of
                    // throwing.
                    if (key != null) dictionary[key] = value;
                }
            }
            return dictionary;
        }
    }
}
