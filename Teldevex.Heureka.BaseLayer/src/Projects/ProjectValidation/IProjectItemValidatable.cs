/*
 * Lets a project item report its validation issues as a sequence.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Projects.ProjectValidation
{
    public interface IProjectItemValidatable
    {
        IEnumerable<ProjectItemValidationIssue> Validate();
    }
}
