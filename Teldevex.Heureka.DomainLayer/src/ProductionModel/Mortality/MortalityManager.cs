/*
 * Sets every tree's Mortality for the current period. AssignMortality rebuilds its models from the
 * control table, makes a random generator, and returns without changes when the model is None or
 * the correction factor is disabled. Retained-tree species rates take precedence. Otherwise low
 * productive units use the low productive Nyström model, and other units use the configured model,
 * optionally calibrated by Bengtsson and then Söderberg. Per-period species adjustment factors are
 * then applied, with each value capped at 1. Deterministic mode stores the probabilities, and
 * stochastic mode samples individual stems.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel.LowProductive;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality
{
    // ReSharper disable once InconsistentNaming
    public class MortalityManager
    {
        private readonly IControlCategory _controlCategory;
        private readonly ProductionModelControlTable _table;
        private IMortalitySingleTreeModel _mortalityModel;
        private IMortalityRetainedTrees _retainedTrees;
        private IMortalitySingleTreeModel _mortalityModelLowProd;

        public MortalityManager(IControlCategory cc)
        {
            _controlCategory = cc;
            _table = cc.GetControlTable<ProductionModelControlTable>();
        }

        public void AssignMortality(PredictionUnit p, IList<ITree> trees)
        {
            initializeModels();

            // The seed combines the hash of the unit's original GUID with the period, so each
            // period of a unit gets its own seed.
            var random = AnalysisArea.GetRandomFromCurrentProject(RandomSeedSalt.MortalityManager, p.OriginalPredictionUnitGuid.GetHashCode() + p.CurrentPeriod);

            if (_table.MortalityModel == MortalityImplementationType.None || !_table.AdjustmentFactors.MortalityFactorSettings.UseCorrectionFactor()) return;

            // A non-null species collection replaces the single-tree models. It also skips
            // calibration and the adjustment factors.
            var species = _retainedTrees.GetRetainedTreeMortality(p);
            if (species != null)
            {
                assignMortality(trees, species, random);
                return;
            }

            if (trees.Count > 0)
            {
                var lowProd = LowProductive.NystromCoefficients.IsLowProductive(p.TreatmentUnit);
                var model = lowProd ? _mortalityModelLowProd : _mortalityModel;
                var treeMorts = model.CalculateMortalitySingleTree(p, trees);
                // Pairs the per-tree probabilities with species means weighted by basal area times
                // residual stems. The calibrations below rescale those means.
                var calibratedMorts = new MortalityForTrees(treeMorts, calculateMortsPerSpecies(trees, treeMorts));

                // Calibration applies only to units that are not low productive. When both
                // calibrations are enabled, Söderberg works on Bengtsson's output.
                if (!lowProd && model != _mortalityModelLowProd)
                {
                    if (_table.CalibrateBengtsson)
                    {
                        var bengtssonMort = new MortalityBengtsson(p);
                        calibratedMorts = bengtssonMort.CalibrateMortality(trees, calibratedMorts);
                    }

                    if (_table.CalibrateSoderberg)
                    {
                        var soderbergMort = new MortalitySoderberg(p, _table.SiteIndexAdjustmentFactor);
                        calibratedMorts = soderbergMort.CalibrateMortality(p, trees, calibratedMorts);
                    }
                }

                for (var i = 0; i < trees.Count; i++)
                {
                    // The factor depends on period and species group. Only values above 1 are
                    // capped here; deterministic assignment later clamps to [0,1].
                    calibratedMorts.TreeMortalities[i] *= _table.AdjustmentFactors.MortalityFactorSettings.GetAdjustmentValue(p.CurrentPeriod, trees[i].SpeciesGroup);
                    if (calibratedMorts.TreeMortalities[i] > 1.0) calibratedMorts.TreeMortalities[i] = 1.0;
                }
                assignMortality(trees, calibratedMorts.TreeMortalities, random);
            }
        }

        public void GetMortalityAgeNextPeriod(PredictionUnit p, Tree t, out double pOneTreeDies, out double propG, out double pTree)
        {
            // When mortality is disabled, all three outputs are zero.
            if (_table.MortalityModel == MortalityImplementationType.None || !_table.AdjustmentFactors.MortalityFactorSettings.UseCorrectionFactor())
            {
                pOneTreeDies = 0;
                propG = 0;
                pTree = 0;
                return;
            }

            throw new NotImplementedException("Inte ännu implementerad för spatiala modellen");
        }

        /// <summary>
        /// Runs on every AssignMortality call, so the model choice follows the current control
        /// table.
        /// </summary>
        private void initializeModels()
        {
            _retainedTrees = new MortalityRetainedTrees(_table);
            _mortalityModel = _table.ConstructMortalitySingleTreeModel(_controlCategory);
            _mortalityModelLowProd = new LowProdMortalityNystrom();
        }

        /// <summary>
        /// Example: two trees of one species, weighted 2 and 6 with probabilities 0.1 and 0.3, give
        /// (0.2 + 1.8) / 8 = 0.25.
        /// </summary>
        private SpeciesCollection calculateMortsPerSpecies(IList<ITree> trees, double[] morts)
        {
            var totMorts = new SpeciesCollection();
            var denReal = new SpeciesCollection();

            for (var i = 0; i < trees.Count; i++)
            {
                var t = trees[i];
                totMorts[t.SpeciesGroup] += t.BasalArea * t.StemsResidual * morts[i];
                denReal[t.SpeciesGroup] += t.BasalArea * t.StemsResidual;
            }

            return totMorts / denReal;
        }

        /// <summary>
        /// Deterministic mode clamps each probability to [0,1] and stores it as a float.
        /// </summary>
        private void assignMortality(IList<ITree> trees, double[] treeMortalityProbabilties, Random random)
        {
            if (Deterministic)
            {
                for (int i = 0; i < trees.Count; i++)
                {
                    trees[i].Mortality = HMath.MinMax(0f, (float)treeMortalityProbabilties[i], 1f);
                }
            }
            else
            {
                for (int i = 0; i < trees.Count; i++)
                {
                    calculateStochasticMortality(trees[i], treeMortalityProbabilties[i], random);
                }
            }
        }

        /// <summary>
        /// Here every tree of a species receives that species' rate, with no clamping in
        /// deterministic mode.
        /// </summary>
        private void assignMortality(IList<ITree> trees, SpeciesCollection speciesMorts, Random random)
        {
            if (Deterministic)
            {
                foreach (var t in trees)
                {
                    t.Mortality = (float)speciesMorts[t.SpeciesGroup];
                }
            }
            else
            {
                foreach (var t in trees)
                {
                    calculateStochasticMortality(t, speciesMorts[t.SpeciesGroup], random);
                }
            }
        }

        /// <summary>
        /// With two or more stems, the truncated count n gets n independent draws, and each stem
        /// that dies adds 1/n. For example, 3.7 stems gives n = 3 and a Mortality of 0, 1/3, 2/3 or
        /// 1. Fewer than two stems use one draw, which is all or nothing.
        /// </summary>
        private static void calculateStochasticMortality(ITree tree, double treeMortalityProbability, Random random)
        {
            var r = random.NextDouble();
            tree.Mortality = 0; // Set morts to zero to make sure small trees that are removed do not have a small morts for next period
            if (tree.Stems >= 2)
            {
                int nrTrees = (int)Math.Truncate(tree.Stems);
                var treeSize = 1.0f / nrTrees;
                for (int i = 0; i < nrTrees; i++)
                {
                    tree.Mortality += r < treeMortalityProbability ? treeSize : 0;
                    r = random.NextDouble();
                }
            }
            else
            {
                tree.Mortality = r < treeMortalityProbability ? 1 : 0;
            }
        }

        private bool Deterministic => _table.MortalityModel == MortalityImplementationType.Deterministic;
    }
}
