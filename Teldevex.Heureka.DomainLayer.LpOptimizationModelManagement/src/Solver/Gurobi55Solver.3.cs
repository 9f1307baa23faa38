/*
 * Lets callers stop a running Gurobi optimization: AbortSolver raises a flag that Callback checks
 * each time Gurobi invokes it while solving.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Tools;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver {
    /// <summary>
    /// An interface to the Gurobi 5.5 LP solver
    /// </summary>
    internal partial class Gurobi55Solver : ISolver  {

        #region Inner classes

        public partial class Aborter : global::Gurobi.GRBCallback {
            protected override void Callback() {
                if (_abortPending) {
                    Abort();
                }
            }

            /// <summary>
            /// Only records the request; the solver stops at its next callback, not at once.
            /// </summary>
            public void AbortSolver() {
                _abortPending = true;
            }
        }
        #endregion
    }
}
