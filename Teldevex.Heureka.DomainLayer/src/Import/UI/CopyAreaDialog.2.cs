/*
 * Collects a name and a parent area from the user in a fixed-size dialog. The constructor fills
 * the area combo box from the Area table, keeping only rows whose ImportSource equals the
 * CopyOfDBExistingItems value, and then preselects the given parent. Callers read SelectedAreaGuid
 * and TreatmentUnitName after the dialog closes. The FormClosing handler refuses an OK close while
 * the name is blank.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.Import.UI
{
    public sealed class CopyAreaDialog : HeurekaForm
    {
        private readonly DBInfo _dbInfo;
        private IContainer components;
        private Button _okButton;
        private Button _cancelButton;
        private ComboBox _areaComboBox;
        private Label label1;
        private TextBox _nameTextBox;
        private Label label2;

        public CopyAreaDialog(DBInfo dbInfo, String nameText, Guid initialParent)
        {
            InitializeComponent();
            _dbInfo = dbInfo;
            _nameTextBox.Text = nameText;

            loadAreaNodeComboBox();
            // Runs after loading, so it overrides the first-row default chosen in
            // loadAreaNodeComboBox.
            _areaComboBox.SelectedValue = initialParent;
        }

        private void CopyAreaDialog_Load(object sender, EventArgs e)
        {
            // Load fires when the dialog is shown, after the constructor, so the caret starts in
            // the name box.
            _nameTextBox.Focus();
        }
        
        private void loadAreaNodeComboBox()
        {
            // The enum's integer value is written into the SQL text, so only areas with that
            // import source are offered.
            String selectQuery = String.Format("SELECT AreaGuid, Description FROM Area WHERE ImportSource = {0}", (int)ImportSource.CopyOfDBExistingItems);
            try
            {
                Cursor = Cursors.WaitCursor;
                loadComboBox(_areaComboBox, selectQuery, "Description", "AreaGuid");
                if (_areaComboBox.Items.Count > 0)
                {
                    _areaComboBox.SelectedIndex = 0;
                }
            }
            finally
            {
                // Restored in finally, so a failing query does not leave the wait cursor showing.
                Cursor = Cursors.Default;
            }
        }

        private void loadComboBox(ComboBox comboBox, String selectQuery, String displayMember, String valueMember)
        {
            DataTable dataTable = new DataTable();

            // The connection is opened, used and disposed within this call, and the filled table
            // stays bound to the combo box.
            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                db.Open();
                DbCommand dbCommand = db.BuildDbCommand(selectQuery);
                DbDataAdapter dbDataAdapter = db.BuildDbAdapter(null, dbCommand, true);
                dbDataAdapter.Fill(dataTable);
                db.Close();
            }

            DataView dataView = dataTable.DefaultView;
            dataView.Sort = displayMember;

            comboBox.DataSource = dataView.Table;
            comboBox.DisplayMember = displayMember;
            comboBox.ValueMember = valueMember;
            comboBox.Refresh();
        }

        public Guid SelectedAreaGuid
        {
            // SelectedValue is null when nothing is selected, for example when the query returned
            // no rows, and Guid.Empty is returned then.
            get { return (Guid)(_areaComboBox.SelectedValue ?? Guid.Empty); }
        }

        public String TreatmentUnitName
        {
            get { return _nameTextBox.Text; }
        }

        private void CopyAreaDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The OK button and AcceptButton set DialogResult to OK before closing, so both paths
            // are checked. A whitespace-only name counts as blank, and setting e.Cancel keeps the
            // dialog open for correction.
            if (DialogResult == DialogResult.OK && String.IsNullOrWhiteSpace(_nameTextBox.Text))
            {
                MessageBox.Show(Properties.Resources.CopyAreaDialog_Name_empty_error_text, Properties.Resources.CopyAreaDialog_Name_empty_error_caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CopyAreaDialog));
            _okButton = new Button();
            _cancelButton = new Button();
            _areaComboBox = new ComboBox();
            label1 = new Label();
            _nameTextBox = new TextBox();
            label2 = new Label();
            SuspendLayout();
            // 
            // _okButton
            // 
            _okButton.DialogResult = DialogResult.OK;
            resources.ApplyResources(_okButton, "_okButton");
            _okButton.Name = "_okButton";
            _okButton.UseVisualStyleBackColor = true;
            // 
            // _cancelButton
            // 
            _cancelButton.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(_cancelButton, "_cancelButton");
            _cancelButton.Name = "_cancelButton";
            _cancelButton.UseVisualStyleBackColor = true;
            // 
            // _areaComboBox
            // 
            _areaComboBox.FormattingEnabled = true;
            resources.ApplyResources(_areaComboBox, "_areaComboBox");
            _areaComboBox.Name = "_areaComboBox";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // _nameTextBox
            // 
            resources.ApplyResources(_nameTextBox, "_nameTextBox");
            _nameTextBox.Name = "_nameTextBox";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // CopyAreaDialog
            // 
            AcceptButton = _okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _cancelButton;
            Controls.Add(label2);
            Controls.Add(_nameTextBox);
            Controls.Add(label1);
            Controls.Add(_areaComboBox);
            Controls.Add(_cancelButton);
            Controls.Add(_okButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CopyAreaDialog";
            Style = VisualStyle.Plain;
            FormClosing += new FormClosingEventHandler(CopyAreaDialog_FormClosing);
            Load += new EventHandler(CopyAreaDialog_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
