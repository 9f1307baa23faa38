/*
 * Lets a running Gurobi optimization be stopped from outside. AbortSolver only raises a flag, and
 * the next callback Gurobi makes during the solve calls Abort.
 */
using System.ComponentModel.Composition;
using Gurobi;
using Teldevex.Heureka.BaseLayer.Domain.Dto;
using Teldevex.Heureka.BaseLayer.Logging;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.LpOptimizationModel;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi100Solver : SolverBase
    {
        private partial class Aborter : GRBCallback
        {
            /// <summary>
            /// Called by Gurobi during the solve, and it does nothing until the flag is set, so
            /// stopping waits for the next callback.
            /// </summary>
            protected override void Callback()
            {
                if (_abortPending)
                {
                    Abort();
                }
            }

            /// <summary>
            /// Only sets the flag. The solve keeps running until Callback is next invoked.
            /// </summary>
            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
