/*
 * Codes for project item validation issues; CT1001 is the only one.
 */
namespace Teldevex.Heureka.BaseLayer.Projects.ProjectValidation
{
    public enum ProjectItemValidationCode
    {
        CT1001,

    }
}
