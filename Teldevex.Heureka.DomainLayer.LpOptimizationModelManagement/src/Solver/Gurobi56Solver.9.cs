/*
 * Stops a Gurobi optimization on request: AbortSolver sets a pending flag, and Callback, which
 * Gurobi calls repeatedly during solving, calls Abort once it sees that flag set.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Tools;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver {
    /// <summary>
    /// An interface to the Gurobi 5.6 LP solver
    /// </summary>
    partial class Gurobi56Solver : ISolver {

        #region Inner classes

        partial class Aborter : global::Gurobi.GRBCallback {
            protected override void Callback() {
                if (_abortPending) {
                    // Gurobi then ends the run with an interrupted status.
                    Abort();
                }
            }

            public void AbortSolver() {
                _abortPending = true;
            }
        }
        #endregion
    }
}
