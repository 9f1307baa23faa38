/*
 * Lets a caller stop a running Gurobi optimization: AbortSolver records a request, and the
 * callback Gurobi invokes turns it into an abort.
 */
#region using

using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Expressions;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.LpModel;

#endregion

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    internal partial class Gurobi55Solver : ISolver
    {
        #region Nested class(es)

        public partial class Aborter : GRBCallback
        {
            protected override void Callback()
            {
                if (_abortPending)
                {
                    Abort();
                }
            }

            public void AbortSolver()
            {
                // Takes effect only at Gurobi's next callback invocation, not immediately.
                _abortPending = true;
            }
        }

        #endregion
    }
}
