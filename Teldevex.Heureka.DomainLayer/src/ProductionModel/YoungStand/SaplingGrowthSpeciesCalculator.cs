/*
 * Binds the shared sapling growth calculator to one main-plant species, so the height, age and
 * growth methods need no species argument. Constructors taking SpeciesGroupCode map it with
 * GetMainPlantCalculatorSpecies and leave breeding off. All constructors chain into the last one,
 * which sets site productivity, an optional breeding adjustment and the coefficients, in that
 * order. Constructors that take a mean age also store a starting mean height for the species after
 * that setup.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    public class SaplingGrowthSpeciesCalculator : SaplingGrowthCalculatorBase
    {
        /// <summary>
        /// Set once by the constructor and passed as the species, or used as the array index, by
        /// every forwarding method.
        /// </summary>
        private MainPlantCalculatorSpecies _species;

        public SaplingGrowthSpeciesCalculator(
            SpeciesGroupCode species,
            double speciesMeanAge,
            double siteIndexPine,
            double siteIndexSpruce,
            SpeciesGroupCode plantedSpecies
            ) : this(
                GetMainPlantCalculatorSpecies(species),
                speciesMeanAge,
                siteIndexPine,
                siteIndexSpruce,
                plantedSpecies)
        {
        }

        public SaplingGrowthSpeciesCalculator(
            SpeciesGroupCode species,
            double siteIndexPine,
            double siteIndexSpruce,
            SpeciesGroupCode plantedSpecies
            ) : this(
                GetMainPlantCalculatorSpecies(species),
                siteIndexPine,
                siteIndexSpruce,
                plantedSpecies)
        {
        }

        public SaplingGrowthSpeciesCalculator(
            MainPlantCalculatorSpecies mpspecies,
            double speciesMeanAge,
            double siteIndexPine,
            double siteIndexSpruce,
            SpeciesGroupCode plantedSpecies,
            Boolean useBreeding = false,
            double? increasedProduction = null,
            CountyCode? county = null)
            : this(
                mpspecies,
                siteIndexPine,
                siteIndexSpruce,
                plantedSpecies,
                useBreeding,
                increasedProduction,
                county)
        {
            // This runs after the chained constructor, so _species and the coefficients are
            // already set. It stores the height in the MeanHeightStart slot indexed by the
            // species' numeric value.
            MeanHeightStart[(int)mpspecies] = CalculateMeanHeight(speciesMeanAge);
        }

        public SaplingGrowthSpeciesCalculator(
            MainPlantCalculatorSpecies mpspecies,
            double siteIndexPine,
            double siteIndexSpruce,
            SpeciesGroupCode plantedSpecies,
            Boolean useBreeding = false,
            double? increasedProduction = null,
            CountyCode? county = null)
        {
            _species = mpspecies;

            // The planted species group is mapped separately from mpspecies and is kept whether or
            // not breeding applies.
            PlantedSpecies = GetMainPlantCalculatorSpecies(plantedSpecies);
            CalculateSiteProductivity(mpspecies, siteIndexPine, siteIndexSpruce);

            // Breeding adjusts only the planted-species calculator, and only when the flag, the
            // production increase and the county are all given. If any of them is missing, the
            // adjustment is skipped without notice.
            if (mpspecies == MainPlantCalculatorSpecies.PlantedSpecies && useBreeding && increasedProduction.HasValue && county.HasValue)
            {
                AdjustSiteIndexForBreeding(
                    mpspecies,
                    plantedSpecies,
                    increasedProduction.Value,
                    county.Value);
            }

            // Runs last, after site productivity and any breeding adjustment.
            CalculateCoefficients(mpspecies);
            
        }

        public Double GetMeanHeightStart()
        {
            // Returns the value stored by a mean-age constructor; the other constructors never set
            // it here.
            return MeanHeightStart[(int)_species];
        }

        public Double CalculateMeanHeight(Double age)
        {
            // Forwards with the fixed species, converting an age to a mean height.
            return CalculateMeanHeight(_species, age);
        }
        public Double GetSpeciesAge(Double meanHeight)
        {
            // The inverse lookup, which converts a mean height back to an age for the fixed
            // species.
            return CalculateMeanAge(_species, meanHeight);
        }

         public Double CalculateMeanHeightGrowth(Double heightStart, Double ageStart, Double periodLength)
        {
            return CalculateMeanHeightGrowth(_species, heightStart, ageStart, periodLength);
        }
    }

}
