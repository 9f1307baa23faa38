/*
 * Turns the in-memory results of one TreatmentUnitResult into a table of per-period sums for the
 * aggregates a caller asks for. The caller first hands over the aggregates through
 * GetPeriodTotalSelectStatement, which only stores them; GetDataTable then builds one column per
 * aggregate with createDataTable and fills each period's row through getColumnValue.
 * getColumnValue maps the aggregate to a property with getResultProperty, picks the before, after
 * or treatment objects of that period, reads the property by reflection in getValue and adds the
 * values up. GetColumnName builds column names from property, species and before/after type.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System.Reflection;
using System.Data;

namespace Teldevex.Heureka.DomainLayer.StandVis.ResultHandling
{
    /// <summary>
    /// Builds period tables straight from the in-memory results of one TreatmentUnitResult, not
    /// from a database.
    /// </summary>
    public class TreatmentUnitResultReader : ResultReader
    {
        /// <summary>
        /// Set only by GetPeriodTotalSelectStatement and null until then; GetDataTable and
        /// createDataTable both walk it, so they rely on that call having come first.
        /// </summary>
        private PeriodAggregate[] _periodAggregates;
        /// <summary>
        /// Kept as a reference, so Results and CurrentPeriod are read at the moment GetDataTable
        /// runs and reflect any unit change the header has taken in since the reader was made.
        /// </summary>
        private TreatmentUnitResult _treatmentUnitResult;

        public TreatmentUnitResultReader(TreatmentUnitResult treatmentUnitResult)
        {
            _treatmentUnitResult = treatmentUnitResult;
        }

        #region IResult Members

        public override ISimulation Simulation
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override string GetColumnDisplayName(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// The type suffix is added only for Before and After; any other type adds nothing, and
        /// species is put in front of that suffix. Example: property Volume, no species, type
        /// Treatment gives plain "Volume".
        /// </summary>
        public override string GetColumnName(PropertyInfo property, SpeciesGroupCode? species, TreatmentUnitResultType treatmentUnitResultType)
        {
            string resName = property.Name;
            string tutrt = String.Empty;
            // Example: property Volume, species Pine, type After gives "Volume_Pine_After".
            if (treatmentUnitResultType == TreatmentUnitResultType.Before ||
                treatmentUnitResultType == TreatmentUnitResultType.After)
                tutrt = "_" + treatmentUnitResultType.ToString();
            // A species value is written out by its enum name through ToString.
            if (species != null)
                tutrt = "_" + species.ToString() + tutrt;
            return resName + tutrt;
        }

        public override string GetTableName(Type t)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
        #region IResultReader Members

        public override void GetMinMax(System.Reflection.PropertyInfo property, CommonForestModels.TreatmentUnitResultType treatmentUnitResultType, SpeciesGroupCode? species, out int min, out int max)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void GetMinMax(PropertyInfo property, TreatmentUnitResultType treatmentUnitResultType, SpeciesGroupCode? species, out double min, out double max)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override DataSet GetResultDataSet()
        {
            ColumnMetaData[][] columnMetaData;
            return this.GetResultDataSet(out columnMetaData);
        }

        public override DataSet GetResultDataSet(out ColumnMetaData[][] columnMetaData)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override DataTable GetRows(string columnName, string tableName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override DataTable GetRows(string[] columnNames, string tableName, string restriction)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
        #region IPeriodSetSource Members

        /// <summary>
        /// Only stores the aggregates for GetDataTable, which therefore has to be called after this
        /// method.
        /// </summary>
        public override SelectStatement GetPeriodTotalSelectStatement(PeriodAggregate[] periodAggregates, out System.Collections.Generic.IList<PeriodAggregate> excludedAggregates)
        {
            // Every aggregate is accepted, so the excluded list is always empty; aggregates with
            // no known property still get a column, filled with 0.
            excludedAggregates = new List<PeriodAggregate>();
            _periodAggregates = periodAggregates;
            // The select text is empty because GetDataTable ignores it.
            return new SelectStatement("");
        }

        #endregion
        #region PeriodSetSource Members

        /// <summary>
        /// The selectStatement argument is not read; the columns come from the stored aggregates
        /// and the values from the live results.
        /// </summary>
        public override DataTable GetDataTable(string selectStatement)
        {
            DataTable dt = createDataTable();
            // Gives one row per period from 0 up to the current period, so Results needs at least
            // CurrentPeriod + 1 entries.
            for (int period = 0; period <= _treatmentUnitResult.CurrentPeriod; period++)
            {
                DataRow dr = dt.NewRow();
                // Column 0 is the period, and aggregate column i goes into column i + 1, matching
                // createDataTable.
                dr[0] = period;
                for (int col = 0; col < _periodAggregates.Length; col++)
                    dr[col + 1] = getColumnValue(_treatmentUnitResult.Results, period, _periodAggregates[col]);
                dt.Rows.Add(dr);
            }
            return dt;

        }

        private DataTable createDataTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("Period", typeof(int)));

            // Columns are added in the same order as the aggregates, which is what lets
            // GetDataTable address them by position.
            foreach (PeriodAggregate pa in _periodAggregates)
            {
                // The name comes from the aggregate itself, given this reader, so it can follow
                // GetColumnName's naming pattern.
                DataColumn dc = new DataColumn(pa.GetColumnName(this));
                ResultProperty rp = this.getResultProperty(pa);
                // A column whose aggregate maps to no property keeps DataColumn's default string
                // type, and the 0 written into it later is stored as text.
                if (rp != null)
                    dc.DataType = typeof(double);
                dt.Columns.Add(dc);
            }
            return dt;
        }

        /// <summary>
        /// Returns the total for one aggregate in one period, summed over every non-null result
        /// object of the chosen kind and, when the property lists species, over those species.
        /// </summary>
        private double getColumnValue(List<Teldevex.Heureka.DomainLayer.Forest.Result> results, int period, PeriodAggregate aggregate)
        {
            ResultProperty rp = getResultProperty(aggregate);
            // An aggregate with no known property shows up as 0.
            if (rp == null)
                return 0;

            AreaType areaType = aggregate.AreaType;
            AggregateType at = aggregate.AggregateType;
            if (aggregate is IConditionalPeriodAggregate)
            {
                ResultConditionProperty[] rps = ((IConditionalPeriodAggregate)aggregate).ConditionProperties;
            }
            // An empty species list means each object is read once with no index, which getValue
            // accepts only for a property of type double.
            System.Collections.Generic.IList<SpeciesGroupCode> species = rp.Species;
            object[] os;
            // Before and After read those result objects; any other type, Unknown included, reads
            // the treatment objects of the period.
            if (rp.TreatmentUnitResultType == TreatmentUnitResultType.Before)
            {
                // Results is indexed by period number, so entry i has to hold the results of
                // period i.
                os = results[period].Before(rp.Property.DeclaringType);
            }
            else if (rp.TreatmentUnitResultType == TreatmentUnitResultType.After)
            {
                os = results[period].After(rp.Property.DeclaringType);
            }
            else
                os = results[period].Treatment(rp.Property.DeclaringType);

            // Values from all result objects of the period are summed, and across species when
            // species are given; NaN is counted as 0.
            double sum = 0;
            for (int i = 0; i < os.Length; i++)
            {
                // Null entries add nothing to the sum.
                if (os[i] != null)
                {
                    object o = os[i];
                    if (species.Count > 0)
                    {
                        // Example: two species reading 3.0 and NaN add 3.0 to the sum.
                        for (int s = 0; s < species.Count; s++)
                        {
                            double speciesSum = getValue(o, rp.Property, species[s]);
                            sum += Double.IsNaN(speciesSum) ? 0 : speciesSum;
                        }
                    }
                    else
                    {
                        double colVal = getValue(o, rp.Property, null);
                        sum += Double.IsNaN(colVal) ? 0 : colVal;
                    }
                }
            }

            return sum;
        }

        /// <summary>
        /// The property is read by reflection with an empty index array, so it has to be a plain,
        /// non-indexed property on the object given.
        /// </summary>
        private double getValue(object data, PropertyInfo pi, object index)
        {
            // Only three shapes are supported: a species collection with a species, a double array
            // with an int index, and a plain double with no index. Anything else throws.
            if (pi.PropertyType == typeof(SpeciesCollection) && index is SpeciesGroupCode)
            {
                // A species collection is looked up by the species code, giving the value for that
                // one species.
                return ((SpeciesCollection)pi.GetValue(data, new object[0]))[(SpeciesGroupCode)index];
            }

            if (pi.PropertyType == typeof(Double[]) && index is Int32)
            {
                return ((Double[])pi.GetValue(data, new object[0]))[(int)index];
            }

            if (pi.PropertyType == typeof(Double) && index == null)
            {
                return (double)pi.GetValue(data, new object[0]);
            }

            // Also thrown when the property type fits but the index kind does not, for example a
            // double property asked for one species.
            throw new ApplicationException("Unexpected combination of property and index");
        }

        /// <summary>
        /// Maps an aggregate to the property to be read. Aggregates of any other kind, and area
        /// aggregates with an area type other than Area or AreaFactor, give null, which
        /// getColumnValue turns into 0 and createDataTable into an untyped column.
        /// </summary>
        private ResultProperty getResultProperty(PeriodAggregate aggregate)
        {
            // Conditional aggregates are cast to SimplePeriodAggregate, so
            // ConditionalPeriodAggregate has to derive from it.
            if (aggregate is SimplePeriodAggregate || aggregate is ConditionalPeriodAggregate)
                return ((SimplePeriodAggregate)aggregate).ResultProperty;
            if (aggregate is AreaPeriodAggregate)
            {
                // The area property is read from TreatmentUnit, not from the result objects, so
                // getValue is given an object of another type.
                if (aggregate.AreaType == AreaType.Area)
                    return new ResultProperty(typeof(TreatmentUnit).GetProperty("Area"),
                        TreatmentUnitResultType.Unknown);
                else if (aggregate.AreaType == AreaType.AreaFactor)
                    return new ResultProperty(typeof(TreatmentUnit).GetProperty("AreaFactor"),
                        TreatmentUnitResultType.Unknown);

            }
            return null;
        }



        #endregion
    }
}
