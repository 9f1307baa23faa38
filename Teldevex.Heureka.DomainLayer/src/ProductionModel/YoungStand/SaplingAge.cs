/*
 * Estimates the breast-height age of a prediction unit's saplings and writes it to each sapling's
 * CalculationAgeBH and AgeBH. Both public entry points lead into one private routine: one passes
 * every sapling of the unit, the other a single tree whose age is always computed from the
 * functions. The routine derives shared inputs once from all saplings of the unit: mean height,
 * breeding effect, and the pine, spruce and contorta site indexes. Then, for each sapling, it
 * takes either the stored initial age or a regression chosen by species group. Saplings below
 * height 12 get -1, and NaN results or results above 200 raise a warning but are still stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;


namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
    internal static class SaplingAge
    {
        public static void AssignSaplingAge(
            PredictionUnit p, 
            InitialSource initialSource = InitialSource.UseFunction, 
            BreedingEffectCalculator breedingEffectCalculator = null,
            IAgeToBreastHeight ageToBH = null)
        {
            // Passes the unit's own sapling collection as the target list, so the shared inputs
            // and the targets are the same set.
            assignSaplingAge(p, p.Trees.SaplingsOnly, initialSource, breedingEffectCalculator, ageToBH);
        }

        public static void AssignSaplingAge(
            PredictionUnit p,
            Tree sapling,
            BreedingEffectCalculator breedingEffectCalculator = null,
            IAgeToBreastHeight ageToBH = null)
        {
            // The age is always computed from the functions and never read from the database. The
            // mean height includes this sapling only if it is already in the unit's tree
            // collection. If the unit has no saplings, it only gets CalculationAgeBH 0.5.
            assignSaplingAge(
                p, 
                new[] { sapling }, 
                InitialSource.UseFunction,
                breedingEffectCalculator, 
                ageToBH);
        }

        /// <summary>
        /// Assigning sapling age must be performed after tree data is aggregated, i.e. the PredictionUnit.Trees must be ok
        /// </summary>
        private static void assignSaplingAge(
            PredictionUnit p, 
            IList<Tree> saplingsToAssignAgeTo, 
            InitialSource initialAgeSource = InitialSource.UseFunction,
            BreedingEffectCalculator breedingEffectCalculator = null,
            IAgeToBreastHeight ageToBH = null)
        {
            // The full sapling set of the unit, not the target list, feeds the mean height, so one
            // sapling's age depends on the others in the unit.
            TreeCollection.InnerTreeCollection saplings = p.Trees.SaplingsOnly;
            if (saplings.Count > 0)
            {
                SaplingHeightAuxilliaryVariables hav = new SaplingHeightAuxilliaryVariables(saplings, true);
                // Mean height is multiplied by ten and floored at 5. The floor keeps the (height -
                // meanHeight) / meanHeight term of the pine and spruce function away from division
                // by zero.
                double meanHeight = Math.Max(hav.MeanHeight * 10, 5);
                // This is null when no calculator is given, which turns the breeding branch off
                // for every sapling.
                double? breedingEffect = breedingEffectCalculator?.GetBreedingEffect(p);

                double siteIndexPine = p.Before.SiteIndexPine;
                double siteIndexSpruce = p.Before.SiteIndexSpruce;
                // Contorta has no site index of its own and uses the pine value plus 3, so pine 24
                // gives 27.
                double siteIndexContorta = siteIndexPine + 3;

                foreach (var sapling in saplingsToAssignAgeTo)
                {
                    float age;
                    // The stored initial age is used only when it exists and the caller asked for
                    // FromDatabase; otherwise the regression path runs.
                    if (!sapling.IsInitialAgeNull() && initialAgeSource == InitialSource.FromDatabase)
                    {
                        // Stored ages are also replaced by -1 below height 12, the same as on the
                        // function path.
                        if (sapling.Height < 12)
                        {
                            age = -1;
                        }
                        else
                        {
                            age = sapling.InitialAge;
                        }
                    }
                    else
                    {
                        double siteIndex;
                        double[] coeff;
                        // Larch shares the pine site index and coefficients. Contorta uses the
                        // pine coefficients with its own site index, and every other species falls
                        // back to the pine site index.
                        switch (sapling.SpeciesGroup)
                        {
                            case SpeciesGroupCode.Pine:
                            case SpeciesGroupCode.Larch:
                                siteIndex = siteIndexPine;
                                coeff = pineCoeff;
                                break;
                            case SpeciesGroupCode.Contorta:
                                siteIndex = siteIndexContorta;
                                coeff = pineCoeff;
                                break;
                            case SpeciesGroupCode.Spruce:
                                siteIndex = siteIndexSpruce;
                                coeff = spruceCoeff;
                                break;
                            default:
                                siteIndex = siteIndexPine;
                                coeff = otherCoeff;
                                break;
                        }


                        // Only breeded saplings with a positive effect are changed. Their species
                        // coefficients stay the same and only the site index is replaced. AgeToBH
                        // is set only here, and only when a converter is given.
                        if (sapling.Breeded && breedingEffect.HasValue && breedingEffect > 0)
                        {
                            // Breeded saplings are still assigned coefficients for old approach (i.e. group, pine spruce or other used above), 
                            // until the theory of this has been tested or elaborated.
                            siteIndex = BreedingEffectCalculator.AdjustSiteIndex(
                                sapling.SpeciesGroup,
                                siteIndex, 
                                p.SiteData.County, 
                                breedingEffect.Value);

                            if (ageToBH != null)
                            {
                                sapling.AgeToBH = (float)ageToBH.GetYears(siteIndex, sapling.SpeciesGroup);
                            }
                        }

                        // The functions take Math.Log(height - 12), which is undefined below 12,
                        // so those saplings get -1 instead of an age and also skip the 0.5 floor.
                        if (sapling.Height < 12)
                        {
                            age = -1;
                        }
                        else
                        {

                            switch (sapling.SpeciesGroup)
                            {
                                case SpeciesGroupCode.Pine:
                                case SpeciesGroupCode.Spruce:
                                case SpeciesGroupCode.Larch:
                                case SpeciesGroupCode.Contorta:
                                    // Site index is multiplied by ten before use. For example,
                                    // height 30, mean height 30 and pine site index 24 (240) give
                                    // about 7.36 + 1.07 - 1.88 + 0.38 + 0 - 1 = 5.9 years.
                                    age = (float)pineSpruceSaplingAge(siteIndex * 10, meanHeight, sapling.Height, coeff);
                                    break;
                                default:
                                    {
                                        // With stub fixed at 0, the last term of otherSaplingAge
                                        // always vanishes.
                                        double stub = 0;
                                        double euroBirch = sapling.Species == SpeciesCode.BetulaPendula ? 1 : 0;
                                        // This branch uses the pine site index directly, so any
                                        // breeding adjustment of siteIndex above does not reach
                                        // it.
                                        age = (float)otherSaplingAge(
                                            siteIndexPine * 10,
                                            meanHeight,
                                            sapling.Height,
                                            stub,
                                            euroBirch,
                                            otherCoeff);
                                        break;
                                    } // case
                            } // switch
                            // Computed ages are floored at 0.5. At height exactly 12 the log term
                            // is negative infinity, and this floor also turns that into 0.5.
                            age = Math.Max(age, 0.5f);
                        }
                    }

                    // The warning only reports; the value, NaN included, is still written below.
                    if (double.IsNaN(age) || age > 200)
                    {
                        OutputWindow.OutputPane(
                            "Warnings",
                            "Inordinate sapling age: {0:N2}, should be < 200. \r\nTreatment unit: {1} "
                            + "\r\nSapling height: {2} dm \r\nSpecies: {3} \r\nMean height: {4} \r\nSite Index: {5} \r\n",
                            new object[] {
                                age,
                                sapling.PredictionUnit.TreatmentUnit.Description,
                                sapling.Height,
                                sapling.Species,
                                meanHeight,
                                sapling.PredictionUnit.SiteData.SiteIndex
                                });
                    }

                    sapling.CalculationAgeBH = age;
                    sapling.AgeBH = age;
                }
            }
            else
            {
                // When the unit has no saplings, no mean height can be formed, so targets only get
                // CalculationAgeBH 0.5 and AgeBH is left unchanged.
                foreach (var sapling in saplingsToAssignAgeTo)
                {
                    sapling.CalculationAgeBH = (float)0.5;
                }

            }
        }

        /// <summary>
        /// The pine coefficients also serve larch and contorta. Each entry weights one term of
        /// pineSpruceSaplingAge in index order, and the last entry is the constant.
        /// </summary>
        private static double[] pineCoeff = { 2.548, 68.228, -0.002609, 24.54, 0.572, -1.0 };
        private static double[] spruceCoeff = { 2.643, 78.635, -0.002107, 28.862, 0.510, -1.0 };
        /// <summary>
        /// This array has only five entries, one per term of otherSaplingAge. It is used for every
        /// species group that is not pine, larch, contorta or spruce.
        /// </summary>
        private static double[] otherCoeff = { 1.988, 61.889, -1.49, -15.724, 0.0142 };

        private static double pineSpruceSaplingAge(
            double siteIndex,
            double meanHeight,
            double height,
            double[] coeff
            )
        {
            // siteIndex arrives already multiplied by ten, and the product term divides it back by
            // ten.
            return coeff[0] * Math.Log(height - 12.0) +
                    coeff[1] * Math.Pow(height / siteIndex, 2) +
                    coeff[2] * height * siteIndex / 10 +
                    coeff[3] * Math.Pow(meanHeight / siteIndex, 2) +
                    coeff[4] * (height - meanHeight) / meanHeight +
                    coeff[5];
        }

        private static double otherSaplingAge(
          double siteIndex,
          double meanHeight,
          double height,
          double stubInd,
          double euroBirchInd,
          double[] coeff
          )
        {
            // The fourth term adds a second squared height ratio only for Betula pendula, and the
            // fifth counts only when the stub indicator is nonzero.
            return coeff[0] * Math.Log(height - 12.0) +
                     coeff[1] * Math.Pow(height / siteIndex, 2) +
                     coeff[2] * meanHeight / siteIndex +
                     coeff[3] * euroBirchInd * Math.Pow((height / siteIndex), 2) +
                     coeff[4] * stubInd * (height - 50);
        }
    }
}
