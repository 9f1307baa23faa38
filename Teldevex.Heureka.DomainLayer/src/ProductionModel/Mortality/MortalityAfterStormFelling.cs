/*
 * Raises each tree's mortality after a storm felling by combining it, through
 * HMath.CombinedProbability, with a residual wind-thrown proportion that depends on the treatment.
 * That proportion is 1 for a final felling, the wind-throw proportion less the thinning intensity
 * for a thinning, and the raw wind-throw proportion for any other treatment. Only trees in
 * TreesOnly are changed.
 */
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality {
    /// <summary>
    /// Update mortality based on wind throw proportion and thinning intensity (3.1.4.7)
    /// Final fellings are always 100 %
    /// </summary>
    class MortalityAfterStormFelling {

        public void AssignMortality(PredictionUnit p, TreatmentData result) {
            double residualWindThrown = 0;

            if (TreatmentCollection.IsFinalFelling(result.Treatment)) {
                residualWindThrown = 1;
            }
            else if (TreatmentCollection.IsThinning(result.Treatment)) {
                // Decrease residual windthrown proportion by thinning intensity
                double thinningIntensity = 0.01 * result.ThinningIntensity;
                // ThinningIntensity is in percent, so a wind-throw proportion of 0.3 with an
                // intensity of 20 gives 0.3 - 0.2 = 0.1. An intensity above 30 would go negative,
                // so the next line bounds the value to 0 and 1.
                residualWindThrown = result.WindThrowProportion - thinningIntensity;
                residualWindThrown = HMath.MinMax(0, residualWindThrown, 1);
            }
            else {
                residualWindThrown = result.WindThrowProportion;
            }

            foreach (Tree t in p.Trees.TreesOnly) {
                t.Mortality = (float)HMath.CombinedProbability(t.Mortality, residualWindThrown);
            }
        }
    }
}
