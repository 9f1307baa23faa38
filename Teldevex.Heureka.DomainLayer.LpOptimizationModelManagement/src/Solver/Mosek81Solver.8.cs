using System;
using System.ComponentModel.Composition;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement;
using Teldevex.Heureka.DomainLayer.TransferObjects.LpOptimisation;
using mosek;
using mos8 = mosek;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// Solver base class for the LpModel class. Solves the LpModel utilizing Mosek library version 8.1
    /// </summary>
    [Export(typeof(ISolver))]
    partial class Mosek81Solver : SolverBase
    {
        /// <summary>
        /// MOSEK calls progressCB repeatedly while it optimises, and the return value tells it
        /// whether to keep going. Aborting is therefore cooperative and happens at the next
        /// progress call.
        /// </summary>
        class Aborter : Progress
        {
            /// <summary>
            /// Monitor solver progress
            /// </summary>
            /// <param name="caller">The mosek call back code</param>
            /// <returns>1 if solver aborted process, 0 if continue</returns>
            public override int progressCB(mosek.callbackcode caller)
            {
                // The callback code is not checked, so the flag is honoured at every progress
                // point. A nonzero return asks MOSEK to stop the optimisation.
                if (_abortPending)
                {
                    // set return value
                    return 1;
                }
                // default
                return 0;
            }

            /// <summary>
            /// The method called by the solver when it wants to abort the running process
            /// </summary>
            public void AbortSolver()
            {
                // Does not stop anything directly. The running solve ends when progressCB next
                // returns 1.
                _abortPending = true;
            }
        }


    }
}
