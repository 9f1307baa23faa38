/*
 * Imports retention patch links from a chosen text or CSV file into the active project's forest
 * database and reports the result. Browsing remembers a path in a configuration store shared by
 * all instances, and the import button is enabled only while the box names an existing file.
 * Importing runs the importer under a progress form, then shows any captured failure in an error
 * dialog or a summary message, and closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Properties;


namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    public class RetentionPatchLinkageImporterDialog : HeurekaForm
    {
        /// <summary>
        /// The same constant names both the configuration store and the key inside it that holds
        /// the remembered path.
        /// </summary>
        private const string StoreName = "ImportRetentionPatch";

      
        private const string Filter = "Text files (*.txt; *.csv)| *.txt; *.csv";
        /// <summary>
        /// Fetched once when the type is first used, so every instance of the dialog reads and
        /// writes this one store.
        /// </summary>
        private static readonly ConfigurationStore _store = getStore();
        private IContainer components;
        private Button _importButton;
        private Button _cancelButton;
        private TextBox _pathTextBox;
        private Label label1;
        private Button _browseButton;


        public RetentionPatchLinkageImporterDialog()
        {
            InitializeComponent();
        }

        private static ConfigurationStore getStore()
        {
            return
            Configuration.Instance.GetStore(StoreName);
        }

        private void _browseButton_Click(object sender, EventArgs e)
        {
            var storedPath = _store.GetObject<string>(StoreName, "").ToString();
            if (storedPath.Length > 0 && File.Exists(storedPath))
                storedPath = Path.GetDirectoryName(storedPath) ?? storedPath;
            var openDialog = new OpenFileDialog { Filter = Filter };
            // The stored value is used as the starting folder only when it is non-empty and exists
            // as a directory; otherwise the file dialog picks its own start.
            if (storedPath.Length > 0 && (new DirectoryInfo(storedPath)).Exists)
                openDialog.InitialDirectory = storedPath;

            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                _pathTextBox.Text = openDialog.FileName;
                _store.SetObject(StoreName, Path.GetFullPath(openDialog.FileName));
            }
        }
        private void pathTextBoxTextChanged(object sender, EventArgs e)
        {
            // Runs on every text change, so a path typed by hand enables import only once it names
            // an existing file; an empty box keeps the button disabled.
            _importButton.Enabled = _pathTextBox.Text.Length > 0 && File.Exists(_pathTextBox.Text);
        }
        private void importButtonClick(object sender, EventArgs e)
        {
            var analysisArea = (AnalysisArea)Service<IProjectService>.Get().ActiveProject.GetItem(typeof(AnalysisArea));
            try
            {
                var importer = new RetentionPatchLinkageImporter(_pathTextBox.Text, analysisArea.ForestDb);
                var progress = new ProgressForm(importer);
                var result = progress.ShowDialog();
                progress.Dispose();
                // A failure captured by the importer during the progress run is raised here so the
                // catch block shows it, even when the progress form returned OK.
                if (importer.ImportException != null)
                    throw importer.ImportException;
                if (result == DialogResult.OK)
                {
                    // True when the importer reported at least one error; it selects both the
                    // warning icon and the error text.
                    var successfull = importer.ErrorList.Count > 0;
                    var icon = successfull ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
                    // Only the first 20 errors are listed: with 25 errors, errors 1 to 20 are
                    // joined with line breaks and "(more)" is appended; with exactly 20 nothing is
                    // appended.
                    var text = successfull ? 
                               string.Format(Resources.RetentionPatchLinkageImporterDialog_msg_RetetionPatchLinkageError,
                                             importer.ErrorList.Count,
                                             importer.NumberOfLinks,
                                             String.Join("\r\n", importer.ErrorList.Take(20)),
                                             importer.ErrorList.Count > 20 ? "\r\n(more)" : string.Empty) : 
                               string.Format(Resources.RetentionPatchLinkageImporterDialog_msg_RetentionPatchLinkageSuccess,
                                             importer.NumberOfLinks);
                    MessageBox.Show(text, Resources.RetentionPatchLinkageImporterDialog_msgBoxTitle_ImportDone, MessageBoxButtons.OK, icon);
                    DialogResult = DialogResult.OK;
                }
                // Also reached when the progress form returns anything other than OK, and then the
                // dialog closes without an OK result.
                Close();
            }
            catch (Exception ex)
            {
                (new ErrorDialog(ex, true)).ShowDialog();
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RetentionPatchLinkageImporterDialog));
            this._importButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._pathTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this._browseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _importButton
            // 
            resources.ApplyResources(this._importButton, "_importButton");
            this._importButton.Name = "_importButton";
            this._importButton.UseVisualStyleBackColor = true;
            this._importButton.Click += new System.EventHandler(this.importButtonClick);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _pathTextBox
            // 
            resources.ApplyResources(this._pathTextBox, "_pathTextBox");
            this._pathTextBox.BackColor = System.Drawing.SystemColors.Control;
            this._pathTextBox.Name = "_pathTextBox";
            this._pathTextBox.TextChanged += new System.EventHandler(this.pathTextBoxTextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _browseButton
            // 
            resources.ApplyResources(this._browseButton, "_browseButton");
            this._browseButton.Name = "_browseButton";
            this._browseButton.UseVisualStyleBackColor = true;
            this._browseButton.Click += new System.EventHandler(this._browseButton_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._importButton);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._pathTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._browseButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RetentionPatchLinkageImporterDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
