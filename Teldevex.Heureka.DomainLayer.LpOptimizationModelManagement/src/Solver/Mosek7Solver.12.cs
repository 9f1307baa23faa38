/*
 * Lets a running MOSEK solve be stopped cooperatively: AbortSolver only raises a flag, and the
 * progress callback that MOSEK calls during optimization returns nonzero once it sees the flag,
 * which asks MOSEK to stop.
 */
using System;
using mosek;
using Teldevex.Heureka.DomainLayer.CustomExceptions;
using System.ComponentModel.Composition;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    internal partial class Mosek7Solver : SolverBase
    {
        private partial class Aborter : Progress
        {
            /// <summary>
            /// The caller code is ignored, so the same flag check applies at every point where
            /// MOSEK reports progress.
            /// </summary>
            public override int progressCB(callbackcode caller)
            {
                if (_abortPending)
                {
                    return (1);   // Abort
                }
                return (0);  // Continue
            }


            public void AbortSolver()
            {
                // Nothing here clears the flag, so once it is set, every later progress callback
                // returns 1.
                _abortPending = true;
            }
        }
    }
}
