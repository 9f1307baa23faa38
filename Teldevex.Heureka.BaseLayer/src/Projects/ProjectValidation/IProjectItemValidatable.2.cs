/*
 * Declares project items that yield validation issues, along with the issue codes and three
 * severities from Info up to Error.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Projects.ProjectValidation
{
    /// <summary>
    ///   Implemented by entire Project item (child) objects.
    /// </summary>
    public interface IProjectItemValidatable
    {
        IEnumerable<ProjectItemValidationIssue> Validate();
    }
    
    
    public enum ProjectItemValidationCode
    {
        CT1001,
    }
    
    public enum ProjectItemValidationSeverity
    {
        Info,
        Warning,
        Error
    }
}
