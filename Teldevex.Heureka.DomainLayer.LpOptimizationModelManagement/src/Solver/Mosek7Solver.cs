/*
 * Solves a model file in-process with the MOSEK library. Solve creates an environment and a task,
 * applies the gap, time and presolve settings, reads the file, chooses the integer or the basic
 * solution type from the integer-variable count, optimizes, and turns the task's solution into a
 * SolverResult. The chosen type is kept in _solType so that createResultVariables,
 * getOptimizationResults and the status queries all read the same solution. Progress callbacks go
 * to an Aborter created for each Solve, and DoAbort calls AbortSolver on it. MOSEK exceptions are
 * rethrown as HeurekaOptimizationModelError, and the finally block disposes whichever of task and
 * environment were created.
 */
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
	using mosek;
	using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
	using System;
	using System.ComponentModel.Composition;
	using mosekrescode = mosek.rescode;
	using System.Windows.Forms;
	using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI;
	using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

    [Export(typeof(ISolver))]
    internal partial class Mosek7Solver : SolverBase
    {

        /// <summary>
        /// Path given to readdata; it stays null when the parameterless constructor is used.
        /// </summary>
        private readonly string _problemFile;
        private Aborter _aborter;
        /// <summary>
        /// Set in Solve after the model is read: itg when the model has integer variables, bas
        /// otherwise. Every later solution query reads it.
        /// </summary>
        private mosek.soltype _solType;

        /// <summary>
        /// Signals the progress callback installed in Solve; before Solve has created _aborter
        /// there is nothing to signal yet.
        /// </summary>
        protected override bool DoAbort()
        {
            _aborter?.AbortSolver();
            return true;
        }

        public Mosek7Solver()
        {
        }

        public Mosek7Solver(string problemFile = null)
        {
            _problemFile = problemFile;
        }

        public override SolverResult Solve()
        {
            SolverResult result = null;
            mosek.Task task = null;
            mosek.Env env = null;
            try
            {
                // create the environment
                env = new mosek.Env();
                
                // initialize the environment
                env.init();

                // A new Aborter for each run is installed as the task's progress callback, so
                // DoAbort reaches the optimization that is currently running.
                _aborter = new Aborter();

                // create the optimization task
                task = new mosek.Task(env, 0, 0) { ProgressCB = _aborter };
                                
                task.putdouparam(mosek.dparam.mio_tol_abs_gap, AbsoluteMipGap);
                task.putdouparam(mosek.dparam.mio_tol_rel_gap, RelativeMipGap);
                task.putdouparam(mosek.dparam.optimizer_max_time, TimeLimit);           
                task.putintparam(mosek.iparam.presolve_use, 1);
                task.putintparam(mosek.iparam.presolve_lindep_use, 2);

                // read optimization task file
                DateTime t1 = DateTime.Now;
                task.readdata(_problemFile);

                // Measured after readdata, so the reported read time covers reading the model.
                TimeSpan ts2 = DateTime.Now - t1;

                // Restarting the clock here keeps model reading out of the solve time.
                t1 = DateTime.Now;

                mosek.rescode trmcode;
                int nbin;
                task.getnumintvar(out nbin);
                // Example: a model with 12 integer variables gets the integer solution (itg), and
                // a pure LP with none gets the basic solution (bas). The count is taken after
                // readdata because it comes from the loaded model.
                _solType = nbin > 0 ? soltype.itg : soltype.bas;
                
                // start optimization optimize
                task.optimize(out trmcode);

                TimeSpan ts1 = DateTime.Now - t1;
                result = createResultVariables(task, trmcode, ts1, ts2);
            }
            catch (mosek.Exception e)
            {
                // Only MOSEK exceptions are converted here; the new error text keeps their code
                // and message.
                throw new HeurekaOptimizationModelError(String.Format("Mosek error code: {0}. {1}", e.Code, e.Message));
            }
            finally
            {
                // The task is disposed before the environment it was created from.
                if (task != null)
                {
                    task.Dispose();
                }
                if (env != null)
                {
                    env.Dispose();
                }
            }
            return result;
        }

        private SolverResult createResultVariables(mosek.Task task, mosek.rescode responseCode, TimeSpan solveTime, TimeSpan readModelTime)
        {
            mosek.solsta solsta;
            // Status of the solution type Solve chose; it drives the feasibility flag, the
            // SolverStatus and the status text.
            task.getsolsta(_solType, out solsta);
            SolverStatus solverStatus = getSolverStatus(solsta);
            SolverResult res = new SolverResult(Name,isSolutionFeasible(solsta), solverStatus)
            {
                ReadModelTime = readModelTime,
                SolvingTime = solveTime,
                Status = getStatusString(solsta, responseCode)
            };

            // Variable values are read only for the statuses that isSolutionFeasible accepts.
            if (res.Feasible)
            {
                getOptimizationResults(task, res);
            }
            return res;
        }

        /// <summary>
        /// Near-optimal statuses are reported as Suboptimal, matching isSolutionFeasible.
        /// </summary>
        private SolverStatus getSolverStatus(mosek.solsta solutionStatus)
        {
            switch (solutionStatus)
            {
                case mosek.solsta.optimal:
                case mosek.solsta.integer_optimal:
                    return SolverStatus.Optimal;

                case mosek.solsta.prim_feas:
                case mosek.solsta.dual_feas:
                case mosek.solsta.prim_and_dual_feas:
                case mosek.solsta.near_optimal:
                case mosek.solsta.near_integer_optimal:
                    return SolverStatus.Suboptimal;

                case mosek.solsta.dual_infeas_cer:
                case mosek.solsta.prim_infeas_cer:
                    return SolverStatus.Infeasible;
            }
            return SolverStatus.Undefined;
        }

        private void getOptimizationResults(mosek.Task task, SolverResult result)
        {
            int nvar = task.getnumvar();
            double[] xx = new double[nvar];
            int numIntVar;
            task.getnumintvar(out numIntVar);

            // Copies the primal values of variables 0 to nvar-1 into xx in task order, so xx[i]
            // matches getvarname(i).
            task.getsolutionslice(_solType, mosek.solitem.xx, 0, nvar, xx);

            result.NumberOfVariables = nvar;
            result.NumberOfConstraints = task.getnumcon();
            // The integer-variable count is what gets stored as the binary count.
            result.NumberOfBinaryVariables = numIntVar;

            // The objective is added before any variable, under the task's objective name or under
            // objfunc when there is none; CreateOptimizationResultData treats the first entry it
            // reads as the objective.
            var objectiveValue = task.getprimalobj(_solType);
            var objectiveName = task.getobjname();
            if (string.IsNullOrEmpty(objectiveName))
            {
                objectiveName = "objfunc";
            }
            result.Variables.Add(objectiveName, objectiveValue);

            for (int i = 0; i < result.NumberOfVariables; i++)
            {
                // double.Epsilon is the smallest positive double, so only values that are exactly
                // zero are skipped; a tiny value such as 1e-12 is kept.
                if (Math.Abs(xx[i]) > double.Epsilon)
                {
                        String varname = task.getvarname(i);
                        result.Variables.Add(varname, xx[i]);
                }
            }
        }

        /// <summary>
        /// Reports the solver as usable only when the native library loads and a pts feature
        /// license can be checked out; either failure returns false.
        /// </summary>
        protected override bool CheckLicense()
        {
            try
            {
                var env = new mosek.Env();
                env.checkoutlicense(mosek.feature.pts);
                env.Dispose();
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (mosek.Exception)
            {
                return false;
            }
            return true;
        }

        private bool isSolutionFeasible(mosek.solsta solutionStatus)
        {
            switch (solutionStatus)
            {
                case mosek.solsta.optimal:
                case mosek.solsta.near_optimal:
                case mosek.solsta.integer_optimal:
                case mosek.solsta.near_integer_optimal:
                    return true;
            }
            return false;
        }

        private bool isSolutionInfeasibleOrUnbounded(mosek.solsta solutionStatus)
        {
            switch (solutionStatus)
            {
                case mosek.solsta.dual_infeas_cer:
                case mosek.solsta.prim_infeas_cer:
                case mosek.solsta.near_dual_infeas_cer:
                case mosek.solsta.near_prim_infeas_cer:
                    return true;
            }
            return false;
        }

        private string getStatusString(mosek.solsta solutionStatus, mosek.rescode responseCode)
        {
            // trm_max_time becomes readable text, and any other response code is appended as its
            // enum name. Example: optimal with trm_max_time gives Optimal primal solution. Solver
            // terminated because time limit passed.
            var responseCodeString = (responseCode == mosek.rescode.trm_max_time) ? "Solver terminated because time limit passed. " : responseCode.ToString();
            switch (solutionStatus)
            {
                case mosek.solsta.optimal:
                case mosek.solsta.near_optimal:
                    return "Optimal primal solution. " + responseCodeString;

                case mosek.solsta.integer_optimal:
                case mosek.solsta.near_integer_optimal:
                    return "Optimal integer solution. " + responseCodeString;

                case mosek.solsta.prim_infeas_cer:
                case mosek.solsta.dual_infeas_cer:
                case mosek.solsta.near_prim_infeas_cer:
                case mosek.solsta.near_dual_infeas_cer:
                    return "Primal or dual infeasibility. " + responseCodeString;

                case mosek.solsta.unknown:
                    return "Unknown solution status." + responseCodeString;

                default:
                    return "Other solution status" + responseCodeString;
            }
        }

        public override string Name
        {
            // Stored as the solver name of the SolverResult built in createResultVariables.
            get { return "Mosek 7"; }
        }
    }
}
