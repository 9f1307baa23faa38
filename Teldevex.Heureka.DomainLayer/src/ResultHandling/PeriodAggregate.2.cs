/*
 * Base type for a report column that aggregates one result per period. It holds the aggregation
 * and area kind, display options (decimal count, column alias) and a productive-area flag, plus
 * SQL helpers that subclasses use when they add themselves to a SelectStatement. Subclasses supply
 * column naming, their part of the select statement, the unit and cloning. GetObjectData always
 * writes version 6, while the deserializing constructor accepts versions 1 to 6 and
 * ReadSerializationData reads only the fields each version contained, so overrides of the two
 * serialization methods must keep the same field order. ConvertToMultiConditional upgrades
 * instances from before version 2 to the newer aggregate shapes.
 */
#region

using System;
using System.Text;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.DbHandling;
using System.Runtime.Serialization;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using System.Xml.Serialization;

#endregion

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    [Serializable]
    public abstract class PeriodAggregate : ISerializable, ICloneable
    {
        /// <summary>
        /// Set only by the deserializing constructor. Instances built with the aggregate/area
        /// constructor keep 0 here, so ConvertToMultiConditional treats them like version 1 data.
        /// </summary>
        private readonly int _serializationVersion;
        private int? _ordinalNumber;

        public abstract string GetColumnName(ResultReader resultReader);
        public abstract string GetColumnDisplayName(ResultReader resultReader);
        public abstract string GetColumnNameAlias(ResultReader resultReader);
        public abstract string GetColumnNameAlias(ResultReader resultReader, bool includeOrdinalNumber);
        ///<summary>
        /// Adds this aggregate to the select statement
        ///</summary>
        ///<param name="resultReader"></param>
        ///<param name="selectStatement"></param>
        ///<param name="selectedProperties"></param>
        public abstract void AddToSelectStatment(ResultReader resultReader, SelectStatement selectStatement, ICollection<string> selectedProperties = null);
        ///<summary>
        /// Get the unit that should be set on the Column in the report
        ///</summary>
        public abstract string GetUnit();

        public abstract object Clone();

        private AggregateType _aggregateType;

        public AggregateType AggregateType
        {
            get
            {
                return _aggregateType;
            }
            // Folds AvgOverAll into AvgOverSubset. No assignment to _aggregateType ever stores
            // AvgOverAll, so this property never reports it, even though AggregateTypes lists it.
            private set
            {
                _aggregateType = value == AggregateType.AvgOverAll ? AggregateType.AvgOverSubset : value;
            }
        }

        private AreaType _areaType;

        public AreaType AreaType
        {
            get { return _areaType; }
        }

        public int? OrdinalNumber
        {
            get
            {
                return _ordinalNumber;
            }
            set
            {
                _ordinalNumber = value;
            }
        }

        /// <summary>
        /// Contains the number of decimals for the result
        /// </summary>
        public int DecimalCount
        {
            get
            {
                // Until the user sets a value, the getter follows GetDefaultDecimalCount, so a
                // subclass that changes its default also changes columns that were never set.
                if (!_decCntObj.DecimalCountSetByUser)
                {
                    return GetDefaultDecimalCount();
                }
                return _decCntObj.DecimalCount;
            }
            set
            {
                _decCntObj.DecimalCount = value;
                // The flag becomes true only when the new value differs from the default, and |=
                // means this setter never clears it. Example with default 2: setting 3 marks the
                // count as user-set; setting it back to 2 later keeps the flag and returns 2.
                _decCntObj.DecimalCountSetByUser |= _decCntObj.DecimalCount != GetDefaultDecimalCount();
            }
        }

        /// <summary>
        /// If true, the DecimalCount property has been specifically set by the user.
        /// </summary>
        public bool DecimalCountSetByUser
        {
            get
            {
                return _decCntObj.DecimalCountSetByUser;
            }
            set
            {
                _decCntObj.DecimalCountSetByUser = value;
            }
        }
        /// <summary>
        /// The number of decimals that a result of this kind should be displayed with by default.
        /// </summary>
        public const int DEFAULTDECIMALCOUNT = 2;

        /// <summary>
        /// An empty string means the column has no user alias.
        /// </summary>
        private string _userDefinedColumnAlias = string.Empty;
        /// <summary>
        /// Use this to relabel a column.
        /// </summary>
        public string UserDefinedColumnAlias
        {
            get { return _userDefinedColumnAlias; }
            set { _userDefinedColumnAlias = value; }
        }

        private bool _includeOnlyProductiveArea = true;
        /// <summary>
        /// If true, only productive area is used
        /// </summary>
        public bool IncludeOnlyProductiveArea
        {
            get
            {
                return _includeOnlyProductiveArea;
            }
            set
            {
                _includeOnlyProductiveArea = value;
            }
        }

        /// <summary>
        /// If true, reading this period aggregate is no longer supported
        /// </summary>
        public bool ContainsAfterResultsThatAreNoLongerSupported { get; set; }

        /// <summary>
        /// The ReportDefinition this PeriodAggregate is a part of
        /// </summary>
        [XmlIgnore]
        public ReportDefinition ReportDefinition { get; set; }

        /// <summary>
        /// Includes AvgOverAll, which the AggregateType setter stores as AvgOverSubset.
        /// </summary>
        internal static readonly AggregateType[] AggregateTypes = new[]
                                                           {
                                                               AggregateType.Sum,
                                                               AggregateType.AvgOverSubset,
                                                               AggregateType.AvgOverAll,
                                                               AggregateType.AreaSum,
                                                               AggregateType.ConditionalSum,
                                                               AggregateType.ConditionalMean
                                                           };

        /// <summary>
        /// Set by GetUniqueTableName so that later SQL from the subclass can refer to the join
        /// alias it chose.
        /// </summary>
        protected virtual string TableName { get; set; }

        /// <summary>
        /// Gets the name of the unique table.
        /// </summary>
        /// <param name="selectStatement">The select statement.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns></returns>
        protected string GetUniqueTableName(SelectStatement selectStatement, string columnName)
        {
            // Example: for column "Volume", when Volume_Table and Volume_Table1 are already
            // joined, the loop tries Volume_Table, then Volume_Table1, then returns Volume_Table2.
            var retVal = columnName + "_Table";
            var count = 1;
            while(selectStatement.ContainsJoin(retVal))
            {
                retVal = columnName + "_Table" + (count++).ToString();
            }
            TableName = retVal;
            return retVal;
        }

        /// <summary>
        /// Converts the specified instance of PeriodAggregate to type @ConditionalPeriodAggregate@ given that the period aggregate is of version lower than 2.
        /// This is done in order to facilitate older versions of period aggregates in Heureka to be declared by the new arrangements.
        /// </summary>
        /// <param name="input">instance of @PeriodAggregate@.</param>
        /// <returns>instance of @ConditionalPeriodAggregate@ that contains the same aggregate information as input.</returns>
        /// <remarks>If the version of the period aggregate is version 2 or greater, this method returns the input as is.</remarks>
        public static PeriodAggregate ConvertToMultiConditional(PeriodAggregate input)
        {
            if (input == null)
            {
                return null;
            }

            // Version 2 and later pass through unchanged.
            if (input.SerializationVersion > 1)
            {
                return input;
            }

            // Conditional and area aggregates are changed in place: ConditionalSum becomes Sum,
            // and ConditionalMean and AvgOverAll become AvgOverSubset.
            if (input is ConditionalPeriodAggregate || input is AreaPeriodAggregate)
            {
                if (input._aggregateType == AggregateType.ConditionalSum)
                {
                    input._aggregateType = AggregateType.Sum;
                }
                if (input._aggregateType == AggregateType.ConditionalMean)
                {
                    input._aggregateType = AggregateType.AvgOverSubset;
                }
                if (input._aggregateType == AggregateType.AvgOverAll)
                {
                    input._aggregateType = AggregateType.AvgOverSubset;
                }
                return input;
            }

            // A simple aggregate is replaced by a new ConditionalPeriodAggregate with an empty
            // condition list, copying its result property, aggregate type and area type.
            if (input is SimplePeriodAggregate)
            {
                var aggr = (SimplePeriodAggregate)input;

                return new ConditionalPeriodAggregate(aggr.ResultProperty, aggr.AggregateType, aggr.AreaType, new List<IList<ConditionProperty>>());
            }

            // Any other subclass with a version below 2 ends here.
            throw new ArgumentException("Invalid type of period aggregate");
        }

        /// <summary>
        /// Goes through the AggregateType setter, so AvgOverAll is stored as AvgOverSubset.
        /// </summary>
        protected internal PeriodAggregate(AggregateType aggregateType, AreaType areaType)
        {
            AggregateType = aggregateType;
            _areaType = areaType;
        }

        /// <summary>
        /// The version is checked before the stream is opened. ReadSerializationData is virtual and
        /// is called from this base constructor, so a subclass override runs before the subclass's
        /// own constructor body, although after its field initializers.
        /// </summary>
        protected internal PeriodAggregate(SerializationInfo info, StreamingContext context)
        {
            _serializationVersion = info.GetInt32("Version");
            if (_serializationVersion < 1 || _serializationVersion > 6)
            {
                throw new InvalidOperationException("Unexpected version of PeriodAggregate");
            }

            using (var sr = SerializationReader.GetReader(info))
            {
                ReadSerializationData(sr);
            }
        }

        /// <summary>
        /// Version 6 streams replace this default object. Older streams keep DecimalCount 2 and the
        /// count marked as not set by the user.
        /// </summary>
        private DecimalCountObject _decCntObj = new DecimalCountObject();

        protected int SerializationVersion
        {
            get { return _serializationVersion; }
        }

        /// <summary>
        /// The two total area types use TREATMENTUNIT.AREA divided by (1 - IMPEDIMENT). Every other
        /// area type uses ADJUSTEDAREAFACTOR, falling back to AREAFACTOR when it is null. Example:
        /// TotalActualArea with an OptimizationReader and includeProportion gives
        /// "TREATMENTUNIT.AREA / (1 - TREATMENTUNIT.IMPEDIMENT) * Proportion".
        /// </summary>
        protected internal virtual string GetAreaExpression(ResultReader resultReader, bool includeProportion)
        {
            var sbAreaExpression = new StringBuilder();

            //Area
            if (_areaType == AreaType.TotalRepresentativeArea || _areaType == AreaType.TotalActualArea)
            {
                sbAreaExpression.Append("TREATMENTUNIT.AREA");
            }
            else
            {
                sbAreaExpression.Append("COALESCE(TREATMENTUNIT.ADJUSTEDAREAFACTOR, TREATMENTUNIT.AREAFACTOR)");
            }

            //If ActualArea, adjust area for impediment.
            if (_areaType == AreaType.TotalActualArea || _areaType == AreaType.TotalRepresentativeArea)
            {
                sbAreaExpression.Append(" / (1 - TREATMENTUNIT.IMPEDIMENT)");
            }

            // Proportion
            if (includeProportion && resultReader.ProportionColumn != null)
            {
                sbAreaExpression.Append(" * ").Append(resultReader.ProportionColumn);
            }

            return sbAreaExpression.ToString();
        }

        /// <summary>
        /// For an ordinary table this returns the equality "[main].[key] = [table].[key]" on the
        /// reader's main key column. For HABITATSIMULATIONRESULT it instead returns a fragment that
        /// already contains the alias r, its ON clause and two further LEFT JOINs (aliases m and
        /// s), rather than a bare condition.
        /// </summary>
        protected internal static ISqlExpression GetJoinExpression(string tableToJoin, ResultReader resultReader)
        {
            var sqlExpr = new StringBuilder();

            if (tableToJoin != "HABITATSIMULATIONRESULT")
            {
                sqlExpr.AppendFormat("[{0}].[{2}] = [{1}].[{2}]", resultReader.MainTable, tableToJoin, resultReader.MainKeyColumn);
            }
            else //Special case!
            {
                sqlExpr.AppendLine(" [HABITATSIMULATIONRESULT] r ON r.[RESULTGUID] = [RESULT].[RESULTGUID]");
                sqlExpr.AppendLine(" LEFT JOIN [HABITATSIMULATIONMODEL] m on r.HabitatSimulationModelGuid = m.HabitatSimulationModelGuid");
                sqlExpr.AppendLine(" LEFT JOIN [HABITATSIMULATION] s on m.HabitatSimulationGuid = s.HabitatSimulationGuid");
            }

            return new StringSqlExpression(sqlExpr.ToString());
        }

        /// <summary>
        /// Written in the order ReadSerializationData reads: aggregate type, area type, alias,
        /// productive-area flag, then the decimal-count object.
        /// </summary>
        protected internal virtual void WriteSerializationData(SerializationWriter sw)
        {
            sw.Write((int)_aggregateType);
            sw.Write((int)_areaType);
            sw.Write(_userDefinedColumnAlias);
            sw.Write(_includeOnlyProductiveArea);

            sw.WriteObject(_decCntObj);
        }

        /// <summary>
        /// Each field is read only from the version in which it appeared: alias from version 3,
        /// productive-area flag from 5, decimal counts from 6. Version 4 adds nothing here. Older
        /// streams leave the field defaults: an empty alias, true, and the default decimal object.
        /// </summary>
        protected internal virtual void ReadSerializationData(SerializationReader sr)
        {
            AggregateType = (AggregateType)sr.ReadInt32();
            _areaType = (AreaType)sr.ReadInt32();
            if (_serializationVersion >= 3)
            {
                _userDefinedColumnAlias = sr.ReadString();
            }
            if (_serializationVersion >= 5)
            {
                _includeOnlyProductiveArea = sr.ReadBoolean();
            }
            if (_serializationVersion >= 6)
            {
                _decCntObj = ((DecimalCountObject)sr.ReadObject());
            }
        }

        /// <summary>
        /// Computes the default number of decimals for the result
        /// </summary>
        public virtual int GetDefaultDecimalCount()
        {
            return DEFAULTDECIMALCOUNT;
        }

        /// <summary>
        /// Serialized separately with its own version 1; the stored version is read but not
        /// compared.
        /// </summary>
        [Serializable]
        private class DecimalCountObject : ISerializable
        {
            public int DecimalCount { get; set; }

            public bool DecimalCountSetByUser { get; set; }

            #region ISerializable Members

            public DecimalCountObject()
            {
                DecimalCount = DEFAULTDECIMALCOUNT;
                DecimalCountSetByUser = false;
            }

            protected DecimalCountObject(SerializationInfo info, StreamingContext context)
            {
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
            #endregion
        }

        #region ISerializable Members

        /// <summary>
        /// Always writes version 6, so a saved aggregate is read back through every branch of
        /// ReadSerializationData.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Version", 6);

            using (var sw = SerializationWriter.GetWriter())
            {
                WriteSerializationData(sw);
                sw.AddToInfo(info);
            }
        }

        #endregion
    }
}
