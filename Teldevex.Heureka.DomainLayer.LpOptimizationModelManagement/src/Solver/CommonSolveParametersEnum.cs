namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// A enumeration of common solver parameters
    /// </summary>
    public enum CommonSolveParametersEnum
    {
        /// <summary>
        /// Limit the time the solver is allowed to take to solve problem
        /// </summary>
        TimeLimit,

        /// <summary>
        /// The absolute MIP gap
        /// </summary>
        AbsoluteMipGap,

        /// <summary>
        /// The relative MIP gap
        /// </summary>
        RelativeMipGap,

        /// <summary>
        /// Whether the MIP gap is relative
        /// </summary>
        MipGapIsRelative
    }
}
