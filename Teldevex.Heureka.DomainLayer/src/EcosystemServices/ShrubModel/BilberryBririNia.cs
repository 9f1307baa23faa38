/*
 * Predicts bilberry cover as a percentage between 0 and 100 for the stand of a treatment unit in
 * one period, with separate coefficient sets for Pine and Spruce dominated stands.
 * CalculateBlueberryCover reads the period's forest data (before or after treatment), the unit's
 * site data and its treatment history. It adds up an intercept, linear terms and scaled squared
 * terms, lookups by vegetation type, soil moisture and site index class, a recent thinning term
 * and a correction term. It then maps that sum through a logistic curve. The private lookups
 * switch on dominant species, and the public method returns zero for stands that are neither Pine
 * nor Spruce before calling any of them.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.EcosystemServices.ShrubModel
{
    /// <summary>
    /// Prediction model calculating Bilberry cover
    /// </summary>
    public static class BilberryBririNia
    {
        #region Model parameter constants

        /// <summary>
        /// Intercept for Spruce
        /// </summary>
        private const double _modelInterceptSpruce = -3.903858;

        /// <summary>
        /// Intercept for Pine
        /// </summary>
        private const double _modelInterceptPine = -3.280995;

        /// <summary>
        /// Correction term for Spruce
        /// </summary>
        private const double _modelCorrectionTermSpruce = 0.1417210045897;

        /// <summary>
        /// Correction term for Pine
        /// </summary>
        private const double _modelCorrectionTermPine = 0.08536936823992346;

        #endregion

        #region Model parameters

        /// <summary>
        /// Coeff for thinning happened in the past
        /// </summary>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double coeffThinningInThePast(SpeciesGroupCode domSpecies)
        {
            // Only Pine and Spruce have a value here. Because CalculateBlueberryCover returns
            // early for every other dominant species, this method's default branch is not reached
            // from it.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return -0.126514;
                case SpeciesGroupCode.Spruce:
                    return -0.347907;
                default:
                    throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        /// <summary>
        /// Coeff for basal area
        /// </summary>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double coeffBasalArea(SpeciesGroupCode domSpecies)
        {
            // The linear basal area coefficient works together with coeffBasalAreaTransformed,
            // which multiplies basal area squared over 100. With a positive linear coefficient and
            // a negative squared one, the contribution rises and then falls. For Pine at basal
            // area 20, the sum is 0.027498*20 - 0.058707*4 = 0.315; the peak falls near
            // 2.7498/0.117414, which is about 23.4.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return 0.027498;
                case SpeciesGroupCode.Spruce:
                    return 0.023883;
                default:
                    throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        /// <summary>
        /// Coeff for basal area transformed
        /// </summary>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double coeffBasalAreaTransformed(SpeciesGroupCode domSpecies)
        {
            // The value returned here multiplies basalArea2, that is basal area squared divided by
            // 100, and not the raw basal area.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return -0.058707;
                case SpeciesGroupCode.Spruce:
                    return -0.090987;
                default:
                    throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        /// <summary>
        /// Coeff for stand age
        /// </summary>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double coeffStandAge(SpeciesGroupCode domSpecies)
        {
            // Paired with coeffStandAgeTransformed, which multiplies mean age squared over 100.
            // For Spruce at mean age 80, the sum is 0.013928*80 - 0.004546*64 = 1.114 - 0.291 =
            // 0.823.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return 0.009922;
                case SpeciesGroupCode.Spruce:
                    return 0.013928;
                default:
                    throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        /// <summary>
        /// Coeff for age transformed
        /// </summary>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double coeffStandAgeTransformed(SpeciesGroupCode domSpecies)
        {
            // A negative value on the squared age term makes the age contribution reach a maximum
            // and then fall. For Spruce that happens near age 1.3928/0.009092, which is about 153.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return -0.00404;
                case SpeciesGroupCode.Spruce:
                    return -0.004546;
                default:
                    throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        /// <summary>
        /// Coeff for temp sum
        /// </summary>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double coeffTemperatureSum(SpeciesGroupCode domSpecies)
        {
            // For Pine only the linear temperature sum term is active, because the squared term's
            // coefficient is zero; for Spruce it is the other way round.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return -0.000768;
                case SpeciesGroupCode.Spruce:
                    return 0.0;
                default:
                    throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        /// <summary>
        /// Coeff for temp sum transformed
        /// </summary>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double coeffTemperatureSumTransformed(SpeciesGroupCode domSpecies)
        {
            // This value multiplies temperatureSum2, the temperature sum squared divided by 1000.
            // Pine returns 0.0, so that term drops out for Pine.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return 0.0;
                case SpeciesGroupCode.Spruce:
                    return -0.000825;
                default:
                    throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        /// <summary>
        /// Coeff for model correction term
        /// </summary>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double modelCorrectionTerm(SpeciesGroupCode domSpecies)
        {
            // The correction term is added to the linear predictor as is, just before the logistic
            // transform. It is not multiplied by any stand variable.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return _modelCorrectionTermPine;
                case SpeciesGroupCode.Spruce:
                    return _modelCorrectionTermSpruce;
                default:
                    throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        /// <summary>
        /// Coeff for model intercept
        /// </summary>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double modelIntercept(SpeciesGroupCode domSpecies)
        {
            // The intercept is the base of the linear predictor. Every other term is added to it.
            switch (domSpecies)
            {
                case SpeciesGroupCode.Pine:
                    return _modelInterceptPine;
                case SpeciesGroupCode.Spruce:
                    return _modelInterceptSpruce;
                default:
                    throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        /// <summary>
        /// Coeff for vegetation type
        /// </summary>
        /// <param name="vegetationType">The site vegetation type</param>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double coeffVegetationType(VegetationType vegetationType, SpeciesGroupCode domSpecies)
        {
            // Unknown, HerbHigh, LichenRich and Lichen return 0.0 in both species branches, so
            // they all share the baseline level. Any other enum value throws
            // ArgumentOutOfRangeException. The public method does not screen vegetation types, so
            // this exception can reach its caller. A new VegetationType needs a case in both
            // branches here, and also in CowberryBririNia.coeffVegetationType.
            if (domSpecies == SpeciesGroupCode.Spruce)
            {
                switch (vegetationType)
                {
                    case VegetationType.Unknown:
                        return 0.0;
                    case VegetationType.HerbHigh:
                        return 0.0;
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
                        return 1.110030;
                    case VegetationType.SedgeHigh:
                        return 1.108045;
                    case VegetationType.SedgeLow:
                        return 0.847527;
                    case VegetationType.Horsetail:
                        return 1.293939;
                    case VegetationType.Bilberry:
                        return 2.156197;
                    case VegetationType.Lingonberry:
                        return 1.489580;
                    case VegetationType.Crowberry:
                        return 1.265554;
                    case VegetationType.Shrub:
                        return 0.899272;
                    case VegetationType.LichenRich:
                        return 0.0;
                    case VegetationType.Lichen:
                        return 0.0;
                    default:
                        throw new System.ArgumentOutOfRangeException("vegetationType", "Unsupported VegetationType used. Have new vegetation types been added?");
                }
            }
            else if (domSpecies == SpeciesGroupCode.Pine)
            {
                // The Pine branch lists the same vegetation types as the Spruce branch, with its
                // own values. For example, Horsetail is positive for Spruce but negative for Pine.
                switch (vegetationType)
                {
                    case VegetationType.Unknown:
                        return 0.0;
                    case VegetationType.HerbHigh:
                        return 0.0;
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
                        return 0.0;
                    case VegetationType.Lichen:
                        return 0.0;
                    default:
                        throw new System.ArgumentOutOfRangeException("vegetationType", "Unsupported VegetationType used. Have new vegetation types been added?");
                }
            }
            else
            {
                // Reached only for a species other than Pine or Spruce. The public method filters
                // those stands out first.
                throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        /// <summary>
        /// Coeff for site index
        /// </summary>
        /// <param name="siteIndex">The site index</param>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double coeffSis(double siteIndex, SpeciesGroupCode domSpecies)
        {
            // Site index is grouped into classes whose lower bounds are inclusive, tested in
            // rising order. For example, 18 for Pine fails the "< 15" and "< 18" tests and returns
            // 0.469907. A NaN site index fails every comparison and gets the top class value.
            if (domSpecies == SpeciesGroupCode.Pine)
            {
                if (siteIndex < 15)
                    return 0.0;
                if (siteIndex < 18)
                    return 0.277178;
                if (siteIndex < 21)
                    return 0.469907;
                if (siteIndex < 24)
                    return 0.596769;
                if (siteIndex < 27)
                    return 0.535652;

                // Pine has no separate class at 30, so the value here covers every site index from
                // 27 upward.
                return 0.459747; // >= 27
            }
            // Spruce has one more class than Pine: 27 up to 30 has its own value, and only 30 and
            // above reaches the final return.
            if (domSpecies == SpeciesGroupCode.Spruce)
            {
                // < 15
                if (siteIndex < 15)
                    return 0.0;
                if (siteIndex < 18)
                    return 0.419434;
                if (siteIndex < 21)
                    return 0.582249;
                if (siteIndex < 24)
                    return 0.639741;
                if (siteIndex < 27)
                    return 0.710107;
                if (siteIndex < 30)
                    return 0.785021;

                // This is the top Spruce class, 30 and above. Its value is lower than that of the
                // 27 to 30 class, so the site index effect does not rise steadily.
                return 0.376799; ;
            }
            else
            {
                // The message matches the one used by the other lookups. Only Pine and Spruce pass
                // the species checks above.
                throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        /// <summary>
        /// Coeff for soil moisture type
        /// </summary>
        /// <param name="soilMoistureType">The soil moisture type</param>
        /// <param name="domSpecies">The dominant tree species</param>
        /// <returns>corresponding coeff value</returns>
        private static double coeffSoilMoistureType(SoilMoistureType soilMoistureType, SpeciesGroupCode domSpecies)
        {
            // Soil moisture affects only Spruce stands. Moist and Wet share one value, and Dry,
            // Mesic and Unknown all return 0.0.
            if (domSpecies == SpeciesGroupCode.Spruce)
            {
                switch (soilMoistureType)
                {
                    case SoilMoistureType.Dry:
                        return 0.0;
                    case SoilMoistureType.Mesic:
                        return 0.0;
                    case SoilMoistureType.MesicMoist:
                        return -0.194992;
                    case SoilMoistureType.Moist:
                        return -0.721635;
                    case SoilMoistureType.Wet:
                        return -0.721635;
                    case SoilMoistureType.Unknown:
                        return 0.0;
                    default:
                        throw new System.ArgumentOutOfRangeException("soilMoistureType", "Unsupported SoilMoistureType used. Have new soil moisture types been added?");
                }
            }
            else if (domSpecies == SpeciesGroupCode.Pine)
            {
                // For Pine the soil moisture type is never inspected, so even an unlisted
                // SoilMoistureType value gives 0.0 here and does not throw.
                return 0.0;
            }
            else
            {
                throw new System.ArgumentException("Wrong dominant species used. Only Pine and Spruce are supported", "domSpecies");
            }
        }

        #endregion

        /// <summary>
        /// Main blueberry cover calculation performed for both Spruce and Pine
        /// </summary>
        /// <param name="treatmentUnit">Stand information</param>
        /// <param name="period">The period to get measurements</param>
        /// <param name="before">True: Get Before measurements. False: Get After measurements</param>     
        /// <returns>Blueberry cover</returns>
        public static double CalculateBlueberryCover(TreatmentUnit treatmentUnit, int period, bool before)
        {
            // This value stays 0.0 and is returned as is by both early exits below.
            var blueberryCover = 0.0;

            // We currently only estimate blueberry cover for Pine and Spruce stands. So we return zero
            // for all other stands

            ForestData data = before ? treatmentUnit.GetBefore(period) : treatmentUnit.GetAfter(period);

            // The dominant species comes from the forest data of the chosen period and
            // before/after state. The same unit can therefore switch between modelled and
            // unmodelled across periods.
            var domSpecies = data.DominantSpecies;
            // Returning here, before any lookup, keeps the species-based ArgumentExceptions in the
            // private lookups from being thrown through this method.
            if(!(domSpecies == SpeciesGroupCode.Pine || domSpecies == SpeciesGroupCode.Spruce))
            {
                return blueberryCover;
            }

            // Determine model parameters from treatment unit
            double temperatureSum = treatmentUnit.SiteData.TemperatureSum;
            // The temperature sum is squared and divided by 1000. For example, 1200 gives
            // 1,440,000 / 1000 = 1440. The Spruce coefficient applies to this scaled value.
            double temperatureSum2 = temperatureSum * temperatureSum / 1000;

            // The vegetation type, soil moisture and site index come from the unit's site data, so
            // they are the same for every period and for both before and after states.
            VegetationType vegetationType = treatmentUnit.SiteData.VegetationTypeCode;
            SoilMoistureType soilMoistureType = treatmentUnit.SiteData.SoilMoistCode;
            double siteIndex = treatmentUnit.SiteData.SiteIndex;
            
            // Basal area and mean age come from the period's ForestData, so a treatment that
            // changes them changes the prediction between the before and after states.
            double basalArea = data.BasalArea;            
            // Basal area squared divided by 100. For example, 25 gives 6.25.
            double basalArea2 = basalArea * basalArea / 100;

            double meanAge = data.MeanAgeTotal;
            // Mean age squared divided by 100. For example, 60 gives 36.
            double meanAge2 = meanAge * meanAge / 100;

            // If basal area and age is zero we return zero
            if (basalArea < Double.Epsilon || meanAge < Double.Epsilon)
            {
                // This exit is taken when either basal area or mean age is below Double.Epsilon,
                // which includes zero and negative values. The result is then 0 and not a logistic
                // value.
                return blueberryCover;
            }

            // Thinning within the last 10 years
            double coeffThinningInPastSum = treatmentUnit.Treatments.GetYearsSinceLastTreatment(
                TreatmentType.Thinning | TreatmentType.Selection,
                TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration, period)
                is double yearsSinceThinning && !(yearsSinceThinning > 10) ? coeffThinningInThePast(data.DominantSpecies) : 0;

            // Calculate final blueberry cover
            double modelSum = modelIntercept(data.DominantSpecies) +
                coeffTemperatureSum(data.DominantSpecies) * temperatureSum +
                coeffTemperatureSumTransformed(data.DominantSpecies) * temperatureSum2 +
                coeffVegetationType(vegetationType, data.DominantSpecies) +
                coeffSoilMoistureType(soilMoistureType, data.DominantSpecies) +
                coeffStandAge(data.DominantSpecies) * meanAge +
                coeffStandAgeTransformed(data.DominantSpecies) * meanAge2 +
                coeffBasalArea(data.DominantSpecies) * basalArea +
                coeffBasalAreaTransformed(data.DominantSpecies) * basalArea2 +
                coeffSis(siteIndex, data.DominantSpecies) +
                coeffThinningInPastSum + modelCorrectionTerm(data.DominantSpecies);

            // The logistic transform keeps a finite modelSum strictly between 0 and 100. A sum of
            // 0 gives 50, and a sum of -2 gives 100 / (1 + 7.389), about 11.9. Before this step,
            // the thinning term holds the species coefficient when the years since the last
            // thinning or selection come back as a double of at most 10. When no double comes
            // back, that term is zero.
            blueberryCover = 100 / (1 + System.Math.Exp(-modelSum));

            // A zero here means the stand was either not Pine or Spruce dominated, or had
            // negligible basal area or mean age. The logistic path itself cannot return exactly
            // zero for a finite sum.
            return blueberryCover;
        }
    }
}
