using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;


namespace Teldevex.Heureka.BaseLayer.Utilities
{
    /// <summary>
    /// Copies public properties to and from a SerializationInfo by reflection, keyed by property
    /// name.
    /// </summary>
    public class PropertySerializer
	{
        /// <summary>Saves all public, readable, settable, non transient properties to SerializationInfo, suitable for a public Object.GetObjectData method</summary>
        /// <param name="item"></param>
        /// <param name="info"></param>
        public static void Serialize(object item, SerializationInfo info)
        {
            foreach (var pi in GetPublicProperties(item))
            {
                var t = pi.PropertyType;
                var v = pi.GetValue(item, null);  // null/nothing = no indexes to index into array
                // Stored with the declared property type, so Deserialize can read it back with the
                // same type.
                info.AddValue(pi.Name, v, t);
            }
        }

        /// <summary>Restores all public, readable, settable, non transient properties from the given SerializationInfo, suitable for a public Sobject constructor</summary>
        /// <param name="item"></param>
        /// <param name="info"></param>
        public static void Deserialize(object item, SerializationInfo info)
        {
            foreach (var pi in GetPublicProperties(item))
            {
                // Properties missing from the info or of a changed type are skipped, so older
                // saved data still loads with defaults left in place.
                try
                {
                    var t = pi.PropertyType;
                    var v = info.GetValue(pi.Name, t);
                    pi.SetValue(item, v, null);  // set the value but with no indexes
                }
                catch (SerializationException)
                {
                    // do not throw when a serialization issue
                }
                catch (InvalidCastException)
                {
                    //ignore invalid cast
                }
            }

            // Project items are marked saved after loading, since the restored state matches what
            // was stored.
            if (item is Projects.IProjectItem)
                (item as Projects.IProjectItem).SetSaved();
        }

        /// <summary>Not readonly, not writeonly, not indexed, is public</summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static IEnumerable<PropertyInfo> GetPublicProperties(object item)
        {
            // Excludes read-only, write-only, indexed and opted-out properties.
            return item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x =>
                                                                                              x.CanRead && x.CanWrite 
                                                                                            && x.GetIndexParameters().Length == 0
                                                                                            && IsSerializableProperty(x)
                                                                                            );

        }

        private static bool IsSerializableProperty(PropertyInfo pi)
        {
            // Properties without the attribute are included; only an attribute with Serializable
            // false excludes one.
            var att = pi.GetAttribute<SerializablePropertyAttribute>();
            return att == null || att.Serializable;
        }
    }
}
