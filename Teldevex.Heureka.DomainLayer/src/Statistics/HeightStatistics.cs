/*
 * Estimates the basal area weighted mean height of a treatment unit for one period, before or
 * after treatment, and the spread of that estimate. The mean is read from the treatment unit's
 * before or after summary. The standard error uses the base class ratio estimator, which uses the
 * per prediction unit sum below as each unit's weighted height total and that unit's basal area as
 * the weight. Construction computes all three values.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Statistics
{
    public class HeightStatistics : StatisticsBase
    {

        #region Constructors

        /// <summary>
        /// Constructor initializes instances of <see cref="HeightStatistics"/>
        /// </summary>
        /// <param name="tUnit">Treatment Unit to calculate statistics for</param>
        /// <param name="period">The Period to calculate statistcs for (1-5)</param>
        /// <param name="before">Wheter to use pre-treatment trees or post-treatment trees</param>
        public HeightStatistics(TreatmentUnit tUnit, int period, bool before) : base(tUnit, period, before) {
            // The base constructor has already run Calculate once. This call computes mean,
            // standard error and deviation again from the same tree data.
            this.Calculate();
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Helperfunction for the statistics class, gets the basal area weighted mean
        /// height of the treatment unit for the pre- or post-treatment trees.
        /// </summary>
        /// <returns>The Basal Area Weighted mean height</returns>
        protected override double calculateTreatmentUnitMeanValuePerHa()
        {
            if(Before)
            {
                return this.Tunit.GetBefore(Period).MeanHeightAll;
            }
            else
            {
                return this.Tunit.GetAfter(Period).MeanHeightAll;
            }
        }

        /// <summary>
        /// Calculates the standard error for the height variable in a treatment unit.
        /// </summary>
        /// <returns>An estimate of the standard error</returns>
        protected override double calculateTreatmentUnitStandardError()
        {
            // The ratio estimator divides by summed basal area. With at most one prediction unit
            // it returns 0, and the deviation then also becomes 0.
            return calculateTreatmentUnitBasalAreaWeightedStandardError();
        }

        /// <summary>
        /// Helperfunction for the statistics class, aggregates stems, basal area and
        /// height of the trees in the prediction unit.
        /// </summary>
        /// <param name="pUnit">The prediction unit to perform calculations for</param>
        /// <returns>The basal area weighted height sum of the prediction unit</returns>
        protected override double calculatePreditionUnitTotalPerHa(PredictionUnit pUnit)
        {
            double hgv = 0;
            if (Before)
            {
                foreach (Tree t in pUnit.Trees)
                {
                    // Only trees whose category is numerically below
                    // WaitingTree contribute. Excluded trees add neither
                    // height nor weight.
                    if (t.TreeCategoryArray[Period] < TreeCategoryType.WaitingTree)
                    {
                        // Height is multiplied by 0.1 before weighting, and the weight is stems ×
                        // basal area per tree.
                        hgv += t.StemsArray[Period] * t.BasalAreaArray[Period] * 0.1 * t.HeightArray[Period];
                    }
                }

            }
            else
            {
                foreach (Tree t in pUnit.Trees)
                {
                    if (t.TreeCategoryResidualArray[Period] < TreeCategoryType.WaitingTree)
                    {
                        // The post-treatment branch weights by residual stems and filters by the
                        // residual category, while reusing the tree's basal area and height
                        // arrays.
                        hgv += t.StemsResidualArray[Period] * t.BasalAreaArray[Period]  * 0.1 * t.HeightArray[Period];
                    }
                }
            }
            // Applies the prediction unit's tree expansion factor and 0.0001 to the whole sum. The
            // result is the numerator that the base class divides by basal area × productive area.
            hgv *= pUnit.TreeExpansionFactor * 0.0001;
            return hgv;
        }

        #endregion

    }
}
