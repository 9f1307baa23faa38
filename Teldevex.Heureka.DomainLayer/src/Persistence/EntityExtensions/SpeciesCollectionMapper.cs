/*
 * Uses reflection to copy per-species values from a SpeciesCollection into an entity whose columns
 * follow a prefix_species naming pattern. The cached SpeciesNames table gives the text of every
 * SpeciesGroupCode member. SetSpeciesValues finds the entity properties that share the prefix,
 * keys them by the text after the last underscore, and writes one value per species, converting to
 * float or nullable float when the column needs it.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions;

/// <summary>
/// Extensions to the to deal with mapping a speciescollection to a database entity
/// </summary>
internal static class SpeciesCollectionMapper
{
    /// <summary>
    /// Built once from all enum members, so the loop does not call ToString for each species on
    /// every call.
    /// </summary>
    private static readonly IReadOnlyDictionary<SpeciesGroupCode, string> SpeciesNames
        = Enum.GetValues<SpeciesGroupCode>().ToDictionary(e => e, e => e.ToString());

    /// <summary>
    /// Sets the species values for the table based on the speciesCollection and the property name.
    /// </summary>
    /// <remarks>
    /// The method uses reflection to assign values to properties that match the species codes. Ensure that the
    /// property names in the table match the naming convention used for species codes. If propertyName is not
    /// specified, the method attempts to extract it from the caller's argument expression. It is assumed that there
    /// exists a property for each species in the species collection in the database entity.
    /// </remarks>
    /// <param name="table">The table object to be updated with species values. Must not be null.</param>
    /// <param name="speciesCollection">The collection containing species data to be mapped to the table.</param>
    /// <param name="propertyName">The name of the property that matches the parts of the property names in the table by convention. If not
    /// specified, the property name is inferred from the caller's argument expression. Must not be null or
    /// whitespace if explicitly provided.</param>
    /// <exception cref="MissingFieldException">Thrown if a property matching the specified property name cannot be found on the table object.</exception>
    /// <exception cref="KeyNotFoundException">Thrown if a property corresponding to a species code in the collection cannot be found on the table object.</exception>
    public static void SetSpeciesValues(this object table, SpeciesCollection speciesCollection, [CallerArgumentExpression(nameof(speciesCollection))] string propertyName = null!)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(propertyName);
        if (propertyName.Contains('.'))
        {
            // With the caller's argument text, a call that passes stats.Volume receives
            // "stats.Volume", and only "Volume" is kept as the prefix.
            propertyName = propertyName.Split('.', StringSplitOptions.RemoveEmptyEntries).Last();
        }

        // A property named Volume_Xyz is keyed as "Xyz", case-insensitively. Two matching
        // properties that end in the same text make ToDictionary throw ArgumentException.
        var props = table.GetType()
                         .GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty)
                        .Where(prop => prop.Name.StartsWith(propertyName, StringComparison.OrdinalIgnoreCase))
                 .ToDictionary(
            prop => prop.Name.Split('_', StringSplitOptions.RemoveEmptyEntries).Last(),
            StringComparer.OrdinalIgnoreCase
        );

        if (props.Count == 0)
        {
            throw new MissingFieldException(table.GetType().Name, propertyName);
        }

        foreach (var (speciesCode, speciesName) in SpeciesNames)
        {
            // Every enum member must have a column, and only a missing NaN column is tolerated and
            // skipped.
            if (!props.TryGetValue(speciesName, out var prop))
            {
                if (speciesCode != SpeciesGroupCode.Unknown)
                {
                    throw new KeyNotFoundException($"Couldn't find property {propertyName} for species {speciesName}");
                }
                continue;
            }
            var speciesValue = speciesCollection[speciesCode];
            var type = prop.PropertyType;
            // A float column takes ToFloat and a float? column takes ToNullableFloat. Any other
            // property type receives the collection value unchanged, so SetValue throws
            // ArgumentException if the type does not accept it.
            if (type == typeof(float))
            {
                prop.SetValue(table, speciesValue.ToFloat());
            }
            else if (Nullable.GetUnderlyingType(type) == typeof(float))
            {
                prop.SetValue(table, speciesValue.ToNullableFloat());
            }
            else
            {
                prop.SetValue(table, speciesValue);
            }
        }
    }
}
