/*
 * Imports a kNN file into the forest database of the active project, which the constructor looks
 * up once. OK validates the file control, gets a reader from the overridable CreateReader and runs
 * KNNImporter. The dialog closes with OK only after a successful import, whose message lists up to
 * 20 rejected rows. An error summary, a cancellation or a negative id keep the dialog open, and
 * exceptions are shown in an ErrorDialog.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.UI;

namespace Teldevex.Heureka.DomainLayer.Import.KNN.UI
{
    /// <summary>
    /// Imports a kNN file with one row a stand (KNNReader) into the active project's forest database
    /// as a stand register.
    /// </summary>
    public class ImportKNNDialog : HeurekaForm
    {
        protected readonly DBInfo _dbInfo;

        protected StandRegisterFileControl _fileControl;
        protected Button _okButton;
        protected Button _cancelButton;

        /// <summary>
        /// Throws when the active project has no analysis area with a forest database.
        /// </summary>
        public ImportKNNDialog()
        {
            var area = Service<IProjectService>.Get().ActiveProject.GetItem<AnalysisArea>();
            if (area == null || area.ForestDb == null)
            {
                throw new HeurekaConfigurationErrorException("Forest database not set");
            }
            _dbInfo = area.ForestDb;

            // This must follow the assignment of _dbInfo, because the file control is built with
            // it.
            InitializeComponent();
        }

        /// <summary>
        /// Subclasses override this to configure the reader. It is called once per OK click, so
        /// each import's RejectedRows belong to that run.
        /// </summary>
        protected virtual KNNReader CreateReader()
        {
            return new KNNReader();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            if (!_fileControl.ValidateInput())
            {
                // Invalid input keeps the dialog open without importing.
                return;
            }

            try
            {
                var reader = CreateReader();
                var importer = new KNNImporter(_dbInfo, reader);
                int id = importer.Import(_fileControl.Path, _fileControl.Description, _fileControl.Note, displayMessageBox);
                if (importer.LastImportErrorSummary != null && importer.LastImportErrorSummary.HasErrors)
                {
                    new ImporterErrorDialog(importer.LastImportErrorSummary).ShowDialog(this);
                    return;
                }
                // A negative id is treated like a cancellation, and the dialog stays open.
                if (importer.Cancelled || id < 0)
                {
                    return;
                }

                string message = "The kNN data was imported as a stand register.";
                if (reader.RejectedRows.Count > 0)
                {
                    // Rejected rows follow a blank line. For example, 3 rejected rows add three
                    // lines after the success text.
                    message += Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, reader.RejectedRows.Take(20));
                }
                MessageBox.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Setting DialogResult closes the modal dialog, and this is reached only on
                // success.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Any exception from reading or importing is shown here, and the dialog stays
                // open.
                new ErrorDialog(ex, true).ShowDialog(this);
            }
        }

        private DialogResult displayMessageBox(MessageBoxArgs args)
        {
            if (InvokeRequired) return (DialogResult)Invoke(new Func<DialogResult>(() => displayMessageBox(args)));
            if (args.DefaultButton != null) return MessageBox.Show(this, args.Text, args.Title, args.Buttons, args.Icon, args.DefaultButton.Value);
            return MessageBox.Show(this, args.Text, args.Title, args.Buttons, args.Icon);
        }

        /// <summary>
        /// The cancel button closes the dialog with Cancel, and the Enter key triggers OK.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportKNNDialog));
            this._fileControl = new Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.StandRegisterFileControl(this._dbInfo);
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _fileControl
            // 
            resources.ApplyResources(this._fileControl, "_fileControl");
            this._fileControl.Name = "_fileControl";
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // ImportKNNDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._fileControl);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportKNNDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
