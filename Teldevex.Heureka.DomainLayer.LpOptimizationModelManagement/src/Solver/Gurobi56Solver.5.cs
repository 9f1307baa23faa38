/*
 * Lets a running Gurobi 5.6 optimization be stopped from outside. AbortSolver sets a pending flag,
 * and the callback that Gurobi invokes during the solve calls Abort once it sees that flag.
 */
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ExecutionHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    public partial class Gurobi56Solver : SolverBase
    {
        private partial class Aborter:Gurobi.GRBCallback
        {
            protected override void Callback()
            {
                if (_abortPending)
                {
                    Abort();
                }
            }

            /// <summary>
            /// The flag is only checked at the next callback, so the stop takes effect then.
            /// </summary>
            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
