/*
 * Stops a running Gurobi optimization on request. AbortSolver sets a pending flag, which the next
 * Callback that Gurobi invokes during the solve converts into an Abort call.
 */
using Gurobi;
using Log = Teldevex.Heureka.BaseLayer.BackgroundProcessing.Log;
using System.ComponentModel.Composition;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi65Solver : SolverBase
    {
        private partial class Aborter : GRBCallback
        {
            protected override void Callback()
            {
                if (_abortPending)
                {
                    // This tells Gurobi to terminate the optimization. The flag is only read here,
                    // so each callback repeats the request while it is set.
                    Abort();
                }
            }
            public void AbortSolver()
            {
                // The stop is deferred: nothing reaches Gurobi until its next callback checks this
                // flag.
                _abortPending = true;
            }
        }
    }
}
