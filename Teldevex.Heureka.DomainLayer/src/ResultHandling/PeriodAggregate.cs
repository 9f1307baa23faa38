/*
 * Reduces stand simulation results to one value per planning period for a report column: results
 * are grouped by period, given area-based weights, optionally filtered by conditions, and combined
 * into a sum, an area sum or a weighted mean. Derived classes supply column naming, units and
 * GetValuePerPeriod, building on the protected helpers GetAllPeriodResults (grouping and
 * weighting) and SpeciesSum (filtering and reduction). Persistence is custom: GetObjectData stores
 * version 6 plus a positional payload from the virtual WriteSerializationData. The deserialization
 * constructor accepts versions 1 to 6, and ReadSerializationData reads only the fields that
 * version contains.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.ConditionEvaluation;
using SerializationInfo = System.Runtime.Serialization.SerializationInfo;
using StreamingContext = System.Runtime.Serialization.StreamingContext;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    [Serializable]
    public abstract class PeriodAggregate : ISerializable, ICloneable
    {
        /// <summary>
        /// Zero for newly constructed instances and the stored "Version" after deserialization;
        /// ConvertToMultiConditional leaves instances above 1 unchanged.
        /// </summary>
        [NonSerialized] private readonly int _serializationVersion = 0;

        private string _userDefinedColumnAlias = string.Empty;
        private bool _includeOnlyProductiveArea = true;
        /// <summary>
        /// Holds the decimal count together with its user-set flag and is written as one nested
        /// object, present in the payload only from version 6.
        /// </summary>
        private DecimalCountObject _decimalCount = new DecimalCountObject();
        private int? _ordinalNumber;

        /// <summary>
        /// Values has one entry per column returned for the row and species. Weights holds either a
        /// single weight for all values or one weight per value, which is what SpeciesSum relies on
        /// when pairing them.
        /// </summary>
        protected record PeriodResult(float Year, ResultEntity Result, object[] Values, IList<double?> Weights) : IEquatable<PeriodResult>;

        public const int DEFAULTDECIMALCOUNT = 2;

        private AggregateType _aggregateType;
        private AreaType _areaType;

        internal static readonly AggregateType[] AggregateTypes =
        [
            AggregateType.Sum,
            AggregateType.AvgOverSubset,
            AggregateType.AvgOverAll,
            AggregateType.AreaSum,
            AggregateType.ConditionalSum,
            AggregateType.ConditionalMean
        ];

        public AggregateType AggregateType
        {
            get => _aggregateType;
            // AvgOverAll is folded into AvgOverSubset, so neither the constructor nor
            // deserialization can leave AvgOverAll stored through this setter.
            private set => _aggregateType = value == AggregateType.AvgOverAll ? AggregateType.AvgOverSubset : value;
        }

        public AreaType AreaType => _areaType;

        public int? OrdinalNumber
        {
            get => _ordinalNumber;
            set => _ordinalNumber = value;
        }

        public int DecimalCount
        {
            get
            {
                // Until the flag is set, the subclass default from GetDefaultDecimalCount is
                // returned and the stored number is ignored.
                return _decimalCount.DecimalCountSetByUser ? _decimalCount.DecimalCount : GetDefaultDecimalCount();
            }
            set
            {
                _decimalCount.DecimalCount = value;
                // The flag only ever turns on here: with default 2, setting 3 sets it true, and
                // setting 2 afterwards keeps it true, so the getter keeps returning the stored 2.
                _decimalCount.DecimalCountSetByUser |= _decimalCount.DecimalCount != GetDefaultDecimalCount();
            }
        }

        public bool DecimalCountSetByUser
        {
            get => _decimalCount.DecimalCountSetByUser;
            set => _decimalCount.DecimalCountSetByUser = value;
        }

        [Serializable]
        private class DecimalCountObject : ISerializable
        {
            public int DecimalCount { get; set; }
            public bool DecimalCountSetByUser { get; set; }

            public DecimalCountObject()
            {
                DecimalCount = PeriodAggregate.DEFAULTDECIMALCOUNT;
                DecimalCountSetByUser = false;
            }

            protected DecimalCountObject(SerializationInfo info, StreamingContext context)
            {
                // The version is read but not checked, because only version 1 of this object is
                // ever written.
                info.GetInt32("Version");
                DecimalCount = info.GetInt32("DecimalCount");
                DecimalCountSetByUser = info.GetBoolean("DecimalCountSetByUser");
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                info.AddValue("Version", 1);
                info.AddValue("DecimalCount", DecimalCount);
                info.AddValue("DecimalCountSetByUser", DecimalCountSetByUser);
            }
        }

        public string UserDefinedColumnAlias
        {
            get => _userDefinedColumnAlias;
            set => _userDefinedColumnAlias = value;
        }

        public bool IncludeOnlyProductiveArea
        {
            get => _includeOnlyProductiveArea;
            set => _includeOnlyProductiveArea = value;
        }

        public bool ContainsAfterResultsThatAreNoLongerSupported { get; set; }
        [XmlIgnore] public ReportDefinition ReportDefinition { get; set; }

        protected virtual string TableName { get; set; }

        /// <summary>
        /// Pairs values with weights by position (Zip stops at the shorter sequence) and skips
        /// pairs where either side is null. Example: values [10, null, 20] and weights [2, 3, 1]
        /// give weightedSum 40 and sum 3, so Sum returns 40, AreaSum 3 and AvgOverSubset about
        /// 13.33. Returns null when no pair qualifies or the result is NaN, for example 0/0 when
        /// all weights are zero.
        /// </summary>
        private static object nullableWeightedSum(IEnumerable<object> values, IEnumerable<double?> weights, AggregateType aggregateType)
        {
            var valuesD = values.Select(v => v == null ? (double?)null : Convert.ToDouble(v));

            var atLeastOne = false;
            var weightedSum = 0.0;
            var sum = 0.0;

            foreach (var (a, w) in valuesD.Zip(weights)) {
                if (a.HasValue && w.HasValue) {
                    atLeastOne = true;
                    weightedSum += a.Value * w.Value;
                    sum += w.Value;
                }
            }
            if (!atLeastOne)
                return null;

            // ConditionalSum and ConditionalMean reach the default arm and throw;
            // ConvertToMultiConditional maps them to Sum and AvgOverSubset.
            var weightedMean = aggregateType switch {
                AggregateType.AvgOverSubset => weightedSum/sum,
                AggregateType.AvgOverAll => weightedSum/sum,
                AggregateType.AreaSum => sum,
                AggregateType.Sum => weightedSum,
                _ => throw new NotImplementedException(aggregateType.ToString()),
            };
            return double.IsNaN(weightedMean)
                ? null
                : weightedMean;
        }

        /// <summary>
        /// Tries "&lt;column&gt;_Table", then "&lt;column&gt;_Table1", "&lt;column&gt;_Table2" and
        /// so on until no join in the statement has that name. If both of the first two are taken,
        /// the result is "&lt;column&gt;_Table2". The chosen name is also stored in TableName.
        /// </summary>
        protected string GetUniqueTableName(SelectStatement selectStatement, string columnName)
        {
            var tableName = columnName + "_Table";
            var i = 1;
            while (selectStatement.ContainsJoin(tableName))
            {
                tableName = columnName + "_Table" + (i++);
            }
            TableName = tableName;
            return tableName;
        }

        public abstract string GetColumnName(ResultReader resultReader);
        public abstract string GetColumnDisplayName(ResultReader resultReader);
        public abstract string GetColumnNameAlias(ResultReader resultReader);
        public abstract string GetColumnNameAlias(ResultReader resultReader, bool includeOrdinalNumber);

        [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
        public abstract List<object> GetValuePerPeriod(IEnumerable<(ResultEntity result, float proportion)> data, bool includeProportion, out IList<double> years);

        public abstract string GetUnit();
        public abstract object Clone();

        /// <summary>
        /// Moves objects read from old formats to the multi-condition model. Conditional and area
        /// aggregates are changed in place and returned as the same instance. Simple aggregates are
        /// replaced by a new ConditionalPeriodAggregate with an empty condition list. Fresh
        /// instances have version 0, so they also take this path.
        /// </summary>
        public static PeriodAggregate ConvertToMultiConditional(PeriodAggregate input)
        {
            if (input == null)
                return null;
            if (input.SerializationVersion > 1)
                return input;
            if (input is ConditionalPeriodAggregate || input is AreaPeriodAggregate) {
                // These writes use the field directly, which bypasses the AggregateType setter.
                if (input._aggregateType == AggregateType.ConditionalSum)
                    input._aggregateType = AggregateType.Sum;
                if(input._aggregateType== AggregateType.ConditionalMean)
                    input._aggregateType = AggregateType.AvgOverSubset;
                if(input._aggregateType== AggregateType.AvgOverAll)
                    input._aggregateType= AggregateType.AvgOverSubset;
                return input;
            }

            if (input is SimplePeriodAggregate sp) {
                return new ConditionalPeriodAggregate(sp.ResultProperty, sp.AggregateType, sp.AreaType, new List<IList<ConditionProperty>>());
            }
            throw new ArgumentException("Invalid type of period aggregate");
        }

        protected int SerializationVersion => _serializationVersion;

        protected internal PeriodAggregate(AggregateType aggregateType, AreaType areaType)
        {
            AggregateType = aggregateType;
            _areaType = areaType;
        }

        /// <summary>
        /// Rejects any version outside 1 to 6 before reading the payload; the reader is disposed
        /// once ReadSerializationData returns.
        /// </summary>
        protected internal PeriodAggregate(SerializationInfo info, StreamingContext context)
        {
            _serializationVersion = info.GetInt32("Version");
            if (_serializationVersion is < 1 or > 6)
                throw new InvalidOperationException("Unexpected version of PeriodAggregate");
            using var sr = SerializationReader.GetReader(info);
            ReadSerializationData(sr);
        }

        /// <summary>
        /// Pairs every species with every data row, so each row appears once per species in its
        /// period group; for example, 2 species and 3 rows in period 1 give 6 PeriodResults under
        /// key 1. A null property yields a single null value per row, so only the weights
        /// contribute. Groups are ordered by period, and PeriodYear must have a value.
        /// </summary>
        protected IEnumerable<KeyValuePair<int, IList<PeriodResult>>> GetAllPeriodResults(IEnumerable<(ResultEntity result, float proportion)> data, IEnumerable<SpeciesGroupCode?> species, PropertyInfo property, bool includeProportion)
        {
            var areaWeightFunction = getAreaWeightFunction(includeProportion);

            return species.SelectMany(sp => data, (sp, row) => new { sp, row })
                .GroupBy(a => a.row.result.Period, a => new PeriodResult(a.row.result.PeriodYear.Value, a.row.result, property == null ? new object[] { null } : ResultDatabaseTableMapping.GetValuesFromTable(a.row.result, property,a.sp).ToArray(), areaWeightFunction(a.row.result, a.row.proportion)))
                .OrderBy(g => g.Key).Select(g => new KeyValuePair<int, IList<PeriodResult>>(g.Key, g.ToList()));
        }

        /// <summary>
        /// Builds the per-row weight function once, so an unknown area type throws immediately
        /// rather than for each row. The base area is the unit's Area, or AdjustedAreaFactor
        /// falling back to AreaFactor, and a null area stays null through the lifted arithmetic
        /// below.
        /// </summary>
        private Func<ResultEntity, double, IList<double?>> getAreaWeightFunction(bool includeProportion)
        {
            Func<ResultEntity, double?> baseArea = _areaType switch
            {
                AreaType.ActualArea or AreaType.TotalActualArea => r => r.TreatmentUnit.Area == null ? null : r.TreatmentUnit.Area,
                AreaType.RepresentativeArea or AreaType.TotalRepresentativeArea => r => (r.TreatmentUnit.AdjustedAreaFactor ?? r.TreatmentUnit.AreaFactor) == null ? null : (r.TreatmentUnit.AdjustedAreaFactor ?? r.TreatmentUnit.AreaFactor),
                _ => throw new ArgumentOutOfRangeException()
            };
            var isTotal = _areaType is AreaType.TotalActualArea or AreaType.TotalRepresentativeArea;

            return (result, proportion) =>
            {
                double?[] weights = [1.0];
                // When a SimplePeriodAggregate has an AvgWeightProperty, each column's weight is
                // that property's values summed across its species instead of the single default
                // 1.0.
                if (this is SimplePeriodAggregate { AvgWeightProperty: not null } simple) {
                    var columns = simple.AvgWeightProperty.Species.Select(sp =>
                        ResultDatabaseTableMapping.GetValuesFromTable(result, simple.AvgWeightProperty.Property, sp)).ToList();
                    // The column count comes from the first species, so Species must be non-empty
                    // and every species must return the same number of columns.
                    weights = new double?[columns[0].Count];
                    for (var i = 0; i < columns[0].Count; i++)
                        weights[i] = columns.Sum(x => (double?)x[i]);
                }
                var area = baseArea(result);
                // Total area types divide by the productive fraction: an area of 9 with Impediment
                // 0.1 becomes 10.
                if (isTotal)
                {
                    area /= 1 - result.TreatmentUnit.Impediment;
                }

                // The row's proportion scales the area only when the caller asks for it, for
                // example 10 × 0.5 = 5.
                if (includeProportion)
                {
                    area *= proportion;
                }
                return weights.Scale(area);
            };
        }

        /// <summary>
        /// Conditional aggregates filter each result's values through the conditions, defaulting to
        /// the global conditions followed by the column's own when null is passed; other aggregates
        /// use the raw Values. The surviving values are flattened, and a parallel weight list is
        /// built so that nullableWeightedSum pairs each value with its own row's weight.
        /// </summary>
        protected object SpeciesSum(KeyValuePair<int,IList<PeriodResult>> periodResult, Func<PeriodResult, IList<object>> valueSelector,IList<IList<ConditionProperty>> conditions)
        {
            IList<object[]> a;
            if (this is IConditionalPeriodAggregate aggWithCond)
            {
                if (conditions == null)
                {
                    conditions = aggWithCond.GlobalConditions.Concat(aggWithCond.ConditionProperties).ToList();
                }
                a = periodResult.Value.Select(res => ConditionPropertyEvaluator.FilterResults(res.Result, conditions, valueSelector(res)).ToArray()).ToList();
            }
            else
            {
                a = periodResult.Value.Select(r => r.Values).ToList();
            }

            var values = a.SelectMany(x => x).ToArray();
            var weights = new List<double?>(values.Length);
            for (var i = 0; i < a.Count; i++)
            {
                var resultValues = a[i];
                // A result whose values were all filtered out adds no weights, which keeps the
                // value and weight lists aligned.
                if (resultValues.Length == 0)
                    continue;

                var resultWeights = periodResult.Value[i].Weights;
                // A single weight is repeated for every value, so values [5, 7] with weight [2]
                // give weights [2, 2]. Equal counts map one to one, and a single value takes the
                // largest weight. Any other shape throws.
                if (resultWeights.Count == 1) {
                    weights.AddRange(Enumerable.Repeat(resultWeights.Single(), resultValues.Length));
                }
                else if (resultWeights.Count == resultValues.Length) {
                    weights.AddRange(resultWeights);
                }
                else if (resultValues.Length == 1) {
                    weights.Add(resultWeights.Max());
                }
                else
                    throw new ArgumentException();
            }

            var res = nullableWeightedSum(values, weights, AggregateType);
            return res;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        protected internal virtual void WriteSerializationData(SerializationWriter sw)
        {
            sw.Write((int)_aggregateType);
            sw.Write((int)_areaType);
            sw.Write(_userDefinedColumnAlias);
            sw.Write(_includeOnlyProductiveArea);
            sw.WriteObject(_decimalCount);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        protected internal virtual void ReadSerializationData(SerializationReader sr)
        {
            // Reading goes through the setter, so a stored AvgOverAll becomes AvgOverSubset.
            AggregateType = (AggregateType)sr.ReadInt32();
            _areaType = (AreaType)sr.ReadInt32();
            // Versions 1 and 2 keep the empty alias, versions below 5 keep the productive-area
            // default of true, and versions below 6 keep a default DecimalCountObject.
            if (_serializationVersion >= 3)
            {
                _userDefinedColumnAlias = sr.ReadString();
            }
            if (_serializationVersion >= 5)
                _includeOnlyProductiveArea = sr.ReadBoolean();
            if (_serializationVersion >= 6)
                _decimalCount= (DecimalCountObject)sr.ReadObject();
        }

        public virtual int GetDefaultDecimalCount()
        {
            return DEFAULTDECIMALCOUNT;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Objects are always saved as version 6. The payload comes from the virtual
            // WriteSerializationData, so overrides decide what goes into it.
            info.AddValue("Version", 6);

            using (SerializationWriter sw = SerializationWriter.GetWriter())
            {
                WriteSerializationData(sw);
                sw.AddToInfo(info);
            }
        }
    }
}
