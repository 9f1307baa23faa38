/*
 * Brings modelled tree ages in a prediction unit into line with a measured initial age, either for
 * each species or for the unit as a whole. Both public methods first hand off to the per-species
 * routine when p.InitialMeanAgePerSpecies is set. Otherwise they use the single value
 * p.SiteData.InitialAgeTotal: mature trees are scaled by a ratio, and saplings are shifted by a
 * constant number of years. Every path that changes ages ends with one p.Trees.UpdateBefore() call
 * after all trees have been changed.
 */
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public class AgeCalibration
    {
        private const bool CalibratePerSpecies = true;

        /// <summary>
        /// Precedence is per-species calibration first, then the unit-wide ratio. If the modelled
        /// mean age is not positive or InitialAgeTotal is null, no tree is changed.
        /// </summary>
        public static void CalibrateTreeAges(Forest.PredictionUnit p, Forest.TreeCollection.InnerTreeCollection treeCollection)
        {
            double meanAgeToBhDom = p.Trees.Before.MeanAgeTotalExclOverstorey;

            if (p.InitialMeanAgePerSpecies != null)
            {
                CalibrateAgesPerSpecies(p, treeCollection, saplings: false);
                return;
            }
            if (meanAgeToBhDom > 0.0)
            {
                if (p.SiteData.InitialAgeTotal != null)
                {
                    // Ratio of measured to modelled mean total age: a measured 60 against a
                    // modelled 50 gives 1.2.
                    double calibrationCoefficient = (double)p.SiteData.InitialAgeTotal / meanAgeToBhDom;
                    foreach (Forest.Tree ftree in treeCollection)
                    {
                        // Overstorey, retained and seed trees keep their ages and do not take part
                        // in the scaling.
                        if (ftree.IsTypeOf(TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree)) continue;

                        float age = ftree.CalculationAgeBH;

                        // Scaling the estimated total tree age with the ratio between the
                        // measured total age and the mean age estimated by the model.
                        // A check is also made that the calculated age does not fall
                        // outside of biological boundaries.
                        float offset = (float)(calibrationCoefficient * ftree.AgeTotal - ftree.AgeToBH);
                        // Worked case: calculation age 40, ratio 1.2, AgeTotal 48, AgeToBH 8 gives
                        // 1.2*48-8 = 49.6, which lies inside [20, 80] and is kept.
                        offset = HMath.MinMax(0.5f * age, offset, 2.0f * age);
                        // After the clamp, MinimumTreeAgeBh gets the last word, so its result can
                        // fall outside the clamp range.
                        offset = CommonForestModelCalculator.MinimumTreeAgeBh(offset, ftree.Diameter, ftree.Height, ftree.AgeToBH);

                        ftree.CalculationAgeBH = offset;
                        // AgeBH is set to the same value so that the two age fields agree after
                        // calibration.
                        ftree.AgeBH = ftree.CalculationAgeBH;
                    }
                    p.Trees.UpdateBefore();
                }
            }
        }

        /// <summary>
        /// An empty collection returns before anything is read. The mean sapling height only gates
        /// the unit-wide branch and is not used in the arithmetic.
        /// </summary>
        public static void CalibrateSaplingAges(Forest.PredictionUnit p, Forest.TreeCollection.InnerTreeCollection treeCollection)
        {
            SpeciesGroupCode beforeRegenerationSpecies = p.TreatmentUnit.Before.RegenerationSpecies;
            if (treeCollection.Count == 0)
                return; //Do nothing. There are no saplings
            double meanDominantHeight = p.Trees.Before.MeanHeightArithmeticSaplings;
            if (p.InitialMeanAgePerSpecies != null)
            {
                CalibrateAgesPerSpecies(p, treeCollection, saplings: true);
                return;
            }
            if (meanDominantHeight > 0.0)
            {
                if (p.SiteData.InitialAgeTotal != null)
                {
                    // The shift is additive, not a ratio: a measured 15 against a modelled mean of
                    // 12 adds 3 years to each sapling that is not skipped.
                    double offset = (double)p.SiteData.InitialAgeTotal - p.Trees.Before.MeanAgeMainSaplings;
                    foreach (Forest.Tree ftree in treeCollection)
                    {
                        // Planted or sown trees are always shifted. Other trees are skipped if
                        // they carry the PlantedSapling flag or their species differs from the
                        // regeneration species recorded before treatment.
                        if (!Forest.Tree.IsPlantedOrSown(ftree.TreeOrigin)
                            && (((int)ftree.TreeType & (int) TreeType.PlantedSapling) > 0  || (ftree.SpeciesGroup != beforeRegenerationSpecies)))
                            continue;
                        float age = ftree.CalculationAgeBH + (float)offset;
                        ftree.CalculationAgeBH = age;
                        ftree.AgeBH = ftree.CalculationAgeBH;
                    }
                    p.Trees.UpdateBefore();
                }
            }
        }

        /// <summary>
        /// Computes a weighted mean total age per species. Saplings are weighted by stems times
        /// crop-tree probability, and other trees by stems times basal area. Each species' measured
        /// mean is then divided by its modelled mean to give a factor, and each tree's
        /// current-period age arrays are shifted by that factor.
        /// </summary>
        private static void CalibrateAgesPerSpecies(Forest.PredictionUnit p, Forest.TreeCollection.InnerTreeCollection treeCollection, bool saplings)
        {
            if (p.InitialMeanAgePerSpecies == null)
                return;

            SpeciesDict meanAgeNumerators = new SpeciesDict();
            SpeciesDict meanAgeDenominators = new SpeciesDict();

            foreach (Forest.Tree tree in treeCollection)
            {
                if (saplings)
                {
                    meanAgeNumerators[tree.Species] += tree.AgeTotal * tree.Stems * tree.CropTreeProbablity;
                    meanAgeDenominators[tree.Species] += tree.Stems * tree.CropTreeProbablity;
                }
                else
                {
                    meanAgeNumerators[tree.Species] += tree.AgeTotal * tree.Stems * tree.BasalArea;
                    meanAgeDenominators[tree.Species] += tree.Stems * tree.BasalArea;
                }
            }

            SpeciesDict meanAges = meanAgeNumerators / meanAgeDenominators;

            SpeciesDict calibrationFactors = p.InitialMeanAgePerSpecies / meanAges;

            int period = p.CurrentPeriod;

            foreach (Forest.Tree tree in treeCollection)
            {
                // Only species with a positive factor are changed. Worked case: AgeTotal 50 and
                // factor 1.1 give an offset of 50*1.1-50 = 5, which is added to both AgeBH and
                // AgeTotal for the current period.
                if (calibrationFactors[tree.Species] > 0.0)
                {
                    float offset = tree.AgeTotal * (float)calibrationFactors[tree.Species] - tree.AgeTotal;
                    tree.AgeBHArray[period] += offset;
                    tree.AgeTotalArray[period] += offset;
                    // The calculation age is copied from the updated AgeBH so that all three
                    // period arrays stay consistent.
                    tree.CalculationAgeBHArray[period] = tree.AgeBHArray[period];
                }
            }

            p.Trees.UpdateBefore();
        }
    }
}
