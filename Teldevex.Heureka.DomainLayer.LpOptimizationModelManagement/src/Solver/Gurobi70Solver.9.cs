/*
 * Gives the Gurobi 7.0 solver's nested callback its abort behaviour: AbortSolver sets a pending
 * flag, and the Callback override, which Gurobi calls repeatedly during optimization, calls Abort
 * once that flag is set.
 */
using System.Windows.Forms;
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using System.ComponentModel.Composition;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// Gurobi version 7.0 solver
    /// </summary>
    [Export(typeof(ISolver))]
    public partial class Gurobi70Solver : SolverBase
    {
        private partial class Aborter : GRBCallback
        {
            protected override void Callback()
            {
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
    }
}
