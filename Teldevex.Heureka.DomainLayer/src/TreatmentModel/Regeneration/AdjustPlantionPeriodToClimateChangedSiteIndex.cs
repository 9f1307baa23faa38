/*
 * Finds how much sooner or later the regeneration species reaches the start height once site
 * indices are adjusted for climate. It reads the site indices of the first prediction unit and
 * turns them into an age at that height. A climate engine then adjusts the indices, and the age is
 * searched by bisection.
 */
using System;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    class AdjustPlantionPeriodToClimateChangedSiteIndex
    {
        /// <summary>
        /// Climate settings that decide whether any adjustment happens at all.
        /// </summary>
        ClimateModelControlTable _climatModel;
        TreatmentUnit _tu;
        SpeciesGroupCode _regenSpecies;
        /// <summary>
        /// Target height for the sapling age lookups.
        /// </summary>
        double _startHeight;

        IControlCategory _cc;


        public AdjustPlantionPeriodToClimateChangedSiteIndex(IControlCategory cc, TreatmentUnit tu, SpeciesGroupCode regenerationSpecies)
        {
             _cc = cc;
            // The climate table is fetched once here, so the two switches read later reflect the
            // control category as it was when this object was built.
            _climatModel = (ClimateModelControlTable)cc.GetControlTable(typeof(ClimateModelControlTable),true);

            _tu = tu;
            _regenSpecies = regenerationSpecies;
            
            _startHeight = 2.0;
        }


        /// <summary>
        /// Age difference caused by climate response
        /// </summary>
        public double AgeDifferenceDueToClimateChange()
        {
            // Both climate switches must be on. Otherwise the result is zero, meaning no shift in
            // age.
            if (!_climatModel.ApplyClimateResponse)
            {
                return 0;
            }


            if (!_climatModel.AdjustSiteIndex)
            {
                return 0;
            }

            // Only the first prediction unit's site indices take part, read from a tree-less
            // clone.
            PredictionUnit tmp = _tu.PredictionUnits[0].CloneNoTrees();

            double pineSiBefore = tmp.Before.SiteIndexPine;
            double spruceSiBefore = tmp.Before.SiteIndexSpruce;
            SaplingGrowthSpeciesCalculator sgsc_              
                = new SaplingGrowthSpeciesCalculator(_regenSpecies,
                pineSiBefore,
                spruceSiBefore,
                _regenSpecies);

            double sls0 = sgsc_.GetSpeciesAge(_startHeight);
            // age0 keeps the baseline age, because sls0 is later reused as the upper bisection
            // bound.
            double age0 = sls0;

            
            var td = new ClimateTreatmentUnitEngine(_cc);

            // The years argument is always the candidate age less 2.0. Here it starts from the
            // baseline age.
            var site = getClimateAdjustedSiteIndex(td,tmp, sls0 - 2.0);

            SaplingGrowthSpeciesCalculator sgsc
                = new SaplingGrowthSpeciesCalculator(_regenSpecies,
                site[0],
                site[1],
                _regenSpecies);

            // age1, from indices adjusted at the baseline age, is the other end of the search
            // interval.
            double age1 = sgsc.GetSpeciesAge(_startHeight);

            int maxit = 10;

            double midAge=0.5*(age1 + sls0);
            // The loop looks for an age that matches itself: the age the adjusted indices give
            // must equal the age used to adjust them. For example, with sls0 10 and age1 8, midAge
            // is 9. If agemid comes out as 8.6, that is below 9, so sls0 becomes 9 and the next
            // midAge is 8.5. The loop stops after 10 rounds even without converging.
            for (int it = 0; it < maxit; it++)
            {
                midAge = 0.5 * (age1 + sls0);
            

                var site2 = getClimateAdjustedSiteIndex(td, tmp, midAge - 2.0);

                SaplingGrowthSpeciesCalculator sgsc2
                    = new SaplingGrowthSpeciesCalculator(_regenSpecies,
                    site2[0],
                    site2[1],
                    _regenSpecies);

                double agemid = sgsc2.GetSpeciesAge(_startHeight);


                // A tolerance of 0.1 years ends the search.
                if (Math.Abs(midAge - agemid) < 0.1)
                {
                    break;
                }

                if (agemid < midAge)
                {
                    sls0 = midAge;
                }
                else
                {
                    age1 = midAge;
                }
            }


            // The result is positive when the adjusted indices reach the height earlier than the
            // baseline, and negative when later. If the loop runs out, the last midpoint is used.
            return age0 - midAge;
        }

        private double[] getClimateAdjustedSiteIndex(ClimateTreatmentUnitEngine c, PredictionUnit pu, double nbYears)
        {
            // Pine comes first and spruce second. The caller relies on this order when passing
            // site[0] and site[1].
            return new double[] 
            { 

                c.GetAdjustedSiteIndex(pu, SpeciesGroupCode.Pine, nbYears),
                c.GetAdjustedSiteIndex(pu, SpeciesGroupCode.Spruce, nbYears) 
            };
        }
    }
}
