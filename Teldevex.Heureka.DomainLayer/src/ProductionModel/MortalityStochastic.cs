/*
 * Decides by random draws which trees in a prediction unit die, storing 1 for dead and 0 for
 * surviving in each tree's Mortality. When RetainedTreeMortality is set, each tree is drawn
 * against its species-group value. Otherwise one uniform draw against step 1 decides whether any
 * tree can die. If so, the per-tree step-3 values are scaled by getCorrectionFactor toward a
 * step-2 plot level that is itself multiplied by a random draw. Each value is then capped at 1,
 * optionally adjusted by Bengtsson-Soderberg and turned into 0 or 1.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    internal class MortalityStochastic : Mortality
    {
        /// <summary>
        /// A single generator is shared by all instances, so outcomes vary between runs and depend
        /// on the order of calls.
        /// </summary>
        static Random numberGenerator = new Random();
        static Teldevex.Heureka.BaseLayer.HeurekaMath.GaussRandom gaussGenerator = new Teldevex.Heureka.BaseLayer.HeurekaMath.GaussRandom();

        #region Stokastiskt prognosmaterial

        /// <summary>
        /// Eleven step-2 coefficients, passed by reference to GetStep2. They differ from the
        /// deterministic set only in the first value.
        /// </summary>
        static double[] Step2StokCoefficient =
    {	-5.9,
         -0.00449,
         -1.65,
         23.9,
        1.21e-05,
        -19.0,
        0.776,
        0.107,
        0.217,
        0.130,
        0.14
   }; // 11 stycken

        #endregion

        public MortalityStochastic(ProductionModelControlTable config)
            : base(config) { }

        protected override void AssignMortalityFromModel(PredictionUnit p, bool FridmanOnly)
        {
            Forest.TreeCollection.InnerTreeCollection trees = p.Trees.TreesAndIngrownTrees;
            int nTrees = trees.Count;

            if (nTrees > 0)
            {
                getCommonData(p);
                if (RetainedTreeMortality != null)
                {
                    foreach (Tree t in trees)
                    {
                        double ksi = numberGenerator.NextDouble();
                        // A tree dies when the uniform draw falls below its group value. With a
                        // value of 0.2, a draw of 0.13 gives 1 and a draw of 0.5 gives 0.
                        t.Mortality = (ksi < RetainedTreeMortality[t.SpeciesGroup]) ? (float) 1 : (float) 0;
                    }
                }
                else
                {
                    MortalityFridmanStahl mFridmanStahl = new MortalityFridmanStahl(p);
                    double step1 = mFridmanStahl.GetStep1();
                    double ksi = numberGenerator.NextDouble();

                    // One plot-wide draw: with probability 1 - step1 the whole plot is spared and the
                    // per-tree steps are skipped.
                    if (ksi >= step1)
                    {
                        // no tree dies
                        for (int i = 0; i < nTrees; i++)
                            trees[i].Mortality = (float) 0.0;
                        // Returning here skips the correction and Bengtsson-Soderberg steps. For
                        // example, with step1 0.25 a draw of 0.6 spares every tree.
                        return;
                    }

                    double[] mortOneTree = new double[nTrees];
                    double step2Factor = MortalityFactor * mFridmanStahl.GetStep2(ref Step2StokCoefficient);
                    // Ny randomisering av mortalitet för hela objektet (antas vara densamma för processtegen nedan)
                    double logNormD = mFridmanStahl.GetStep2b();
                    // The draw takes GetStep2b as its parameter and scales step2Factor once, so
                    // the same random plot level reaches getCorrectionFactor for every tree.
                    double randLogNorm = gaussGenerator.nextDouble(logNormD);
                    step2Factor = step2Factor * randLogNorm;
                    for (int i = 0; i < nTrees; i++)
                        mortOneTree[i] = mFridmanStahl.GetStep3(trees[i]);

                    // Determine mortality adjustment factor to adjust plot level mortality
                    double factor = getCorrectionFactor(trees, step2Factor, mortOneTree);

                    for (int i = 0; i < nTrees; i++)
                    {
                        double tmpMort = mortOneTree[i];
                        tmpMort = Math.Min(1, tmpMort * factor);

                        // The stored values stay probabilities until the loop below, so the
                        // Bengtsson-Soderberg step runs on probabilities rather than on outcomes.
                        trees[i].Mortality = (float) tmpMort;
                    }

                    if (FridmanOnly == false)
                    {
                        assignMortalityBengtssonSoderberg(trees);
                    }
                    // Randomize survival
                    for (int i = 0; i < nTrees; i++)
                    {
                        // Each tree gets its own draw, so after this loop every Mortality is
                        // exactly 0 or 1.
                        double outcome = numberGenerator.NextDouble();
                        if (outcome < trees[i].Mortality)
                            trees[i].Mortality = 1;
                        else
                            trees[i].Mortality = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the step probabilities for one tree with no random draw, no MortalityFactor and
        /// no correction factor. pTree is replaced by the Bengtsson-Soderberg value unless
        /// FridmanOnly is set.
        /// </summary>
        public override void GetMortality(PredictionUnit p, Tree t, out double pOneTreeDies, out double propG, out double pTree, bool FridmanOnly)
        {
            getCommonData(p);
            MortalityFridmanStahl mFridmanStahl = new MortalityFridmanStahl(p);
            pOneTreeDies = mFridmanStahl.GetStep1();
            propG = mFridmanStahl.GetStep2(ref Step2StokCoefficient);
            pTree = mFridmanStahl.GetStep3(t);
            if (FridmanOnly == false)
            {
                pTree = getMortalityBengtssonSoderberg(t, pTree);
            }
        }
    }
}
