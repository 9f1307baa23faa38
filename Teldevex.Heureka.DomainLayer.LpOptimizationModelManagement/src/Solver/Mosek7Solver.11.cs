/*
 * Stops a running MOSEK optimization on request: once AbortSolver sets the flag, progressCB
 * returns 1, which asks MOSEK to terminate.
 */
using System;
using System.ComponentModel.Composition;
using mosek;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
	[Export(typeof(ISolver))]
	internal partial class Mosek7Solver : SolverBase
	{
		private partial class Aborter : Progress
		{
			public override int progressCB(callbackcode caller)
			{
				if (this._abortPending)
				{
					return 1;
				}
				// Zero lets MOSEK continue optimizing.
				return 0;
			}
			public void AbortSolver() { _abortPending = true; }
		}
	}
}
