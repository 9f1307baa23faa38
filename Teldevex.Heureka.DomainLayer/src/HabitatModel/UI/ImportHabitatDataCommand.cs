/*
 * Runs a habitat data import into the active project's result database as a user command. Do takes
 * the result database from the active project's ResultConfiguration and builds a
 * HabitatDataImporter for it. ImportHabitatDialog then chooses the items to import, and the
 * importer runs under a ProgressForm sized by its NumberOfBigSteps. The progress dialog's result
 * picks the outcome: three known import exceptions show a message and restart Do, other errors
 * open an ErrorDialog, a cancel is reported, and a success lists any species the importer could
 * not find.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.HabitatModel.UI
{
    public class ImportHabitatDataCommand : CommandBase
    {
        /// <summary>
        /// Both fields are set once in the constructor, so every restart of Do builds its importer
        /// from the same result type and simulation manager.
        /// </summary>
        private readonly SimulationManager _simulationManager;
        private readonly ResultType _resultType;
        
        public ImportHabitatDataCommand(ResultType resultType, SimulationManager simulationManager)
        {
            _simulationManager = simulationManager;
            _resultType = resultType;
        }

        #region Overridden methods

        public override void Do()
        {
            try
            {
                // Get path to project database
                DBInfo projDB = ((ResultConfiguration)Service<IProjectService>.Get().ActiveProject.GetItem(typeof(ResultConfiguration))).SimulationManager.ResultDb.DBInfo;

                // Import data into tree data, simulation and optimization items:
                HabitatDataImporter importer = new HabitatDataImporter(_resultType, projDB, _simulationManager);

                ImportHabitatDialog dlg = new ImportHabitatDialog(_resultType, importer);
                // ShowDialog blocks until the dialog closes, so DoImport and ImportItems are read
                // only after the user has finished choosing.
                dlg.ShowDialog();
                bool doImport = dlg.DoImport;
                if (doImport)
                {
                    // The chosen items reach the importer only when the user confirms; otherwise
                    // this importer is not used again.
                    importer.ImportItems = dlg.ImportItems;
                }
                // The dialog is disposed only after its choices have been copied out.
                dlg.Dispose();

                if (doImport)
                {
                    // Display progress dialog
                    ProgressForm progressForm = new ProgressForm(importer);
                    // The progress range is set from the importer's big-step count before the form
                    // is shown.
                    progressForm.InitProgress(importer.NumberOfBigSteps);
                    DialogResult res = progressForm.ShowDialog();
                    // Abort means the run failed, and the exception is taken from
                    // progressForm.Error.
                    if (res == DialogResult.Abort)
                    {
                        if (progressForm.Error is NoOptimizationsFoundException)
                        {
                            MessageBox.Show("The optimization in the import file was not found in the current project!",
                                Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Calling Do again starts over with a new importer and dialog so the
                            // user can choose again, and each such retry is a nested call.
                            this.Do();
                        }
                        else if (progressForm.Error is NoSimulationsFoundException)
                        {
                            MessageBox.Show("The simulation in the import file was not found in the current project!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            this.Do();
                        }
                        else if (progressForm.Error is DataImportIncompleteException)
                        {
                            MessageBox.Show("Nothing to import!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            this.Do();
                        }
                        else
                        {
                            // This error dialog is shown modelessly, unlike the modal one in the
                            // catch block.
                            new ErrorDialog(progressForm.Error).Show();
                        }
                    }
                    else if (res == DialogResult.Cancel)
                    {
                        MessageBox.Show("Operation aborted by user.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        StringBuilder str = new StringBuilder("Habitat data import succeeded");

                        // With two missing species the text reads "Habitat data import succeeded,
                        // but ..." followed by one name per line; with none it ends in
                        // "succeeded!".
                        if (importer.SpeciesNotFound.Count > 0)
                        {
                            str.AppendLine(", but the following listed species were not found in the resultDb:");

                            foreach (string name in importer.SpeciesNotFound)
                            {
                                str.AppendLine(name);
                            }
                        }
                        else
                        {
                            str.Append("!");
                        }

                        MessageBox.Show(str.ToString(),
                                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    // The progress form is disposed only after every result message has been
                    // closed.
                    progressForm.Dispose();
                }
            }
            catch (Exception e)
            {
                // This catch also covers a failure of the project database lookup, which runs
                // before any dialog is shown.
                new ErrorDialog(e).ShowDialog();
                // Restarts the whole command after any exception if the user chooses to, so the
                // database lookup and dialog run again with a new importer.
                if (MessageBox.Show("Do you want to try again?", Application.ProductName,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    this.Do();
            }
        }
        #endregion
    }
}
