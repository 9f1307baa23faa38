/*
 * Runs a problem file through the MOSEK optimizer and turns the outcome into a SolverResult. Solve
 * creates and initialises an environment, creates a task with the caller's Aborter as progress
 * callback, and sets the gap, time and OPF-writing parameters. It then reads the file, optimizes,
 * and passes the task and MOSEK's response code to createResultVariables. That method picks the
 * integer or basic solution, decides feasibility from the solution status, builds a status text
 * that also reflects the response code, and copies the objective and nonzero variable values.
 * MOSEK errors become HeurekaOptimizationModelError, and the task and environment are disposed on
 * every path.
 */
using System;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using mosek;


namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    class MosekSolver : ISolver
    {
        public MosekSolver(string problemFile, Aborter aborter)
        {
            _problemFile = problemFile;
            _aborter = aborter;
        }

        private readonly string _problemFile;
        /// <summary>
        /// Shared with the caller, who cancels a running optimize by calling AbortSolver on this
        /// same instance.
        /// </summary>
        private Aborter _aborter;

        public int TimeLimit { get; set; }

        public double RelativeMipGap { get; set; }

        public double AbsoluteMipGap { get; set; }

        public static Aborter CreateAborter()
        {
            return new Aborter();
        }

        public SolverResult Solve()
        {
            SolverResult result = null;
            Task task = null;
            Env env = null;
            try
            {
                env = new Env();
                env.init();
                // Create solver
                task = new Task(env, 0, 0) { ProgressCB = _aborter };
                
                // Parameters are set on the task before readdata. TimeLimit is widened to double
                // for mio_max_time, and these three mio_ settings govern the mixed-integer
                // optimizer.
                task.putdouparam(dparam.mio_tol_abs_gap, AbsoluteMipGap);
                task.putdouparam(dparam.mio_tol_rel_gap, RelativeMipGap);
                task.putdouparam(dparam.mio_max_time, TimeLimit);
                // The two opf_ parameters affect only how this task writes OPF files, not how it
                // solves.
                task.putintparam(iparam.opf_write_hints, (int) onoffkey.on);
                task.putintparam(iparam.opf_max_terms_per_line, 2); // 2 = Removes names on RHS
                
                // Read problem (.opf file)
                var readModelStart = DateTime.Now;
                // Loads the problem into the task, which was created with zero size hints.
                task.readdata(_problemFile);
                // Measured around readdata.
                var readModelTime = DateTime.Now - readModelStart;

                // Solve
                var startSolving = DateTime.Now;
                rescode responseCode;
                // The termination reason comes back in responseCode and is used later only for the
                // status text. For example, a stop at mio_max_time is reported as trm_max_time.
                task.optimize(out responseCode);
                var solveTime = DateTime.Now - startSolving;

                // Evaluate result (create result object)
                result = createResultVariables(task, responseCode, solveTime, readModelTime);

            }
            catch(mosek.Exception e)
            {
                // The MOSEK error code is kept in the message, so callers handle a single domain
                // error type.
                throw new HeurekaOptimizationModelError(string.Format("Mosek error code: {0}. {1}", e.Code, e.Message));
            }
            finally
            {
                // The task is disposed before the environment it was created from. Either can
                // still be null if its construction threw.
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

        private SolverResult createResultVariables(Task task, rescode responseCode, TimeSpan solveTime, TimeSpan readModelTime)
        {
            solsta solutionStatus;
            prosta problemStatus;
            // The integer solution is queried for models with integer variables, otherwise the
            // basic solution.
            var solType = getSolutionType(task);
            // problemStatus is read but not used further; only the solution status decides the
            // outcome.
            task.getsolutionstatus(solType, out problemStatus, out solutionStatus);

            // Feasibility depends on the solution status alone, even when optimize stopped on a
            // time limit.
            var result = new SolverResult(SolverType.Mosek, isSolutionFeasible(solutionStatus))
            {
                ReadModelTime = readModelTime,
                SolvingTime = solveTime,
                Status = getStatusString(solutionStatus, responseCode),
            };
            
            if (result.Feasible)
            {
                getOptimizationResults(task, result, solType);
            }

            return result;
        }

        private soltype getSolutionType(Task task)
        {
            int numIntVars;
            task.getnumintvar(out numIntVars);
            // A task with 4 integer variables yields soltype.itg, and one with none yields
            // soltype.bas.
            return numIntVars > 0 ? soltype.itg : soltype.bas;
        }

        private void getOptimizationResults(Task task, SolverResult result, soltype solType)
        {

            int numVars = task.getnumvar();
            double[] x = new double[numVars];
            // Copies the whole primal vector, indices 0 to numVars - 1, in one call into x.
            task.getsolutionslice(solType, solitem.xx, 0, numVars, x);

            result.NumberOfVariables = numVars;
            result.NumberOfConstraints = task.getnumcon();
            int intVars;
            task.getnumintvar(out intVars);
            // This field receives the count of all integer-constrained variables that MOSEK
            // reports.
            result.NumberOfBinaryVariables = intVars;

            double obj = task.getprimalobj(solType);
            long name;
            string objName = task.getobjname(out name);
            // Stores the objective under the task's objective name. A null or empty name falls
            // back to "objfunc", the same key the Gurobi solver uses.
            if (string.IsNullOrEmpty(objName)) { objName = "objfunc"; }
            result.Variables.Add(objName, obj);

            for (int i = 0; i < numVars; i++)
            {
                // Keeps every nonzero value, because Double.Epsilon is the smallest positive
                // double. Names are looked up only for the entries that are kept.
                if (Math.Abs(x[i]) > Double.Epsilon)
                {
                    var varname = task.getvarname(i);
                    result.Variables.Add(varname, x[i]);
                }
            }
        }

        /// <summary>
        /// Constructing an environment shows whether the MOSEK library loads. A missing DLL or any
        /// mosek.Exception returns false, while any other exception type propagates to the caller.
        /// </summary>
        public static bool CheckLicense()
        {
            try
            {
                var environment = new Env();
                environment.Dispose();
                return true;
            }
            catch (DllNotFoundException) 
            {
                return false;
            }
            catch (mosek.Exception) 
            {
                return false;
            }
        }

        /// <summary>
        /// The near_ variants count as feasible too, so a near_integer_optimal solution still has
        /// its values copied.
        /// </summary>
        private bool isSolutionFeasible(solsta solutionStatus)
        {
            switch (solutionStatus)
            {
                case solsta.optimal: return true;
                case solsta.near_optimal: return true;
                case solsta.integer_optimal: return true;
                case solsta.near_integer_optimal: return true;
                default: return false;
            }
        }

        /// <summary>
        /// Groups the primal and dual infeasibility certificates, exact and near, as infeasible or
        /// unbounded.
        /// </summary>
        private bool isSolutionInfeasibleOrUnbounded(solsta solutionStatus)
        {
            switch (solutionStatus)
            {
                case solsta.prim_infeas_cer: return true;
                case solsta.dual_infeas_cer: return true;
                case solsta.near_dual_infeas_cer: return true;
                case solsta.near_prim_infeas_cer: return true;
                default: return false;
            }
        }

        private string getStatusString(solsta solutionStatus, rescode responseCode)
        {
            // Example: integer_optimal with trm_max_time gives "Optimal integer solution. Solver
            // terminated because time limit passed. ". Any other response code is appended by its
            // enum name.
            var responseString = responseCode == rescode.trm_max_time // 4001 ... ?
                                     ? "Solver terminated because time limit passed. "  
                                     : responseCode.ToString();

            switch (solutionStatus)
            {
                case solsta.optimal:                return "Optimal primal solution. " + responseString;
                case solsta.near_optimal:           return "Optimal primal solution. " + responseString;
                case solsta.integer_optimal:        return "Optimal integer solution. " + responseString;
                case solsta.near_integer_optimal:   return "Optimal integer solution. " + responseString;
                case solsta.dual_infeas_cer:        return "Primal or dual infeasibility. " + responseString;
                case solsta.near_dual_infeas_cer:   return "Primal or dual infeasibility. " + responseString;
                case solsta.near_prim_infeas_cer:   return "Primal or dual infeasibility. " + responseString;
                case solsta.prim_infeas_cer:        return "Primal or dual infeasibility. " + responseString;
                case solsta.unknown:                return "Unknown solution status." + responseString;
                default:                            return "Other solution status" + responseString;
            }
        }

        /// <summary>
        /// Returning nonzero from progressCB makes MOSEK stop optimizing. The flag is never
        /// cleared, so a set instance aborts every later solve it is attached to.
        /// </summary>
        public class Aborter : mosek.Progress  
        {
            private bool _abortPending;

            /// <summary>
            /// The caller code is ignored, so every progress callback checks the same flag.
            /// </summary>
            public override int progressCB(callbackcode caller)
            {
                if (_abortPending)
                {
                    return 1; // Non-zero => abort 
                }
                else
                { 
                    return 0; 
                }
            }

            public void AbortSolver()
            {
                _abortPending = true;
            }
        }
    }
}
