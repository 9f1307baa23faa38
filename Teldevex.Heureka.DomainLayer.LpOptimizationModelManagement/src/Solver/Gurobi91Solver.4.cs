/*
 * Supports cancelling a Gurobi optimization. A caller marks the abort as pending, and the callback
 * that Gurobi runs during the solve checks that mark and requests termination.
 */
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Model;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelFormulation;
using Teldevex.Heureka.DomainLayer.Report;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Dynamic;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi91Solver : SolverBase
    {
        private class Aborter : GRBCallback
        {
            protected override void Callback()
            {
                // Polled from inside Gurobi's solve, so cancellation waits until the solver next
                // invokes this callback.
                if (_abortPending)
                {
                    Abort();
                }
            }

            public void AbortSolver()
            {
                // Just flags the request; Callback performs the abort later.
                _abortPending = true;
            }
        }
    }
}
