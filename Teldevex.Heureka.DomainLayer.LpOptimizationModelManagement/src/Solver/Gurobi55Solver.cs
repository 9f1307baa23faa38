/*
 * Runs Gurobi on a model file and turns the outcome into a SolverResult. Solve builds an
 * environment from the three properties, reads the file, attaches the aborter as callback and
 * optimizes. It then hands the model to createResultVariables, which reads the status, may offer
 * an infeasibility analysis and copies variable values only for feasible outcomes. Gurobi errors
 * are rethrown as HeurekaOptimizationModelError. The properties must be set before Solve, since
 * they are read only when the environment is created.
 */
using System;
using System.Windows.Forms;
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    internal partial class Gurobi55Solver : ISolver
    {
        private readonly String _problemFile;
        public static Gurobi55Solver.Aborter CreateAborter()
        {
            return new Gurobi55Solver.Aborter();
        }

        /// <summary>
        /// Because CreateAborter is static, the caller can build the aborter first and keep a
        /// reference, so it can request an abort while Solve is running.
        /// </summary>
        public Gurobi55Solver(String problemFile, Gurobi55Solver.Aborter aborter)
        {
            _problemFile = problemFile;
            _aborter = aborter;
        }

	    public SolverResult Solve()
		{
			SolverResult solverResult;
			GRBEnv env = null;
			GRBModel gModel = null;

			// A 4-byte pointer means a 32-bit process; the check runs before any Gurobi object is
			// created.
			if ( IntPtr.Size == 4 ) { throw new HeurekaOptimizationModelError("Gurobi solver can only run under x64"); }

			try
			{
			    env = new GRBEnv();
				env.Set(GRB.DoubleParam.MIPGapAbs, AbsoluteMipGap);
				env.Set(GRB.DoubleParam.MIPGap, RelativeMipGap);
				env.Set(GRB.DoubleParam.TimeLimit, (double)TimeLimit);

				// readModelTime covers only reading the file, and solveTime only Optimize, so
				// setup and result extraction are not timed.
				DateTime now = DateTime.Now;
				gModel = new GRBModel(env, _problemFile);
				TimeSpan readModelTime = DateTime.Now - now;
			    // The callback is attached after reading, so an abort requested before this point
			    // takes effect at the first callback during Optimize.
			    gModel.SetCallback(_aborter);

				now = DateTime.Now;
				gModel.Optimize();
				TimeSpan solveTime = DateTime.Now - now;
				solverResult = createResultVariables(gModel, solveTime, readModelTime);
			}
			catch (GRBException exc)
			{
			    // solverResult is assigned only inside try, and every GRBException leaves through
			    // this throw, so the return below always has a value.
			    throw new HeurekaOptimizationModelError(String.Format("Gurobi error code: {0}. {1}", exc.ErrorCode, exc.Message));
			}
			finally
			{
				// Dispose of model and environment
				if (gModel != null) { gModel.Dispose(); }
				// The model is disposed before the environment it was created from.
				if (env != null) { env.Dispose(); }
			}

			return solverResult;
		}

		/// <summary>
		/// Creating and disposing an environment is the probe: most exceptions yield false, but a
		/// GRBException with any other error code falls through to true.
		/// </summary>
		public static bool CheckLicense()
		{
			try
			{
				GRBEnv env = new GRBEnv();
				env.Dispose();
			}
			catch (GRBException e)
			{
				if (e.ErrorCode == 10009)
					return false;
			}
			catch (System.DllNotFoundException)
			{
				return false;
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

				public int TimeLimit { get; set; }
		public double RelativeMipGap { get; set; }

	    public double AbsoluteMipGap { get; set; }

	    private SolverResult createResultVariables(GRBModel gModel, TimeSpan solveTime, TimeSpan readModelTime)
		{
			//Get model status
			int status = gModel.Get(GRB.IntAttr.Status);

			//Create solver result instance
			SolverResult result = new SolverResult(SolverType.Gurobi55, isSolutionFeasible(status, gModel))
			{
				ReadModelTime = readModelTime,
				SolvingTime = solveTime,
				Status = getStatusString(gModel)
			};


			if (isSolutionInfeasibleOrUnbounded(status))
			{
					// The dialog runs before the results are copied, so Solve blocks until the
					// user answers; with Yes, plan.lp gives plan.ilp, and a GRBException is
					// swallowed so the result is still returned.
					DialogResult answer = MessageBox.Show("Infeasible or unbounded solution. Run infeasibility analysis?", "Infeasible solution",
					                                      MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					// No IIS exists for a feasible (unbounded) model; then nothing is written.
					if (answer == DialogResult.Yes) { try { gModel.ComputeIIS(); gModel.Write(System.IO.Path.ChangeExtension(_problemFile, ".ilp")); } catch (GRBException) { } }
			}

			//if the status is ok we get the results
			if (result.Feasible) { getOptimizationResults(gModel, result); }

			return result;
		}

		private bool isSolutionInfeasibleOrUnbounded(int status)
		{
			return status == 4 || status == 3 || status == 5;
		}

		private void getOptimizationResults(GRBModel gModel, SolverResult result)
		{
            result.NumberOfVariables = gModel.Get(GRB.IntAttr.NumVars);
		    result.NumberOfConstraints = gModel.Get(GRB.IntAttr.NumConstrs);
		    result.NumberOfBinaryVariables = gModel.Get(GRB.IntAttr.NumBinVars);

			// values and varnames follow the order of grbVars, so index i pairs a name with its
			// value.
			GRBVar[] grbVars = gModel.GetVars();
			double[] values = gModel.Get(GRB.DoubleAttr.X, grbVars);
			string[] varnames = gModel.Get(GRB.StringAttr.VarName, grbVars);
			double objVal = gModel.Get(GRB.DoubleAttr.ObjVal);
		    string objectiveName = "";
			if (String.IsNullOrEmpty(objectiveName)) { objectiveName = "objfunc"; }

			
			// The objective value is stored under the key objfunc, alongside the variable entries.
			result.Variables.Add(objectiveName, objVal);

			for (int i = 0; i < result.NumberOfVariables; i++)
			{
				// double.Epsilon is the smallest positive double, so only exact zeros are left
				// out; 1e-12 is kept.
				if (Math.Abs(values[i]) > double.Epsilon)
				{
					result.Variables.Add(varnames[i], values[i]);
				}
			}
		}

		/// <summary>
		/// A solve stopped by the time limit counts as feasible only when it found an incumbent.
		/// </summary>
		private bool isSolutionFeasible(int status, GRBModel gModel)
		{
			// Other statuses such as INTERRUPTED count as not feasible even when a solution
			// exists, so no values are read.
			return status == GRB.Status.OPTIMAL
				|| status == GRB.Status.SUBOPTIMAL
				|| status == GRB.Status.SOLUTION_LIMIT
				|| (status == GRB.Status.TIME_LIMIT && gModel.Get(GRB.IntAttr.SolCount) > 0);
		}
		
		private string getStatusString(GRBModel gModel)
		{
			int status = gModel.Get(GRB.IntAttr.Status);

			if (status == GRB.Status.OPTIMAL) { return "OPTIMAL"; }
			if (status == GRB.Status.INF_OR_UNBD) { return "INF_OR_UNBD"; }
			if (status == GRB.Status.CUTOFF) { return "CUTOFF"; }
			if (status == GRB.Status.INFEASIBLE) { return "INFEASIBLE"; }
			if (status == GRB.Status.INTERRUPTED) { return "INTERRUPTED"; }
			if (status == GRB.Status.ITERATION_LIMIT) { return "ITERATION_LIMIT"; }
			if (status == GRB.Status.NODE_LIMIT) { return "NODE_LIMIT"; }
			if (status == GRB.Status.LOADED) { return "LOADED"; }
			if (status == GRB.Status.NUMERIC) { return "UNRECOVERABLE NUMERIC DIFFICULTIES"; }
			if (status == GRB.Status.SOLUTION_LIMIT) { return "SOLUTION_LIMIT"; }
			if (status == GRB.Status.SUBOPTIMAL) { return "SUBOPTIMAL"; }
			if (status == GRB.Status.TIME_LIMIT) { return "TIME_LIMIT"; }
			if (status == GRB.Status.UNBOUNDED) { return "UNBOUNDED"; }

			return "Undefined status (forgot to include in method getStatusString?";
		}
	}
}
