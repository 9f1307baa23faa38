/*
 * Outcomes a tree list import can report: success, cancellation or error.
 */
namespace Teldevex.Heureka.DomainLayer.Import.TreeList
{
    public enum TreeListImporterStatus
    {
        Success,
        Cancelled,
        Error
    }
}
