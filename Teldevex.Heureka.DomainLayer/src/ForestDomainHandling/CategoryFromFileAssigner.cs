/*
 * Assigns each treatment unit the control category given by an imported category configuration,
 * chosen by the forest domain's configuration Guid. The constructor fetches the project's imported
 * configurations once. Each call checks the domain, finds the configuration, caches its data from
 * the project, and then asks it for every unit's category in the given period. Any configuration
 * or lookup failure throws, so a call returns either a full assignment or nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
    public class CategoryFromFileAssigner : IControlCategoryAssigner
    {
        private IProject _project;
        private ImportedCategoryConfigs _configs;

        public CategoryFromFileAssigner(IProject project)
        {
            _project = project;

            _configs = _project.GetItem<ImportedCategoryConfigs>();
        }

        public AssignedControlCategories AssignControlCategories(ForestDomain forestDomain, IList<TreatmentUnit> tuCollection, int period)
        {
            // The null test must stay before .Value, because the short-circuiting || keeps an
            // unset Guid from being read.
            if (forestDomain.CategoryAssignmentMethod != CategoryAssignmentMethod.FromFile
                || forestDomain.ControlCategoryConfigurationGuid == null
                || forestDomain.ControlCategoryConfigurationGuid.Value == Guid.Empty)
                throw new Exception("Forest domain was not correctly configured for assignment from file");


            var assignedControlCategories = new AssignedControlCategories(forestDomain);

            var config = _configs.GetConfig(forestDomain.ControlCategoryConfigurationGuid.Value);

            if (config == null)
                throw new Exception("Could not find config: " + forestDomain.ControlCategoryConfigurationGuid.ToString());
            config.CacheFromProject(_project);

            foreach (var tu in tuCollection)
            {
                var cc = config.GetControlCategoryForTreatmentUnit(tu.TreatmentUnitGuid, period);

                // One unit without a category aborts the whole assignment.
                if (cc == null)
                    throw new Exception("Could not assign a control category for TreatmentUnit " + tu.Description);
                assignedControlCategories.AddTreatmentUnit(tu, cc);
            }

            return assignedControlCategories;
        }
    }
}
