/*
 * Holds ResultProperty items in a List and serializes them itself: a "Count" entry followed by one
 * "Item0", "Item1" and so on entry for each item. Each item is restored through ResultProperty's
 * own deserialization constructor. After the whole graph is deserialized, OnDeserialization
 * removes every item whose property could not be resolved, so consumers only see usable
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// A list of result properties
    /// </summary>
    [Serializable]
    public sealed class ResultPropertyCollection : List<ResultProperty>, ISerializable, IDeserializationCallback
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ResultPropertyCollection()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ResultPropertyCollection class that contains 
        /// elements copied from the specified collection and has sufficient capacity to 
        /// accommodate the number of elements copied.
        /// </summary>
        /// <param name="properties">
        /// The collection whose elements are copied to the new list.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// collection is null.
        /// </exception>
        public ResultPropertyCollection(IEnumerable<ResultProperty> properties)
            : base()
        {
            // AddRange throws when properties is null, as the documented exception says.
            this.AddRange(properties);
        }

        /// <summary>
        /// Deserialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        ResultPropertyCollection(SerializationInfo info, StreamingContext context)
        {
            // The key names and the count must match what GetObjectData writes, or GetInt32 and
            // GetValue throw.
            int count = info.GetInt32("Count");

            for (int i = 0; i < count; i++)
            {
                this.Add((ResultProperty)info.GetValue("Item" + i.ToString(), typeof(ResultProperty)));
            }
        }

        /// <summary>
        /// Implementation of ISerializable
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Count", this.Count);

            for (int i = 0; i < this.Count; i++)
            {
                info.AddValue("Item" + i.ToString(), this[i]);
            }
        }

        /// <summary>
        /// Implementation of IDeserializationCallback
        /// </summary>
        /// <param name="sender">The sender</param>
        public void OnDeserialization(object sender)
        {

            // Walks backwards so removing an item does not shift the indices still to be visited.
            // For example, with three items where items 0 and 2 are unresolved, index 2 goes
            // first, then index 0, leaving one item.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                // If we can not find a property remove it
                if (this[i].Property == null)
                {
                    this.RemoveAt(i);
                }
            }
        }
    }
}
