/*
 * Estimates the basal-area-weighted mean total age of a treatment unit and its standard error.
 * Each plot contributes a sum of stems times basal area times age, and the mean divides the
 * weighted sum of these by the weighted sum of plot basal area.
 */
using Teldevex.Heureka.DomainLayer.Forest;
namespace Teldevex.Heureka.DomainLayer.Statistics {
    public class AgeStatistics : StatisticsBase {
        public AgeStatistics(TreatmentUnit aTreatmentUnit, int period, bool before) : base(aTreatmentUnit, period, before) {
        }

        /// <summary>
        /// Example: two plots of weight 0.5 with age sums 300 and 500 and basal areas 5 and 10 give
        /// (150+250)/(2.5+5) = 53.3. If the total basal area is zero, the double division yields
        /// NaN or infinity.
        /// </summary>
        protected override double calculateTreatmentUnitMeanValuePerHa() {
            double totalAge = 0.0;
            double totalBasalArea = 0.0;
            foreach (PredictionUnit pUnit in Tunit.PredictionUnits) {
                totalAge += pUnit.Weight * calculatePreditionUnitTotalPerHa(pUnit);
                totalBasalArea += pUnit.Weight * calculatePredictionUnitTotalBasalAreaPerHa(pUnit);
            }
            return totalAge / totalBasalArea;
        }
        protected override double calculateTreatmentUnitStandardError() {
            return calculateTreatmentUnitBasalAreaWeightedStandardError();
        }
        protected override double calculatePreditionUnitTotalPerHa(PredictionUnit pUnit) {
            double value = 0.0;
            if (Before) {
                foreach (Tree tree in pUnit.Trees) {
                    // Only trees whose category code is below 32 are counted; the after-treatment
                    // branch uses the residual category and stem arrays instead.
                    if ((int)tree.TreeCategoryArray[Period] < 32) {
                        value += (tree.StemsArray[Period] * tree.BasalAreaArray[Period]) * tree.GetAgeTotal(Period, true);
                    }
                }
            } else {
                foreach (Tree tree in pUnit.Trees) {
                    if ((int)tree.TreeCategoryResidualArray[Period] < 32) {
                        value += (tree.StemsResidualArray[Period] * tree.BasalAreaArray[Period]) * tree.GetAgeTotal(Period, true);
                    }
                }
            }
            // The tree sum is scaled by the plot's expansion factor and by 0.0001.
            value *= pUnit.TreeExpansionFactor * 0.0001;

            return value;
        }

    }
}
