namespace Teldevex.Heureka.BaseLayer.HeurekaForms.DbConfiguration
{
    partial class SqliteConfigurationPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqliteConfigurationPanel));
            _settingsPanel = new System.Windows.Forms.Panel();
            _radioButtonGroupBox = new System.Windows.Forms.GroupBox();
            _createNewDbButton = new System.Windows.Forms.RadioButton();
            _putDbInProjectFolderButton = new System.Windows.Forms.RadioButton();
            _browseDatabaseButton = new System.Windows.Forms.Button();
            _databaseStatusLabel = new System.Windows.Forms.Label();
            _databaseComboBox = new DbConfigurationPanel.ExpandoComboBox();
            _lblSqlServerDatabase = new System.Windows.Forms.Label();
            _toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            _databaseIconToolTip = new System.Windows.Forms.ToolTip(this.components);
            _openExistingDatabase = new System.Windows.Forms.RadioButton();
            _settingsPanel.SuspendLayout();
            _radioButtonGroupBox.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(_settingsPanel, "_settingsPanel");
            _settingsPanel.Controls.Add(_radioButtonGroupBox);
            _settingsPanel.Controls.Add(_browseDatabaseButton);
            _settingsPanel.Controls.Add(_databaseStatusLabel);
            _settingsPanel.Controls.Add(_databaseComboBox);
            _settingsPanel.Controls.Add(_lblSqlServerDatabase);
            _settingsPanel.Name = "_settingsPanel";
            _radioButtonGroupBox.Controls.Add(_openExistingDatabase);
            _radioButtonGroupBox.Controls.Add(_createNewDbButton);
            _radioButtonGroupBox.Controls.Add(_putDbInProjectFolderButton);
            resources.ApplyResources(_radioButtonGroupBox, "_radioButtonGroupBox");
            _radioButtonGroupBox.Name = "_radioButtonGroupBox";
            _radioButtonGroupBox.TabStop = false;
            resources.ApplyResources(_createNewDbButton, "_createNewDbButton");
            _createNewDbButton.Name = "_createNewDbButton";
            _createNewDbButton.TabStop = true;
            _createNewDbButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(_putDbInProjectFolderButton, "_putDbInProjectFolderButton");
            _putDbInProjectFolderButton.Checked = true;
            _putDbInProjectFolderButton.Name = "_putDbInProjectFolderButton";
            _putDbInProjectFolderButton.TabStop = true;
            _putDbInProjectFolderButton.UseVisualStyleBackColor = true;
            _putDbInProjectFolderButton.CheckedChanged += _putDbInProjectFolderButton_CheckedChanged;
            resources.ApplyResources(_browseDatabaseButton, "_browseDatabaseButton");
            _browseDatabaseButton.Name = "_browseDatabaseButton";
            _browseDatabaseButton.UseVisualStyleBackColor = true;
            _browseDatabaseButton.Click += _browseDatabaseButton_Click;
            resources.ApplyResources(_databaseStatusLabel, "_databaseStatusLabel");
            _databaseStatusLabel.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            _databaseStatusLabel.Name = "_databaseStatusLabel";
            _databaseComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            _databaseComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            resources.ApplyResources(_databaseComboBox, "_databaseComboBox");
            _databaseComboBox.Name = "_databaseComboBox";
            _databaseComboBox.DropDown += onComboBoxDropDown;
            resources.ApplyResources(_lblSqlServerDatabase, "_lblSqlServerDatabase");
            _lblSqlServerDatabase.Name = "_lblSqlServerDatabase";
            _toolTip1.SetToolTip(_lblSqlServerDatabase, resources.GetString("_lblSqlServerDatabase.ToolTip"));
            resources.ApplyResources(_openExistingDatabase, "_openExistingDatabase");
            _openExistingDatabase.Name = "_openExistingDatabase";
            _openExistingDatabase.TabStop = true;
            _openExistingDatabase.UseVisualStyleBackColor = true;
            base.Controls.Add(_settingsPanel);
            base.Name = "SqliteConfigurationPanel";
            resources.ApplyResources(this, "$this");
            base.Leave += DBConfigurationPanel_Leave;
            _settingsPanel.ResumeLayout(false);
            _radioButtonGroupBox.ResumeLayout(false);
            _radioButtonGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.Panel _settingsPanel;
        private DbConfigurationPanel.ExpandoComboBox _databaseComboBox;
        private System.Windows.Forms.ToolTip _toolTip1;
        private System.Windows.Forms.ToolTip _databaseIconToolTip;
        private System.Windows.Forms.Label _databaseStatusLabel;
        private System.Windows.Forms.Label _lblSqlServerDatabase;
        private System.Windows.Forms.Button _browseDatabaseButton;
        private System.Windows.Forms.GroupBox _radioButtonGroupBox;
        private System.Windows.Forms.RadioButton _putDbInProjectFolderButton;
        private System.Windows.Forms.RadioButton _createNewDbButton;
        private System.Windows.Forms.RadioButton _openExistingDatabase;
    }
}
