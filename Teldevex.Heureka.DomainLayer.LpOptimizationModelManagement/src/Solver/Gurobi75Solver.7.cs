/*
 * Lets a running Gurobi optimization be stopped cooperatively: AbortSolver only raises a flag, and
 * the next time Gurobi invokes Callback during the solve, it sees the flag and calls Abort.
 */
using Gurobi;
using Teldevex.Heureka.DomainLayer.CustomExceptions;
using System.ComponentModel.Composition;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi75Solver : SolverBase
    {
        private partial class Aborter : GRBCallback
        {
            protected override void Callback()
            {
                // The abort therefore takes effect only at Gurobi's next callback point, not at
                // the moment AbortSolver is called.
                if (_abortPending)
                {
                    base.Abort();
                }
            }


            public void AbortSolver()
            {
                // Nothing here clears the flag, so once it is set, every later callback keeps
                // aborting.
                _abortPending = true;
            }
        }
    }
}
