/*
 * Assigns each tree in a prediction unit a deterministic mortality value. When
 * RetainedTreeMortality is set, each tree takes the value for its species group. Otherwise the
 * Fridman-Stahl step 3 gives a value per tree, which getCorrectionFactor scales toward the step-2
 * plot level; each value is capped at 1 and multiplied by step 1. A Bengtsson-Soderberg adjustment
 * can follow. GetMortality returns the raw step values for a single tree.
 */
using System;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
	internal class MortalityDeterministic : Mortality
	{
        /// <summary>
        /// Eleven step-2 coefficients, passed by reference to GetStep2. The array is static, so
        /// every instance shares it.
        /// </summary>
        static double[] _step2DeterCoefficient =
    {	-5.65,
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

        public MortalityDeterministic(ProductionModelControlTable config)
            : base(config) 
        { 
        
        }

        protected override void AssignMortalityFromModel(PredictionUnit p, bool FridmanOnly)
        {
            Forest.TreeCollection.InnerTreeCollection trees = p.Trees.TreesAndIngrownTrees;
            int nTrees = trees.Count;

            if (nTrees > 0)
            {
                // getCommonData is called before RetainedTreeMortality and MortalityFactor are
                // read below.
                getCommonData(p);
                if (RetainedTreeMortality != null)
                {
                    foreach (Tree t in trees)
                    {
                        // Retained trees skip the model entirely: each tree gets its species-group
                        // value directly.
                        t.Mortality = (float)RetainedTreeMortality[t.SpeciesGroup];
                    }
                }
                else
                {
                    MortalityFridmanStahl mFridmanStahl = new MortalityFridmanStahl(p);

                    double[] mortOneTree = new double[nTrees];
                    double step1 = mFridmanStahl.GetStep1();
                    double step2Factor = MortalityFactor *
                                         mFridmanStahl.GetStep2(ref _step2DeterCoefficient);

                    for (int i = 0; i < nTrees; i++)
                        mortOneTree[i] = MortalityFactor * mFridmanStahl.GetStep3(trees[i]);

                    // Determine mortality adjustment factor to adjust plot level mortality
                    double factor = getCorrectionFactor(trees, step2Factor, mortOneTree);

                    for (int i = 0; i < nTrees; i++)
                    {
                        double tmpMort = mortOneTree[i];
                        // The cap comes before the step-1 scaling. With mortOneTree 0.4, factor 3
                        // and step1 0.3, the product 1.2 is capped to 1 and the stored value is
                        // 0.3. So no tree exceeds step1 when step1 is non-negative.
                        tmpMort = Math.Min(1, tmpMort * factor);
                        tmpMort = tmpMort * step1;

                        // A negative or NaN result stops the projection with a model error rather
                        // than being stored.
                        if (tmpMort < 0 || Double.IsNaN(tmpMort))
                            throw new HeurekaModelErrorException("Invalid mortality, must be >= 0");

                        trees[i].Mortality = (float)tmpMort;
                    }

                    if (FridmanOnly == false)
                    {
                        assignMortalityBengtssonSoderberg(trees);
                    }
                }
            }
        }

        /// <summary>
        /// Returns step1, step2 and step3 separately for one tree, without MortalityFactor or the
        /// correction factor. pTree is replaced by the Bengtsson-Soderberg value unless FridmanOnly
        /// is set.
        /// </summary>
        public override void GetMortality(PredictionUnit p, Tree t, out double pOneTreeDies, out double propG, out double pTree, bool FridmanOnly)
        {
            getCommonData(p);
            MortalityFridmanStahl mFridmanStahl = new MortalityFridmanStahl(p);
            pOneTreeDies = mFridmanStahl.GetStep1();
            propG = mFridmanStahl.GetStep2(ref _step2DeterCoefficient);
            pTree = mFridmanStahl.GetStep3(t);
            if (FridmanOnly == false)
            {
                pTree = getMortalityBengtssonSoderberg(t, pTree);
            }
        }
    }
}
