using System;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Key class to calculate the difference in terms of years upon planting 
    /// a plantation between plantations calculate by using: 
    /// 1) the baseline 
    /// 2) adjusted site index because of climate changes. 
    /// e.g., 
    /// in the baseline, the time to reach 2 meters are 13 years 
    /// for spruce and 12 years in scenario with climate changes.  
    /// The key objective is to adjust the simulation during the  
    /// control year to fit  the calculated difference. 
    /// </summary>
    internal class AdjustPlantionPeriodToClimateChangedSiteIndex
    {
        private readonly ClimateModelControlTable _climatModel;
        private readonly TreatmentUnit _tu;
        private readonly SpeciesGroupCode _regenSpecies;
        private readonly double _startHeight;
        private readonly IControlCategory _cc;

        public AdjustPlantionPeriodToClimateChangedSiteIndex(IControlCategory cc, TreatmentUnit tu, SpeciesGroupCode regenerationSpecies)
        {
            this._cc = cc;
            this._climatModel = (ClimateModelControlTable)cc.GetControlTable(typeof(ClimateModelControlTable));
            this._tu = tu;
            this._regenSpecies = regenerationSpecies;
            // The target height is fixed at 2 metres. Every age in the search means the years
            // needed to reach this height.
            this._startHeight = 2.0;
        }

        /// <summary>
        /// Calculate the difference in term of years for pine and spruce.
        /// </summary>
        /// <returns>years in baseline for reaching the start height minus years with climate adjusted site index</returns>
        public double AgeDifferenceDueToClimateChange()
        {
            // Both the climate response and the site index adjustment must be enabled. Otherwise
            // the result is 0, meaning no age shift.
            if (_climatModel.ApplyClimateResponse == false)
                return 0.0;
            if (_climatModel.AdjustSiteIndex == false)
                return 0.0;
            // Only the first prediction unit is used. It is cloned without trees so the site data
            // can be read without touching the unit itself.
            PredictionUnit pu = _tu.PredictionUnits[0].CloneNoTrees();
            //Use the site index to find the year when the target height, 
            //in the original scenario.
            double siPine = pu.Before.SiteIndexPine;
            double siSpruce = pu.Before.SiteIndexSpruce;
            MainSaplingSpeciesCalculator sspc = new MainSaplingSpeciesCalculator(_regenSpecies, siPine, siSpruce);
            double nbYearsBaseline = sspc.GetSpeciesAge(_startHeight);
            double nbYearsBaselineOrignal = nbYearsBaseline;
            //calculate the year in a scenario with climate changes. 

            ClimateTreatmentEngine climateEngine = new ClimateTreatmentEngine(_cc);
            // Site index is adjusted at the baseline age minus 2 years. The same offset is applied
            // to each midpoint. For example, a 13-year baseline is evaluated at 11 years.
            double[] climateAdjustedSiteIndex = 
                getClimateAdjustedSiteIndex(climateEngine, pu, (nbYearsBaseline - 2.0));
            sspc = new MainSaplingSpeciesCalculator(_regenSpecies, climateAdjustedSiteIndex[0], climateAdjustedSiteIndex[1]);
            double nbYearsClimateAdjusted = sspc.GetSpeciesAge(_startHeight);
            
            
            //do binary searching - brute force 10 interval in this case. 
            int i = 0;
            double middleValue = 0.5 * (nbYearsClimateAdjusted + nbYearsBaseline);
            while (i < 10)
            {
                middleValue = 0.5 * (nbYearsClimateAdjusted + nbYearsBaseline);
                climateAdjustedSiteIndex =
                   getClimateAdjustedSiteIndex(climateEngine, pu, (middleValue - 2.0));
                sspc = new MainSaplingSpeciesCalculator(_regenSpecies, climateAdjustedSiteIndex[0], climateAdjustedSiteIndex[1]);
                double tempValue = sspc.GetSpeciesAge(_startHeight);
                // The bisection stops once the age implied by the midpoint agrees with the
                // midpoint to within 0.1 years. Otherwise it runs for at most 10 halvings, and the
                // last midpoint is used.
                if (Math.Abs(middleValue - tempValue) < 0.1) break;
                // The two ages act as the interval bounds and can be in either order. A predicted
                // age below the midpoint moves the baseline bound, and any other result moves the
                // climate bound when the baseline bound is the upper one; the roles swap otherwise.
                if ((tempValue < middleValue) == (nbYearsBaseline > nbYearsClimateAdjusted))
                {
                    nbYearsBaseline = middleValue;
                }
                else
                {
                    nbYearsClimateAdjusted = middleValue;
                }
                ++i;
            }
            
            // Positive when the climate-adjusted site index reaches the start height sooner than
            // the baseline, negative when later. This is measured from the unmodified baseline
            // age, not the narrowed bound.
            return (nbYearsBaselineOrignal - middleValue);
        }
       
        /// <summary>
        /// Return the Adjusted Site Index Pine and Spruce
        /// </summary>
        private double[] getClimateAdjustedSiteIndex(ClimateTreatmentEngine climateEngine, PredictionUnit pu, double nbYears)
        {
            // Index 0 holds the pine site index and index 1 holds spruce. The calculator
            // constructor expects them in this order.
            return 
                 new double[] { climateEngine.GetAdjustedSiteIndex(pu, 
                                                               SpeciesGroupCode.Pine, 
                                                               nbYears), 
                            climateEngine.GetAdjustedSiteIndex(pu, 
                                                               SpeciesGroupCode.Spruce, 
                                                               nbYears) 
                 };
        }

    }
}
