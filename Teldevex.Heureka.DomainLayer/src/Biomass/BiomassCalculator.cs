/*
 * Computes biomass for every qualifying tree of a prediction unit in one period and stores it on
 * the tree. CalculateBiomass first lets the injected established-forest model prepare for the unit
 * and period, then sends each tree either to that model or, below a diameter threshold, to a
 * young-forest path. The young-forest path combines BioMassYoungForest component functions with
 * Petersson stump and root functions.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.Biomass
{
    /// <summary>
    /// Utility class for calculating biomass
    /// </summary>
    public class BiomassCalculator
    {
        const Teldevex.Heureka.DomainLayer.CommonForestModels.TreeCategoryType _validTreeCategory = CommonForestModels.TreeCategoryType.Tree | CommonForestModels.TreeCategoryType.IngrownTree | CommonForestModels.TreeCategoryType.WaitingTree;
        const Teldevex.Heureka.DomainLayer.CommonForestModels.TreeCategoryType _validPlantCategory = CommonForestModels.TreeCategoryType.Sapling;

        ProductionModelControlTable _table;

        double _siteIndexPine = 0.0;
        double _siteIndexSpruce = 0.0;
        double _altitude = 0.0;
        int _peat;
        double? _northCoord = null;
        double? _eastCoord = null;
        int _lastPeriod = -1;
        PredictionUnit _lastPredictionUnit = null;

        IBiomassEstablishedForest _modelEstablishedForest;

        /// <summary>
        /// Inits the calculator.
        /// </summary>
        /// <param name="biomassFunction"></param>
        public BiomassCalculator(IBiomassEstablishedForest biomassFunction)
        {
            _modelEstablishedForest = biomassFunction;
        }

        /// <summary>
        /// Calculates Biomass for all trees in a predictionUnit for the provided period
        /// </summary>
        /// <param name="pu"></param>
        /// <param name="period"></param>
        public void CalculateBiomass(PredictionUnit pu, int period)
        {
            // The model may keep per-unit state, such as the site index and coordinates Marklund
            // reads, so this call must come before any CalculateTreeBiomass for the unit.
            _modelEstablishedForest.SetupForPredictionUnit(pu, period);

            foreach (Tree t in pu.Trees)
            {
                // A tree needs a category sharing a bit with the low four flag bits and a positive
                // diameter and stem count; any other tree gets no SetBiomass call for this period.
                if (((int)t.TreeCategoryArray[period] & 15) > 0 && t.DiameterArray[period] > 0 && t.StemsArray[period] > 0)
                {
                    TreeBiomass b;
                    // A diameter of exactly 4.5 goes to the established-forest model.
                    if (t.DiameterArray[period] >= 4.5)
                        b = _modelEstablishedForest.CalculateTreeBiomass(t, period);
                    else
                        b = calculateYoungForestBiomass(t, period);
                    t.SetBiomass(b, period);
                }
            }
        }

        TreeBiomass calculateYoungForestBiomass(Tree tree, int period)
        {
            double treeAgeBh, siteIndexSpruce, siteIndexPine, treeHeight, dbhDiameter;
            BioMassYoungForest.GetBiomassParameters(tree, period, out treeAgeBh, out siteIndexSpruce, out siteIndexPine, out treeHeight, out dbhDiameter);
            float stemVolume = tree.VolumeArray[period];
            double fStem = BioMassYoungForest.StemBiomass(tree.SpeciesGroup, treeAgeBh, siteIndexSpruce, siteIndexPine, treeHeight, dbhDiameter);
            double fBark = BioMassYoungForest.BarkBiomass(tree.SpeciesGroup, treeAgeBh, siteIndexSpruce, siteIndexPine, treeHeight, dbhDiameter);
            double fBranches = BioMassYoungForest.BranchBiomass(tree.SpeciesGroup, treeAgeBh, siteIndexSpruce, siteIndexPine, treeHeight, dbhDiameter);
            double fNeedles = BioMassYoungForest.NeedleBiomass(tree.SpeciesGroup, treeAgeBh, siteIndexSpruce, siteIndexPine, treeHeight, dbhDiameter);
            double fDeadBranches = BioMassYoungForest.DeadBranchBiomass(tree.SpeciesGroup, treeAgeBh, siteIndexSpruce, siteIndexPine, treeHeight, dbhDiameter);

            double woodVolume = fStem + fBark;
            // If stem plus bark exceeds k times the tree's volume, both are scaled down together
            // so their sum equals that cap. For example, volume 0.05 gives a cap of 0.03; a sum of
            // 0.04 gives a ratio of 0.75. Branches, dead branches and needles are not scaled.
            const double k = 0.6;   // Density is assumed to be 0.6 Tonne/M3

            if (woodVolume > k * stemVolume)
            {
                var ratio = k * stemVolume / woodVolume;
                fStem *= ratio;
                fBark *= ratio;
            }

            double fStumpAndRoot5mm = 0.0;
            double fStumpAndRoot2mm = 0.0;
            // Roots are computed only for a positive diameter and age; otherwise both root parts
            // stay zero.
            if (tree.DiameterArray[period] > 0f && tree.AgeBHArray[period] > 0)
            {
                double cf = BiomassConversionFactors.BiomassConversionFactor(tree.Species);
                // The diameter is multiplied by ten before the call, as the Marklund path also
                // does before its root functions.
                fStumpAndRoot5mm = cf * BioMassNormalForestPetersson.StumpAndRoot5mmBiomass(tree.SpeciesGroup, 10.0 * tree.DiameterArray[period], tree.AgeBHArray[period]);
                double dbl = cf * BioMassNormalForestPetersson.StumpAndRoot2mmBiomass(tree.SpeciesGroup, 10.0 * tree.DiameterArray[period], tree.AgeBHArray[period]);
                // This field holds only the 2–5 mm root fraction, clamped at zero. For example,
                // 0.12 and 0.10 give 0.02.
                fStumpAndRoot2mm = (dbl > fStumpAndRoot5mm) ? (dbl - fStumpAndRoot5mm) : 0.0;
            }

            return new TreeBiomass(fBark, fBranches, fDeadBranches, fNeedles, fStem, fStumpAndRoot5mm, fStumpAndRoot2mm);

        }

    }
}
