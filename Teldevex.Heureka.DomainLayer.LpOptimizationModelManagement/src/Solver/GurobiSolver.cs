/*
 * Runs a model file through the Gurobi optimizer and turns the outcome into a SolverResult. Solve
 * creates an environment, reads the file into a model, attaches the caller's Aborter as callback,
 * applies the gap and time-limit properties, optimizes, and hands the model to
 * createResultVariables. That method classifies the status, can offer an infeasibility analysis
 * dialog, and copies the objective and nonzero variable values. The properties must be set before
 * Solve, which reads them once. Gurobi errors surface as HeurekaOptimizationModelError, and the
 * model and environment are disposed on every path.
 */
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
    using Gurobi;


    class GurobiSolver : ISolver
    {
        private readonly string _problemFile;
        /// <summary>
        /// Shared with the caller, who keeps the same instance and calls AbortSolver on it to
        /// cancel a running solve.
        /// </summary>
        private readonly Aborter _aborter;

        /// <summary>
        /// Gives callers an Aborter to keep and pass to the constructor, so they hold the
        /// cancellation handle before Solve starts.
        /// </summary>
        public static Aborter CreateAborter()
        {
            return new Aborter();
        }

        public GurobiSolver(string problemFile, Aborter aborter)
        {
            _problemFile = problemFile;
            _aborter = aborter;
        }

        /// <summary>
        /// Seconds, passed to Gurobi's TimeLimit parameter. Like the two gap properties it stays
        /// zero unless set before Solve.
        /// </summary>
        public int TimeLimit { get; set; }

        public double RelativeMipGap { get; set; }

        public double AbsoluteMipGap { get; set; }

        public SolverResult Solve()
        {
            SolverResult result;
            GRBEnv env = null;
            GRBModel model = null;
            // A 4-byte pointer means a 32-bit process. The check runs before any Gurobi object
            // exists, so this path has nothing to dispose.
            if (IntPtr.Size == 4)
            {
                throw new HeurekaOptimizationModelError("Gurobi solver can only run under x64");
            }
            try
            {
                // Create environment
                env = new GRBEnv();

                // Read model
                var readModelStart = DateTime.Now;
                // Reading the file is timed separately so that ReadModelTime and SolvingTime can
                // be reported apart.
                model = new GRBModel(env, _problemFile);
                var readModelTime = DateTime.Now - readModelStart;
                // Must be attached before Optimize, because Gurobi invokes the callback only while
                // optimizing.
                model.SetCallback(_aborter);

                // Set solution parameters 
                model.Set(GRB.DoubleParam.MIPGapAbs, AbsoluteMipGap); // Absolute
                model.Set(GRB.DoubleParam.MIPGap, RelativeMipGap); // Relative
                // The int limit is widened to double for this parameter call.
                model.Set(GRB.DoubleParam.TimeLimit, TimeLimit);
                
                // Solve
                var startSolving = DateTime.Now;
                model.Optimize();
                var solveTime = DateTime.Now - startSolving;
                
                result = createResultVariables(model, solveTime, readModelTime);


            }
            catch (GRBException e)
            {
                // Any Gurobi failure, including one while reading the file, is rethrown with its
                // numeric code in the message, so callers handle a single domain error type.
                throw new HeurekaOptimizationModelError(string.Format("Gurobi error code: {0}. {1}", e.ErrorCode, e.Message));
            }
            finally
            {
                // The model is disposed before the environment it was created from. Either can
                // still be null if its construction threw.
                if (model != null)
                { 
                    model.Dispose();
                }
                if (env != null)
                {
                    env.Dispose();
                }
            }

            return result;
        }


        /// <summary>
        /// Check if Gurobi can be loaded
        /// </summary>
        /// <returns>False if DLL can not be loaded or no license can be obtained</returns>
        public static bool CheckLicense()
        {
            try
            {
                // Creating an environment makes Gurobi load its native library and obtain a
                // license. The environment is disposed at once because only success matters.
                var environment = new GRBEnv();
                environment.Dispose();
                return true;
            }
            catch (GRBException ex)
            {
                if (ex.ErrorCode == 10009) // No license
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
                return false;
            }

            return true;
        }

        /// <summary>
        /// AbortSolver only raises a flag. The solve stops the next time Gurobi calls Callback
        /// during Optimize, so a stop is not immediate.
        /// </summary>
        public class Aborter : GRBCallback  
        {
            /// <summary>
            /// Nothing clears this flag, so once set, the instance aborts every later solve it is
            /// attached to.
            /// </summary>
            private bool _abortPending;

            // This method is called every now and then during "model.Optimize();"
            protected override void Callback()
            {
                if (_abortPending)
                {
                    this.Abort(); // Throws GRBException
                }
            }

            public void AbortSolver()
            {
                _abortPending = true;
            }
        }

        /// <summary>
        /// Builds the result from the finished model: status and feasibility first, then an
        /// optional infeasibility dialog, then the values, which are read only when the outcome is
        /// feasible.
        /// </summary>
        private SolverResult createResultVariables(GRBModel gModel, TimeSpan solveTime, TimeSpan readModelTime)
        {
            // Read once and reused both for the feasibility decision and for the
            // infeasible-or-unbounded branch.
            var status = gModel.Get(GRB.IntAttr.Status);
            var result = new SolverResult(SolverType.Gurobi, isSolutionFeasible(status, gModel))
                        {
                            ReadModelTime = readModelTime,
                            SolvingTime = solveTime,
                            Status = getStatusString(gModel),
                        };

            // The modal Yes/No dialog blocks the thread that called Solve until the user answers.
            if (isSolutionInfeasibleOrUnbounded(status))
            {
                if (MessageBox.Show("Infeasible or unbounded solution. Run infeasibility analysis?", "Infeasible solution",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    try
                    {
                        // Finds a minimal set of constraints and bounds that is still infeasible
                        // and flags each member. A variable whose lower bound 5 and upper bound 3
                        // are both flagged is counted once below, as a single variable bound.
                        gModel.ComputeIIS();
                        int iisConstrs = gModel.GetConstrs().Count(c => c.Get(GRB.IntAttr.IISConstr) == 1);
                        int iisBounds = gModel.GetVars().Count(v => v.Get(GRB.IntAttr.IISLB) == 1 || v.Get(GRB.IntAttr.IISUB) == 1);
                        MessageBox.Show(string.Format("Irreducible inconsistent subsystem: {0} constraints, {1} variable bounds.", iisConstrs, iisBounds), "Infeasibility analysis", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (GRBException)
                    {
                        // No IIS exists for a feasible (unbounded) model.
                    }
                }
            }

            // When the outcome is not feasible, the Variables map stays empty and the three counts
            // keep their defaults.
            if (result.Feasible)
            {
                getOptimizationResults(gModel, result);
            }

            return result;
        }


        /// <summary>
        /// INF_OR_UNBD covers the case where Gurobi did not decide which of the two holds.
        /// </summary>
        private bool isSolutionInfeasibleOrUnbounded(int status)
        {
            return status == GRB.Status.INF_OR_UNBD
                || status == GRB.Status.INFEASIBLE
                || status == GRB.Status.UNBOUNDED;
        }

        private void getOptimizationResults(GRBModel gModel, SolverResult result)
        {
            result.NumberOfVariables = gModel.Get(GRB.IntAttr.NumVars);
            result.NumberOfConstraints = gModel.Get(GRB.IntAttr.NumConstrs);
            result.NumberOfBinaryVariables = gModel.Get(GRB.IntAttr.NumBinVars);

            var grbVars = gModel.GetVars() ;
            // Both arrays are fetched in one bulk call each and line up with grbVars by index.
            var x = gModel.Get(GRB.DoubleAttr.X,grbVars) ;
            var names = gModel.Get(GRB.StringAttr.VarName, grbVars);

            double obj = gModel.Get(GRB.DoubleAttr.ObjVal);
            string objName = "";
            if (string.IsNullOrEmpty(objName)) { objName = "objfunc"; }
            // The objective value goes into the same map as the variables, under the key
            // "objfunc", ahead of them.
            result.Variables.Add(objName, obj);

            for (int i = 0; i < result.NumberOfVariables; i++)
            {
                // Double.Epsilon is the smallest positive double, so every nonzero value is kept
                // and only exact zeros are dropped. For example, 1e-12 is stored.
                if (Math.Abs(x[i]) > Double.Epsilon)
                {
                    result.Variables.Add(names[i], x[i]);
                }
            }
        }

        /// <summary>
        /// Example: TIME_LIMIT with a SolCount of 0 returns false, so getOptimizationResults is
        /// never reached.
        /// </summary>
        private bool isSolutionFeasible(int status, GRBModel gModel)
        {
            switch (status)
            {
                case GRB.Status.OPTIMAL:
                case GRB.Status.SUBOPTIMAL:
                    return true;
            }
            // Stopping at the solution limit still leaves a usable incumbent, so that status
            // counts as feasible; TIME_LIMIT counts only with an incumbent.
            return status == GRB.Status.SOLUTION_LIMIT
                || (status == GRB.Status.TIME_LIMIT && gModel.Get(GRB.IntAttr.SolCount) > 0);
        }

        /// <summary>
        /// Reads the status again and maps each known constant to its name.
        /// </summary>
        private string getStatusString(GRBModel gModel)
        {
            var status = gModel.Get(GRB.IntAttr.Status);

            if (status == GRB.Status.OPTIMAL)
            {
                return "OPTIMAL";
            }
            else if (status == GRB.Status.INF_OR_UNBD)
            {
                return "INF_OR_UNBD";
            }
            else if (status == GRB.Status.CUTOFF)
            {
                return "CUTOFF";
            }
            else if (status == GRB.Status.INFEASIBLE)
            {
                return "INFEASIBLE";
            }
            else if (status == GRB.Status.INTERRUPTED)
            {
                return "INTERRUPTED";
            }
            else if (status == GRB.Status.ITERATION_LIMIT)
            {
                return "ITERATION_LIMIT";
            }
            else if (status == GRB.Status.NODE_LIMIT)
            {
                return "NODE_LIMIT";
            }
            else if (status == GRB.Status.LOADED)
            {
                return "LOADED";
            }
            else if (status == GRB.Status.NUMERIC)
            {
                // NUMERIC is the one constant given a descriptive phrase instead of its name.
                return "UNRECOVERABLE NUMERIC DIFFICULTIES";
            }
            else if (status == GRB.Status.SOLUTION_LIMIT)
            {
                return "SOLUTION_LIMIT";
            }
            else if (status == GRB.Status.SUBOPTIMAL)
            {
                return "SUBOPTIMAL";
            }
            else if (status == GRB.Status.TIME_LIMIT)
            {
                return "TIME_LIMIT";
            }
            else if (status == GRB.Status.UNBOUNDED)
            {
                return "UNBOUNDED";
            }

            // Any status not matched above, CUTOFF among the matched ones, falls through to this
            // text.
            return "Undefined status (forgot to include in method getStatusString?";
        }


    }
}
