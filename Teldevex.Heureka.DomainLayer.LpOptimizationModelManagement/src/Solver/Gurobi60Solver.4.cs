/*
 * Lets a running Gurobi optimization be cancelled from outside, through a flag that the solver's
 * own callback checks while it works.
 */
using System.ComponentModel.Composition;
using Gurobi;
using Teldevex.Heureka.BaseLayer.Extensions;
using Teldevex.Heureka.DomainLayer.Scheduler;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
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
            /// Only marks the request, so Gurobi stops at its next call to Callback rather than at
            /// once.
            /// </summary>
            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
