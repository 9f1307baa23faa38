/*
 * Stops a Gurobi 6.0 solve cooperatively: AbortSolver only sets a flag, and the stop happens when
 * Gurobi next calls Callback during optimization.
 */
#region Using Directives

using System.ComponentModel.Composition;

using TeldevexBase.Profiling;
using Gurobi;

#endregion

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// represents a Solver implementation for the Gurobi 6.0 COM interface
    /// </summary>
    [Export(typeof(Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver.ISolver))]
    public partial class Gurobi60Solver : SolverBase
    {
        private partial class Aborter : GRBCallback
        {
            protected override void Callback()
            {
                if (_abortPending)
                {
                    Abort();
                }
            }

            /// <summary>
            /// The request takes effect at the solver's next callback, not at the moment this
            /// method returns.
            /// </summary>
            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
