/*
 * Solves a model by running an external SCIP executable and reading its console output. Solve
 * resets the parse state, writes a settings file with the time and gap limits, starts the process
 * on the problem file and waits for it to exit. Meanwhile proc_OutputDataReceived turns each
 * output line into section, status and variable data, and after the exit Solve copies those fields
 * into a SolverResult. The executable path and the output flag live in the ConfigurationStore
 * handed to LoadSettings, which has to happen before either property is read. A settings control
 * edits these values and SaveSettings writes them back.
 */
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
	using Teldevex.Heureka.BaseLayer;
	using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using System.Windows.Forms;
	using BaseLayer.ConfigurationHandling;
	using BaseLayer.PluginHandling;
	using BaseLayer.EnvironmentHandling;
	using UI;

    [Export(typeof(ISolver))]
    class ScipSoplexExecutableSolver : SolverBase, ISolverSettingsControl, IPlugin
    {
        /// <summary>
        /// Written into _filePath and passed to SCIP with -s; each Solve overwrites it.
        /// </summary>
        private const string _scipSettingsFile = @"TempSettings.scip";
        private const string _scipOutputWindowTitle = "SCIP/Soplex Output";
        /// <summary>
        /// Name of the output section being read: the line printed just before a === underline.
        /// </summary>
        private string _currentSection;
        private string _lastRow;
        /// <summary>
        /// Bracketed text of the SCIP Status line; it stays unknown until such a line is parsed.
        /// </summary>
        private string _status;
        private string _filePath;
        private string _problemFileName;
        private Dictionary<string, double> _resultVariables;
        private Process _proc;
        private ScipSoplexSettings _control;
        /// <summary>
        /// Guards the parse state, because stdout and stderr events can run on different threads at
        /// the same time.
        /// </summary>
        private readonly object _outputLock = new object();

        private ConfigurationStore _config;

        /// <summary>
        /// Default constructor, needed for starting modelmanager
        /// </summary>
        public ScipSoplexExecutableSolver()
        {
        }

        public ScipSoplexExecutableSolver(string problemFileName, string tempFilePath)
        {
            _filePath = tempFilePath;
            _problemFileName = problemFileName;
        }

        /// <summary>
        /// Both properties read through _config, so they throw until LoadSettings has supplied it.
        /// </summary>
        public bool ShowScipOutput { get { return _config.GetBoolean("ShowScipOutput", true); } }

        public string ScipExecutableFilename { get { return _config.GetString("ScipExecutable", String.Empty); } }
        
        public Control CustomSettingsControl
        {
            get
            {
                // Each get builds a new control from the stored settings and keeps it, so
                // SaveSettings saves the one shown last.
                _control = new ScipSoplexSettings
                {
                    ExecutablePath = ScipExecutableFilename,
                    ShowOutput = ShowScipOutput
                };
                return _control;
            }
        }

        public void LoadSettings(ConfigurationStore config)
        {
            _config = config;
        }

        public void SaveSettings(ConfigurationStore config)
        {
            // Nothing is saved if the control was never requested.
            if (_control != null)
            {
                config.SetString("ScipExecutable", _control.ExecutablePath);
                config.SetBoolean("ShowScipOutput", _control.ShowOutput);
            }
        }

        protected override bool CheckLicense()
        {
            try
            {
                // Counts as licensed when an executable path is configured. The path is read from
                // ModelManager.Configuration rather than _config, and any exception counts as not
                // licensed.
                return !String.IsNullOrEmpty(ModelManager.Configuration.GetString("ScipExecutable", ""));
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected override bool DoAbort()
        {
            if (_proc != null)
            {
                // Killing the process lets WaitForExit in runScipProcess return, and Solve then
                // builds its result from whatever output had arrived.
                _proc.Kill();
                _proc.Dispose();
            }
            return true;
        }

        public override SolverResult Solve()
        {
            // Cleared on each run so values and status from a previous solve do not carry over.
            _resultVariables = new Dictionary<string, double>();
            _status = "unknown";
            _currentSection = null;
            writeScipSettings();

            // Both paths are quoted so that paths with spaces stay single arguments.
            string arguments = string.Format(@"-f ""{0}"" -s ""{1}""", _problemFileName, Path.Combine(_filePath, _scipSettingsFile));
            var dateTime = DateTime.Now;
            runScipProcess(ScipExecutableFilename, arguments);
            var runScipEndTime = DateTime.Now;
            
            // The status strings are parsed after the process exits; with no "SCIP Status" line
            // _status stays "unknown".
            SolverResult res = new SolverResult(Name, isSolutionFeasible(), getSolverStatusCode());
            // Objective and variables are copied whatever the status, including when
            // isSolutionFeasible is false.
            foreach(var kvp in _resultVariables)
            {
                res.Variables.Add(kvp.Key, kvp.Value);
            }
            res.SolvingTime = runScipEndTime - dateTime;

            // Capitalizes the first letter, e.g. optimal solution found becomes Optimal solution
            // found.
            res.Status= _status[0].ToString().ToUpper() + _status.Substring(1, _status.Length - 1);
            return res;
        }

        private void runScipProcess(string scipExecutableFilename, string arguments)
        {
            OutputWindowPane outWindow = OutputWindow.Instance.GetPane(_scipOutputWindowTitle);
            // With output shown, the pane is cleared for this run; otherwise the pane is removed.
            if (ShowScipOutput)
            {
                outWindow.Clear();
            }
            else
            {
                OutputWindow.Instance.RemovePane(outWindow);
            }

            _proc = new Process();
            _proc.OutputDataReceived += proc_OutputDataReceived;
            // Both streams go to the same handler, so status and solution lines are found on
            // either one.
            _proc.ErrorDataReceived += proc_OutputDataReceived;
            _proc.StartInfo.FileName = scipExecutableFilename;
            _proc.StartInfo.Arguments = arguments;

            _proc.StartInfo.RedirectStandardOutput = true;
            _proc.StartInfo.RedirectStandardError = true;
            // Redirecting the streams requires UseShellExecute to be false.
            _proc.StartInfo.UseShellExecute = false;
            _proc.StartInfo.CreateNoWindow = true;

            _proc.Start();
            _proc.BeginOutputReadLine();
            _proc.BeginErrorReadLine();
            // The parameterless WaitForExit also waits for the asynchronous output handlers to
            // finish, so every line is parsed before Solve reads the fields.
            _proc.WaitForExit();
        }


        private bool isSolutionFeasible()
        {
            var status = _status.ToLower();
            // Time limit statuses are counted as not feasible even if a solution was
            // printed.
            return status.Contains("optimal solution found") || status.Contains("problem is solved") || status.Contains("gap limit reached");
        }

        private SolverStatus getSolverStatusCode()
        {
            var status = _status.ToLower();
            // Checks run in order on the lowercase status: gap limit reached also counts as
            // Optimal, and only an exact infeasible maps to Infeasible. Example: time limit
            // reached gives Timeout.
            if (status.Contains("optimal solution found"))
            {
                return SolverStatus.Optimal;
            }
            else if (status == "infeasible")
            {
                return SolverStatus.Infeasible;
            }
            else if (status.Contains("gap limit reached"))
            {
                return SolverStatus.Optimal;
            }
            else if (status.Contains("solution limit reached"))
            {
                return SolverStatus.Suboptimal;
            }
            else if (status.Contains("unknown"))
            {
                return SolverStatus.Undefined;
            }
            else if (status.Contains("interrupted"))
            {
                return SolverStatus.Aborted;
            }
            else if (status.Contains("time limit reached"))
            {
                return SolverStatus.Timeout;
            }
            return SolverStatus.Undefined;
        }

        void proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {   
            // Output is echoed before the lock is taken, including the null that ends each stream.
            if (ShowScipOutput)
            {
                OutputWindow.Instance.GetPane(_scipOutputWindowTitle).OutputString(e.Data);
            }
            lock (_outputLock)
            {
            // Null Data marks the end of a stream and carries nothing to parse.
            if (e.Data == null)
                return;
            // The trim is here just to make it easier to parse row
            string rowData = e.Data.Trim();
            // A line starting with === underlines a header, so the previous raw line becomes the
            // section; returning here keeps _lastRow on the header text.
            if (e.Data.StartsWith("==="))
            {
                _currentSection = _lastRow;
                return;
            }
            else if (_currentSection == "solve problem")
            {
                if (rowData.StartsWith("SCIP Status"))
                {
                    // Example: SCIP Status : problem is solved [optimal solution found] gives
                    // optimal solution found; lines without both brackets are ignored.
                    int startIndex = rowData.IndexOf('[');
                    int endIndex = rowData.IndexOf(']');
                    if (startIndex < 0 || startIndex >= rowData.Length || endIndex < 0 || endIndex >= rowData.Length)
                    {
                        return;
                    }
                    _status = rowData.Substring(startIndex + 1, endIndex - startIndex - 1);
                }
            }
            else if (_currentSection == "primal solution:" || _currentSection == "primal solution (original space):")
            {
                string[] variables = rowData.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (variables.Length < 2)
                {
                    return;
                }

                bool valueIsNumeric = false;
                string varName = null;
                double varValue = 0;
                int startInd;
                // Example: objective value: 1234.5 splits into objective, value: and 1234.5, so
                // the value is the third token and is stored under [OBJECTIVE VARIABLE]; the line
                // x$a$1 1 (obj:0) stores 1 under x$a$1.
                if (rowData.StartsWith("objective value"))
                {
                    varName = "[OBJECTIVE VARIABLE]";
                    startInd = 2;
                }
                else
                {
                    varName = variables[0];
                    startInd = 1;
                }
                if (variables[startInd] == "+infinity")
                {
                    valueIsNumeric = true;
                    varValue = Double.PositiveInfinity;
                }
                else if (variables[startInd] == "-infinity")
                {
                    valueIsNumeric = true;
                    varValue = Double.NegativeInfinity;
                }
                else if (Double.TryParse(variables[startInd], NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.GetCultureInfo("en-GB"), out varValue))
                {
                    valueIsNumeric = true;
                }
                if (valueIsNumeric)
                {
                    _resultVariables[varName] = varValue;
                }
            }
            // Every processed line is remembered, so the next === line can name its section.
            _lastRow = e.Data;
            }

        }

        void writeScipSettings()
        {
            // Passing false overwrites any settings file left by a previous run.
            using (TextWriter tw = new StreamWriter(Path.Combine(_filePath, _scipSettingsFile), false))
            {
                tw.WriteLine(String.Format("limits/time = {0}", TimeLimit));
                // Gaps are written with eight decimals in en-GB format, e.g. 0.01 as 0.01000000.
                tw.WriteLine(String.Format("limits/gap = {0}", RelativeMipGap.ToString("0.00000000", CultureInfo.GetCultureInfo("en-GB"))));
                tw.WriteLine(String.Format("limits/absgap = {0}", AbsoluteMipGap.ToString("0.00000000", CultureInfo.GetCultureInfo("en-GB"))));
                tw.WriteLine(String.Format("lp/adv/preso = {0}", "FALSE"));
            }
        }


        public override string Name
        {
            // Stored as the solver name of the SolverResult built in Solve.
            get { return "ScipSoplex"; }
        }
    }
}
