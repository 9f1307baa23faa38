/*
 * Connects the Gurobi .NET API to the ISolver contract. Solve loads the problem file into a fresh
 * environment, sets the absolute and relative MIP gaps and the time limit, runs the optimizer, and
 * builds a SolverResult before the model and environment are disposed. createResultVariables
 * merges the status text and SolverStatus from getStatusString with the flag from
 * isSolutionFeasible, then fills counts, the objective and nonzero values through
 * getOptimizationResults. Infeasible or unbounded outcomes bring up message boxes that can start
 * an infeasibility analysis. DoAbort reaches the running optimization through the Aborter stored
 * in _aborter and registered as the model callback.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Gurobi;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi65Solver : SolverBase
    {
        /// <summary>
        /// Model file path read by Solve; null when the parameterless constructor built the
        /// instance.
        /// </summary>
        private readonly string _problemFile;
        /// <summary>
        /// A new Aborter is stored on each Solve and kept afterwards, so DoAbort after a solve
        /// targets the last one.
        /// </summary>
        private Aborter _aborter;

        public Gurobi65Solver() : base()
        {
        }

        /// <summary>
        /// The path is kept as given and first used when Solve reads the model; a bad path becomes
        /// a wrapped GRBException there.
        /// </summary>
        public Gurobi65Solver(string problemFile = null) : base()
        {
            _problemFile = problemFile;
        }

        /// <summary>
        /// _aborter is only created within Solve; a request made before that is ignored.
        /// </summary>
        protected override bool DoAbort()
        {
            // Forwarded to the callback object, and true is returned whether or not an Aborter was
            // there to receive it.
            _aborter?.AbortSolver();
            return true;
        }

        /// <summary>
        /// A 32-bit process, or any GRBException during reading, configuring, optimizing or result
        /// building, ends in HeurekaOptimizationModelError; other exceptions pass through. After
        /// the try block is entered, the model and the environment are always disposed.
        /// </summary>
        public override SolverResult Solve()
        {
            SolverResult result;
            GRBEnv gEnv = null;
            GRBModel gModel = null;

            // True only in a 32-bit process; this throw precedes every Gurobi allocation, so there
            // is nothing to clean up.
            if (IntPtr.Size == 4)
            {
                throw new HeurekaOptimizationModelError("Gurobi solver can only run under x64");
            }

            try
            {
                gEnv = new GRBEnv();

                // readingModelTime starts here, after the environment exists, and so includes
                // reading the file and setting up the callback, measured with DateTime.Now.
                DateTime stamp = System.DateTime.Now;
                gModel = new GRBModel(gEnv, _problemFile);//Define callback and assosiated objects
                _aborter = new Aborter();
                // Registration has to happen before Optimize for an abort request to affect this
                // run.
                gModel.SetCallback(_aborter);

                TimeSpan readingModelTime = System.DateTime.Now - stamp;

                GRBEnv modelEnv = gModel.GetEnv();
                // Set after loading and before Optimize, on the environment the model reports, so
                // these values apply to this solve.
                modelEnv.Set(GRB.DoubleParam.MIPGapAbs, this.AbsoluteMipGap);
                modelEnv.Set(GRB.DoubleParam.MIPGap, this.RelativeMipGap);
                modelEnv.Set(GRB.DoubleParam.TimeLimit, this.TimeLimit);


                stamp = System.DateTime.Now;

                // Optimize returns only when Gurobi stops, and solveTime covers just this call.
                gModel.Optimize();

                TimeSpan solveTime = System.DateTime.Now - stamp;

                // Runs inside the try so that model attributes are read before the finally block
                // disposes the model.
                result = createResultVariables(gModel, solveTime, readingModelTime);
            }
            catch (GRBException e)
            {
                // Only Gurobi errors are converted; disposal in the finally block still follows.
                throw new HeurekaOptimizationModelError(string.Format("Gurobi error code: {0}. {1}", e.ErrorCode, e.Message));
            }
            finally
            {
                //check if exception was thrown before these were instantiated
                if(gModel != null) { gModel.Dispose(); }
                // Disposal order is model first, then the environment that created it.
                if(gEnv != null) { gEnv.Dispose();}
            }

            return result;
        }

        /// <summary>
        /// Tests whether a Gurobi environment can be created, disposing it immediately. A
        /// DllNotFoundException or any non-Gurobi exception returns false.
        /// </summary>
        protected override bool CheckLicense()
        {

            //If we get the exception then we need to verify the license
            try
            {
                GRBEnv env = new GRBEnv();
                env.Dispose();
            }
            catch (GRBException e)
            {
                // Only error code 10009 returns false; a GRBException with another code is
                // swallowed and the method returns true.
                if (e.ErrorCode == 10009)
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
        /// The status is read here for isSolutionFeasible and isSolutionInfeasibleOrUnbounded and
        /// again in getStatusString. Example: INFEASIBLE gives Feasible false,
        /// SolverStatus.Infeasible and text "INFEASIBLE", shows the dialog, and adds no variables;
        /// OPTIMAL gives Feasible true, SolverStatus.Optimal and filled variables.
        /// </summary>
        private SolverResult createResultVariables(GRBModel gModel, TimeSpan solveTime,TimeSpan readModelTime)
        {

            //Check model status
            int status = gModel.Get(GRB.IntAttr.Status);

            SolverStatus solverStatus;
            string statusString = getStatusString(gModel, out solverStatus);
           
            //Create return object
            SolverResult returnValue = new SolverResult(Name, isSolutionFeasible(status, gModel), solverStatus)
            {
                ReadModelTime = readModelTime,
                SolvingTime = solveTime,
                Status = statusString
            };


            if (isSolutionInfeasibleOrUnbounded(status))
            {
                // Blocks on a modal dialog. The computed IIS is shown, not returned in the result.
                DialogResult res = MessageBox.Show("Infeasible or unbounded solution. Run infeasibility analysis?", "Infeasible solution", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if(res == DialogResult.Yes)
                {
                    try
                    {
                        gModel.ComputeIIS();
                        // Constraints flagged by ComputeIIS as part of the subsystem.
                        int iisConstrs = gModel.GetConstrs().Count(c => c.Get(GRB.IntAttr.IISConstr) == 1);
                        // Each variable is counted once, even if both of its bounds are in the
                        // subsystem.
                        int iisBounds = gModel.GetVars().Count(v => v.Get(GRB.IntAttr.IISLB) == 1 || v.Get(GRB.IntAttr.IISUB) == 1);
                        MessageBox.Show(string.Format("Irreducible inconsistent subsystem: {0} constraints, {1} variable bounds.", iisConstrs, iisBounds), "Infeasibility analysis", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (GRBException)
                    {
                        // No IIS exists for a feasible (unbounded) model.
                    }
                }
            }

            // Solution values exist only for a feasible outcome, so nothing else is read
            // otherwise.
            if (returnValue.Feasible)
            {
                getOptimizationResults(gModel, returnValue);
            }

            return returnValue;
        }

        private bool isSolutionInfeasibleOrUnbounded(int status)
        {
            return ((status == GRB.Status.INFEASIBLE) || (status == GRB.Status.UNBOUNDED) || (status == GRB.Status.INF_OR_UNBD));
        }

        /// <summary>
        /// Copies the size counts, then adds the objective value followed by every variable with a
        /// nonzero value, keyed by its name.
        /// </summary>
        private void getOptimizationResults(GRBModel gModel, SolverResult result)
        {


            result.NumberOfVariables = gModel.Get(GRB.IntAttr.NumVars);
            result.NumberOfConstraints = gModel.Get(GRB.IntAttr.NumConstrs);
            result.NumberOfBinaryVariables = gModel.Get(GRB.IntAttr.NumBinVars);


            // Iterate over the variables and build the result set
            GRBVar[] vars = gModel.GetVars();
            // x and vname follow the order of vars, so the same index refers to the same variable
            // in both arrays.
            double[] x = gModel.Get(GRB.DoubleAttr.X, vars); //Value of solution for variables
            string[] vname = gModel.Get(GRB.StringAttr.VarName, vars);
            double objVal = gModel.Get(GRB.DoubleAttr.ObjVal);


            string objName = "";
            if (String.IsNullOrEmpty(objName))
            {
                objName = "gurobiobj";
            }
            result.Variables.Add(objName, objVal);

            // The bound is the NumVars attribute, equal to the length of vars and of both arrays.
            for (int i = 0; i < result.NumberOfVariables; ++i)
            {
                // With double.Epsilon as threshold only zero values are skipped; e.g. x = {3, 0,
                // 1e-12} adds the first and third variables.
                if (Math.Abs(x[i]) > double.Epsilon)
                {
                    result.Variables.Add(vname[i], x[i]);
                }
            }
        }

        /// <summary>
        /// The first three statuses are feasible outright; for TIME_LIMIT the &amp;&amp;
        /// short-circuit means SolCount is read only then.
        /// </summary>
        private bool isSolutionFeasible(int status, GRBModel gModel)
        {
            // SOLUTION_LIMIT is feasible but maps to Undefined. TIME_LIMIT maps to Timeout and
            // is feasible only when an incumbent was found.
            return ((status == GRB.Status.OPTIMAL) || (status == GRB.Status.SUBOPTIMAL) || (status == GRB.Status.SOLUTION_LIMIT)
                || (status == GRB.Status.TIME_LIMIT && gModel.Get(GRB.IntAttr.SolCount) > 0));
        }

        private string getStatusString(GRBModel gModel, out SolverStatus solverStatus)
        {
            // Preset so that every return leaves solverStatus assigned; only OPTIMAL, INFEASIBLE,
            // SUBOPTIMAL and TIME_LIMIT replace it, so statuses such as UNBOUNDED and INF_OR_UNBD
            // report Undefined.
            solverStatus = SolverStatus.Undefined;
            int status = gModel.Get(GRB.IntAttr.Status);

            if (status == GRB.Status.OPTIMAL)
            {
                solverStatus = SolverStatus.Optimal;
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
                solverStatus = SolverStatus.Infeasible;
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
                // The only status whose text is not its constant name.
                return "UNRECOVERABLE NUMERIC DIFFICULTIES";
            }
            else if (status == GRB.Status.SOLUTION_LIMIT)
            {
                return "SOLUTION_LIMIT";
            }
            else if (status == GRB.Status.SUBOPTIMAL)
            {
                solverStatus = SolverStatus.Suboptimal;
                return "SUBOPTIMAL";
            }
            else if (status == GRB.Status.TIME_LIMIT)
            {
                solverStatus = SolverStatus.Timeout;
                return "TIME_LIMIT";
            }
            else if (status == GRB.Status.UNBOUNDED)
            {
                return "UNBOUNDED";
            }
            else
            {
                // Reached for any status the chain above does not list; solverStatus remains
                // Undefined.
                return "Undefined status (forgot to include in method getStatusString?";
            }
        }

        /// <summary>
        /// Used as the solver name in each SolverResult built by createResultVariables.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Gurobi 6.5";
            }
        }
    }
}
