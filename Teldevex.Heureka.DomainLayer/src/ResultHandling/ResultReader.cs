/*
 * Records which entity properties and species groups to report before treatment, after treatment
 * or for the treatment itself, and turns result tables into readable output. Callers register
 * properties through AddProperty into one of three dictionaries chosen by TreatmentUnitResultType,
 * and derived readers build the DataSet from them in GetResultDataSet. Column names come from the
 * abstract GetColumnName and GetColumnDisplayName, which the ResultProperty overloads extend with
 * species suffixes. After a table is filled, UpdateDisplayNames and ConvertEnumsInTableToStrings
 * rewrite its trailing columns using ColumnMetaData, while FormatValue and
 * FormatValueForPivotedTable merge and round cell values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using System.Globalization;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.HabitatModel;
using Teldevex.Heureka.BaseLayer.Reflection;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	/// <summary>
	/// Describes one result column. UpdateDisplayNames and ConvertEnumsInTableToStrings match
	/// entries to the last table columns by position, so the order of entries must follow the
	/// column order.
	/// </summary>
	public struct ColumnMetaData
	{
		public PropertyInfo Property;
		public TreatmentUnitResultType ResultType;
		public SpeciesGroupCode? Species;
        public string CustomName;
        public string CustomDescription;
        /// <summary>
        /// Columns built this way always count as before-treatment and carry no species group.
        /// </summary>
        public ColumnMetaData(PropertyInfo property, string customName = null, string customDescription = null)
		{
			Property = property;
			ResultType = TreatmentUnitResultType.Before;
			Species = null;
            CustomName = customName;
            CustomDescription = customDescription;
        }
		/// <summary>
		/// Leaves the custom name and description null, so names depend only on property, result
		/// type and species.
		/// </summary>
		public ColumnMetaData(PropertyInfo property, TreatmentUnitResultType resultType, SpeciesGroupCode? species)
		{
			Property = property;
			ResultType = resultType;
			Species = species;
			CustomName = null;
			CustomDescription = null;
		}
	 }

	

    public abstract partial class ResultReader
    {
        private bool _useDisplayNames = false;
        private bool _useShortDisplayNames = false;

        public bool CleanColumnNames { get; set; } = true;

        /// <summary>
        /// Starts with empty property dictionaries, enum codes left as numbers and rounding
        /// switched on.
        /// </summary>
        protected ResultReader()
        {
            BeforeProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
            AfterProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
			TreatmentProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
            ConvertEnumsToStrings = false;
            RoundNumericValues = true;
        }

        /// <summary>
        /// The simulation that the result is reading from.
        /// This can be used to add/set custom column metadata.
        /// </summary>
        public abstract ISimulation Simulation { get; }

        public abstract string GetColumnDisplayName(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType);
        /// <summary>
        /// A null species means the column is not split by species; the ResultProperty overloads
        /// below rely on this by passing null and appending species names themselves.
        /// </summary>
        public abstract string GetColumnName(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType);

        public abstract string GetTableName(Type t);
        public abstract void GetMinMax(PropertyInfo property, TreatmentUnitResultType treatmentUnitResultType, SpeciesGroupCode? species, out int min, out int max);
        public abstract void GetMinMax(PropertyInfo property, TreatmentUnitResultType treatmentUnitResultType, SpeciesGroupCode? species, out double min, out double max);
        
        public bool ReadArea { get; set; }

        /// <summary>
        /// Set this to true to convert enums to strings in the returned result.
        /// </summary>
        public bool ConvertEnumsToStrings { get; set; }

        /// <summary>
        /// Specify if you want to obtain the actual name of the entity instead of the ID values.
        /// </summary>
        public bool GetValuesFromLookUpTable { get; set; }

        public bool RoundNumericValues { get; set; }

        /// <summary>
        /// Turning display names off also turns short display names off, so short names are never
        /// on without display names.
        /// </summary>
        public bool UseDisplayNames { get => _useDisplayNames; set { if (!value) UseShortDisplayNames = false; _useDisplayNames = value; } }

        /// <summary>
        /// Turning short names on forces display names on, while turning them off leaves display
        /// names as they are.
        /// </summary>
        public bool UseShortDisplayNames { get => _useShortDisplayNames; set { if (value) UseDisplayNames = true; _useShortDisplayNames = value; } }

        public IList<int> ForestDomainFilter { get; set; }

		/// <summary>
		/// Each map links a requested property to the species groups to report it for; a null list
		/// means the property is reported without a species split.
		/// </summary>
		protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> BeforeProperties { get; set; }
		protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> AfterProperties { get; set; }
		protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> TreatmentProperties { get; set; }

        #region related to ExecuteQueryOnSimulationResult

        /// <summary>
        /// For queries on result, this should be the column name in the result view that is to be used for weighting values using proportion of area.
        /// If the value is null, mean values will be calculated.
        /// </summary>
        internal virtual string ProportionColumn { get; }

        /// <summary>
        /// For queries on result, this should be the table name that has the properties.
        /// This is typically MainViewName.
        /// </summary>
        internal virtual string MainTable { get; }

        /// <summary>
        /// For queries on result, this should be the column name that uniquely identifies each row.
        /// This is used when applying area weighting.
        /// </summary>
        internal virtual string MainKeyColumn { get; }

        /// <summary>
        /// For queries on result, this is the table that has TreatmentUnitResultType and Area.
        /// This is used when applying area weighting.
        /// </summary>
        internal virtual JoinedTable TreatmentUnitJoin { get; }

        #endregion

        /// <summary>
        /// Registers one property in the dictionary for the given result type; any type other than
        /// After or Before goes to TreatmentProperties. A null property is ignored. Repeated calls
        /// for the same property append their species, so adding [S1] and then [S1, S2] gives [S1,
        /// S1, S2].
        /// </summary>
        public virtual void AddProperty(PropertyInfo property, IList<SpeciesGroupCode> speciesList, TreatmentUnitResultType treatmentUnitResultType)
        {
            if (property == null) return;

            var props = treatmentUnitResultType switch
            {
                TreatmentUnitResultType.After => AfterProperties,
                TreatmentUnitResultType.Before => BeforeProperties,
                _ => TreatmentProperties,
            };
            if (!props.TryGetValue(property, out IList<SpeciesGroupCode> species))
            {
                // A new entry gets an empty list only when species are given, otherwise it stores
                // null.
                props[property] = species = (speciesList != null && speciesList.Count > 0) ? new List<SpeciesGroupCode>() : null;
            }

            if (species != null && speciesList != null && speciesList.Count > 0)
                ICollectionExtensions.AddRange(species, speciesList);
        }

        /// <summary>
        /// Adds every browsable property of the dictionary with its species list as given, and does
        /// nothing for a null dictionary. Unlike the single-property overload this uses Add, so
        /// with the default Dictionary instances a property already registered for that result type
        /// throws.
        /// </summary>
        public virtual void AddProperty(IDictionary<PropertyInfo, IList<SpeciesGroupCode>> dictionary, TreatmentUnitResultType treatmentUnitResultType)
        {
            var props = treatmentUnitResultType switch
            {
                TreatmentUnitResultType.After => AfterProperties,
                TreatmentUnitResultType.Before => BeforeProperties,
                _ => TreatmentProperties,
            };
            if (dictionary != null)
                foreach(var property in dictionary.Keys)
                {
                    // Properties without a BrowsableAttribute count as browsable; only
                    // Browsable(false) skips a property.
                    var attribute = property.GetAttribute<BrowsableAttribute>();
                    if (attribute == null || attribute.Browsable)
                        props.Add(property, dictionary[property]);
                }
        }

        /// <summary>
        /// Empties all three property dictionaries at once.
        /// </summary>
        public void ClearProperties()
		{
			BeforeProperties.Clear();
			AfterProperties.Clear();
			TreatmentProperties.Clear();
		}

		/// <summary>
		/// Builds one display name covering all species of the property: the base name without
		/// species, then each species name after a space. For example, base name B with species S1
		/// and S2 gives "B S1 S2".
		/// </summary>
		public string GetColumnDisplayName(ResultProperty resultProperty)
		{
			if (resultProperty.Species.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(GetColumnDisplayName(resultProperty.Property, null, resultProperty.TreatmentUnitResultType));
				for (int i = 0; i < resultProperty.Species.Count; i++)
				{
					sb.Append(" ").Append(resultProperty.Species[i].ToString());
				}
				return sb.ToString();
			}
			return GetColumnDisplayName(resultProperty.Property, null, resultProperty.TreatmentUnitResultType);
		}
        /// <summary>
        /// Passes on only property, species and result type; CustomName and CustomDescription are
        /// not used here.
        /// </summary>
        public virtual string GetColumnName(ColumnMetaData cmd)
        {
            return GetColumnName(cmd.Property, cmd.Species, cmd.ResultType);
        }
		/// <summary>
		/// Joins like the display-name overload but with underscores, so B with S1 and S2 gives
		/// "B_S1_S2". This is one combined name, unlike GetColumnNames, which returns one column
		/// per species.
		/// </summary>
		public string GetColumnName(ResultProperty resultProperty)
		{
			if (resultProperty.Species.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(GetColumnName(resultProperty.Property, null, resultProperty.TreatmentUnitResultType));
                for (int i = 0; i < resultProperty.Species.Count; i++)
                {
                    sb.Append("_").Append(resultProperty.Species[i].ToString());
                }
                return sb.ToString();
			}
            return GetColumnName(resultProperty.Property, null, resultProperty.TreatmentUnitResultType);
        }

        /// <summary>
        /// Expands a ResultProperty into its column names. Filtering compares DbName values against
        /// selectedProperties, while the returned names come from GetColumnName. A null or empty
        /// selection keeps everything, and fullyIncludedTypes is consulted only for properties with
        /// species.
        /// </summary>
        public IList<string> GetColumnNames(ResultProperty resultProperty, ICollection<string> selectedProperties = null, ICollection<Type> fullyIncludedTypes = null)
        {
            if (resultProperty.Species.Count > 0)
            {
                // This method adres if you have a species selection for ResultProperty and have "Closed" as the speciesselection for processing
                // it should return a collection of speciesspecific columns
                var result = new List<string>();
                foreach (var species in resultProperty.Species)
                {
                    // Each species is kept when the declaring type is fully included or the
                    // selection contains that species-specific DbName, so one species can be kept
                    // while another is dropped.
                    var dbName = resultProperty.Property.DbName(species);
                    if ( (fullyIncludedTypes != null && fullyIncludedTypes.Contains(resultProperty.Property.DeclaringType)) || 
                        (selectedProperties == null || selectedProperties.Count == 0 || selectedProperties.Contains(dbName)))
                    {
                        result.Add(GetColumnName(resultProperty.Property, species, resultProperty.TreatmentUnitResultType));
                    }
                }
                return result;
            }
            else
            {
                // HabitatData is matched by type or by type name, so any type named HabitatData
                // maps to the single column MeanHVk, whatever the selection holds.
                if (resultProperty.Property.DeclaringType == typeof(HabitatData) || resultProperty.Property?.DeclaringType?.Name == "HabitatData")
                {
                    return new[] { "MeanHVk" };
                }
                else if (selectedProperties == null || selectedProperties.Count == 0 || selectedProperties.Contains(resultProperty.Property.DbName()))
                {
                    return new [] { GetColumnName(resultProperty.Property, null, resultProperty.TreatmentUnitResultType) };
                }
                else
                {
                    return [];
                }
            }
        }

        /// <summary>
        /// Renames the last columnMetaData.Count columns, so any leading columns keep their names.
        /// Duplicate display names get a counter: a second B becomes "B 1" and a third "B 2". Only
        /// names assigned in this loop are checked for duplicates.
        /// </summary>
        protected virtual void UpdateDisplayNames(DataTable table, IList<ColumnMetaData> columnMetaData)
        {
            HashSet<string> displayNames = new HashSet<string>();

            // With 5 columns and 3 metadata entries, the offset is 2, so columns 2 to 4 take
            // entries 0 to 2. More entries than columns gives a negative offset and fails on
            // indexing.
            int offset = table.Columns.Count - columnMetaData.Count;

            for (int i = offset; i < table.Columns.Count; i++)
            {
                var columnMetaDatum = columnMetaData[i - offset];
                //The name to be displayed
                var displayName = GetColumnDisplayName(columnMetaDatum.Property, columnMetaDatum.Species, columnMetaDatum.ResultType);

                //Indicate if this is the result
                // after treatment
                if (columnMetaDatum.ResultType == TreatmentUnitResultType.After)
                {
                    // The suffix keeps the same property before and after treatment apart, for
                    // example "B" and "B After".
                    displayName = displayName + " After";
                }

                //Handle duplicated display names
                var index = 1;
                var tempName = displayName;
                while (displayNames.Contains(tempName))
                {
                    tempName = $"{displayName} {index++}";
                }
                table.Columns[i].ColumnName = tempName;
                displayNames.Add(tempName);
            }
        }

        /// <summary>
        /// Uses the same trailing-column alignment as UpdateDisplayNames. For each column whose
        /// property type, with Nullable unwrapped, is an enum, replaces each cell that parses as an
        /// integer with the member name. Cells already holding text, and DBNull, which prints as an
        /// empty string, stay as they are. The column's DataType must accept text.
        /// </summary>
        protected virtual void ConvertEnumsInTableToStrings(DataTable table, IList<ColumnMetaData> columnMetaData)
        {
            int offset = table.Columns.Count - columnMetaData.Count;

            for (int i = offset; i < table.Columns.Count; i++)
            {
                Type type = HGeneric.ConvertNullableToUnderlyingType(columnMetaData[i - offset].Property.PropertyType);

                //Handle enum values
                if (type.IsEnum)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        //If the value is numerical, convert enum number to its name
                        string value = row[i].ToString().Trim();
                        if (Int32.TryParse(value, out _))
                        {
                            // An integer with no matching member parses to that number, so the
                            // cell keeps its numeric text.
                            row[i] = Enum.Parse(type, value).ToString();
                        }
                    }
                }
            }
        }

		/// <summary>
		/// A non-list value is formatted directly. A list must be non-empty, because its first
		/// element decides how all elements are merged.
		/// </summary>
		public object FormatValueForPivotedTable(object value, int decimals)
		{
			var values = value as System.Collections.IList;
			if (values == null)
				return FormatValue(value, decimals);

			if (values[0] is TreatmentType)
			{
				// Each treatment code is read as an int and the codes are OR'ed together into one
				// TreatmentAbbreviations bit set.
				int bits = values.Cast<int>().Aggregate(0, (agg, t) => agg | t);
				var currentTreatment = (TreatmentAbbreviations) bits;

				// Lists every nonzero abbreviation whose bits are all set, each followed by a
				// space, so the text ends with a space. For example, codes 1 and 4 give bits 5,
				// and members valued 1, 4 and 5, where defined, are all listed.
				string st = Enum.GetValues<TreatmentAbbreviations>()
						.Where(ta => (currentTreatment & ta) == ta && (int) ta != 0)
						.Aggregate("", (current, ta) => current + ta.ToString() + " ");
				return st;
			}

			// Numeric lists are summed with nullable Sum, which skips nulls, so [1.5f, null,
			// 2.25f] gives 3.75. An element of another numeric type than the first makes the cast
			// throw.
			object v = values[0] switch
			{
				float  => values.Cast<float?>().Sum(),
				double => values.Cast<double?>().Sum(),
				int    => values.Cast<int?>().Sum(),
				_      => string.Join(" ", values.Cast<object>().Select(v => v?.ToString())),
			};

			return FormatValue(v, decimals);
		}

		/// <summary>
		/// Only float and double are rounded, to at most decimals digits with trailing zeros
		/// dropped, in the current culture. For example, 3.14159 with 2 decimals gives "3.14" and
		/// 2.5 gives "2.5". Every non-null result is a string, so numeric cells become text, and
		/// null becomes DBNull.Value.
		/// </summary>
		public object FormatValue(object value, int decimals)
		{
			// If rounding is requested, do it here
			if (RoundNumericValues && (value is double || value is float))
			{
				var numericValue = (IFormattable) value;
				var formatstring = "0." + new string('#', decimals);
				return numericValue.ToString(formatstring, CultureInfo.CurrentCulture);
			}
			return ((object)value?.ToString() ?? DBNull.Value);
		}

		/// <summary>
		/// This method creates a result object which contion results for the treatment unit before treatment and after treatment.
		/// </summary>
		/// <returns></returns>
		public DataTable GetBeforeAndAfterResults()
		{
			// Keeps only the first table of the result set and discards the column metadata. It
			// returns null when the set has no tables.
			var valueTuple = GetResultDataSet(out _);
			return valueTuple.Tables.Count > 0 ? valueTuple.Tables[0] : null;
		}

        public abstract DataSet GetResultDataSet();
        public abstract DataSet GetResultDataSet(out ColumnMetaData[][] columnMetaData);

    }


}
