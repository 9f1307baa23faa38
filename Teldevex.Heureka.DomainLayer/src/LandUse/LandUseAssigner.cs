/*
 * Assigns the land use of treatment units period by period (TreatmentUnit.LandUseArray).
 * - Period 0 starts from the recorded land use (external data) or productive forest.
 * - Each later period carries the previous period's land use forward. A unit in transition
 *   (LandUse differs from LandUseBefore) finishes it when it has been in transition for the
 *   transition's years (the default years where the transition gives none); the period then
 *   records the finished change and the unit leaves transition.
 * - Planned transitions (LandUseTransition) active in the period move units whose land use is in
 *   the transition's Before set, and that are not in transition already, to After: units are
 *   drawn in random order (seeded) until the transition's area, or its share of the candidate
 *   area, is reached. With no years in transition the change finishes at once.
 * Without transitions (as the treatment unit engine builds it) the land use is only carried
 * forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.LandUse
{
    public class LandUseAssigner
    {
        private readonly IList<LandUseTransition> _transitions;
        private readonly int _defaultYearsInTransition;
        private readonly Random _random;

        /// <param name="transitions">Planned land use changes; null for none.</param>
        /// <param name="defaultYearsInTransition">Years a unit stays in transition where a
        /// transition gives none; null for 0.</param>
        /// <param name="random">Draws the units that change; null for a fixed seed.</param>
        public LandUseAssigner(IEnumerable<LandUseTransition> transitions, int? defaultYearsInTransition, Random random)
        {
            _transitions = transitions?.ToList() ?? new List<LandUseTransition>();
            _defaultYearsInTransition = Math.Max(0, defaultYearsInTransition ?? 0);
            _random = random ?? new Random(4000);
        }

        /// <summary>
        /// Sets the land use of the given period for each unit. A period that already has a land
        /// use is left as it is unless reassign is true.
        /// </summary>
        public void AssignLandUse(IEnumerable<TreatmentUnit> treatmentUnits, int period, bool reassign)
        {
            var units = treatmentUnits.Where(tu => tu != null && period < tu.LandUseArray.Length).ToList();
            var assigned = new List<TreatmentUnit>();
            foreach (var tu in units)
            {
                if (tu.LandUseArray[period] != null && !reassign)
                {
                    continue;
                }
                tu.LandUseArray[period] = carryForward(tu, period);
                assigned.Add(tu);
            }

            foreach (var transition in _transitions.Where(t => isActive(t, period)))
            {
                applyTransition(transition, assigned, period);
            }
        }

        private LandUsePeriod carryForward(TreatmentUnit tu, int period)
        {
            LandUsePeriod previous = period > 0 ? tu.LandUseArray[period - 1] : null;
            if (previous == null)
            {
                var first = new LandUsePeriod(tu, period);
                if (period == 0 && tu.TreatmentUnitExternalData != null)
                {
                    first.LandUse = tu.GetLandUseCode(0);
                }
                first.YearOfLastChange = first.Year;
                return first;
            }

            var current = previous.Clone();
            current.Year = tu.GetYear(period);
            current.NFILandUse = previous.NFILandUse;
            if (current.InTransition && current.NumYearsInTransition >= yearsInTransition(current))
            {
                current.FinishedTransition = true;
                current.FinishedTransitionFromCode = current.LandUseBefore;
                current.FinishedTransitionToCode = current.LandUse;
                current.LandUseBefore = null;
            }
            return current;
        }

        private int yearsInTransition(LandUsePeriod landUse)
        {
            var transition = _transitions.FirstOrDefault(t => landUse.LandUse == t.After &&
                landUse.LandUseBefore.HasValue && t.Before != null && t.Before.Contains(landUse.LandUseBefore.Value));
            return transition?.YearsInTransition ?? _defaultYearsInTransition;
        }

        private static bool isActive(LandUseTransition transition, int period)
        {
            return (!transition.StartPeriod.HasValue || period >= transition.StartPeriod.Value) &&
                   (!transition.EndPeriod.HasValue || period <= transition.EndPeriod.Value);
        }

        private void applyTransition(LandUseTransition transition, IList<TreatmentUnit> units, int period)
        {
            if (transition.Before == null || transition.Before.Count == 0)
            {
                return;
            }
            var candidates = units.Where(tu =>
            {
                var landUse = tu.LandUseArray[period];
                return landUse?.LandUse != null && !landUse.InTransition && !landUse.FinishedTransition &&
                       transition.Before.Contains(landUse.LandUse.Value) && landUse.LandUse.Value != transition.After;
            }).ToList();
            if (candidates.Count == 0)
            {
                return;
            }

            double candidateArea = candidates.Sum(tu => tu.Area);
            double targetArea = transition.AreaToTransition > 0
                ? transition.AreaToTransition
                : candidateArea * transition.PercentToTransition / 100.0;
            if (targetArea <= 0)
            {
                return;
            }

            double changedArea = 0;
            foreach (var tu in candidates.OrderBy(_ => _random.Next()))
            {
                if (changedArea >= targetArea)
                {
                    break;
                }
                var landUse = tu.LandUseArray[period];
                landUse.LandUseBefore = landUse.LandUse;
                landUse.LandUse = transition.After;
                landUse.YearOfLastChange = landUse.Year;
                landUse.StartedTransition = true;
                if ((transition.YearsInTransition ?? _defaultYearsInTransition) <= 0)
                {
                    landUse.FinishedTransition = true;
                    landUse.FinishedTransitionFromCode = landUse.LandUseBefore;
                    landUse.FinishedTransitionToCode = landUse.LandUse;
                    landUse.LandUseBefore = null;
                }
                changedArea += tu.Area;
            }
        }
    }
}
