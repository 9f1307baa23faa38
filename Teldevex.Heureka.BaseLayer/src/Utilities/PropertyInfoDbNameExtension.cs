/*
 * Builds a property's qualified name by prefixing its declaring type's full name, and falls back
 * to the bare name when there is no declaring type.
 */
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class PropertyInfoDbNameExtension
    {
        public static string DbName(this PropertyInfo i)
        {
            if (i.DeclaringType == null)
            {
                return i.Name;
            }
            else
            {
                // Example: property Id on type Shop.Order yields "Shop.Order.Id".
                return i.DeclaringType.FullName + "." + i.Name;
            }
        }
    }
}
