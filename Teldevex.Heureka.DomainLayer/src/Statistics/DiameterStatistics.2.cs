/*
 * Estimates the treatment unit's mean diameter and its standard error. The mean is read from the
 * unit's stored summary for the period. The per-plot value that feeds the basal-area-weighted
 * error is a sum of stems times basal area times diameter.
 */
using Teldevex.Heureka.DomainLayer.Forest;
namespace Teldevex.Heureka.DomainLayer.Statistics {
    public class DiameterStatistics : StatisticsBase {
        public DiameterStatistics(TreatmentUnit tUnit, int period, bool before) : base(tUnit, period, before) {
        }

        /// <summary>
        /// The mean is not built from the per-plot totals; it is the unit's stored
        /// MeanDiameterDGVAll before or after treatment.
        /// </summary>
        protected override double calculateTreatmentUnitMeanValuePerHa() {
            if (Before) {
                return Tunit.GetBefore(Period).MeanDiameterDGVAll;
            } else {
                return Tunit.GetAfter(Period).MeanDiameterDGVAll;
            }
        }
        protected override double calculateTreatmentUnitStandardError() {
            return calculateTreatmentUnitBasalAreaWeightedStandardError();
        }
        protected override double calculatePreditionUnitTotalPerHa(PredictionUnit pUnit) {
            double value = 0.0;
            if (Before) {
                foreach (Tree tree in pUnit.Trees) {
                    // Only trees with a category code below 32 count. After treatment, residual
                    // categories and stems are used, but basal area and diameter come from the
                    // same arrays.
                    if ((int)tree.TreeCategoryArray[Period] < 32) {
                        value += (tree.StemsArray[Period] * tree.BasalAreaArray[Period]) * tree.DiameterArray[Period];
                    }
                }
            } else {
                foreach (Tree tree in pUnit.Trees) {
                    if ((int)tree.TreeCategoryResidualArray[Period] < 32) {
                        value += (tree.StemsResidualArray[Period] * tree.BasalAreaArray[Period]) * tree.DiameterArray[Period];
                    }
                }
            }
            value *= pUnit.TreeExpansionFactor * 0.0001;

            return value;
        }
    }
}
