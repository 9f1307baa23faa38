namespace Teldevex.Heureka.DomainLayer.Inventory.DbHandlingMobile
{
	/// <summary>
	/// The SQL Server Compact column types that a mobile inventory database uses; the inventory
	/// template stores a column's type as this number.
	/// </summary>
	public enum SqlCeDataType
	{
		bitCE,
		datetimeCE,
		floatCE,
		intCE,
		nvarcharCE,
		realCE,
		smallintCE,
		uniqueidentifierCE
	}
}
