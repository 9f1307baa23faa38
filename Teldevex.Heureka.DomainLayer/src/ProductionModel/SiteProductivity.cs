/*
 * Derives site index for further species from pine and spruce site index with fixed linear or
 * quadratic formulas, and passes breeding adjustments on to BreedingEffectCalculator.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public static class SiteProductivity
    {
        /// <summary>
        /// Pine and spruce return their own index. Beech is derived from spruce, and every other
        /// species from pine. Any value outside the listed species throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static double GetSiteIndexForOtherSpecies(SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies species, double siteIndexPine, double siteIndexSpruce)
        {
            switch (species)
            {
                case SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.Pine:
                    return siteIndexPine;
                case SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.Spruce:
                    return siteIndexSpruce;
                case SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.Contorta:
                    // Quadratic in pine site index. For example, pine 24 gives 0.888 + 32.064 −
                    // 5.4144 ≈ 27.54.
                    return 0.888 + 1.336 * siteIndexPine - 0.0094 * Math.Pow(siteIndexPine, 2);
                case SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.Birch:
                    // Birch and OtherLeaf keep the pine index below 24 and add 1.5 from 24 up. For
                    // example, 23.9 stays 23.9, while 24 becomes 25.5.
                    return siteIndexPine < 24.0 ? siteIndexPine : siteIndexPine + 1.5;
                case SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.BetulaPendula:
                    return siteIndexPine + 1.5;
                case SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.BetulaPubescens:
                    return siteIndexPine;
                case SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.Aspen:
                    return siteIndexPine;
                case SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.Beech:
                    // For example, spruce 28 gives 7.4 + 21.14 − 2.101 ≈ 26.44.
                    return 7.4 + 0.755 * siteIndexSpruce - 0.00268 * Math.Pow(siteIndexSpruce, 2);
                case SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.Oak:
                    // For example, pine 24 gives 6.5 + 12 = 18.5.
                    return 6.5 + 0.5 * siteIndexPine;
                case SaplingGrowthCalculatorBase.MainPlantCalculatorSpecies.OtherLeaf:
                    return siteIndexPine < 24.0 ? siteIndexPine : siteIndexPine + 1.5;
                default:
                    throw new ArgumentOutOfRangeException("Unknown species for Main sapling calculator");
            }
        }

        public static double AdjustSiteIndexForBreeding(SpeciesGroupCode breededSpecies, double increasedProduction, CountyCode county, double siteIndex)
        {
            // The arguments are passed on in a different order than they arrive here: species,
            // site index, county, then increased production.
            return BreedingEffectCalculator.AdjustSiteIndex(breededSpecies, siteIndex, county, increasedProduction);
        }
    }
}
