/*
 * Runs one Mosek solve of a model file and converts the outcome into a SolverResult. Solve opens
 * an environment and an empty task in using blocks, attaches an Aborter as progress callback, sets
 * gap and time limits, reads the file and picks the solution type once from the integer-variable
 * count. That choice is kept in _solType, which every later result query reads, so Solve must set
 * it before createResultVariables runs. Values are copied only when the solution status is optimal
 * or near optimal.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof (ISolver))]
    partial class Mosek81Solver : SolverBase
    {
      
        /// <summary>
        /// Path given to readdata; null when the parameterless constructor is used.
        /// </summary>
        private readonly string _problemFile;
        private Aborter _aborter;
        /// <summary>
        /// Set in Solve before optimize: itg when the model has integer variables, bas otherwise.
        /// </summary>
        private mosek.soltype _solType;

        /// <summary>
        /// Works only through the Aborter attached to the current task; before the first solve it
        /// does nothing but still returns true.
        /// </summary>
        protected override bool DoAbort()
        {
            _aborter?.AbortSolver();
            return true;
        }

        public Mosek81Solver()
        {}

        public Mosek81Solver(string problemFile = null)
        {
            _problemFile = problemFile;
        }

        public override SolverResult  Solve()
        {
            SolverResult result = null;
            // Both native objects are disposed by the using blocks, also when a wrapped exception
            // leaves the try.
            using (var env = new mosek.Env())
            using (mosek.Task t = new mosek.Task(env, 0, 0))
            {
                //Callback
                try
                {
                    // The progress callback is attached right after this assignment, so the task
                    // holds the aborter of this solve.
                    _aborter = new Aborter();
                    t.ProgressCB = _aborter;
                    
                    //Parameters
                    t.putdouparam(mosek.dparam.mio_tol_abs_gap, AbsoluteMipGap);
                    t.putdouparam(mosek.dparam.mio_tol_rel_gap, RelativeMipGap);
                    t.putdouparam(mosek.dparam.mio_max_time, TimeLimit);
                    // Turns on the automatic infeasibility report and sets the MIP log level to 2.
                    t.putintparam(mosek.iparam.infeas_report_auto, (int)mosek.onoffkey.on);
                    t.putintparam(mosek.iparam.log_mio, 2);

                    var readModelTime = DateTime.Now;
                    // The readings are taken around the file read, so the reported read time covers
                    // it.
                    t.readdata(_problemFile);
                    TimeSpan elapsedReadTime = DateTime.Now - readModelTime;

                    // The start variable is reused for the solve timing, so the interval includes
                    // the integer-variable query as well as optimize.
                    readModelTime = DateTime.Now;
                    mosek.rescode trmcode;
                    int numintvar;
                    t.getnumintvar(out numintvar);
                    // A model with 3 integer variables, for example, reads the integer solution; a
                    // pure LP reads the basic solution.
                    _solType = numintvar > 0 ? mosek.soltype.itg : mosek.soltype.bas;

                    t.optimize(out trmcode);

                    var solveTime = DateTime.Now - readModelTime;
                    // Results are read from the task, so this call stays inside the using block
                    // while the task is open.
                    result = createResultVariables(t, trmcode, solveTime, elapsedReadTime);
                }
                catch (mosek.Exception e)
                {
                    // Only Mosek exceptions are wrapped, with their code; other exceptions
                    // propagate unchanged.
                    throw new HeurekaOptimizationModelError(string.Format("Mosek error code: {0}. {1}", e.Code,e.Message));
                }
                
            }
            return result;
        }

        /// <summary>
        /// The solution status of the chosen solution type decides feasibility, SolverStatus and
        /// text; the termination code only adds to the text.
        /// </summary>
        private SolverResult createResultVariables(mosek.Task task, mosek.rescode responseCode, TimeSpan solveTime, TimeSpan readModelTime)
        {
            mosek.solsta solutionStatus;
            task.getsolsta(_solType, out solutionStatus);
            var solverStatus = getSolverStatus(solutionStatus);
            var sres = new SolverResult(Name, isSolutionFeasible(solutionStatus), solverStatus)
            {
                ReadModelTime = readModelTime,
                SolvingTime = solveTime,
                Status = getStatusString(solutionStatus, responseCode)
            };
            if (sres.Feasible)
            {
                getOptimizationResults(task, sres);
            }
            return sres;
        }

        /// <summary>
        /// Exact and integer optimal map to Optimal, infeasibility certificates to Infeasible, and
        /// anything else, such as unknown, to Undefined.
        /// </summary>
        private SolverStatus getSolverStatus(mosek.solsta solutionStatus)
        {
            if (solutionStatus == mosek.solsta.optimal || solutionStatus == mosek.solsta.integer_optimal)
                return SolverStatus.Optimal;

            switch (solutionStatus)
            {
            // Feasible but not proven optimal is reported as Suboptimal, although
            // isSolutionFeasible accepts only the near-optimal ones.
            case mosek.solsta.prim_feas:
            case mosek.solsta.dual_feas:
            case mosek.solsta.prim_and_dual_feas:
            case mosek.solsta.near_optimal:
            case mosek.solsta.near_integer_optimal:
                return SolverStatus.Suboptimal;
            case mosek.solsta.prim_infeas_cer:
            case mosek.solsta.dual_infeas_cer:
                return SolverStatus.Infeasible;
            }
            return SolverStatus.Undefined;
        }

        private void getOptimizationResults(mosek.Task task, SolverResult result)
        {
            // The values array is sized by the variable count and filled in one slice for indices
            // 0 to nVars-1, so index i matches getvarname(i).
            var nVars = task.getnumvar();
            var mipObjVal = new double[nVars];
            int nIntVars;
            task.getnumintvar(out nIntVars);
            task.getsolutionslice(_solType, mosek.solitem.xx, 0, nVars, mipObjVal);
            result.NumberOfVariables = nVars;
            result.NumberOfConstraints = task.getnumcon();
            result.NumberOfBinaryVariables = nIntVars;


            // The primal objective of the chosen solution type is stored first, under the task's
            // objective name or objfunc when that name is empty.
            var functionValue = task.getprimalobj(_solType);
            var objName = task.getobjname();
            if (String.IsNullOrEmpty(objName))
                objName = "objfunc";

            result.Variables.Add(objName, functionValue);
            for (int i = 0; i < result.NumberOfVariables; i++)
            {
                // Only exact zeros are skipped, since double.Epsilon is the smallest positive
                // double.
                if (Math.Abs(mipObjVal[i]) > double.Epsilon)
                {
                    var varName = task.getvarname(i);
                    result.Variables.Add(varName,mipObjVal[i]);
                }
            }

        }
   
        /// <summary>
        /// Counts as licensed when an environment opens and the pts feature can be checked out; a
        /// missing library or any Mosek error returns false.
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

        /// <summary>
        /// Only optimal, near optimal, integer optimal and near integer optimal count; a prim_feas
        /// solution, for example, yields a result without values.
        /// </summary>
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
            case mosek.solsta.prim_infeas_cer:
            case mosek.solsta.dual_infeas_cer:
            case mosek.solsta.near_prim_infeas_cer:
            case mosek.solsta.near_dual_infeas_cer:
                return true;
            }

            return false;
        }

        private string getStatusString(mosek.solsta solutionStatus, mosek.rescode responseCode)
        {
            // The time-limit code (trm_max_time) gets a fixed text; other codes show their enum name.
            var rescode = responseCode == mosek.rescode.trm_max_time ? "Solver terminated because time limit passed. " : responseCode.ToString();
            
            // integer_optimal with trm_max_time gives "Optimal integer solution. Solver terminated
            // because time limit passed. "; with any other code, the code's name is appended
            // instead.
            switch (solutionStatus)
            {
            case mosek.solsta.near_optimal:
            case mosek.solsta.optimal:
                return "Optimal primal solution. " +rescode;
            case mosek.solsta.integer_optimal:
            case mosek.solsta.near_integer_optimal:
                return "Optimal integer solution. " + rescode;
            
            case mosek.solsta.prim_infeas_cer:
            case mosek.solsta.dual_infeas_cer:
            case mosek.solsta.near_prim_infeas_cer:
            case mosek.solsta.near_dual_infeas_cer:
                return "Primal or dual infeasibility. " + rescode;
            
            case mosek.solsta.unknown:
                return "Unknown solution status." + rescode;
            default:
                return "Other solution status" + rescode;
            }
        }
        /// <summary>
        /// Display name, passed into each SolverResult built here.
        /// </summary>
        public override string Name
        {
            get { return "Mosek 8.1"; }
        }
    }
}
