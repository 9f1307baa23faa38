/*
 * Stops a running Gurobi optimization on request: AbortSolver sets _abortPending, and Callback,
 * run by Gurobi during solving, calls Abort once it sees the flag.
 */
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.LinearModel;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi95Solver:SolverBase
    {
        #region environment handling

        private class Aborter : GRBCallback
        {
            /// <summary>
            /// The flag is polled at each callback point, so the stop lags the request until the
            /// next one.
            /// </summary>
            protected override void Callback()
            {
                if (_abortPending)
                {
                    Abort();
                }
            }

            /// <summary>
            /// The flag stays set here once it is raised.
            /// </summary>
            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
        #endregion
    }
}
