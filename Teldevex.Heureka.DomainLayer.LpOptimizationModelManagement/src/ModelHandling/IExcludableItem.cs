namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// Marks items that can be left out of the generated model files.
    /// </summary>
    internal interface IExcludableItem
    {
        /// <summary>
        /// Gets/sets a value indicating if this variable should be included in the generated model files or not
        /// </summary>
        bool Include { get; set; }
    }
}
