/*
 * Runs the Gurobi optimizer on a model file and packs its outcome into a SolverResult. Solve
 * creates an environment and a model read from the file, registers a new Aborter that DoAbort can
 * signal, sets the gap and time limits taken from the base class, and optimizes. It then builds
 * the result and disposes model and environment in a finally block. The status is mapped twice,
 * once to a feasibility flag and once to a text plus a SolverStatus, and variable values are
 * copied only for feasible outcomes. Infeasible or unbounded outcomes offer the user an
 * irreducible inconsistent subsystem analysis through a dialog.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi81Solver : SolverBase
    {
        /// <summary>
        /// Model file path handed to GRBModel; null when the parameterless constructor created the
        /// instance.
        /// </summary>
        private readonly string _problemFile;
        /// <summary>
        /// Callback belonging to the latest Solve; null before the first one, hence the
        /// null-conditional call in DoAbort.
        /// </summary>
        private Aborter _aborter;
        public Gurobi81Solver()
        { }

        /// <summary>
        /// A call without arguments resolves to the parameterless constructor, so this one is
        /// reached only when an argument is supplied.
        /// </summary>
        public Gurobi81Solver(string problemFile = null)
        {
            _problemFile = problemFile;
        }

        /// <summary>
        /// Signals the running optimization's callback; returns true even if no Solve has started
        /// yet.
        /// </summary>
        protected override bool DoAbort()
        {
            _aborter?.AbortSolver();
            return true;
        }

        public override SolverResult Solve()
        {
            SolverResult result = null;

            GRBEnv env = null;
            GRBModel gModel = null;

            // A 4-byte pointer means a 32-bit process; this throws before anything exists that
            // would need disposing.
            if (IntPtr.Size == 4)
            {
                throw new HeurekaOptimizationModelError("Gurobi solver can only run under x64");
            }

            try
            {
                env = new GRBEnv();
                // Measures only loading the model file, not environment creation.
                var readModelStart = DateTime.Now;
                gModel = new GRBModel(env, _problemFile);
                var readModelTime = DateTime.Now - readModelStart;
                // Each Solve registers its own Aborter before Optimize, so an abort reaches the
                // model being solved now.
                _aborter = new Aborter();
                gModel.SetCallback(_aborter);
                // The parameters are set on the model, because the model holds its own copy of
                // the environment it was created from.
                gModel.Set(GRB.DoubleParam.MIPGapAbs, AbsoluteMipGap);
                gModel.Set(GRB.DoubleParam.MIPGap, RelativeMipGap);
                gModel.Set(GRB.DoubleParam.TimeLimit, TimeLimit);

                var solveStart = DateTime.Now;
                gModel.Optimize();
                var solveTime = DateTime.Now - solveStart;
                // The result is read from the model before the finally block disposes it.
                result = createResultVariables(gModel, solveTime, readModelTime);

            }
            catch (GRBException e)
            {
                // Gurobi errors are rethrown with their code in the message; any other exception
                // passes through unchanged after cleanup.
                throw new HeurekaOptimizationModelError(string.Format("Gurobi error code: {0}. {1}", e.ErrorCode, e.Message));
            }
            finally
            {
                // Disposal runs model first, then its environment; either may be null if creation
                // failed part way.
                if (gModel != null) gModel.Dispose();
                if (env != null) env.Dispose();
            }

            // Any path reaching this return has assigned result, since every caught exception is
            // rethrown.
            return result;
        }

        protected override bool CheckLicense()
        {
            try
            {
                // Constructing an environment performs the license check; it is disposed
                // immediately.
                var env = new GRBEnv();
                env.Dispose();
            }
            catch (GRBException e)
            {
                // Any other Gurobi error code falls through to return true; only a missing license
                // makes a Gurobi error fail the check.
                if (e.ErrorCode == GRB.Error.NO_LICENSE)
                {
                    return false;
                }                
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (Exception)
            {
                // A missing native library or any other exception is treated as unlicensed.
                return false;
            }

            return true;
        }

        private SolverResult createResultVariables(GRBModel gModel, TimeSpan solveTime, TimeSpan readModelTime)
        {
            SolverResult result;

            // Used for the feasibility and infeasibility tests; getStatusString fetches the status
            // again itself.
            int optimizationStatus = gModel.Get(GRB.IntAttr.Status);
            SolverStatus solverStatus;
            string statusString = getStatusString(gModel, out solverStatus);

            // Feasible and SolverStatus are derived independently; SOLUTION_LIMIT, for example,
            // yields Feasible true but SolverStatus Undefined.
            result = new SolverResult(Name, isSolutionFeasible(optimizationStatus, gModel), solverStatus)
                     {ReadModelTime = readModelTime, SolvingTime = solveTime, Status = statusString};

            // The blocking dialog is shown only for the three infeasible-or-unbounded statuses;
            // the analysis runs only if the user picks Yes.
            if (isSolutionInfeasibleOrUnbounded(optimizationStatus)
                && MessageBox.Show(
                    "Infeasible or unbounded solution. Run infeasibility analysis?", "Infeasible solution", MessageBoxButtons.YesNo, MessageBoxIcon.Warning)
                == DialogResult.Yes)
            {
                try
                {
                    gModel.ComputeIIS();
                    int iisConstrs = gModel.GetConstrs().Count(c => c.Get(GRB.IntAttr.IISConstr) == 1);
                    // A variable counts once even if both of its bounds are in the subsystem.
                    int iisBounds = gModel.GetVars().Count(v => v.Get(GRB.IntAttr.IISLB) == 1 || v.Get(GRB.IntAttr.IISUB) == 1);
                    MessageBox.Show(string.Format("Irreducible inconsistent subsystem: {0} constraints, {1} variable bounds.", iisConstrs, iisBounds), "Infeasibility analysis", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (GRBException)
                {
                    // No IIS exists for a feasible (unbounded) model.
                }
            }
            
            // Statuses not accepted by isSolutionFeasible leave the result with no variables,
            // counts or gap.
            if (result.Feasible)
            {
                getOptimizationResults(gModel, result);
            }

            return result;
        }

        private bool isSolutionInfeasibleOrUnbounded(int status)
        {
            if (status == GRB.Status.INF_OR_UNBD || status == GRB.Status.INFEASIBLE || status == GRB.Status.UNBOUNDED) return true;
            return false;
        }

        private void getOptimizationResults(GRBModel gModel, SolverResult result)
        {
            result.NumberOfVariables = gModel.Get(GRB.IntAttr.NumVars);
            result.NumberOfConstraints = gModel.Get(GRB.IntAttr.NumConstrs);
            result.NumberOfBinaryVariables = gModel.Get(GRB.IntAttr.NumBinVars);
            result.NumberOfIntegerVariables = gModel.Get(GRB.IntAttr.NumIntVars);
            
            var vars = gModel.GetVars();
            // One call each fetches values and names for the same array, so index j matches in x
            // and varNames.
            double[] x = gModel.Get(GRB.DoubleAttr.X, vars);
            string[] varNames = gModel.Get(GRB.StringAttr.VarName, vars);
            double objVal = gModel.Get(GRB.DoubleAttr.ObjVal);

            // Only models with integer variables have their gap read; for a plain LP RelMipGap
            // stays as it was.
            if (gModel.IsMIP > 0 )
            {
                double relMipGap = gModel.Get(GRB.DoubleAttr.MIPGap);
                result.RelMipGap = relMipGap;
            }
            
            const string tempObjVariableName = "gurobiobj";

            // The objective value is added first, under this fixed key, before any model variable.
            result.Variables.Add(tempObjVariableName, objVal);

            for (int j = 0; j < result.NumberOfVariables; j++)
            {
                // Only exact zeros are skipped, since double.Epsilon is the smallest positive
                // double; values {3, 0, -0.5} add two entries after the objective.
                if (Math.Abs(x[j]) > double.Epsilon)
                {
                    result.Variables.Add(varNames[j], x[j]);
                }
            }
        }

        /// <summary>
        /// SOLUTION_LIMIT is treated as feasible because the solver stopped after finding a
        /// solution; TIME_LIMIT only when an incumbent was found.
        /// </summary>
        private bool isSolutionFeasible(int status, GRBModel gModel)
        {
            // INTERRUPTED, ITERATION_LIMIT and NODE_LIMIT are rejected here even with an
            // incumbent, so an aborted run yields no values.
            if (status == GRB.Status.OPTIMAL || status == GRB.Status.SUBOPTIMAL 
                || status == GRB.Status.SOLUTION_LIMIT
                || (status == GRB.Status.TIME_LIMIT && gModel.Get(GRB.IntAttr.SolCount) > 0))
            {
                return true;
            }
            return false;
        }

        private string getStatusString(GRBModel gModel, out SolverStatus solverStatus)
        {
            // Only OPTIMAL, INFEASIBLE, SUBOPTIMAL and TIME_LIMIT replace this default; statuses
            // such as UNBOUNDED or INTERRUPTED keep Undefined.
            solverStatus = SolverStatus.Undefined;

            int optimizationStatus = gModel.Get(GRB.IntAttr.Status);

            if (optimizationStatus == GRB.Status.OPTIMAL)
            {
                solverStatus = SolverStatus.Optimal;
                return "OPTIMAL";
            }
            else if (optimizationStatus == GRB.Status.INF_OR_UNBD)
            {
                return "INF_OR_UNBD";
            }
            else if (optimizationStatus == GRB.Status.CUTOFF)
            {
                return "CUTOFF";
            }
            else if (optimizationStatus == GRB.Status.INFEASIBLE)
            {
                solverStatus = SolverStatus.Infeasible;
                return "INFEASIBLE";
            }
            else if (optimizationStatus == GRB.Status.INTERRUPTED)
            {
                return "INTERRUPTED";
            }
            else if (optimizationStatus == GRB.Status.ITERATION_LIMIT)
            {
                return "ITERATION_LIMIT";
            }
            else if (optimizationStatus == GRB.Status.NODE_LIMIT)
            {
                return "NODE_LIMIT";
            }
            else if (optimizationStatus == GRB.Status.LOADED)
            {
                return "LOADED";
            }
            else if (optimizationStatus == GRB.Status.NUMERIC)
            {
                return "UNRECOVERABLE NUMERIC DIFFICULTIES";
            }
            else if (optimizationStatus == GRB.Status.SOLUTION_LIMIT)
            {
                return "SOLUTION_LIMIT";
            }
            else if (optimizationStatus == GRB.Status.SUBOPTIMAL)
            {
                solverStatus = SolverStatus.Suboptimal;
                return "SUBOPTIMAL";
            }
 
            else if (optimizationStatus == GRB.Status.TIME_LIMIT)
            {
                // Timeout is set whether or not a solution exists; isSolutionFeasible decides on
                // its own whether values are copied.
                solverStatus = SolverStatus.Timeout;
                return "TIME_LIMIT";
            }
            else if (optimizationStatus == GRB.Status.UNBOUNDED)
            {
                return "UNBOUNDED";
            }
            // Returned for any status code not matched above.
            return "Undefined status (forgot to include in method getStatusString?";
        }

        public override string Name
        {
            get
            {
                // Passed as the solver name into every SolverResult this class builds.
                return "Gurobi 8.1";
            }
        }
    }

}
