/*
 * Returns the first T-typed attribute on the property itself, ignoring inherited ones, or null
 * when none exists.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class PropertyInfoAttributeExtension
    {
        public static T GetAttribute<T>(this PropertyInfo info)
            where T : Attribute
        {
            return (info.GetCustomAttributes(false).OfType<T>().FirstOrDefault());
        }
    }
}
