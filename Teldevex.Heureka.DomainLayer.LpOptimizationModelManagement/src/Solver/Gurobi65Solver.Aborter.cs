/*
 * Stops a running Gurobi optimization on request: AbortSolver sets a flag, and Gurobi's next call
 * to Callback turns it into an Abort.
 */
using Gurobi;
using System.ComponentModel.Composition;


namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi65Solver : SolverBase
    {
		private partial class Aborter : GRBCallback
		{
			private bool _abortPending;

			/// <summary>
			/// The stop is deferred until Gurobi next invokes this callback after AbortSolver.
			/// </summary>
			protected override void Callback()
			{
				if (this._abortPending)
				{
					base.Abort();
				}
			}
			public void AbortSolver() { _abortPending = true; }
		}

	}
}
