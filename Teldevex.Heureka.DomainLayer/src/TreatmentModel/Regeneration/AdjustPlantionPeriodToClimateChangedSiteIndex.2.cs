using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.BiodiversityModel.Cost;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.HarvestModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;
using Teldevex.Heureka.DomainLayer.TreatmentModel.TreatmentSchedule;
using System;
namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    /// <summary>
    /// Use in Next Generation Heureka - instead of "plant every year until target density reached",
    /// we "plant every n years until target density reached", where n is chosen so that the age of the stand 
    /// will be the same as if there were no climate change
    /// </summary>
    class AdjustPlantionPeriodToClimateChangedSiteIndex
    {
        ClimateModelControlTable _climatModel;
        TreatmentUnit _tu;
        SpeciesGroupCode _regenSpecies;
        double _startHeight;
        IControlCategory _cc;
        public AdjustPlantionPeriodToClimateChangedSiteIndex(IControlCategory cc, TreatmentUnit tu,SpeciesGroupCode regenerationSpecies)
        {
            _cc = cc;
            _climatModel = (ClimateModelControlTable)cc.GetControlTable(typeof(ClimateModelControlTable), true);
            _tu = tu;
            _regenSpecies = regenerationSpecies;
            // Start height in the units SaplingGrowthSpeciesCalculator.GetSpeciesAge expects;
            // every age here is the age at this height.
            _startHeight = 2.0;
        }

        public double AgeDifferenceDueToClimateChange()
        {
            // Zero means no age shift, so planting keeps its usual spacing.
            if (!_climatModel.ApplyClimateResponse) // climate model not initiated
                return 0;

            if (!_climatModel.AdjustSiteIndex) // climate model not adjusting site index
                return 0.0;

            // Only the first prediction unit is used, cloned without trees so the site index
            // lookups work on a copy.
            var pu = _tu.PredictionUnits[0].CloneNoTrees();
            // approach: 
            // 1st step: calculate age taking site index into account for age difference analysis

            var operands0 = new double[] { pu.Before.SiteIndexPine, pu.Before.SiteIndexSpruce };
            
            var ysCalculator0 = new Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand.SaplingGrowthSpeciesCalculator(_regenSpecies, operands0[0], operands0[1], _regenSpecies);

            var age0 = ysCalculator0.GetSpeciesAge(_startHeight);


            var climateAdjustedEstablishmentEngine =
                new ClimateTreatmentUnitEngine(_cc);
            //find altered site index due to cliamte
            var operands = getClimateAdjustedSiteIndex(climateAdjustedEstablishmentEngine, pu, age0 - _startHeight);


            var ysCalculator = new Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand.SaplingGrowthSpeciesCalculator(_regenSpecies, operands[0], operands[1], _regenSpecies);

            var age = ysCalculator.GetSpeciesAge(_startHeight);

            //bisection-method.
            int iter = 0;
            var beginAge = age;
            var endAge = age0;
            // Bisection between the age under climate-adjusted site index and the unadjusted age.
            // The bracket is never checked for order, so the midpoint arithmetic must not assume
            // beginAge is below endAge.
            var resultAge = 0.5 * (beginAge + endAge);

            for (; iter < 10; iter++)
            {
                resultAge = 0.5 * (beginAge + endAge);
                // The year count handed to the climate engine is the age minus the start height,
                // the same offset as in the first estimate, so both estimates use one time basis.
                operands = getClimateAdjustedSiteIndex(climateAdjustedEstablishmentEngine, pu, resultAge - _startHeight);

                ysCalculator = new Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand.SaplingGrowthSpeciesCalculator(_regenSpecies, operands[0], operands[1], _regenSpecies);

                var ageR2 = ysCalculator.GetSpeciesAge(_startHeight);

                // Stops once the assumed age and the age it produces differ by under 0.1 years.
                // Otherwise it stops after 10 halvings and returns the last midpoint, which may
                // not meet that tolerance.
                if (Math.Abs(resultAge - ageR2) < 0.1)
                {
                    break;
                }

                if (ageR2 < resultAge)
                {
                    endAge = resultAge;
                }
                else
                {
                    beginAge = resultAge;
                }
            }

            // Positive means the stand reaches the start height sooner than without climate
            // change, negative means later. With age0 = 12 and a converged age of 10, the result
            // is 2 years.
            return age0 - resultAge;
        }


    private double[] getClimateAdjustedSiteIndex(ClimateTreatmentUnitEngine c, PredictionUnit pu,double nbYears)
        {
            var r = new double[2];
            r[0] = c.GetAdjustedSiteIndex(pu, SpeciesGroupCode.Pine, nbYears);
            r[1] = c.GetAdjustedSiteIndex(pu, SpeciesGroupCode.Spruce, nbYears);
            return r;
        }
    }
}
