/*
 * Builds database property names from a property's declaring type's full name and the property
 * name, optionally followed by a species group; with no declaring type only the bare name is
 * returned.
 */
using System.Reflection;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public static class PropertyInfoDbNameExtension
    {
        public static string DbName(this PropertyInfo i)
        {
            if (i.DeclaringType == null) return i.Name;
            return i.DeclaringType.FullName + "." + i.Name;
        }
        public static string DbName(this PropertyInfo i, SpeciesGroupCode sp)
        {
            // With no declaring type, the species group is left out as well.
            if (i.DeclaringType == null) return i.Name;
            return string.Format("{0}.{1}.{2}", i.DeclaringType.FullName, i.Name, sp);
        }
    }
}
