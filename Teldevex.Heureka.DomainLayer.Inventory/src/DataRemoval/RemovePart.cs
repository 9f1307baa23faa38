namespace Teldevex.Heureka.DomainLayer.Inventory.DataRemoval
{
	/// <summary>
	/// Part of inventory data that can be removed
	/// </summary>
	public enum RemovePart
	{
		/// <summary>
		/// The removal command accepts exactly one of these values at a time.
		/// </summary>
		SampleDesign,
		StandRegister,
		Inventory,
		InventoriedData
	}
}
