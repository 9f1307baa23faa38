/*
 * Lists the entry names held in a SerializationInfo in enumeration order by walking its
 * enumerator. An empty info yields an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.BaseLayer.SerializationManagement
{
    public static class SerializationHelper
    {
        public static IList<string> GetSerializedNames(SerializationInfo info)
        {
            List<string> result = new List<string>();
            SerializationInfoEnumerator enu = info.GetEnumerator();
            while (enu.MoveNext())
            {
                result.Add(enu.Name);
            }
            return result;
        }
    }
}
