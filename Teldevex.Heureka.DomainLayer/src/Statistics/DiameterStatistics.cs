/*
 * Estimates the basal area weighted mean diameter of a treatment unit for one period, from trees
 * before or after treatment, together with its standard error and deviation. The mean is read
 * directly from the treatment unit's before or after summary. The standard error comes from the
 * base class ratio estimator, which calls back into the per prediction unit sum below once for
 * each unit. The same Before flag steers both paths, so mean and error always describe the same
 * set of trees.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Statistics
{
    public class DiameterStatistics : StatisticsBase
    {


        #region Constructors

        /// <summary>
        /// Constructor initializes instances of <see cref="DiameterStatistics"/>
        /// </summary>
        /// <param name="tUnit">Treatment Unit to calculate statistics for</param>
        /// <param name="period">The Period to calculate statistcs for (1-5)</param>
        /// <param name="before">Wheter to use pre-treatment trees or post-treatment trees</param>
        public DiameterStatistics(TreatmentUnit tUnit, int period, bool before) : base(tUnit, period, before) { }

        #endregion

        #region Helper methods

        /// <summary>
        /// Helperfunction for the statistics class, gets the basal area weighted mean
        /// diameter of the treatment unit for the pre- or post-treatment trees.
        /// </summary>
        /// <returns>The Basal Area Weighted mean diameter</returns>
        protected override double calculateTreatmentUnitMeanValuePerHa()
        {
            // Before chooses the pre-treatment summary. The per-unit sum below checks the same
            // flag, so the mean and the spread it is compared against come from matching trees.
            if(Before)
            {
                return this.Tunit.GetBefore(Period).MeanDiameterDGVAll;
            }
            else
            {
                return this.Tunit.GetAfter(Period).MeanDiameterDGVAll;
            }
        }

        /// <summary>
        /// Calculates the standard error for the diameter variable in a treatment unit.
        /// </summary>
        /// <returns>An estimate of the standard error</returns>
        protected override double calculateTreatmentUnitStandardError()
        {
            // Uses basal area rather than area as the denominator because diameter is a weighted
            // mean and not a per-hectare total. Returns 0 when the treatment unit has one
            // prediction unit or none.
            return calculateTreatmentUnitBasalAreaWeightedStandardError();
        }

        /// <summary>
        /// Helperfunction for the statistics class, aggregates stems, basal area and
        /// diameter of the trees in the prediction unit.
        /// </summary>
        /// <param name="pUnit">The prediction unit to perform calculations for</param>
        /// <returns>The basal area weighted diameter sum of the prediction unit</returns>
        protected override double calculatePreditionUnitTotalPerHa(PredictionUnit pUnit)
        {
            double dgv = 0;
            if (Before)
            {
                foreach (Tree t in pUnit.Trees)
                {
                    // The enum is compared by its numeric order, so only categories ordered below
                    // WaitingTree (standing trees and saplings) count. That category and every
                    // category after it are excluded.
                    if (t.TreeCategoryArray[Period] < TreeCategoryType.WaitingTree)
                    {
                        dgv += t.StemsArray[Period] * t.BasalAreaArray[Period] * t.DiameterArray[Period];
                    }
                }
            }
            else
            {
                foreach (Tree t in pUnit.Trees)
                {
                    if (t.TreeCategoryResidualArray[Period] < TreeCategoryType.WaitingTree)
                    {
                        // After treatment, the residual stem count and residual category are used,
                        // but each tree's basal area and diameter are the same arrays as in the
                        // pre-treatment branch.
                        dgv += t.StemsResidualArray[Period] * t.BasalAreaArray[Period] * t.DiameterArray[Period];
                    }
                }
            }
            // Scales stems × basal area × diameter by the expansion factor and 0.0001. The base
            // class multiplies this by productive area and divides by the summed basal area, so
            // this value serves as the numerator of the weighted mean.
            dgv *= pUnit.TreeExpansionFactor * 0.0001;
            return dgv;
        }

        #endregion
    }
}
