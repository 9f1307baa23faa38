/*
 * Keeps a list of prediction units that can be copied as a whole, each unit cloned against a given
 * treatment unit.
 */
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class PredictionUnitCollection : List<PredictionUnit>
    {
        public PredictionUnitCollection()
        { }

        public PredictionUnitCollection(IEnumerable<PredictionUnit> puEnum) : base(puEnum)
        { }

        /// <summary>
        /// Builds a new collection and fills it with p.Clone(cloneTreatmentUnit) for each unit in
        /// order.
        /// </summary>
        public PredictionUnitCollection Clone(TreatmentUnit cloneTreatmentUnit)
        {
            PredictionUnitCollection copy = new PredictionUnitCollection();
            copy.AddRange(this.Select(p => p.Clone(cloneTreatmentUnit)));
            return copy;
        }
    }
}
