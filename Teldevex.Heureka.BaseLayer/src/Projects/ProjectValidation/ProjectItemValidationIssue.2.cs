/*
 * Holds one validation finding as an immutable record of message, severity, code and an optional
 * property display name. The constructor sets every value once, and the getters only read them
 * back.
 */
namespace Teldevex.Heureka.BaseLayer.Projects.ProjectValidation {
    public sealed class ProjectItemValidationIssue {
        public string Message { get; }
        public string PropertyDisplayName { get; }
        public ProjectItemValidationSeverity Severity { get; }
        public ProjectItemValidationCode Code { get; }

        /// <summary>
        /// If propertyDisplayName is omitted it stays null, so callers reading PropertyDisplayName
        /// must allow for an issue with no property attached.
        /// </summary>
        public ProjectItemValidationIssue(string message, ProjectItemValidationSeverity severity, ProjectItemValidationCode code, string propertyDisplayName = null) {
            Message = message;
            Severity = severity;
            PropertyDisplayName = propertyDisplayName;
            Code = code;
        }
    }
}
