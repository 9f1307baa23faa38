/*
 * Lets the user pick a scenario file and enter a description, then imports the file into the
 * active project's forest database. The constructor fixes the target database from the project's
 * analysis area. OK runs inputIsValid before handing the path and description to ScenarioImporter.
 * A failed import shows an error dialog and leaves this dialog open, while a successful one sets
 * DialogResult to OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Docking;
using Crownwood.DotNetMagic.Forms;
using Crownwood.DotNetMagic.Menus;

using Teldevex.Heureka;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import.ClimateScenario.Properties;


namespace Teldevex.Heureka.DomainLayer.Import.ClimateScenario.UI
{
    public class ImportDialog : HeurekaForm
    {
        private DBInfo _dbInfo;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private Label label5;
        private TextBox _descriptionTextBox;
        private Button _selectFileButton;
        private Label _fileLabel;
        private TextBox _pathTextBox;


        /// <summary>
        /// Reads the read-only path box, which only the file picker fills.
        /// </summary>
        private string selectedFile
        {
            get
            {
                return _pathTextBox.Text.ToString();
            }
        }

        /// <summary>
        /// Throws HeurekaConfigurationErrorException when the active project has no analysis area,
        /// or its forest database is missing or has an unknown provider, so the dialog is never
        /// created without a target database.
        /// </summary>
        public ImportDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            AnalysisArea area = (AnalysisArea)Service<Teldevex.Heureka.BaseLayer.Projects.IProjectService>.Get().ActiveProject.GetItem(typeof(AnalysisArea));
            if (area == null || area.ForestDb == null || area.ForestDb.Provider == BaseLayer.Database.Common.DbProvider.Unknown)
            {
                throw new HeurekaConfigurationErrorException(MultiLang.ml.ml_string(9,"Forest database not set"));
            }
            _dbInfo = area.ForestDb;

        }

        /// <summary>
        /// Checks in order and stops at the first failure with a warning: the path is set, the file
        /// exists, the trimmed description is non-empty, it has at most 50 characters, and no
        /// scenario already uses it. Only the last check opens a database connection.
        /// </summary>
        private bool inputIsValid()
        {
            if (selectedFile.Length == 0)
            {
                MessageBox.Show(MultiLang.ml.ml_string(10, "Path must be set"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (!File.Exists(selectedFile))
            {
                MessageBox.Show(MultiLang.ml.ml_string(11, "Selected file can not be found.\n\rCheck path and try again."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (_descriptionTextBox.Text.Trim().Length == 0)
            {
                MessageBox.Show(MultiLang.ml.ml_string(12, "Description may not be empty."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (_descriptionTextBox.Text.Trim().Length > 50)
            {
                MessageBox.Show(MultiLang.ml.ml_string(13, "Description is too long. Maxlength is 50 characters."), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();
                // Single quotes are doubled so that a description such as it's stays a single SQL
                // string literal.
                object result = db.BuildCommand(String.Format("SELECT 1 FROM Scenario WHERE Description = '{0}'", _descriptionTextBox.Text.Trim().Replace("'", "''"))).ExecuteScalar();
                db.Close();

                // ExecuteScalar returns null when no row matches (SQLite returns the literal as
                // Int64, SQL Server as Int32).
                if (result != null)
                {
                    MessageBox.Show("Scenario with this name already exists.\r\n\r\nSpecify another name and try again.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            return true;
        }




        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Through AcceptButton and CancelButton, Enter runs the OK handler and Escape the cancel
        /// button.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportDialog));
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.label5 = new System.Windows.Forms.Label();
            this._descriptionTextBox = new System.Windows.Forms.TextBox();
            this._selectFileButton = new System.Windows.Forms.Button();
            this._fileLabel = new System.Windows.Forms.Label();
            this._pathTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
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
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // openFileDialog1
            // 
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // _descriptionTextBox
            // 
            resources.ApplyResources(this._descriptionTextBox, "_descriptionTextBox");
            this._descriptionTextBox.Name = "_descriptionTextBox";
            // 
            // _selectFileButton
            // 
            resources.ApplyResources(this._selectFileButton, "_selectFileButton");
            this._selectFileButton.Name = "_selectFileButton";
            this._selectFileButton.UseVisualStyleBackColor = true;
            this._selectFileButton.Click += new System.EventHandler(this._selectFileButton_Click);
            // 
            // _fileLabel
            // 
            resources.ApplyResources(this._fileLabel, "_fileLabel");
            this._fileLabel.Name = "_fileLabel";
            // 
            // _pathTextBox
            // 
            resources.ApplyResources(this._pathTextBox, "_pathTextBox");
            this._pathTextBox.Name = "_pathTextBox";
            this._pathTextBox.ReadOnly = true;
            // 
            // ImportDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._descriptionTextBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this._selectFileButton);
            this.Controls.Add(this._fileLabel);
            this.Controls.Add(this._pathTextBox);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.ImportDialog_HelpButtonClicked);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private void ImportDialog_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resource.ImportDialog_importClimateHelpPage);
        }

        private void _okButton_Click(object sender, System.EventArgs e)
        {
            if (!inputIsValid())
            {
                return;
            }

            try
            {
                this.Cursor = Cursors.WaitCursor;

                ScenarioImporter importer = new ScenarioImporter();
                // Passes the same trimmed description that inputIsValid checked for length and
                // uniqueness.
                importer.Import(selectedFile, _dbInfo, _descriptionTextBox.Text.Trim());

                this.Cursor = Cursors.Default;
                MessageBox.Show(MultiLang.ml.ml_string(15, "Import of scenario succeeded"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                // Setting DialogResult closes the dialog when it is shown modally.
                this.DialogResult = DialogResult.OK;
            }

            catch (Exception ex)
            {
                // Every exception, including configuration and parse errors, is shown here instead
                // of propagating, and the dialog stays open.
                new ErrorDialog(ex, true).ShowDialog();
            }

            finally
            {
                // Restores the cursor even when the import throws.
                this.Cursor = Cursors.Default;
            }
        }

        private void _cancelButton_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void _selectFileButton_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                _pathTextBox.Text = openFileDialog1.FileName;
            }
        }
    }
}
