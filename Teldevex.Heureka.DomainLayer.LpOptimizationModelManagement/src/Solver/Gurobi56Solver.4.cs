/*
 * Stops a running Gurobi optimization on request: AbortSolver only sets a flag, which the next
 * Callback invocation from Gurobi turns into an Abort call.
 */
using System.ComponentModel.Composition;
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.SolutionStorage;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.XpressObjects;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi56Solver : SolverBase
    {
        #region ISolver Members

        private partial class Aborter : GRBCallback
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
                // Nothing is stopped here; the optimization keeps running until Gurobi next
                // invokes Callback.
                _abortPending = true;
            }
        }
                
        #endregion
    }
}
