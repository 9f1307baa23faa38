/*
 * Supplies volume values to the statistics base class: the treatment-unit mean comes from the unit
 * itself, and the prediction-unit total comes from that unit's trees, both read at Period.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Statistics
{
    public class VolumeStatistics : StatisticsBase
    {
        public VolumeStatistics(TreatmentUnit aTreatmentUnit, int period, bool before)
            : base(aTreatmentUnit, period, before)
        {
        }

        protected override double calculateTreatmentUnitMeanValuePerHa()
        {
            if (Before)
                return Tunit.GetBefore(Period).Volume;
            else
                return Tunit.GetAfter(Period).Volume;
        }

        /// <summary>
        /// Before picks the state before treatment in Period; otherwise the state after it is read.
        /// </summary>
        protected override double calculatePreditionUnitTotalPerHa(PredictionUnit pUnit)
        {
            if (Before)
                return pUnit.Trees.GetBefore(Period).Volume;
            else
                return pUnit.Trees.GetAfter(Period).Volume;
        }
    }
}
