using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
#pragma warning disable 1591

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Stand growth model that leaves tree growth unchanged. All adjust and prepare methods do
    /// nothing, and IsApplicable always returns true.
    /// </summary>
    public class StandGrowthNone : IStandGrowth
    {
        public string Name
        {
            get
            {
                return "None";
            }
        }
#region IStandGrowth Members

	    /// <summary>
        /// Adjusts tree growth according to the basal area growth factor and stand growth model
        /// </summary>
        public void AdjustTreeGrowth(PredictionUnit pUnit, double basalAreaGrowthFactor, double standGrowth, double treeGrowth, bool overstoreyLayer, double? minDiameter, IList<Teldevex.Heureka.DomainLayer.Forest.Tree> trees)
        {
        }

        /// <summary>
        /// Adjusts tree growth regarding stand growth
        /// </summary>
        /// <param name="pUnit"></param>
        public void AdjustTreeGrowth(PredictionUnit pUnit)
        {
        }

        /// <summary>
        /// Adjusts tree growth regarding stand growth
        /// </summary>
        /// <param name="pUnit"></param>
        /// <param name="t"></param>
        public void AdjustTreeGrowth(PredictionUnit pUnit, Tree t)
        {
        }

        /// <summary>
        /// Checks if stand growth model is applicable on predictionunit
        /// </summary>
        /// <param name="pUnit"></param>
        /// <returns></returns>
        public bool IsApplicable(PredictionUnit pUnit)
        {
            // Always applicable, because leaving tree growth unchanged is valid for any prediction
            // unit.
            return true;
        }

        /// <summary>
        /// Prepares the stand growth model, in beforehand calculates stand growth.
        /// </summary>
        public void PreparePeriod(int period, IEnumerable<TreatmentUnit> treatmentUnits)
        {
        }


        #endregion

    }
}
