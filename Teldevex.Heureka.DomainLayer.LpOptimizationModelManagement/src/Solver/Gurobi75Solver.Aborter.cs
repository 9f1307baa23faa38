/*
 * Stops a running Gurobi optimization on request: AbortSolver sets a flag, and Gurobi's next call
 * to Callback turns it into an Abort.
 */
using Gurobi;
using System.ComponentModel.Composition;


namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi75Solver : SolverBase
    {
        private partial class Aborter : GRBCallback
        {
            private bool _abortPending;

            /// <summary>
            /// Gurobi calls this repeatedly while optimizing, so the stop waits for the next call
            /// after AbortSolver.
            /// </summary>
            protected override void Callback()
            {
                if (_abortPending)
                {
                    // Because the flag stays set, each later callback repeats this request.
                    Abort();
                }
            }
            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
