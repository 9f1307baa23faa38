using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.EcosystemServices.ShrubModel
{
    /// <summary>
    /// Prediction model calculating Cowberry cover
    /// </summary>
    public static class CowberryBririNia
    {
        #region Model parameter constants

        /// <summary>
        /// Model intercept/constant
        /// </summary>        
        private const double ModelIntercept = -8.917665;

        /// <summary>
        /// Model correction term
        /// </summary>
        private const double ModelCorrectionTerm = 0.099743381267725;

        /// <summary>
        /// Coefficient for thinning(10 years ago)
        /// </summary>
        private const double CoeffThinningIn10Years = -0.263564;

        /// <summary>
        /// Coefficient for clearcut(10 years ago)
        /// </summary>
        private const double CoeffClearcutIn10Years = -0.32068;

        /// <summary>
        /// Coefficient for temp sum
        /// </summary>
        private const double CoeffTemperatureSum = 0.004599;

        /// <summary>
        /// Coefficient for temp sum transformed
        /// </summary>
        private const double CoeffTemperatureSumTransformed = -0.002543;

        /// <summary>
        /// Coefficient for basal area pine(%) transformed.
        /// </summary>
        private const double CoeffBasalAreaPineTransformed = 0.065888;

        /// <summary>
        /// Coefficient for basal area, total
        /// </summary>
        private const double CoeffBasalAreaTotal = 0.023091;

        /// <summary>
        /// Coefficient for basal area, total, transformed
        /// </summary>
        private const double CoeffBasalAreaTotalTransformed = -0.111901;

        /// <summary>
        /// Coefficient for stand age
        /// </summary>
        private const double CoeffStandAge = 0.002094;

        /// <summary>
        /// Coefficient for site index
        /// </summary>
        private const double CoeffSis = 0.309281;

        /// <summary>
        /// Coefficient for site index(transformed)
        /// </summary>
        private const double CoeffSisTransformed = -0.007751;

       #endregion

        #region Model parameters

        /// <summary>
        /// Get coefficient for vegetation type
        /// </summary>
        /// <param name="vegetationType">Vegetation type</param>
        /// <returns>Corresponding vegetation type coefficient</returns>
        private static double coeffVegetationType(VegetationType vegetationType)
        {
            // Vegetation types without a case here throw ArgumentOutOfRangeException. New enum
            // values must be added to this table and to both bilberry tables.
            switch (vegetationType)
            {
                case VegetationType.Unknown:
                    return 0.0;
                case VegetationType.HerbHigh:
                    return 0.0;
                case VegetationType.HerbHighBilberry:
                    return 1.136239;
                case VegetationType.HerbHighCowberry:
                    return 2.469485;
                case VegetationType.HerbLow:
                    return 0.397848;
                case VegetationType.HerbLowBilberry:
                    return 1.196825;
                case VegetationType.HerbLowCowberry:
                    return 1.935214;
                case VegetationType.NoVegetation:
                    return -1.357505;
                case VegetationType.GrassBroad:
                    return 0.870853;
                case VegetationType.GrassThin:
                    return 0.997003;
                case VegetationType.SedgeHigh:
                    return 0.849995;
                case VegetationType.SedgeLow:
                    return 0.767400;
                case VegetationType.Horsetail:
                    return 1.486617;
                case VegetationType.Bilberry:
                    return 1.507087;
                case VegetationType.Lingonberry:
                    return 1.881220;
                case VegetationType.Crowberry:
                    return 1.271369;
                case VegetationType.Shrub:
                    return 1.220664;
                case VegetationType.LichenRich:
                    return 0.0;
                case VegetationType.Lichen:
                    return 0.0;
                default:
                    throw new System.ArgumentOutOfRangeException("vegetationType", "Unsupported VegetationType used. Have new vegetation types been added?");
            }
        }
        #endregion

        /// <summary>
        /// Main Cowberry cover calculation method
        /// </summary>
        /// <param name="treatmentUnit">Stand information</param>
        /// <param name="period">The period to get measurements</param>
        /// <param name="before">True: Get Before measurements. False: Get After measurements</param>        
        /// <returns>The Cowberry cover</returns>
        public static double CalculateCowBerryCover(TreatmentUnit treatmentUnit, int period, bool before)
        {
            // Returned as 0 when basal area or mean age is zero. Unlike bilberry, there is no
            // species restriction, so every stand goes through the model.
            var CowBerryCover = 0.0;

            // Determine model parameters from treatment unit
            double siteIndex = treatmentUnit.SiteData.SiteIndex;
            // Left unscaled, unlike the other squared terms, so CoeffSisTransformed applies to the
            // raw square. For example, a site index of 20 gives 400 and adds 0.309281*20 -
            // 0.007751*400 ≈ 3.08.
            double siteIndex2 = siteIndex * siteIndex;

            ForestData data = before ? treatmentUnit.GetBefore(period) : treatmentUnit.GetAfter(period);
            double basalArea = data.BasalArea;
            double basalArea2 = basalArea * basalArea / 100.0;

            // This indexer is read for every stand, before the zero check, so SpeciesBasalArea
            // must contain a Pine entry even for stands with no pine.
            double BAPine = data.SpeciesBasalArea[SpeciesGroupCode.Pine];
            // Scaled by 100, e.g. 10 m² of pine gives 1. Only this squared pine term enters the
            // model, with no linear pine term.
            double BAPine2 = BAPine * BAPine / 100.0;

            double meanAge = data.MeanAgeTotal;

            // Check if we should make the calculation
            if (basalArea < Double.Epsilon || meanAge < Double.Epsilon)
            {
                return CowBerryCover;
            }

            VegetationType vegetationType = treatmentUnit.SiteData.VegetationTypeCode;
            double temperatureSum = treatmentUnit.SiteData.TemperatureSum;
            // Scaled by 1000 like the bilberry model. The positive linear and negative squared
            // coefficients make cover peak at a moderate temperature sum.
            double temperatureSum2 = temperatureSum * temperatureSum / 1000;

            // Thinning within the last 10 years
            double coeffThinningSum = treatmentUnit.Treatments.GetYearsSinceLastTreatment(
                TreatmentType.Thinning | TreatmentType.Selection,
                TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration, period)
                is double yearsSinceThinning && !(yearsSinceThinning > 10) ? CoeffThinningIn10Years : 0;

            // Clearcutting calculation
            double coeffClearcutSum = treatmentUnit.Treatments.GetYearsSinceLastTreatment(
                TreatmentType.FinalFelling,
                TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration, period)
                is double yearsSinceClearcut && !(yearsSinceClearcut > 10) ? CoeffClearcutIn10Years : 0;

            // Calculate final Cowberry cover
            double modelSum =
                ModelIntercept +
                CoeffTemperatureSum * temperatureSum +
                CoeffTemperatureSumTransformed * temperatureSum2 +
                coeffVegetationType(vegetationType) +
                CoeffBasalAreaPineTransformed * BAPine2 +
                CoeffStandAge * meanAge +
                CoeffBasalAreaTotal * basalArea +
                CoeffBasalAreaTotalTransformed * basalArea2 +
                CoeffSis * siteIndex +
                CoeffSisTransformed * siteIndex2 +
                coeffClearcutSum +
                coeffThinningSum +
                ModelCorrectionTerm;

            // Logistic transform to a percentage, strictly between 0 and 100. The thinning and
            // clear-cut terms each lower it only when the last such treatment is at most 10 years
            // back.
            CowBerryCover = 100 / (1 + System.Math.Exp(-modelSum));

            return CowBerryCover;
        }
    }
}
