/*
 * Lets the user choose a document type and an existing output folder for exporting reports. The
 * folder is kept in a shared configuration store under "Location": the constructor loads it into
 * the read-only text box, and the browse button updates both. OK closes the dialog only when the
 * box is non-empty and names an existing directory. Callers read Path and DocumentType after the
 * dialog returns OK.
 */
using System;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{
    public partial class ExportDialog : Form
    {
        /// <summary>
        /// Static, so every dialog instance shares one store, fetched once when the class is first
        /// used.
        /// </summary>
        private static ConfigurationStore _store = getStore();

        private static ConfigurationStore getStore()
        {
            return Configuration.Instance.GetStore(
                "ExportSystemDefinedReportsLocation");
        }

        public ExportDialog()
        {
            InitializeComponent();
            
            // The empty default gives an empty box on first use, and a saved folder is shown even
            // if it no longer exists; the OK check catches that.
            _locationTextBox.Text = _store.GetObject("Location", "").ToString();

            bindDocTypes();
        }

        /// <summary>
        /// Binds every enum value except None, in Enum.GetValues order, so None can never be
        /// chosen.
        /// </summary>
        private void bindDocTypes()
        {
            List<ReportDocumentType> tmp = new List<ReportDocumentType>();

            foreach (var item in Enum.GetValues(typeof (ReportDocumentType)))
            {
                if((ReportDocumentType)item != ReportDocumentType.None)
                {
                    tmp.Add((ReportDocumentType)item);
                }
            }
            _documentTypeComboBox.DataSource = tmp;
        }

        public string Path
        {
            get { return _locationTextBox.Text; }
        }

        public ReportDocumentType DocumentType
        {
            get { return (ReportDocumentType)_documentTypeComboBox.SelectedItem; }
        }


        private void browseLocationButton_Click(object sender, EventArgs e)
        {
            string savedPath = _store.GetObject("Location", "").ToString();

            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            folderDialog.RootFolder = Environment.SpecialFolder.MyComputer;

            // Only a non-empty saved path that still exists is preselected; otherwise the browser
            // starts at My Computer.
            if (savedPath.Length > 0 && new DirectoryInfo(savedPath).Exists)
            {
                folderDialog.SelectedPath = savedPath;
            }

            DialogResult result = folderDialog.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                _locationTextBox.Text = folderDialog.SelectedPath;
                toolTip1.SetToolTip(_locationTextBox, _locationTextBox.Text);
                _store.SetObject("Location", _locationTextBox.Text);
            }
            folderDialog.Dispose();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            if (_locationTextBox.Text.Length == 0)
            {
                MessageBox.Show("Location where to save reports is not specified.",
                                Application.ProductName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }
            if (!new DirectoryInfo(_locationTextBox.Text).Exists)
            {
                MessageBox.Show("Location where to save reports does not exist. Choose another folder.",
                                Application.ProductName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return;
            }
            this.DialogResult = DialogResult.OK;
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
