/*
 * Links one stand to a stratum through a typed dataset row keyed by the stand GUID and the stratum
 * GUID. The factory methods either wrap an existing row, or build a new row filled from the
 * stratification's plot radius and plot count tables. Most properties read and write that row
 * directly, so changes go straight into the dataset, while the stand reference and the cumulative
 * area live only on the object. A row enters the dataset only when the stratum's domain is among
 * the stratification's domains. GetValue reads any property by reflection from the stratum, this
 * object, the stratification or the stand.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.Reflection;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage
{
    public class StratumStandObject
    {
        private Stratum _stratum;
        private StratificationDataSet.StratumStandObjectRow _row;
        private StandObjectData _stand;
        private double _cumulativeArea; //doesn't need to be in the dataset row, no reason to save
        
        /// <summary>
        /// Wraps a row that already exists without adding it to the dataset; the stand reference
        /// stays null until it is assigned through Stand.
        /// </summary>
        internal static StratumStandObject LoadStratumStandObject(Stratum stratum, StratificationDataSet.StratumStandObjectRow row)
        {
            if (stratum == null)
                throw new ArgumentNullException("stratum");
            if (row == null)
                throw new ArgumentNullException("row");

            return new StratumStandObject(stratum, row, null, false);
        }

        /// <summary>
        /// Builds a detached row; the constructor is passed false, so the row is not added to the
        /// dataset here.
        /// </summary>
        internal static StratumStandObject NewStratumStandObject(Stratum stratum, StandObjectData stand)
        {
            if (stratum == null)
                throw new ArgumentNullException("stratum");
            if (stand == null)
                throw new ArgumentNullException("stand");
            // The stand GUID becomes half of the row key that rowExists looks up, so an empty GUID
            // is rejected.
            if (stand.Guid == Guid.Empty)
                throw new ArgumentException("Stand must have a guid");

            Stratification strat = stratum.Domain.Stratification;
            // Default values here causes error in Xml file
            StratificationDataSet.StratumStandObjectRow r = strat.DataSet.StratumStandObject.NewStratumStandObjectRow();
            r.StratumGUID = stratum.Guid;
            r.StandObjectGUID = stand.Guid;
            r.RepresentativeArea = stand.ProductiveArea ?? 0;
            Cell treePlotRadiusCell = strat.PlotRadiusTable.GetCellForStand(stand, stratum.Domain);
            // The per-stand cell wins over the table default, and both fall back to 0. A found
            // cell with a null value gives 0, not the default; no cell and a null default also
            // gives 0.
            r.TreePlotRadius = treePlotRadiusCell != null ? treePlotRadiusCell.Value ?? 0 : strat.PlotRadiusTable.DefaultCellValue ?? 0;
            r.PlantPlotRadius = strat.PlantPlotRadius;
            Cell plotCountCell = strat.NoOfPlotsPerStandTable.GetCellForStand(stand, stratum.Domain);
            // The int cast truncates the table value, so a cell value of 3.7 gives 3 plots.
            r.PlotCount = plotCountCell != null ? (int)(plotCountCell.Value ?? 0) : (int)(strat.NoOfPlotsPerStandTable.DefaultCellValue ?? 0);
            r.P2 = 0;
            return new StratumStandObject(stratum, r, stand, false);
        }

        /// <summary>
        /// Copies only the stratum and stand; radius, plot count, area and P2 are recomputed from
        /// the tables and defaults, not taken from the source row. The copy is then added to the
        /// dataset if its domain is registered.
        /// </summary>
        internal static StratumStandObject NewStratumStandObject(StratumStandObject stratumStandObject)
        {
            if (stratumStandObject == null)
                throw new ArgumentNullException("stratumStandObject");

            StratumStandObject result = NewStratumStandObject(stratumStandObject.Stratum, stratumStandObject.Stand);
            if (result.Stratum.Domain.Stratification.Domains.Contains(result.Stratum.Domain))
                result.addRowToDataset();
            return result;
        }

        /// <summary>
        /// The newStratumStandObjectRow flag adds the row at construction, but every factory here
        /// passes false.
        /// </summary>
        private StratumStandObject(Stratum stratum, StratificationDataSet.StratumStandObjectRow row, StandObjectData stand, bool newStratumStandObjectRow)
        {
            _stratum = stratum;
            _row = row;
            _stand = stand;
            if (newStratumStandObjectRow && _stratum.Domain.Stratification.Domains.Contains(_stratum.Domain))
                addRowToDataset();
        }
        
        public double TreePlotRadius
        {
            get { return _row.TreePlotRadius; }
            internal set { _row.TreePlotRadius = value; }
        }
        
        public double PlantPlotRadius
        {
            get { return _row.PlantPlotRadius; }
            internal set { _row.PlantPlotRadius = value; }
        }
        
        public int PlotCount
        {
            get { return _row.PlotCount; }
            internal set { _row.PlotCount = value; }
        }
        
        public StandObjectData Stand
        {
            get { return _stand; }
            set { _stand = value; }
        }
        
        public double P2
        {
            get { return _row.P2; }
            internal set { _row.P2 = value; }
        }
        
        public double RepresentativeArea
        {
            get { return _row.RepresentativeArea; }
            set { _row.RepresentativeArea = value; }
        }

        internal double CumulativeArea { get => _cumulativeArea; set => _cumulativeArea = value; }

        public Stratum Stratum
        {
            get
            {
                return _stratum;
            }
            // Changing the stratum also rewrites StratumGUID, which changes the key that rowExists
            // and the dataset use for this row.
            internal set
            {
                _stratum = value;
                _row.StratumGUID = _stratum.Guid;
            }
        }
        
        public Guid StandObjectGuid
        {
            get { return _row.StandObjectGUID; }
        }

        /// <summary>
        /// Picks the owning object by the property's exact declaring type, so a property declared
        /// on some other type throws. A SpeciesCollection property yields a value only when a
        /// species is given, and null otherwise.
        /// </summary>
        internal object GetValue(PropertyInfo pi, SpeciesGroupCode? species)
        {
            object data;
            if (pi.DeclaringType == typeof(Stratum))
                data = _stratum;
            else if (pi.DeclaringType == typeof(StratumStandObject))
                data = this;
            else if (pi.DeclaringType == typeof(Stratification))
                data = _stratum.Domain.Stratification;
            else if (pi.DeclaringType == typeof(StandObjectData))
                data = _stand;
            else
                throw new ArgumentOutOfRangeException("Unexpected type");

            if (pi.PropertyType == typeof(SpeciesCollection))//tree only
            {
                if (species != null)
                    return getValue(data, pi, species);
            }
            else //tree and others
            {
                return getValue(data, pi, null);
            }
            return null;
        }
        
        private object getValue(object data, PropertyInfo pi, object index)
        {
            // Nullable property types are unwrapped first, so int? and double? properties take the
            // same branches as int and double.
            Type pt = HGeneric.ConvertNullableToUnderlyingType(pi.PropertyType);
            if (pt == typeof(SpeciesCollection) && index is SpeciesGroupCode)
                return ((SpeciesCollectionBase<double>) pi.GetValue(data, new object[] { }))[(SpeciesGroupCode) index];
            if ((pt == typeof(double) || pt == typeof(int)) && index == null)
                return pi.GetValue(data, new object[] { });
            if (pi.PropertyType == typeof(string) && index == null)
                return (string) pi.GetValue(data, new object[] { });
            // Enum values are returned as their integer value, and a null nullable enum stays
            // null.
            if (pt.IsEnum && index == null)
            {
                object value = pi.GetValue(data, new object[] { });
                if (value == null)
                    return null;
                return (int)value;
            }
            // Any other type, or an index given with a non-collection property, ends here.
            throw new ApplicationException("Unexpected combination of property and index");
        }

        internal void addRowToDataset()
        {
            // The existence check keeps a second row with the same stand and stratum key out of
            // the table.
            if (!rowExists())
                _stratum.Domain.Stratification.DataSet.StratumStandObject.AddStratumStandObjectRow(_row);
        }

        /// <summary>
        /// Rows added since the last accept, or any row while loading, are taken out of the table
        /// entirely. Other rows are only marked Deleted, so the deletion still shows among the
        /// dataset's changes.
        /// </summary>
        internal void removeRowFromDataset(bool loading = false)
        {
            if (!rowExists() || _row == null)
                return;

            if (loading || _row.RowState == System.Data.DataRowState.Added)
            {
                try
                {
                    _row.Table.Rows.Remove(_row);
                }
                catch (ArgumentException)
                {
                    if (_row.RowState != System.Data.DataRowState.Deleted) //Strange, ArgumentException is the wrong exception to throw here. 
                        _row.Delete();
                }
            }
            else if(_row.RowState != System.Data.DataRowState.Deleted)
                _row.Delete();
        }

        /// <summary>
        /// Returns false for a null or Deleted row; otherwise it asks the table's primary key for
        /// the stand and stratum GUID pair. A different row object with the same pair also counts
        /// as existing.
        /// </summary>
        private bool rowExists()
        {
            if(_row == null || _row.RowState == System.Data.DataRowState.Deleted)
                return false;
            return _stratum.Domain.Stratification.DataSet.StratumStandObject.Rows.Contains(
                new object[] { _row.StandObjectGUID, _row.StratumGUID });
        }
    }
}
