/*
 * Issue severity, ordered by value from Info through Warning to Error.
 */
namespace Teldevex.Heureka.BaseLayer.Projects.ProjectValidation
{
    public enum ProjectItemValidationSeverity
    {
        Info,
        Warning,
        Error
    }
}
