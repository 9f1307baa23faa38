namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// The format of the file
    /// </summary>
    public enum ModelFileFormat
    {
        /// <summary>
        /// Zpl is implicitly 0 and the value 1 is unused; Lp and Mps have explicit values.
        /// </summary>
        Zpl,
        Lp = 2,
        Mps = 3,
    }
}
