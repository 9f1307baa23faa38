namespace Teldevex.Heureka.DomainLayer.Inventory
{
    /// <summary>
    /// Area.ImportSource codes that the inventory writes; the numbers are those of
    /// Import.ImportSourceType.
    /// </summary>
    public enum ImportCodes
    {
        /// <summary>
        /// An area saved from an inventory (ImportSourceType.HeurekaInvApp).
        /// </summary>
        Inventory = 5
    }
}
