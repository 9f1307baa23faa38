/*
 * Gathers forest calculations behind static methods that mostly delegate to other classes. Three
 * are computed here: the age at breast height is found by bisection against a dominant-height
 * development function, the diameter limit for overstorey trees is a linear rule, and a minimum
 * tree age at breast height is derived from height, diameter and age to breast height.
 */
using System;
using System.Linq;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Math = System.Math;

// ReSharper disable once CheckNamespace
namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public class CommonForestModelCalculator
    {
        /// <summary>
        /// The private constructor prevents instances, so only the static members can be used.
        /// </summary>
        private CommonForestModelCalculator() { }

        public static double BasalAreaToDiameter(double basalArea)
        {
            return BasalAreaConverter.BasalAreaToDiameter(basalArea);
        }

        public static double DiameterToBasalArea(double diameter)
        {
            return BasalAreaConverter.DiameterToBasalArea(diameter);
        }


        public static double DominantHeightFromTreeHeights(TreatmentUnit treatmentUnit)
        {
            return DominantHeight.CalculateDominantHeight(treatmentUnit);
        }

        public static double DominantHeightFromTreeHeights(SpeciesGroupCode? domSpecies, ForestData forestData, PredictionUnitCollection predictionUnits, bool before, int period)
        {
            return DominantHeight.CalculateDominantHeight(domSpecies, forestData, predictionUnits, before, period, null);
        }


        public static double? DominantHeightFromHgv(ForestData forestData)
        {
            return DominantHeight.CalculateDominantHeightFromHgv(forestData);
        }

        public static double? DominantHeightFromHgv(SpeciesGroupCode dominantSpecies, double hgv, double basalAreaHa, double stemsHa, double propSpruce)
        {
            return DominantHeight.CalculateDominantHeightFromHgv(dominantSpecies, hgv, basalAreaHa, stemsHa, propSpruce);
        }


        public static int DominantHeightToTotalAge(PredictionUnit p, SpeciesGroupCode species, double domHeight)
        {
            return DominantHeight.DominantHeightToTotalAge(p, species, domHeight);
        }

        public static SpeciesGroupCode DominantSpecies(ForestData forestData, int coniferCriteria)
        {
            return CommonForestModels.DominantSpecies.GetDominantSpecies(forestData, coniferCriteria);
        }

  
        public static double? CalculateSIHFromStandRegisterData(SpeciesGroupCode dominantSpecies, double? hgv, double? meanAge, double? basalAreaHa, double? stemsHa, double propSpruce)
        {
            return SiteIndexH100.CalculateSIHFromStandData(dominantSpecies, hgv, meanAge, basalAreaHa, stemsHa, propSpruce, null);
        }


        /// <summary>
        /// Bisects x between 2 and an upper bound (100, or 50 for birch) until the modelled height
        /// is within 0.01 of the scaled target or the interval is narrower than 1e-6, then returns
        /// the last midpoint. A target below double.Epsilon returns 0 without searching.
        /// </summary>
        public static double TreeAgeAtBreastHeight(float h100m, SpeciesGroupCode speciesGroup)
        {
            if (h100m < double.Epsilon)
            {
                return 0;
            }
            // The input is multiplied by 10 before being compared with the output of
            // MeanHeightDevelopmentDominantTrees.
            double h100M = 10 * h100m;

            double minA = 100.0;

            if (speciesGroup == SpeciesGroupCode.Birch)
            {
                minA = 50.0;
            }

            double er = 0.01;
            double a = 2.0;
            double b = minA;
            double x = 0.0;
            bool p = false;
            while (!p)
            {
                x = 0.5 * (a + b);
                // The candidate x is passed together with minA - x. The bound updates below assume
                // that the modelled height falls as x rises: a predicted height below the target
                // moves the upper bound down.
                double h100M2 = TreeHeightErikssonElving.MeanHeightDevelopmentDominantTrees(speciesGroup, x, 13.0, minA - x);
                double xx = h100M - h100M2;
                // This check comes before the bound update, so once the interval is tiny the loop
                // still finishes the current step and returns that midpoint.
                if (b - a < 0.000001)
                    p = true;
                if (xx > er)
                {
                    b = x;
                }
                else if (xx < -er)
                {
                    a = x;
                }
                else
                {
                    p = true;
                }
            }
            return x;
        }

        public static double DiameterLimitOverstoreyTrees(double dominantMean)
        {
            // A dominant mean of 20 gives 1.8 * 28 = 50.4.
            return 1.8 * (dominantMean + 8);
        }

        public static double DiameterLimitOverstoreyTrees(double meanAgeTotal, double fieldEstimatedBasalArea, double siteIndex)
        {
            return DiameterLimitOverstoreyTrees(CommonForestModels.MeanDiameterDominantTrees.Calculate(meanAgeTotal, fieldEstimatedBasalArea, siteIndex));
        }

        public static double MeanDiameterDominantTrees(double meanAgeTotal, double fieldEstimatedBasalArea, double siteIndex)
        {
            return CommonForestModels.MeanDiameterDominantTrees.Calculate(meanAgeTotal, fieldEstimatedBasalArea, siteIndex);
        }

        public static PartOfSweden ConvertRegionToPartOfSweden(RegionCode2009 region)
        {
            return RegionConverter.ConvertRegionToPartOfSweden(region);
        }

        /// <summary>
        /// Minimum tree age at breast height given diameter, height and age to breast height.
        /// </summary>
        public static float MinimumTreeAgeBh(float treeAgeBh, float dbh, float height, float ageToBh)
        {
            float minAge;
            // For heights in (0, 12] the result comes from height and ageToBh alone, with
            // treeAgeBh ignored: height 6 and ageToBh 8 give 8*(0.5-1) = -4. A height of 0 or
            // less, or above 12, takes the diameter branch.
            if (height > 0 && height <= 12.0)
            {
                minAge = ageToBh * (height / 12.0f - 1.0f);
            }
            else
            {
                //Tree's that are larger than 12 m height use this formula as long as they have a bhd
                if (dbh > 0)
                {
                    // The minimum is raised to the diameter rule when that is larger: dbh 20 and
                    // treeAgeBh 10 give max(10, 15.5) = 15.5.
                    minAge = Math.Max(treeAgeBh, 1.5f + 0.7f * dbh);
                }
                else
                {
                    minAge = treeAgeBh;
                }
            }
            return minAge;
        }
    }
}
