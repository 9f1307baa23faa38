/*
 * Stops a MOSEK optimization on request through its progress callback. AbortSolver sets a pending
 * flag. MOSEK calls progressCB repeatedly while solving, and the value it returns tells the
 * optimizer whether to continue or to terminate.
 */
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Model;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelFormulation;
using Teldevex.Heureka.DomainLayer.Report;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Dynamic;
using mosek;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    internal partial class Mosek7Solver : SolverBase
    {
        private class Aborter : Progress
        {
            public override int progressCB(callbackcode caller)
            {
                // The caller code is ignored; the decision rests only on the pending flag.
                if (_abortPending)
                {
                    // A nonzero return tells MOSEK to terminate the optimization.
                    return 1;
                }
                else
                {
                    // Zero lets the optimizer keep running.
                    return 0;
                }
            }

            public void AbortSolver()
            {
                // Takes effect only at the next progressCB call, not immediately.
                _abortPending = true;
            }
        }
    }
}
