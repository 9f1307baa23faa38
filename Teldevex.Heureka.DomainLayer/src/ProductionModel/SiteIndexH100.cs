/*
 * Computes H100 site index, the height that dominant trees reach at a target age, either from
 * individual trees or from stand-level values. CalculateSIH projects each tree's current height to
 * the target age and averages the results, weighted by stems. The stand-level overloads first get
 * a dominant height, then project it the same way. Both paths go through the private height
 * projection, which grows a height forward with the Eriksson-Elving dominant height function or,
 * for a younger target age, searches backwards by bisection.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public static class SiteIndexH100
    {
        /// <summary>
        /// Calculate the site index H100 (mean height of the 100 largest trees measured at age 100) for the stand defined by the prediction units of the treatment unit
        /// </summary>
        public static double? CalculateSIH(ForestData forestData, TreatmentUnit treatmentUnit, int period, bool before, Dictionary<PredictionUnit, List<Tree>> validTreesDictionary)
        {
            var dominantSpecies = forestData.DominantSpecies;
            
            //We do not want do make any valid calculations if there are less 50% spec (pine/spruce/birch) of all trees 
            if (forestData.SpeciesBasalAreaExclOverstorey[dominantSpecies] < 0.5 * forestData.BasalAreaExclOverstorey + 0.000001)
            {
                return null;
            }
            
            // These two accumulators span all prediction units. The result is the stem-weighted
            // mean of the projected heights divided by 10.
            double dominantHeightsSumm = 0;
            double stemsHA = 0;
            foreach (var p in treatmentUnit.PredictionUnits)
            {
                var applicableTrees = validTreesDictionary[p];
                // nTrees is reset for each prediction unit, so the limit of 100 stems is applied
                // per unit. It counts expansion-factor stems, without the unit weight.
                double nTrees = 0;

                var N = p.Weight * p.TreeExpansionFactor;
                foreach (var t in applicableTrees)
                {
                    // The before flag picks the stem count before or after the period's treatment.
                    double stemsPerTree = before ? t.StemsArray[period] : t.StemsResidualArray[period];

                    nTrees += p.TreeExpansionFactor * stemsPerTree;
                    stemsHA += N * stemsPerTree;
                    // A null target age lets the tree overload choose 50 years for birch and 100
                    // for other species.
                    var height = treeHeightAtTargetAge(t, period, null);
                    dominantHeightsSumm += N * stemsPerTree * 0.1 * height;
                    // Trees are taken in list order. Once the running stem count reaches 100, the
                    // remaining trees of this unit are skipped.
                    if (nTrees >= 100) break;
                }
            }

            // When no stems were counted the sum is still 0, so the method returns 0 rather than
            // null.
            if (stemsHA > 0)
            {
                dominantHeightsSumm /= stemsHA;
            }

            return dominantHeightsSumm; //h100
        }

        /// <summary>
        /// Calculates the H100 of the stand
        /// </summary>
        public static double CalculateSIHFromStandData(SpeciesGroupCode speciesGroup, double dominantHeight, double meanAge , double? targetAge = null)
        {
            // When no target age is given, birch defaults to 50 years and other species to 100.
            if (targetAge==null)
            {
                targetAge=speciesGroup == SpeciesGroupCode.Birch ? 50 : 100;
            }
            // The height is multiplied by 10 before projection and the result by 0.1, so the
            // projection runs on a scale ten times that of the input and output.
            var heightAtFiftyYears = 0.1 * treeHeightAtTargetAge((float)dominantHeight * 10, meanAge, speciesGroup, targetAge.Value);
            return heightAtFiftyYears;
        }


        public static double? CalculateSIHFromStandData(
            SpeciesGroupCode dominantSpecies, 
            double? hgv, 
            double? meanAge, 
            double? basalAreaHa, 
            double? stemsHa, 
            double propSpruce, 
            double? targetAge = null)
        {
            // Without Hgv or mean age nothing can be derived, so the method returns null.
            if (hgv == null || meanAge==null)
            {
                return null;
            }

            // Dominant height is derived from Hgv, basal area, stems and spruce proportion. A null
            // or NaN result stops the calculation with null.
            var dominantHeight = DominantHeight.CalculateDominantHeightFromHgv(dominantSpecies, (double)hgv, basalAreaHa, stemsHa, propSpruce); // H100 from Hgv
            if (dominantHeight==null || double.IsNaN((double)dominantHeight))
            {
                return null;
            }

            if (targetAge == null)
            {
                targetAge = dominantSpecies == SpeciesGroupCode.Birch ? 50 : 100;
            }
            var heightAtFiftyYears = 0.1 * treeHeightAtTargetAge((float)dominantHeight * 10, (double)meanAge, dominantSpecies, targetAge.Value);
            return heightAtFiftyYears;
        }

        /// <summary>
        /// Projects a height from age a1 to age a2. It returns 0 for a non-positive age or height,
        /// and returns the input unchanged when the two ages are within 1e-6 of each other.
        /// </summary>
        private static double treeHeightAtTargetAge(float treeHeightInit, double a1, SpeciesGroupCode speciesGroup, double a2 = 100.0)
        {
            if (a1 < double.Epsilon) return 0.0;
            if (treeHeightInit < double.Epsilon) return 0.0;
            
            double dT = a2 - a1;

            if (Math.Abs(dT) <= 0.000001) return treeHeightInit;
            
            if (dT > 0.0)
            {

                // The forward case grows the height directly over dT years, starting at age a1.
                return TreeHeightErikssonElving.MeanHeightDevelopmentDominantTrees(speciesGroup, a1, treeHeightInit, dT);
            }

            // The backward case swaps the roles of the ages: it looks for the height at a2 that
            // grows over dT years into treeHeightInit.
            dT = -dT;
            a1 = a2;

            // Problem with Eriksson function is that age decreases when going backwards
            // Simple solution below
            double hgoal = treeHeightInit;
            double err = 0.1;
            // Despite their names, xlow is the upper bound of the search (the current height) and
            // xhigh the lower bound (1.3).
            double xhigh = 1.3;
            double xlow = treeHeightInit;
            double h = 0;
            bool found = false;
            while (!found)
            {
                // Bisection: a candidate that grows too tall (dH > 0.1) lowers the upper bound,
                // and one that grows too short raises the lower bound. The search stops when the
                // interval is narrower than 1e-6 or the candidate is within 0.1 of the goal. For
                // example, starting at 200 at age 120 with target age 100 and dT = 20, the first
                // candidate is 100.65.
                h = 0.5 * (xhigh + xlow);
                double dH = TreeHeightErikssonElving.MeanHeightDevelopmentDominantTrees(speciesGroup, a1, h, dT) - hgoal;
                if (xlow - xhigh < 0.000001)
                {

                    found = true;
                }

                if (dH > err)
                    xlow = h;
                else if (dH < -err)
                    xhigh = h;
                else
                    found = true;
            }

            return h;
        }

        
        private static double treeHeightAtTargetAge(Tree tree, int period, double? targetAge = 100.0)
        {
            // Birch uses breast-height calculation age, floored at 3; other species use total age.
            var age = tree.SpeciesGroup==SpeciesGroupCode.Birch? Math.Max(tree.CalculationAgeBHArray[period],3f):tree.AgeTotalArray[period];
            if (targetAge==null)
            {
                targetAge=tree.SpeciesGroup==SpeciesGroupCode.Birch ? 50 : 100;
            }
            return treeHeightAtTargetAge(tree.HeightArray[period], age, tree.SpeciesGroup, targetAge.Value);
        }
    }
}
