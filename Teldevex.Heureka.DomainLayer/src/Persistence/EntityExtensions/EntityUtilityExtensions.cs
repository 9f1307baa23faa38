/*
 * Makes an untracked shallow copy of an entity by reflecting over its public instance properties.
 * It copies the values of the writable ones whose getter is not virtual and that are not marked
 * Browsable(false), and isNotVirtual supplies the virtual filter that CopyEntity uses.
 */
using System.ComponentModel;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions;

/// <summary>
/// Extensions to entities to make them easier to work with
/// </summary>
public static class EntityUtilityExtensions
{
    /// <summary>
    /// Creates a new instance of the entity type, copying property values from the specified entity.
    /// </summary>
    /// <remarks>
    /// This method creates a shallow copy of the current entity. Only public properties that
    /// are not virtual and marked as browsable are copied to the new instance. This is typically used to ensure
    /// that the copied entity is not tracked by Entity Framework, in which case the copy can be considered a fresh
    /// instance for the purposes of Entity framework context / change tracking. 
    /// Changes to non-copied properties, such as those marked as non-browsable, virtual or navigation properties 
    /// will not be reflected in the copy.
    /// </remarks>
    /// <returns>A new <typeparamref name="TEntity"/> instance containing the same property values as the original entity. The copy
    /// is not tracked by Entity Framework which makes it safe to mutate without affecting the original instance.</returns>
    public static TEntity CopyEntity<TEntity>(this TEntity entity) where TEntity : class, new()
    {
        // The parameterless constructor required by the new() constraint gives a fresh object that
        // no context has seen.
        var copy = new TEntity();

        // GET THE PROPERTIES OF THE ENTITYCLASS, FILTER THOSE WHERE THE NAME IS NOT VIRTUAL NOR BROWSABLE. THIS REMOVES NAVIGATION PROPERTIES ETC.
        var entityProperties = typeof(TEntity).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                              .Where(isNotVirtual)
                                              .Where(prop => prop.CanWrite)
                                              .Where(prop => prop.GetCustomAttribute<BrowsableAttribute>()?.Browsable ?? true);

        // Values are assigned as they are, so reference-typed properties in the copy point at the
        // same objects as in the original.
        foreach (var property in entityProperties)
        {
            property.SetValue(copy, property.GetValue(entity));
        }
        return copy;
    }

    /// <summary>
    /// Determines whether the method represented by the specified PropertyInfo is not virtual.
    /// </summary>
    /// <param name="propInfo"></param>
    /// <returns></returns>
    private static bool isNotVirtual(PropertyInfo propInfo)
    {
        // A property with no getter yields null here, and null == false is false, so write-only
        // properties are skipped. IsVirtual is also true for getters that implement an interface
        // member, so those are skipped as well.
        bool? isVirtual = propInfo.GetMethod?.IsVirtual;

        return isVirtual == false;
    }
}
