using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{

    /// <summary>
    ///     This class is solver specific and needs to be adapted to be able to use different solvers.
    ///     Make sure that the solver supports the *.lp -file format!
    /// </summary>
    [Export(typeof(ISolver))]
    internal class CoinOrSolver : SolverBase
    {
        /// <summary>
        /// Path of the .lp file read in Solve; it stays null when the parameterless constructor is
        /// used, and Solve then throws because File.Exists(null) is false.
        /// </summary>
        private readonly string _problemFile;
        /// <summary>
        /// Handle of the native CoinMP problem; it is valid only between CoinCreateProblem and
        /// CoinUnloadProblem inside Solve.
        /// </summary>
        private IntPtr _hProb;
        /// <summary>
        /// Static, so every instance and every registered message callback shares one log;
        /// RegisterMsgLogCallback must run before MsgLogCallback or Append hits a null builder.
        /// </summary>
        private static System.Text.StringBuilder _msgLog;

        /// <summary>
        /// The delegate is held in a static property so the garbage collector cannot collect it
        /// while native code still holds the function pointer.
        /// </summary>
        public static DllCallers.CoinMP.CoinMipNodeCallback MipNodeCallbackInstance { get; set; }

        /// <summary>Message callback.</summary>
        public static DllCallers.CoinMP.CoinMsgLogCallback MsgLogCallbackInstance { get; set; }

        /// <summary>Lp-solver specific callback.</summary>
        public static DllCallers.CoinMP.CoinLpIterCallback LpIterCallbackInstance { get; set; }


        public CoinOrSolver()
        {

        }
        public CoinOrSolver(string problemFile = null) : base()
        {
            _problemFile = problemFile;
        }

        /// <summary>
        /// Maps CoinMP status codes to SolverStatus. A problem counts as MIP when it has any
        /// integer or binary column; otherwise the primary status is read as a CLP status.
        /// statusString is set only for the gap, node and time limit cases, and the caller shows it
        /// in place of the enum name.
        /// </summary>
        private SolverStatus getSolverStatus(ref string statusString)
        {
            // count the integer-variables
            if (DllCallers.CoinMP.CoinGetIntegerCount(_hProb) > 0 || DllCallers.CoinMP.CoinGetBinaryCount(_hProb) > 0)
            {
                //Get the status of the solution
                int solutionState = DllCallers.CoinMP.CoinGetSolutionStatus(_hProb);
                // The secondary status is read only on the MIP path, where it tells which limit or
                // condition ended a primary state of 0 or 1.
                int secondaryState = DllCallers.CoinMP.CoinGetSecondarySolutionStatus(_hProb);

                // Primary codes that are not handled here, such as 3 or 4, fall through to
                // Undefined.
                switch (solutionState)
                {
                    case -1: return SolverStatus.Undefined;  // unset (status not yet checked)
                    case 0: // optimal
                        switch (secondaryState)
                        {
                            case 0: return SolverStatus.Optimal;  // optimal  
                            case 1: return SolverStatus.Infeasible;  // infeasible  
                            case 2: statusString = "Cbc Stopped on gap limit"; return SolverStatus.GapLimit;
                            case 3: statusString = "Cbc Stopped on node limit"; return SolverStatus.NodeLimit;  // limit reached 
                            case 4: statusString = "Cbc Stopped on time limit"; return SolverStatus.Timeout;  // limit reached
                            case 5: return SolverStatus.Aborted;  // user ended - no route to continue)  
                            case 6: return SolverStatus.Suboptimal; 
                            default: return SolverStatus.Undefined;  // unset (status not yet checked) 
                        }
                    // For primary state 1, a secondary state of 0 or any value not listed breaks
                    // out and returns Undefined.
                    case 1: // stopped - on maxnodes, maxsols, maxtime   
                        switch (secondaryState)
                        {
                            case 1: return SolverStatus.Infeasible;  // infeasible
                            case 2: statusString = "Cbc Stopped on gap limit"; return SolverStatus.GapLimit;
                            case 3: statusString = "Cbc Stopped on node limit"; return SolverStatus.NodeLimit;  // limit reached  
                            case 4: statusString = "Cbc Stopped on time limit"; return SolverStatus.Timeout;  // limit reached
                            case 5: return SolverStatus.Aborted;  // user ended - no route to continue)  
                            case 6: return SolverStatus.Suboptimal;  // finish with solution           
                        }
                        break;
                    case 2:// difficulties so was not completely solved  - no additional status from secondarystatus - secondarystatus indicates certain conditions    
                        return SolverStatus.Undefined;
                    case 5: // user ended - no route to continue)  
                        return SolverStatus.Aborted;
                }
                return SolverStatus.Undefined;
            }
            else // LP-solution
            {
                // On the LP path the same status call is cast to the CLP enum, so the integer
                // codes carry CLP meanings here and not the MIP ones above.
                var solutionState = (DllCallers.CoinMP.CoinClpSolutionStatus)DllCallers.CoinMP.CoinGetSolutionStatus(_hProb);
                switch (solutionState)
                {
                    case DllCallers.CoinMP.CoinClpSolutionStatus.Optimal:
                        return SolverStatus.Optimal;
                    case DllCallers.CoinMP.CoinClpSolutionStatus.PrimalInfeasible:
                        return SolverStatus.Infeasible;
                    // A dual infeasible LP means the primal is unbounded, yet it is reported as
                    // Infeasible, like "unbounded" in the AMPL manager.
                    case DllCallers.CoinMP.CoinClpSolutionStatus.DualInfeasible:
                        return SolverStatus.Infeasible;
                    case DllCallers.CoinMP.CoinClpSolutionStatus.StoppedByUser:
                        return SolverStatus.Aborted;
                    // An iteration stop is reported as Timeout, so callers see it the same way as
                    // a MIP time limit.
                    case DllCallers.CoinMP.CoinClpSolutionStatus.StoppedOnIterations:
                        return SolverStatus.Timeout;
                    case DllCallers.CoinMP.CoinClpSolutionStatus.StoppedDueToErrors:
                        return SolverStatus.Undefined;
                    default:
                        return SolverStatus.Undefined;
                }
            }
            
        }

        
        /// <summary>
        /// A limit stop counts as feasible only when the objective is above -1e49. A value at or
        /// below that is taken to mean no incumbent was found. Suboptimal and Optimal always count
        /// as feasible.
        /// </summary>
        private bool isSolutionFeasible(SolverStatus status)
        {
            //heuristically adapted
            if((status == SolverStatus.Timeout) || (status == SolverStatus.GapLimit) || (status == SolverStatus.NodeLimit))
                return DllCallers.CoinMP.CoinGetObjectValue(_hProb) > -1e49;

            if (status == SolverStatus.Suboptimal || status == SolverStatus.Optimal)
                return true;

            return false;
        }

      

        /// <summary>
        /// Fills counts, the objective and every column whose value is not exactly zero. Only
        /// results already judged feasible reach this.
        /// </summary>
        private void getOptimizationResults(SolverResult result)
        {
            //Get the number of decision variables (the value of the DLL-call is probably faulty...?...)
            result.NumberOfConstraints = DllCallers.CoinMP.CoinGetRowCount(_hProb);
            result.NumberOfVariables = DllCallers.CoinMP.CoinGetColCount(_hProb);
            result.NumberOfBinaryVariables = DllCallers.CoinMP.CoinGetBinaryCount(_hProb);
            result.NumberOfIntegerVariables = DllCallers.CoinMP.CoinGetIntegerCount(_hProb);

            //Add the value of the objective-function first (name omitted)
            result.Variables.Add("objFunc", DllCallers.CoinMP.CoinGetObjectValue(_hProb));

            //Get the values of the variables (technically the first ones are the slack variables)
            var cols = DllCallers.CoinMP.CoinGetColCount(_hProb);
            // The buffer is sized to the column count, which must not change between the count
            // call and CoinGetSolutionValues.
            var values = new double[cols];
            DllCallers.CoinMP.CoinGetSolutionValues(_hProb, values, null, null, null);
            for (var i = 0; i < cols; i++)
            {
                // double.Epsilon is the smallest positive double, so this drops only exact zeros.
                // Tiny round-off values are kept, unlike the 1e-6 cut-off in the AMPL manager.
                if (Math.Abs(values[i]) > double.Epsilon)
                {
                    var name = DllCallers.CoinMP.CoinGetColName(_hProb, i);
                    // The objective is added first under "objFunc"; a column with that name would
                    // make Add throw on the duplicate key.
                    result.Variables.Add(name, values[i]);
                }
            }
            if (result.NumberOfBinaryVariables > 0 || result.NumberOfIntegerVariables > 0)
            {
                // Relative gap is bound/objective - 1. For example, bound 105 and objective 100
                // give 0.05. The result is negative when the bound is below the objective, and
                // infinite or NaN when the objective is 0.
                result.RelMipGap = DllCallers.CoinMP.CoinGetMipBestBound(_hProb) / DllCallers.CoinMP.CoinGetObjectValue(_hProb) - 1.0;
            }
        }

        private SolverResult createResultVariables(TimeSpan solvingTime, TimeSpan readModelTime)
        {
            var statusString = "";
            var status = getSolverStatus(ref statusString);
            // Feasibility is decided from the status before any values are read, so results that
            // are not feasible carry no counts or variables.
            var result = new SolverResult(Name, isSolutionFeasible(status), status)
            {
                ReadModelTime = readModelTime,
                SolvingTime = solvingTime,
                // shows if status really was set else display enum value
                Status = statusString == "" ? status.ToString() : statusString
            };
            if (result.Feasible)
                getOptimizationResults(result);

            return result;
        }

        /// <summary>
        /// The callbacks return 0, which lets the native solver continue. A non-zero value may ask
        /// CoinMP to stop.
        /// </summary>
        public static int MIPCallback(int IterCount, int MipNodeCount, double BestBound, double BestInteger,
                                              int IsMipImproved, IntPtr UserParam)
        {
            return 0;
        }

        public static void RegisterMIPCallback(IntPtr hProb)
        {
            MipNodeCallbackInstance = MIPCallback;
            DllCallers.CoinMP.CoinRegisterMipNodeCallback(hProb, MipNodeCallbackInstance, IntPtr.Zero);
        }

        /// <summary>
        /// MessageStr is appended with no separator. Only messages from a handle registered through
        /// RegisterMsgLogCallback arrive here.
        /// </summary>
        public static int MsgLogCallback(string MessageStr, IntPtr UserParam)
        {
            //Appends messages to the global variable _msgLog
            _msgLog.Append(MessageStr);

            return 0;
        }

        public static void RegisterMsgLogCallback(IntPtr hProb)
        {
            // Each registration replaces the shared log, so earlier messages are lost.
            _msgLog = new System.Text.StringBuilder();
            _msgLog.Append("Start of msglog");

            MsgLogCallbackInstance = MsgLogCallback;
            DllCallers.CoinMP.CoinRegisterMsgLogCallback(hProb, MsgLogCallbackInstance, IntPtr.Zero);
        }

        public static int LpCallback(int IterCount, double ObjectValue, int IsFeasible, double InfeasValue,
                                  IntPtr UserParam)
        {
            return 0;
        }

        public static void RegisterLpCallback(IntPtr hProb)
        {
            LpIterCallbackInstance = LpCallback;
            DllCallers.CoinMP.CoinRegisterLPIterCallback(hProb, LpIterCallbackInstance, IntPtr.Zero);
        }

        /// <summary>
        /// The steps must stay in order: init, create the handle, read, set options, optimize,
        /// build results, then unload. Results must be read before CoinUnloadProblem frees the
        /// handle.
        /// </summary>
        public override SolverResult Solve()
        {
            var timeStart = DateTime.Now;

            // The version string from the next call is discarded.
            DllCallers.CoinMP.CoinInitSolver("");
            DllCallers.CoinMP.CoinGetVersion();
            _hProb = DllCallers.CoinMP.CoinCreateProblem("Heureka");

            try
            {
                // The handle is already created when this check throws; the finally block
                // unloads it.
                if (!File.Exists(_problemFile))
                {
                    throw new HeurekaOptimizationModelError(".lp-file not found!");
                }
                DllCallers.CoinMP.CoinReadFile(_hProb, (int)DllCallers.CoinMP.CoinFileMode.Lp_File, _problemFile);
                // The read time covers init, problem creation and file read.
                var timeReadModel = DateTime.Now - timeStart;

                //Solve the problem
                //Setting the solver parameters
                DllCallers.CoinMP.CoinSetRealOption(_hProb, (int)DllCallers.CoinMP.CoinExtraRealOptions.Time_Limit_Total, TimeLimit);
                DllCallers.CoinMP.CoinSetRealOption(_hProb, (int)DllCallers.CoinMP.CoinExtraRealOptions.Time_Limit_CPU_Branch_and_Bound, TimeLimit);
                DllCallers.CoinMP.CoinSetRealOption(_hProb, (int)DllCallers.CoinMP.CoinMipRealOptions.Allowable_Gap, AbsoluteMipGap);
                DllCallers.CoinMP.CoinSetRealOption(_hProb, (int)DllCallers.CoinMP.CoinMipRealOptions.Allowable_ratioGap, RelativeMipGap);
                //Gap update intervall in percent for MIP 
                DllCallers.CoinMP.CoinSetRealOption(_hProb, (int)DllCallers.CoinMP.CoinMipRealOptions.Gap_Update_Interval, 50.0);

                DllCallers.CoinMP.CoinOptimizeProblem(_hProb);

                // The solving time is measured from the same start, so it includes the read time.
                var solvingTime = DateTime.Now - timeStart;
                var result = createResultVariables(solvingTime, timeReadModel);

                return result;
            }
            finally
            {
                DllCallers.CoinMP.CoinUnloadProblem(_hProb);
            }
        }

        protected override bool DoAbort()
        {
            return false;
        }

        protected override bool CheckLicense()
        {
            return true;
        }

        public override string Name => "CoinOR CBC/CLP";
    }

    /// <summary>
    /// Contains parameters that might be useful to have access to when implementing different solvers
    /// </summary>
    public class CommonSolveParameters
    {
        /// <summary>
        /// Holds boxed defaults. The getters cast them with a hard unboxing cast, so TimeLimit is
        /// stored as int 600 and GetDoubleValue(TimeLimit) would throw InvalidCastException.
        /// </summary>
        protected readonly Dictionary<CommonSolveParametersEnum, object> _defaultValues;
        private static readonly CommonSolveParameters instance = new CommonSolveParameters();

        /// <summary>
        /// Find configured Double-value of the parameter in the configuration.
        /// Uses default value if nothing is configured.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static double GetDoubleValue(CommonSolveParametersEnum parameter, ConfigurationStore config)
        {
            // When a parameter has no default, GetDefaultValue returns null and the unboxing cast
            // throws NullReferenceException even if a value is configured.
            return config.GetDouble(parameter.ToString(), (double)CommonSolveParameters.GetDefaultValue(parameter));
        }
        /// <summary>
        /// Find configured Int-value of the parameter in the configuration.
        /// Uses default value if nothing is configured.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static int GetIntValue(CommonSolveParametersEnum parameter, ConfigurationStore config)
        {
            return config.GetInt32(parameter.ToString(), (int)CommonSolveParameters.GetDefaultValue(parameter));
        }
        /// <summary>
        /// Find configured Bool-value of the parameter in the configuration.
        /// Uses default value if nothing is configured.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool GetBooleanValue(CommonSolveParametersEnum parameter, ConfigurationStore config)
        {
            return config.GetBoolean(parameter.ToString(), (bool)CommonSolveParameters.GetDefaultValue(parameter));
        }

        /// <summary>
        /// The constructor is private; the single static instance only stores defaults.
        /// </summary>
        private CommonSolveParameters()
        {
            _defaultValues = new Dictionary<CommonSolveParametersEnum, object>();
            _defaultValues[CommonSolveParametersEnum.TimeLimit] = 600;
            // AbsoluteMipGap defaults to 1e-6 and RelativeMipGap to 0.01, which allows a 1% gap.
            _defaultValues[CommonSolveParametersEnum.AbsoluteMipGap] = 1e-6;
            _defaultValues[CommonSolveParametersEnum.RelativeMipGap] = 0.01;
            _defaultValues[CommonSolveParametersEnum.MipGapIsRelative] = true;
        }

        public static object GetDefaultValue(CommonSolveParametersEnum parameter)
        {
            if (instance._defaultValues.ContainsKey(parameter))
                return instance._defaultValues[parameter];
            else
                return null;
        }

    }

}
