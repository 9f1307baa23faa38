/*
 * Estimates the treatment unit's mean height and its standard error. The mean comes from the
 * unit's stored MeanHeightAll summary, and each plot value is a sum of stems times basal area
 * times 0.1 times height.
 */
using Teldevex.Heureka.DomainLayer.Forest;
namespace Teldevex.Heureka.DomainLayer.Statistics {
    public class HeightStatistics : StatisticsBase {
        public HeightStatistics(TreatmentUnit tUnit, int period, bool before) : base(tUnit, period, before) {
            Calculate();
        }

        /// <summary>
        /// Before or after treatment is chosen by the Before flag given to the constructor.
        /// </summary>
        protected override double calculateTreatmentUnitMeanValuePerHa() {
            if (Before) {
                return Tunit.GetBefore(Period).MeanHeightAll;
            } else {
                return Tunit.GetAfter(Period).MeanHeightAll;
            }
        }

        protected override double calculateTreatmentUnitStandardError() {
            return calculateTreatmentUnitBasalAreaWeightedStandardError();

        }
        protected override double calculatePreditionUnitTotalPerHa(PredictionUnit pUnit) {
            double value = 0.0;
            if (Before) {
                foreach (Tree tree in pUnit.Trees) {
                    if ((int)tree.TreeCategoryArray[Period] < 32) {
                        // The 0.1 factor multiplies stems times basal area before the height, and
                        // the total is then scaled by the expansion factor and 0.0001.
                        value += (tree.StemsArray[Period] * tree.BasalAreaArray[Period] * 0.1) * tree.HeightArray[Period];
                    }
                }
            } else {
                foreach (Tree tree in pUnit.Trees) {
                    if ((int)tree.TreeCategoryResidualArray[Period] < 32) {
                        value += (tree.StemsResidualArray[Period] * tree.BasalAreaArray[Period] * 0.1) * tree.HeightArray[Period];
                    }
                }
            }
            value *= pUnit.TreeExpansionFactor * 0.0001;

            return value;
        }
    }
}
