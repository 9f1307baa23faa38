/*
 * Estimates stem density for a treatment unit. The mean and each plot value are read from stored
 * stem counts for the chosen state, and the standard error uses the base class's plot-area ratio
 * estimator.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Statistics {
    public class StemStatistics : StatisticsBase {
        public StemStatistics(TreatmentUnit aTreatmentUnit, int period, bool before) : base(aTreatmentUnit, period, before) {
        }
        protected override double calculateTreatmentUnitMeanValuePerHa() {
            if (Before)
                return Tunit.GetBefore(Period).NoOfStems;
            else
                return Tunit.GetAfter(Period).NoOfStems;
        }
        /// <summary>
        /// Each plot contributes its tree summary's NoOfStems before or after treatment.
        /// </summary>
        protected override double calculatePreditionUnitTotalPerHa(PredictionUnit pUnit) {
            if (Before)
                return pUnit.Trees.GetBefore(Period).NoOfStems;
            else
                return pUnit.Trees.GetAfter(Period).NoOfStems;
        }


    }
}
