/*
 * Reassigns treatment units between control categories from one period to the next, so that each
 * category's share of the area follows the new period's target percentages while most units keep
 * their category. Period 0 uses the base assigner. Each later period checks whether the targets
 * changed, and if so measures each category's gap between its actual share in the last assignment
 * and its new target. It converts those gaps to area and moves randomly chosen units from
 * categories with a surplus to categories short of area, working on a clone of the last
 * assignment. The result and the period are kept in fields, so the first call must be for period
 * 0.
 */
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling {
    public class DynamicPercentageControlCategoryAssigner : DefaultControlCategoryAssigner {
        private Random _random;
        /// <summary>
        /// Assignment returned by the previous call; each later period starts from a clone of it.
        /// </summary>
        private AssignedControlCategories _lastCategories;
        public DynamicPercentageControlCategoryAssigner(Random random) : base(random) {
            _random = random;
        }

        public override AssignedControlCategories AssignControlCategories(ForestDomain forestDomain, IList<TreatmentUnit> treatmentUnits, int period) {
            try {
                // Period 0 has no earlier assignment to adjust, so the base result is used and
                // kept as the starting point.
                if (period == 0) {
                    AssignedControlCategories cats = base.AssignControlCategories(forestDomain, treatmentUnits, period);
                    _lastCategories = cats;
                    return cats;
                }

                IDictionary<IControlCategory, double> oldCategories = GetControlCategoryAreas(forestDomain, _lastPeriod); // Those are in %
                IDictionary<IControlCategory, double> categories = GetControlCategoryAreas(forestDomain, period);
                // Keys present in only one dictionary count with their full value; an empty result
                // also passes the no-change check below.
                IDictionary<IControlCategory, double> change = difference(oldCategories, categories);

                // Branch: no changes
                if (change.All(kv => kv.Value.Equals(0.0))) {
                    return _lastCategories; // no changes needed
                }

                double totalArea = CalculateTotalArea(treatmentUnits);

                // Update oldCategories to contain the actual CCs instead of their areas:
                foreach (ControlCategoryTreatmentUnits ccTus in _lastCategories) {
                    // Percentage of the total adjusted area, counting production units only like
                    // the total. If the total is zero, this gives NaN or infinity.
                    double percentage = 100.0 * ccTus.TreatmentUnits.Where(t => t.TreatmentUnitType != CommonForestModels.TreatmentUnitType.NatureConservation).Sum(t => t.AdjustedAreaFactor) / totalArea;
                    oldCategories[ccTus.ControlCategory] = percentage;
                }

                // The baseline is now the share the last assignment actually reached rather than
                // the previous targets.
                change = difference(oldCategories, categories);

                // Convert percentages to area
                foreach (IControlCategory cc in change.Keys.ToList()) {
                    // Example: a gap of -5 % with a total of 200 becomes -10; negative means
                    // surplus to give away, positive means area to receive.
                    change[cc] *= 0.01 * totalArea;
                }

                removeAllZeroValues(change);

                AssignedControlCategories newCategories = _lastCategories.Clone();

                // Make the assignment
                while (change.Sum(c => Math.Abs(c.Value)) > 0.00001) {
                    // A single remaining gap has no partner to trade with, so the loop stops.
                    if (change.Count == 1) {
                        break;
                    }
                    IControlCategory keyOfValueToMove;
                    if (change.Count == 2) {
                        keyOfValueToMove = change.GetKeyWithLowestValue();
                    } else {
                        // With three or more gaps the smallest in size is settled first. Example:
                        // {A:-30, B:10, C:20} picks B and takes 10 from A, the largest surplus,
                        // leaving {A:-20, C:20}; the two-entry case then moves 20 from A to C.
                        keyOfValueToMove = change.GetKeyWithLowestValue(k => Math.Abs(k.Value));
                    }
                    double valueToMove = change[keyOfValueToMove];
                    
                    IControlCategory source, target;
                    if (valueToMove < 0) {
                        source = keyOfValueToMove;
                        target = change.GetKeyWithHighestValue();
                        var tUnitsToMove = findTreatmentUnitsToMove(newCategories, source, valueToMove * -1);
                        moveTreatmentUnits(newCategories, tUnitsToMove, source, target);
                        // The bookkeeping uses the requested amount, not the area of the units
                        // actually chosen, so a gap is closed here even when the random pick moved
                        // somewhat more or less.
                        change[source] = 0;
                        change[target] += valueToMove;
                    } else { // Value positive
                        source = change.GetKeyWithLowestValue();
                        target = keyOfValueToMove;
                        var tUnitsToMove = findTreatmentUnitsToMove(newCategories, source, valueToMove);
                        moveTreatmentUnits(newCategories, tUnitsToMove, source, target);
                        change[source] += valueToMove;
                        change[target] = 0;
                    }
                    removeAllZeroValues(change);
                }

                _lastCategories = newCategories;
                return newCategories;
            } finally {
                // Runs on every exit, including the early returns and exceptions, so the next call
                // compares against this period's targets.
                _lastPeriod = period;
            }
        }

        /// <summary>
        /// Draws units at random from a copy of the source category until the gathered adjusted
        /// area reaches areaToMove or no units remain. A unit that would overshoot is taken with
        /// probability equal to the fraction of its area still needed, otherwise it is dropped. For
        /// example, with 2 of 3 gathered, a unit of 4 is taken one time in four. Unlike the
        /// percentages above, every unit type counts here.
        /// </summary>
        private TreatmentUnitCollection findTreatmentUnitsToMove(AssignedControlCategories assignment, IControlCategory source, double areaToMove) {
            double area = 0;
            TreatmentUnitCollection choicesLeft = new TreatmentUnitCollection(assignment[source]);
            TreatmentUnitCollection tUnitsToMove = new TreatmentUnitCollection();
            while (area < areaToMove && choicesLeft.Count > 0) {
                TreatmentUnit choice = this.randomElement(choicesLeft, _random);
                double choiceArea = choice.AdjustedAreaFactor;
                if (area + choiceArea > areaToMove) {
                    double fractionOfArea = (areaToMove - area) / choiceArea;
                    if (_random.NextDouble() > fractionOfArea) {
                        // No pick
                        choicesLeft.Remove(choice);
                        continue;
                    }
                }
                // Pick
                area += choiceArea;
                tUnitsToMove.Add(choice);
                choicesLeft.Remove(choice);
            }
            return tUnitsToMove;
        }

        private T randomElement<T>(IList<T> collection, Random random) {
            // The upper bound of Next is exclusive, so the index is always valid for the non-empty
            // list the caller passes.
            int index = random.Next(0, collection.Count);
            return collection[index];
        }

        /// <summary>
        /// Changes the given assignment in place, one unit at a time.
        /// </summary>
        private void moveTreatmentUnits(AssignedControlCategories assignment, TreatmentUnitCollection tUnitsToMove, IControlCategory source, IControlCategory target) {
            foreach (TreatmentUnit tUnit in tUnitsToMove) {
                assignment[source].Remove(tUnit);
                assignment[target].Add(tUnit);
            }
        }

        private void removeAllZeroValues(IDictionary<IControlCategory, double> change) {
            // Iterates a copied key list so that entries can be removed. The 0.0001 cutoff per
            // entry is larger than the loop's 0.00001 total, so tiny gaps are dropped rather than
            // traded.
            foreach (IControlCategory key in change.Keys.ToList()) {
                if (Math.Abs(change[key]) < 0.0001) {
                    change.Remove(key);
                }
            }
        }

        /// <summary>
        /// Returns new minus old per category. A key only in the new map keeps its value, and a key
        /// only in the old map gets its negation. Example: old {A:60, B:40} and new {A:50, C:50}
        /// give {A:-10, C:50, B:-40}.
        /// </summary>
        private IDictionary<IControlCategory, double> difference(IDictionary<IControlCategory, double> oldCategories, IDictionary<IControlCategory, double> categories) {
            Dictionary<IControlCategory, double> change = new Dictionary<IControlCategory, double>();

            foreach (KeyValuePair<IControlCategory, double> pair in categories) {
                double oldPercentage;
                if (oldCategories.TryGetValue(pair.Key, out oldPercentage)) {
                    change[pair.Key] = pair.Value - oldPercentage;
                }
                else {
                    change[pair.Key] = pair.Value;
                }
            }

            foreach (KeyValuePair<IControlCategory, double> oldPair in oldCategories) {
                if (!categories.ContainsKey(oldPair.Key)) {
                    change[oldPair.Key] = -oldPair.Value;
                }
            }

            return change;
        }

        override protected IDictionary<IControlCategory, double> GetControlCategoryAreas(ForestDomain domain, int period) {
            IDictionary<IControlCategory, double> categories;
            // The target percentages for the period are delivered through the out parameter.
            ForestDomainTemplate.GetControlCategories(domain, period, out categories);
            return categories;
        }
    }
}
