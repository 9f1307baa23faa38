using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Exceptions;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.BaseLayer.Script.Settings;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.CommonForestModels.ActivityModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestTreeModels.DiameterModels;
using Teldevex.Heureka.DomainLayer.HabitatModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public struct ColumnMetaData
    {
        public TreatmentUnitResultType ResultType;
        public SpeciesGroupCode? Species;
        public PropertyInfo Property;
        public string CustomName;
        public string CustomDescription;

        public ColumnMetaData(PropertyInfo property, string customName = null,
            string customDescription = null)
        {
            Property = property;
            ResultType = TreatmentUnitResultType.Before;
            Species = null;
            CustomName = customName;
            CustomDescription = customDescription;
        }

        public ColumnMetaData(PropertyInfo property, TreatmentUnitResultType resultType, SpeciesGroupCode? species)
        {
            Property = property;
            ResultType = resultType;
            Species = species;
            CustomName = null;
            CustomDescription = null;
        }
    }

    public abstract class ResultReader
    {
        #region Private Class Members

        private bool _readArea;

        private bool _convertEnums;

        private bool _getValuesFromLookUpTable;
        private bool _roundNumericValues;
        private bool _useDisplayNames;
        private bool _useShortDisplayNames;
        private bool _cleanColumnNames = true;
        private IList<int> _forestDomainFilter;

        private IDictionary<PropertyInfo, IList<SpeciesGroupCode>> _beforeProperties;
        private IDictionary<PropertyInfo, IList<SpeciesGroupCode>> _afterProperties;
        private IDictionary<PropertyInfo, IList<SpeciesGroupCode>> _treatmentProperties;

        #endregion

        #region Public Properties

        /// <summary>
        /// True if the area of the stand is supposed to be added to the result tables
        /// </summary>
        public bool ReadArea
        {
            // Used by derived readers to decide whether the stand area is added to the result
            // tables.
            get { return _readArea; }
            set { _readArea = value; }
        }

        /// <summary>
        /// If true, enums in the result tables are replaced with their string values
        /// </summary>
        public bool ConvertEnumsToStrings
        {
            // Enum columns stay numeric until ConvertEnumsInTableToStrings rewrites them.
            get { return _convertEnums; }
            set { _convertEnums = value; }
        }

        /// <summary>
        /// If true, numeric values in the result tables have their values
        /// replaced by values from a value table 
        /// </summary>
        public bool GetValuesFromLookUpTable
        {
            get { return _getValuesFromLookUpTable; }
            set { _getValuesFromLookUpTable = value; }
        }

        /// <summary>
        /// If true, floats in the result are tables are rounded to their value
        /// type
        /// </summary>
        public bool RoundNumericValues
        {
            get { return _roundNumericValues; }
            set { _roundNumericValues = value; }
        }

        /// <summary>
        /// If true, this reader (every stand) uses a display name, and if no
        /// display name is found, it uses the property info name
        /// (if possible)
        /// </summary>
        public bool UseDisplayNames
        {
            get { return _useDisplayNames; }
            set
            {
                // Short names only make sense on top of display names, so turning display names
                // off also turns short names off. This keeps UseShortDisplayNames from being true
                // while UseDisplayNames is false.
                if (!value)
                    _useShortDisplayNames = false;
                _useDisplayNames = value;
            }
        }

        /// <summary>
        /// If true, this reader (every stand) looks for short display names
        /// and uses them as column names if given, default uses long display name
        /// </summary>
        public bool UseShortDisplayNames
        {
            get { return _useShortDisplayNames; }
            set
            {
                // The reverse rule: asking for short names switches display names on. Setting this
                // to false leaves UseDisplayNames as it was.
                if (value)
                    _useDisplayNames = true;
                _useShortDisplayNames = value;
            }
        }

        public bool CleanColumnNames
        {
            get { return _cleanColumnNames; }
            set { _cleanColumnNames = value; }
        }

        public IList<int> ForestDomainFilter
        {
            get { return _forestDomainFilter; }
            set { _forestDomainFilter = value; }
        }

        /// <summary>
        /// All property infos and optional species in the before results table
        /// </summary>
        protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> BeforeProperties
        {
            get { return _beforeProperties; }
            set { _beforeProperties = value; }
        }

        /// <summary>
        /// All property infos and optional species in the after results table
        /// </summary>
        protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> AfterProperties
        {
            get { return _afterProperties; }
            set { _afterProperties = value; }
        }

        /// <summary>
        /// All property infos and optional species in the treatment results table
        /// </summary>
        protected IDictionary<PropertyInfo, IList<SpeciesGroupCode>> TreatmentProperties
        {
            get { return _treatmentProperties; }
            set { _treatmentProperties = value; }
        }

        #endregion

        #region Constructors

        protected ResultReader()
        {
            _beforeProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
            _afterProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
            _treatmentProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
            // Defaults are numeric enum codes and rounded numbers. Callers must opt in to text
            // enums.
            _convertEnums = false;
            _roundNumericValues = true;
        }

        #endregion

        #region Public Methods

        public abstract ISimulation Simulation { get; }

        /// <summary>
        /// Calculates the value of the property for every stand expresed as
        /// an average. The property is applied to either the before or the
        /// after result
        /// </summary>
        public virtual SelectStatement GetPeriodTotalSelectStatement(PeriodAggregate[] periodAggregates, out IList<PeriodAggregate> excludedAggregates)
        {
            throw new InvalidOperationException("Not implemented yet");
        }

        public virtual DataTable GetDataTable(string selectStatement)
        {
            throw new InvalidOperationException("Not implemented yet");
        }

        internal virtual object GetScalar(string selectStatement)
        {
            throw new InvalidOperationException("Not implemented yet");
        }

        internal virtual string ProportionColumn
        {
            get { return null; }
        }

        internal virtual string MainTable
        {
            get { return null; }
        }

        internal virtual string MainKeyColumn
        {
            get { return null; }
        }

        internal virtual JoinedTable TreatmentUnitJoin
        {
            get { return null; }
        }

        public abstract string GetColumnDisplayName(PropertyInfo property,
          SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType);

        public abstract string GetColumnName(PropertyInfo property,
            SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType);

        /// <summary>
        /// Gets the result table name of a type (Result type) or enum (enum
        /// type). This function is used when the data binding mechanism is
        /// generating data tables.
        /// </summary>
        /// <param name="t">The type to get the result table name for</param>
        /// <returns>
        /// The result table name for the type. If none is found and the type is
        /// an enum, "Base" is given
        /// </returns>
        public abstract string GetTableName(Type t);

        public abstract void GetMinMax(PropertyInfo property,
            TreatmentUnitResultType treatmentUnitResultType,
            SpeciesGroupCode? species,
            out int min, out int max);

        public abstract void GetMinMax(PropertyInfo property,
            TreatmentUnitResultType treatmentUnitResultType,
            SpeciesGroupCode? species,
            out double min, out double max);

        /// <summary>
        /// Gets the results of the treatment from the data reader
        /// </summary>
        /// <returns>
        /// A dataset containing the treatment result tables
        /// </returns>
        public abstract DataSet GetResultDataSet();

        /// <summary>
        /// Gets the results of the treatment from the data reader
        /// </summary>
        /// <returns>
        /// A dataset containing the treatment result tables
        /// </returns>
        public abstract DataSet GetResultDataSet(out ColumnMetaData[][] columnMetaData);

        /// <summary>
        /// Gets all elements of the column and table name given. These elements
        /// are pure strings are not translated into anything, so an enum will
        /// be given as its underlying number and not the enum name.
        /// </summary>
        /// <param name="columnName">The name of the column</param>
        /// <param name="tableName">The name of the table</param>
        /// <returns></returns>
        /// <seealso cref="GetColumnName(PropertyInfo, SpeciesGroupCode?, TreatmentUnitResultType)"/>
        public abstract DataTable GetRows(string columnName, string tableName);

        /// <summary>
        /// Gets the elements of the columns given given in the select part of the
        /// query if they match the restriction. These elements
        /// are pure strings are not translated into anything, so an enum will
        /// be given as its underlying number and not the enum name.
        /// </summary>
        /// <param name="columnNames">The name of the columns</param>
        /// <param name="tableName">The name of the table</param>
        /// <param name="restriction">The where part of the query as a string</param>
        /// <returns></returns>
        public abstract DataTable GetRows(string[] columnNames, string tableName,
            string restriction);

        /// <summary>
        /// Adds a property to the results this reader should read. A property can
        /// only be read once for a type of result (after, before or treatment),
        /// so adding the same property several times will have no effect.
        /// </summary>
        /// <param name="property"></param>
        /// <param name="speciesList"></param>
        /// <param name="treatmentUnitResultType"></param>
        public virtual void AddProperty(PropertyInfo property, IList<SpeciesGroupCode> speciesList, TreatmentUnitResultType treatmentUnitResultType)
        {
            // A null property is ignored rather than stored as a key.
            if (property == null)
                return;

            // Any result type other than Before or After is filed under the treatment properties.
            IDictionary<PropertyInfo, IList<SpeciesGroupCode>> dic = null;
            switch (treatmentUnitResultType)
            {
                case TreatmentUnitResultType.Before:
                    dic = _beforeProperties;
                    break;
                case TreatmentUnitResultType.After:
                    dic = _afterProperties;
                    break;
                default:
                    dic = _treatmentProperties;
                    break;
            }

            IList<SpeciesGroupCode> currentList;
            // The first call for a property fixes whether it has a species list. If that call
            // passes null or an empty list, the stored value stays null, and later calls that pass
            // species add nothing to it.
            if (!dic.TryGetValue(property, out currentList))
            {
                // A null value means the property is read once without a species split; a list
                // means one column per species.
                currentList = speciesList != null && speciesList.Count > 0 ? new List<SpeciesGroupCode>() : null;
                dic[property] = currentList;
            }

            if (currentList != null && speciesList != null && speciesList.Count > 0)
            {
                // Species are appended without checking for duplicates. Adding Pine twice to the
                // same property gives two Pine entries.
                currentList.AddRange(speciesList);
            }
        }

        /// <summary>
        /// Adds a collection of properties to the results this reader should read. A property can
        /// only be read once for a type of result (after, before or treatment).
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="treatmentUnitResultType"></param>
        public virtual void AddProperty(IDictionary<PropertyInfo, IList<SpeciesGroupCode>> dictionary, TreatmentUnitResultType treatmentUnitResultType)
        {
            // The same Before/After/other mapping as the single-property overload, so both
            // overloads fill the same dictionaries.
            IDictionary<PropertyInfo, IList<SpeciesGroupCode>> dic = null;
            switch (treatmentUnitResultType)
            {
                case TreatmentUnitResultType.Before:
                    dic = _beforeProperties;
                    break;
                case TreatmentUnitResultType.After:
                    dic = _afterProperties;
                    break;
                default:
                    dic = _treatmentProperties;
                    break;
            }

            if (dictionary != null)
            {
                foreach (PropertyInfo pi in dictionary.Keys)
                {
                    // A property is skipped only if it is explicitly marked [Browsable(false)]. A
                    // missing attribute counts as browsable.
                    BrowsableAttribute currentValue =
                        pi.GetAttribute<BrowsableAttribute>();

                    // Dictionary.Add throws if the property is already present for this result
                    // type. The caller's species list is stored as given, so later changes to that
                    // list show up here.
                    if (currentValue == null || currentValue.Browsable)
                        dic.Add(pi, dictionary[pi]);
                }
            }
        }

        public void ClearProperties()
        {
            _beforeProperties.Clear();
            _afterProperties.Clear();
            _treatmentProperties.Clear();
        }

        public string GetColumnDisplayName(ResultProperty resultProperty)
        {
            // With species, the display name is the base name followed by each species, separated
            // by spaces. For example, "Volume" with Pine and Spruce gives "Volume Pine Spruce".
            if (resultProperty.Species.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(GetColumnDisplayName(resultProperty.Property, null,
                    resultProperty.TreatmentUnitResultType));

                for (int i = 0; i < resultProperty.Species.Count; i++)
                {
                    builder.Append(" ").Append(resultProperty.Species[i].ToString());
                }

                return builder.ToString();
            }
            else
            {
                return GetColumnDisplayName(resultProperty.Property, null,
                    resultProperty.TreatmentUnitResultType);
            }
        }

        /// <summary>
        /// Any CustomName in the metadata is not used here; the name is built only from property,
        /// species and result type.
        /// </summary>
        public virtual string GetColumnName(ColumnMetaData cmd)
        {
            return GetColumnName(cmd.Property, cmd.Species, cmd.ResultType);
        }
        public string GetColumnName(ResultProperty resultProperty)
        {
            // The same scheme as the display name but joined with underscores. For example,
            // "Volume_Pine_Spruce".
            if (resultProperty.Species.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(GetColumnName(resultProperty.Property, null,
                    resultProperty.TreatmentUnitResultType));

                for (int i = 0; i < resultProperty.Species.Count; i++)
                {
                    builder.Append("_").Append(resultProperty.Species[i].ToString());
                }

                return builder.ToString();
            }
            else
            {
                return GetColumnName(resultProperty.Property, null,
                    resultProperty.TreatmentUnitResultType);
            }
        }

        public IList<string> GetColumnNames(ResultProperty resultProperty, ICollection<string> selectedProperties = null, ICollection<Type> fullyIncludedTypes = null)
        {
            // With species, each species gets its own column. It is kept if its declaring type is
            // fully included, if no selection is given, or if its species-specific DbName is
            // selected.
            if (resultProperty.Species.Count > 0)
            {
                List<string> strings = new List<string>();
                foreach (var specie in resultProperty.Species)
                {
                    var propertyDbName = resultProperty.Property.DbName(specie);

                    // An empty selection counts as "select everything", the same as null.
                    if ((fullyIncludedTypes != null &&
                        fullyIncludedTypes.Contains(resultProperty.Property.DeclaringType)) ||
                        selectedProperties == null ||
                        selectedProperties.Count == 0 ||
                        selectedProperties.Contains(propertyDbName))
                    {
                        strings.Add(
                            GetColumnName(resultProperty.Property, specie,
                               resultProperty.TreatmentUnitResultType));
                    }
                }
                return strings;
            }
            else if (resultProperty.Property.DeclaringType == typeof(HabitatData) ||
                (resultProperty.Property?.DeclaringType?.Name != null &&
                resultProperty.Property.DeclaringType.Name == typeof(HabitatData).Name))
            {
                return new[] { "MeanHVk" };
            }
            else
            {
                // Without species, the result has at most one name. It is empty only when a
                // non-empty selection omits the property's DbName.
                var ret =
                    selectedProperties == null ||
                    selectedProperties.Count == 0 ||
                    selectedProperties.Contains(resultProperty.Property.DbName()) ?
                        new[] {
                        GetColumnName(resultProperty.Property, null,
                            resultProperty.TreatmentUnitResultType)
                        }
                        : (new string[0]);
                return ret;
            }
        }

        #endregion

        #region Protected Methods

        protected virtual string GetDatabaseTableColumnName(PropertyInfo pi,
            TreatmentUnitResultType resultType, SpeciesGroupCode? sp)
        {
            string tableName = GetTableName(pi.DeclaringType);
            // The column part is upper-cased; the table part is used as GetTableName returns it.
            // The result is "Table.COLUMN".
            string columnName = GetColumnName(pi, sp, resultType).ToUpper();

            return tableName + "." + columnName;
        }

        protected virtual string[] GetDatabaseTableColumnNames(ResultProperty property)
        {
            // A null species list is handled like an empty one and gives one unsplit column.
            if (property.Species == null || property.Species.Count == 0)
            {
                return new string[] {
                    GetDatabaseTableColumnName(property.Property, property.TreatmentUnitResultType,
                        null)
                };
            }
            else
            {
                return (from sp in property.Species
                        select
                            GetDatabaseTableColumnName(property.Property, property.TreatmentUnitResultType,
                               sp)).ToArray();
            }
        }

        protected virtual void UpdateDisplayNames(DataTable table, ColumnMetaData[] columnMetaData)
        {
            // Tracks names already given in this table so every renamed column ends up unique.
            HashSet<string> set = new HashSet<string>();

            // only the last columns can be changed. The first columns are all id columns
            int firstResult = table.Columns.Count - columnMetaData.Length;
            for (int i = firstResult; i < table.Columns.Count; i++)
            {
                ColumnMetaData meta = columnMetaData[i - firstResult];

                string newName = GetColumnDisplayName(meta.Property, meta.Species, meta.ResultType);

                // Before and After results of the same property would otherwise get the same
                // display name.
                if (meta.ResultType == TreatmentUnitResultType.After)
                {
                    newName += " After";
                }

                // Collisions get a counter starting at 1. Three "Volume" columns become "Volume",
                // "Volume 1" and "Volume 2".
                int j = 1;
                string currentName = newName;

                // The loop retries until it finds a free name, so a column already named "Volume
                // 1" pushes the next one to "Volume 2".
                while (set.Contains(currentName))
                {
                    currentName = string.Format("{0} {1}", newName, j++);
                }

                table.Columns[i].ColumnName = currentName;
                set.Add(currentName);
            }
        }

        protected virtual void ConvertEnumsInTableToStrings(DataTable table, ColumnMetaData[] columnMetaData)
        {
            // only the last columns can be changed. The first columns are all id columns
            int firstResult = table.Columns.Count - columnMetaData.Length;
            for (int i = firstResult; i < table.Columns.Count; i++)
            {
                // Nullable enum columns are unwrapped so they are still found as enums.
                Type t =
                    HGeneric.ConvertNullableToUnderlyingType(
                        columnMetaData[i - firstResult].Property.PropertyType);
                if (t.IsEnum)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        // Only values that parse as integers are converted. Text already
                        // converted, and DBNull values whose string form is empty, are left
                        // unchanged, so running this twice is harmless.
                        string s = row[i].ToString().Trim();
                        int dummy;
                        // Enum.Parse accepts numbers that are not defined in the enum and returns
                        // the number itself as text.
                        if (int.TryParse(s, out dummy))
                            row[i] = System.Enum.Parse(t, s).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Gets all results for all treatment units plus their respective after
        /// results.
        /// </summary>
        /// <returns></returns>
        public DataTable GetBeforeAndAfterResults()
        {
            ColumnMetaData[][] metaData;
            // The metadata is requested but not used here. Only the first table of the data set is
            // returned.
            DataSet dataSet = GetResultDataSet(out metaData);

            // An empty data set gives null instead of throwing.
            if (dataSet.Tables.Count > 0)
                return dataSet.Tables[0];
            else
                return null;
        }

        /// <summary>
        /// Calculates the total of the property in all included treatment units.
        /// </summary>
        public double? GetTotal(TotalAggregate totalAggregate, out IList<PeriodAggregate> excludedAggregates)
        {
            // The aggregate does the work and calls back into this reader, so the reader's current
            // property and filter settings apply.
            return totalAggregate.GetTotal(this, out excludedAggregates);
        }

        /// <summary>
        /// Calculates the total of the property in all included treatment units 
        /// for the given time period.
        /// </summary>
        public double? GetTotal(TotalAggregate totalAggregate, int[] periods,
            out IList<PeriodAggregate> excludedAggregates)
        {
            // Same as the overload above, but limited to the given periods.
            return totalAggregate.GetTotal(this, periods, out excludedAggregates);
        }

        /// <summary>
        /// Calculates the value of the property for every stand expresed as
        /// an average. The property is applied to either the before or the
        /// after result
        /// </summary>
        public DataTable GetPeriodTotals(PeriodAggregate[] periodAggregates, out IList<PeriodAggregate> excludedAggregates)
        {
            // GetPeriodTotalSelectStatement and GetDataTable throw unless a derived reader
            // overrides both.
            return GetDataTable(
                    GetPeriodTotalSelectStatement(periodAggregates, out excludedAggregates).GenerateSql());
        }

        #endregion
    }
}
