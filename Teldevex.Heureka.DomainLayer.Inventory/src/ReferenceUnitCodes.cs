namespace Teldevex.Heureka.DomainLayer.Inventory
{
    /// <summary>
    /// Codes of the reference unit table that a saved inventory writes.
    /// </summary>
    public static class ReferenceUnitCodes
    {
        /// <summary>
        /// ReferenceUnit.PlotTypeCode, in the numbering that PredictionUnit reads (1 trees, 2
        /// saplings, 3 impediment): a tree plot, a sapling plot, a plot that is wholly impediment.
        /// </summary>
        public enum PlotType
        {
            CIRLULAR = 1,
            GAPPA = 2,
            INVALID = 3
        }
    }
}
