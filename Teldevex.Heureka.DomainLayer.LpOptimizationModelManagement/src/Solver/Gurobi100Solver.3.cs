/*
 * Stops a running Gurobi solve on request. AbortSolver only raises a flag, and the callback that
 * Gurobi invokes during optimization turns that flag into an Abort call.
 */
using Gurobi;
using Teldevex.Heureka.BaseLayer.LoggerManagement;
using Teldevex.Heureka.BaseLayer.UtilityManagement;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Model;
using System.ComponentModel.Composition;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
  [Export(typeof(ISolver))]
  public partial class Gurobi100Solver : SolverBase
  {

    private partial class Aborter : GRBCallback
    {
      protected override void Callback()
      {
        // The flag is only read here, so the stop takes effect at Gurobi's next callback, not when
        // AbortSolver returns.
        if (_abortPending)
        {
          Abort();
        }
      }

      public void AbortSolver()
      {
        _abortPending = true;
      }
    }
  }
}
