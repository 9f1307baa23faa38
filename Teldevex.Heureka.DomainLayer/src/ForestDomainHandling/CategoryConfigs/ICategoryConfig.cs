/*
 * Contract for a category configuration with a Guid, file name and display name. CacheFromProject
 * takes data from a project, and GetControlCategoryForTreatmentUnit looks up a control category by
 * treatment unit Guid and period.
 */
using System;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs
{
  public interface ICategoryConfig
  {
    Guid Guid { get; }
    string Filename { get; set; }
    string DisplayName { get; set; }
    int NumRows { get; }
    IControlCategory GetControlCategoryForTreatmentUnit(Guid treatmentUnitGuid, int period);
    void CacheFromProject(IProject project);
  }
}
