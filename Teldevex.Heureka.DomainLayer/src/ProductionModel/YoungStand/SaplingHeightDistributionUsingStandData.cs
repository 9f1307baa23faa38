/*
 * Derives, for each species group present in a young stand, the shape and scale parameters of a
 * sapling height distribution from stand-level inputs rather than from a period result. Each
 * constructor hands its inputs to a matching Initialize. That method runs the inherited setup,
 * records whether the stand is planted, fills StemsPerSpecies and the included species, and
 * computes the deciduous share of stems. For every included group a mean height is chosen and a
 * height variation is predicted from it with a per-species log-linear model. The variation and
 * mean then feed the inherited beta and lambda calculations, whose results land in ScaleParameters
 * and ShapeParameters.
 */
using System;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    /// <summary>
    /// Model to calculate sapling height distribution.
    /// This version do not need PeriodOutput object to be used. The mean height
    /// of the main species, the stems per species and the site data must be provided.
    /// </summary>
    public class SaplingHeightDistributionUsingStandData : SaplingHeightDistributionModelNystrom
    {
        /// <summary>
        /// Positions inside every step-1b coefficient array, in order: intercept, height, log
        /// height, log of one plus deciduous share, planting dummy, two variance terms and bias;
        /// calculateHeightVariation reads the same positions through its own local constants.
        /// </summary>
        private const int Step1bInterceptIndex = 0;
        private const int Step1bHIndex = 1;
        private const int Step1blnHIndex = 2;
        private const int Step1blnPIndex = 3;
        private const int Step1bPlIndex = 4;
        private const int Step1bSigmaSIndex = 5;
        private const int Step1bSigmaPIndex = 6;
        private const int Step1bBiasIndex = 7;

        /// Pine coefficients with the new model, Apr 22
        private static readonly double[] _step1bCoeffPine = new[]
        {
            -0.2659, -0.2200, 0.09529, 0.2492, -0.09183, 0.1036, 0.1136, 0.0570
        };
        /// Spruce coefficients with the new model, Apr 22
        private static readonly double[] _step1bCoeffSpruce = new[]
        {
            -0.3148, -0.1990, 0.2473, 0.1965, -0.07971, 0.0537, 0.1058, 0.0530
        };
        /// Contorta coefficients with the new model, Apr 22
        private static readonly double[] _step1bCoeffContorta = new[]
        {
            -0.7574, -0.3499, 0.1365, 0.1080, 0.00000, 0.0347, 0.0600, 0.0300
        };
        /// Deciduous coefficients with the new model, Apr 22
        private static readonly double[] _step1bCoeffDeciduous = new[]
        {
            -0.7011, -0.2182, 0.1623, 0.77900, 0.00000, 0.1112, 0.2016, 0.1020
        };

        /// <summary>
        /// Planting dummy, 1 for planting and 0 otherwise; it multiplies the planting coefficient
        /// in calculateHeightVariation, so it must be set before any shape or scale parameter is
        /// computed. The contorta and deciduous arrays hold 0 at that position, so planting changes
        /// the variation of pine and spruce only.
        /// </summary>
        private double _plant;


        /// <summary>
        /// Takes stem counts already keyed by species group.
        /// </summary>
        public SaplingHeightDistributionUsingStandData(Random random, bool deterministic,
            double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant,
            RegenerationMethodCode regenerationMethod, RegenerationType regenerationType,
            SpeciesCollection stemsPerSpecies,
            SpeciesCollection meanHeightsSecondarySpecies,
            VegetationType vegetationType,
            SoilMoistureType soilMoistCode, double siteIndex) : base(random, deterministic)
        {
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationMethod, regenerationType,
                stemsPerSpecies, meanHeightsSecondarySpecies, vegetationType, soilMoistCode, siteIndex);
        }
        /// <summary>
        /// Takes stem counts keyed by individual species; Initialize sums them into species groups.
        /// </summary>
        public SaplingHeightDistributionUsingStandData(Random random, bool deterministic,
            double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant,
            RegenerationMethodCode regenerationMethod, RegenerationType regenerationType,
            SpeciesDict stemsPerSpecies,
            SpeciesCollection meanHeightsSecondarySpecies,
            VegetationType vegetationType,
            SoilMoistureType soilMoistCode, double siteIndex) : base(random, deterministic)
        {
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationMethod, regenerationType,
                stemsPerSpecies, meanHeightsSecondarySpecies, vegetationType, soilMoistCode, siteIndex);
        }
        /// <summary>
        /// Describes one user-given species by its stem count and mean height instead of
        /// collections.
        /// </summary>
        public SaplingHeightDistributionUsingStandData(Random random, bool deterministic,
            double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant,
            RegenerationMethodCode regenerationMethod, RegenerationType regenerationType,
            double stemsUserSpecies, double meanHeightUserSpecies,
            VegetationType vegetationType,
            SoilMoistureType soilMoistCode, double siteIndex, SpeciesCode speciesCode) : base(random, deterministic)
        {
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationMethod, regenerationType,
                stemsUserSpecies, meanHeightUserSpecies, vegetationType, soilMoistCode, siteIndex, speciesCode);
        }

        private void Initialize(double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant,
            RegenerationMethodCode regenerationMethod, RegenerationType regenerationType,
            SpeciesCollection stemsPerSpecies,
            SpeciesCollection meanHeightsSecondarySpecies,
            VegetationType vegetationType,
            SoilMoistureType soilMoistCode, double siteIndex)
        {
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationType, vegetationType, soilMoistCode);

            // Select if planting or not
            _plant = regenerationMethod == RegenerationMethodCode.Planting ? 1 : 0;

            // StemsPerSpecies must be assigned before SetIncludedSpeciesFromStems and
            // getProportionOfDeciduousStems, which both read it; the collection passed in is
            // stored by reference, not rebuilt.
            StemsPerSpecies = stemsPerSpecies;
            SetIncludedSpeciesFromStems();
            // One deciduous share for the whole stand is computed once and reused for every
            // species group.
            var propOfDelicuous = getProportionOfDeciduousStems();

            foreach (var speciesGroupCode in SpeciesIncluded)
            {
                // A secondary height at or below double.Epsilon counts as not given, and
                // meanHeightOfSpecies then estimates one.
                var meanHeightSpecies = meanHeightOfSpecies(speciesToPlant, regenerationType,
                    meanHeightsSecondarySpecies[speciesGroupCode], siteIndex, speciesGroupCode);
                calculateShapeAndScaleParameters(meanHeightSpecies, speciesGroupCode, propOfDelicuous);
            }
        }

        private void Initialize(double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant,
            RegenerationMethodCode regenerationMethod, RegenerationType regenerationType,
            SpeciesDict stemsPerSpecies,
            SpeciesCollection meanHeightsSecondarySpecies,
            VegetationType vegetationType,
            SoilMoistureType soilMoistCode, double siteIndex)
        {
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationType, vegetationType, soilMoistCode);

            // Select if planting or not
            _plant = regenerationMethod == RegenerationMethodCode.Planting ? 1 : 0;
            // A fresh collection is built and each species' stems are added onto its group, so
            // species sharing a group are summed; e.g. two species of the pine group with 1000 and
            // 500 stems give 1500.
            StemsPerSpecies = new SpeciesCollection();
            foreach (var speciesCodeValuePair in stemsPerSpecies)
            {
                StemsPerSpecies[speciesCodeValuePair.Key.GetSpeciesGroupCode()] += speciesCodeValuePair.Value;
            }

            SetIncludedSpeciesFromStems();
            var propOfDelicuous = getProportionOfDeciduousStems();

            foreach (var speciesGroupCode in SpeciesIncluded)
            {
                var meanHeightSpecies = meanHeightOfSpecies(speciesToPlant, regenerationType,
                    meanHeightsSecondarySpecies[speciesGroupCode], siteIndex, speciesGroupCode);
                calculateShapeAndScaleParameters(meanHeightSpecies, speciesGroupCode, propOfDelicuous);
            }
        }

        private void Initialize(double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant,
            RegenerationMethodCode regenerationMethod, RegenerationType regenerationType,
            double stemsUserSpecies, double meanHeightUserSpecies,
            VegetationType vegetationType,
            SoilMoistureType soilMoistCode, double siteIndex, SpeciesCode speciesCode)
        {
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationType, vegetationType, soilMoistCode);

            // Select if planting or not
            _plant = regenerationMethod == RegenerationMethodCode.Planting ? 1 : 0;

            // Only the group of the user species is included and given stems, added directly
            // instead of through SetIncludedSpeciesFromStems.
            var speciesGroupCodeUserSpecies = speciesCode.GetSpeciesGroupCode();
            SpeciesIncluded.Add(speciesGroupCodeUserSpecies);
            StemsPerSpecies = new SpeciesCollection();
            StemsPerSpecies[speciesGroupCodeUserSpecies] = stemsUserSpecies;

            var propOfDelicuous = getProportionOfDeciduousStems();
            // The user height goes through the same choice as a secondary height: if the species
            // is not the one planted and the height is zero, it is estimated instead.
            var meanHeightSpecies = meanHeightOfSpecies(speciesToPlant, regenerationType, meanHeightUserSpecies,
                siteIndex, speciesGroupCodeUserSpecies);
            calculateShapeAndScaleParameters(meanHeightSpecies, speciesGroupCodeUserSpecies, propOfDelicuous);
        }


        /// <summary>
        /// Calculate height variation
        /// </summary>
        /// <param name="speciesGroupCode"></param>
        /// <param name="speciesHeight"></param>
        /// <param name="proportionOfDeciduous"></param>
        /// <returns></returns>
        private double calculateHeightVariation(SpeciesGroupCode speciesGroupCode,
            double speciesHeight, double proportionOfDeciduous)
        {
            const int beta0Index = 0; // Intercept
            const int betaHIndex = 1; // Species height
            const int betaLnHIndex = 2; // Ln of species Height
            const int betaLnPIndex = 3; // Ln of (1 + proportion of deciduous)
            const int betaPlaIndex = 4; // If plant = 1 else 0
            const int betaSigmaEIndex = 5;
            const int betaSigmaPIndex = 6; // Variance of error
            const int betaBiasIndex = 7; // Bias

            // The variation is exp of a linear predictor. For pine at height 2, with no deciduous
            // stems and planting, the terms are -0.2659 - 0.44 + 0.0661 + 0 - 0.0918 + 0.0570 =
            // -0.6747, and exp gives about 0.509. The log of height needs speciesHeight above
            // zero.
            double heightVariation;

            // Select coefficient parameters based on species
            var coeff = getCoefficientArrayHeightVariation(speciesGroupCode);

            // Calculate prediction of scale variable
            var preFixedPartOfModel = coeff[beta0Index] +
                                      coeff[betaHIndex] * speciesHeight +
                                      coeff[betaLnHIndex] * Math.Log(speciesHeight) +
                                      coeff[betaLnPIndex] * Math.Log(1 + proportionOfDeciduous) +
                                      coeff[betaPlaIndex] * _plant + coeff[betaBiasIndex];

            // In deterministic mode the exp value is used unchanged; otherwise a Gaussian draw
            // scaled by the square root of the position-6 coefficient is added after the exp,
            // about 0.337 per unit draw for pine.
            if (Deterministic)
                heightVariation = Math.Exp(preFixedPartOfModel);
            else
                heightVariation = Math.Exp(preFixedPartOfModel) +
                                  GetGaussRandomNumber() * Math.Sqrt(coeff[betaSigmaPIndex]);

            // The result is held between MinHeightVariation and the smaller of the species height
            // and MaxHeightVariation, so the variation never exceeds the mean height it was
            // predicted from.
            return HMath.MinMax(MinHeightVariation, heightVariation, Math.Min(speciesHeight, MaxHeightVariation));
        }

        /// <summary>
        /// Using species coefficients.
        /// </summary>
        private static double[] getCoefficientArrayHeightVariation(SpeciesGroupCode speciesGroupeCode)
        {
            // Every group other than Pine, Spruce and Contorta falls to the deciduous array; the
            // shared static arrays themselves are returned, so callers must not write into them.
            switch (speciesGroupeCode)
            {
                case SpeciesGroupCode.Pine:
                    return _step1bCoeffPine;
                case SpeciesGroupCode.Spruce:
                    return _step1bCoeffSpruce;
                case SpeciesGroupCode.Contorta:
                    return _step1bCoeffContorta;
                default: 
                    return _step1bCoeffDeciduous;
            }
        }
        private double getProportionOfDeciduousStems()
        {
            // The share is stems in the six broadleaf groups below divided by stems summed over
            // every key of SpeciesCollection.Keys; e.g. 300 broadleaf stems among 1200 give 0.25.
            var deciduousStems = StemsPerSpecies[SpeciesGroupCode.Aspen] +
                                 StemsPerSpecies[SpeciesGroupCode.Beech] +
                                 StemsPerSpecies[SpeciesGroupCode.Birch] +
                                 StemsPerSpecies[SpeciesGroupCode.OtherBroadleaf] +
                                 StemsPerSpecies[SpeciesGroupCode.SouthernBroadleaf] + 
                                 StemsPerSpecies[SpeciesGroupCode.Oak];

            double totalStems = 0;
            foreach (SpeciesGroupCode speciesGroupCode in SpeciesCollection.Keys)
            {
                totalStems += StemsPerSpecies[speciesGroupCode];
            }

            return deciduousStems / totalStems;
        }

        private double meanHeightOfSpecies(SpeciesGroupCode speciesToPlant, RegenerationType regenerationType,
            double meanHeightsSecondarySpecies, double siteIndex, SpeciesGroupCode species)
        {
            double meanHeight;
            // The planted species always takes the main mean height. Other groups use their given
            // height when it is above double.Epsilon; otherwise it is estimated from the main
            // height, site index and regeneration type.
            if (species == speciesToPlant)
                meanHeight = MeanHeightMainSpecies;
            else
            {
                if (meanHeightsSecondarySpecies > double.Epsilon)
                    meanHeight = meanHeightsSecondarySpecies;
                else
                    meanHeight = CalculateSecondaryStandMeanHeight(species, regenerationType, siteIndex,
                        MeanHeightMainSpecies);
            }

            return meanHeight;
        }

        private void calculateShapeAndScaleParameters(double meanHeight, SpeciesGroupCode species, double proportionOfDeciduous)
        {
            // The variation is computed once and shared by both parameter calculations, so in
            // stochastic mode a group's scale and shape rest on the same random draw.
            var heightVariation = calculateHeightVariation(species, meanHeight, proportionOfDeciduous);

            var coeffBeta = getCoefficientArrayStep5Beta(species);

            // Beta results go into ScaleParameters and lambda results into ShapeParameters, each
            // under the group's key.
            ScaleParameters[species] = CalculateBetaParameter(heightVariation,
                meanHeight, coeffBeta);

            var coeffLambda = getCoefficientArrayStep5Lambda(species);

            ShapeParameters[species] = CalculateLambdaParameter(heightVariation,
                meanHeight, coeffLambda);
        }
    }
}
