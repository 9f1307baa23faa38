/*
 * Stops a running Gurobi optimization on request: AbortSolver sets a flag that the next Gurobi
 * callback acts on by calling Abort.
 */
using Gurobi;
using System.ComponentModel.Composition;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
	[Export(typeof(ISolver))]
	public partial class Gurobi120Solver : SolverBase
	{
		private partial class Aborter : GRBCallback
		{
			private bool _abortPending;

			protected override void Callback()
			{
				if (_abortPending)
				{
					Abort();
				}
			}

			public void AbortSolver()
			{
				// The flag is never cleared here, so every later callback aborts too.
				_abortPending = true;
			}
		}
	}
}
