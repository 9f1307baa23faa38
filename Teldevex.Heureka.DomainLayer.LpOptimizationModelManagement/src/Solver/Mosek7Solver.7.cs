/*
 * Cancels a running MOSEK optimization cooperatively: AbortSolver sets the _abortPending flag, and
 * the progress callback MOSEK calls while solving answers with a nonzero value, which asks MOSEK
 * to terminate.
 */
using System;
using System.ComponentModel.Composition;
using mosek;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.LinearModel;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    partial class Mosek7Solver : SolverBase
    {
        #region environment handling

        private class Aborter: mosek.Progress
        {
            /// <summary>
            /// The caller code is ignored, so the flag is honoured at every kind of progress point.
            /// </summary>
            public override int progressCB(mosek.callbackcode caller)
            {
                if (_abortPending)
                {
                    // A nonzero return asks MOSEK to stop; once set here, the flag keeps every
                    // later call returning 1.
                    return (1);
                }
                else
                {
                    // Zero lets the optimizer continue.
                    return 0;
                }
            }

            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
        #endregion
    }
}
