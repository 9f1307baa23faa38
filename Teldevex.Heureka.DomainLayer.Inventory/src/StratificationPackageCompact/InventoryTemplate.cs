namespace Teldevex.Heureka.DomainLayer.Inventory.StratificationPackageCompact
{
    /// <summary>
    /// The layout of the field inventory database that the mobile export writes: DBSqlCeCreate puts
    /// VersionString in its Version table, and MobileImporter reads a database back when its version
    /// is one it supports, this the newest of them.
    /// </summary>
    public static class InventoryTemplate
    {
        public const string VersionString = "1.21";
    }
}
