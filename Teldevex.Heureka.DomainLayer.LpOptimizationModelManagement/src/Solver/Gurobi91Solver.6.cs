/*
 * Cancels a Gurobi solve cooperatively: AbortSolver only marks an abort as pending, and the stop
 * happens at Gurobi's next callback, so it can lag behind the request.
 */
using System.ComponentModel.Composition;
using Gurobi;
using Teldevex.Heureka.DomainLayer.Interfaces;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Interfaces;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Model;
using ILogger = Teldevex.Heureka.BaseLayer.ILogger;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;

[Export(typeof(ISolver))]
public partial class Gurobi91Solver : SolverBase
{
    private partial class Aborter : GRBCallback
    {
        /// <summary>
        /// Gurobi calls this repeatedly during optimization; it does nothing until an abort is
        /// pending.
        /// </summary>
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
