/*
 * Solves a model file with the native lp_solve library and packs the outcome into a SolverResult.
 * Constructing with a file path wires the three callback delegates, picks the CPLEX XLI reader
 * matching the process bitness, and appends the UnmanagedCode folder to PATH. Solve reads the
 * model into a native handle held in _lpPtr, installs the callbacks, sets the MIP gap, timeout and
 * optional presolve, and runs the solver. It then copies names and values out through the handle
 * and frees it with delete_lp. Aborting works through a flag that lp_solve polls via abortfunc
 * during the solve.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver.DllCallers;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof(ISolver))]
    public class LpSolveSolver : SolverBase
    {
        /// <summary>
        /// Folder beside the executable holding the native libraries; it serves as the XLI path
        /// prefix and as the PATH entry, so it keeps its trailing backslash.
        /// </summary>
        private readonly string _unManagedCode = Application.StartupPath + "\\UnmanagedCode\\";
        /// <summary>
        /// Native model handle; valid only between readModel and delete_lp inside Solve, and reset
        /// to IntPtr.Zero after freeing.
        /// </summary>
        private IntPtr _lpPtr = IntPtr.Zero;
        private bool _useAbsoluteMipGap; 
        private bool _doPresolve;
        /// <summary>
        /// Full path of the XLI reader library, set only by initializeSolver.
        /// </summary>
        private string _xliCplex;

        private string _problemFile;

        const bool callbacks = true;
        /// <summary>
        /// The callback delegates live in fields so they stay reachable while native code holds
        /// pointers to them; a delegate passed inline could be collected during a solve.
        /// </summary>
        private LpSolve.ctrlcfunc _abortFunc;
        private LpSolve.msgfunc _messageFunc;
        private LpSolve.logfunc _logFunc;
        /// <summary>
        /// Read by abortfunc on each poll from lp_solve; cleared at the start of every Solve.
        /// </summary>
        private bool _abortPending;
        
        /// <summary>
        /// Stores a handle but sets up no callbacks or XLI path; Solve replaces _lpPtr with a
        /// freshly read model anyway.
        /// </summary>
        public LpSolveSolver(ref IntPtr lpPtr)
        {
            this._lpPtr = lpPtr;
        }

        protected override bool DoAbort()
        {
            // Copies the base class's AbortPending value into the flag abortfunc reports, so the
            // next poll stops the solve when that value is true.
            _abortPending = AbortPending;
            return true;
        }

        /// <summary>
        /// Leaves the delegates, the XLI path and PATH untouched, because initializeSolver is not
        /// called.
        /// </summary>
        public LpSolveSolver()
        { }

        public LpSolveSolver(string problemFile)
        {
            _problemFile = problemFile;
            // Presolve is off here, so the counts come from the current model rather than the
            // original one.
            _doPresolve = false;
            initializeSolver();
        }

        public LpSolveSolver(string problemFile, bool doPresolve)
        {
            _problemFile = problemFile;
            _doPresolve = doPresolve;
            initializeSolver();
        }

        protected override bool CheckLicense()
        {            
            // lp_solve needs no license, so this check always succeeds.
            return true;
        }

        private void presolve()
        {
            // Enables row and column presolve, passing back the handle's current presolve loop
            // setting unchanged.
            if(_doPresolve)
                LpSolve.set_presolve(_lpPtr, LpSolve.lpsolve_presolve.PRESOLVE_ROWS | LpSolve.lpsolve_presolve.PRESOLVE_COLS, LpSolve.get_presolveloops(_lpPtr));
        }

        /// <summary>
        /// Chooses whether Solve hands AbsoluteMipGap or RelativeMipGap to lp_solve; it must be set
        /// before Solve to take effect.
        /// </summary>
        public bool UseAbsoluteMipGap
        {
            get { return _useAbsoluteMipGap; }
            set { _useAbsoluteMipGap = value; }
        }
      
        public override SolverResult Solve()
        {
            SolverResult result = null;            
            _abortPending = false;
            
            DateTime readModelStart = DateTime.Now;
            // readModel and initCallBacks run outside the try below, so a read failure throws
            // before any handle exists to free; the measured read time also includes callback
            // setup.
            _lpPtr = readModel();
            initCallBacks(_lpPtr, (int) LpSolve.lpsolve_verbosity.NORMAL);
            TimeSpan readModelTime = (DateTime.Now - readModelStart);

            LpSolve.lpsolve_return retval;
            DateTime solveStart = DateTime.Now;
            try
            {
                double mipGapLimit;
                if (_useAbsoluteMipGap)
                {
                    mipGapLimit = AbsoluteMipGap;
                }
                else
                {
                    mipGapLimit = RelativeMipGap;
                }

                // The flag tells lp_solve which kind of gap the value is; with the property false
                // and RelativeMipGap 0.01 this calls set_mip_gap(lp, 0, 0.01).
                LpSolve.set_mip_gap(_lpPtr, _useAbsoluteMipGap ? (byte) 1 : (byte) 0, mipGapLimit);
                LpSolve.set_timeout(_lpPtr, TimeLimit);
                presolve();
                 
                retval = LpSolve.solve(_lpPtr);
            }
            catch (Exception e)
            {
                // The handle is freed and zeroed before the error is wrapped and rethrown, so no
                // native model outlives a failed solve.
                LpSolve.delete_lp(_lpPtr);
                _lpPtr = IntPtr.Zero;
                throw new HeurekaOptimizationModelError("Could not solve model!", e);
            }
            TimeSpan solveTime = DateTime.Now - solveStart;

            // The result is built before delete_lp, because it reads names and values through
            // _lpPtr; the lp is freed even if solve or result extraction throws.
            try
            {
                result = createResultVariables(retval, solveTime, readModelTime);
            }
            finally
            {
                if (_lpPtr != IntPtr.Zero)
                {
                    LpSolve.delete_lp(_lpPtr);
                    _lpPtr = IntPtr.Zero;
                }
            }
            
            return result;
        }

        private SolverResult createResultVariables(LpSolve.lpsolve_return status, TimeSpan solveTime, TimeSpan readModelTime)
        {
            SolverStatus solverStatus;
            solverStatus = getSolverStatus(status);
            // Feasibility and SolverStatus come from separate mappings; FEASFOUND, for example,
            // gives Feasible true and Suboptimal.
            SolverResult result = new SolverResult(Name, isSolutionFeasible(status), solverStatus);
            result.ReadModelTime = readModelTime;
            result.SolvingTime = solveTime;
            // The status text is the enum member name of lp_solve's return code.
            result.Status = status.ToString();
            if (result.Feasible)
            {
                // The object function value must be retrieved using the function
                // get_objective, because the first row in the table contains
                // any constant in nonlinear expressions and not the objective
                // function value!
                string objCoeffName = LpSolve.get_row_name(_lpPtr, 0);
                double objCoeffValue = LpSolve.get_objective(_lpPtr);
                // The objective is keyed by the name of row 0, so the key depends on the model
                // file.
                result.Variables.Add(objCoeffName, objCoeffValue);
                int ncols = LpSolve.get_Ncolumns(_lpPtr);
                int nrows = LpSolve.get_Norig_rows(_lpPtr);
                // get_variables fills one value per column, in column order.
                double[] optianResult = new double[ncols];
                LpSolve.get_variables(_lpPtr, optianResult);
                for (int j = 0; j < ncols; j++)
                {
                    // Only exact zeros are skipped, as double.Epsilon is the smallest positive
                    // double; values {0, 4, 0} add one entry besides the objective.
                    if (Math.Abs(optianResult[j]) > double.Epsilon)
                    {
                        // lp_solve numbers columns from 1, hence j + 1 for the name of array entry
                        // j.
                        string name = LpSolve.get_col_name(_lpPtr, j + 1);
                        result.Variables.Add(name, optianResult[j]);
                    }
                }
                // Counts are filled only for feasible results, after the values.
                result.NumberOfVariables = getNumberOfVariables();
                result.NumberOfConstraints = getNumberOfConstraints();
            }
            return result;
        }

        private SolverStatus getSolverStatus(LpSolve.lpsolve_return status)
        {
            switch (status)
            {
                case LpSolve.lpsolve_return.OPTIMAL:
                    return SolverStatus.Optimal;
                case LpSolve.lpsolve_return.SUBOPTIMAL:
                // FEASFOUND maps to Suboptimal and NOFEASFOUND to Infeasible; any other code falls
                // to Undefined.
                case LpSolve.lpsolve_return.FEASFOUND:
                    return SolverStatus.Suboptimal;
                case LpSolve.lpsolve_return.INFEASIBLE:
                case LpSolve.lpsolve_return.NOFEASFOUND:
                    return SolverStatus.Infeasible;
                case LpSolve.lpsolve_return.USERABORT:
                    return SolverStatus.Aborted;
                case LpSolve.lpsolve_return.TIMEOUT:
                    return SolverStatus.Timeout;
                default:
                    return SolverStatus.Undefined;
            }
        }


        private int getNumberOfVariables()
        {
            // With presolve on, columns may have been removed, so the count from before presolve
            // is returned instead of the current one.
            if (!_doPresolve)
                return LpSolve.get_Ncolumns(_lpPtr);
            else
                return LpSolve.get_Norig_columns(_lpPtr);
        }
        
        private int getNumberOfConstraints()
        {
            if (!_doPresolve)
                return LpSolve.get_Nrows(_lpPtr);
            else
                return LpSolve.get_Norig_rows(_lpPtr);
        }

        private bool isSolutionFeasible(LpSolve.lpsolve_return status)
        {
            // TIMEOUT counts as feasible, so values are read after a timed-out solve; USERABORT
            // does not, so an aborted solve returns none.
            return (status == LpSolve.lpsolve_return.OPTIMAL || status == LpSolve.lpsolve_return.SUBOPTIMAL ||
                    status == LpSolve.lpsolve_return.FEASFOUND || status == LpSolve.lpsolve_return.TIMEOUT);
        }

        private IntPtr readModel()
        {
            // Reads with full verbosity, no data file and empty options; initCallBacks lowers the
            // verbosity to NORMAL afterwards.
            return readModelFromFile(_problemFile, null, "", (int) LpSolve.lpsolve_verbosity.FULL);
        }
        
        private void initCallBacks(IntPtr lp, int verbose)
        {
            int mv = 0, mr = 0, mb = 0, mi = 0;
            // The version numbers are fetched only for the banner printed below.
            LpSolve.lp_solve_version(ref mv, ref mr, ref mb, ref mi);

            LpSolve.set_verbose(lp, verbose);

            // Each callback gets a zero user handle; the delegates ignore it and reach solver
            // state through this instance instead.
            LpSolve.put_logfunc(lp, _logFunc, 0);
            LpSolve.print_str(lp, "lp_solve " + mv + "." + mr + "." + mb + "." + mi + " \n\n");

            LpSolve.put_abortfunc(lp, _abortFunc, 0);
            // The mask limits msgfunc to presolve, LP feasible/optimal and MILP
            // equal/feasible/better events.
            LpSolve.put_msgfunc(lp, _messageFunc, 0,
                (int)(LpSolve.lpsolve_msgmask.MSG_PRESOLVE | LpSolve.lpsolve_msgmask.MSG_LPFEASIBLE |
                      LpSolve.lpsolve_msgmask.MSG_LPOPTIMAL | LpSolve.lpsolve_msgmask.MSG_MILPEQUAL |
                      LpSolve.lpsolve_msgmask.MSG_MILPFEASIBLE | LpSolve.lpsolve_msgmask.MSG_MILPBETTER));
        }

        private IntPtr readModelFromFile(string inputFile, string dataFile, string options, int verbose)
        {
            IntPtr lp = IntPtr.Zero;
            try
            {
                // The CPLEX XLI reader is tried first; a zero handle means it could not read the
                // file.
                lp = LpSolve.read_XLI(_xliCplex, inputFile, dataFile, options, verbose);
            }
            catch (StackOverflowException e)
            {
                throw new HeurekaOptimizationModelError("The model was to big to solve. Limit some parameter data and try again", e);
            }
            // Debian's lp_solve ships no XLI library: there the file is read in lp_solve's own LP format.
            if (lp == IntPtr.Zero)
            {
                lp = LpSolve.read_LP(inputFile, verbose, "");
            }

            // Both readers have failed at this point.
            if (lp == IntPtr.Zero)
            {
                throw new HeurekaOptimizationModelError("Solve error! Could not read model correctly!");
            }

            return lp;
        }

        private static void setEnvVariable(string value)
        {
            try
            {
                // Only the current process's PATH is changed; a null PATH makes IndexOf throw,
                // which is rewrapped below.
                string currentValue = Environment.GetEnvironmentVariable("PATH");

                // Returns early when the folder text already appears anywhere in PATH, so repeated
                // construction does not keep growing it.
                if (currentValue.IndexOf(value) >= 0) return;

                currentValue += ";" + value;

                Environment.SetEnvironmentVariable("PATH", currentValue);
            }
            catch (Exception x)
            {
                // Any failure is rethrown as a plain Exception that embeds the original
                // exception's text rather than keeping it as the inner exception.
                throw new Exception("Could not register unmanaged code lpsolve, zlib etc -dll's to PATH -variable! \t\nInner Exception: " + x);
            }
        }

        private void initializeSolver()
        {
            // Delegates are created once per instance and reused by every Solve.
            _abortFunc = abortfunc;
            _logFunc = logfunc;
            _messageFunc = msgfunc;

            // Bitness picks the library name; a 64-bit process gets the startup folder plus
            // UnmanagedCode\xli_CPLEX_64.
            string xliFilename = Environment.Is64BitProcess ? "xli_CPLEX_64" : "xli_CPLEX";
            _xliCplex = _unManagedCode + xliFilename;
            // The folder is on PATH before any model is read, so the native libraries there can be
            // found when they are loaded.
            setEnvVariable(_unManagedCode);
        }

        /// <summary>
        /// Log output from lp_solve is discarded.
        /// </summary>
        private void logfunc(IntPtr lp, int userhandle, string buffer)
        {
            
        }

        private byte abortfunc(IntPtr lp, int userhandle)
        {
            if (_abortPending)
            {
                // Returning 1 makes lp_solve stop and end the solve with its user-abort code,
                // which getSolverStatus maps to Aborted.
                return 1; //TRUE
            }
            return 0;
        }

        /// <summary>
        /// Reported events are received but ignored.
        /// </summary>
        private void msgfunc(IntPtr lp, int userhandle, LpSolve.lpsolve_msgmask message)
        {
        }

        public override string Name
        {
            get
            {
                // Passed into every SolverResult as the solver name.
                return "LpSolve";
            }
        }
    }
}
