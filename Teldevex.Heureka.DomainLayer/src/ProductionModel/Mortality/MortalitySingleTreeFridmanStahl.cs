/*
 * Wraps the Fridman-Ståhl step methods as a single-tree mortality plugin, with a deterministic or
 * stochastic path chosen by the configuration. Both paths build a MortalityFridmanStahl for the
 * unit and compute per-tree shares with GetStep3. getCorrectionFactor then rescales those shares
 * so their expected dying basal area equals the step-2 proportion of total basal area. The
 * deterministic path multiplies by the step-1 probability. The stochastic path draws whether any
 * mortality occurs and randomizes the step-2 proportion, using two generators created once per
 * instance.
 */
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Utilities;
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality
{
    /// <summary>
    /// class that handles MortalitySingleTree calculations according to Fridman-Ståhl
    /// </summary>
    public class MortalitySingleTreeFridmanStahl : MortalitySingleTreeBase
    {
        /// <summary>
        /// Kept across calls, so successive stochastic draws differ.
        /// </summary>
        private Random _numberGenerator;
        private GaussRandom _gaussGenerator;

        /// <summary>
        /// Leaves both generators and Configuration null; only the other constructor prepares the
        /// stochastic path.
        /// </summary>
        [Obsolete]
        public MortalitySingleTreeFridmanStahl() : base() { }
        public MortalitySingleTreeFridmanStahl(ProductionModelControlTable prodModelControlTable)
            : base(prodModelControlTable)
        {
            // A nonzero project seed gives both generators the same seed, making runs
            // reproducible; 0 falls back to unseeded generators.
            int RndSeed = AnalysisArea.GetRandomSeedFromCurrentProject(RandomSeedSalt.MortalitySingleTreeFridmanStahl);

            if (RndSeed != 0)
            {
                this._numberGenerator = new Random(RndSeed);
                this._gaussGenerator = new GaussRandom(RndSeed);
            }
            else
            {
                this._numberGenerator = new Random();
                this._gaussGenerator = new GaussRandom();
            }
        }

        /// <summary>
        /// Implementation of Fridman Ståhl's mortality model
        /// </summary>
        /// <param name="pUnit"></param>
        /// <param name="trees"></param>
        /// <returns></returns>
        public override double[] CalculateMortalitySingleTree(PredictionUnit pUnit, IList<ITree> trees)
        {
            // An empty list returns null.
            if (trees.Count <= 0) return null;
            return this.Deterministic ? this.CalculateMortalitySingleTreeDeterministic(pUnit, trees) : this.CalculateMortalitySingleTreeStochastic(pUnit, trees);
        }

        /// <summary>
        /// Returns the model name
        /// </summary>
        public override string Name
        {
            get { return "Fridman Ståhl"; }
        }

        /// <summary>
        /// Calculates mortality for trees treated with Fridman Ståhl's "deterministic" model
        /// </summary>
        /// <param name="pUnit"></param>
        /// <param name="trees"></param>
        /// <returns></returns>
        public double[] CalculateMortalitySingleTreeDeterministic(PredictionUnit pUnit, IList<ITree> trees)
        {
            int nT = trees.Count;
            // A new instance per call, so stand predictors always reflect the unit's current
            // after-period state.
            MortalityFridmanStahl mortality = new MortalityFridmanStahl(pUnit);
            double[] mort = new double[nT];
            double step1 = mortality.GetStep1();
            double step2 = mortality.GetStep2(true);
            double ffap;
            for (int i = 0; i < nT; i++)
            {
                mort[i] = mortality.GetStep3(trees[i]);
            }
            // Rescales the shares so that, before the cap at 1, the expected dying basal area
            // equals step2 times total basal area.
            ffap = this.getCorrectionFactor(pUnit, trees, pUnit.Trees.After.BasalArea, step2, mort);
            for (int i = 0; i < nT; i++)
            {
                double m = mort[i];
                m = Math.Min(1.0, m * ffap);
                if (m < 0 || double.IsNaN(m)) throw new HeurekaModelErrorException("Invalid mortality, must be >= 0");
                // Multiplying by step1 turns conditional mortality into an expectation over
                // whether mortality occurs at all; step1 of 0.5 halves every tree.
                mort[i] = m * step1;
            }

            return mort;
        }

        /// <summary>
        /// Calculates mortality for trees treated with Fridman Ståhl's "stochastic" model
        /// </summary>
        /// <param name="pUnit"></param>
        /// <param name="trees"></param>
        /// <returns></returns>
        public double[] CalculateMortalitySingleTreeStochastic(PredictionUnit pUnit, IList<ITree> trees)
        {
            int nT = trees.Count;
            MortalityFridmanStahl mortality = new MortalityFridmanStahl(pUnit);
            double[] mort = new double[nT];

            double step1 = mortality.GetStep1();

            // With probability 1 - step1, every tree's Mortality is set to 0 and the returned array
            // stays all zeros.
            if (_numberGenerator.NextDouble() >= step1)
            {
                for (int i = 0; i < nT; i++)
                    trees[i].Mortality = 0;
            }
            else
            {
                double step2 = mortality.GetStep2(false);
                double step2b = mortality.GetStep2b();
                // Gaussian draw parameterized by the square root of step2b; its exponential is a
                // positive multiplier on step2.
                double rndStokastic = this._gaussGenerator.NextDouble(Math.Sqrt(step2b));
                // e^x is always positive, so Max(0, ...) never changes the result and the
                // multiplying factor is strictly positive.
                step2 *= Math.Max(0, Math.Exp(rndStokastic));

                double ffap;
                for (int i = 0; i < nT; i++)
                {
                    mort[i] = mortality.GetStep3(trees[i]);
                }
                ffap = this.getCorrectionFactor(pUnit, trees, pUnit.Trees.After.BasalArea, step2, mort);
                for (int i = 0; i < nT; i++)
                {
                    double m = mort[i];
                    m = Math.Min(1.0, m * ffap);
                    // No step1 factor here, because the uniform draw above already decided that
                    // mortality occurs.
                    mort[i] = m;
                }
            }

            return mort;
        }

        protected double getCorrectionFactor(PredictionUnit p, IList<ITree> trees, double totalBasalArea, double pBa, double[] mort)
        {
            // Zero or negative total basal area returns 0, which zeroes every mortality in both
            // callers.
            if (totalBasalArea > 0.0)
            {
                double prev = 0.0;
                ITree tree;
                int n = mort.Length;
                // Iterates to mort.Length while indexing trees, so trees must be at least as long
                // as mort; each share is weighted by its tree's basal area and StemsResidual.
                for (int i = 0; i < n; i++)
                {
                    tree = trees[i];
                    prev += tree.BasalArea * tree.StemsResidual * mort[i];
                }
                // Scaled by the unit's TreeExpansionFactor and 0.0001 before being compared with
                // totalBasalArea.
                prev *= p.TreeExpansionFactor * 0.0001;
                // Total 20 and pBa 0.05 give a target of 1; with prev 0.5 the factor is 2, so a
                // share of 0.1 becomes 0.2. A prev of 0 returns 0.
                if (prev > 0.0)
                    return totalBasalArea * pBa / prev;
            }
            return 0.0;
        }
    }
}
