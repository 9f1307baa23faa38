namespace Teldevex.Heureka.DomainLayer.Inventory
{
	/// <summary>
	/// Denotes the component table for unit inventory data.
	/// </summary>
	public enum InventoryTableType
	{
		/// <summary>
		/// Numbering starts at 1, so the default value 0 matches no table.
		/// </summary>
		TreatmentUnit = 1,
		ReferenceUnit,
		ReferenceUnitPlant,
		ReferenceUnitSiteData,
		ReferenceUnitTree,
		SitePosition,
		TreatmentHistory,
		Tree,
		TreeDead,
		TreeSample,
		PlantBi,
		PlantMain
	}
}
