/*
 * Exposes a treatment-history row as a treatment type and a whole number of years since treatment;
 * the class is marked obsolete.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    [Obsolete]
    public class InventoryTreatmentHistory
    {
        private InventoryDataSet.InvTreatmentHistoryRow _row;
        public InventoryTreatmentHistory(InventoryDataSet.InvTreatmentHistoryRow row)
        {
            _row = row;
        }
        public TreatmentType TreatmentType
        {
            get { return (TreatmentType)_row.TreatmentTypeCode; }
        }
        public int YearsSinceTreatment
        {
            get { return (int)_row.YearsSinceTreatment; }
        }
    }
}
