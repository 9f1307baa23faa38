using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// The control categories per generation that the treatment units of a domain are generated
    /// under: each connection's first generation category with its second generation categories,
    /// looked up once in the project (the generation runs on several threads).
    /// </summary>
    public class ControlCategorySelector
    {
        private readonly HashSet<Guid> _treatmentUnits;
        private readonly List<IControlCategoryPerGeneration> _categories;

        public ControlCategorySelector(IProject project, IEnumerable<TreatmentUnit> treatmentUnits, IEnumerable<IControlCategoryPerGeneration> categories)
        {
            _treatmentUnits = new HashSet<Guid>(treatmentUnits.Select(tu => tu.TreatmentUnitGuid));
            _categories = categories.Select(c => (IControlCategoryPerGeneration)new ControlCategorySet
            {
                Generation1Category = c.Generation1Category,
                Generation2Categories = c is ControlCategoryConnection connection
                    ? connection.Generation2CategoriesGuids.Select(g => project.GetItem(typeof(ControlCategory), g) as IControlCategory).Where(cc => cc != null).ToList()
                    : c.Generation2Categories.ToList()
            }).ToList();
        }

        public IEnumerable<IControlCategoryPerGeneration> ControlCategoriesFor(Guid treatmentUnitGuid)
        {
            if (!_treatmentUnits.Contains(treatmentUnitGuid))
            {
                throw new ArgumentException("The treatment unit is not one of the selector's units.", nameof(treatmentUnitGuid));
            }
            return _categories;
        }
    }
}
