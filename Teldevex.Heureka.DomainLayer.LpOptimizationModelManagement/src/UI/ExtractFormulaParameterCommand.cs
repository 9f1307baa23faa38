/*
 * Runs a model build behind a modal progress dialog and reports success through a callback. Do
 * hands this command to a ProgressForm, and DoWork runs build on the stored model and passes its
 * result to the output action. build prepares the temp model directory and parses the model into a
 * Zimpl or Ampl file there. It then either runs Zimpl or evaluates the stored print command
 * through an Ampl solver manager, and writes the resulting text to preview.csv in that directory.
 */
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;
using System;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// The constructor only stores its arguments; nothing runs until DoWork.
    /// </summary>
    class ExtractFormulaParameterCommand : ICommand, ILongRunningOperation, IBackgroundOperation
    {
        public ExtractFormulaParameterCommand(Model model, string printCommand, Action<bool> output)
        {
            _model = model;
            _output = output;
            _printCommand = printCommand;
        }

        /// <summary>
        /// Returns true only when the Zimpl run and the CSV write both succeed, or when the Ampl
        /// evaluation reports Optimal; any other language writes an empty preview and returns
        /// false.
        /// </summary>
        private bool build(Model model, Func<bool> cancelDelegate)
        {
            SolverManager.InitializeTempModelDirectory(Service<IProjectService>.Get().ActiveProject);


            IParser parser;
            string fileName;
            // Every language except Ampl gets the Zimpl parser, so a model that is neither
            // language is still parsed before falling through to the final else.
            if (model.ModelingLanguage != ModelingLanguage.Ampl)
            {
                parser = new ZimplParser();
                fileName = "TempOptFile.zpl";
            }
            else
            {
                parser = new AmplParser();
                fileName = "AmplModel.model";
            }

            string tempDir = SolverManager.GetTempDirectory();
            string tempModelFilePath = System.IO.Path.Combine(tempDir, fileName);
            string previewFile = System.IO.Path.Combine(tempDir, "preview.csv");
            parser.Parse(tempDir, fileName, model);

            model.ZimplFile = tempModelFilePath; //in this scenario, ampl file is stored as a zimpl file reference



            if (model.ModelingLanguage == ModelingLanguage.Zimpl)
            {
                ZimplExecutable zimpl = new ZimplExecutable();
                StringBuilder output = new StringBuilder();

                // The lambda's out argument reassigns the captured output variable, so
                // output.ToString after Wait reads the text Zimpl produced rather than the empty
                // builder.
                var readZimpl = new Task<bool>(() => zimpl.ReadZimplFileAndRetrieveOutput(tempModelFilePath, out output));

                readZimpl.Start();

                try
                {
                    // Wait wraps task exceptions in an AggregateException; only the first inner
                    // message is kept in the rethrown model error.
                    readZimpl.Wait();
                }
                catch (AggregateException ae)
                {
                    throw new HeurekaOptimizationModelError("Error building LP file using Zimpl: " + ae.InnerException.Message);
                }

                bool success = readZimpl.Result;

                // The preview file is written even when Zimpl reports failure, so the user can
                // still see its output.
                if (SaveResultToCsv(output.ToString(), previewFile) && success)
                    return true;
                else
                    return false;

            }
            else if (model.ModelingLanguage == ModelingLanguage.Ampl)
            {
                string modelFilePath = tempModelFilePath;
                string tempDatFilePath = System.IO.Path.Combine(tempDir, "AmplData.dat");
                AmplSolverManager solverManager = new AmplSolverManager("", modelFilePath, tempDatFilePath);

                var currConfig = ModelManager.Configuration;
                solverManager.LoadSettings(currConfig);

                //Then we can call the eval function on the created AmplModel
                ModelHandling.SolverResult solverResult = solverManager.Eval(_printCommand);
                // The status text is saved whatever the outcome; only the success flag depends on
                // the solver status.
                SaveResultToCsv(solverResult.Status, previewFile);
                return (solverResult.SolverStatus == SolverStatus.Optimal);
            }
            else
            {
                SaveResultToCsv("", previewFile);
                return false;
            }
        }
        /// <summary>
        /// Overwrites any existing file; every exception from the write is swallowed and reported
        /// as false.
        /// </summary>
        public bool SaveResultToCsv(string result, string outputFilePath)
        {
            try
            {
                System.IO.File.WriteAllText(outputFilePath, result);
            }
            catch
            {
                return false;
            }
            
            return true;
        }

        #region ILongRunningOperation

        /// <summary>
        /// Raises WorkChanged with a fresh CancelEventArgs and returns true if any handler set
        /// Cancel.
        /// </summary>
        bool checkCancel()
        {
            CancelEventArgs e = new CancelEventArgs();
            this.onWorkChanged(e);
            return e.Cancel;
        }
        void onWorkChanged(CancelEventArgs ce)
        {
            Teldevex.Heureka.BaseLayer.ToolUtil.EventHandlerHelper.RaiseEvent(WorkChanged, this, ce);
        }
        public void Do()
        {
            using (Teldevex.Heureka.BaseLayer.HeurekaForms.ProgressForm progressForm = new ProgressForm(this))
            {
                progressForm.ShowDialog();
            }
        }

        /// <summary>
        /// A single big step, since the whole build runs as one unit of work.
        /// </summary>
        public int NumberOfBigSteps
        {
            get { return 1; }
        }

        #endregion Teldevex.Heureka.BaseLayer.ILongRunningOperation

        #region IBackgroundOperation

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

        Model _model;
        Action<bool> _output;
        string _printCommand;
        public void DoWork()
        {
            // The callback is invoked only if build returns; an exception from build skips it.
            var success = build(_model, checkCancel);
            _output(success);
        }

        public void Undo()
        {
            // Always throws; callers should check SupportsUndo, which returns false.
            throw new Exception("Undo not supported for this command");
        }

        public string GetDescription()
        {
            return "This command build a subset of a model in order to get values for a FormulaParameter";
        }

        public bool SupportsUndo()
        {
            return false;
        }

        #endregion IBackgroundOperation
    }
}
