/*
 * A fixed-size dialog that shows the stand file, the shape file and the key field, takes a
 * description and a note, and passes them to StandStandRegisterAndMapImporter for the active
 * project's analysis area. The constructor refuses to open without a forest database. The import
 * click reads that database again from the stored project. Success shows a message and closes with
 * OK; a false result leaves the dialog open, and an exception goes to an ErrorDialog.
 */
using System;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.Properties;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister.UI
{
    /// <summary>
    /// Imports a stand register file and the shapes of its stands into the active project's forest
    /// database (StandStandRegisterAndMapImporter); the user names the register.
    /// </summary>
    public class ImportStandRegisterAndMapDialog : HeurekaForm
    {
        private readonly IProject _project;
        private readonly string _standFileName, _shapeFileName, _keyField;

        private Label _filesLabel;
        private Label _descriptionLabel;
        private TextBox _descriptionTextBox;
        private Label _noteLabel;
        private TextBox _noteTextBox;
        private Button _importBtn;
        private Button _cancelButton;

        /// <summary>
        /// Throws when the active project has no analysis area with a forest database.
        /// </summary>
        public ImportStandRegisterAndMapDialog(string standFileName, string shapeFileName, string keyField)
        {
            // Must run first because the following lines write into controls it creates; the form
            // is therefore built even when the check below throws.
            InitializeComponent();

            _project = Service<IProjectService>.Get().ActiveProject;
            var area = _project?.GetItem<AnalysisArea>();
            if (area == null || area.ForestDb == null)
            {
                throw new HeurekaConfigurationErrorException("Forest database not set");
            }
            _standFileName = standFileName;
            _shapeFileName = shapeFileName;
            _keyField = keyField;
            // For keyField "ID" this shows "a.csv", a line break, then "a.shp (ID)"; AutoEllipsis
            // cuts text that overflows the 414x30 label.
            _filesLabel.Text = string.Format("{0}{1}{2} ({3})", standFileName, Environment.NewLine, shapeFileName, keyField);
            // Proposes a description from the stand file name: "C:\data\north.csv" gives "north".
            _descriptionTextBox.Text = System.IO.Path.GetFileNameWithoutExtension(standFileName);
        }

        private void _importBtn_Click(object sender, EventArgs e)
        {
            // An empty or whitespace-only description makes the click do nothing, with no message.
            if (string.IsNullOrWhiteSpace(_descriptionTextBox.Text))
            {
                return;
            }
            try
            {
                // The description text goes into both of the last two arguments; ParentControl is
                // set to this form.
                var importer = new StandStandRegisterAndMapImporter(_project, _project.GetItem<AnalysisArea>().ForestDb, _standFileName, _shapeFileName,
                    _keyField, _noteTextBox.Text, _descriptionTextBox.Text, _descriptionTextBox.Text) { ParentControl = this };
                // A false result returns without a message and keeps the dialog open.
                if (!importer.Import())
                {
                    return;
                }
                MessageBox.Show(this, Resources.ImportStandRegisterAndMapDialog__importBtn_Click_Import_completed, Resources.Import_Completed_Msg_Caption,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog(this);
            }
        }

        private void InitializeComponent()
        {
            this._filesLabel = new System.Windows.Forms.Label();
            this._descriptionLabel = new System.Windows.Forms.Label();
            this._descriptionTextBox = new System.Windows.Forms.TextBox();
            this._noteLabel = new System.Windows.Forms.Label();
            this._noteTextBox = new System.Windows.Forms.TextBox();
            this._importBtn = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _filesLabel
            // 
            this._filesLabel.AutoEllipsis = true;
            this._filesLabel.Location = new System.Drawing.Point(12, 9);
            this._filesLabel.Name = "_filesLabel";
            this._filesLabel.Size = new System.Drawing.Size(414, 30);
            // 
            // _descriptionLabel
            // 
            this._descriptionLabel.AutoSize = true;
            this._descriptionLabel.Location = new System.Drawing.Point(12, 50);
            this._descriptionLabel.Name = "_descriptionLabel";
            this._descriptionLabel.Text = "Description:";
            // 
            // _descriptionTextBox
            // 
            this._descriptionTextBox.Location = new System.Drawing.Point(100, 47);
            this._descriptionTextBox.MaxLength = 50;
            this._descriptionTextBox.Name = "_descriptionTextBox";
            this._descriptionTextBox.Size = new System.Drawing.Size(326, 20);
            // 
            // _noteLabel
            // 
            this._noteLabel.AutoSize = true;
            this._noteLabel.Location = new System.Drawing.Point(12, 76);
            this._noteLabel.Name = "_noteLabel";
            this._noteLabel.Text = "Note:";
            // 
            // _noteTextBox
            // 
            this._noteTextBox.Location = new System.Drawing.Point(100, 73);
            this._noteTextBox.Name = "_noteTextBox";
            this._noteTextBox.Size = new System.Drawing.Size(326, 20);
            // 
            // _importBtn
            // 
            this._importBtn.Location = new System.Drawing.Point(270, 108);
            this._importBtn.Name = "_importBtn";
            this._importBtn.Size = new System.Drawing.Size(75, 23);
            this._importBtn.Text = "Import";
            this._importBtn.UseVisualStyleBackColor = true;
            this._importBtn.Click += new System.EventHandler(this._importBtn_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(351, 108);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 23);
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // ImportStandRegisterAndMapDialog
            // 
            this.AcceptButton = this._importBtn;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(438, 143);
            this.Controls.Add(this._filesLabel);
            this.Controls.Add(this._descriptionLabel);
            this.Controls.Add(this._descriptionTextBox);
            this.Controls.Add(this._noteLabel);
            this.Controls.Add(this._noteTextBox);
            this.Controls.Add(this._importBtn);
            this.Controls.Add(this._cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportStandRegisterAndMapDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Import stand register and map";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
