/*
 * States an inventory data item reports through IInventoryData.State.
 */
namespace Teldevex.Heureka.DomainLayer.Inventory
{
	public enum DataState
	{
		Checked,
		Inventory,
		Error,
		CheckedButChildrenNotChecked
	}
}
