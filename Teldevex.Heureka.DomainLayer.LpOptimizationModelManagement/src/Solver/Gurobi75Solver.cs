/*
 * Drives the Gurobi .NET API behind the ISolver contract. Solve loads the problem file into a
 * fresh environment, applies the absolute and relative MIP gaps and the time limit, optimizes, and
 * builds a SolverResult before the model and environment are disposed. createResultVariables joins
 * the status text and SolverStatus from getStatusString with the feasibility flag from
 * isSolutionFeasible, and for feasible outcomes getOptimizationResults adds sizes including
 * integer variables, the objective, the relative MIP gap of MIP models, and the nonzero variable
 * values. Infeasible or unbounded results can trigger an infeasibility analysis after a prompt.
 * DoAbort reaches a running solve only through the Aborter that Solve stores in _aborter and
 * registers as the model callback.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Gurobi;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public partial class Gurobi75Solver : SolverBase
    {
        /// <summary>
        /// Model file read by Solve; null when the parameterless constructor was used.
        /// </summary>
        private readonly string _problemFile;
        /// <summary>
        /// Solve replaces this on every run and never clears it, so it refers to the last
        /// registered callback.
        /// </summary>
        private Aborter _aborter;

        public Gurobi75Solver() : base()
        {
        }

        /// <summary>
        /// The path is stored without checks; problems with it appear only when Solve reads the
        /// file, as a wrapped GRBException.
        /// </summary>
        public Gurobi75Solver(string problemFile = null) : base()
        {
            _problemFile = problemFile;
        }

        /// <summary>
        /// Does nothing while _aborter is still null, that is before the first Solve, and returns
        /// true in every case.
        /// </summary>
        protected override bool DoAbort()
        {
            _aborter?.AbortSolver();
            return true;
        }

        /// <summary>
        /// A 32-bit process, or any GRBException while loading, configuring, optimizing or building
        /// the result, becomes HeurekaOptimizationModelError; other exceptions propagate as they
        /// are. Once inside the try, the model and the environment are disposed on every exit.
        /// </summary>
        public override SolverResult Solve()
        {
            SolverResult result;
            GRBEnv gEnv = null;
            GRBModel gModel = null;

            // Only a 32-bit process has 4-byte pointers; this check comes before any Gurobi
            // allocation, so nothing is left to dispose.
            if (IntPtr.Size == 4)
            {
                throw new HeurekaOptimizationModelError("Gurobi solver can only run under x64");
            }

            try
            {
                gEnv = new GRBEnv();

                // Measures reading time from DateTime.Now, covering the file load and the callback
                // setup.
                DateTime stamp = System.DateTime.Now;
                gModel = new GRBModel(gEnv, _problemFile);//Define callback and assosiated objects
                _aborter = new Aborter();
                // Registration precedes Optimize, which is what lets DoAbort affect the run.
                gModel.SetCallback(_aborter);

                TimeSpan readingModelTime = System.DateTime.Now - stamp;

                // Set on the model's own environment after loading and before Optimize, so these
                // settings apply to this solve.
                GRBEnv modelEnv = gModel.GetEnv();
                modelEnv.Set(GRB.DoubleParam.MIPGapAbs, this.AbsoluteMipGap);
                modelEnv.Set(GRB.DoubleParam.MIPGap, this.RelativeMipGap);
                modelEnv.Set(GRB.DoubleParam.TimeLimit, this.TimeLimit);


                stamp = System.DateTime.Now;

                // Optimize blocks until Gurobi finishes or stops; solveTime covers this call
                // alone.
                gModel.Optimize();

                TimeSpan solveTime = System.DateTime.Now - stamp;

                // Attributes must be read here, before the finally block disposes the model.
                result = createResultVariables(gModel, solveTime, readingModelTime);
            }
            catch (GRBException e)
            {
                // Only Gurobi errors are wrapped, and disposal still follows in the finally block.
                throw new HeurekaOptimizationModelError(string.Format("Gurobi error code: {0}. {1}", e.ErrorCode, e.Message));
            }
            finally
            {
                
                //check if exception was thrown before these were instantiated
                if(gModel != null) { gModel.Dispose(); }
                // Model before environment, the reverse of creation order.
                if(gEnv != null) { gEnv.Dispose();}
            }

            return result;
        }

        /// <summary>
        /// Tries to create and immediately dispose a Gurobi environment. A DllNotFoundException or
        /// any non-Gurobi exception yields false.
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
                // 10009 is the only error code that yields false; other Gurobi errors are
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
        /// The status is read for the feasibility and infeasibility tests here and once more in
        /// getStatusString. Example: SOLUTION_LIMIT gives Feasible true, SolverStatus.Undefined and
        /// text "SOLUTION_LIMIT", and values are copied; INFEASIBLE gives Feasible false,
        /// SolverStatus.Infeasible and brings up the prompt.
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


            // This shows a modal dialog, so it blocks the calling thread until the user answers.
            // The IIS is computed on the live model and shown, not copied into the result.
            if (isSolutionInfeasibleOrUnbounded(status))
            {
                DialogResult res = MessageBox.Show("Infeasible or unbounded solution. Run infeasibility analysis?", "Infeasible solution", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if(res == DialogResult.Yes)
                {
                    try
                    {
                        gModel.ComputeIIS();
                        // Counts constraints marked by ComputeIIS as members of the subsystem.
                        int iisConstrs = gModel.GetConstrs().Count(c => c.Get(GRB.IntAttr.IISConstr) == 1);
                        // A variable is counted once even when both its lower and upper bounds are
                        // members.
                        int iisBounds = gModel.GetVars().Count(v => v.Get(GRB.IntAttr.IISLB) == 1 || v.Get(GRB.IntAttr.IISUB) == 1);
                        MessageBox.Show(string.Format("Irreducible inconsistent subsystem: {0} constraints, {1} variable bounds.", iisConstrs, iisBounds), "Infeasibility analysis", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (GRBException)
                    {
                        // No IIS exists for a feasible (unbounded) model.
                    }
                }
            }

            // Values are read only when a solution exists; otherwise the result carries status and
            // timings only.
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

        private void getOptimizationResults(GRBModel gModel, SolverResult result)
        {


            //Loading the result set is a bit strange, because we need to differentiate between integer and linear programming models
            result.NumberOfVariables = gModel.Get(GRB.IntAttr.NumVars);
            result.NumberOfConstraints = gModel.Get(GRB.IntAttr.NumConstrs);
            result.NumberOfBinaryVariables = gModel.Get(GRB.IntAttr.NumBinVars);
            // Read together with the other size counts, before any solution value.
            result.NumberOfIntegerVariables = gModel.Get(GRB.IntAttr.NumIntVars);
            

            // Iterate over the variables and build the result set
            GRBVar[] vars = gModel.GetVars();
            // x and vname share the order of vars, so index i refers to one variable in both.
            double[] x = gModel.Get(GRB.DoubleAttr.X, vars); //Value of solution for variables
            string[] vname = gModel.Get(GRB.StringAttr.VarName, vars);
            double objVal = gModel.Get(GRB.DoubleAttr.ObjVal);

            // IsMIP is nonzero for models with integer restrictions; the achieved relative gap is
            // read only then, and an LP model leaves RelMipGap at its initial value.
            if(gModel.IsMIP > 0)
            {
                double relativeGap = gModel.Get(GRB.DoubleAttr.MIPGap);
                result.RelMipGap = relativeGap;
            }
            
            string objName = "";
            if (String.IsNullOrEmpty(objName))
            {
                objName = "gurobiobj";
            }
            result.Variables.Add(objName, objVal);

            // The bound is NumVars, equal to the length of vars, x and vname.
            for (int i = 0; i < result.NumberOfVariables; ++i)
            {
                // double.Epsilon is the smallest positive double, so only zero values are skipped;
                // e.g. x = {-2, 0, 0.5} adds the first and third variables.
                if (Math.Abs(x[i]) > double.Epsilon)
                {
                    result.Variables.Add(vname[i], x[i]);
                }
            }
        }

        /// <summary>
        /// SOLUTION_LIMIT counts as feasible here but maps to SolverStatus.Undefined. TIME_LIMIT
        /// maps to Timeout and counts as feasible only with an incumbent.
        /// </summary>
        private bool isSolutionFeasible(int status, GRBModel gModel)
        {
            // The && short-circuit means SolCount is queried only when the status is TIME_LIMIT.
            return ((status == GRB.Status.OPTIMAL) || (status == GRB.Status.SUBOPTIMAL) || (status == GRB.Status.SOLUTION_LIMIT)
                || (status == GRB.Status.TIME_LIMIT && gModel.Get(GRB.IntAttr.SolCount) > 0));
        }

        /// <summary>
        /// Converts the Gurobi status to text and to solverStatus; only OPTIMAL, INFEASIBLE,
        /// SUBOPTIMAL and TIME_LIMIT set anything but Undefined, so UNBOUNDED, INF_OR_UNBD,
        /// INTERRUPTED and the other limits report Undefined.
        /// </summary>
        private string getStatusString(GRBModel gModel, out SolverStatus solverStatus)
        {
            // Preset so that every return path leaves the out parameter assigned.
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
                // The only status whose text is not the name of its constant.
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
                // Any unlisted status ends here with solverStatus still Undefined.
                return "Undefined status (forgot to include in method getStatusString?";
            }
        }

        /// <summary>
        /// Supplies the solver name stored in each SolverResult from createResultVariables.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Gurobi 7.5";
            }
        }
    }
}
