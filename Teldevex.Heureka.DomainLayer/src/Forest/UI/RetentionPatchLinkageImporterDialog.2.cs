/*
 * Lets the user pick a text or CSV file of retention patch linkages and imports it into the forest
 * database of the active project's analysis area. The browse handler saves the last chosen full
 * path in a shared configuration store and reopens the file dialog in that file's folder. The
 * import button is enabled only while the text box names an existing file. Clicking it runs the
 * importer under a progress form, rethrows any exception the importer recorded, and reports link
 * and error counts before closing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Forms;
using DotSpatial.Data;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest.Algorithms.Importers;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    public class RetentionPatchLinkageImporterDialog : HeurekaForm
    {
        #region Constants

        private const string StoreName = "ImportRetentionPatch";
        private const string Filter = "Text files (*.txt; *.csv)| *.txt; *.csv";

        #endregion

        #region Variables

        private System.ComponentModel.IContainer components;
        private Button _importButton;
        private Button _cancelButton;
        private TextBox _pathTextBox;
        private Label label1;
        private Button _browseButton;
        /// <summary>
        /// Static, so it is fetched once for the type and shared by every instance. StoreName names
        /// the store and is also the key under which the last path is saved.
        /// </summary>
        private static readonly ConfigurationStore _store = getStore();
        #endregion 

        #region functions

        /// <summary>
        /// Creates a new RetentionPatchLinkageImporterDialog
        /// </summary>
        public RetentionPatchLinkageImporterDialog()
        {
            InitializeComponent();
        }

        private static ConfigurationStore getStore()
        {
            return Configuration.Instance.GetStore(StoreName);
        }

        #endregion

        #region control events

        private void _browseButton_Click(object sender, EventArgs e)
        {
            // The saved value is a full file path. When that file still exists, it is reduced to
            // its folder. With nothing saved, the empty default leaves the initial directory
            // unset.
            string folder = _store.GetObject(StoreName, "").ToString();
            if (File.Exists(folder))
                folder = Path.GetDirectoryName(folder);
            var openFileDialog = new OpenFileDialog() { Filter = Filter };

            // Only a non-empty folder that still exists is used. Otherwise the dialog opens at its
            // default location.
            if (folder.Length > 0 && new DirectoryInfo(folder).Exists)
                openFileDialog.InitialDirectory = folder;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                _pathTextBox.Text = openFileDialog.FileName;
                // The full path is saved so the next browse can reduce it to a folder through the
                // File.Exists check above.
                _store.SetObject(StoreName, Path.GetFullPath(openFileDialog.FileName));
            }
      }

        private void pathTextBoxTextChanged(object sender, EventArgs e)
        {
            // Also fires when the browse handler fills the text box, so a picked file enables
            // import at once.
            _importButton.Enabled = _pathTextBox.Text.Length > 0 && File.Exists(_pathTextBox.Text);
      }

        private void importButtonClick(object sender, EventArgs e)
        {
            // The cast assumes the active project holds an AnalysisArea. Its ForestDb is the
            // import target.
            var area = (AnalysisArea)Service<IProjectService>.Get().ActiveProject.GetItem(typeof(AnalysisArea));            
            
            try
            {
                RetentionPatchLinkageImporter importer = new RetentionPatchLinkageImporter(_pathTextBox.Text,area.ForestDb);
                System.Windows.Forms.DialogResult dialogResult;
                using (var form = new ProgressForm(importer))
                    dialogResult = form.ShowDialog();

                // Failures during the progress run are stored on the importer rather than thrown.
                // Rethrowing sends them to the catch below, which keeps this dialog open.
                if (importer.ImportException != null)
                    throw importer.ImportException;

                if (dialogResult == DialogResult.OK)
                {
                    // Per-row errors do not stop the import. With 35 errors, the first 20 are
                    // joined by line breaks and "(more)" is appended.
                    var error = importer.ErrorList.Count > 0; 
                    MessageBoxIcon icon = error ? MessageBoxIcon.Warning : MessageBoxIcon.Information;

                    MessageBox.Show(error ?
                            string.Format(Properties.Resources.RetentionPatchLinkageImporterDialog_msg_RetetionPatchLinkageError, importer.ErrorList.Count, importer.NumberOfLinks,
                                string.Join("\r\n", importer.ErrorList.Take(20)),
                                importer.ErrorList.Count > 20 ? "\r\n(more)" : string.Empty) :
                            string.Format(Properties.Resources.RetentionPatchLinkageImporterDialog_msg_RetentionPatchLinkageSuccess, importer.NumberOfLinks),
                        Properties.Resources.RetentionPatchLinkageImporterDialog_msgBoxTitle_ImportDone, MessageBoxButtons.OK, 
                        icon);
                    // OK is set only when the progress form finished with OK. Otherwise Close
                    // below gives the caller a non-OK result.
                    DialogResult = DialogResult.OK;
                }

                Close();
            }

            catch (Exception ex)
            {
                // The second argument is passed as true. The dialog stays open so the user can
                // choose another file.
                new ErrorDialog(ex, true).ShowDialog();
            }
        }
        #endregion

        #region WinForms Code

        /// <summary>
        /// Releases resources used by the form.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Container components are released only on an explicit dispose, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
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
            // RetentionPatchLinkageImporterDialog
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
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
