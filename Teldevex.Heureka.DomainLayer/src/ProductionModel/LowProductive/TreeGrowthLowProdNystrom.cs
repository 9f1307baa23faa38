/*
 * Predicts one period's diameter increment for a tree on low-productive land.
 * SetupForPredictionUnit stores the treatment unit and the land-use class from GetAgoslag, and it
 * must run before GetTreeGrowth. GetTreeGrowth picks the coefficient set for that class and the
 * tree's species, estimates basal-area growth from the D coefficients and converts it back to a
 * change in diameter.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer;


namespace Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive
{
    /// <summary>
    /// measured on a single tree
    /// </summary>
    public class TreeGrowthLowProdNystrom : LowProdNystromBase, ITreeGrowth, IPlugin
    {

        private NFILandUse _nfiLandUse;

        #region IPlugin Members

        public string Name
        {
            get
            {
                return "Low Production Nyström";
            }
        }

        #endregion

        #region ITreeGrowth Members

        /// <summary>
        /// Caches the unit and land use so that every GetTreeGrowth call within the same prediction
        /// unit reuses them.
        /// </summary>
        public void SetupForPredictionUnit(PredictionUnit p)
		{
            this.TreatmentUnit = p.TreatmentUnit;
            this._nfiLandUse = GetAgoslag();
        }

		public double GetTreeGrowth(ITree t)
		{
            int currentPeriod = this.TreatmentUnit.CurrentPeriod;

            NystromCoefficients coeffs = NystromCoefficients.GetCoefficients(_nfiLandUse,t.SpeciesGroup);
            if(coeffs == null)
                return 0;

            // Forward calculation of diameter

            float dibCheck;

            // Diameters above 40 are capped only for the predictors; the subtraction below still
            // uses the uncapped diameter.
            dibCheck = t.DiameterArray[currentPeriod];
            if (dibCheck > 40)
                dibCheck = 40;

            // The increment is the exponential of a linear predictor, so it is always positive.
            double basalAreaGrowth = Math.Exp(coeffs.D0 +
                                               coeffs.D1 * dibCheck +
                                               coeffs.D2 * Math.Log(1 + RelativeDiameter(t,dibCheck)) +
                                               coeffs.D3 * Math.Log(1 + this.GetBasalAreaPerHa(t.PredictionUnit)) +
                                               coeffs.D4 * Math.Log(this.TemperatureSum(t.PredictionUnit)) +
                                               coeffs.D5 * IsRich(t.PredictionUnit) +
                                               coeffs.D6 * IsPoor(t.PredictionUnit));
            // The diameter matching current basal area plus the increment, minus the current
            // diameter.
            double diameterGrowth =  (this.diameterFromBasalArea(t.BasalArea + basalAreaGrowth)) - t.DiameterArray[currentPeriod];

            return diameterGrowth;
		}
        #endregion

        #region Help methods

        private double diameterFromBasalArea(double ba)
        {
            return BasalAreaConverter.BasalAreaToDiameter(ba);
        }
        #endregion
    }
}
