/*
 * Represents one inventory treatment unit that owns its reference units and correction factors,
 * all backed by rows in the inventory's typed dataset. The static loader resolves the stand and
 * builds the unit from an existing row, and the constructor then loads and sorts the child
 * reference units and loads the correction factors. Adding and removing rows cascade through those
 * children, and lookups for missing correction factors create and store neutral ones. Checking
 * state rolls up from the reference units into a DataState. Plot spacing is worked out from grid
 * coordinates, or from area and plot count when coordinates are not usable.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class InventoryTreatmentUnit : IInventoryData, IComparable<InventoryTreatmentUnit>
    {
        /// <summary>
        /// Throws on null arguments, then resolves the stand through the inventory by the row's
        /// stand GUID. It passes newRow = false so that the constructor loads the children from the
        /// existing row instead of adding the row again.
        /// </summary>
        internal static InventoryTreatmentUnit LoadInventoryTreatmentUnit(Inventory inventory, InventoryDataSet.InvTreatmentUnitRow row)
        {
            if (inventory == null) throw new ArgumentNullException("inventory");
            if (row == null) throw new ArgumentNullException("row");
            InventoryStandObject stand = inventory.GetStand(row.InventoryStandObjectGUID);
            return new InventoryTreatmentUnit(inventory, stand, row, false);
        }

        private Inventory _inventory;
        private InventoryDataSet.InvTreatmentUnitRow _row;
        private InventoryStandObject _stand;
        private Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit _treatmentUnit;
        /// <summary>
        /// Holds a stratum number set by hand. MockStratumId uses it only when the stand has no
        /// real stratum.
        /// </summary>
        private int? _tempStratumId = null;

        private List<InventoryReferenceUnit> _referenceUnits;
        private List<InventoryCorrectionFactor> _correctionFactors;

        private InventoryTreatmentUnit(Inventory inventory, InventoryStandObject stand, InventoryDataSet.InvTreatmentUnitRow row, bool newRow)
        {
            _inventory = inventory;
            _stand = stand;
            _row = row;

            _referenceUnits = new List<InventoryReferenceUnit>();
            _correctionFactors = new List<InventoryCorrectionFactor>();

            // A new unit has empty child lists at this point, so only its own row gets added. An
            // existing unit instead rebuilds its children from the row's relations.
            if (newRow)
            {
                this.addRowToDataset();
            }
            else
            {
                loadReferenceUnits();
                loadCorrectionFactors();
            }
        }

        private void loadReferenceUnits()
        {
            InventoryDataSet.InvReferenceUnitRow[] rows = _row.GetInvReferenceUnitRows();
            for (int i = 0; i < rows.Length; i++)
            {
                InventoryReferenceUnit referenceUnit = InventoryReferenceUnit.LoadInventoryReferenceUnit(this, rows[i]);
                _referenceUnits.Add(referenceUnit);
            }
            // Sorts with the reference units' own comparison, so positional access through
            // ReferenceUnits and the pair loop in GetPlotSpacing follow that order.
            _referenceUnits.Sort();
        }
        private void loadCorrectionFactors()
        {
            InventoryDataSet.InvCorrectionFactorRow[] rows = _row.GetInvCorrectionFactorRows();
            for (int i = 0; i < rows.Length; i++)
            {
                InventoryCorrectionFactor corr = InventoryCorrectionFactor.LoadInventoryCorrectionFactor(this, rows[i]);
                _correctionFactors.Add(corr);
            }
        }
        public InventoryStandObject Stand
        {
            get { return _stand; }
        }
        public Inventory Inventory
        {
            get { return _inventory;}
        }
        public Guid InventoryStandObjectGUID
        {
            get { return _row.InventoryStandObjectGUID; }
        }
        public Guid? InventoryStandObjectParentGUID
        {
            get
            {
                if (_row.IsTreatmentUnitParentGUIDNull())
                {
                    return null;
                }
                return _row.TreatmentUnitParentGUID;
            }
        }
        public string Description
        {
            get { return _row.Description; }
        }
        public int StandRegisterId
        {
            get {
                var sampleRow = _inventory.SampleDesign;
                // The null-conditional covers both a missing sample design and a missing register
                // id. Either case yields -1.
                if (sampleRow?.StandRegisterId != null)
                    return sampleRow.StandRegisterId.Value;
                return -1;
            }
        }
        public int MockStratumId
        {
            get
            {
                // A real stratum anywhere along Stand, StratumStandObject and Stratum wins.
                // Otherwise the hand-set value is used, and an unset or cleared one reads as 0.
                var realStratum = Stand?.StratumStandObject?.Stratum?.StratumNo;
                if (realStratum != null) return (int)realStratum;
                return _tempStratumId.GetValueOrDefault();
            }
            set
            {
                _tempStratumId = value;
            }
        }
        /// <summary>
        /// Drops the hand-set value so that MockStratumId falls back to the real stratum, or to 0.
        /// </summary>
        public void ClearMockStratumId()
        {
            _tempStratumId = null;
        }
        public bool Checked
        {
            get
            {
                // Stored as an int column. Only 1 counts as checked, so a null row, a null column
                // or any other value reads as false.
                return _row != null && !_row.IsCheckedNull() && _row.Checked == 1;
            }
            set
            {
                // With no row the setter does nothing, so setting true and then reading still
                // gives false.
                if (this._row != null)
                {
                    this._row.Checked = (value ? 1 : 0);
                }
            }
        }
        public bool Changed
        {
            // Deleted rows also count as changed, as does any state other than Unchanged.
            get { return _row != null && _row.RowState != DataRowState.Unchanged; }
        }
        public void ResetChanged()
        {
            // AcceptChanges commits the row's pending state. It does not touch the rows of
            // reference units or correction factors.
            _row?.AcceptChanges();
        }
        public int CheckedPlotsCount
        {
            get
            {
                int result = 0;
                string message;
                // Counts only the reference units that pass their own checked-and-valid test. The
                // messages they return are discarded.
                foreach (InventoryReferenceUnit refUnit in ReferenceUnits)
                {
                    if (refUnit.IsCheckedAndDataValid(out message))
                    {
                        result++;
                    }
                }
                return result;
            }
        }
        public bool IsCheckedAndDataValid(out string message)
        {
            message = string.Empty;
            // Validate returns true with an empty message, so the result here comes down to
            // Checked.
            return Checked && Validate(out message);
        }
        /// <summary>
        /// Decides the state in a fixed order. An unchecked unit gives Inventory, then an invalid
        /// unit gives Error. After that, any child with errors gives Error, any unchecked child
        /// gives CheckedButChildrenNotChecked, and otherwise the result is Checked. For example,
        /// with three reference units where one is unchecked and another fails validation, the
        /// result is Error, because the error count is tested first.
        /// </summary>
        public DataState IsCheckedAndDataValidRecursive(out string message)
        {
            message = string.Empty;
            if(!Checked){
                message = "Not checked";
                return DataState.Inventory;
            }
            if (!Validate(out message))
            {
                return DataState.Error;
            }

            var notCheckedCount = 0;
            var errorCount = 0;
            // Every child is counted for both conditions, so one unit can add to both counts.
            foreach (InventoryReferenceUnit refUnit in ReferenceUnits)
            {
                if (!refUnit.Checked)
                {
                    notCheckedCount++;
                }
                var errMessage = "";
                if (!refUnit.Validate(out errMessage))
                {
                    errorCount++;
                }
            }
            if (errorCount > 0)
            {
                message = "One or more reference units have errors";
                return DataState.Error;
            }

            if (notCheckedCount > 0)
            {
                message = "One or more reference units are not checked";
                return DataState.CheckedButChildrenNotChecked;
            }
            return DataState.Checked;
        }
        public bool Validate(out string message)
        {
            // Places no condition on the treatment unit's own row.
            message = string.Empty;
            return true;
        }
        /// <summary>
        /// Runs the full recursive check on each read, and so does ErrorMessage. Reading both walks
        /// the reference units twice.
        /// </summary>
        public DataState State {
            get {
                var dummy = "";
                return IsCheckedAndDataValidRecursive(out dummy);
            }
        }
        public string ErrorMessage {
            get {
                var result = "";
                var dummy = IsCheckedAndDataValidRecursive(out result);
                return result;
            }
        }
        /// <summary>
        /// Splitt 2 areas in the same treatment unit with different reference units
        /// </summary>
        public int? SplitId
        {
            get
            {
                if (_row.IsSplitIdNull())
                {
                    return null;
                }
                else
                {
                    return _row.SplitId;
                }
            }
        }

        public Double P1
        {
            get { return _row.P1; }
        }
        public Double P2
        {
            get { return _row.P2; }
        }
        public Double P3
        {
            get { return _row.P3; }
        }

        public int PlotRadiusPlant
        {
            get { return _row.PlotRadiusPlant; }
        }
        public int PlotRadiusTree
        {
            get { return _row.PlotRadiusTree; }
        }


        /// <summary>
        /// 1. Areal of tract
        /// TraktAreal, Arealsumma alla stickprovsytor i traktet
        /// </summary>
        public float Area
        {
            get { return _row.Area; }
        }
        /// <summary>
        /// Representative area
        /// </summary>
        public float RepresentativeArea
        {
            get { return _row.RepresentativeArea; }
        }
        /// <summary>
        /// Inventory year.
        /// </summary>
        public int InventoryYear
        {
            get { return _row.InventoryYear; }
        }

        public int Spacing
        {
            get { return _row.Spacing; }
        }

        public Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit TreatmentUnit
        {
            get
            {
                // Looks the unit up in the inventory database on first use and caches the result.
                // A null result is not cached, so the next read tries the lookup again.
                if(_treatmentUnit == null) {
                    _treatmentUnit = _inventory.Db.GetTreatmentUnit(InventoryStandObjectGUID);
                }
                return _treatmentUnit;
            }
        }

        /// <summary>
        /// Reference units of this treatment unit.
        /// </summary>
        public ReadOnlyCollection<InventoryReferenceUnit> ReferenceUnits
        {
            get 
            {
                // The wrapper is over the live list, so read-only callers still see units added
                // later. A new wrapper is created on each access.
                return new ReadOnlyCollection<InventoryReferenceUnit>(this._referenceUnits);
            }
        }

        public ReadOnlyCollection<InventoryCorrectionFactor> CorrectionFactors
        {
            get
            {
                return new ReadOnlyCollection<InventoryCorrectionFactor>(this._correctionFactors);
            }
        }

        public int? MapId
        {
            get { return _row.IsMapIdNull() ? null : new int?(_row.MapId); }
        }
        public int? DeptId
        {
            get { return _row.IsDeptIdNull() ? null : new int?(_row.DeptId); }
        }

        public InventoryCorrectionFactor GetCorrectionFactor(CorrectionType correctionType, SpeciesGroupCode species)
        {
            // Matches on both correction type and species group, and returns the first match in
            // list order.
            foreach (InventoryCorrectionFactor corrFactor in _correctionFactors)
            {
                if (corrFactor.CorrectionType.Equals(correctionType))
                {
                    if (corrFactor.SpeciesGroup.Equals(species))
                    {
                        return corrFactor;
                    }
                }
            }
            //no matching correction factor - create a neutral one
            InventoryCorrectionFactor newFactor = InventoryCorrectionFactor.NewInventoryCorrectionFactor(this, species, correctionType, 1.0);
            _correctionFactors.Add(newFactor);
            newFactor.addRowToDataset();
            return newFactor;
        }
        /// <summary>
        /// Adds this unit's row only when it is absent, then cascades to the reference units and
        /// correction factors, which do their own existence checks.
        /// </summary>
        internal void addRowToDataset()
        {
            if (!rowExists())
            {
                _inventory.DataSet.InvTreatmentUnit.AddInvTreatmentUnitRow(_row);
            }
            foreach (InventoryReferenceUnit refUnit in _referenceUnits)
            {
                refUnit.addRowToDataset();
            }
            foreach (InventoryCorrectionFactor corrFactor in _correctionFactors)
            {
                corrFactor.addRowToDataset();
            }
        }
        internal void removeRowFromDataset()
        {
            // Children are removed before this unit's own row is deleted.
            foreach (InventoryReferenceUnit refUnit in _referenceUnits)
            {
                refUnit.removeRowFromDataset();
            }
            foreach (InventoryCorrectionFactor corrFactor in _correctionFactors)
            {
                corrFactor.removeRowFromDataset();
            }
            if (rowExists())
            {
                _row.Delete();
            }
        }
        private bool rowExists()
        {
            // A deleted row counts as absent even though it stays in the table until changes are
            // accepted.
            if (_row.RowState == DataRowState.Deleted)
            {
                return false;
            }
            // Rows.Contains looks the row up by primary key, which here is the stand GUID.
            return _inventory.DataSet.InvTreatmentUnit.Rows.Contains(_row.InventoryStandObjectGUID);
        }
        /// <summary>
        /// Throws when there are no reference units or the area is 0. It uses coordinate spacing
        /// only when every reference unit has both east and north coordinates and there are at
        /// least two units.
        /// </summary>
        public int GetPlotSpacing()
        {
            if (this.ReferenceUnits.Count == 0) {
                throw new InvalidOperationException("No reference units in this treatment unit");
            }
            if (Area.Equals(0)) {
                throw new InvalidOperationException("Treatment unit does not have area assigned");
            }
            //assumes a regular grid of points
            Boolean gridKoord = true;
            foreach (InventoryReferenceUnit refUnit in ReferenceUnits) { 
                if(refUnit.TCoordEast != null){
                    if (refUnit.TCoordNorth != null) {
                        continue;
                    }
                }
                gridKoord = false;
                break;
            }
            if (gridKoord && ReferenceUnits.Count > 1) {
                //use grid coordinates to define spacing
                int minDistance = int.MaxValue;
                // Checks every unordered pair once and keeps the smallest nonzero rounded
                // distance. Units at the same point give 0 and are skipped. For example, units at
                // (0,0), (0,100) and (100,100) give 100.
                for (int i = 0; i < ReferenceUnits.Count-1; i++){
                    InventoryReferenceUnit refUnit1 = ReferenceUnits[i];
                    for (int j = i + 1; j < ReferenceUnits.Count; j++){
                        InventoryReferenceUnit refUnit2 = ReferenceUnits[j];
                        int distance = Convert.ToInt32(Math.Round(Math.Sqrt(Math.Pow(Math.Abs((double)refUnit1.TCoordEast - (double)refUnit2.TCoordEast), 2) + Math.Pow(Math.Abs((double)refUnit1.TCoordNorth - (double)refUnit2.TCoordNorth), 2)), 0));
                        if (distance > 0 && distance < minDistance)
                        {
                            minDistance = distance;
                        }
                    }
                }
                // If every pair coincides, no distance was kept, and the code falls through to the
                // area estimate.
                if (minDistance < int.MaxValue) {
                    return minDistance;
                }
            }
            //if unsuccessful guess grid spacing from treatment unit area and number of reference units
            return Convert.ToInt32(Math.Round(Math.Sqrt((this.Area * 10000) / this.ReferenceUnits.Count),0));
        }

        /// <summary>
        /// DataView of InventoryTreatmentUnit rows in InventoryDataSet
        /// </summary>
        public DataView GetData()
        {
            DataView result = new DataView(_inventory.DataSet.InvTreatmentUnit);
            // Filters the table down to this unit's row by quoting its GUID in the filter
            // expression.
            result.RowFilter = string.Format("InventoryStandObjectGUID = '{0}'", InventoryStandObjectGUID);
            return result;
        }

        //interface methods
        public string Name
        {
            get { return Description; }
        }
        public IList<IInventoryData> Children
        {
            get
            {
                // Copies the reference units into a new list typed as the interface. Changes to
                // that list do not affect the unit.
                List<IInventoryData> result = new List<IInventoryData>();
                foreach (InventoryReferenceUnit refUnit in ReferenceUnits)
                {
                    result.Add(refUnit);
                }
                return result;
            }
        }
        public bool HasPlotData
        {
            get { return false; }
        }
        public int CompareTo(InventoryTreatmentUnit other)
        {
            // Orders by Description using string.CompareTo. A null other is compared as a null
            // string, which sorts this unit after it.
            return Description.CompareTo(other==null ? null : other.Description);
        }
    }
}
