/*
 * Lets a running MOSEK optimization be stopped from outside. AbortSolver raises a flag, and the
 * progress callback then returns a nonzero value, which asks MOSEK to end the solve.
 */
using System;
using System.ComponentModel.Composition;
using Teldevex.Heureka.BaseLayer.Domain.Dto;
using Teldevex.Heureka.BaseLayer.Logging;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Help.Debug;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.LpOptimizationModel;
using mosek;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    internal partial class Mosek81Solver : SolverBase
    {
        private partial class Aborter : Progress
        {
            /// <summary>
            /// Called by MOSEK during the solve. It returns 1 to request termination once the flag
            /// is set, and otherwise returns 0 so the solve continues, whatever the caller code is.
            /// </summary>
            public override int progressCB(callbackcode caller)
            {
                if (_abortPending)
                {
                    return 1;
                }

                return 0;
            }

            /// <summary>
            /// Only sets the flag. The solve stops only when MOSEK next calls progressCB.
            /// </summary>
            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
