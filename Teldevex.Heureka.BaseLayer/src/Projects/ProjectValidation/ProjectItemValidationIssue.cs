/*
 * Immutable description of one validation finding: message, severity, code and an optional
 * property display name, which is null when not given.
 */
namespace Teldevex.Heureka.BaseLayer.Projects.ProjectValidation;

public sealed class ProjectItemValidationIssue {
	public string Message { get; }

	public string? PropertyDisplayName { get; }

	public ProjectItemValidationSeverity Severity { get; }

	public ProjectItemValidationCode Code { get; }

	public ProjectItemValidationIssue(string message, ProjectItemValidationSeverity severity, ProjectItemValidationCode code, string? propertyDisplayName = null) {
		this.Message = message;
		this.Severity = severity;
		this.PropertyDisplayName = propertyDisplayName;
		this.Code = code;
	}
}
