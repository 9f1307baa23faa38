/*
 * Lets a caller stop a running Gurobi optimization: AbortSolver raises a pending flag, and the
 * next callback Gurobi makes during the solve sees it and calls Abort.
 */
using System.ComponentModel.Composition;
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Interfaces;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;

[Export(typeof(ISolver))]

public partial class Gurobi100Solver : SolverBase
{
    private partial class Aborter : GRBCallback
    {
        protected override void Callback()
        {
            if (_abortPending)
            {
                this.Abort();
            }
        }

        public void AbortSolver()
        {
            _abortPending = true;
        }
    }
}
