/*
 * Lets a caller stop a running MOSEK optimization: AbortSolver sets _abortPending, and the
 * progress callback MOSEK calls while solving reports it back.
 */
using System.ComponentModel.Composition;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    partial class Mosek7Solver : SolverBase
    {
        private partial class Aborter : mosek.Progress
        {
            public override int progressCB(mosek.callbackcode caller)
            {
                // A nonzero return asks MOSEK to stop, while zero lets it continue.
                return _abortPending ? 1 : 0;
            }

            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
