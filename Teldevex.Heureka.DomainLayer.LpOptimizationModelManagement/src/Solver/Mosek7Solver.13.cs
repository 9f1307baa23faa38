/*
 * Stops a running MOSEK optimization on request. AbortSolver raises a pending flag, and MOSEK's
 * progress callback reports that flag back through its return value, which decides whether MOSEK
 * continues.
 */
using mosek;
using Log = Teldevex.Heureka.BaseLayer.BackgroundProcessing.Log;
using System.ComponentModel.Composition;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    internal partial class Mosek7Solver : SolverBase
    {
        private class Aborter : Progress
        {
            public override int progressCB(callbackcode caller)
            {
                if (_abortPending)
                {
                    // A nonzero return asks MOSEK to stop the optimization.
                    return 1;
                }
                // Zero lets MOSEK continue, which is the normal case until AbortSolver has run.
                return 0;
            }
            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
