/*
 * Same abort mechanism for the Gurobi 6.0 solver: AbortSolver only raises a flag, and Callback
 * turns it into Abort during the solve.
 */
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Generic;
using Teldevex.Heureka.BaseLayer.Log;


namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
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
            /// Can be called from outside the solve; it does not stop anything until Callback next
            /// runs.
            /// </summary>
            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
