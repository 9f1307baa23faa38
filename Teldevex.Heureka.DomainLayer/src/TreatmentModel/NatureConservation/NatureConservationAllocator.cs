/*
 * Chooses the trees a felling leaves for nature conservation, from the treatment model control
 * table's settings:
 * - Retention trees (RetainTrees): the amount is TreeRetentionConditionValue, read as trees per
 *   hectare, trees per treatment unit, m3 per hectare or m3 per treatment unit
 *   (TreeRetentionCondition); per-unit amounts are spread over the unit's area, so every plot
 *   keeps the same amount per hectare. Trees are taken priority by priority (RetentionPriority:
 *   species and smallest diameter, in list order), within a priority the thickest first, or in a
 *   seeded random order when the classes are shuffled; the last tree needed is split so that the
 *   amount is met exactly. Chosen stems are marked Retained after the cut (and also before it when
 *   the marking is to last); fellings skip trees marked Retained.
 * - High stumps (CreateHighStumps): HighStumpsCount (HighStumpsCountThinning at thinning) stems
 *   per hectare of the trees to be cut, chosen by HighStumpPriority (HighStumpPriorityThinning) in
 *   the same way, are booked as high stumps of the period. Their volume (Tree.VolumeHighStump)
 *   is left to the bucking of the value model.
 * A tree belongs to the first priority naming its species, else to the first naming its species
 * group; trees of no priority are not chosen.
 * SetAside parts the units of a domain for the treatment program managers: the set-aside parts of
 * stands (units with a parent stand, within it or as its edge zone, as the treatment program
 * generator recognises them) go to a list of their own, whose programs follow their parents'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.NatureConservation;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation
{
    public class NatureConservationAllocator
    {
        private readonly NatureConservationControlTable _natureConservationTable;
        private readonly TreatmentModelControlTable _treatmentModelTable;

        public NatureConservationAllocator(NatureConservationControlTable natureConservationTable, TreatmentModelControlTable treatmentModelTable)
        {
            _natureConservationTable = natureConservationTable;
            _treatmentModelTable = treatmentModelTable;
        }

        /// <summary>
        /// Marks the retention trees of every plot of the unit.
        /// </summary>
        /// <param name="splitTrees">Split the last tree needed so that the amount is met exactly;
        /// otherwise whole trees are taken until the amount is reached.</param>
        /// <param name="shuffleClasses">Random order within each priority instead of thickest first.</param>
        /// <param name="lasting">Mark the trees Retained before the cut too, so they stay retention
        /// trees in later periods.</param>
        public void RetainTrees(TreatmentUnit tu, bool splitTrees, bool shuffleClasses, bool lasting)
        {
            var priority = _treatmentModelTable.RetentionPriority;
            double amount = _treatmentModelTable.TreeRetentionConditionValue;
            if (priority == null || priority.Restrictions.Count == 0 || amount <= 0)
            {
                return;
            }
            var condition = _treatmentModelTable.TreeRetentionCondition;
            bool byVolume = condition == TreeRetentionCondition.VolumePerArea || condition == TreeRetentionCondition.VolumePerUnit;
            bool perUnit = condition == TreeRetentionCondition.TreesPerUnit || condition == TreeRetentionCondition.VolumePerUnit;
            if (perUnit)
            {
                if (tu.Area <= double.Epsilon)
                {
                    return;
                }
                amount /= tu.Area;
            }

            var random = new Random(tu.TreatmentUnitGuid.GetHashCode() + tu.CurrentPeriod);
            foreach (var p in tu.PredictionUnits)
            {
                double expansion = p.TreeExpansionFactor;
                if (expansion <= double.Epsilon)
                {
                    continue;
                }
                double remaining = amount;
                foreach (var tree in orderedCandidates(p, priority, shuffleClasses, random, t => !t.IsTypeOf(TreeType.Retained)))
                {
                    if (remaining <= 1e-9)
                    {
                        break;
                    }
                    double perStem = byVolume ? tree.Volume : 1.0;
                    if (perStem <= double.Epsilon)
                    {
                        continue;
                    }
                    double treeAmount = tree.StemsResidual * expansion * perStem;
                    Tree retained = tree;
                    if (treeAmount > remaining && splitTrees)
                    {
                        float stemsToKeepAside = (float)(tree.StemsResidual - remaining / (expansion * perStem));
                        if (stemsToKeepAside > 0f)
                        {
                            // The split part is the one that stays for felling; this tree keeps the
                            // stems to retain.
                            var rest = tree.SplitTree(stemsToKeepAside);
                            p.Trees.Add(rest);
                        }
                        treeAmount = tree.StemsResidual * expansion * perStem;
                    }
                    retained.TreeTypeResidual |= TreeType.Retained;
                    if (lasting)
                    {
                        retained.TreeType |= TreeType.Retained;
                    }
                    remaining -= treeAmount;
                }
                p.Trees.UpdateTrees(false);
            }
        }

        /// <summary>
        /// Books the high stumps of the period on the trees to be cut.
        /// </summary>
        public void CreateHighStumps(TreatmentUnit tu, bool thinning = false)
        {
            double perHectare = thinning ? _treatmentModelTable.HighStumpsCountThinning : _treatmentModelTable.HighStumpsCount;
            var priority = thinning ? _treatmentModelTable.HighStumpPriorityThinning : _treatmentModelTable.HighStumpPriority;
            if (priority == null || priority.Restrictions.Count == 0 || perHectare <= 0)
            {
                return;
            }
            int period = tu.CurrentPeriod;
            var random = new Random(tu.TreatmentUnitGuid.GetHashCode() + period + 1);
            foreach (var p in tu.PredictionUnits)
            {
                double expansion = p.TreeExpansionFactor;
                if (expansion <= double.Epsilon)
                {
                    continue;
                }
                double remaining = perHectare;
                foreach (var tree in orderedCandidates(p, priority, _treatmentModelTable.ShuffleRetentionClasses, random,
                    t => (t.TreeTypeResidual & TreeType.Retained) == 0))
                {
                    if (remaining <= 1e-9)
                    {
                        break;
                    }
                    double stemsPerHectare = Math.Min(tree.StemsResidual * expansion, remaining);
                    tree.StemsHighStumpArray[period] = (float)(stemsPerHectare / expansion);
                    remaining -= stemsPerHectare;
                }
            }
        }

        private static IEnumerable<Tree> orderedCandidates(PredictionUnit p, TreeRetentionPriority priority, bool shuffle, Random random, Func<Tree, bool> eligible)
        {
            var restrictions = priority.Restrictions;
            var byPriority = new List<Tree>[restrictions.Count];
            foreach (Tree t in p.Trees.TreesOnly)
            {
                if (t.StemsResidual <= 0f || !eligible(t))
                {
                    continue;
                }
                int index = restrictions.FindIndex(r => r.Species == t.Species);
                if (index < 0)
                {
                    index = restrictions.FindIndex(r => r.SpeciesGroup == t.SpeciesGroup);
                }
                if (index < 0 || t.Diameter < restrictions[index].MinDiameter)
                {
                    continue;
                }
                (byPriority[index] ?? (byPriority[index] = new List<Tree>())).Add(t);
            }
            foreach (var trees in byPriority.Where(l => l != null))
            {
                var ordered = shuffle
                    ? trees.OrderBy(_ => random.Next()).ToList()
                    : trees.OrderByDescending(t => t.Diameter).ToList();
                foreach (var t in ordered)
                {
                    yield return t;
                }
            }
        }

        /// <summary>
        /// Moves the set-aside parts of stands out of treatmentUnits into setAsides, keeping the
        /// order of both. True when cancel says the user cancelled.
        /// </summary>
        public bool SetAside(List<TreatmentUnit> treatmentUnits, out List<TreatmentUnit> setAsides, Func<bool> cancel)
        {
            setAsides = new List<TreatmentUnit>();
            var managed = new List<TreatmentUnit>();
            foreach (var unit in treatmentUnits)
            {
                if (cancel != null && cancel())
                {
                    return true;
                }
                bool setAside = unit.ParentTreatmentUnitGuid != null &&
                    (unit.SetAsideType == SetAsideType.WithinStand || unit.SetAsideType == SetAsideType.EdgeZone);
                (setAside ? setAsides : managed).Add(unit);
            }
            treatmentUnits.Clear();
            treatmentUnits.AddRange(managed);
            return false;
        }
    }
}
