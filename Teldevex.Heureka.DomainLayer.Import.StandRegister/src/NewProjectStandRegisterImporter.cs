/*
 * Implements IForestImporter to import a stand register file into the forest database of the
 * project's AnalysisArea. SetProject must run first: it stores the project and builds the file
 * control against that database, and Control, IsValid and Import all use that control. Import runs
 * StandRegisterImporter with the control's path, description and note, shows any errors in a
 * dialog, and otherwise offers to open SimulateTreeDialog to simulate trees with a Weibull
 * distribution. Message boxes the importer asks for are shown on the control's UI thread.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.Properties;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
    public class NewProjectStandRegisterImporter : IForestImporter
    {
        private StandRegisterFileControl _fileControl;
        private IProject _project;
        
        public System.Windows.Forms.Control Control
        {
            get
            {
                return _fileControl;
            }
        }
        
        public void SetProject(IProject project)
        {
            this._project = project;
            // DBInfo reads _project, so the project has to be stored before this line; the control
            // gets null when the project has no AnalysisArea.
            this._fileControl = new StandRegisterFileControl(this.DBInfo);
        }
        
        public string Name
        {
            get
            {
                return Resources.NewProjectStandRegisterImporter_Name;
            }
        }
        
        public bool IsValid()
        {
            return this._fileControl.ValidateInput();
        }
        
        public bool Import()
        {
            var importer = new StandRegisterImporter(this._fileControl.Path, this.DBInfo, DateTime.Now, System.Environment.UserName);
            importer.DisplayMessageBoxDelegate = this.displayMessageBox;
            
            // The returned id identifies the imported register and is handed to SimulateTreeDialog
            // below.
            int id = importer.Import(this._fileControl.Description, this._fileControl.Note, StandRegisterUsage.TreeSimulation);

            // With errors the dialog is shown and false is returned, so the simulation question is
            // never asked.
            if (importer.LastImportErrorSummary != null && importer.LastImportErrorSummary.HasErrors)
            {
                new ImporterErrorDialog(importer.LastImportErrorSummary).ShowDialog();
                return false;
            }

            // The question is only asked when the import was not cancelled, since the &&
            // short-circuits.
            if (!importer.Cancelled && MessageBox.Show("Would you like to simulate trees and related plots for the imported stand register using a Weibull distribution?", Application.ProductName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                var dlg = new SimulateTreeDialog(id, this._project, false);
                // After the question is answered Yes, the result depends only on whether the
                // simulation dialog ends with OK.
                return dlg.ShowDialog() == DialogResult.OK;
            }

            return !importer.Cancelled;
        }

        private DialogResult displayMessageBox(MessageBoxArgs args)
        {
            // Called from a worker thread, the method re-invokes itself synchronously on the
            // control's thread and returns that result.
            if (this._fileControl.InvokeRequired) return (DialogResult) this._fileControl.Invoke(new Func<DialogResult>(() => displayMessageBox(args)));
            // The default button is only passed when one is set.
            if (args.DefaultButton != null) return MessageBox.Show(this._fileControl, args.Text, args.Title, args.Buttons, args.Icon, args.DefaultButton.Value);
            else return MessageBox.Show(this._fileControl, args.Text, args.Title, args.Buttons, args.Icon);
        }

        private DBInfo DBInfo
        {
            get
            {
                // Null when the project holds no AnalysisArea, which makes DBInfo null.
                var areaFile = this._project.GetItem<AnalysisArea>();
                return areaFile != null ? areaFile.ForestDb : null;
            }
        }
    }
}
