/*
 * Sets a property by name through reflection. The name is matched case-insensitively among public
 * and non-public instance properties, and a missing property throws ArgumentException.
 */
using System;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public class SetProperty 
    {
        public static void SetPropertyValue<T>(T item, string propertyName, object? value)
        {
            // The lookup uses the static type T, not the runtime type of item.
            var prop = typeof(T).GetProperty(propertyName, BindingFlags.IgnoreCase | BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
            if (prop == null)
            {
                throw new ArgumentException($"No property '{propertyName}' found on type: {typeof(T)}");
            }
            prop.SetValue(item, value, null);
        }
    }
}
