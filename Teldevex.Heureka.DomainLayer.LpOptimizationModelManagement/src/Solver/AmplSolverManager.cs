/*
 * Runs an AMPL model file and data file through the AMPL API with a configured solver and turns
 * the objective's result text and the variable values into a SolverResult. The executable path and
 * solver name are read from the ConfigurationStore handed to LoadSettings, so LoadSettings has to
 * run before Solve or Eval. AMPL errors arrive as events: handleError sets a shared flag and
 * message, and Solve and Eval check that flag between steps instead of catching exceptions.
 * Messages are written to the "Optimization" output pane, which is obtained only by the
 * three-argument constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI;
using ampl;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{

    public class AmplSolverManager : ISolverSettingsControl, IPlugin
    {
        private readonly string _modelFilepath;
        private readonly string _dataFilepath;
        private ampl.AMPL _amplInstance;
        /// <summary>
        /// Set by handleError and checked between the read, data and solve steps, so a failed model
        /// read skips everything after it.
        /// </summary>
        private bool _errorThrown;
        private string _errorMsg;
        private readonly OutputWindowPane _pane;
        /// <summary>
        /// Holds the control most recently returned by CustomSettingsControl; SaveSettings reads
        /// its values back and does nothing while it is null.
        /// </summary>
        private AmplSettingsControl _control;
        private ConfigurationStore _config;

        /// <summary>
        /// These three values are passed to the solver under the option names in _settingsNames
        /// just before solving.
        /// </summary>
        public double AbsoluteMipGap;
        public double RelativeMipGap;
        public double TimeLimit;

        public AmplSolverManager()
        {
        }

        /// <summary>Creates a manager for the given model- and data-file.
        /// The solver-specific names of the absolute- and relative-Gap and time-limit settings are looked up when solving.
        /// </summary>
        /// <param name="solverName"></param>
        /// <param name="modelFilepath"></param>
        /// <param name="dataFilePath"></param>
        public AmplSolverManager(string solverName, string modelFilepath, string dataFilePath)
        {
            _modelFilepath = modelFilepath;
            _dataFilepath = dataFilePath;
            _pane = OutputWindow.Instance.GetPane("Optimization");
        }

        /// <summary>
        /// Each entry lists the solver's own option names in a fixed order: absolute gap, relative
        /// gap, time limit. Solve reads them by index 0, 1 and 2, and a solver key missing here
        /// makes that dictionary lookup throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, List<string>> _settingsNames = 
            new Dictionary<string, List<string>>
            {
                {"gurobi", new List<string>{"gapabs", "gap", "timelimit" } },
                {"cbc", new List<string>{"allowableGap", "ratioGap", "timelimit" } },
                {"highs", new List<string>{"absgaptol", "relgaptol", "timelimit" } },
                {"cplex", new List<string>{"absmipgap", "mipgap", "timelimit" } }
            };


        /// <summary>
        /// The environment is rooted at the executable's folder, e.g. "C:\ampl\ampl.exe" gives
        /// "C:\ampl"; a missing file yields null so callers can return a failure result instead of
        /// throwing.
        /// </summary>
        public ampl.Environment CreateAmplEnvironment(string amplExecutableFilename)
        {
            //Guard Clause
            if (!File.Exists(amplExecutableFilename))
            {
                return null; // If AMPL exe not found, return null 
            }

            return new ampl.Environment(Path.GetDirectoryName(amplExecutableFilename));
        }

        /// <summary>
        /// TryGetValue leaves solver null for an unknown selection, so the first value enumerated
        /// from Constants.AmplSolvers is used instead and the fallback is logged.
        /// </summary>
        private string resolveSolver()
        {
            string solver;
            Constants.AmplSolvers.TryGetValue(AmplSelectedSolver, out solver);
            if (solver == null)
            {
                solver = Constants.AmplSolvers.Values.First();
                _pane.OutputString("No solver selected. Defaulting to " + solver);
            }
            return solver;
        }

        public SolverResult Solve()
        {
            // Both timings are measured from this point, so solvingTime includes reading: with 2 s
            // to read and 5 s to solve, ReadModelTime is 2 s and SolvingTime 7 s.
            var timeStart = DateTime.Now;
            _errorThrown = false;
            _errorMsg = null;

            var environment = CreateAmplEnvironment(AmplExecutableFilename);
            if (environment == null)
            {
                return new SolverResult("AMPL with " + AmplSelectedSolver, false, SolverStatus.Undefined) { Status = "Failed to load AMPL executable" };
            }

            // A new AMPL instance is created and disposed on every run, so the handlers attached
            // below never pile up across calls.
            using (_amplInstance = new ampl.AMPL(environment))
            {
                _amplInstance.EnableErrorAndWarningRouting();
                _amplInstance.EnableOutputRouting();

                _amplInstance.Output += handleOutput;
                _amplInstance.Error += handleError;
                _amplInstance.Warning += handleWarning;


                _pane.Activate();

                var solver = resolveSolver();
                _amplInstance.SetOption("solver", solver);

                // Errors arrive through the handler, so each step checks _errorThrown before going
                // on. A warning is only logged and does not stop the solve.
                _amplInstance.Read(_modelFilepath);
                if (!_errorThrown)
                    _amplInstance.ReadData(_dataFilepath);

                var timeReadModel = DateTime.Now - timeStart;

                // Options are set only after the model and data loaded cleanly, because the option
                // names depend on the solver resolved above.
                if (!_errorThrown)
                {
                    _amplInstance.SetOption(_settingsNames[solver][0], AbsoluteMipGap);
                    _amplInstance.SetOption(_settingsNames[solver][1], RelativeMipGap);
                    _amplInstance.SetOption(_settingsNames[solver][2], TimeLimit);

                    _amplInstance.Solve();
                }

                if (_errorThrown)
                {
                    // Status carries the message of the most recent error, since handleError
                    // overwrites _errorMsg each time.
                    return new SolverResult("AMPL with " + AmplSelectedSolver, false, SolverStatus.Undefined) { Status = _errorMsg };
                }

                // The first objective declared in the model supplies both the status text and the
                // objective value; a model with no objective makes this index throw.
                var objfunc = _amplInstance.GetObjectives().AsArray()[0];

                var solvingTime = DateTime.Now - timeStart;

                return createResult(objfunc, solvingTime, timeReadModel);

            }
        }

        /// <summary>
        /// Prepares AMPL the same way as Solve but never solves; it runs printCommand against the
        /// loaded model and data and returns the text it printed as Status, marked Optimal to
        /// signal success.
        /// </summary>
        public SolverResult Eval(string printCommand)
        {
            _errorThrown = false;
            _errorMsg = null;
            var environment = CreateAmplEnvironment(AmplExecutableFilename);
            if (environment == null)
            {
                return new SolverResult("AMPL with " + AmplSelectedSolver, false, SolverStatus.Undefined) { Status = "Failed to load AMPL executable" };
            }

            using (_amplInstance = new ampl.AMPL(environment))
            {
                _amplInstance.EnableErrorAndWarningRouting();
                _amplInstance.EnableOutputRouting();

                _amplInstance.Error += handleError;
                _amplInstance.Warning += handleWarning;

                _pane.Activate();

                var solver = resolveSolver();
                _amplInstance.SetOption("solver", solver);

                _amplInstance.Read(_modelFilepath);
                if (!_errorThrown)
                    _amplInstance.ReadData(_dataFilepath);

                if (!string.IsNullOrWhiteSpace(printCommand))
                {
                    var output = new StringBuilder();
                    // Attached only now, so output from reading the model and data is not
                    // captured, only what printCommand prints; none of it goes to the pane.
                    _amplInstance.Output += (kind, msg) => output.Append(msg);

                    try
                    {
                        _amplInstance.Eval(printCommand);
                    }
                    catch (Exception)
                    {
                        // Any exception from Eval, not only an AMPL one, becomes a failure result
                        // that quotes the command.
                        return new SolverResult(solver, false, SolverStatus.Undefined) { Status = "Invalid print command sent to AMPL. \n" + printCommand };
                    }

                    if (!_errorThrown)
                    {
                        return new SolverResult(solver, true, SolverStatus.Optimal) { Status = output.ToString() };
                    }
                }

                // Reached for a blank command or when an error was flagged; for a blank command
                // without errors, Status stays null.
                return new SolverResult(solver, false, SolverStatus.Undefined) { Status = _errorMsg };
            }
        }


        /// <summary>
        /// _errorThrown is reset at the start of each Solve or Eval, so an error only fails the
        /// run in which it occurred.
        /// </summary>
        private void handleError(AMPLException ex)
        {
            _errorThrown = true;
            _pane.OutputString($"AMPL: {DateTime.Now}: Error: {ex.Message}");
                _errorMsg = ex.Message;
        }

        private void handleWarning(AMPLException ex)
        {
            _pane.OutputString($"AMPL: {DateTime.Now}: Warning: {ex.Message}");
        }

        private void handleOutput(Kind kind, String msg)
        {
            // Backspace characters are removed from the message before it is written to the pane.
            _pane.OutputString($"AMPL: {DateTime.Now}: {kind} - {msg.Replace("\b", string.Empty)}");
        }

        

        private SolverResult createResult(ampl.Entities.Objective objfunc, TimeSpan solvingTime, TimeSpan readModelTime)
        {
            var statusString = "";
            // statusString receives the objective's raw result text, so Status shows e.g.
            // "solved?" and falls back to the enum name only when that text is empty.
            var status = getSolverStatus(objfunc, out statusString);
            var result = new SolverResult("AMPL with " + AmplSelectedSolver, isSolutionFeasible(status), status)
            {
                ReadModelTime = readModelTime,
                SolvingTime = solvingTime,
                Status = statusString!=""?statusString:status.ToString()
            };
            if (result.Feasible)
                getOptimizationResults(objfunc, ref result);

            return result;
        }

        /// <summary>
        /// The result is passed by ref because it is replaced entirely when no AMPL instance
        /// exists.
        /// </summary>
        private void getOptimizationResults(ampl.Entities.IObjective objfunc, ref SolverResult result)
        {
            //Is there no way to check if solution is available? AMPL API should have a TrySolve-function
            if (_amplInstance == null)
            {
                result = new SolverResult("Error retrieving results", false, SolverStatus.Undefined);
                return;
            }

            var constraints = _amplInstance.GetConstraints();
            // Counts are added to whatever the result already holds, summing the instances of
            // every indexed constraint.
            result.NumberOfConstraints += constraints.Sum(c => c.NumInstances);

            result.Variables.Add("objFunc", objfunc.Value);
            foreach (ampl.Entities.Variable variable in _amplInstance.GetVariables())
            {
                result.NumberOfVariables += variable.NumInstances;
                // The kind is found by searching the variable's text; "binary" is checked first,
                // so a variable matching both words counts as binary only.
                if (variable.ToString().Contains("binary"))
                {
                    result.NumberOfBinaryVariables += variable.NumInstances;
                }
                else if (variable.ToString().Contains("integer"))
                {
                    result.NumberOfIntegerVariables += variable.NumInstances;
                }
                foreach (VariableInstance instance in variable)
                {
                    var name = instance.Name;
                    var value = instance.Value;
                    // Values with magnitude at or below 1e-6 are left out, e.g. 0.0000005 is
                    // dropped while 0.00001 is kept.
                    if (Math.Abs(value) > 0.000001)
                    {
                        result.Variables.Add(name, value);
                    }
                }
            }
        }

        private bool isSolutionFeasible(SolverStatus status)
        {
            // Only Optimal and Suboptimal count, so a "limit" result (Timeout) returns no variable
            // values.
            return status == SolverStatus.Suboptimal || status == SolverStatus.Optimal;
        }

        private SolverStatus getSolverStatus(ampl.Entities.Objective objfunc,out string result)
        {
            // The raw result text is assigned to the out parameter before matching, so the caller
            // gets it whatever the mapping; "unbounded" also maps to Infeasible.
            switch (result = objfunc.Result)
            {
                case "solved":
                    return SolverStatus.Optimal;
                case "solved?":
                    return SolverStatus.Suboptimal;
                case "infeasible":
                    return SolverStatus.Infeasible;
                case "unbounded":
                    return SolverStatus.Infeasible;
                case "limit":
                    return SolverStatus.Timeout;
                default:
                    return SolverStatus.Undefined;
            }
        }
             
        
        #region HeurekaUI

        private string AmplExecutableFilename
        {
            // Read from _config on every access, so LoadSettings must have supplied a store first;
            // the default path is used when none is configured.
            get { return _config.GetString("AmplExecutable", "C:\\ampl\\ampl.exe"); }
        }


        private string AmplSelectedSolver            //So if a solver  is not working find the solvers .run-file and run it in the command window
        {
            get { return _config.GetString("AmplSelectedSolver", "cbc"); }
        }


        public Control CustomSettingsControl
        {
            // Each read builds a new control filled from the current configuration and replaces
            // _control, so SaveSettings uses the latest one shown.
            get => _control = 
                new AmplSettingsControl{ExecutablePath = AmplExecutableFilename, SelectedSolver = AmplSelectedSolver};
        }

        public void LoadSettings(ConfigurationStore config)
        {
            _config = config;
        }

        /// <summary>
        /// Writes to the store passed in, not to the one kept by LoadSettings.
        /// </summary>
        public void SaveSettings(ConfigurationStore config)
        {
            if (_control != null)
            {
                config.SetString("AmplExecutable", _control.ExecutablePath);
                config.SetString("AmplSelectedSolver", _control.SelectedSolver);
            }

        }

        public string Name => "Ampl";

        #endregion
    }

}
