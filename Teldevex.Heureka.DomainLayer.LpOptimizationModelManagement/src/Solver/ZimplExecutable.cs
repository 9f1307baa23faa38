/*
 * Wraps the ZIMPL command-line tool and drives the build-then-solve pipeline for optimization
 * models. SolverManager parses a project model into a ZIMPL or AMPL model file in a shared
 * temporary directory. For ZIMPL it then runs zimpl.exe through ZimplExecutable to produce an LP
 * file and passes that file to a solver plugin, falling back to CoinOrSolver. For AMPL it hands
 * the model and data files to AmplSolverManager. InstantiateParser must run before Build, and
 * Build must succeed before Solve, because both read _parser and Solve reads the LP path and temp
 * directory that Build and InitializeTempModelDirectory leave behind.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Data.SqlClient;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties;
using Teldevex.Heureka.DomainLayer.Forest;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver
{
    /// <summary>
    /// Runs zimpl.exe as a hidden child process and collects its redirected output. Standard error
    /// lines become the returned error text. Standard output lines are either echoed to the
    /// Optimization pane or gathered as parameter output, depending on their prefix.
    /// </summary>
    internal class ZimplExecutable
    {
        /// <summary>
        /// Static, so every instance writes to the pane fetched by the most recently constructed
        /// instance.
        /// </summary>
        private static OutputWindowPane _pane;

        /// <summary>
        /// Never cleared, so repeated calls on one instance return every non-pane line gathered so
        /// far.
        /// </summary>
        private StringBuilder _parameterOutput = new StringBuilder();

        /// <summary>
        /// Set only while a run is in progress so that Cancel can reach the live process; it is
        /// null before and after each run.
        /// </summary>
        private Process _process;

        public ZimplExecutable()
        {
            ExecutableFilename = Path.Combine(Application.StartupPath, "UnmanagedCode", "zimpl.exe");
            // Fails fast at construction, and the message includes the base and current
            // directories to show where the lookup started.
            if (!File.Exists(ExecutableFilename))
            {
                throw new System.IO.FileNotFoundException($"Could not find file: {ExecutableFilename}. Base Directory: {AppDomain.CurrentDomain.BaseDirectory}. Current Directory: {System.Environment.CurrentDirectory}", ExecutableFilename);
            }
            _pane = Teldevex.Heureka.BaseLayer.EnvironmentHandling.OutputWindow.Instance.GetPane("Optimization");
        }

        public string ExecutableFilename { get; set; }

        public ZimplResult ReadZimplFileAndExportToLp(string problemFileName)
        {
            // For example, "C:\tmp\TempOptFile.zpl" becomes "C:\tmp\TempOptFile.lp", which is
            // where ZIMPL writes its LP output.
            var newFileName = Path.ChangeExtension(problemFileName, "lp");

            // Removes any earlier LP file so that the File.Exists check below reflects only this
            // run; File.Delete does not throw when the file is absent.
            File.Delete(newFileName);

            // The problem path is quoted so that paths with spaces survive, and "-t lp" selects LP
            // output.
            var arguments = $"\"{problemFileName}\" -t lp -l 128";

            var time = System.DateTime.Now;
            System.Text.StringBuilder errorOutput;
            runZimplProcess(arguments, out errorOutput);
            var opTime = System.DateTime.Now - time;

            // Success is judged only by whether the LP file appeared, not by the process exit code
            // or error text.
            var success = File.Exists(newFileName);
            if (!success)
            {
                _pane.OutputString(Path.GetFileName(ExecutableFilename) + " failed when processing zimpl file or saving lp-file");
            }
            else
            {
                _pane.OutputString(string.Format(global::MultiLang.ml.ml_string(140, "Time for building model with ZIMPL exe: {0}"), opTime));
            }

            // An empty LpFilename is the failure signal that generateLpFile tests with
            // IsNullOrEmpty; the error text is returned in both cases.
            return new ZimplResult(success ? newFileName : String.Empty, errorOutput.ToString());
        }

        /// <summary>
        /// Runs ZIMPL only for its console output. It returns true with the gathered parameter
        /// lines when nothing reached standard error, otherwise false with the error text.
        /// </summary>
        public bool ReadZimplFileAndRetrieveOutput(string problemFileName, out StringBuilder output)
        {
            // "-o nul" points the output at the Windows null device, so only the console text is
            // used.
            var arguments = "-v0 \"" + problemFileName + "\" -o nul";
            StringBuilder errorOutput;
            runZimplProcess(arguments, out errorOutput);
            
            if (String.IsNullOrEmpty(errorOutput.ToString()))
            {
                output = _parameterOutput;
                return true;
            }

            output = errorOutput;
            return false;
        }

        /// <summary>
        /// Blocks until the process exits. Standard output goes to OutputDataReceivedHandler, and
        /// standard error is collected into a fresh StringBuilder that is also echoed to the pane.
        /// </summary>
        private void runZimplProcess(string arguments, out StringBuilder errorOutput)
        {
            _process = new Process();
            _process.OutputDataReceived += OutputDataReceivedHandler;
            _process.StartInfo.FileName = ExecutableFilename;
            _process.StartInfo.Arguments = arguments;
            _process.StartInfo.RedirectStandardOutput = true;
            _process.StartInfo.RedirectStandardError = true;
            _process.StartInfo.UseShellExecute = false;
            _process.StartInfo.CreateNoWindow = true;

            var sb = new StringBuilder();

            // Runs on a thread-pool thread per line. Blank lines and the final null that marks end
            // of stream are dropped.
            _process.ErrorDataReceived += (o, e) =>
            {
                if (!String.IsNullOrEmpty(e.Data))
                {
                    sb.AppendLine(e.Data);
                }
            };

            _process.Start();
            // Asynchronous reading of both streams must start after Start, and it is what keeps a
            // full pipe buffer from stalling the child.
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            // The parameterless WaitForExit also waits for the asynchronous readers to reach end
            // of stream, so sb is complete afterwards.
            _process.WaitForExit();
            _process.Close();
            _process = null;

            if (sb.Length > 0)
            {
                _pane.OutputString(sb.ToString());
            }
            errorOutput = sb;
        }

        /// <summary>
        /// Does nothing if no run is active or the process has already exited. Killing it makes the
        /// WaitForExit in runZimplProcess return.
        /// </summary>
        public void Cancel()
        {
            if (_process == null || _process.HasExited)
            {
                return;
            }
            _process.Kill();
            _process.Close();
        }

        /// <summary>
        /// Lines starting with the localized "Reading" or "Writing", or with "*** Error", are
        /// progress or error messages and go to the pane with a "ZIMPL: " prefix; every other
        /// non-empty line is treated as parameter output.
        /// </summary>
        private void OutputDataReceivedHandler(object sender, DataReceivedEventArgs e)
        {
            if (String.IsNullOrEmpty(e.Data))
            {
                return;
            }
            string[] skipStrings = new string[] {
                            global::MultiLang.ml.ml_string(138, "Reading")
                            , global::MultiLang.ml.ml_string(139, "Writing")
                            , "*** Error"
                        };
            if (skipStrings.Any(s => e.Data.StartsWith(s)))
            {
                _pane.OutputString("ZIMPL: " + e.Data);
            }
            else
            {
                _parameterOutput.AppendLine(e.Data);
            }
        }
    }

    /// <summary>
    /// Immutable pair of the produced LP path, empty on failure, and the error text ZIMPL wrote.
    /// </summary>
    public class ZimplResult
    {
        public string LpFilename { get; private set; }
        public string ProcessOutput { get; private set; }

        public ZimplResult(string filename, string output)
        {
            LpFilename = filename;
            ProcessOutput = output;
        }
    }

    public class SolverManager
    {
        /// <summary>
        /// Fixed file names inside the temp directory; build picks one from the parser name.
        /// </summary>
        private const string TempZplFile = "TempOptFile.zpl";
        private const string TempAmplFile = "AmplModel.model";

        private string _tempModelFilePath;
        /// <summary>
        /// Set by generateLpFile and read by the ZIMPL branch of Solve and by instantiateSolver.
        /// </summary>
        private string _tempLpFile;
        private SolverResult _latestResult;

        private readonly string _pathUnmanagedCode = Path.Combine(Application.StartupPath, "UnmanagedCode");
        /// <summary>
        /// Static and shared by all instances, and set only by InitializeTempModelDirectory.
        /// </summary>
        private static string _pathModelTemp;

        private ISolver _solver;
        private IParser _parser;

        private EventHandler buildEvent;
        private EventHandler solveEvent;
        private EventHandler readModelEvent;
        private EventHandler<SolvedEventArgs> solvedEvent; 

        private static readonly List<string> SolverFiles = new List<string> { "msvcp100", "msvcr100" };

        public SolverManager()
        {
            // When UnmanagedCode is not under the startup path, the startup prefix is stripped,
            // leaving the relative "UnmanagedCode" to be resolved from the current directory.
            if (!new DirectoryInfo(_pathUnmanagedCode).Exists)
            {
                _pathUnmanagedCode = _pathUnmanagedCode.Replace(Application.StartupPath + "\\", "");
            }
            // Appending the folder to PATH lets native solver libraries loaded later be found.
            setEnvVariable(_pathUnmanagedCode);
            Teldevex.Heureka.BaseLayer.Utilities.PlatformDependencyHandler.VerifyFilesAvailable("UnmanagedCode", SolverFiles);
        }

        public SolverResult Result 
        { 
            get { return _latestResult; } 
            set { _latestResult = value; } 
        }

        public IParser Parser { get { return _parser; } }

        public string TempModelFilePath { get {return _tempModelFilePath;} }
        
        /// <summary>
        /// Points the temp directory at the project and then builds. Returns false on cancellation
        /// and true once the model file, plus the LP file for a full ZIMPL build, exists.
        /// </summary>
        public bool Build(ProjectModel projectModel, bool onlyGenerateZimplFile, Func<bool> cancelDelegate)
        {
            InitializeTempModelDirectory(projectModel.Project);
            return build(projectModel.Model, onlyGenerateZimplFile, cancelDelegate);
        }

        public SolverResult Solve(ProjectModel projectModel, string solverName)
        {
            InitializeTempModelDirectory(projectModel.Project);
            var model = projectModel.Model;
            try
            {
                // A null result is treated as a solver error rather than an exception.
                var result = Solve(solverName);
                if (result != null)
                {
                    if (result.SolverStatus == SolverStatus.Optimal || result.SolverStatus == SolverStatus.Suboptimal)
                    {
                        // Only optimal or suboptimal results carry a variable list whose first
                        // entry is renamed.
                        changeObjectiveVariableKey(model, result);
                    }
                    // Stores a clone of the model with the result so that later edits to the model
                    // do not change what this result describes.
                    result.ModelState = model.Clone();
                    model.SolverResults.Add(result);
                    string resultDetails;
                    result.OptimizationResult = ProcessOptimizationResults.CreateOptimizationResultData(model, result, out resultDetails);
                    result.ResultDetails = resultDetails;
                    result.ResultMetaData = ProcessOptimizationResults.CreateOptimizationMetaData(model, result);

                    if (result.SolverStatus == SolverStatus.Aborted)
                    {
                        model.State = ModelStatus.CancelledDuringSolve;
                    }
                    else
                    {
                        model.State = ModelStatus.Solved;
                    }
                    FireSolved(ModelStatus.Solved);
                }
                else
                {
                    model.State = ModelStatus.ErrorDuringSolve;
                    FireSolved(ModelStatus.ErrorDuringSolve);
                }

                return result;
            }
            catch (HeurekaModelErrorException)
            {
                FireSolved(ModelStatus.ErrorDuringSolve);
                throw;
            }
        }

        internal bool Abort()
        {
            // Returns true when no solver has been created, for example before the first ZIMPL
            // solve or on the AMPL path.
            return _solver == null ? true : _solver.Abort();
        }

        private bool build(Model model, bool onlyGenerateZimplFile, Func<bool> cancelDelegate)
        {
            FireStartBuilding();

            var modelFileName = _parser.Name == "AMPL" ? TempAmplFile : TempZplFile;

            _tempModelFilePath = Path.Combine(_pathModelTemp, modelFileName);
            
            // Uses |= so that a cancel requested by any subscriber is not cleared by a later
            // check.
            CancelEventHandler onCancelCheck = (o, e) => e.Cancel |= cancelDelegate();

            var time = System.DateTime.Now;
            var pane = OutputWindow.Instance.GetPane("Optimization");
            // Read before the try, so a failure here is not wrapped in
            // HeurekaOptimizationModelError and leaves the model state unchanged.
            var targetDatabase = model.Simulations[0].TargetDatabase;
            try
            {
                try
                {
                    // Parsing can run long database queries, so the timeout is raised to 7200
                    // seconds for the build. A SqlException is ignored so that the build still
                    // runs with the existing timeout.
                    setQueryTimeout(targetDatabase, 7200);
                }
                catch (SqlException)
                { }

                _parser.CancellationCheck += onCancelCheck;
                _parser.Parse(_pathModelTemp, modelFileName, model);

                if (cancelDelegate())
                {
                    // A cancelled build reverts the model to Started and reports false, without
                    // throwing.
                    model.State = ModelStatus.Started;
                    return false;
                }

                var opTime = System.DateTime.Now - time;
                pane.OutputString("Time elapsed preparing " + _parser.Name + " input data: " + opTime.ToReadableString());

                model.State = ModelStatus.Built;
                model.ZimplFile = _tempModelFilePath;
                if (onlyGenerateZimplFile)
                {
                    return true;
                }
                // AMPL models are solved directly from the model file, so no LP file is produced.
                if (_parser.Name != "ZIMPL")
                {
                    return true;
                }

                return generateLpFile(cancelDelegate, time);
            }
            catch (System.Exception ex)
            {
                model.State = ModelStatus.Error;
                if (ex.InnerException != null)
                {
                    throw new HeurekaOptimizationModelError(Resources.SolverManager_msg_CouldNotBuildModel + "\r\n" + ex.InnerException.Message, ex);
                }
                throw new HeurekaOptimizationModelError(Resources.SolverManager_msg_CouldNotBuildModel ?? "", ex);
            }
            finally
            {
                try
                {
                    // Restores a 600-second timeout whether the build succeeded, failed or was
                    // cancelled.
                    setQueryTimeout(targetDatabase, 600);
                }
                catch (SqlException)
                { }

                // Unsubscribing keeps handlers from piling up on the parser across repeated
                // builds.
                _parser.CancellationCheck -= onCancelCheck;
            }
        }

        /// <summary>
        /// Converts the built .zpl file and logs both the LP conversion time and the total time
        /// since startTime. An empty LP path becomes an exception that carries ZIMPL's error text.
        /// </summary>
        private bool generateLpFile(Func<bool> cancelDelegate, DateTime startTime)
        {
            var pane = OutputWindow.Instance.GetPane("Optimization");
            var time = System.DateTime.Now;

            var zimplResult = ConvertZimplModelToLpFormat(_tempModelFilePath, cancelDelegate);
            _tempLpFile = zimplResult.LpFilename;

            // Checked after the conversion finishes, so a cancel during ZIMPL only takes effect
            // here.
            if (cancelDelegate())
            {
                return false;
            }

            if (String.IsNullOrEmpty(_tempLpFile))
            {
                pane.OutputString("ZIMPL was unable to generate an LP-file.");
                throw new HeurekaOptimizationModelError(Resources.SolverManager_msg_CouldNotBuildModel + Environment.NewLine + zimplResult.ProcessOutput);
            }

            var lpBuildTime = System.DateTime.Now - time;
            pane.OutputString("Time elapsed building LP file with ZIMPL: " + lpBuildTime.ToReadableString());

            var startTimeTotal = System.DateTime.Now - startTime;
            pane.OutputString("Total time elapsed: " + startTimeTotal.ToReadableString());

            return true;
        }


        /// <summary>
        /// Opens a connection, applies the timeout and always disposes the connection, even when
        /// Open or SetQueryTimeout throws.
        /// </summary>
        private void setQueryTimeout(DBInfo dbInfo, int seconds)
        {
            var db = DBFactory.GetDB(dbInfo);
            try
            {
                db.Open();
                db.SetQueryTimeout(seconds);
            }
            finally
            {
                if (db != null)
                {
                    db.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs ZIMPL on a separate task and blocks until it completes. Task.Wait wraps task
        /// exceptions in an AggregateException, and only the inner message is kept. The
        /// ZimplExecutable constructor runs on this thread, so a missing zimpl.exe throws
        /// FileNotFoundException directly.
        /// </summary>
        private ZimplResult ConvertZimplModelToLpFormat(string zimplFile, Func<bool> cancelDelegate)
        {
            var zimpl = new ZimplExecutable();
            var task = new System.Threading.Tasks.Task<ZimplResult>(() => zimpl.ReadZimplFileAndExportToLp(zimplFile));
            task.Start();
            try
            {
                task.Wait();
            }
            catch (AggregateException aex)
            {
                throw new HeurekaOptimizationModelError("Error building LP file using Zimpl: " + aex.InnerException.Message);
            }
            return task.Result;
        }

        private SolverResult Solve(string solverName)
        {
            // Cleared first so that Result is null if this solve throws.
            _latestResult = null;

            FireStartSolving();

            var configuration = ModelManager.Configuration;
            if (_parser.Name == "ZIMPL")
            {
                // Reset so that a solver from an earlier solve is never reused when the plugin
                // lookup fails.
                _solver = null;

                ISolver solver = PluginLoader.GetPlugin<ISolver>(solverName, false);
                instantiateSolver(solver);

                if (_solver == null)
                {
                    _solver = new CoinOrSolver(_tempLpFile);
                }

                var solverWithSettings = _solver as ISolverSettingsControl;
                if (solverWithSettings != null)
                {
                    // Configuration values load first, and setSolverSettings then overrides the
                    // gaps and time limit with the analysis area's values.
                    solverWithSettings.LoadSettings(configuration);
                }

                setSolverSettings(_solver);
                _latestResult = _solver.Solve();
            }
            else if (_parser.Name == "AMPL")
            {
                // The AMPL data file is expected next to the model file in the temp directory.
                var pathAmplData = Path.Combine(_pathModelTemp, "AmplData.dat");

                AmplSolverManager amplSolver = new AmplSolverManager(solverName, _tempModelFilePath, pathAmplData);
                amplSolver.LoadSettings(configuration);
                AnalysisArea aa = getActiveProjectAA();
                amplSolver.AbsoluteMipGap = aa.OptimizationAbsoluteMipGap;
                // The analysis area stores the relative gap as a percentage, so 1.5 becomes 0.015.
                amplSolver.RelativeMipGap = aa.OptimizationRelativeMipGap * 0.01; // Relative percentage
                amplSolver.TimeLimit = aa.OptimizationTimeLimit;

                _latestResult = amplSolver.Solve();
            }
            else
            {
                throw new HeurekaOptimizationModelError("Could not find the modeling language used to create the model");
            }
            return _latestResult;
        }

        /// <summary>
        /// Uses the plugin instance only for its type and builds a fresh solver bound to the
        /// current LP file. It prefers a (string, string) constructor taking the LP path and temp
        /// directory, then a (string) constructor taking the LP path. If neither exists, _solver
        /// stays null and Solve falls back to CoinOrSolver. The cast means the type must derive
        /// from SolverBase, or an InvalidCastException is thrown.
        /// </summary>
        private void instantiateSolver(ISolver solver)
        {
            if (solver == null)
            {
                return;
            }

            var constructor = solver.GetType().GetConstructor(new[] { typeof(string), typeof(string) });
            if (constructor != null)
            {
                _solver = (SolverBase)constructor.Invoke(new Object[] { _tempLpFile, _pathModelTemp });
                return;
            }

            constructor = solver.GetType().GetConstructor(new[] { typeof(string) });
            if (constructor != null)
            {
                _solver = (SolverBase)constructor.Invoke(new Object[] { _tempLpFile });
            }
        }

        /// <summary>
        /// Any language other than Ampl gets the ZIMPL parser.
        /// </summary>
        public void InstantiateParser(ModelingLanguage language)
        {
            if (language == ModelingLanguage.Ampl)
            {
                _parser = new AmplParser();
            }
            else
            {
                _parser = new ZimplParser();
            }
        }

        /// <summary>
        /// A solver counts as available only when its plugin loads and reports a license.
        /// </summary>
        public static bool IsAvailable(string solverName)
        {
            ISolver solver = PluginLoader.GetPlugin<ISolver>(solverName, false);
            return (solver != null && solver.HasLicense);
        }

        /// <summary>
        /// Returns the configured "SolverName" when that plugin exists and is licensed; otherwise
        /// returns CoinOrSolver's name, which is also the configuration default.
        /// </summary>
        public static string GetLpSolverName()
        {
            var defaultSolver = new CoinOrSolver();
            var solverName = ModelManager.Configuration.GetString("SolverName", defaultSolver.Name);
            ISolver solver = PluginLoader.GetPlugin<ISolver>(solverName, false);
            if (solver == null || !solver.HasLicense)
            {
                return defaultSolver.Name;
            }
            return solverName;
        }

        private AnalysisArea getActiveProjectAA()
        {
            var currentProject = BaseLayer.Services.Service<IProjectService>.Get().ActiveProject;
            return currentProject.GetItem<AnalysisArea>();
        }

        /// <summary>
        /// The same mapping as the AMPL branch of Solve, including the percentage-to-fraction
        /// scaling of the relative gap.
        /// </summary>
        private void setSolverSettings(ISolver solver)
        {
            var aa = getActiveProjectAA();
            var absoluteMipGap = aa.OptimizationAbsoluteMipGap;
            var relativeMipGap = aa.OptimizationRelativeMipGap * 0.01; // Relative percentage
            var timeLimit = aa.OptimizationTimeLimit;

            solver.AbsoluteMipGap = absoluteMipGap;
            solver.RelativeMipGap = relativeMipGap;
            solver.TimeLimit = timeLimit;
        }

        /// <summary>
        /// Sets the shared temp directory for the project, then creates the directory and an empty
        /// ZIMPL and AMPL model file if they are missing. Existing files are left untouched.
        /// </summary>
        public static void InitializeTempModelDirectory(IProject project)
        {
            _pathModelTemp = ModelManager.GetCompiledModelDirectory(project);

            createTempFolder(_pathModelTemp);
            createModelFile(Path.Combine(_pathModelTemp, SolverManager.TempZplFile), Resources.SolverManager_msg_CouldNotCreateZimplFile);
            createModelFile(Path.Combine(_pathModelTemp, SolverManager.TempAmplFile), Resources.SolverManager_msg_CouldNotCreateAmplFile);
        }

        public static string GetTempDirectory()
        {
            return _pathModelTemp;
        }

        private static void createModelFile(string filePath, string errorMsg)
        {
            if (!File.Exists(filePath))
            {
                try
                {
                    // Close releases the handle at once so the parser can open the file later.
                    File.Create(filePath, 1024).Close();
                }
                catch (System.Exception ex)
                {
                    throw new HeurekaOptimizationModelError(errorMsg, ex);
                }
            }
        }

        private static void createTempFolder(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (System.Exception ex)
            {
                // Throws a different exception type from createModelFile, so callers catching one
                // type do not catch the other.
                throw new HeurekaModelErrorException(Resources.SolverManager_msg_CouldNotCreateTempFolder, ex);
            }
        }

        /// <summary>
        /// Changes only this process's PATH. Any existing occurrence of the value as a substring
        /// skips the append. A null PATH makes IndexOf throw, which is rethrown with the resource
        /// message and the original exception's text.
        /// </summary>
        private static void setEnvVariable(string value)
        {
            try
            {
                string path = Environment.GetEnvironmentVariable("PATH");
                if (path.IndexOf(value) >= 0)
                {
                    return;
                }
                path = path + ";" + value;
                Environment.SetEnvironmentVariable("PATH", path);
            }
            catch (System.Exception ex)
            {
                throw new System.Exception(Resources.SolverManager_msg_CouldNotRegisterLpSolveToPathVar + ex);
            }
        }

        /// <summary>
        /// Assumes the first entry of result.Variables holds the objective value. When its key is
        /// unknown to the model or names the objective, that entry is replaced by one keyed with
        /// the objective variable's lower-cased name. The others are re-added after it in their
        /// enumerated order, for example ("obj0", 42.0) becomes ("profit", 42.0). First() throws on
        /// an empty collection.
        /// </summary>
        private static void changeObjectiveVariableKey(Model model, SolverResult result)
        {
            Variable var = model.GetVariable(result.Variables.First().Key);
            if (var == null || var.Objective)
            {
                KeyValuePair<string, double> objValue = new KeyValuePair<string, double>(model.GetObjectiveVariable().Name.ToLower(), result.Variables.First().Value);
                var otherItems = result.Variables.Clone();
                otherItems.Remove(otherItems.First().Key);
                result.Variables.Clear();
                result.Variables.Add(objValue.Key, objValue.Value);
                foreach (KeyValuePair<string, double> item in otherItems)
                {
                    result.Variables.Add(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// The events use explicit accessors over private delegate fields, which the Fire methods
        /// invoke only when at least one handler is attached.
        /// </summary>
        public event EventHandler Building
        {
            add { buildEvent += value; }
            remove { buildEvent -= value; }
        }
        public event EventHandler Solving
        {
            add { solveEvent += value; }
            remove { solveEvent -= value; }
        }

        public event EventHandler ReadModel
        {
            add { readModelEvent += value; }
            remove { readModelEvent -= value; }
        }

        public event EventHandler<SolvedEventArgs> Solved
        {
            add { solvedEvent += value; }
            remove { solvedEvent -= value; }
        }

        private void FireStartBuilding()
        {
            if (buildEvent != null)
            {
                buildEvent(this, new EventArgs());
            }
        }
        private void FireStartSolving()
        {
            if (solveEvent != null)
            {
                solveEvent(this, new EventArgs());
            }
        }
        private void FireStartReadModel()
        {
            if (readModelEvent != null)
            {
                readModelEvent(this, new EventArgs());
            }
        }
        /// <summary>
        /// Handlers receive the model status chosen by Solve, not the model's own State.
        /// </summary>
        private void FireSolved(ModelStatus modelState)
        {
            if (solvedEvent != null)
            {
                solvedEvent(this, new SolvedEventArgs(modelState));
            }
        }
    }
}
