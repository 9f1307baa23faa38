namespace Teldevex.Heureka.DomainLayer.Inventory
{
    /// <summary>
    /// Codes that each cell and reference unit of a saved inventory gets, the same that InventoryDb
    /// gives the inventory's own prediction units: coordinate type 2 (CoordinateType.Other) and no
    /// national forest inventory origin (DataOrigin.NotDefined).
    /// </summary>
    public enum InventoryCodes
    {
        DataOrigin = 0,
        CoordinateType = 2
    }
}
