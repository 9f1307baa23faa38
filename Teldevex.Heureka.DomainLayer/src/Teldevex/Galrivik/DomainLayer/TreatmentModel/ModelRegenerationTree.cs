/*
 * Derives, for each regenerated species group in a tree layer, the two parameters of a height
 * distribution: a scale value from a beta step and a shape value from a lambda step, stored in
 * ScaleParameters and ShapeParameters under that species. Each constructor hands its inputs to a
 * matching Initialize overload. That overload runs the base setup, records whether the layer is
 * planted, fixes the stems per species and computes the deciduous share of stems. Each species
 * then gets a mean height and a height variation from a log-linear equation with species-group
 * coefficients, with random noise unless deterministic, and both parameters follow from that
 * variation and mean height.
 */
using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Forest;
using System;
using Teldevex.Galrivik.BaseLayer.GalrivikMath;

namespace Teldevex.Galrivik.DomainLayer.TreatmentModel
{
    public class ModelRegenerationTree : ModelRegenerationBase
    {
        /// <param name="meanHeightMainSpecies">Meanheight of natural regeneration or  planted [dm]</param>
        /// <param name="speciesToPlant">Species of main crop</param>
        /// <param name="stemsPerSpecies">Number of stems per species that makes the probality of each species</param>
        /// <param name="meanHeightsSecondarySpecies">Meanheight on secondary species [dm]</param>
        /// <param name="siteIndex">SIH100 or SI</param>
        public ModelRegenerationTree(bool deterministic, double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationMethod, RegenerationType regenerationType, SpeciesCollection stemsPerSpecies, SpeciesCollection meanHeightsSecondarySpecies,
            VegetationType vegetationType, SoilMoistureType soilMoistCode, double siteIndex)
            : base(deterministic)
        {
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationMethod, regenerationType, stemsPerSpecies, meanHeightsSecondarySpecies, vegetationType, soilMoistCode, siteIndex);
        }

        /// <summary>
        /// This constructor is applied if only one regenerated specie is generated for this tree layer.
        /// </summary>
        /// <param name="stemsUserSpecies">User defined stems per hectare for this one regenerated specie</param>
        /// <param name="meanHeightUserSpecies">User defined mean height</param>
        /// <param name="siteIndex">SIH100 or SI</param>
        /// <param name="speciesCode">User defined regenerated specie</param>
        public ModelRegenerationTree(bool deterministic, double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationMethod, 
            RegenerationType regenerationType, double stemsUserSpecies, double meanHeightUserSpecies,
            VegetationType vegetationType, SoilMoistureType soilMoistCode, double siteIndex, SpeciesCode speciesCode)
            : base(deterministic)
        {
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationMethod, regenerationType, stemsUserSpecies, meanHeightUserSpecies, vegetationType, soilMoistCode, siteIndex, speciesCode);
        }

        /// <summary>
        /// Multi-species path: the order matters because _plant must be set before
        /// calculateHeightVariation reads it, and StemsPerSpecies must be assigned before
        /// getProportionOfDeciduousStems sums it.
        /// </summary>
        private void Initialize(double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationMethod, RegenerationType regenerationType, SpeciesCollection stemsPerSpecies, SpeciesCollection meanHeightsSecondarySpecies,
            VegetationType vegetationType, SoilMoistureType soilMoistCode, double siteIndex)
        {
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationType, vegetationType, soilMoistCode); 
            // Planting is coded as 1 and every other method as 0, so the planting coefficient in
            // the height-variation equation only contributes for planted layers.
            _plant = regenerationMethod == RegenerationMethodCode.Planting ? 1 : 0;

            StemsPerSpecies = stemsPerSpecies;
            setIncludedSpeciesFromStems();

            // Computed once for the whole layer, so every species in the loop below uses the same
            // deciduous share.
            double proportionOfDeciduous = getProportionOfDeciduousStems();

            foreach (SpeciesGroupCode spec in SpeciesIncluded)
            {
                // The secondary height looked up for the species is ignored when the species is
                // the one to plant, because meanHeightOfSpecies then uses MeanHeightMainSpecies.
                double meanHeight = meanHeightOfSpecies(speciesToPlant, regenerationType, meanHeightsSecondarySpecies[spec], siteIndex, spec);
                calculateShapeAndScaleParameters(meanHeight, spec, proportionOfDeciduous);
            }
        }

        /// <summary>
        /// Single-species path: the layer is built from one user-given species code, converted to
        /// its species group, with a one-entry stem collection holding the user stems.
        /// </summary>
        private void Initialize(double meanHeightMainSpecies, SpeciesGroupCode speciesToPlant, RegenerationMethodCode regenerationMethod, RegenerationType regenerationType, double stemsUserSpecies, double meanHeightUserSpecies,
            VegetationType vegetationType, SoilMoistureType soilMoistCode, double siteIndex, SpeciesCode speciesCode)
        {
            Initialize(meanHeightMainSpecies, speciesToPlant, regenerationType, vegetationType, soilMoistCode);
            _plant = regenerationMethod == RegenerationMethodCode.Planting ? 1 : 0;

            SpeciesGroupCode specGroName = SpeciesCodeConverter.GetSpeciesGroupCode(speciesCode);
            SpeciesIncluded.Add(specGroName);
            StemsPerSpecies = new SpeciesCollection();
            StemsPerSpecies[specGroName] = stemsUserSpecies;
            double proportionOfDeciduous = getProportionOfDeciduousStems();

            // If the converted group equals speciesToPlant, meanHeightUserSpecies is not used and
            // the main-species mean height applies instead.
            double meanHeight = meanHeightOfSpecies(speciesToPlant, regenerationType, meanHeightUserSpecies, siteIndex, specGroName);

            calculateShapeAndScaleParameters(meanHeight, specGroName, proportionOfDeciduous);
        }

        /// <summary>
        /// Predicts the height variation as the exponential of a linear combination of height,
        /// ln(height), ln(1 + deciduous share), the planting flag and a bias term, each weighted by
        /// the species group's coefficients; speciesHeight must be positive for Math.Log to give a
        /// finite value.
        /// </summary>
        private double calculateHeightVariation(SpeciesGroupCode speciesGroupCode, double speciesHeight, double proportionOfDeciduous)
        {
            double calculatedHeight;
            double[] coeff = getCoefficientArrayHeightVariation(speciesGroupCode);
            // Example: 600 birch and 400 spruce stems give a share of 0.6, so the term uses
            // ln(1.6); for a planted layer the Pl coefficient is added once, and for contorta and
            // deciduous groups it is zero, so planting has no effect there.
            double temp = coeff[Step1bInterceptIndex] + coeff[Step1bHIndex] * speciesHeight + coeff[Step1blnHIndex] * Math.Log(speciesHeight) + coeff[Step1blnPIndex] * Math.Log(1 + proportionOfDeciduous) + coeff[Step1bPlIndex] * _plant + coeff[Step1bBiasIndex];
            if (Deterministic)
            {
                calculatedHeight = Math.Exp(temp);
            }
            else
            {
                // In stochastic mode the base's Gaussian random number is scaled by the square
                // root of the SigmaP coefficient and added after exponentiation, so noise is on
                // the original scale, not the log scale.
                calculatedHeight = Math.Exp(temp) + getGaussRandomNumber() * (Math.Sqrt(coeff[Step1bSigmaPIndex]));               
            }
            // The result, with or without noise, is kept within MinHeightVariation and
            // MaxHeightVariation by HMath.MinMax.
            return HMath.MinMax(MinHeightVariation, calculatedHeight, MaxHeightVariation);
        }

        /// <summary>
        /// Pine, spruce and contorta each have their own table; any other group, including every
        /// broadleaf, falls to the deciduous table.
        /// </summary>
        private static double[] getCoefficientArrayHeightVariation(SpeciesGroupCode speciesGroupeCode)
        {
            switch (speciesGroupeCode)
            {
                case SpeciesGroupCode.Pine:        return _step1bCoeffPine;
                case SpeciesGroupCode.Spruce: return _step1bCoeffSpruce;
                case SpeciesGroupCode.Contorta:      return _step1bCoeffContorta;
                default:                                return _step1bCoeffDeciduous;
            }
        }

        /// <summary>
        /// Positions within each coefficient table; all four tables share this layout of eight
        /// values.
        /// </summary>
        private const int Step1bInterceptIndex = 0;
        private const int Step1bHIndex = 1;
        private const int Step1blnHIndex = 2;
        private const int Step1blnPIndex = 3;
        private const int Step1bPlIndex = 4;
        private const int Step1bSigmaSIndex = 5;
        private const int Step1bSigmaPIndex = 6;
        private const int Step1bBiasIndex = 7;

        private static readonly double[] _step1bCoeffPine = { -0.2659, -0.2200, 0.09529, 0.24920, -0.09183, 0.10360, 0.11360, 0.057 };

        private static readonly double[] _step1bCoeffSpruce = { -0.3148, -0.1990, 0.24730, 0.19650, -0.07971, 0.05370, 0.10580, 0.053 };

        //Contorta
        private static readonly double[] _step1bCoeffContorta = { -0.7574, -0.3499, 0.13650, 0.10800, 0.000000, 0.03470, 0.06000, 0.03 };

        //Birch & Beech & Aspen & Oak & ONB & SNB & Elm & Aspen & Alder broadleaf
        private static readonly double[] _step1bCoeffDeciduous = { -0.7011, -0.21820, 0.16230, 0.7790, 0.000000, 0.11120, 0.201600, 0.102 };

        private double _plant;

        /// <summary>
        /// Divides the summed stems of aspen, beech, birch, other broadleaf, southern broadleaf and
        /// oak by the stems summed over every key in SpeciesCollection.Keys; for example 300 of
        /// those stems out of 1200 in total give 0.25.
        /// </summary>
        private double getProportionOfDeciduousStems()
        {
            double proportionOfDeciduous;
            double sumOfStems = 0;
            double deciduousStems = this.StemsPerSpecies[SpeciesGroupCode.Aspen] + this.StemsPerSpecies[SpeciesGroupCode.Beech] + this.StemsPerSpecies[SpeciesGroupCode.Birch] +
                    this.StemsPerSpecies[SpeciesGroupCode.OtherBroadleaf] + this.StemsPerSpecies[SpeciesGroupCode.SouthernBroadleaf] + this.StemsPerSpecies[SpeciesGroupCode.Oak];
            foreach (SpeciesGroupCode spec in SpeciesCollection.Keys)
            {
                sumOfStems += StemsPerSpecies[spec];
            }
            
                proportionOfDeciduous = (deciduousStems) / (sumOfStems);

            return proportionOfDeciduous;        
        }

        private double meanHeightOfSpecies(SpeciesGroupCode speciesToPlant, RegenerationType regenerationType, double meanHeightsSecondarySpecies, double siteIndex, SpeciesGroupCode species)
        {
            double meanHeight;

            // Main species takes the layer's main mean height; a secondary species takes its given
            // height if positive, otherwise a height computed from the site index.
            if(species == speciesToPlant)
            {
                meanHeight = MeanHeightMainSpecies;
            }
            else if (meanHeightsSecondarySpecies > double.Epsilon )
            {
                meanHeight = meanHeightsSecondarySpecies;
            }
            else
            {
                meanHeight = CalculateSecondaryStandMeanHeight(species, regenerationType, siteIndex);
            }
            return meanHeight;
        }

        /// <summary>
        /// The same height variation and mean height feed both the beta step, whose result becomes
        /// the scale parameter, and the lambda step, whose result becomes the shape parameter, each
        /// with species-specific step-5 coefficients.
        /// </summary>
        private void calculateShapeAndScaleParameters(double meanHeight, SpeciesGroupCode species, double proportionOfDeciduous)
        {
            double heightVariation = calculateHeightVariation(species, meanHeight, proportionOfDeciduous);

            double[] coeffBeta = getCoefficientArrayStep5Beta(species);
            ScaleParameters[species] = CalculateBetaParameter(heightVariation, meanHeight, coeffBeta);

            double[] coeffLambda = getCoefficientArrayStep5Lambda(species);
            ShapeParameters[species] = CalculateLambdaParameter(heightVariation, meanHeight, coeffLambda);
        }

    }
}
