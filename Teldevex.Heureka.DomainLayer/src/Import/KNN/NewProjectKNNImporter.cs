/*
 * Runs a kNN stand-register import as a page of the new-project wizard. SetProject must be called
 * first: it stores the project and builds the file control from the forest database of the
 * project's analysis area, and Control, IsValid and Import all use that control. Import reads the
 * file through a KNNReader and KNNImporter. It shows an error dialog and returns false when the
 * summary has errors, warns about up to 20 rejected rows, and otherwise returns false only when
 * the import was cancelled.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;

namespace Teldevex.Heureka.DomainLayer.Import.KNN
{
    /// <summary>
    /// Offers the kNN import (one row a stand) as a page of the new-project wizard.
    /// </summary>
    public class NewProjectKNNImporter : IForestImporter
    {
        private StandRegisterFileControl _fileControl;
        private IProject _project;

        public Control Control
        {
            get { return _fileControl; }
        }

        public void SetProject(IProject project)
        {
            _project = project;
            // DBInfo is read at this moment, so a project without an analysis area gives the
            // control a null database.
            _fileControl = new StandRegisterFileControl(DBInfo);
        }

        public string Name
        {
            get { return "kNN"; }
        }

        public bool IsValid()
        {
            return _fileControl.ValidateInput();
        }

        public bool Import()
        {
            var reader = new KNNReader();
            var importer = new KNNImporter(DBInfo, reader);
            importer.Import(_fileControl.Path, _fileControl.Description, _fileControl.Note, displayMessageBox);
            // A null summary counts as no errors.
            if (importer.LastImportErrorSummary != null && importer.LastImportErrorSummary.HasErrors)
            {
                new ImporterErrorDialog(importer.LastImportErrorSummary).ShowDialog();
                return false;
            }
            if (reader.RejectedRows.Count > 0)
            {
                // Only the first 20 rejected rows are listed (35 rejected rows give 20 lines), and
                // the warning does not fail the import.
                MessageBox.Show(_fileControl, string.Join(Environment.NewLine, reader.RejectedRows.Take(20)), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return !importer.Cancelled;
        }

        private DialogResult displayMessageBox(MessageBoxArgs args)
        {
            // The importer may call back from another thread; Invoke reruns this method on the
            // control's thread and returns that result.
            if (_fileControl.InvokeRequired) return (DialogResult)_fileControl.Invoke(new Func<DialogResult>(() => displayMessageBox(args)));
            // The default button is passed only when one is set.
            if (args.DefaultButton != null) return MessageBox.Show(_fileControl, args.Text, args.Title, args.Buttons, args.Icon, args.DefaultButton.Value);
            return MessageBox.Show(_fileControl, args.Text, args.Title, args.Buttons, args.Icon);
        }

        private DBInfo DBInfo
        {
            get
            {
                // This is evaluated on every access and is null when the project has no analysis
                // area.
                var analysisArea = _project.GetItem<AnalysisArea>();
                return analysisArea != null ? analysisArea.ForestDb : null;
            }
        }
    }
}
