/*
 * Estimates stem density (stems per hectare) of a treatment unit for one period, before or after
 * treatment, with its standard error and deviation. The mean comes from the treatment unit
 * summary. The per prediction unit figure feeds the base class's default area-based standard
 * error.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Statistics
{
    public class StemStatistics : StatisticsBase
    {

        #region Construtors

        /// <summary>
        /// Constructor initializes instances of <see cref="StemStatistics"/>
        /// </summary>
        /// <param name="aTreatmentUnit">Treatment Unit to calculate statistics for</param>
        /// <param name="period">The Period to calculate statistcs for (1-5)</param>
        /// <param name="before">Wheter to use pre-treatment trees or post-treatment trees</param>
        public StemStatistics( TreatmentUnit aTreatmentUnit, int period, bool before) : base(aTreatmentUnit, period, before) { }
        #endregion

        #region Helper methods

        /// <summary>
        /// Helperfunction for the statistics class, gets the number of stems per hectare
        /// of the treatment unit for the pre- or post-treatment trees.
        /// </summary>
        /// <returns>The number of stems per hectare</returns>
        protected override double calculateTreatmentUnitMeanValuePerHa()
        {
            // The mean is the treatment unit's own NoOfStems summary and is not rebuilt from the
            // prediction units.
            if(Before)
            {
                return this.Tunit.GetBefore(Period).NoOfStems;
            }
            else
            {
                return this.Tunit.GetAfter(Period).NoOfStems;
            }
        }
        
        /// <summary>
        /// Helperfunction for the statistics class aggregates the number of stems
        /// per hectare for all the trees in the prediction unit.
        /// </summary>
        /// <param name="pUnit">The prediction unit to perform calculations for</param>
        /// <returns>The number of stems for the prediction unit</returns>
        protected override double calculatePreditionUnitTotalPerHa(PredictionUnit pUnit)
        {
            // Returns the prediction unit's stems per hectare. The base class multiplies it by
            // productive area in hectares to get the unit's total for the variance sums.
            if (Before)
            {
                return pUnit.Trees.GetBefore(Period).NoOfStems;
            }
            else
            {
                return pUnit.Trees.GetAfter(Period).NoOfStems;
            }
        }

        #endregion
    }
}
