/*
 * The treatment control category a treatment unit is simulated with in one period, by its number,
 * as the result database's forest domain table stores it (ForestDomainDataResultEntityMap) and
 * DomainLookupAttribute turns it back into the category's name.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    [TreatmentUnitResult(false, Description = "Forest domain")]
    public class ForestDomainData
    {
        public ForestDomainData(TreatmentUnit treatmentUnit, int period, bool before)
        {
            var categories = treatmentUnit.TreatmentControlCategoryArray;
            TreatmentControlCategory = period < categories.Length ? (categories[period] as ControlCategory)?.ControlCategoryNo : null;
        }

        public int? TreatmentControlCategory { get; set; }
    }
}
