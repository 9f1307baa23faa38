/*
 * Sets a property found by name, ignoring case, among the public and non-public instance
 * properties of the static type T rather than the runtime type, and throws ArgumentException when
 * no property matches.
 */
using System;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.Utilities
{

    public class SetProperty
    {
        public static void SetPropertyValue<T>(T item, string propertyName, object value)
        {
            PropertyInfo propertyInfoObj = typeof(T).GetProperty(propertyName, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
            if (propertyInfoObj == null)
                throw new ArgumentException(string.Format("No property '{0}' found on type: {1}", propertyName, typeof(T)));
            propertyInfoObj.SetValue(item, value, null);
        }

    }
}
