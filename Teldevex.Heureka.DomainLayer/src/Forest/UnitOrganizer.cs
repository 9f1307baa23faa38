/*
 * Reduces and reshapes the prediction units of treatment units. The selection methods randomly
 * remove units from each treatment unit's own collection until a target count is reached, then
 * reassign weights, so calling them changes the caller's data. The split method builds a new
 * sapling unit and a new tree unit, with areas proportional to their plot counts.
 */
using System.Linq;
using Teldevex.Heureka.BaseLayer.HeurekaMath;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public static class UnitOrganizer
    {
        /// <summary>
        /// Removes a proportion of the units based on random selection
        /// </summary>
        /// <param name="t">Treatment unit</param>
        /// <param name="proportion">The max proportion that is allowed to pass</param>
        /// <param name="max">Max number of units allowed to pass</param>
        public static void SelectPredictionUnitsByRandom(TreatmentUnit t, double proportion, int max)
        {
            // For 10 units and a proportion of 0.35 the target is 3.5, which is truncated to 3
            // before HMath.MinMax combines it with 1 and max.
            var target = t.PredictionUnits.Count * proportion;
            int N = HMath.MinMax(1, (int)target, max);
            
            // The generator is created without a seed on each call, so the selection is not
            // reproducible.
            var r = new System.Random();

            // This is the unit's own collection, so removals change the treatment unit directly.
            PredictionUnitCollection pus = t.PredictionUnits;
            
            // Removes one random index at a time until N remain; nothing is removed when the count
            // is already N or fewer.
            while (pus.Count > N)
            {
                int removeIdx = r.Next(pus.Count);
                pus.RemoveAt(removeIdx);
            }

            // Called after removal, so reassignment sees only the remaining units.
            t.ReassignWeights();

        }

        /// <summary>
        /// For many prediction units at a special selection probability set, remove prediction units with random selection.
        /// </summary>
        /// <param name="tCol">Prediction unit</param>
        /// <param name="proportion">The max proportion that is allowed to pass</param>
        /// <param name="max">Max number of units allowed to pass</param>
        public static void SelectPredictionUnitsByRandom(System.Collections.Generic.IList<TreatmentUnit> tCol, double proportion, int max)
        {
            // Each unit is thinned independently, with its own random generator.
            foreach (var t in tCol)
            {
                SelectPredictionUnitsByRandom(t, proportion, max);
            }
        }

        /// <summary>
        /// Splits the prediction unit into two units. One for saplings and one for trees
        /// </summary>
        /// <param name="tUnit">The unit to split</param>
        /// <returns>The list of valid splitted units.</returns>
        [System.Obsolete("Check that this method works regarding area factor and impediment for the created treatment units before using it")]
        public static TreatmentUnitCollection SplitTreatmentUnits(TreatmentUnit tUnit)
        {
            bool hasTrees = false;
            bool hasSaplings = false;
            var numTrees = 0;
            var numSaplings = 0;
            var numInvalid = 0;

            // Plots are counted by their type before treatment; any other type counts as invalid
            // and is left out of the split.
            foreach (PredictionUnit pu in tUnit.PredictionUnits)
            {
                switch (pu.Before.PlotType)
                {
                    case CommonForestModels.PlotTypes.Trees:
                        hasTrees = true;
                        numTrees++;
                        break;
                    case CommonForestModels.PlotTypes.Saplings:
                        hasSaplings = true;
                        numSaplings++;
                        break;
                    default:
                        numInvalid++;
                        break;
                }
            }

            var res = new TreatmentUnitCollection();

            // Only a unit with both types is split; otherwise the empty collection is returned.
            if (hasSaplings && hasTrees)
            {
                var pusCount = (double)tUnit.PredictionUnits.Count;
                // Area is shared out by plot count and reduced by the invalid share. With area 10
                // and 6 sapling, 3 tree and 1 invalid plot, saplings get 10 × 6/10 × 0.9 = 5.4 and
                // trees get 10 × 3/10 × 0.9 = 2.7.
                var saplingArea = tUnit.Area * numSaplings / pusCount * (1.0 - numInvalid/pusCount);
                var treeArea = tUnit.Area * numTrees / pusCount * (1.0 - numInvalid / pusCount);

                // The suffix _1 marks the sapling unit and _2 the tree unit.
                var sSaplings = new TreatmentUnit(tUnit.MaxPeriod, saplingArea, tUnit.Description + "_1");
                var sTrees = new TreatmentUnit(tUnit.MaxPeriod, treeArea, tUnit.Description + "_2");

                foreach (PredictionUnit pu in tUnit.PredictionUnits)
                {
                    switch (pu.Before.PlotType)
                    {
                        case CommonForestModels.PlotTypes.Trees:
                            // Each plot is added as a clone made for its new parent unit.
                            sTrees.PredictionUnits.Add(pu.Clone(sTrees));
                            break;

                        case CommonForestModels.PlotTypes.Saplings:
                            sSaplings.PredictionUnits.Add(pu.Clone(sSaplings));
                            break;
                    }    
                }

                sTrees.ReassignWeights();
                sSaplings.ReassignWeights();

                // The sapling unit always comes first in the result.
                res.Add(sSaplings);
                res.Add(sTrees);
            }
            return res;
        }
    }
}
