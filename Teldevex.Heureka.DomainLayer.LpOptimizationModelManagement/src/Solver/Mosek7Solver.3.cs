/*
 * Lets a running MOSEK optimization be stopped. AbortSolver sets a flag, and the progress callback
 * that MOSEK calls while solving reports it back through its return value.
 */
using Teldevex.Heureka.BaseLayer.LoggerManagement;
using Teldevex.Heureka.BaseLayer.UtilityManagement;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Model;
using mosek;
using System;
using System.ComponentModel.Composition;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
  [Export(typeof(ISolver))]
  partial class Mosek7Solver : SolverBase
  {
    private partial class Aborter : Progress
    {
      public override int progressCB(callbackcode caller)
      {
        if (_abortPending)
        {
          // A nonzero return tells MOSEK to stop the optimization at this progress point.
          return 1;
        }
        // Returning zero lets MOSEK continue solving.
        return 0;
      }

      public void AbortSolver()
      {
        _abortPending = true;
      }
    }
  }
}
