/*
 * Runs one FICO Xpress MIP solve of a model file and returns a SolverResult. Solve initializes the
 * library, reads the file into a problem held in a field, registers a global log callback that
 * interrupts the run once an abort is pending, applies the gap and time limits, and calls
 * MipOptimize. The problem is destroyed and the library freed in finally. Abort requests reach the
 * callback through _abortPending, which DoAbort copies from the base flag. Values are copied only
 * for a MIP status of Solution or Optimal.
 */
using System;
using System.ComponentModel.Composition;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    [Export(typeof (ISolver))]
    class XpressSolver : SolverBase
    {
        private readonly string _problemFile;
        /// <summary>
        /// Kept as a field so getOptimizationResults can read the solution; assigned in each Solve.
        /// </summary>
        private Optimizer.XPRSprob _prob = null;
        /// <summary>
        /// Read by the callback during MipOptimize; Solve resets it to false at the start of each
        /// run.
        /// </summary>
        private bool _abortPending = false;
        
        /// <summary>
        /// Abort sets AbortPending to true before calling this, so the copy is true; the run
        /// actually stops at the next global log callback.
        /// </summary>
        protected override bool DoAbort()
        {
            _abortPending = AbortPending;
            return true;
        }

        public XpressSolver()
        {}

        public XpressSolver(string problemFile = null)
        {
            _problemFile = problemFile;
        }

        public override SolverResult  Solve()
        {
            // A 4-byte pointer means a 32-bit process, which is rejected before the library is
            // initialized.
            if (IntPtr.Size == 4)
                throw new HeurekaOptimizationModelError("Xpress solver can only run under x64 in Heureka");
            SolverResult result;
            try
            {
                _abortPending = false;
                Optimizer.XPRS.Init("");
                _prob = new Optimizer.XPRSprob();
                var readModelTime = DateTime.Now;
                _prob.ReadProb(_problemFile);
                // The start reading is taken before the file is read, so the reported read time
                // covers reading the problem file.
                TimeSpan elapsedReadTime = DateTime.Now - readModelTime;
                // The callback is added after reading and before MipOptimize, so it is active for
                // the whole search.
                _prob.GloballogCallbacks += interrruptCallback;
                _prob.MIPAbsStop = AbsoluteMipGap;
                _prob.MIPRelStop = RelativeMipGap;
                _prob.MaxTime = TimeLimit;

                // The timing variable is reused to mark the start of the optimization.
                readModelTime = DateTime.Now;
                _prob.MipOptimize();
                var solveTime = DateTime.Now - readModelTime;
                result = createResultVariables(_prob, solveTime, elapsedReadTime);
            }
            catch (Optimizer.XPRSException e)
            {
                throw new HeurekaOptimizationModelError(string.Format(e.Message));
            }
            finally
            {
                // Destroy and Free run only when the problem object exists.
                if (_prob != null)
                {
                    _prob.Destroy();
                    Optimizer.XPRS.Free();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns 0 in every case; Interrupt is requested only while an abort is pending.
        /// </summary>
        private int interrruptCallback(Optimizer.XPRSprob prob, object vcontext)
        {
            if (_abortPending)
                prob.Interrupt();
            return 0;
        }

        /// <summary>
        /// Init return codes 0 and 32 count as licensed; any other code, an Xpress exception or a
        /// missing library does not. Free is skipped after a library load failure and otherwise
        /// called only if the library is initialized.
        /// </summary>
        protected override bool CheckLicense()
        {
            bool ret = false;
            bool libraryError = false;
            try
            {
                int err = Optimizer.XPRS.Init(null);
                ret = err == 0 || err == 32;
            }
            catch (System.DllNotFoundException)
            {
                ret = false; libraryError = true;
            }
            catch (Optimizer.XPRSException)
            {
                ret = false;
            }
            finally
            {
                if (!libraryError && Optimizer.XPRS.IsInitialized) Optimizer.XPRS.Free();
            }
            return ret;
        }

        public void OptimizerMsg(Optimizer.XPRSprob prob, object data, string message, int len, int msglvl)
        {
        }

      
        private SolverResult createResultVariables(Optimizer.XPRSprob prob, TimeSpan solveTime, TimeSpan readModelTime)
        {
            // MIPStatus drives both the SolverStatus and the feasibility flag; no Status text is
            // set here.
            var status = prob.MIPStatus;
            var solverStatus = getSolverStatus(status);
           
            var sres = new SolverResult(Name,isSolutionFeasible(status),solverStatus)
            {
                ReadModelTime = readModelTime,
                SolvingTime = solveTime
            };

            isSolutionInfeasibleOrUnbounded(status);

            if (sres.Feasible)
            {
                getOptimizationResults(prob, sres);
            }
            return sres;

        }

        /// <summary>
        /// Solution and LPNotOptimal map to Suboptimal, Optimal and LPOptimal to Optimal,
        /// Infeasible to Infeasible, and every other status to Undefined.
        /// </summary>
        private SolverStatus getSolverStatus(Optimizer.MIPStatus status)
        {
            switch (status)
            {
            case Optimizer.MIPStatus.LPNotOptimal:
            case Optimizer.MIPStatus.Solution:
                return SolverStatus.Suboptimal;
            case Optimizer.MIPStatus.LPOptimal:
            case Optimizer.MIPStatus.Optimal:
                return SolverStatus.Optimal;
            case Optimizer.MIPStatus.Infeasible:
                return SolverStatus.Infeasible;
            }
            return SolverStatus.Undefined;
        }


        private void getOptimizationResults(Optimizer.XPRSprob prob, SolverResult result)
        {
            result.NumberOfVariables = prob.Cols;
            result.NumberOfConstraints = prob.Rows;

            // The array is sized by the column count and filled with the MIP solution; names are
            // fetched for columns 0 to Cols-1, so index i matches.
            var mipObjVal = new double[result.NumberOfVariables];
            _prob.GetMipSol(mipObjVal);

            var grbNames = _prob.GetNames(2, 0, result.NumberOfVariables-1);
            
            // The best MIP objective is stored first, under the fixed key objfunc.
            double functionValue = prob.MIPBestObjVal;
            var objName = "";
            if (String.IsNullOrEmpty(objName))
                objName = "objfunc";

            result.Variables.Add(objName, functionValue);
            for (int i = 0; i < result.NumberOfVariables; i++)
            {
                if (Math.Abs(mipObjVal[i]) > double.Epsilon)
                    result.Variables.Add(grbNames[i], mipObjVal[i]);
            }

        }
        private bool isSolutionInfeasibleOrUnbounded(Optimizer.MIPStatus status)
        {
            return status == Optimizer.MIPStatus.Infeasible || status == Optimizer.MIPStatus.Unbounded;
        }

        /// <summary>
        /// True only for Solution or Optimal; an Infeasible or Unbounded run, for example, returns
        /// a result with no values copied.
        /// </summary>
        private bool isSolutionFeasible(Optimizer.MIPStatus status)
        {
            return (status == Optimizer.MIPStatus.Solution || status == Optimizer.MIPStatus.Optimal) && !(status == Optimizer.MIPStatus.NoSolutionFound);
        }
        
        /// <summary>
        /// Display name, passed into each SolverResult built here.
        /// </summary>
        public override string Name
        {
            get { return "FICO Xpress 7.9"; }
        }
    }
}
