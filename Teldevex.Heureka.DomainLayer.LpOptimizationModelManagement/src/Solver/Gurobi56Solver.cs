/*
 * Wraps the Gurobi .NET library as an ISolver exported through MEF. Solve reads an LP file into a
 * Gurobi model, applies the base class's MIP gap and time limits, optimizes, and turns the outcome
 * into a SolverResult with a status, timings and the nonzero variable values. A nested callback
 * lets DoAbort stop a running optimization: the caller sets a flag, and Gurobi's next callback
 * sees it. For infeasible or unbounded outcomes a dialog offers an infeasibility analysis.
 * CheckLicense tests whether a Gurobi environment can be created at all.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using System.ComponentModel.Composition;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// Gurobi version 5.6 solver
    /// </summary>
    [Export(typeof(ISolver))]
    public partial class Gurobi56Solver : SolverBase
    {
        private partial class Aborter : GRBCallback
        {
            /// <summary>
            /// Set by AbortSolver and read in Callback, which Gurobi calls repeatedly during
            /// optimization, so a stop takes effect at the next callback after the flag is set.
            /// </summary>
            private bool _abortPending;

            protected override void Callback()
            {
                if (_abortPending)
                {
                    // Gurobi ends the run with INTERRUPTED status, which createResultVariables
                    // maps to SolverStatus.Undefined and does not count as feasible, so no
                    // variable values are returned.
                    Abort();
                }
            }

            public void AbortSolver()
            {
                _abortPending = true;
            }
        }

        /// <summary>
        /// Path handed to GRBModel; it stays null when the instance is created through the
        /// parameterless constructor.
        /// </summary>
        private readonly string _problemFile;
        /// <summary>
        /// Replaced with a new callback on every Solve, so an abort flag never carries over from an
        /// earlier run.
        /// </summary>
        private Aborter _aborter;

        /// <summary>
        /// Default ctor for MEF instantiation
        /// </summary>
        public Gurobi56Solver()
        {
        }

        /// <summary>
        /// Creates a <see cref="Gurobi56Solver"/> instance
        /// </summary>
        /// <param name="problemFile">LP file to solve</param>
        public Gurobi56Solver(string problemFile = null)
        {
            _problemFile = problemFile;
        }

        protected override bool DoAbort()
        {
            // Before Solve has created the aborter the request is ignored; the abort is only
            // requested and always reported as accepted.
            _aborter?.AbortSolver();
            return true;
        }

        /// <summary>
        /// Solves the loaded Gurobi model
        /// </summary>
        /// <returns>Data containing status of solution and variable values</returns>
        public override Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.SolverResult Solve()
        {
            // Ensure solver runs in x64.
            if (IntPtr.Size == 4)
                throw new HeurekaOptimizationModelError("Gurobi solver can only run under x64");
            // Any GRBException, whether from creating the environment, reading the file or
            // optimizing, is rethrown as HeurekaOptimizationModelError with Gurobi's error code,
            // after the inner finally has disposed the objects.
            try
            {
                // Start as null so the finally block disposes only what was actually created if a
                // constructor throws.
                GRBEnv env = null;
                GRBModel m = null;
                SolverResult result;
                try
                {
                        env = new GRBEnv();
                    // Limits are set on the environment before the model is created from it, as the
                    // model keeps its own copy of the environment.
                    env.Set(GRB.DoubleParam.MIPGapAbs, AbsoluteMipGap);
                    env.Set(GRB.DoubleParam.MIPGap, RelativeMipGap);
                    env.Set(GRB.DoubleParam.TimeLimit, TimeLimit);
                    // The read time covers loading the LP file and attaching the callback; the
                    // solve time is measured separately around Optimize.
                    DateTime lastTime = DateTime.Now;
                        m = new GRBModel(env, _problemFile);
                    _aborter = new Aborter();
                    m.SetCallback(_aborter);
                    TimeSpan readModelTime = DateTime.Now - lastTime;
                    lastTime = DateTime.Now;
                    // Blocks until Gurobi finishes, reaches a limit or is stopped through the
                    // callback.
                    m.Optimize();
                    var solveTime = DateTime.Now - lastTime;
                    // The result must be built before disposal because it reads attributes from
                    // the model; this includes the infeasibility dialog, so a modal dialog can
                    // appear during Solve.
                    result = createResultVariables(m, solveTime, readModelTime);
                }
                finally
                {
                    if (m != null)
                    {
                        // The model is disposed before the environment it was created from.
                        m.Dispose();
                    }
                    if (env != null)
                    {
                        env.Dispose();
                    }
                }

                return result;
            }
            catch (GRBException e)
            {
                throw new HeurekaOptimizationModelError("Gurobi error code: " + e.ErrorCode + ". " + e.Message);
            }
        }

        /// <summary>
        /// Reports a usable license by trying to create and dispose an environment. Error code
        /// 10009, a missing native library or any non-Gurobi exception give false; a GRBException
        /// with any other code leaves the catch and the method returns true.
        /// </summary>
        protected override bool CheckLicense()
        {
            try
            {
                var env = new GRBEnv();
                env.Dispose();
            }
            catch (GRBException e)
            {
                if (e.ErrorCode == 10009) // No license
                    return false;
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.SolverResult createResultVariables(GRBModel gModel, TimeSpan solveTime, TimeSpan readModelTime)
        {
            // Example: TIME_LIMIT with two solutions found maps to Timeout yet counts as feasible,
            // so values are collected; TIME_LIMIT with none is Timeout and infeasible. INF_OR_UNBD
            // and UNBOUNDED map to Undefined but still trigger the dialog below.
            var status = gModel.Get(GRB.IntAttr.Status);
            var result = new Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.SolverResult(Name, isSolutionFeasible(status, gModel),
                status == GRB.Status.OPTIMAL ? SolverStatus.Optimal
                : status == GRB.Status.INFEASIBLE ? SolverStatus.Infeasible
                : status == GRB.Status.SUBOPTIMAL ? SolverStatus.Suboptimal
                : status == GRB.Status.TIME_LIMIT ? SolverStatus.Timeout
                : SolverStatus.Undefined)
            {
                ReadModelTime = readModelTime,
                SolvingTime = solveTime,
                Status = getStatusString(gModel)
            };
            if (isSolutionInfeasibleOrUnbounded(status))
            {
                if (MessageBox.Show("Infeasible or unbounded solution. Run infeasibility analysis?", "Infeasible solution",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    try
                    {
                        // After ComputeIIS, constraints flagged in the subsystem are counted, and
                        // each variable with its lower or upper bound flagged counts once, even
                        // when both are flagged. A failure here is shown to the user and does not
                        // stop the result from being returned.
                        gModel.ComputeIIS();
                        var iisConstrs = gModel.GetConstrs().Count(c => c.Get(GRB.IntAttr.IISConstr) == 1);
                        var iisBounds = gModel.GetVars().Count(v =>
                            v.Get(GRB.IntAttr.IISLB) == 1 || v.Get(GRB.IntAttr.IISUB) == 1);
                        MessageBox.Show("Irreducible inconsistent subsystem: " + iisConstrs + " constraints, " + iisBounds + " variable bounds.",
                            "Infeasibility analysis", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (GRBException e)
                    {
                        MessageBox.Show("Infeasibility analysis failed. Gurobi error code: " + e.ErrorCode + ". " + e.Message,
                            "Infeasibility analysis", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            // Values are read only for feasible outcomes, since Gurobi has no X values to return
            // without a solution.
            if (result.Feasible)
                getOptimizationResults(gModel, result);
            return result;
        }

        private bool isSolutionInfeasibleOrUnbounded(int status)
        {
            return status == GRB.Status.INF_OR_UNBD || status == GRB.Status.INFEASIBLE || status == GRB.Status.UNBOUNDED;
        }

        private void getOptimizationResults(GRBModel gModel, Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.SolverResult result)
        {
            // These counts are filled only for feasible results; the loop below uses the variable
            // count as its bound.
            result.NumberOfVariables = gModel.Get(GRB.IntAttr.NumVars);
            result.NumberOfConstraints = gModel.Get(GRB.IntAttr.NumConstrs);
            result.NumberOfBinaryVariables = gModel.Get(GRB.IntAttr.NumBinVars);

            GRBVar[] vars = gModel.GetVars();
            // The values and names are parallel arrays in the same order as vars.
            double[] x = gModel.Get(GRB.DoubleAttr.X, vars);
            string[] vnames = gModel.Get(GRB.StringAttr.VarName, vars);
            var obj = gModel.Get(GRB.DoubleAttr.ObjVal);
            // We need to store the value of the objective function variable, if not
            // it will not be saved until someone changes the model somehow
            var objName = "";
            if (string.IsNullOrEmpty(objName))
                objName = "objfunc";
            result.Variables.Add(objName, obj);
            // double.Epsilon is the smallest positive double, so only exact zeros are dropped; a
            // value such as 1e-12 is still stored.
            for (int j = 0; j < result.NumberOfVariables; ++j)
            {
                // Only add variable if the value is relevant. Hopefully, this will speed up loading the result in next stage.
                if (Math.Abs(x[j]) > double.Epsilon)
                    result.Variables.Add(vnames[j], x[j]);
            }
        }

        private bool isSolutionFeasible(int status, GRBModel gModel)
        {
            // SUBOPTIMAL and SOLUTION_LIMIT count as feasible because a usable solution exists
            // even if not proven optimal; TIME_LIMIT only when an incumbent was found.
            return status == GRB.Status.OPTIMAL || status == GRB.Status.SUBOPTIMAL || status == GRB.Status.SOLUTION_LIMIT
                || (status == GRB.Status.TIME_LIMIT && gModel.Get(GRB.IntAttr.SolCount) > 0);
        }

        /// <summary>
        /// Reads the status again and names it; any status not listed here gets the fallback text.
        /// </summary>
        private string getStatusString(GRBModel gModel)
        {
            int retValue = gModel.Get(GRB.IntAttr.Status);
            if (retValue == GRB.Status.OPTIMAL) return "OPTIMAL";
            if (retValue == GRB.Status.INF_OR_UNBD) return "INF_OR_UNBD";
            if (retValue == GRB.Status.CUTOFF) return "CUTOFF";
            if (retValue == GRB.Status.INFEASIBLE) return "INFEASIBLE";
            if (retValue == GRB.Status.INTERRUPTED) return "INTERRUPTED";
            if (retValue == GRB.Status.ITERATION_LIMIT) return "ITERATION_LIMIT";
            if (retValue == GRB.Status.NODE_LIMIT) return "NODE_LIMIT";
            if (retValue == GRB.Status.LOADED) return "LOADED";
            if (retValue == GRB.Status.NUMERIC) return "UNRECOVERABLE NUMERIC DIFFICULTIES";
            if (retValue == GRB.Status.SOLUTION_LIMIT) return "SOLUTION_LIMIT";
            if (retValue == GRB.Status.SUBOPTIMAL) return "SUBOPTIMAL";
            if (retValue == GRB.Status.TIME_LIMIT) return "TIME_LIMIT";
            if (retValue == GRB.Status.UNBOUNDED) return "UNBOUNDED";
            return "Undefined status (forgot to include in method getStatusString?";
        }

        /// <summary>
        /// Passed to each SolverResult as the solver's label.
        /// </summary>
        public override string Name
        {
            get { return "Gurobi 5.6"; }
        }
    }
}
