/*
 * Each nested Aborter lets a caller stop a running optimization: AbortSolver only sets a flag, and
 * the next time Gurobi invokes Callback during Optimize, Abort is called.
 */
using Gurobi;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    partial class Gurobi60Solver : ISolver
    {
		public partial class Aborter : GRBCallback
		{
			/// <summary>
			/// While the flag is set, Abort is requested on every callback.
			/// </summary>
			protected override void Callback()
			{
				if (_abortPending) { Abort(); }
			}

			public void AbortSolver()
			{
				_abortPending = true;
			}
		}
    }

    partial class Gurobi56Solver : ISolver
    {
		public partial class Aborter : GRBCallback
		{
			protected override void Callback()
			{
				if (_abortPending) { Abort(); }
			}

			public void AbortSolver()
			{
				_abortPending = true;
			}
		}
    }

    partial class Gurobi55Solver : ISolver
    {
		public partial class Aborter : GRBCallback
		{
			protected override void Callback()
			{
				if (_abortPending) { Abort(); }
			}

			public void AbortSolver()
			{
				_abortPending = true;
			}
		}
    }
}
