/*
 * Runs one Gurobi solve of a model file and turns the outcome into a SolverResult. Solve creates
 * an environment and a model, attaches an Aborter callback that is kept in a field so DoAbort can
 * reach it, and applies the time and gap limits from SolverBase. It times the file read and the
 * optimization separately and disposes both native objects in finally. createResultVariables maps
 * the Gurobi status to a feasibility flag, a SolverStatus and a display string, may offer an IIS
 * analysis in a dialog, and copies the objective and nonzero variable values only for feasible
 * outcomes.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows.Forms;
using Gurobi;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof (ISolver))]
    public partial class Gurobi91Solver : SolverBase
    {
        /// <summary>
        /// Model file path handed to the GRBModel constructor; it stays null when the parameterless
        /// constructor is used.
        /// </summary>
        private readonly string _problemFile;
        /// <summary>
        /// Replaced on every Solve and kept afterwards; while it is still null, before the first
        /// solve, DoAbort does nothing.
        /// </summary>
        private Aborter _aborter;

        public Gurobi91Solver()
        {}

        public Gurobi91Solver(string problemFile = null)
        {
            _problemFile = problemFile;
        }

        /// <summary>
        /// Reports success whether or not a solve is in progress; the request only reaches Gurobi
        /// through the callback registered in Solve.
        /// </summary>
        protected override bool DoAbort()
        {
            _aborter?.AbortSolver();
            return true;
        }

        public override SolverResult  Solve()
        {
            SolverResult result;
            GRBEnv env = null;
            GRBModel model = null;
            // A pointer size of 4 bytes means a 32-bit process; the check runs before any native
            // object exists, so nothing needs disposing.
            if (IntPtr.Size == 4)
                throw new HeurekaOptimizationModelError("Gurobi solver can only run under x64");

            try
            {
                env = new GRBEnv();
                var readModelTime = DateTime.Now;
                model = new GRBModel(env, _problemFile);
                // The callback is registered before Optimize, so an abort requested during the run
                // can stop it.
                _aborter = new Aborter();
                model.SetCallback(_aborter);

                // The read time covers the model constructor, which loads the file.
                TimeSpan elapsedReadTime = DateTime.Now - readModelTime;

                // Limits are applied after the file is read and before Optimize; TimeLimit is an
                // int widened to the double parameter.
                model.Set(GRB.DoubleParam.TimeLimit, TimeLimit);
                model.Set(GRB.DoubleParam.MIPGap, RelativeMipGap);
                model.Set(GRB.DoubleParam.MIPGapAbs, AbsoluteMipGap);
                // The same variable is reused as the start of the solve timing.
                readModelTime = DateTime.Now;
                model.Optimize();
                var solveTime = DateTime.Now-readModelTime;
                // Results are read while the model is still alive; the finally block disposes it
                // afterwards, so this call must stay inside the try.
                result = createResultVariables(model, solveTime, elapsedReadTime);

                
            }
            catch (GRBException e)
            {
                // Only Gurobi errors are wrapped with their error code; other exceptions pass
                // through unchanged, and the finally block still disposes.
                throw new HeurekaOptimizationModelError(string.Format("Gurobi error code: {0}. {1}", e.ErrorCode,e.Message));
            }
            finally
            {
                // The model is released before the environment it was created from; the null
                // checks cover a failure before either was created.
                model?.Dispose();
                env?.Dispose();
            }

            return result;
        }

        protected override bool CheckLicense()
        {
            

            try
            {
                // Creating and disposing an environment is the whole probe; HasLicense calls this
                // at most once and caches the answer.
                var env = new GRBEnv();
                env.Dispose();
            }
            catch (GRBException e)
            {
                switch (e.ErrorCode)
                {
                case 10009:
                    return false;
                }
            }
            catch (DllNotFoundException)
            {
                // A missing native Gurobi library counts as no license.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
       

        private SolverResult createResultVariables(GRBModel gModel, TimeSpan solveTime, TimeSpan readModelTime)
        {
            
            var status = gModel.Get(GRB.IntAttr.Status);
            SolverStatus solverStatus;
            // getStatusString reads the status again and sets solverStatus through the out
            // parameter; the raw status read above drives feasibility and the infeasibility
            // prompt.
            var strStatus = getStatusString(gModel, out solverStatus);
            
            var sres = new SolverResult(Name, isSolutionFeasible(status,gModel), solverStatus)
            {
                ReadModelTime = readModelTime,
                SolvingTime = solveTime,
                Status = strStatus
            };

            // For INF_OR_UNBD, INFEASIBLE or UNBOUNDED the user is asked, through a modal dialog
            // that blocks this thread until answered, whether to compute an IIS.
            if (isSolutionInfeasibleOrUnbounded(status))
            {
                if (
                    MessageBox.Show("Infeasible or unbounded solution. Run infeasibility analysis?",
                        "Infeasible solution", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // The IIS is computed on the model and shown; nothing from it is copied into the
                    // result.
                    try
                    {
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
            // Only feasible outcomes get counts and values; a TIME_LIMIT run with no incumbent,
            // for example, returns without any values copied.
            if (sres.Feasible)
            {                
                getOptimizationResults(gModel, sres);
            }
            return sres;

            
        }

        private bool isSolutionInfeasibleOrUnbounded(int status)
        {
            switch (status)
            {
            case GRB.Status.INF_OR_UNBD:
            case GRB.Status.INFEASIBLE:
            case GRB.Status.UNBOUNDED:
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills the size counts, stores the objective value under the fixed key gurobiobj, then
        /// adds each variable whose value is nonzero; values 0, 2.5 and -1 for x, y and z add only
        /// y and z.
        /// </summary>
        private void getOptimizationResults(GRBModel gModel, SolverResult result)
        {
            result.NumberOfVariables = gModel.Get(GRB.IntAttr.NumVars);
            result.NumberOfConstraints = gModel.Get(GRB.IntAttr.NumConstrs);
            result.NumberOfBinaryVariables = gModel.Get(GRB.IntAttr.NumBinVars);
            result.NumberOfIntegerVariables = gModel.Get(GRB.IntAttr.NumIntVars);
            
            var grbVars = gModel.GetVars();
            // Values and names are fetched in bulk for the same variable array, so index i refers
            // to the same variable in both.
            var grbRes = gModel.Get(GRB.DoubleAttr.X,grbVars);
            var grbNames = gModel.Get(GRB.StringAttr.VarName, grbVars);

            var mipObjVal = gModel.Get(GRB.DoubleAttr.ObjVal);
            // MIPGap is only queried for integer models; for a pure LP, RelMipGap keeps whatever
            // value SolverResult gave it.
            if (gModel.IsMIP > 0) //Integer problem
            {
                var relMipGap = gModel.Get(GRB.DoubleAttr.MIPGap);
                result.RelMipGap = relMipGap;
            }
            var objName = "";
            if (string.IsNullOrEmpty(objName))
                objName = "gurobiobj";

            result.Variables.Add(objName, mipObjVal);
            for (int i = 0; i < result.NumberOfVariables; i++)
            {
                // double.Epsilon is the smallest positive double, so only exact zeros are dropped;
                // a value such as 1e-12 is still recorded.
                if (Math.Abs(grbRes[i]) > double.Epsilon)
                    result.Variables.Add(grbNames[i],grbRes[i]);
            }
        }

        /// <summary>
        /// CUTOFF, NODE_LIMIT and TIME_LIMIT count as feasible only when SolCount is positive, for
        /// example a time-limited run that found one incumbent; OPTIMAL, SUBOPTIMAL and
        /// SOLUTION_LIMIT count regardless, and every other status is infeasible.
        /// </summary>
        private bool isSolutionFeasible(int status, GRBModel gModel)
        {
            var solCount = gModel.Get(GRB.IntAttr.SolCount);

            switch (status)
            {
            case GRB.Status.CUTOFF:
            case GRB.Status.NODE_LIMIT:
            case GRB.Status.TIME_LIMIT:
                if (solCount > 0) return true;
                break;
            }
            switch (status)
            {
            case GRB.Status.OPTIMAL:
            case GRB.Status.SUBOPTIMAL:
                return true;
            case GRB.Status.SOLUTION_LIMIT:
                return true;
            }
            return false;
        }

        /// <returns>The string used for presentation in GUI</returns>
        private string getStatusString(GRBModel gModel, out SolverStatus solverStatus)
        {
            // Undefined is the default; only OPTIMAL, INFEASIBLE, SUBOPTIMAL and TIME_LIMIT map to
            // another SolverStatus, so UNBOUNDED, for example, yields Undefined with the text
            // UNBOUNDED.
            solverStatus = SolverStatus.Undefined;
            var status = gModel.Get(GRB.IntAttr.Status);
            switch (status)
            {
            case GRB.Status.OPTIMAL:
                solverStatus = SolverStatus.Optimal;
                return "OPTIMAL";
            case GRB.Status.INF_OR_UNBD:
                return "INF_OR_UNBD";
            case GRB.Status.CUTOFF:
                return "CUTOFF";
            case GRB.Status.INFEASIBLE:
                solverStatus = SolverStatus.Infeasible;
                return "INFEASIBLE";
            case GRB.Status.INTERRUPTED:
                return "INTERRUPTED";
            case GRB.Status.ITERATION_LIMIT:
                return "ITERATION_LIMIT";
            case GRB.Status.NODE_LIMIT:
                return "NODE_LIMIT";
            case GRB.Status.LOADED:
                return "LOADED";
            case GRB.Status.NUMERIC:
                return "UNRECOVERABLE NUMERIC DIFFICULTIES";
            case GRB.Status.SOLUTION_LIMIT:
                return "SOLUTION_LIMIT";
            case GRB.Status.SUBOPTIMAL:
                solverStatus = SolverStatus.Suboptimal;
                return "SUBOPTIMAL";
            case GRB.Status.TIME_LIMIT:
                solverStatus = SolverStatus.Timeout;
                return "TIME_LIMIT";
            case GRB.Status.UNBOUNDED:
                return "UNBOUNDED";
            }
            return "Undefined status (forgot to include in method getStatusString?";
        }

        /// <summary>
        /// Display name, also passed into every SolverResult this class builds.
        /// </summary>
        public override string Name
        {
            get { return "Gurobi 9.1"; }
        }
    }
}
