/*
 * Estimates bilberry cover as a percentage for stands dominated by pine or spruce, using a
 * logistic model. CalculateBlueberryCover reads the period's forest data, either before or after
 * treatment. It also reads the site data and the treatment history of the treatment unit. It adds
 * up a linear predictor from species-specific coefficients, each looked up by a private helper and
 * multiplied by its stand or site variable. The sum is then mapped onto 0 to 100. Stands with any
 * other dominant species, or with no basal area or stand age, get 0 without any coefficient being
 * looked up.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ShrubModel
{
    /// <summary>
    /// Stateless: every coefficient is a constant or a switch arm, so concurrent calls share
    /// nothing mutable.
    /// </summary>
    public static class BilberryBririNia
    {
        #region PrivateVariables

        /// <summary>
        /// The intercept and the correction term are both plain additive constants in the
        /// predictor, so for each species only their sum affects the result.
        /// </summary>
        const double _modelInterceptSpruce = -3.903858;

        const double _modelInterceptPine = -3.280995;

        const double _modelCorrectionTermSpruce = 0.1417210045897;

        const double _modelCorrectionTermPine = 0.08536936823992346;

        #endregion


        #region PrivateProperties

        /// <summary>
        /// The coefficient for previous thinning
        /// </summary>
        /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double coeffThinningInThePast(SpeciesGroupCode domSpecies)
        {
            // Both species have negative values, so a recent thinning lowers the predictor.
            // CalculateBlueberryCover uses this only when the last thinning or selection was at
            // most 10 years ago.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return -0.126514;
                case SpeciesGroupCode.Spruce:
                    return -0.347907;
            }
            // These throws can fire only for species other than pine or spruce.
            // CalculateBlueberryCover returns early for those species, so it never reaches them.
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }

        /// <summary>
        /// The actual coefficient for Basal Area.
        /// </summary>
        /// /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double coeffBasalArea(SpeciesGroupCode domSpecies)
        {
            // This multiplies raw basal area. For pine at basal area 20 the linear part is
            // 0.027498*20 = 0.54996.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return 0.027498;
                case SpeciesGroupCode.Spruce:
                    return 0.023883;
            }
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }

        /// <summary>
        /// The actual coefficient for squared basel area.
        /// </summary>
        /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double coeffBasalAreaTransformed(SpeciesGroupCode domSpecies)
        {
            // This multiplies basalArea²/100, not the raw square. For pine at basal area 20 that
            // is -0.058707*4 = -0.234828, so the net basal-area effect is about +0.315.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return -0.058707;
                case SpeciesGroupCode.Spruce:
                    return -0.090987;
            }
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }

        /// <summary>
        /// The coefficient for stand age.
        /// </summary>
        /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double coeffStandAge(SpeciesGroupCode domSpecies)
        {
            // For pine at stand age 60 the linear part is 0.009922*60 = 0.59532.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return 0.009922;
                case SpeciesGroupCode.Spruce:
                    return 0.013928;
            }
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }

        /// <summary>
        /// Coefficient for the squared stand age.
        /// </summary>
        /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double coeffStandAgeTransformed(SpeciesGroupCode domSpecies)
        {
            // This multiplies standAge²/100. For pine at age 60 that is -0.00404*36 = -0.14544, so
            // the net age effect is about +0.450.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return -0.00404;
                case SpeciesGroupCode.Spruce:
                    return -0.004546;
            }
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }

        /// <summary>
        /// Coefficient for temperature sum.
        /// </summary>
        /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double coeffTemperatureSum(SpeciesGroupCode domSpecies)
        {
            // Pine uses only the linear temperature-sum term. Spruce returns 0 here and instead
            // uses only the squared term in the next helper.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return -0.000768;
                case SpeciesGroupCode.Spruce:
                    return 0;
            }
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }

        /// <summary>
        /// Coefficient for the squared temperature sum.
        /// </summary>
        /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double coeffTemperatureSumTransformed(SpeciesGroupCode domSpecies)
        {
            // The squared term is temperSum²/1000. Only spruce has a non-zero coefficient for it.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return 0;
                case SpeciesGroupCode.Spruce:
                    return -0.000825;
            }
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }

        /// <summary>
        /// Returns the constant for the model correction term.
        /// </summary>
        /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double modelCorrectionTerm(SpeciesGroupCode domSpecies)
        {
            // Added unchanged at the end of the predictor, in the same way as the intercept.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return _modelCorrectionTermPine;
                case SpeciesGroupCode.Spruce:
                    return _modelCorrectionTermSpruce;
            }
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }

        /// <summary>
        /// Returns the constant for the model intercept.
        /// </summary>
        /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double modelIntercept(SpeciesGroupCode domSpecies)
        {
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return _modelInterceptPine;
                case SpeciesGroupCode.Spruce:
                    return _modelInterceptSpruce;
            }
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }

        /// <summary>
        /// Coefficient for the different vegetation types.
        /// </summary>
        /// <param name="vegetationType">The vegetationType of current site.</param>
        /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double coeffVegetationType(VegetationType vegetationType, SpeciesGroupCode domSpecies)
        {
            // Vegetation types give additive offsets relative to a zero baseline.
            if (domSpecies == SpeciesGroupCode.Spruce)
            {
                switch (vegetationType)
                {
                    // Unknown falls through to HerbHigh, so an unrecorded vegetation type is
                    // treated as the zero baseline.
                    case VegetationType.Unknown: //Fall through.
                    case VegetationType.HerbHigh:
                        return 0;
                    case VegetationType.HerbHighBilberry:
                        return 1.769779;
                    case VegetationType.HerbHighCowberry:
                        return 1.169872;
                    case VegetationType.HerbLow:
                        return 0.682309;
                    case VegetationType.HerbLowBilberry:
                        return 1.834069;
                    case VegetationType.HerbLowCowberry:
                        return 0.916496;
                    case VegetationType.NoVegetation:
                        return -0.581593;
                    case VegetationType.GrassBroad:
                        return 1.027658;
                    case VegetationType.GrassThin:
                        return 1.11003;
                    case VegetationType.SedgeHigh:
                        return 1.108045;
                    case VegetationType.SedgeLow:
                        return 0.847527;
                    case VegetationType.Horsetail:
                        return 1.293939;
                    case VegetationType.Bilberry:
                        return 2.156197;
                    case VegetationType.Lingonberry:
                        return 1.48958;
                    case VegetationType.Crowberry:
                        return 1.265554;
                    case VegetationType.Shrub:
                        return 0.899272;
                    // LichenRich and Lichen also return the baseline 0, so they predict the same
                    // as HerbHigh.
                    case VegetationType.LichenRich:
                        return 0;
                    case VegetationType.Lichen:
                        return 0;
                    // Any enum value not listed above throws, including integers cast to
                    // VegetationType.
                    default:
                        throw new ArgumentOutOfRangeException("vegetationType",
                            "Unsupported VegetationType used. Have new vegetation types been added?");
                }
            }
            // The pine table lists the same set of vegetation types as the spruce table. Only the
            // offsets differ, for example Horsetail is positive for spruce but negative for pine.
            if (domSpecies == SpeciesGroupCode.Pine)
            {
                switch (vegetationType)
                {
                    case VegetationType.Unknown: //Fall through.
                    case VegetationType.HerbHigh:
                        return 0;
                    case VegetationType.HerbHighBilberry:
                        return 1.774384;
                    case VegetationType.HerbHighCowberry:
                        return 0.176064;
                    case VegetationType.HerbLow:
                        return 0.149473;
                    case VegetationType.HerbLowBilberry:
                        return 1.290381;
                    case VegetationType.HerbLowCowberry:
                        return 0.898266;
                    case VegetationType.NoVegetation:
                        return -1.419408;
                    case VegetationType.GrassBroad:
                        return 0.764586;
                    case VegetationType.GrassThin:
                        return 0.723186;
                    case VegetationType.SedgeHigh:
                        return 0.758342;
                    case VegetationType.SedgeLow:
                        return 0.392126;
                    case VegetationType.Horsetail:
                        return -1.285909;
                    case VegetationType.Bilberry:
                        return 1.644119;
                    case VegetationType.Lingonberry:
                        return 0.804939;
                    case VegetationType.Crowberry:
                        return 0.222912;
                    case VegetationType.Shrub:
                        return 0.961085;
                    case VegetationType.LichenRich:
                        return 0;
                    case VegetationType.Lichen:
                        return 0;
                    default:
                        throw new ArgumentOutOfRangeException("vegetationType",
                            "Unsupported VegetationType used. Have new vegetation types been added?");
                }
            }
            // Reached only for species other than pine and spruce.
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }

        /// <summary>
        /// Returns the coefficient for the site index.
        /// </summary>
        /// <param name="siteIndex">The siteIndex</param>
        /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double coeffSis(double siteIndex, SpeciesGroupCode domSpecies)
        {
            // Site index is split into 3-unit bands: the lower bound of each band is inclusive and
            // the upper bound exclusive. Each band gets a fixed offset rather than a slope. For
            // example, pine with site index 18 gets 0.469907, and site index 17.99 gets 0.277178.
            if (domSpecies == SpeciesGroupCode.Pine)
            {
                if (siteIndex < 15) //x<15
                    return 0;
                if (siteIndex < 18) //x[15,18>
                    return 0.277178;
                if (siteIndex < 21) //x[18,21>
                    return 0.469907;
                if (siteIndex < 24) //x[21,24>
                    return 0.596769;
                if (siteIndex < 27) //x[24,27>
                    return 0.535652;
                // Any pine site index of 27 or more lands here. So does NaN, because every
                // comparison above is false for it.
                return 0.459747; //x >=27
            }
            // Spruce has one more band, 27 to 30, than pine. Its top band, 30 or above, drops to
            // 0.376799, below every band except the lowest.
            if (domSpecies == SpeciesGroupCode.Spruce)
            {
                if (siteIndex < 15) //x<15
                    return 0;
                if (siteIndex < 18) //x[15,18>
                    return 0.419434;
                if (siteIndex < 21) //x[18,21>
                    return 0.582249;
                if (siteIndex < 24) //x[21,24>
                    return 0.639741;
                if (siteIndex < 27) //x[24,27>
                    return 0.710107;
                if (siteIndex < 30) //x[27,30>
                    return 0.785021;
                // Spruce site index of 30 or more, or NaN, ends here.
                return 0.376799; //x>=30
            }
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }

        /// <summary>
        /// Coefficient for the Soil moisture codes.
        /// </summary>
        /// <param name="soilMoistureType">The soil moisture type of current site.</param>
        /// <param name="domSpecies">The dominant species. Only Pine and Spruce supported</param>
        /// <returns></returns>
        private static double coeffSoilMoistureType(SoilMoistureType soilMoistureType, SpeciesGroupCode domSpecies)
        {
            // Pine ignores soil moisture completely and returns 0 for every value, even values
            // that the spruce switch would reject.
            if (domSpecies == SpeciesGroupCode.Pine)
                return 0;
            if (domSpecies == SpeciesGroupCode.Spruce)
                switch (soilMoistureType)
                {
                    case SoilMoistureType.Dry:
                        return 0;
                    case SoilMoistureType.Mesic:
                        return 0;
                    case SoilMoistureType.MesicMoist:
                        return -0.194992;
                    // Moist and Wet share one coefficient, so for spruce the model does not tell
                    // them apart.
                    case SoilMoistureType.Moist:
                        return -0.721635;
                    case SoilMoistureType.Wet:
                        return -0.721635;
                    // Unknown moisture is treated like Dry and Mesic, the zero baseline.
                    case SoilMoistureType.Unknown:
                        return 0;
                    default:
                        throw new ArgumentOutOfRangeException("soilMoistureType",
                            "Unsupported SoilMoistureType used. Have new soil moisture types been added?");
                }
            throw new ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
        }


        #endregion

        #region PublicMethods

        /// <summary>
        /// Calculates the bilberry cover.
        /// </summary>
        /// <param name="treatmentUnit">The current stand.</param>
        /// <param name="period">The current period.</param>
        /// <param name="before">if true use forest data before treatment, otherwise use after.</param>
        /// <returns></returns>
        public static double CalculateBlueberryCover(TreatmentUnit treatmentUnit, int period, bool before)
        {
            // Holds 0 so that each early exit below returns a cover of 0 percent.
            double shrubPercentBlueBerry = 0.0;
            // The before flag picks the forest data from before or after the period's treatment.
            // Site data comes from the treatment unit and is the same in both cases.
            ForestData data = before ? treatmentUnit.GetBefore(period) : treatmentUnit.GetAfter(period);


            // The dominant species decides which coefficient set every helper returns.
            SpeciesGroupCode domSpecies = data.DominantSpecies;

            //If dominant species is not a spruce or pine
            if ((domSpecies != SpeciesGroupCode.Pine) && (domSpecies != SpeciesGroupCode.Spruce))
                return shrubPercentBlueBerry;

            //Initializating values: temperaturesum, vegetationtype, soilmoisttype
            double temperSum = treatmentUnit.SiteData.TemperatureSum;
            // The square is scaled down by 1000. A temperature sum of 1200 gives 1,440,000/1000 =
            // 1440.
            double tempSumSquared = temperSum * temperSum / 1000.0;
            VegetationType vegetationType = treatmentUnit.SiteData.VegetationTypeCode;
            SoilMoistureType soilMoistureType = treatmentUnit.SiteData.SoilMoistCode;

            // Site index comes from the forest data of the chosen before/after state, not from
            // SiteData.
            double siteIndex = data.SiteIndex;

            double basalArea = data.BasalArea;
            // The square is scaled by 100, so a basal area of 20 gives 4. The coefficients in
            // coeffBasalAreaTransformed assume this scaling.
            double basalAreaSquared = basalArea * basalArea / 100.0;

            double standAge = data.StandAge;
            // A stand age of 60 gives 3600/100 = 36.
            double standAgeSquared = standAge * standAge / 100.0;
            // double.Epsilon is the smallest positive double, so this test catches zero or
            // negative basal area or stand age and returns 0 percent.
            if (basalArea < double.Epsilon || standAge < double.Epsilon)
                return shrubPercentBlueBerry;


            // Asks the treatment history for years since the last thinning or selection before
            // this period. The planting and regeneration types are passed as a second argument,
            // and the method may return null.
            double? yearsSinceThinning = treatmentUnit.Treatments.GetYearsSinceLastTreatment(
                TreatmentType.Thinning | TreatmentType.Selection,
                TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing |
                TreatmentType.ExtensiveRegeneration, period);
            double coeffYearsSinceThinning;

            // The thinning effect applies only when a value exists and is 10 years or less. A
            // value of exactly 10 counts, 10.5 does not, and null gives 0.
            if (yearsSinceThinning.HasValue && !(yearsSinceThinning > 10))
                coeffYearsSinceThinning = coeffThinningInThePast(domSpecies);
            else
                coeffYearsSinceThinning = 0;


            //All the coefficent calculations
            double prob = modelIntercept(domSpecies)
                          + coeffTemperatureSum(domSpecies)*temperSum
                          + coeffTemperatureSumTransformed(domSpecies)*tempSumSquared
                          + coeffVegetationType(vegetationType, domSpecies)
                          + coeffSoilMoistureType(soilMoistureType, domSpecies)
                          + coeffStandAge(domSpecies)*standAge
                          + coeffStandAgeTransformed(domSpecies)*standAgeSquared
                          + coeffBasalArea(domSpecies)*basalArea
                          + coeffBasalAreaTransformed(domSpecies)*basalAreaSquared
                          + coeffSis(siteIndex, domSpecies)
                          + coeffYearsSinceThinning
                          + modelCorrectionTerm(domSpecies);


            // This is a logistic transform scaled to percent, so the result stays strictly between
            // 0 and 100. For example, prob = 0 gives 50 and prob = -2 gives about 11.9.
            shrubPercentBlueBerry = 100/(1 + Math.Exp(-prob));

            return shrubPercentBlueBerry;
        }

        #endregion
    }
}
