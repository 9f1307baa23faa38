/*
 * Pairs a control category with the treatment units assigned to it. Both are set only by the
 * constructor, and the collection instance passed in is kept as it is.
 */
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    public class ControlCategoryTreatmentUnits
    {
        public IControlCategory ControlCategory { get; private set; }
        public TreatmentUnitCollection TreatmentUnits { get; private set; }

        public ControlCategoryTreatmentUnits(IControlCategory controlCategory, TreatmentUnitCollection tuCollection)
        {
            ControlCategory = controlCategory;
            TreatmentUnits = tuCollection;
        }
    }
}
