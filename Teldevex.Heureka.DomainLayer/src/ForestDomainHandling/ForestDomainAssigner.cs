/*
 * Sorts treatment units into the forest domains of a template: each unit goes to the first active
 * domain, in the template's order, whose conditions its initial state meets; the default domain,
 * last, takes the rest. Units are read from the project's forest database a batch at a time, and
 * each domain keeps the units it got.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    internal class ForestDomainAssigner
    {
        private const int BatchSize = 200;
        private readonly ForestDomainTemplate _template;

        public ForestDomainAssigner(ForestDomainTemplate template)
        {
            _template = template;
        }

        /// <summary>
        /// True when no active domain other than the default one exists, so no unit needs to be
        /// read to be assigned.
        /// </summary>
        public bool OnlyHasDefaultDomain => _template.ActiveForestDomains.All(fd => fd.IsDefault);

        /// <summary>
        /// The units of each active domain; progress is called once a unit and stops the
        /// assignment when it returns true.
        /// </summary>
        public IDictionary<ForestDomain, IList<TreatmentUnitInfo>> AssignForestDomains(ICollection<TreatmentUnitInfo> treatmentUnits, Func<bool> progress)
        {
            var domains = _template.ActiveForestDomains;
            var result = domains.ToDictionary(fd => fd, fd => (IList<TreatmentUnitInfo>)new List<TreatmentUnitInfo>());
            if (OnlyHasDefaultDomain)
            {
                var defaultDomain = domains.FirstOrDefault();
                foreach (var tUnit in treatmentUnits)
                {
                    if (progress?.Invoke() ?? false)
                    {
                        return result;
                    }
                    result[defaultDomain].Add(tUnit);
                }
            }
            else
            {
                var analysisArea = _template.Project.GetItem<AnalysisArea>();
                var forestManager = analysisArea.GetForestManager();
                var resultControlCategory = ControlCategory.GetDefault(_template.Project, ControlCategoryType.ControlCategory);
                var infos = treatmentUnits.ToDictionary(t => t.Guid);
                foreach (var batch in treatmentUnits.Select((t, i) => (t, i)).GroupBy(x => x.i / BatchSize, x => x.t))
                {
                    foreach (var tUnit in forestManager.GetTreatmentUnits(batch.ToList(), 1))
                    {
                        if (progress?.Invoke() ?? false)
                        {
                            return result;
                        }
                        var domain = domains.FirstOrDefault(fd => fd.CheckCondition(tUnit, resultControlCategory));
                        if (domain != null)
                        {
                            result[domain].Add(infos[tUnit.TreatmentUnitGuid]);
                        }
                    }
                }
            }
            foreach (var kvp in result)
            {
                kvp.Key.SetTreatmentUnits(kvp.Value);
            }
            return result;
        }
    }
}
