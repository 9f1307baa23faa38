using System.ComponentModel.Composition;
using Gurobi;
using Teldevex.Heureka.DomainLayer.TransferObjects.LpOptimisation;
using Gur = Gurobi;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// Solver base class for the LpModel class. Solves the LpModel by using gurobi 7.5
    /// </summary>
    [Export(typeof(ISolver))]
    public partial class Gurobi75Solver : SolverBase
    {
        /// <summary>
        /// Gurobi calls Callback at intervals during the solve, so a stop request only takes effect
        /// at the next callback, not immediately.
        /// </summary>
        class Aborter : GRBCallback
        {
            protected override void Callback()
            {
                if (_abortPending)
                {
                    Abort();
                }
            }

            /// <summary>
            /// Only raises the flag. The running solve stops later, from inside Callback.
            /// </summary>
            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
