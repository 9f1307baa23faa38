/*
 * Builds a dotted database name from a property's declaring type's full name and its name,
 * optionally suffixed with a species group.
 */
using System.Reflection;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
  /// <summary>
  /// The PropertyInfoDbNameExtension adds methods to the <c>PropertyInfo</c> class.
  /// </summary>
  public static class PropertyInfoDbNameExtension
  {
    public static string DbName(this PropertyInfo i)
    {
      if (i.DeclaringType == null)
        return i.Name;
      else
        return $"{i.DeclaringType.FullName}.{i.Name}";
    }
    
    /// <summary>
    /// Appends the species group's string form, giving one distinct name per group for the same
    /// property.
    /// </summary>
    public static string DbName(this PropertyInfo i, SpeciesGroupCode sp)
    {
      
      if (i.DeclaringType == null)
        return i.Name;
      else
        return $"{i.DeclaringType.FullName}.{i.Name}.{sp}";
    }
  }
}
