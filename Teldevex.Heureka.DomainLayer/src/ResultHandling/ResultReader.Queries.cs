using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.HabitatModel;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    public abstract partial class ResultReader
    {
        #region Public Methods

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

        /// <summary>
        /// Gets all elements of the column and table name given. These elements
        /// are pure strings are not translated into anything, so an enum will
        /// be given as its underlying number and not the enum name.
        /// </summary>
        /// <param name="columnName">The name of the column</param>
        /// <param name="tableName">The name of the table</param>
        /// <returns></returns>
        /// <seealso cref="GetColumnName(PropertyInfo, SpeciesGroupCode?, TreatmentUnitResultType)"/>
        public virtual DataTable GetRows(string columnName, string tableName)
        {
            throw new InvalidOperationException("Not implemented yet");
        }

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
        public virtual DataTable GetRows(string[] columnNames, string tableName,
            string restriction)
        {
            throw new InvalidOperationException("Not implemented yet");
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
