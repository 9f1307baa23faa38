using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// The treatment classes that a planner works through, in priority order once sorted.
    /// </summary>
    public class TreatmentClassCollection : List<TreatmentClass>
    {
        public TreatmentClassCollection()
        {
        }

        public TreatmentClassCollection(IEnumerable<TreatmentClass> treatmentClasses) : base(treatmentClasses)
        {
        }

        /// <summary>One treatment class for each treatment unit.</summary>
        public TreatmentClassCollection(TreatmentUnitCollection treatmentUnits) : base(treatmentUnits.Select(tu => new TreatmentClass(tu)))
        {
        }

        /// <summary>The area of all units, in hectares.</summary>
        public double TotalArea
        {
            get { return this.Sum(tc => tc.TreatmentUnit.AdjustedAreaFactor); }
        }

        /// <summary>Highest prioritizing factor first; equal factors keep their order.</summary>
        public void SortByPriority()
        {
            var sorted = this.OrderByDescending(tc => tc.PrioritizingFactor).ToList();
            Clear();
            AddRange(sorted);
        }

        /// <summary>Sets the prioritizing factor of the current period to 0 for every class.</summary>
        public void ClearPrioritizingFactors()
        {
            foreach (var tc in this)
            {
                tc.PrioritizingFactor = 0.0;
            }
        }
    }
}
