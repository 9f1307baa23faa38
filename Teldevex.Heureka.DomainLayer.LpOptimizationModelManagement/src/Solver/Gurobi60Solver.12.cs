/*
 * Lets a Gurobi optimization be cancelled: AbortSolver merely records the request, and Callback,
 * which Gurobi calls repeatedly while solving, issues Abort once it sees it.
 */
using System.ComponentModel.Composition;
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.SolutionStorage;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.XpressObjects;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi60Solver : SolverBase
    {
        #region ISolver Members

        private partial class Aborter : GRBCallback
        {
            protected override void Callback()
            {
                // Checked on every Gurobi callback, so the abort happens at the first one after
                // AbortSolver is called.
                if (_abortPending)
                {
                    Abort();
                }
            }

            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
                
        #endregion
    }
}
