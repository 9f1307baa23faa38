/*
 * Lets the user pick a text file and one area of the active project's analysis area, then runs
 * TreatmentProposalImporter on that file for the chosen area's GUID against the analysis area's
 * forest database. The constructor finds the analysis area and fills the area list, and the OK
 * handler checks the inputs, imports, and warns about stands the area has no treatment unit for.
 * The dialog closes with OK only after an import that was not cancelled; errors are shown and keep
 * it open.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.Properties;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    /// <summary>
    /// Imports the treatment proposals of a file for the treatment units under an area of the
    /// active analysis area (TreatmentProposalImporter).
    /// </summary>
    public class TreatmentProposalDialog : HeurekaForm
    {
        private readonly AnalysisArea _analysisArea;

        private Label _pathLabel;
        private TextBox _pathTextBox;
        private Button _browseButton;
        private Label _areaLabel;
        private ComboBox _areaComboBox;
        private Button _okButton;
        private Button _cancelButton;

        /// <summary>
        /// Throws when the active project has no analysis area with a forest database.
        /// </summary>
        public TreatmentProposalDialog()
        {
            InitializeComponent();

            // With no active project the ?. gives null, which the check below turns into the
            // configuration exception.
            _analysisArea = Service<IProjectService>.Get().ActiveProject?.GetItem<AnalysisArea>();
            if (_analysisArea == null || _analysisArea.ForestDb == null)
            {
                throw new HeurekaConfigurationErrorException("Forest database not set");
            }
            foreach (Area area in _analysisArea.Areas)
            {
                _areaComboBox.Items.Add(area);
            }
            // The combo box shows each Area's Description property, while SelectedItem stays the
            // Area itself so that its AreaGuid can be read on OK.
            _areaComboBox.DisplayMember = "Description";
            if (_areaComboBox.Items.Count > 0)
            {
                _areaComboBox.SelectedIndex = 0;
            }
        }

        private void TreatmentProposalDialog_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resources.TreatmentProposalDialog_HelpButtonClicked);
        }

        private void _browseButton_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog { Filter = "Text files (*.txt;*.csv)|*.txt;*.csv|All files (*.*)|*.*" })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    _pathTextBox.Text = dlg.FileName;
                }
            }
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // A missing file or an unselected area makes OK do nothing, with no message, and the
            // dialog stays open.
            if (!System.IO.File.Exists(_pathTextBox.Text) || _areaComboBox.SelectedItem == null)
            {
                return;
            }
            try
            {
                var importer = new TreatmentProposalImporter(_pathTextBox.Text, ((Area)_areaComboBox.SelectedItem).AreaGuid,
                    _analysisArea.ForestDb, DateTime.Now, Environment.UserName);
                string[] notFound = importer.Import();
                // A cancelled import returns without setting DialogResult, so the dialog stays
                // open for another try.
                if (importer.Cancelled)
                {
                    return;
                }
                if (notFound != null && notFound.Length > 0)
                {
                    // The message counts every stand that was not found but names at most 20. For
                    // example, 35 unmatched stands give "35 stands ..." followed by the first 20
                    // ids.
                    MessageBox.Show(this, string.Format("{0} stands have no treatment unit in the area: {1}", notFound.Length,
                        string.Join(", ", notFound.Take(20))), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // An importer error is shown here without closing the dialog, so the user can
                // change the file or area and try again.
                new ErrorDialog(ex, true).ShowDialog(this);
            }
        }

        private void InitializeComponent()
        {
            this._pathLabel = new System.Windows.Forms.Label();
            this._pathTextBox = new System.Windows.Forms.TextBox();
            this._browseButton = new System.Windows.Forms.Button();
            this._areaLabel = new System.Windows.Forms.Label();
            this._areaComboBox = new System.Windows.Forms.ComboBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _pathLabel
            // 
            this._pathLabel.AutoSize = true;
            this._pathLabel.Location = new System.Drawing.Point(12, 15);
            this._pathLabel.Name = "_pathLabel";
            this._pathLabel.Text = "Treatment proposal file:";
            // 
            // _pathTextBox
            // 
            this._pathTextBox.Location = new System.Drawing.Point(140, 12);
            this._pathTextBox.Name = "_pathTextBox";
            this._pathTextBox.Size = new System.Drawing.Size(250, 20);
            // 
            // _browseButton
            // 
            this._browseButton.Location = new System.Drawing.Point(396, 10);
            this._browseButton.Name = "_browseButton";
            this._browseButton.Size = new System.Drawing.Size(30, 23);
            this._browseButton.Text = "...";
            this._browseButton.UseVisualStyleBackColor = true;
            this._browseButton.Click += new System.EventHandler(this._browseButton_Click);
            // 
            // _areaLabel
            // 
            this._areaLabel.AutoSize = true;
            this._areaLabel.Location = new System.Drawing.Point(12, 45);
            this._areaLabel.Name = "_areaLabel";
            this._areaLabel.Text = "Area:";
            // 
            // _areaComboBox
            // 
            this._areaComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._areaComboBox.Location = new System.Drawing.Point(140, 42);
            this._areaComboBox.Name = "_areaComboBox";
            this._areaComboBox.Size = new System.Drawing.Size(286, 21);
            // 
            // _okButton
            // 
            this._okButton.Location = new System.Drawing.Point(270, 80);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(75, 23);
            this._okButton.Text = "OK";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(351, 80);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 23);
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // TreatmentProposalDialog
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(438, 115);
            this.Controls.Add(this._pathLabel);
            this.Controls.Add(this._pathTextBox);
            this.Controls.Add(this._browseButton);
            this.Controls.Add(this._areaLabel);
            this.Controls.Add(this._areaComboBox);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TreatmentProposalDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Import treatment proposals";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.TreatmentProposalDialog_HelpButtonClicked);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
