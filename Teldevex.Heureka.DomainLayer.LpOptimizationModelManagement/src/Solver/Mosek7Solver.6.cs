/*
 * Lets a MOSEK optimization be interrupted: the object serves as a progress callback, and after
 * AbortSolver sets the pending flag, each later call returns a nonzero value, which MOSEK treats
 * as a request to terminate.
 */
using System;
using mosek;
using Teldevex.Heureka.DomainLayer.Interfaces;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Interfaces;
using System.ComponentModel.Composition;
using System.Security.AccessControl;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Model;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;

[Export(typeof(ISolver))]
internal partial class Mosek7Solver : SolverBase
{
    private partial class Aborter : Progress
    {
        public override int progressCB(callbackcode caller)
        {
            if (_abortPending)
            {
                return 1;
            }

            // Zero lets the optimization continue.
            return 0;
        }

        public void AbortSolver()
        {
            _abortPending = true;
        }
    }
}
