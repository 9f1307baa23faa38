namespace Teldevex.Heureka.DomainLayer.Inventory
{
	/// <summary>
	/// Represents an inventory state
	/// </summary>
	public enum InventoryState
	{
		/// <summary>
		/// No data set
		/// </summary>
		Empty,

		/// <summary>
		/// Sample design data has been set
		/// </summary>
		UnderConstruction,

		/// <summary>
		/// Sample design data is ready for inventory and calibration
		/// </summary>
		ReadyForInventory,

		/// <summary>
		/// Sample design data has been set and inventory data are present. The analysis area is not calibrated.
		/// </summary>
		UnderInventory,

		/// <summary>
		/// Both sample design data and inventory data has been set. The analysis area is calibrated.
		/// </summary>
		ReadyForCalibration,

		/// <summary>
		/// Published
		/// </summary>
		Published,

		/// <summary>
		/// Inventory with calibration completed
		/// Status no longer used, kept it here for compatability
		/// </summary>
		ReadyToPublish
	}
}
