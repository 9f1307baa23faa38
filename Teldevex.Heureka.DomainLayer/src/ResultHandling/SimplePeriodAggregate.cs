/*
 * Aggregates one result variable over periods, optionally with a weighting variable. It supplies
 * the unit, column name and alias used in reports. It turns result rows into one value per period,
 * paired with that period's year. Both properties are written and read through the custom
 * serialization methods. Reading also flags variables whose after-treatment results are no longer
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    [Serializable]
    public class SimplePeriodAggregate : PeriodAggregate
    {
        public event EventHandler ExcludedVariables;

        public ResultProperty ResultProperty { get; private set; }

        public ResultProperty AvgWeightProperty { get; private set; }

        protected internal SimplePeriodAggregate(ResultProperty resultProperty, 
            AggregateType aggregateType, 
            AreaType areaType,
            ResultProperty avgWeightProperty,
            bool validateAggregate)
            : base(aggregateType, areaType)
        {
            if (resultProperty == null)
                throw new ArgumentNullException("resultProperty");
            // The public constructor accepts only Sum and AvgOverSubset. Clone passes false, so an
            // existing aggregate of any type can still be copied.
            if (validateAggregate && aggregateType != AggregateType.Sum && aggregateType != AggregateType.AvgOverSubset)
                throw new ArgumentOutOfRangeException("aggregateType");

            AvgWeightProperty = avgWeightProperty;
            
            ResultProperty = resultProperty;

        }

        public SimplePeriodAggregate(ResultProperty resultProperty,
            AggregateType aggregateType,
            AreaType areaType)
            : this(resultProperty, aggregateType, areaType, null, true)
        {
        }

        protected internal SimplePeriodAggregate(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        protected internal override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);

            sw.WriteObject(ResultProperty);
            sw.WriteObject(AvgWeightProperty);
        }

        protected internal override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);

            ResultProperty = (ResultProperty) sr.ReadObject();
            // An after-treatment result that is not included in all applications marks the
            // aggregate, so callers can see that it uses results no longer supported.
            if (ResultProperty != null && ResultProperty.TreatmentUnitResultType == TreatmentUnitResultType.After &&
                !ResultProperty.TreatmentUnitResult.IncludeAfterInAllApplications)
            {
                ContainsAfterResultsThatAreNoLongerSupported = true;
            }

            // Version 1 data holds no weighting property, so AvgWeightProperty then stays unset.
            // The read order must match the write order above.
            if (this.SerializationVersion > 1)
            {
                AvgWeightProperty = (ResultProperty) sr.ReadObject();
                if (AvgWeightProperty != null && AvgWeightProperty.TreatmentUnitResultType == TreatmentUnitResultType.After &&
                    !AvgWeightProperty.TreatmentUnitResult.IncludeAfterInAllApplications)
                {
                    ContainsAfterResultsThatAreNoLongerSupported = true;
                }
            }
        }

        public override string GetUnit()
        {
            return ResultProperty.Unit;
        }

        public override object Clone()
        {
            // New species lists are built so the clone shares no list with the original. The alias
            // is copied as well.
            var speciesCollection = new List<SpeciesGroupCode>(ResultProperty.Species);
            var resultProperty = new ResultProperty(ResultProperty.Property, ResultProperty.TreatmentUnitResultType, speciesCollection);
            ResultProperty avgWeightProperty = null;
            if (AvgWeightProperty != null)
            {
                var speciesCollection2 = new List<SpeciesGroupCode>(AvgWeightProperty.Species);
                avgWeightProperty = new ResultProperty(AvgWeightProperty.Property, AvgWeightProperty.TreatmentUnitResultType, speciesCollection2);
            }

            var pa = new SimplePeriodAggregate(resultProperty, AggregateType, AreaType, avgWeightProperty, false);
            pa.UserDefinedColumnAlias = UserDefinedColumnAlias;

            pa.UserDefinedColumnAlias = UserDefinedColumnAlias;

            return pa;
        }

        public override string ToString()
        {
            return ResultProperty.ToStringShort(true);
        }

        public override string GetColumnDisplayName(ResultReader resultReader)
        {
            // Dots are removed from the name the reader returns, so Vol.Pine becomes VolPine.
            return resultReader.GetColumnDisplayName(ResultProperty).Replace(".", string.Empty);
        }

        public override string GetColumnName(ResultReader resultReader)
        {
            return resultReader.GetColumnName(ResultProperty).Replace(".", string.Empty);
        }

        public override string GetColumnNameAlias(ResultReader resultReader)
        {
            return GetColumnNameAlias(resultReader, true);
        }

        public override string GetColumnNameAlias(ResultReader resultReader, bool includeOrdinalNumber)
        {
            // A non-empty user alias wins. Otherwise the reader's UseDisplayNames switch picks
            // between the display name and the column name.
            var result = UserDefinedColumnAlias.Length > 0
                ? UserDefinedColumnAlias
                : (resultReader.UseDisplayNames
                    ? GetColumnDisplayName(resultReader)
                    : GetColumnName(resultReader));

            // The ordinal number is appended directly, so alias Volume with ordinal 2 gives
            // Volume2.
            if (includeOrdinalNumber)
            {
                if (OrdinalNumber != null)
                {
                    result += OrdinalNumber.Value;
                }
            }

            return result;
        }

        public override List<object> GetValuePerPeriod(IEnumerable<(ResultEntity result, float proportion)> data, bool includeProportion, out IList<double> years)
        {
            years = new List<double>();
            var values = new List<object>();

            var pi = ResultProperty.Property;
            // An empty species list becomes a single null entry, so the species sequence passed on
            // is never empty.
            var speciesCollection = ResultProperty.Species.Cast<SpeciesGroupCode?>().DefaultIfEmpty();

            foreach (var periodResults in GetAllPeriodResults(data, speciesCollection, pi, includeProportion))
            {
                // Each period's year comes from its first result. Years and values are added
                // together, so their indexes match.
                years.Add(periodResults.Value.First().Year.ToDouble());
                values.Add(SpeciesSum(periodResults, pr => pr.Values, null));
            }
            
            return values;
        }

        public override int GetDefaultDecimalCount()
        {
            // The property's number-of-decimals attribute decides the count. Without that
            // attribute, two decimals are used.
            return NumberOfDecimalsAttribute.Get(ResultProperty.Property)?.NumberOfDecimals ?? 2;
        }
    }
}
