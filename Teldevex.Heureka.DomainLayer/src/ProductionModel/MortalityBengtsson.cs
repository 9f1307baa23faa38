/*
 * Computes a mortality proportion per species group for one prediction unit. GetMortality reads
 * the region, mean age and stems per species from the unit's trees after the current step. It
 * turns the age into the model's age scale, picks a region-dependent base rate for each species
 * group, divides it by 20 and limits it to 0–1.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
	public class MortalityBengtsson
	{
        private readonly PredictionUnit _pUnit;

        //used as a reference to the PredictionUnit
        internal MortalityBengtsson(PredictionUnit pUnit)
        {
            _pUnit = pUnit;
        }


        internal SpeciesCollection GetMortality()
        {
            SpeciesCollection result = new SpeciesCollection();

            CommonForestModels.PartOfSweden pos = _pUnit.SiteData.PartOfSweden;
            double meanAge = _pUnit.Trees.After.MeanAgeTotalExclOverstorey;
            // Age scale: under 100 years, 50 becomes 6; from 100 up, every 20 years adds 2, so 140
            // becomes 16, and 150 or more gives the cap of 17.
            double age;
           SpeciesCollection stems = _pUnit.Trees.After.SpeciesNoOfStems;

            //the model expects age in decades
            if (meanAge < 100)
                age = meanAge / 10 + 1;
            else
                age = Math.Min((meanAge - 100) / 20 * 2 + 12, 17);

            
            foreach (CommonForestModels.SpeciesGroupCode speciesGroupCode in SpeciesCollection.Keys)
            {
                // Species with almost no stems are skipped, so the result has no entry for them.
                if (stems[speciesGroupCode] < 0.0001)
                    continue;

               double mortality;
                switch (speciesGroupCode)
                {
                    case CommonForestModels.SpeciesGroupCode.Pine:
                        mortality = (pos == CommonForestModels.PartOfSweden.South) ? 0.38: 0.14;
                        break;

                    case CommonForestModels.SpeciesGroupCode.Spruce:
                        // Northern spruce is the only rate that depends on age; age 6 gives about
                        // 0.1499 before the division.
                        mortality = (pos == CommonForestModels.PartOfSweden.South) ? 0.36: -0.000236 + 0.0250275 * age;
                        break;

                    case CommonForestModels.SpeciesGroupCode.Birch:
                        mortality =  (pos == CommonForestModels.PartOfSweden.South) ? 0.46 : 0.78;
                        break;
                    
                        default:
                        mortality = (pos == CommonForestModels.PartOfSweden.South) ? 0.46 : 0.35;
                        break;
                }

                // Southern pine, for example, ends up as 0.38 / 20 = 0.019.
                mortality /= 20;

                //mortality is kept between 0 and 1
                mortality = BaseLayer.HeurekaMath.HMath.MinMax(0, mortality, 1);
                
                if( mortality < 0 || double.IsNaN(mortality))
                    throw new HeurekaModelErrorException("Invalid mortality proportion, must be >= 0");
                
                result[speciesGroupCode] = mortality;

            }

            return result;
        }
	}
}
