/*
 * Estimates standing volume per hectare for a treatment unit in one period, from trees before or
 * after treatment, together with its standard error and deviation. The mean is taken from the
 * treatment unit summary. Each prediction unit's volume summary feeds the base class's default
 * area-based standard error, which this class does not override.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Statistics
{
    public class VolumeStatistics : StatisticsBase
    {


        #region Constructors

        /// <summary>
        /// Constructor initializes instances of <see cref="VolumeStatistics"/>
        /// </summary>
        /// <param name="aTreatmentUnit">Treatment Unit to calculate statistics for</param>
        /// <param name="period">The Period to calculate statistcs for (1-5)</param>
        /// <param name="before">Wheter to use pre-treatment trees or post-treatment trees</param>
        public VolumeStatistics( TreatmentUnit aTreatmentUnit, int period, bool before) : base(aTreatmentUnit, period, before) { }
        #endregion

        #region Helper methods
        /// <summary>
        /// Helperfunction for the statistics class, get the volume part of the statistics
        /// from the <see cref="Forest.TreatmentUnit.GetBefore(int)"/> or <see cref="Forest.TreatmentUnit.GetAfter(int)"/> trees.
        /// </summary>
        /// <returns>The volume per hectare for the treatment unit</returns>
        protected override double calculateTreatmentUnitMeanValuePerHa()
        {
            // The mean bypasses the weighted sum of prediction units and uses the treatment unit's
            // before or after volume directly.
            if (Before)
            {
                return this.Tunit.GetBefore(Period).Volume;
            }
            else
            {
                return this.Tunit.GetAfter(Period).Volume;
            }
        }
        /// <summary>
        /// Helperfunction for the statistics class, get the volume of the prediction unit
        /// from its pre-treatment or post-treatment trees.
        /// </summary>
        /// <param name="pUnit">The prediction unit from which to fetch the volume figures</param>
        /// <returns>The volume for the prediction unit.</returns>
        protected override double calculatePreditionUnitTotalPerHa(PredictionUnit pUnit)
        {
            // Per-hectare volume of the unit's before or after trees. The base class multiplies it
            // by productive hectares and compares it with the treatment unit mean to build the
            // variance.
            if (Before)
            {
                return pUnit.Trees.GetBefore(Period).Volume;

            }
            else
            {
                return pUnit.Trees.GetAfter(Period).Volume;
            }
        }

        #endregion
    }
}
