/*
 * Links one sampled stand to an inventory through a typed dataset row, and keeps an in-memory list
 * of its plots in step with that dataset. Instances come only from the three static factories.
 * Loading wraps an existing row and reads its plot rows, while the two creation paths fill a new
 * row and add it to the table at once. When no stratum stand object is supplied, it is found later
 * in the sample design by stand guid. Adding or removing a plot is copied into the dataset only
 * while this object's own row is present there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.StratificationPackage;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    /// <summary>
    /// Represents a StandObject included in the inventory
    /// Holds refernces to both the stand and the stratum
    /// </summary>
    public class InventoryStandObject
    {
        private Inventory _inventory;
        private InventoryDataSet.InventoryStandObjectRow _row;
        /// <summary>
        /// Null after loading from a row; filled on the first read of StratumStandObject.
        /// </summary>
        private StratumStandObject _stratumStandObject;
        private IList<InventoryPlot> _plots;

        #region LoadSave
        internal static InventoryStandObject LoadInventoryStandObject(Inventory inventory, InventoryDataSet.InventoryStandObjectRow row)
        {
            if (inventory == null) throw new ArgumentNullException("inventory");
            if (row == null) throw new ArgumentNullException("row");

            return new InventoryStandObject(inventory, row, null, false);
        }

        internal static InventoryStandObject NewInventoryStandObject(Inventory inventory, StratumStandObject sso)
        {
            if (inventory == null) throw new ArgumentNullException("inventory");
            if (sso == null) throw new ArgumentNullException("sso");
            // An empty stand guid is rejected because it becomes the row's StandObjectGuid, the
            // key later used to find the stratum stand object again.
            if (sso.Stand.Guid == Guid.Empty) throw new ArgumentException("Stand must have a guid");

            InventoryDataSet.InventoryStandObjectRow row = inventory.DataSet.InventoryStandObject.NewInventoryStandObjectRow();
            row.InventoryGUID = inventory.InventoryGuid;
            row.StandObjectGuid = sso.Stand.Guid;
            row.StratumGuid = sso.Stratum.Guid;
            // A fresh guid is the row's own identity, separate from the stand guid copied above.
            row.InventoryStandObjectGUID = Guid.NewGuid();

            return new InventoryStandObject(inventory, row, sso, true);
        }

        /// <summary>
        /// Creates an entry for the same stand and stratum as parent, but under the caller's guid;
        /// reading parent.StratumStandObject may run its lookup first.
        /// </summary>
        internal static InventoryStandObject NewInventoryStandObject(Inventory inventory, InventoryStandObject parent, Guid guid)
        {
            if (inventory == null) throw new ArgumentNullException("inventory");
            if (parent == null) throw new ArgumentNullException("parent");

            StratumStandObject stratumStandObject = parent.StratumStandObject;
            if (stratumStandObject == null) throw new ArgumentException("Stratum stand object for parent treatment unit not found");

            InventoryDataSet.InventoryStandObjectRow row = inventory.DataSet.InventoryStandObject.NewInventoryStandObjectRow();
            row.InventoryGUID = inventory.InventoryGuid;
            row.StandObjectGuid = stratumStandObject.Stand.Guid;
            row.StratumGuid = stratumStandObject.Stratum.Guid;
            row.InventoryStandObjectGUID = guid;

            return new InventoryStandObject(inventory, row, stratumStandObject, true);
        }


        /// <summary>
        /// Held only in memory; nothing here writes it to the row, so a reloaded object starts at
        /// 1.0 again.
        /// </summary>
        private double _plotProportion = 1.0;

        private InventoryStandObject(Inventory inventory, InventoryDataSet.InventoryStandObjectRow row, StratumStandObject stratumStandObject, bool newStratumStandObjectRow)
        {
            _inventory = inventory;
            _row = row;
            _stratumStandObject = stratumStandObject;

            _plots = new List<InventoryPlot>();
            // A new row is added to the dataset now, and since no plots exist yet only this row is
            // written; a loaded row is already there, so only its child plot rows need reading.
            if (newStratumStandObjectRow)
            {
                addRowToDataset();
            }
            else
            {
                loadPlots();
            }
        }

        private void loadPlots()
        {
            foreach (InventoryDataSet.InventoryPlotRow plotRow in _row.GetInventoryPlotRows())
            {
                _plots.Add(InventoryPlot.LoadInventoryPlot(this, plotRow));
            }
        }

        public Inventory Inventory
        {
            get { return _inventory; }
        }

        /// <summary>
        /// Guid on the stand object in the original two stage sample design
        /// </summary>
        public Guid StandObjectGuid
        {
            get { return _row.StandObjectGuid; }
        }

        /// <summary>
        /// The guid on the object within the inventory
        /// </summary>
        public Guid InventoryStandObjectGuid
        {
            get { return _row.InventoryStandObjectGUID; }
        }

        public StratumStandObject StratumStandObject
        {
            get
            {
                // If the stand guid is null in the row, no lookup is made and null is returned; a
                // failed lookup also leaves the field null, so the search repeats on each later
                // read.
                if (_stratumStandObject == null && !_row.IsStandObjectGuidNull())
                {
                    _stratumStandObject = findStratumStandObject(_inventory, _row.StandObjectGuid);
                }
                return _stratumStandObject;
            }
        }

        /// <summary>
        /// The proposed plot spacing in meters for this stand
        /// </summary>
        public int GetPlotSpacing()
        {
            if (Plots.Count == 0)
                throw new InvalidOperationException("Plots has not been assigned to this stand, spacing cannot be calculated");
            if (!StratumStandObject.Stand.TotalArea.HasValue)
                throw new InvalidOperationException("Stand does not have total area assigned");

            // Measured spacing is used only when every plot has both coordinates; one missing
            // value switches to the area-based estimate below.
            bool useWKT = true;
            foreach (InventoryPlot plot in Plots)
            {
                if (!plot.GpsEast.HasValue || !plot.GpsNorth.HasValue)
                {
                    useWKT = false;
                    break;
                }
            }
            if (useWKT && Plots.Count > 1)
            {
                int minSpacing = int.MaxValue;
                // Each pair is compared once, so n plots cost n(n-1)/2 distances; plots at (0,0),
                // (30,40) and (100,0) give 50, 100 and 76, so 50 is returned. Pairs at distance 0
                // are skipped.
                for (int i = 0; i < this.Plots.Count - 1; i++)
                {
                    InventoryPlot plot1 = this.Plots[i];
                    for (int j = i + 1; j < this.Plots.Count; j++)
                    {
                        InventoryPlot plot2 = this.Plots[j];
                        int spaceBetweenPlots = Convert.ToInt32(Math.Round(Math.Sqrt(Math.Pow(Math.Abs(plot1.GpsEast.Value - plot2.GpsEast.Value), 2) + Math.Pow(Math.Abs(plot1.GpsNorth.Value - plot2.GpsNorth.Value), 2)), 0));
                        if (spaceBetweenPlots > 0 && spaceBetweenPlots < minSpacing)
                        {
                            minSpacing = spaceBetweenPlots;
                        }
                    }
                }
                // Still int.MaxValue when every pair rounds to 0, as when all plots share one
                // point; the area estimate below is then used.
                if (minSpacing < int.MaxValue) return minSpacing;
            }
            // Side of an equal square share of the area: TotalArea 2.5 with 10 plots gives
            // sqrt(25000 / 10) = 50. Math.Round rounds halves to even. A single plot always lands
            // here.
            return Convert.ToInt32(Math.Round(Math.Sqrt((StratumStandObject.Stand.TotalArea.Value * 10000) / this.Plots.Count), 0));
        }

        public double PlotProportion
        {
            get { return _plotProportion; }
            set { _plotProportion = value; }
        }

        public ReadOnlyCollection<InventoryPlot> Plots
        {
            // The wrapper is rebuilt on each read but does not copy _plots, so it shows later
            // changes, and enumerating it while AddPlot or RemovePlot runs throws; callers copy it
            // first.
            get { return new ReadOnlyCollection<InventoryPlot>(_plots); }
        }

        internal void addRowToDataset()
        {
            // Guards against adding the row twice. Plots are written afterwards, so plots added
            // while this row was absent reach the dataset here.
            if (!rowExists())
            {
                _inventory.DataSet.InventoryStandObject.AddInventoryStandObjectRow(_row);
            }
            foreach (InventoryPlot plot in _plots)
            {
                plot.addRowToDataset();
            }
        }

        internal void removeRowFromDataset()
        {
            // Plot rows are removed before the row they belong to is deleted.
            foreach (InventoryPlot plot in _plots)
            {
                plot.removeRowFromDataset();
            }
            if (rowExists())
            {
                // Delete on a row still in the Added state detaches it; on a saved row it marks it
                // Deleted until changes are accepted.
                _row.Delete();
            }
        }

        private bool rowExists()
        {
            // Checked first because reading the key of a Deleted row throws
            // DeletedRowInaccessibleException.
            if (_row.RowState == DataRowState.Deleted)
                return false;

            // Looks up by primary key value, so any row in the table with this guid counts as
            // present.
            return _inventory.DataSet.InventoryStandObject.Rows.Contains(new object[] { _row.InventoryStandObjectGUID });
        }
        #endregion

        private static StratumStandObject findStratumStandObject(Inventory inventory, Guid guid)
        {
            // Linear scan in which the first stand with a matching guid wins; entries with no
            // Stand are passed over.
            foreach (StratumStandObject sso in inventory.SampleDesign.GetSampledStands())
            {
                if (sso.Stand != null && sso.Stand.Guid == guid)
                    return sso;
            }
            return null;
        }

        internal bool ContainsPlot(int plotId)
        {
            return GetPlot(plotId) != null;
        }

        /// <summary>
        /// Linear search returning the first plot with the id, or null; duplicate ids are not
        /// prevented here.
        /// </summary>
        internal InventoryPlot GetPlot(int plotId)
        {
            foreach (InventoryPlot plot in _plots)
            {
                if (plot.PlotId == plotId) return plot;
            }
            return null;
        }

        internal void RemovePlot(InventoryPlot plot)
        {
            if (_plots.Contains(plot))
            {
                _plots.Remove(plot);
                // The plot row is deleted only while the plot still names this stand; a plot moved
                // to another stand keeps its row.
                if (plot.Stand == this)
                {
                    plot.removeRowFromDataset();
                }
            }
        }

        internal void AddPlot(InventoryPlot plot)
        {
            if (!_plots.Contains(plot))
            {
                _plots.Add(plot);
                // While this row is absent from the dataset, the plot row waits until
                // addRowToDataset writes it along with this one. A plot already in the list is
                // ignored.
                if (rowExists())
                {
                    plot.addRowToDataset();
                }
            }
        }
    }
}
