/*
 * Cancels a running Gurobi optimization by setting a flag that the solver's callback checks while
 * it solves.
 */
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement;
using Gurobi;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver {
	partial class Gurobi56Solver : ISolver {
		partial class Aborter : GRBCallback {

			protected override void Callback() {
				if( _abortPending ) {
					base.Abort();
				}
			}

			/// <summary>
			/// The stop takes effect at the next callback, not immediately.
			/// </summary>
			public void AbortSolver() {
				_abortPending = true;
			}
		}
    }
}
