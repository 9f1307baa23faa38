/*
 * Wraps one InventoryPlot row of an inventory stand; every property reads or writes that row
 * directly. LoadInventoryPlot wraps a row that is already in the dataset. NewInventoryPlot creates
 * a row, copies site data from the stand's stratum stand and adds the row to the inventory's
 * dataset. addRowToDataset and removeRowFromDataset both check rowExists first, so a row already
 * present is not added again and a deleted row is not deleted a second time.
 */
using System;
using System.Linq;
using System.Data;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class InventoryPlot
    {
        private InventoryStandObject _stand;
        private InventoryDataSet.InventoryPlotRow _row;

        // Factory method
        internal static InventoryPlot LoadInventoryPlot(InventoryStandObject stand, InventoryDataSet.InventoryPlotRow row)
        {
            if (stand == null)
            {
                throw new ArgumentNullException("stand"); 
            }

            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            return new InventoryPlot(stand, row, false);
        }

        /// <summary>
        /// GPS columns stay null when no value is given. Without a stratum stand, only
        /// DistancetoCoast is set, to 0.
        /// </summary>
        internal static InventoryPlot NewInventoryPlot(InventoryStandObject stand, int plotId, double? gpsNorth, double? gpsEast)
        {
            if (stand == null)
            {
                throw new ArgumentNullException("stand");
            }

            InventoryDataSet.InventoryPlotRow row = stand.Inventory.DataSet.InventoryPlot.NewInventoryPlotRow();
            row.InventoryStandObjectGUID = stand.InventoryStandObjectGuid;
            row.InventoryPlotGUID = Guid.NewGuid();
            row.PlotId = plotId;
            if (gpsEast.HasValue)
                row.GpsEast = gpsEast.Value;
            if (gpsNorth.HasValue)
                row.GpsNorth = gpsNorth.Value;

            Teldevex.Heureka.DomainLayer.Forest.StandObjectData stratumStand = stand.StratumStandObject?.Stand;

            if (stratumStand != null && stratumStand.ClimateCode.HasValue)
            {
                row.Climate = (int)stratumStand.ClimateCode.Value;
            }

            if (stratumStand != null && stratumStand.Altitude.HasValue)
            {
                row.Altitude = (float)stratumStand.Altitude.Value;
            }

            if (stratumStand != null && stratumStand.Latitude.HasValue)
            {
                row.Latitude = (float)stratumStand.Latitude.Value;
            }

            // Coast distance is stored as a flag: 1 only when CloseToCoast is true, and 0 when it
            // is false or unknown.
            if (stratumStand != null && (stratumStand.CloseToCoast.HasValue && stratumStand.CloseToCoast.Value))
            {
                row.DistancetoCoast = 1;
            } else
            {
                row.DistancetoCoast = 0;
            }

            // Region is derived only for a positive county code. A county of 0 is stored but
            // leaves the Region column untouched.
            if (stratumStand != null && stratumStand.CountyCode.HasValue)
            {
                row.County = (int)stratumStand.CountyCode.Value;
                if (row.County > 0)
                {
                    row.Region = (int)Teldevex.Heureka.DomainLayer.CommonForestModels.RegionConverter.ConvertCountyCodeToRegion(stratumStand.CountyCode.Value);
                }
            }

            // The true argument makes the constructor add the new row to the dataset.
            return new InventoryPlot(stand, row, true);
        }

        // Constructor
        private InventoryPlot(InventoryStandObject stand, InventoryDataSet.InventoryPlotRow row, bool newRow)
        {
            _stand = stand;
            _row = row;

            if (newRow)
            {
                addRowToDataset();
            }
        }

        /// <summary>
        /// Assigning a different stand moves the plot by rewriting the row's stand foreign key;
        /// assigning the same stand does nothing.
        /// </summary>
        public InventoryStandObject Stand
        {
            get { return _stand; }
            set
            {
                if (value != _stand)
                {
                    _stand = value;
                    _row.InventoryStandObjectGUID = _stand.InventoryStandObjectGuid;
                }
            }
        }

        public Guid InventoryPlotGuid
        {
            get { return _row.InventoryPlotGUID; }
        }

        public int PlotId
        {
            get { return _row.PlotId; }
            set { _row.PlotId = value; }
        }

        public double? GpsNorth
        {
            get
            {
                if (_row.IsGpsNorthNull())
                {
                    return null;
                }
                else
                {
                    return _row.GpsNorth;
                }
            }
            set
            {
                if (value.HasValue)
                {
                    _row.GpsNorth = value.Value;
                }
                else
                {
                    _row.SetGpsNorthNull();
                }
            }
        }

        public double? GpsEast
        {
            get
            {
                if (_row.IsGpsEastNull())
                {
                    return null;
                }
                else
                {
                    return _row.GpsEast;
                }
            }
            set
            {
                if (value.HasValue)
                {
                    _row.GpsEast = value.Value;
                }
                else
                {
                    _row.SetGpsEastNull();
                }
            }
        }

        /// <summary>
        /// Unlike the GPS and coast properties, these int and float accessors have no null check,
        /// so reading one throws when its column holds DBNull, for example Region on a new plot
        /// whose county was not positive.
        /// </summary>
        public int ClimateCode
        {
            get { return _row.Climate; }
            set { _row.Climate = value; }
        }

        public int Region
        {
            get { return _row.Region; }
            set { _row.Region = value; }
        }
        
        public int? DistanceToCoast
        {
            get
            {
                if (!_row.IsDistancetoCoastNull())
                {
                    return _row.DistancetoCoast;
                } else
                {
                    return null;
                }
            }
            set
            {
                if (value.HasValue)
                { 
                    _row.DistancetoCoast = value.Value;
                }
                else
                {
                    _row.SetDistancetoCoastNull();
                }
            }
        }

        public int CountyCode
        {
            get { return _row.County; }
            set { _row.County = value; }
        }

        public float Latitude
        {
            get { return _row.Latitude; }
            set { _row.Latitude = value; }
        }

        public float Altitude
        {
            get { return _row.Altitude; }
            set { _row.Altitude = value; }
        }

        #region InternalMethods

        internal void addRowToDataset()
        {
            if (!rowExists())
            {
                _stand.Inventory.DataSet.InventoryPlot.AddInventoryPlotRow(_row);
            }
        }

        internal void removeRowFromDataset()
        {
            if (rowExists())
            {
                _row.Delete();
            }
        }
        #endregion InternalMethods

        /// <summary>
        /// A deleted row counts as absent. Otherwise the check looks the row up in the
        /// InventoryPlot table by its InventoryPlotGUID key value, which requires that column to be
        /// the table's primary key.
        /// </summary>
        private bool rowExists()
        {
            if (_row.RowState == DataRowState.Deleted)
            {
                return false;
            }
            else
            {
                return _stand.Inventory.DataSet.InventoryPlot.Rows.Contains(_row.InventoryPlotGUID);
            }
        }
    }
}
