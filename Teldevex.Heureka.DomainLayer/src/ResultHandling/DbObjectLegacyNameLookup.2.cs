/*
 * Given a table and a column name, this builds the other column names that may have held the same
 * result. It finds the column's ResultProperty and gathers the property's name plus the legacy
 * names from its DbObjectLegacyNamesAttribute. It does the same for the first species code and
 * that code's legacy names. It then combines every property name with every species name through
 * SimulationReader.GetColumnName. Species legacy names are read once by reflection and cached in a
 * static dictionary.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public class DbObjectLegacyNameLookup : IDbObjectLegacyNameLookup
    {
        /// <summary>
        /// Static and assigned in the constructor, so each new instance replaces the mapping that
        /// all instances read.
        /// </summary>
        private static Dictionary<string, Dictionary<string, ResultProperty>> _resultPropertiesMapping;
        private static Dictionary<SpeciesGroupCode, List<string>> _speciesLegacyNames;

        public DbObjectLegacyNameLookup(Dictionary<string, Dictionary<string, ResultProperty>> resultProperties) 
        {
            _resultPropertiesMapping = resultProperties;
        }



        #region IDbObjectLegacyNameLookup Members

        /// <summary>
        /// Returns an empty list when the table has no mapping or the column is not registered for
        /// it. Otherwise it returns every permuted name except the current one.
        /// </summary>
        public List<string> LookupLegacyColumnNames(string tableName, string currentColumnName)
        {
            string key = tableName;
            Dictionary<string, ResultProperty> propertiesForTable;
            _resultPropertiesMapping.TryGetValue(key, out propertiesForTable);
            if (propertiesForTable == null)
                return new List<string>();

            ResultProperty currentProperty;
            if (!propertiesForTable.TryGetValue(currentColumnName, out currentProperty))
                return new List<string>();

            List<string> propertyNames = new List<string>();
            propertyNames.Add(currentProperty.Property.Name);
            DbObjectLegacyNamesAttribute legacyAttribute = DbObjectLegacyNamesAttribute.Get(currentProperty.Property);
            if (legacyAttribute != null)
                propertyNames.AddRange(legacyAttribute.LegacyNames);

            List<string> speciesNames = new List<string>();
            // A property with no species adds a single null species name, so the cross product
            // still yields one candidate per property name. Only the first species is used when
            // there are several.
            if (currentProperty.Species.Count > 0)
            {
                speciesNames.Add(currentProperty.Species[0].ToString());
                speciesNames.AddRange(GetSpeciesLegacyNames(currentProperty.Species[0]));
            }
            else
                speciesNames.Add(null);

            // Example: two property names (current plus one legacy) and three species names give
            // six candidates, minus any that equal currentColumnName.
            return getPermutedColumns(currentColumnName, propertyNames, speciesNames, currentProperty.TreatmentUnitResultType);
        }

        private List<string> getPermutedColumns(string currentColumnName, 
            List<string> propertyNames, List<string> speciesNames, TreatmentUnitResultType treatmentUnitResultType)
        {
            List<string> columnNames = new List<string>();
            foreach (string propertyName in propertyNames)
                foreach (string speciesName in speciesNames)
                {
                    string permutedColumnName = SimulationReader.GetColumnName(propertyName, speciesName, treatmentUnitResultType);
                    // Only the exact current name is removed; duplicate candidates are kept.
                    if (permutedColumnName != currentColumnName)
                        columnNames.Add(permutedColumnName);
                }
            return columnNames;
        }

        private List<string> GetSpeciesLegacyNames(SpeciesGroupCode speciesToLookup)
        {
            // The cache is built on the first call over all SpeciesGroupCode keys of
            // SpeciesCollectionBase<double>. Each key gets a list, which may be empty.
            if (_speciesLegacyNames == null)
            {
                _speciesLegacyNames = new Dictionary<SpeciesGroupCode, List<string>>();
                foreach (SpeciesGroupCode spc in SpeciesCollectionBase<double>.Keys)
                {
                    List<string> legacyNames = new List<string>();
                    _speciesLegacyNames.Add(spc, legacyNames);
                    // Looks up the field on the code's own type whose name matches its ToString(),
                    // so the legacy names come from attributes declared on that field.
                    var field = spc.GetType().GetField(spc.ToString());
                    DbObjectLegacyNamesAttribute legacyNamesAttrib = DbObjectLegacyNamesAttribute.Get(field);
                    if (legacyNamesAttrib != null)
                    {
                        foreach (string legacyName in legacyNamesAttrib.LegacyNames)
                            legacyNames.Add(legacyName);
                    }
                }
            }
            // The indexer throws KeyNotFoundException for a species that is not among the cached
            // keys.
            return _speciesLegacyNames[speciesToLookup];
        }
        #endregion
    }
}
