/*
 * Produces per-tree SNS mortality. Each tree's step 3 probability is multiplied by a factor so
 * that the stand's expected mortality basal area equals step 2 times total basal area. Each result
 * is capped at 1, checked, and then multiplied by step 1.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality {
    public class MortalitySingleTreeSNS : MortalitySingleTreeBase {
        public override string Name {
            get { return "SNS mortality"; }
        }

        public MortalitySingleTreeSNS() {
        }

        public MortalitySingleTreeSNS(ProductionModelControlTable prodModelControlTable)
            : base(prodModelControlTable) {
        }

        public override double[] CalculateMortalitySingleTree(PredictionUnit pUnit, IList<ITree> trees) {
            int nTrees = trees.Count;
            // An empty list returns null rather than an empty array.
            if (nTrees <= 0)
                return null;

            MortalitySNS snsM = new MortalitySNS(pUnit);
            double[] mort = new double[nTrees];
            double step1 = snsM.GetStep1();
            double step2 = snsM.GetStep2();
            double factor;

            for (int i = 0; i < nTrees; i++) {
                mort[i] = snsM.GetStep3(trees[i]);
            }

            factor = getCorrectionFactor(pUnit, trees, pUnit.Trees.After.BasalArea, step2, mort);

            for (int i = 0; i < nTrees; i++) {
                double m = mort[i];
                m = Math.Min(1, m * factor);
                if (m < 0 || double.IsNaN(m))
                    throw new HeurekaModelErrorException("Invalid mortality, must be >= 0");
                mort[i] = m * step1;
            }

            return mort;
        }

        /// <summary>
        /// The factor is totalBA·pBa divided by the sum of BasalArea·StemsResidual·mort, scaled by
        /// TreeExpansionFactor·0.0001. For example, a target of 20·0.05 = 1 against a summed value
        /// of 2 gives 0.5. A zero total or sum returns 0, which makes every tree's mortality 0.
        /// </summary>
        protected double getCorrectionFactor(PredictionUnit p, IList<ITree> trees, double totalBasalArea, double pBa, double[] mort) {
            if (totalBasalArea > 0) {
                double mortalityBasalArea = 0;
                int curNoTrees = mort.Length;
                for (int i = 0; i < curNoTrees; i++) {
                    ITree aTree = trees[i];
                    mortalityBasalArea += aTree.BasalArea * aTree.StemsResidual * mort[i];
                }
                mortalityBasalArea *= p.TreeExpansionFactor * 0.0001;
                if (mortalityBasalArea > 0)
                    return totalBasalArea * pBa / mortalityBasalArea;
            }
            return 0;
        }
    }
}
