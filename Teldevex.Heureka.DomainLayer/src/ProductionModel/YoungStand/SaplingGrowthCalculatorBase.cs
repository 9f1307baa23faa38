/*
 * Provides the species-specific sapling height curve height = SI / (exp(b0 + b1·ln age + b2·ln²
 * age) + 1), its inverse for age, height growth over a period, and a bisection that finds the site
 * index fitting an age and a height. State is kept per calculator slot: one site index and three
 * coefficients. A slot's site index must be set first, through CalculateSiteProductivity and
 * optionally AdjustSiteIndexForBreeding. Then CalculateCoefficients derives the coefficients from
 * it, and only then may the curve functions run. The PlantedSpecies slot keeps its own values but
 * uses the formulas of the species held in PlantedSpecies.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    public class SaplingGrowthCalculatorBase
    {
        /// <summary>
        /// Site index per slot, indexed by the enum value cast to int.
        /// </summary>
        private double[] _siteIndex = new double[_speciesLength];
        /// <summary>
        /// Rows 0, 1 and 2 hold b0, b1 and b2 for each slot.
        /// </summary>
        private readonly double[,] _coeff = new double[3, _speciesLength];
        private readonly double[] _speciesMeanAge = new double[_speciesLength];

        private readonly double[] _speciesMeanAge2 = new double[_speciesLength];

        private readonly double[] _meanHeightStart = new double[_speciesLength];
        private readonly double[] _meanHeightEnd = new double[_speciesLength];

        /// <summary>
        /// Counts every enum member, PlantedSpecies included, so each array has a slot for it;
        /// instance arrays can use it because static fields are initialised before any instance is
        /// created.
        /// </summary>
        private static readonly int _speciesLength = Enum.GetValues(typeof(MainPlantCalculatorSpecies)).Length;

        /// <summary>
        /// Polynomial terms in the site index, or in b0 for the birch b1, read by getB0, getB1 and
        /// getB2 below.
        /// </summary>
        private static readonly double[] _coeffB0Pine = new[] {7.0};

        private static readonly double[] _coeffB0Spruce = new[] {6.270, 12.1};
        private static readonly double[] _coeffB0Birch = new[] {6.836, 0.03165, -0.002757};

        private static readonly double[] _coeffB0Aspen = new[] {10.024, -0.1664};

        private static readonly double[] _coeffB1Pine = new[] {-0.57, -0.05};

        private static readonly double[] _coeffB1Spruce = new[] {-0.262, -0.0575, 0.00088};
        private static readonly double[] _coeffB1Birch = new[] {-2.694, 0.4937, -0.05331};

        private static readonly double[] _coeffB1Aspen = new[] {-4.093, 0.1605, -0.0025};

        private static readonly double[] _coeffB2Pine = new[] {-0.28, 0.0094};

        private static readonly double[] _coeffB2Spruce = new[] {-0.323, -0.134};

        // NB! In order to align sapling growth parameters for Aspen with Birh, we let
        // this coefficient be 0.0. If -0.02 is used Aspen will be given to high heights
        // in the range between a few decimeters to 3 m..
        private static readonly double[] _coeffB2Birch = new double[1];

        /// <summary>
        /// Zero, so aspen has no quadratic term, like birch, and CalculateMeanAge takes the linear
        /// branch for it.
        /// </summary>
        private static readonly double[] _coeffB2Aspen = new double[1];

        /// <summary>
        /// Static initialisers run in textual order, so this must stay below _speciesLength; placed
        /// above it, this would read 0.
        /// </summary>
        public static int MainSaplingCalculatorSpeciesCount = _speciesLength;

        public SaplingGrowthCalculatorBase()
        {
        }

        protected double[] MeanHeightEnd => _meanHeightEnd;

        protected double[] MeanHeightStart => _meanHeightStart;

        protected double[] SpeciesMeanAge => _speciesMeanAge;

        /// <summary>
        /// SpeciesMeanAge holds ages from the inverted curve, while SaplingGrowthCalculator fills
        /// SpeciesMeanAge2 with observed weighted ages.
        /// </summary>
        protected double[] SpeciesMeanAge2 => _speciesMeanAge2;

        public MainPlantCalculatorSpecies PlantedSpecies { get; set; }

        /// <summary>
        /// Every formula choice goes through this mapping, while array indices keep using the slot
        /// that was passed in.
        /// </summary>
        public MainPlantCalculatorSpecies GetActualSpeciesIfPlantedSpecies(
            MainPlantCalculatorSpecies species)
        {
            if (species != MainPlantCalculatorSpecies.PlantedSpecies)
            {
                return species;
            }

            return PlantedSpecies;
        }

        /// <summary>
        /// Stores the value at the slot's own index but converts the pine and spruce site indices
        /// with the actual species' rule.
        /// </summary>
        protected void CalculateSiteProductivity(MainPlantCalculatorSpecies species,
            double siteIndexPine, double siteIndexSpruce)
        {
            MainPlantCalculatorSpecies localSpecies = GetActualSpeciesIfPlantedSpecies(species);
            _siteIndex[(int)species] = SiteProductivity.GetSiteIndexForOtherSpecies(
                localSpecies, siteIndexPine, siteIndexSpruce);
        }

        /// <summary>
        /// Adjusts whatever value is currently stored, so it must follow CalculateSiteProductivity
        /// and come before CalculateCoefficients for that slot.
        /// </summary>
        protected void AdjustSiteIndexForBreeding(MainPlantCalculatorSpecies species,
            SpeciesGroupCode breededSpecies, double increasedProduction, CountyCode county)
        {
            var siteIndex = _siteIndex[(int)species];
            _siteIndex[(int)species] = BreedingEffectCalculator.AdjustSiteIndex(
                breededSpecies, siteIndex, county, increasedProduction);
        }

        protected void CalculateCoefficients(MainPlantCalculatorSpecies species)
        {
            // The order is required: getB2 for spruce and beech reads the b1 just stored, and all
            // three rules read the slot's current site index.
            _coeff[0, (int)species] = getB0(species);
            _coeff[1, (int)species] = getB1(species);
            _coeff[2, (int)species] = getB2(species);
        }

        /// <summary>
        /// Needs CalculateCoefficients to have run for the slot; with all coefficients still 0 the
        /// result would be SI / 2.
        /// </summary>
        protected double CalculateMeanHeight(MainPlantCalculatorSpecies species, double age)
        {
            var b0 = _coeff[0, (int)species];
            var b1 = _coeff[1, (int)species];
            var b2 = _coeff[2, (int)species];

            if (age < 0.000001)
                return 0.0;

            // Ohlsson et al (2022)
            var meanHeight = b0 + b1 * Math.Log(age) + b2 * Math.Pow(Math.Log(age), 2);
            // Example for pine with SI 24: b0 = 7, b1 = −1.77 and b2 = −0.0544; at age 10, ln 10 ≈
            // 2.303 gives an exponent ≈ 2.636, exp ≈ 13.96 and a height of 24 / 14.96 ≈ 1.60 m.
            var heightDouble = _siteIndex[(int)species] / (Math.Exp(meanHeight) + 1);

            // Avoid trees of 0 cm height.. (no estimation for Pine under 5 years..)
            heightDouble = Math.Max(0.3, heightDouble);

            // Because of the floor, every positive age yields at least 0.3, so all young ages
            // where the curve is lower collapse to 0.3.
            return heightDouble;
        }

        public double CalculateMeanAge(SpeciesGroupCode species, double meanHeight)
        {
            return CalculateMeanAge(GetMainPlantCalculatorSpecies(species), meanHeight);
        }

        /// <summary>
        /// Inverts CalculateMeanHeight: with left = ln(SI/h − 1) it solves b0 + b1·u + b2·u² = left
        /// for u = ln age and returns exp(u). A height at or above the slot's site index makes the
        /// log argument zero or negative, which gives an infinite or NaN age.
        /// </summary>
        public double CalculateMeanAge(MainPlantCalculatorSpecies species, double meanHeight)
        {
            if (meanHeight < double.Epsilon)
                return 0.0;

            // Ohlsson et al (2022)
            double left = Math.Log(_siteIndex[(int)species] / meanHeight - 1);

            var parameter0 = _coeff[0, (int)species];
            var parameter1 = _coeff[1, (int)species];
            var parameter2 = _coeff[2, (int)species];

            // Ohlsson et al (2022)
            double age = 0;
            MainPlantCalculatorSpecies localSpecies = GetActualSpeciesIfPlantedSpecies(species);
            // These species use a quadratic term, while every other slot has b2 = 0 from the birch
            // or aspen rule and takes the linear solution.
            if (isConifer(localSpecies) || localSpecies == MainPlantCalculatorSpecies.Beech)
            {
                var sqrt = Math.Sqrt(Math.Pow(parameter1, 2.0) -
                    4.0 * parameter2 * (parameter0 - left)) / (2.0 * parameter2);
                // Taking the absolute value picks the root (−b1 − √D)/(2b2) when b2 < 0. Example:
                // pine SI 24 at h 1.60 m gives left ≈ 2.636, D ≈ 4.083, a root term of 18.571 and
                // −b1/(2b2) ≈ −16.268, so u ≈ 2.303 and age ≈ 10, which recovers the
                // CalculateMeanHeight example.
                sqrt = Math.Abs(sqrt);

                if (localSpecies == MainPlantCalculatorSpecies.Pine ||
                    localSpecies == MainPlantCalculatorSpecies.Contorta)
                {
                    // Above SI 29.8 the pine b2 is positive and the other root is taken; getB2
                    // keeps b2 just below zero up to 29.8, so 2·b2 is never zero here.
                    if (_siteIndex[(int)species] > 29.8)
                    {
                        // NB! This can not be used for other species!!!
                        sqrt = -sqrt;
                    }
                }
                age = Math.Exp(sqrt - parameter1 / (2.0 * parameter2));
            }
            else
            {
                // With b2 = 0 the curve is linear in ln age, so u = (left − b0)/b1.
                age = Math.Exp((left - parameter0) / parameter1);
            }

            return age;
        }

        /// <summary>
        /// Returns the height increase over periodLength years starting at ageStart; a start age
        /// that is not positive, or is NaN, gives 0.
        /// </summary>
        protected double CalculateMeanHeightGrowth(MainPlantCalculatorSpecies species,
            double heightStart, double ageStart, double periodLength)
        {
            if (!(ageStart > double.Epsilon))
                return 0.0;

            double heightEnd = 0.0;

            MainPlantCalculatorSpecies localSpecies = GetActualSpeciesIfPlantedSpecies(species);
            // Beech and oak use the Eriksson & Elving dominant-height development from the given
            // start height. Every other slot overwrites the heightStart argument with its curve
            // value at ageStart and reads the end height off the same curve, so only the age
            // drives their growth.
            if (localSpecies == MainPlantCalculatorSpecies.Beech ||
                localSpecies == MainPlantCalculatorSpecies.Oak)
            {
                // Avoid small heights in Eriksson & Elving for e.g. Oak and Beech..
                heightStart = Math.Max(0.3, heightStart);

                // NB! Eriksson&Eliving uses heights in DECIMETERS!!!!! I.e. we need to divide by 10!
                heightEnd =
                    TreeHeightErikssonElving.MeanHeightDevelopmentDominantTrees(
                        SaplingGrowthCalculatorBase.GetSpeciesGroupCode(localSpecies),
                        ageStart, 10.0 * heightStart, periodLength);
                heightEnd *= 0.1; // Eriksson&Eliving uses heights in DECIMETERS
            }
            else
            {
                // Calculate mean height from sapling function
                heightStart = CalculateMeanHeight(species, ageStart);
                heightEnd = CalculateMeanHeight(species, ageStart + periodLength);
            }

            // Spruce on sites with SI 22 or higher gets its end height multiplied by a factor that
            // depends on the start height, taken in decimetres inside the formula, and is phased
            // in between SI 22 and 26.
            if (localSpecies == MainPlantCalculatorSpecies.Spruce)
            {
                if (_siteIndex[(int)species] >= 22.0)
                {
                    // --> File: IngressRadiusForestStand
                    // A more detailed relationship * BEFORE * the MaximumRotationTime is reached!
                    double[] c = new double[3];
                    c[0] = 0.013;
                    c[1] = 0.0406;
                    c[2] = -1.57e-3; // and this * heightStart!

                    double ratio = Math.Exp(c[0] + c[1] * Math.Log(1.0 + 10.0 * heightStart) +
                                            (c[2] * 10.0 * heightStart));

                    var sih = _siteIndex[(int)species];

                    // Only used after certain SIH.
                    double f = sih > 26.0 ? 1.0 : (sih - 22.0) / 4.0;
                    // Example: SI 24 and a start height of 1.0 m give an exponent of 0.013 +
                    // 0.0406·ln 11 − 0.0157 ≈ 0.0947 and a raw ratio ≈ 1.099; with f = 0.5,
                    // heightEnd is multiplied by ≈ 1.050.
                    ratio = 1.0 + f * (ratio - 1.0);

                    // Again: this * heightStart since it's a ratio!
                    heightEnd *= ratio;
                }
            }

            return heightEnd - heightStart;
        }

        public double CalculateSiteIndexFromAgeAndHeight(SpeciesGroupCode species, double age,
            double height)
        {
            MainPlantCalculatorSpecies s = GetMainPlantCalculatorSpecies(species);
            return CalculateSiteIndexFromAgeAndHeight(s, age, height);
        }

        /// <summary>
        /// Bisects a pine/spruce site index in [5, 50]. Each step converts the midpoint for the
        /// slot, rebuilds its coefficients and compares the curve height at age with the target,
        /// moving the upper bound down when the curve is too high. It stops when the heights agree
        /// within 0.001 or the interval falls under 1e-6, about 26 halvings. It leaves the slot's
        /// site index and coefficients at the last midpoint, replacing earlier values.
        /// </summary>
        public double CalculateSiteIndexFromAgeAndHeight(MainPlantCalculatorSpecies species,
            double age, double height)
        {
            // Estimate age and site index for sapling parameters for Heureka sapling function

            // Ohlsson (2022)

            double lowerLimitSI = 5.0;
            double upperLimitSI = 50.0;
            var found = false;
            double SIH = 0.0;
            while (!found)
            {
                SIH = 0.5 * (lowerLimitSI + upperLimitSI);

                // All species in the sapling function..
                _siteIndex[(int)species] = SiteProductivity.GetSiteIndexForOtherSpecies(
                    GetActualSpeciesIfPlantedSpecies(species), SIH, SIH);

                // Call distributed temporarily 
                CalculateCoefficients(species);

                double difference = CalculateMeanHeight(species, age) - height;
                // A target the curve cannot reach, such as a height below its 0.3 m floor, ends
                // here with SIH close to a bound of the interval.
                if (upperLimitSI - lowerLimitSI < 0.000001)
                    found = true;
                else if (difference > 0.001)
                    upperLimitSI = SIH;
                else if (difference < -0.001)
                    lowerLimitSI = SIH;
                else
                    found = true;
            }

            // The value returned is the pine/spruce input to the conversion, not the slot's
            // converted site index.
            return SIH;
        }

        private bool isConifer(MainPlantCalculatorSpecies species)
        {
            MainPlantCalculatorSpecies s = GetActualSpeciesIfPlantedSpecies(species);
            return s == MainPlantCalculatorSpecies.Pine || s == MainPlantCalculatorSpecies.Spruce ||
                   s == MainPlantCalculatorSpecies.Contorta;
        }

        /// <summary>
        /// Each rule is chosen by the actual species but reads the site index of the slot passed
        /// in. Contorta shares pine's rule and beech shares spruce's, while every other slot,
        /// including the two birch species, oak and other broadleaves, falls to the birch rule.
        /// </summary>
        private double getB0(MainPlantCalculatorSpecies species)
        {
            MainPlantCalculatorSpecies s = GetActualSpeciesIfPlantedSpecies(species);
            switch (s)
            {
                case MainPlantCalculatorSpecies.Pine:
                case MainPlantCalculatorSpecies.Contorta:
                    return _coeffB0Pine[0];

                case MainPlantCalculatorSpecies.Spruce:
                case MainPlantCalculatorSpecies.Beech:
                    // Divides by the site index, so a zero site index gives an infinite b0.
                    return _coeffB0Spruce[0] + _coeffB0Spruce[1] / _siteIndex[(int)species];

                case MainPlantCalculatorSpecies.Aspen:
                    return _coeffB0Aspen[0] + _coeffB0Aspen[1] * _siteIndex[(int)species];

                default:
                    var siteIndex = _siteIndex[(int)species];
                    return _coeffB0Birch[0] + _coeffB0Birch[1] * siteIndex +
                           _coeffB0Birch[2] * Math.Pow(siteIndex, 2.0);
            }
        }

        private double getB1(MainPlantCalculatorSpecies species)
        {
            var siteIndex = _siteIndex[(int)species];
            MainPlantCalculatorSpecies s = GetActualSpeciesIfPlantedSpecies(species);
            switch (s)
            {
                case MainPlantCalculatorSpecies.Pine:
                case MainPlantCalculatorSpecies.Contorta:
                    return _coeffB1Pine[0] + _coeffB1Pine[1] * siteIndex;

                case MainPlantCalculatorSpecies.Spruce:
                // The site index is capped at the vertex of this parabola, 0.0575 / (2·0.00088) ≈
                // 32.7, where b1 reaches its lowest value ≈ −1.20; beyond it b1 would rise again.
                case MainPlantCalculatorSpecies.Beech:
                    // max value for B1, after this point less influence on age with increasted SI
                    siteIndex = Math.Min(-_coeffB1Spruce[1] / (2 * _coeffB1Spruce[2]), siteIndex);
                    return _coeffB1Spruce[0] + _coeffB1Spruce[1] * siteIndex +
                           _coeffB1Spruce[2] * Math.Pow(siteIndex, 2.0);

                case MainPlantCalculatorSpecies.Aspen:
                    return _coeffB1Aspen[0] + _coeffB1Aspen[1] * siteIndex +
                           _coeffB1Aspen[2] * Math.Pow(siteIndex, 2.0);

                // The birch rule takes b1 from b0 rather than directly from the site index.
                default:
                    var B0L = getB0(species);
                    return _coeffB1Birch[0] + _coeffB1Birch[1] * B0L +
                           _coeffB1Birch[2] * Math.Pow(B0L, 2.0);
            }
        }

        private double getB2(MainPlantCalculatorSpecies species)
        {
            MainPlantCalculatorSpecies s = GetActualSpeciesIfPlantedSpecies(species);
            switch (s)
            {
                case MainPlantCalculatorSpecies.Pine:
                case MainPlantCalculatorSpecies.Contorta:
                    // max value for B2, after this point less influence on age with increasted SI
                    double siteIndex = _siteIndex[(int)species];
                    // b2 = −0.28 + 0.0094·SI crosses zero at SI ≈ 29.787234. Clamping to 29.78723
                    // gives b2 ≈ −4e-8, which keeps it negative up to 29.8, where CalculateMeanAge
                    // switches roots.
                    if (siteIndex <= 29.8 && siteIndex > 29.78723)
                    {
                        siteIndex = 29.78723;
                    }

                    return _coeffB2Pine[0] + _coeffB2Pine[1] * siteIndex;

                case MainPlantCalculatorSpecies.Spruce:
                case MainPlantCalculatorSpecies.Beech:
                    // Reads the stored b1, so CalculateCoefficients must compute b1 before b2 for
                    // this slot.
                    return _coeffB2Spruce[0] + _coeffB2Spruce[1] * _coeff[1, (int)species];

                case MainPlantCalculatorSpecies.Aspen:
                    return _coeffB2Aspen[0];

                default:
                    return _coeffB2Birch[0];
            }
        }

        /// <summary>
        /// Larch is treated as pine and any unlisted group as OtherLeaf; this overload never yields
        /// the two birch species or PlantedSpecies.
        /// </summary>
        public static MainPlantCalculatorSpecies GetMainPlantCalculatorSpecies(
            SpeciesGroupCode speciesGroupCode)
        {
            switch (speciesGroupCode)
            {
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Larch:
                    return MainPlantCalculatorSpecies.Pine;

                case SpeciesGroupCode.Spruce:
                    return MainPlantCalculatorSpecies.Spruce;

                case SpeciesGroupCode.Contorta:
                    return MainPlantCalculatorSpecies.Contorta;

                case SpeciesGroupCode.Birch:
                    return MainPlantCalculatorSpecies.Birch;

                case SpeciesGroupCode.Aspen:
                    return MainPlantCalculatorSpecies.Aspen;

                case SpeciesGroupCode.Beech:
                    return MainPlantCalculatorSpecies.Beech;

                case SpeciesGroupCode.Oak:
                    return MainPlantCalculatorSpecies.Oak;

                default:
                    return MainPlantCalculatorSpecies.OtherLeaf;
            }
        }

        /// <summary>
        /// Planted or sown trees go to the PlantedSpecies slot whatever their species, which keeps
        /// them apart from natural trees of the same species; only natural trees reach the birch
        /// split.
        /// </summary>
        public static MainPlantCalculatorSpecies GetMainPlantCalculatorSpecies(
            SpeciesCode speciesCode, TreeOrigin treeOrigin = TreeOrigin.Natural)
        {
            if (Tree.IsPlantedOrSown(treeOrigin))
            {
                return MainPlantCalculatorSpecies.PlantedSpecies;
            }
            else if (speciesCode == SpeciesCode.BetulaPendula)
            {
                return MainPlantCalculatorSpecies.BetulaPendula;
            }
            else if (speciesCode == SpeciesCode.BetulaPubescens)
            {
                return MainPlantCalculatorSpecies.BetulaPubescens;
            }

            return GetMainPlantCalculatorSpecies(
                SpeciesCodeConverter.GetSpeciesGroupCode(speciesCode));
        }

        /// <summary>
        /// The two birch species collapse to Birch. PlantedSpecies has no case and yields
        /// OtherBroadleaf, so callers resolve it first, as CalculateMeanHeightGrowth does.
        /// </summary>
        public static SpeciesGroupCode GetSpeciesGroupCode(MainPlantCalculatorSpecies mainPlantCalculatorSpecies)
        {
            switch (mainPlantCalculatorSpecies)
            {
                case MainPlantCalculatorSpecies.Spruce:
                    return SpeciesGroupCode.Spruce;
                case MainPlantCalculatorSpecies.Pine:
                    return SpeciesGroupCode.Pine;
                case MainPlantCalculatorSpecies.Contorta:
                    return SpeciesGroupCode.Contorta;
                case MainPlantCalculatorSpecies.Birch:
                case MainPlantCalculatorSpecies.BetulaPendula:
                case MainPlantCalculatorSpecies.BetulaPubescens:
                    return SpeciesGroupCode.Birch;
                case MainPlantCalculatorSpecies.Aspen:
                    return SpeciesGroupCode.Aspen;
                case MainPlantCalculatorSpecies.Beech:
                    return SpeciesGroupCode.Beech;
                case MainPlantCalculatorSpecies.Oak:
                    return SpeciesGroupCode.Oak;
                case MainPlantCalculatorSpecies.OtherLeaf:
                    return SpeciesGroupCode.OtherBroadleaf;
                default:
                    return SpeciesGroupCode.OtherBroadleaf;
            }
        }

        /// <summary>
        /// Member values serve directly as array indices from 0 upward, so members must keep their
        /// default numbering.
        /// </summary>
        public enum MainPlantCalculatorSpecies
        {
            Pine,
            Spruce,
            Contorta,
            Birch,
            BetulaPendula,
            BetulaPubescens,
            Aspen,
            Beech,
            Oak,
            OtherLeaf,

            // Let PlantedSpecies always be last!
            // Let's keep this one when introducting other species ...
            PlantedSpecies
        }
    }
}
