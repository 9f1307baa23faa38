/*
 * Turns a list of saplings into per-species start heights and ages for the young-stand height
 * curves of SaplingGrowthCalculatorBase. The constructor does all the work, in a fixed order.
 * First it gives each species slot a site index converted from the unit's pine and spruce values,
 * and optionally raises the planted species' slots for breeding. Then it derives the curve
 * coefficients from those site indices. Next it weights each sapling by stems times crop-tree
 * probability to get mean heights and ages, and last it forms a weighted total age. The getters
 * only read the arrays this leaves behind.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    public class SaplingGrowthCalculator : SaplingGrowthCalculatorBase
    {
        private readonly PredictionUnit _pUnit;

        /// <summary>
        /// Summed stems × crop-tree probability per species slot; these are the weights for the
        /// total age.
        /// </summary>
        private readonly double[] _sumProbability = new double[MainSaplingCalculatorSpeciesCount];
        private double _sumTotalProbability;
        private readonly double[] _weightedMeanHeight = new double[MainSaplingCalculatorSpeciesCount];
        /// <summary>
        /// Weighted mean of the observed sapling ages over all species; when no sapling carries any
        /// weight the division is 0/0 and the result is NaN.
        /// </summary>
        private double _totalMeanAge;
        private readonly double? _recStemsHa;

        public SaplingGrowthCalculator(
            PredictionUnit pUnit,
            IList<Tree> saplings, double recStemsHa,
            SpeciesGroupCode plantedSpecies,
            double? increasedProduction = null,
            double siteIndexFactor = 1.0)
        {
            _pUnit = pUnit;
            _recStemsHa = recStemsHa;

            // Must be set before any site index or coefficient is computed, because the base class
            // resolves the PlantedSpecies slot through this property when choosing formulas.
            PlantedSpecies = GetMainPlantCalculatorSpecies(plantedSpecies);

            // Every slot, PlantedSpecies included, gets a site index converted from the same pine
            // and spruce inputs; a stored SIH is preferred over the site-index getter, and
            // siteIndexFactor scales both.
            for (var i = 0; i < MainSaplingCalculatorSpeciesCount; i++)
            {
                CalculateSiteProductivity(
                    (MainPlantCalculatorSpecies)i,
                    siteIndexFactor * (_pUnit.After.SiteIndexManager.GetSih(SpeciesGroupCode.Pine)
                        ?? _pUnit.After.SiteIndexManager.GetSiteIndexPine()),
                    siteIndexFactor * (_pUnit.After.SiteIndexManager.GetSih(SpeciesGroupCode.Spruce)
                        ?? _pUnit.After.SiteIndexManager.GetSiteIndexSpruce()));
            }

            // A null increasedProduction compares false here, so nothing is adjusted. When it is
            // positive, both the slot of the planted species' own kind and the PlantedSpecies slot
            // get the breeding adjustment.
            if (increasedProduction > .0d)
            {
                AdjustSiteIndexForBreeding(PlantedSpecies, plantedSpecies, increasedProduction.Value, pUnit.SiteData.County);

                AdjustSiteIndexForBreeding(MainPlantCalculatorSpecies.PlantedSpecies,
                    plantedSpecies, increasedProduction.Value, pUnit.SiteData.County);
            }
            // Order matters: coefficients read the site indices just set, and calculateTotalAge
            // needs both the coefficients and the start heights produced by
            // calculateProbabilitiesAndMeanHeight.
            calculateCoefficientsPerSpecies();
            calculateProbabilitiesAndMeanHeight(saplings);
            calculateTotalAge();
        }

        /// <summary>
        /// Returns the internal array itself, so a caller that changes its elements changes this
        /// calculator's state.
        /// </summary>
        public double[] GetMeanHeightStart()
        {
            return MeanHeightStart;
        }

        public double GetMeanHeightStart(SpeciesGroupCode speciesGroupCode)
        {
            return MeanHeightStart[
                (int)GetMainPlantCalculatorSpecies(speciesGroupCode)];
        }

        /// <summary>
        /// Prefers the pooled start height of planted and sown saplings, and falls back to the slot
        /// of s only when no planted sapling had weight, leaving that height at 0.
        /// </summary>
        public double GetMeanHeightStartPlantedSpecies(SpeciesGroupCode s)
        {
            double likePlantedSpecies = MeanHeightStart[(int)MainPlantCalculatorSpecies.PlantedSpecies];
            if (likePlantedSpecies > 0.0)
            {
                return likePlantedSpecies;
            }

            return MeanHeightStart[(int)GetMainPlantCalculatorSpecies(s)];
        }

        public double GetTotalAge()
        {
            return _totalMeanAge;
        }

        /// <summary>
        /// Ages found by inverting the height curve at each slot's start height, unlike
        /// GetSpeciesAge, which returns the weighted observed ages.
        /// </summary>
        public double[] GetFunctionSpeciesAge()
        {
            return SpeciesMeanAge;
        }

        public double[] GetSpeciesAge()
        {
            return SpeciesMeanAge2;
        }

		public double[] GetSpeciesAge2()
		{
			return SpeciesMeanAge2;
		}

		public double GetSpeciesAge(SpeciesGroupCode speciesGroupCode)
        {
            return SpeciesMeanAge2[
                (int)GetMainPlantCalculatorSpecies(speciesGroupCode)];
        }

        /// <summary>
        /// Same preference as GetMeanHeightStartPlantedSpecies: the planted slot's observed mean
        /// age if it is positive, otherwise the slot of the given species.
        /// </summary>
        public double GetAgePlantedSpecies(SpeciesGroupCode speciesGroupCode)
        {
            double likePlantedSpecies = SpeciesMeanAge2[(int)MainPlantCalculatorSpecies.PlantedSpecies];
            if (likePlantedSpecies > 0.0)
            {
                return likePlantedSpecies;
            }

            return SpeciesMeanAge2[
                (int)GetMainPlantCalculatorSpecies(speciesGroupCode)];
        }

        private void calculateCoefficientsPerSpecies()
        {
            for (var speciesIndex = 0; speciesIndex < MainSaplingCalculatorSpeciesCount; speciesIndex++)
            {
                CalculateCoefficients((MainPlantCalculatorSpecies)speciesIndex);
            }
        }

        /// <summary>
        /// Assumes the probability array lines up with trees by index; trees beyond its length are
        /// not counted.
        /// </summary>
        private void calculateProbabilitiesAndMeanHeight(IList<Tree> trees)
        {
            var cropTreeProbability = new CropTreeProbabilityHugin();
            var cropTreeProbabilities = cropTreeProbability.SetCropTreeProbabilities(
                trees, _recStemsHa ?? 1600);

            double[] weightedMeanHeight = new double[MainSaplingCalculatorSpeciesCount + 1];
            double[] weightedSpeciesAge = new double[MainSaplingCalculatorSpeciesCount + 1];
            double[] sumProbability = new double[MainSaplingCalculatorSpeciesCount + 1];

            _sumTotalProbability = 0.0;

            for (var index = 0; index < cropTreeProbabilities.Length; index++)
            {
                var saplingTrees = trees[index];

                var mainPlantCalculatorSpecies = (int)GetMainPlantCalculatorSpecies(
                    saplingTrees.Species, saplingTrees.TreeOrigin);

                // Each sapling counts with stems × crop-tree probability, so 1000 stems at
                // probability 0.5 weigh 500.
                var weightedProbability = saplingTrees.Stems * cropTreeProbabilities[index];

                // Heights are divided by 10 so the means are on the metre scale used by the 0.3
                // floor below.
                weightedMeanHeight[mainPlantCalculatorSpecies] +=
                    (saplingTrees.Height / 10.0f) * weightedProbability;

                weightedSpeciesAge[mainPlantCalculatorSpecies] +=
                    saplingTrees.AgeTotal * weightedProbability;

                // The check comes after the sums are updated, but throwing aborts construction, so
                // the partial sums are never used.
                if (saplingTrees.AgeTotal <= float.Epsilon && saplingTrees.Height > 0)
                {
                    throw new Exception("Age = 0 but height > 0. Missed calculation of tree age?");
                }

                sumProbability[mainPlantCalculatorSpecies] += weightedProbability;
            }

            for (var i = 0; i < MainSaplingCalculatorSpeciesCount; i++)
            {
                _sumProbability[i] = sumProbability[i];
                // Example: weights 500 and 400, heights 2.0 and 1.0 m and ages 8 and 5 give a mean
                // height of 1400/900 ≈ 1.56 m and a mean age of 6000/900 ≈ 6.67.
                if (sumProbability[i] > 0.0)
                {
                    // Only deciduous seems to be affected by small heights, and in particular birch.
                    // By applying this modification NaN:s could be avoided!
                    // The value 0.3 m is used since lowest Eriksson & Elving function value is sometimes
                    // below 0.1 m, so estimation using small heights fails.
                    MeanHeightStart[i] = Math.Max(0.3, weightedMeanHeight[i] / sumProbability[i]);

					SpeciesMeanAge2[i] = weightedSpeciesAge[i] / sumProbability[i];

                    _sumTotalProbability += _sumProbability[i];
                }
                else
                {
                    // A slot without weighted saplings keeps height 0, which CalculateMeanAge maps
                    // to age 0; its observed age keeps the array's initial value.
                    MeanHeightStart[i] = 0;
                }
            }
        }

        private void calculateTotalAge()
        {
            double totalAge = 0.0;
            for (var i = 0; i < MainSaplingCalculatorSpeciesCount; i++)
            {
                SpeciesMeanAge[i] =
                    CalculateMeanAge((MainPlantCalculatorSpecies)i, MeanHeightStart[i]);

                // Only the observed ages are summed. A slot is left out when its observed age is
                // NaN or its curve age is infinite, yet its weight remains part of the divisor.
                if (!double.IsNaN(SpeciesMeanAge2[i]) &&
                    !double.IsInfinity(SpeciesMeanAge[i]))
                {
                    totalAge += SpeciesMeanAge2[i] * _sumProbability[i];
                }
            }

            _totalMeanAge = totalAge / _sumTotalProbability;
        }
    }
}
