/*
 * Splits treatment units among a forest domain's control categories by share of area, picking
 * units at random until each category reaches its target area. The public method turns each
 * category's percentage into a target area based on the units' total area. The protected overload
 * first reuses earlier assignments and then fills the categories in dictionary order. Assignments
 * are remembered per unit Guid across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    public class DefaultControlCategoryAssigner : IControlCategoryAssigner
    {
        private Random _random;

        protected int _lastPeriod;
        protected readonly IDictionary<Guid, IControlCategory> _lastAssignment;

        public DefaultControlCategoryAssigner(Random random)
        {
            _random = random;
            _lastAssignment = new Dictionary<Guid, IControlCategory>();
        }

        public virtual AssignedControlCategories AssignControlCategories(ForestDomain domain, IList<TreatmentUnit> treatmentUnits, int period)
        {
            var ccConnections = GetControlCategoryAreas(domain, period);
            var totalArea = this.CalculateTotalArea(treatmentUnits);
            // Each value is a percentage of the total area: with a total of 200 and a share of 30,
            // the target is 200 * 0.01 * 30 = 60.
            var targetAreas = ccConnections.ToDictionary(cc => cc.Key, cc => totalArea * 0.01 * cc.Value);
            var retval = AssignControlCategories(domain, treatmentUnits, period, ccConnections, targetAreas);
            // This is set after the assignment, so the next call's UseCachedAssignment sees this
            // call's period. Before any call it is 0.
            _lastPeriod = period;
            return retval;
        }

        protected virtual AssignedControlCategories AssignControlCategories(ForestDomain domain, IList<TreatmentUnit> treatmentUnits, int period,
            IDictionary<IControlCategory, double> treatmentControlCategories, IDictionary<IControlCategory, double> targetArea)
        {
            // Works on a copy so that removing assigned units leaves the caller's list untouched.
            List<TreatmentUnit> tUnits = new List<TreatmentUnit>(treatmentUnits);
            Dictionary<IControlCategory, double> areaControlCategories = new Dictionary<IControlCategory, double>();

            AssignedControlCategories retval = new AssignedControlCategories(domain);

            if (UseCachedAssignment(domain, _lastPeriod, period))
            {
                // Runs backwards so that RemoveAt does not shift units not yet visited. A reused
                // unit counts toward its old category's area and can meet that target before any
                // random pick.
                for (int i = (tUnits.Count - 1); i >= 0; i--)
                {
                    var tUnit = tUnits[i];
                    IControlCategory assignment;
                    if (_lastAssignment.TryGetValue(tUnit.TreatmentUnitGuid, out assignment))
                    {
                        retval.AddTreatmentUnit(tUnit, assignment);
                        tUnits.RemoveAt(i);
                        if (!areaControlCategories.ContainsKey(assignment))
                            areaControlCategories.Add(assignment, 0.0);
                        areaControlCategories[assignment] += tUnit.AdjustedAreaFactor;
                    }
                }
            }

            int cats = 0;
            foreach (ControlCategory cc in treatmentControlCategories.Keys)
            {
                if (!areaControlCategories.ContainsKey(cc))
                    areaControlCategories.Add(cc, 0.0);

                cats++;
                // The last category in enumeration order takes every remaining unit whatever its
                // target. With no categories at all, only reused units reach the result.
                if (cats == treatmentControlCategories.Keys.Count)
                {
                    while (tUnits.Count > 0)
                    {
                        var tUnit = tUnits[0];
                        retval.AddTreatmentUnit(tUnit, cc);
                        _lastAssignment[tUnit.TreatmentUnitGuid] = cc;
                        tUnits.Remove(tUnit);
                    }
                    continue;
                }

                while (areaControlCategories[cc] < targetArea[cc])
                {
                    int c = tUnits.Count;
                    if (c == 0) break;
                    int ind = _random.Next(c);
                    TreatmentUnit tUnit = tUnits[ind];
                    // Stops at the first unit that would overshoot the target by more than 1e-06
                    // and does not try another. With a target of 60, an area of 55 and a unit of
                    // 10, the category ends at 55.
                    if (areaControlCategories[cc] + tUnit.AdjustedAreaFactor > targetArea[cc] + 1e-06)
                        break;
                    areaControlCategories[cc] += tUnit.AdjustedAreaFactor;
                    retval.AddTreatmentUnit(tUnit, cc);
                    _lastAssignment[tUnit.TreatmentUnitGuid] = cc;
                    tUnits.Remove(tUnit);

                }

            }
            return retval;
        }

        protected virtual bool UseCachedAssignment(ForestDomain domain, int lastPeriod, int period)
        {
            // The base always reuses earlier assignments; an override can decide from the previous
            // and current period.
            return true;
        }

        protected virtual IDictionary<IControlCategory, double> GetControlCategoryAreas(ForestDomain domain, int period)
        {
            IDictionary<IControlCategory, double> ccConnections;
            // The base passes 0 here and does not use period.
            ForestDomainTemplate.GetControlCategories(domain, 0, out ccConnections);
            return ccConnections;
        }

        protected double CalculateTotalArea(IList<TreatmentUnit> treatmentUnits)
        {
            double retval = 0;

            foreach (TreatmentUnit tUnit in treatmentUnits)
            {
                // Nature conservation units are left out of the total, which lowers every target,
                // but they are still assigned.
                if (tUnit.TreatmentUnitType != CommonForestModels.TreatmentUnitType.NatureConservation)
                    retval += tUnit.AdjustedAreaFactor;
            }

            return retval;
        }
    }
}
