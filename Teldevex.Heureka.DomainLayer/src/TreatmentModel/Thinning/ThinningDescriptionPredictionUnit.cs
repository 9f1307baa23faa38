using System;
using System.Linq;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public static class ThinningDescriptionPredictionUnit
    {
        /// <summary>Calculate the thinning form based on change in quadratic mean diameter</summary>
        /// <param name="pUnit">PredictionUnit that is thinned</param>
        /// <param name="period">The time (computation period) when the thinning takes place</param>
        /// <returns>A value where the value 1 indicates unchanged diameter. Values below 1
        ///     indicates thinning from below, i.e. the thinned tree type is smaller than the remaining tree type.
        ///     Values above 1 indicates thinning from above, i.e. the thinned tree type is bigger than the remaining tree type.</returns>
        public static double GetThinningForm(Forest.PredictionUnit pUnit, int period)
        {
            // The totals after thinning and the totals before it both come from the same period;
            // removed amounts are the before minus after differences.
            var basalAreaAfter = pUnit.Trees.GetAfter(period).BasalArea;
            var basalAreaRemoved = pUnit.Trees.GetBefore(period).BasalArea - basalAreaAfter;
            var noStemAfter = pUnit.Trees.GetAfter(period).NoOfStems;
            var noStemRemoved = pUnit.Trees.GetBefore(period).NoOfStems - noStemAfter;
            var thinningForm = 0d;
            // Without a removal of both basal area and stems, the form stays 0 rather than 1.
            if (basalAreaRemoved > 0 && noStemRemoved > 0)
                {
                    double quadMeanDiaRemoved = Math.Sqrt(basalAreaRemoved / noStemRemoved);
                    // If no stems remain, this division gives NaN or infinity. NaN makes the form
                    // 0 below. Infinity makes quadMeanDiaAfter positive, so the ratio becomes 0.
                    double quadMeanDiaAfter = Math.Sqrt(basalAreaAfter / noStemAfter);
                    // The ratio of quadratic mean diameters: with 4 m² taken from 200 stems and 16
                    // m² left on 400 stems, this gives sqrt(0.02)/sqrt(0.04) = 0.71, a thinning
                    // from below.
                    thinningForm = (quadMeanDiaAfter > 0) ? (quadMeanDiaRemoved / quadMeanDiaAfter) : 1;
                }
            if (thinningForm < 0 || double.IsNaN(thinningForm)) return 0;
            return thinningForm;
        }

        /// <summary>Calculate the thinning intensity from changed basal area</summary>
        /// <param name="pUnit">PredictionUnit that is thinned</param>
        /// <param name="period">The time (computation period) when the thinning takes place</param>
        /// <returns>0 (zero) indicates no thinning, 1 indicates complete removal of all trees on the PredictionUnit</returns>
        public static double GetThinningIntensity(Forest.PredictionUnit pUnit, int period)
        {
            // A before basal area of zero gives no thinning, so 0 is returned. A full removal gives 1.
            var basalAreaBefore = pUnit.Trees.GetBefore(period).BasalArea;
            if (basalAreaBefore <= 0) return 0;
            return (basalAreaBefore - pUnit.Trees.GetAfter(period).BasalArea) / basalAreaBefore;
        }
    }
}
