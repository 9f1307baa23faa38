/*
 * Finds the older column names that a result column may have been stored under. It looks the
 * column up in the table's result-property mapping, pairs the property's current and legacy names
 * with the species' current and legacy names, and builds each pair into a column name through
 * SimulationReader.GetColumnName.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling;

public class DbObjectLegacyNameLookup : IDbObjectLegacyNameLookup
{
	/// <summary>
	/// The field is static, so each new instance replaces the mapping for every instance.
	/// </summary>
	private static Dictionary<string, Dictionary<string, ResultProperty>> _resultPropertiesMapping;
	private static Dictionary<SpeciesGroupCode, List<string>> _speciesLegacyNames;

	public DbObjectLegacyNameLookup(Dictionary<string, Dictionary<string, ResultProperty>> resultProperties)
	{
		_resultPropertiesMapping = resultProperties;
	}

	public List<string> LookupLegacyColumnNames(string tableName, string currentColumnName)
	{
		_resultPropertiesMapping.TryGetValue(tableName, out var columnNameMapping);
		if (columnNameMapping == null)
			return new List<string>();

		// An unmapped table or column gives an empty list rather than an error.
		if (!columnNameMapping.TryGetValue(currentColumnName, out var resultProperty))
			return new List<string>();

		var propertyNames = new List<string> {resultProperty.Property.Name};
		var legacyNames =
			DbObjectLegacyNamesAttribute.Get(resultProperty.Property);
		if (legacyNames != null)
			propertyNames.AddRange(legacyNames.LegacyNames);

		var speciesNames = new List<string>();
		// Only the first species is used. A property with no species adds a single null species,
		// so each property name still yields one column.
		if (resultProperty.Species.Count > 0)
		{
			speciesNames.Add(resultProperty.Species[0].ToString());
			speciesNames.AddRange(GetSpeciesLegacyNames(resultProperty.Species[0]));
		}
		else
		{
			speciesNames.Add(null);
		}

		// For example, one legacy property name and one legacy species name give 2 x 2 = 4
		// candidates, minus any that equals the current name.
		return getPermutedColumns(currentColumnName, propertyNames, speciesNames, resultProperty.TreatmentUnitResultType);
	}

	private List<string> getPermutedColumns(string currentColumnName, List<string> propertyNames, List<string> speciesNames,
		TreatmentUnitResultType treatmentUnitResultType)
	{
		var permutated = new List<string>();
		foreach (var propName in propertyNames)
		{
			foreach (var spec in speciesNames)
			{
				var columnName = SimulationReader.GetColumnName(propName, spec, treatmentUnitResultType);
				if (columnName == currentColumnName)
					continue;
				permutated.Add(columnName);
			}
		}
		return permutated;
	}

	private List<string> GetSpeciesLegacyNames(SpeciesGroupCode speciesToLookup)
	{
		if (_speciesLegacyNames == null)
		{
			// The cache is built once for every key in SpeciesCollectionBase<double>.Keys. A
			// species outside that set makes the indexer at the return throw KeyNotFoundException.
			_speciesLegacyNames = new Dictionary<SpeciesGroupCode, List<string>>();
			// Cache all species mappings
			foreach (var key in SpeciesCollectionBase<double>.Keys)
			{
				var legacyNames = new List<string>();
				_speciesLegacyNames.Add(key, legacyNames);
				// Legacy names come from an attribute on the enum field whose name matches the
				// species key.
				var attribute = DbObjectLegacyNamesAttribute.Get(key.GetType().GetField(key.ToString()));
				if (attribute != null)
					foreach (var legacyName in attribute.LegacyNames)
						legacyNames.Add(legacyName);
			}
		}

		return _speciesLegacyNames[speciesToLookup];
	}
}
