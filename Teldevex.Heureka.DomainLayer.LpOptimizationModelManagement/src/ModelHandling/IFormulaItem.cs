namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// A common interface for model items that have formula
    /// </summary>
    internal interface IFormulaItem
    {
        /// <summary>
        /// The formula that defines this item; it is always created with the item itself.
        /// </summary>
        Formula Definition { get; }
    }
}
