using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.PluginHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// Interface to any solver
    /// </summary>
    public interface ISolver : IPlugin
    {
        /// <summary>
        /// Runs the solver to completion, abort or a limit, and returns the outcome.
        /// </summary>
        SolverResult Solve();

        /// <summary>
        /// The limit on the time the solver is allowed to run
        /// </summary>
        int TimeLimit { get; set; }

        /// <summary>
        /// The relative MIP gap
        /// </summary>
        double RelativeMipGap { get; set; }

        /// <summary>
        /// The absolute MIP gap
        /// </summary>
        double AbsoluteMipGap { get; set; }

        /// <summary>
        /// Asks the solver to stop solving
        /// </summary>
        /// <returns>Returns true if the command to was accepted</returns>
        bool Abort();

        /// <summary>
        /// Returns a value indicating if the machine has the proper license installed
        /// to use the solver
        /// </summary>
        bool HasLicense { get; }
    }
}
