/*
 * Lets a caller stop a running Gurobi optimization: AbortSolver only sets _abortPending, and
 * Gurobi's periodic Callback then calls Abort.
 */
using System.ComponentModel.Composition;
using Gurobi;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    // ReSharper disable once InconsistentNaming
    public partial class Gurobi70Solver : SolverBase
    {
        private class Aborter : GRBCallback
        {
            protected override void Callback()
            {
                // The flag is polled here, so an abort request waits for the solver's next
                // callback.
                if (_abortPending)
                    Abort();
            }

            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
