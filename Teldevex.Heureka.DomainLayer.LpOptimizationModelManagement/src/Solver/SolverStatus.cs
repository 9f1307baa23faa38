namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// The values are explicit so that they stay stable when stored or compared.
    /// </summary>
    public enum SolverStatus
    {
        /// <summary>
        /// Nothing determined to far
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Solved optimal
        /// </summary>
        Optimal = 1,

        /// <summary>
        /// Solved to a suboptimal solution  (IS_SUBOPTIMAL) in gurobi
        /// </summary>
        Suboptimal = 2,

        /// <summary>
        /// Cannot be solved
        /// </summary>
        Infeasible = 3,

        /// <summary>
        /// The solver was aborted
        /// </summary>
        Aborted = 4,

        /// <summary>
        /// The solver timed out
        /// </summary>
        Timeout = 5,

        /// <summary>
        /// A (MIP-) gap where the solver terminated due to specified gap
        /// </summary>
        GapLimit = 6,

        /// <summary>
        /// A node (numbers of nodes in branch-and-cut tree) limit 
        /// was reach and solver terminated
        /// </summary>
        NodeLimit = 7
    }
}
