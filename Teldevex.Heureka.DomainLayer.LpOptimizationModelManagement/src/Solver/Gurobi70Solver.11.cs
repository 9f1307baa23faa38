using System.Linq;
using System.ComponentModel.Composition;
using Teldevex.Heureka.DomainLayer.LpCanonicalModelRepresentation;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Utils;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver.Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Model.Solution;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// Defines a LP-problem from the COM representation of optimization models using
    /// Gurobi as a solver.
    /// </summary>
    [Export(typeof(ISolver))]
    public partial class Gurobi70Solver : SolverBase
    {
  
        /// <summary>
        /// Gurobi event handling by overriding `Callback()`
        /// </summary>
        private partial class Aborter : global::Gurobi.GRBCallback
        {
            /// <summary>
            /// Determines what happens in Gurobi callback events. Here, we handle
            /// user-invoked aborts and related behaviour.
            /// </summary>
            protected override void Callback()
            {
                // Gurobi calls this only at its own callback points during a solve, so a cancel
                // takes effect at the next such point, not at the moment the user asks.
                if (_abortPending)
                {
                    // Abort asks Gurobi to stop the running optimisation. Nothing here clears the
                    // flag, so every later callback repeats the request.
                    Abort();
                }
            }

            /// <summary>
            /// A message to the callback class to abort when possible
            /// </summary>
            public void AbortSolver()
            {
                // This only sets a flag and does not stop Gurobi. The abort happens on the next
                // callback, which is why it runs "when possible".
                _abortPending = true;
            }
        }
    }
}
