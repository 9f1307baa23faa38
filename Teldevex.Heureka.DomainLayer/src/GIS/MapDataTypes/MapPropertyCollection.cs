/*
 * A list of MapProperty items with custom serialization. GetObjectData writes Count and one entry
 * per item, named "Item0", "Item1" and so on. The private constructor reads these back in the same
 * order, and OnDeserialization then drops items whose Property is null. Merge appends only those
 * properties that have no SameProperty match among the existing items.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;


namespace Teldevex.Heureka.DomainLayer.GIS.MapDataTypes
{
    [Serializable()]
    public sealed class MapPropertyCollection : List<MapProperty>, ISerializable, IDeserializationCallback
    {

        public MapPropertyCollection()
        {
        }

        private MapPropertyCollection(SerializationInfo info, StreamingContext context) : base()
        {
            int numItems;
            numItems = info.GetInt32("Count");
            for (int i = 0; i < numItems; i++)
            {
                Add((MapProperty)info.GetValue("Item" + i.ToString(), typeof(MapProperty)));
            }
        }


        /// <summary>
        /// Merge these properties with the already existing properties in this layer
        /// </summary>
        public void Merge(IList<MapProperty> propertiesToAdd)
        {
            List<MapProperty> newProp = new List<MapProperty>();
            foreach (MapProperty mp in propertiesToAdd)
            {
                bool exist = false;
                // Each candidate is compared only with items already in this collection, not with
                // other candidates, so two matching candidates in propertiesToAdd are both added.
                foreach (MapProperty tmp in this)
                {
                    if (mp.SameProperty(tmp))
                    {
                        exist = true;
                        break;
                    }
                }

                if (!exist)
                {
                    newProp.Add(mp);
                }
            }

            //Xml properties last in list
            foreach (MapProperty mp in newProp)
            {
                Add(mp);
            }
        }

        #region Serialization

        public void OnDeserialization(object sender)
        {
            // Walks from the end so RemoveAt does not shift items not yet checked.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (this[i].Property == null) 
                {
                    RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Serialize the property to the specified info.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These keys must match those read by the private constructor.
            info.AddValue("Count", Count);
            for (int i = 0; i < Count; i++)
            {
                info.AddValue("Item" + i.ToString(), this[i]);
            }
        }
        #endregion Serialization

    }
}
