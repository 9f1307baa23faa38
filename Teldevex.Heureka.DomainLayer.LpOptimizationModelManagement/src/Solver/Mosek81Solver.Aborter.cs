/*
 * Stops a running MOSEK solve on request: AbortSolver sets a flag that the progress callback then
 * reports back to MOSEK.
 */
using System;
using System.ComponentModel.Composition;
using mosek;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
	[Export(typeof(ISolver))]
	internal partial class Mosek81Solver : SolverBase
	{
		private partial class Aborter : Progress
		{
			private bool _abortPending;

			public override int progressCB(callbackcode caller)
			{
				// A nonzero return asks MOSEK to stop, and 0 lets it continue.
				if (_abortPending) return 1;
				else return 0;
			}

			public void AbortSolver()
			{
				_abortPending = true;
			}
		}
	}
}
