namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// The states that the optimization model can assume during its lifecycle
    /// </summary>
    public enum ModelStatus
    {
        /// <summary>
        /// Model is in the process of being generated (started)
        /// </summary>
        Started,

        /// <summary>
        /// Mode has been built (zimpl, ampl etc)
        /// </summary>
        Built,

        /// <summary>
        /// The model has been solved
        /// </summary>
        Solved,

        /// <summary>
        /// The model has generated an error
        /// </summary>
        Error,

        /// <summary>
        /// The model has been saved as a file
        /// </summary>
        Saved,

        /// <summary>
        /// Indicates that the solving process has been cancelled
        /// </summary>
        CancelledDuringSolve,

        /// <summary>
        /// Indicates an error during solving
        /// </summary>
        ErrorDuringSolve
    }
}
