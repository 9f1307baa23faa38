/*
 * Wraps one correction-factor row of the inventory dataset, identified by stand GUID, correction
 * type and species group. The factory methods either build a detached row from the treatment
 * unit's dataset or wrap a row already loaded. The row joins or leaves the table only through
 * addRowToDataset and removeRowFromDataset, and both check rowExists first, so a repeated call
 * does nothing.
 */
using System;
using System.Linq;
using System.Data;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class InventoryCorrectionFactor
    {
        private InventoryDataSet.InvCorrectionFactorRow _row;
        private InventoryTreatmentUnit _treatmentUnit;

        private InventoryCorrectionFactor(InventoryTreatmentUnit treatmentUnit, InventoryDataSet.InvCorrectionFactorRow row) {
            _treatmentUnit = treatmentUnit;
            _row = row;
        }

        /// <summary>
        /// The new row is only created here, not added; it stays detached until addRowToDataset
        /// runs. Enum values are stored as ints.
        /// </summary>
        public static InventoryCorrectionFactor NewInventoryCorrectionFactor(InventoryTreatmentUnit treatmentUnit, SpeciesGroupCode speciesGroup, CorrectionType correctionType, double correctionFactor) {
            InventoryDataSet.InvCorrectionFactorRow row = treatmentUnit.Inventory.DataSet.InvCorrectionFactor.NewInvCorrectionFactorRow();
            row.InventoryStandObjectGUID = treatmentUnit.InventoryStandObjectGUID;
            row.SpeciesGroup = (int)speciesGroup;
            row.CorrectionType = (int)correctionType;
            row.CorrectionFactor = correctionFactor;
            return new InventoryCorrectionFactor(treatmentUnit, row);
        }

        public static InventoryCorrectionFactor LoadInventoryCorrectionFactor(InventoryTreatmentUnit treatmentUnit, InventoryDataSet.InvCorrectionFactorRow row) {
            return new InventoryCorrectionFactor(treatmentUnit, row);
        }

        public Guid InventoryStandObjectGuid { get { return _row.InventoryStandObjectGUID; } }
        public CorrectionType CorrectionType { get { return (CorrectionType)_row.CorrectionType; } }
        public SpeciesGroupCode SpeciesGroup { get { return (SpeciesGroupCode)_row.SpeciesGroup; } }
        public double CorrectionFactor {
            get {
                return _row.CorrectionFactor;
            }
            set {
                _row.CorrectionFactor = value;
            }
        }

        /// <summary>
        /// The check is by key values, so the row is skipped if any row with the same three values
        /// is already in the table.
        /// </summary>
        internal void addRowToDataset() {
            if (!rowExists()) {
                _treatmentUnit.Inventory.DataSet.InvCorrectionFactor.AddInvCorrectionFactorRow(_row);
            }
        }

        /// <summary>
        /// Deleting a row that was only added removes it from the table, while a loaded row is
        /// marked Deleted.
        /// </summary>
        internal void removeRowFromDataset() {
            if (rowExists()) {
                _row.Delete();
            }
        }

        private bool rowExists() {
            // This test must come first, since reading the columns of a deleted row throws.
            if (_row.RowState == DataRowState.Deleted) { return false; }
            // The lookup goes by the table's key values in the order GUID, correction type,
            // species group.
            return _treatmentUnit.Inventory.DataSet.InvCorrectionFactor.Rows.Contains(new object[] { _row.InventoryStandObjectGUID, _row.CorrectionType, _row.SpeciesGroup });
        }

    }
}
