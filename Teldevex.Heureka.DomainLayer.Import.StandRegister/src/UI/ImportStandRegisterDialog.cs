/*
 * A dialog that lets the user pick a stand register file with a description and a note through
 * StandRegisterFileControl, then runs StandRegisterImporter on it against the forest database of
 * the active project's analysis area. The constructor reads the forest database before
 * InitializeComponent because the file control is built with it. On OK the importer runs with the
 * current time and user name, and it asks the user questions through displayMessageBox. Import
 * errors go to an ImporterErrorDialog and a cancel ends silently. On success the dialog lists any
 * file columns that were not read, then closes with OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.Properties;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    /// <summary>
    /// Imports a stand register file (delimited text or SS 637009 xml) into the active project's
    /// forest database through StandRegisterImporter.
    /// </summary>
    public class ImportStandRegisterDialog : HeurekaForm
    {
        /// <summary>
        /// Set before InitializeComponent runs; the file control's constructor receives it.
        /// </summary>
        private readonly DBInfo _dbInfo;

        private StandRegisterFileControl _fileControl;
        private Button _okButton;
        private Button _cancelButton;

        /// <summary>
        /// Throws when the active project has no analysis area with a forest database.
        /// </summary>
        public ImportStandRegisterDialog()
        {
            // Without an analysis area that holds a forest database, the dialog is never created.
            var area = Service<IProjectService>.Get().ActiveProject.GetItem<AnalysisArea>();
            if (area == null || area.ForestDb == null)
            {
                throw new HeurekaConfigurationErrorException("Forest database not set");
            }
            _dbInfo = area.ForestDb;

            // Must follow the assignment of _dbInfo; if it ran earlier, the file control would be
            // built with null.
            InitializeComponent();
        }

        private void ImportStandRegisterDialog_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resources.ImportStandRegisterDialog_HelpButtonClicked);
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // Invalid input returns without importing and leaves the dialog open.
            if (!_fileControl.ValidateInput())
            {
                return;
            }

            try
            {
                var importer = new StandRegisterImporter(_fileControl.Path, _dbInfo, DateTime.Now, Environment.UserName);
                importer.DisplayMessageBoxDelegate = displayMessageBox;
                // Imports under the description and note from the file control, with the usage
                // left as NotSet.
                importer.Import(_fileControl.Description, _fileControl.Note, StandRegisterUsage.NotSet);

                // Errors are checked before Cancelled, so an import that has errors shows the
                // error dialog and keeps this dialog open whether or not it was also cancelled.
                if (importer.LastImportErrorSummary != null && importer.LastImportErrorSummary.HasErrors)
                {
                    new ImporterErrorDialog(importer.LastImportErrorSummary).ShowDialog(this);
                    return;
                }
                // A cancelled import returns without a message and keeps the dialog open.
                if (importer.Cancelled)
                {
                    return;
                }

                string message = Resources.ImportStandRegisterDialog_Import_completed;
                // The file's columns that named no field of the register were not read.
                if (importer.UserDefinedNotIncluded != null && importer.UserDefinedNotIncluded.Any())
                {
                    // The names are appended after a blank line and separated by commas; for
                    // example, columns Owner and Age appear as "Owner, Age".
                    message += Environment.NewLine + Environment.NewLine + string.Join(", ", importer.UserDefinedNotIncluded);
                }
                MessageBox.Show(this, message, Resources.Import_Completed_Msg_Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog(this);
            }
        }

        /// <summary>
        /// Given to the importer as its message box callback; it returns the button the user
        /// pressed.
        /// </summary>
        private DialogResult displayMessageBox(MessageBoxArgs args)
        {
            // The importer asks from its worker thread.
            if (InvokeRequired) return (DialogResult)Invoke(new Func<DialogResult>(() => displayMessageBox(args)));
            // A default button is passed only when the importer sets one; otherwise MessageBox
            // uses its own default.
            if (args.DefaultButton != null) return MessageBox.Show(this, args.Text, args.Title, args.Buttons, args.Icon, args.DefaultButton.Value);
            return MessageBox.Show(this, args.Text, args.Title, args.Buttons, args.Icon);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportStandRegisterDialog));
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
            // ImportStandRegisterDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._fileControl);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportStandRegisterDialog";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.ImportStandRegisterDialog_HelpButtonClicked);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
