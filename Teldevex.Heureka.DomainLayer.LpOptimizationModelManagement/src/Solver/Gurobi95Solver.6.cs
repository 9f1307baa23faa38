/*
 * Gives a Gurobi solve a stop switch: the solver calls Callback during optimization, and once
 * AbortSolver has set the pending flag, that call invokes Abort to end the run early.
 */
using Teldevex.Heureka.DomainLayer.Interfaces;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Interfaces;
using System.ComponentModel.Composition;
using Gurobi;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Model;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;

[Export(typeof(ISolver))]
public partial class Gurobi95Solver : SolverBase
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

        /// <summary>
        /// Only records the request; nothing stops until the next callback.
        /// </summary>
        public void AbortSolver()
        {
            _abortPending = true;
        }
    }
}
