/*
 * Lets a running MOSEK optimization be cancelled from outside, through a flag polled by the
 * progress callback that MOSEK invokes while solving.
 */
using System;
using Teldevex.Heureka.DomainLayer.Scheduler;
using System.ComponentModel.Composition;
using Teldevex.Heureka.BaseLayer.Extensions;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    partial class Mosek81Solver : SolverBase
    {
        private partial class Aborter : mosek.Progress
        {
            /// <summary>
            /// A nonzero return asks MOSEK to end the optimization, and zero lets it go on.
            /// </summary>
            public override int progressCB(mosek.callbackcode caller)
            {
                if (_abortPending)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            /// <summary>
            /// Takes effect only at the next progress callback, not at once.
            /// </summary>
            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
