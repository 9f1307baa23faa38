/*
 * Produces per-species mortality proportions for a prediction unit and then rescales existing
 * single-tree mortalities to match them. The proportions come from fixed rates that depend on
 * whether the unit is in the south. For northern spruce they also depend on the after-period mean
 * age, excluding overstorey. CalibrateMortality calls GetMortality and pairs its result with the
 * input mortalities tree by tree.
 */
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.Mortality
{
    /// <summary>
    /// class that handles Bengsson mortality calculations
    /// </summary>
    public class MortalityBengtsson
    {
        /// <summary>
        /// Unit whose region, mean age and stem counts GetMortality reads on each call; nothing is
        /// cached, so results follow the unit's current state.
        /// </summary>
        private readonly PredictionUnit _pUnit;

        internal MortalityBengtsson(PredictionUnit pUnit)
        {
            this._pUnit = pUnit;
        }

        /// <summary>
        /// Calculates a mortality value for each species
        /// </summary>
        /// <returns></returns>
        internal SpeciesCollection GetMortality()
        {
            var p = new SpeciesCollection();
            var part = this._pUnit.SiteData.PartOfSweden;
            var meanAge = this._pUnit.Trees.After.MeanAgeTotalExclOverstorey;
            double spruceAgeFunc;

            // Northern spruce age function: below 100 it is 1 plus age/10 (age 50 gives 6); from
            // 100 it is 12 plus 2 per 20 years, capped at 17 (age 140 gives 16, age 160 or more
            // gives 17).
            if (meanAge < 100)
            {
                spruceAgeFunc = (meanAge / 10d) + 1d;
            }
            else
            {
                spruceAgeFunc = Math.Min(((meanAge - 100d) / 20d * 2d) + 12d, 17d);
            }

            var spc = this._pUnit.Trees.After.SpeciesNoOfStems;
            foreach (SpeciesGroupCode s in SpeciesCollection.Keys)
            {
                // Species with practically no stems get no entry in the result.
                if (spc[s] < 0.0001) continue;
                double value;
                switch (s)
                {
                    case SpeciesGroupCode.Pine:
                        value = part == PartOfSweden.South ? 0.38 : 0.14;
                        break;
                    case SpeciesGroupCode.Spruce:
                        // With spruceAgeFunc 12 the northern spruce value is about 0.3001, which
                        // becomes about 0.015 after the division by 20 below.
                        value = part == PartOfSweden.South ? 0.36 : -0.000236 + 0.0250275 * spruceAgeFunc;
                        break;
                    case SpeciesGroupCode.Birch:
                        value = part == PartOfSweden.South ? 0.46 : 0.78;
                        break;
                    default:
                        value = part == PartOfSweden.South ? 0.46 : 0.35;
                        break;
                }
                // Every table value is divided by 20 and clamped to 0..1, so southern pine gets
                // 0.38 / 20 = 0.019.
                value = value / 20d;
                value = HMath.MinMax(0.0, value, 1.0);
                if (value < 0 || double.IsNaN(value)) throw new HeurekaModelErrorException("Invalid mortality proportion, must be >= 0");

                p[s] = value;
            }

            return p;
        }

        /// <summary>
        /// Calibrates mortalities
        /// </summary>
        internal MortalityForTrees CalibrateMortality(System.Collections.Generic.IList<ITree> trees, MortalityForTrees morts)
        {
            // The quotient of the target proportions and the input per-species basal-area
            // mortality is indexed by each tree's species below and used as a multiplier.
            SpeciesCollection calibratedProportions = this.GetMortality();
            SpeciesCollection actualProportions = calibratedProportions / morts.MortalityBasalAreaPerSpecies;
            double[] calMortalities = new double[trees.Count];

            for (int i = 0; i < trees.Count; i++)
            {
                ITree tree = trees[i];
                // Relies on morts.TreeMortalities matching trees in order and being at least as
                // long; each scaled value is capped at 1.
                calMortalities[i] = morts.TreeMortalities[i] * actualProportions[tree.SpeciesGroup];
                if (calMortalities[i] > 1) calMortalities[i] = 1.0;
            }
            // The result carries the target proportions, not per-species sums recomputed from the
            // capped tree values.
            return new MortalityForTrees(calMortalities, calibratedProportions);
        }
    }
}
