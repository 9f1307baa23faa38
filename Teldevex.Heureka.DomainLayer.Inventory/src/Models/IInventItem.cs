/*
 * Gives items settable integer MapId, DeptId and TreatmentUnitId values.
 */
namespace Teldevex.Heureka.DomainLayer.Inventory.Models
{
	public interface IInventItem
	{
		int MapId { get; set;}

		int DeptId { get; set;}

		int TreatmentUnitId { get; set;}
	}
}
