using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    partial class OptimizationSettingsDialog
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelLicenseStatus;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage _generalTabPage;
        private System.Windows.Forms.GroupBox _buildGroupBox;
        private System.Windows.Forms.CheckedListBox checkedListBox1;
        private System.Windows.Forms.TabPage _lpsolveTabPage;
        private System.Windows.Forms.TabPage _cplexTabPage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.GroupBox _beforeBuildGroupBox;
        private System.Windows.Forms.CheckBox _manCheckDependencyCheckBox;
        private System.Windows.Forms.GroupBox _afterSolveGroupBox;
        private System.Windows.Forms.Button _testLicenceButton;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox _presolveCheckBox1;
        private System.Windows.Forms.CheckBox _roundToIntegerCheckBox;
        private System.Windows.Forms.GroupBox _duringSolveGroupBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label _absoluteMipGapLabel;
        private System.Windows.Forms.RadioButton _absoluteMipGapRadio;
        private System.Windows.Forms.RadioButton _relativeMipGapRadio;
        private System.Windows.Forms.Label _absoluteMipGapUnitLabel;
        private System.Windows.Forms.Label _timeLimitUnitLabel;
        private NumEdit _absoluteMipGapNumEdit;
        private NumEdit _timeLimitNumEdit;
        private System.Windows.Forms.Label _relativeMipGapLabel;
        private NumEdit _relativeMipGapNumEdit;
        private System.Windows.Forms.Label _relativeMipGapUnitLabel;
        private EnumComboBox _selectSolverComboBox;
        private System.Windows.Forms.TabPage _scipTabPage;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button _scipExecutableBrowseButton;
        private System.Windows.Forms.TextBox _scipExecutableFilenameTextBox;
        private System.Windows.Forms.CheckBox _showScipSoplexOutputCheckBox;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptimizationSettingsDialog));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._testLicenceButton = new System.Windows.Forms.Button();
            this.labelLicenseStatus = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this._generalTabPage = new System.Windows.Forms.TabPage();
            this._selectSolverComboBox = new EnumComboBox();
            this._duringSolveGroupBox = new System.Windows.Forms.GroupBox();
            this._relativeMipGapUnitLabel = new System.Windows.Forms.Label();
            this._relativeMipGapLabel = new System.Windows.Forms.Label();
            this._relativeMipGapNumEdit = new NumEdit();
            this._absoluteMipGapNumEdit = new NumEdit();
            this._timeLimitNumEdit = new NumEdit();
            this._absoluteMipGapRadio = new System.Windows.Forms.RadioButton();
            this._relativeMipGapRadio = new System.Windows.Forms.RadioButton();
            this._absoluteMipGapUnitLabel = new System.Windows.Forms.Label();
            this._timeLimitUnitLabel = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this._absoluteMipGapLabel = new System.Windows.Forms.Label();
            this._afterSolveGroupBox = new System.Windows.Forms.GroupBox();
            this._roundToIntegerCheckBox = new System.Windows.Forms.CheckBox();
            this._beforeBuildGroupBox = new System.Windows.Forms.GroupBox();
            this._manCheckDependencyCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this._buildGroupBox = new System.Windows.Forms.GroupBox();
            this.button1 = new System.Windows.Forms.Button();
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this._lpsolveTabPage = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this._presolveCheckBox1 = new System.Windows.Forms.CheckBox();
            this._cplexTabPage = new System.Windows.Forms.TabPage();
            this._scipTabPage = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._showScipSoplexOutputCheckBox = new System.Windows.Forms.CheckBox();
            this._scipExecutableBrowseButton = new System.Windows.Forms.Button();
            this._scipExecutableFilenameTextBox = new System.Windows.Forms.TextBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this._generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._selectSolverComboBox)).BeginInit();
            this._duringSolveGroupBox.SuspendLayout();
            this._afterSolveGroupBox.SuspendLayout();
            this._beforeBuildGroupBox.SuspendLayout();
            this._buildGroupBox.SuspendLayout();
            this._lpsolveTabPage.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this._cplexTabPage.SuspendLayout();
            this._scipTabPage.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this._testLicenceButton);
            this.groupBox1.Controls.Add(this.labelLicenseStatus);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _testLicenceButton
            // 
            resources.ApplyResources(this._testLicenceButton, "_testLicenceButton");
            this._testLicenceButton.Name = "_testLicenceButton";
            this._testLicenceButton.UseVisualStyleBackColor = true;
            this._testLicenceButton.Click += new System.EventHandler(this._testLicenceButton_Click);
            // 
            // labelLicenseStatus
            // 
            resources.ApplyResources(this.labelLicenseStatus, "labelLicenseStatus");
            this.labelLicenseStatus.Name = "labelLicenseStatus";
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this._generalTabPage);
            this.tabControl1.Controls.Add(this._lpsolveTabPage);
            this.tabControl1.Controls.Add(this._cplexTabPage);
            this.tabControl1.Controls.Add(this._scipTabPage);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // _generalTabPage
            // 
            this._generalTabPage.Controls.Add(this._selectSolverComboBox);
            this._generalTabPage.Controls.Add(this._duringSolveGroupBox);
            this._generalTabPage.Controls.Add(this._afterSolveGroupBox);
            this._generalTabPage.Controls.Add(this._beforeBuildGroupBox);
            this._generalTabPage.Controls.Add(this.label1);
            this._generalTabPage.Controls.Add(this._buildGroupBox);
            resources.ApplyResources(this._generalTabPage, "_generalTabPage");
            this._generalTabPage.Name = "_generalTabPage";
            this._generalTabPage.UseVisualStyleBackColor = true;
            // 
            // _selectSolverComboBox
            // 
            this._selectSolverComboBox.EnumType = null;
            resources.ApplyResources(this._selectSolverComboBox, "_selectSolverComboBox");
            this._selectSolverComboBox.MultipleSelect = false;
            this._selectSolverComboBox.Name = "_selectSolverComboBox";
            this._selectSolverComboBox.ResourceManager = null;
            this._selectSolverComboBox.SelectedIndex = -1;
            this._selectSolverComboBox.SelectedValue = null;
            this._selectSolverComboBox.SelectedValues = null;
            this._selectSolverComboBox.Subset = null;
            this._selectSolverComboBox.SelectedIndexChanged += new System.EventHandler(this._selectSolverComboBox_SelectedIndexChanged);
            // 
            // _duringSolveGroupBox
            // 
            this._duringSolveGroupBox.Controls.Add(this._relativeMipGapUnitLabel);
            this._duringSolveGroupBox.Controls.Add(this._relativeMipGapLabel);
            this._duringSolveGroupBox.Controls.Add(this._relativeMipGapNumEdit);
            this._duringSolveGroupBox.Controls.Add(this._absoluteMipGapNumEdit);
            this._duringSolveGroupBox.Controls.Add(this._timeLimitNumEdit);
            this._duringSolveGroupBox.Controls.Add(this._absoluteMipGapRadio);
            this._duringSolveGroupBox.Controls.Add(this._relativeMipGapRadio);
            this._duringSolveGroupBox.Controls.Add(this._absoluteMipGapUnitLabel);
            this._duringSolveGroupBox.Controls.Add(this._timeLimitUnitLabel);
            this._duringSolveGroupBox.Controls.Add(this.label8);
            this._duringSolveGroupBox.Controls.Add(this._absoluteMipGapLabel);
            resources.ApplyResources(this._duringSolveGroupBox, "_duringSolveGroupBox");
            this._duringSolveGroupBox.Name = "_duringSolveGroupBox";
            this._duringSolveGroupBox.TabStop = false;
            // 
            // _relativeMipGapUnitLabel
            // 
            resources.ApplyResources(this._relativeMipGapUnitLabel, "_relativeMipGapUnitLabel");
            this._relativeMipGapUnitLabel.Name = "_relativeMipGapUnitLabel";
            // 
            // _relativeMipGapLabel
            // 
            resources.ApplyResources(this._relativeMipGapLabel, "_relativeMipGapLabel");
            this._relativeMipGapLabel.Name = "_relativeMipGapLabel";
            // 
            // _relativeMipGapNumEdit
            // 
            this._relativeMipGapNumEdit.InputType = NumEditType.Double;
            resources.ApplyResources(this._relativeMipGapNumEdit, "_relativeMipGapNumEdit");
            this._relativeMipGapNumEdit.Name = "_relativeMipGapNumEdit";
            // 
            // _absoluteMipGapNumEdit
            // 
            this._absoluteMipGapNumEdit.InputType = NumEditType.Double;
            resources.ApplyResources(this._absoluteMipGapNumEdit, "_absoluteMipGapNumEdit");
            this._absoluteMipGapNumEdit.Name = "_absoluteMipGapNumEdit";
            // 
            // _timeLimitNumEdit
            // 
            this._timeLimitNumEdit.InputType = NumEditType.Integer;
            resources.ApplyResources(this._timeLimitNumEdit, "_timeLimitNumEdit");
            this._timeLimitNumEdit.Name = "_timeLimitNumEdit";
            // 
            // _absoluteMipGapRadio
            // 
            resources.ApplyResources(this._absoluteMipGapRadio, "_absoluteMipGapRadio");
            this._absoluteMipGapRadio.Name = "_absoluteMipGapRadio";
            this._absoluteMipGapRadio.UseVisualStyleBackColor = true;
            this._absoluteMipGapRadio.CheckedChanged += new System.EventHandler(this._absoluteMipGapRadio_Click);
            // 
            // _relativeMipGapRadio
            // 
            resources.ApplyResources(this._relativeMipGapRadio, "_relativeMipGapRadio");
            this._relativeMipGapRadio.Checked = true;
            this._relativeMipGapRadio.Name = "_relativeMipGapRadio";
            this._relativeMipGapRadio.TabStop = true;
            this._relativeMipGapRadio.UseVisualStyleBackColor = true;
            this._relativeMipGapRadio.CheckedChanged += new System.EventHandler(this._relativeMipGapRadio_Click);
            // 
            // _absoluteMipGapUnitLabel
            // 
            resources.ApplyResources(this._absoluteMipGapUnitLabel, "_absoluteMipGapUnitLabel");
            this._absoluteMipGapUnitLabel.Name = "_absoluteMipGapUnitLabel";
            // 
            // _timeLimitUnitLabel
            // 
            resources.ApplyResources(this._timeLimitUnitLabel, "_timeLimitUnitLabel");
            this._timeLimitUnitLabel.Name = "_timeLimitUnitLabel";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // _absoluteMipGapLabel
            // 
            resources.ApplyResources(this._absoluteMipGapLabel, "_absoluteMipGapLabel");
            this._absoluteMipGapLabel.Name = "_absoluteMipGapLabel";
            // 
            // _afterSolveGroupBox
            // 
            resources.ApplyResources(this._afterSolveGroupBox, "_afterSolveGroupBox");
            this._afterSolveGroupBox.Controls.Add(this._roundToIntegerCheckBox);
            this._afterSolveGroupBox.Name = "_afterSolveGroupBox";
            this._afterSolveGroupBox.TabStop = false;
            // 
            // _roundToIntegerCheckBox
            // 
            resources.ApplyResources(this._roundToIntegerCheckBox, "_roundToIntegerCheckBox");
            this._roundToIntegerCheckBox.Name = "_roundToIntegerCheckBox";
            this._roundToIntegerCheckBox.UseVisualStyleBackColor = true;
            // 
            // _beforeBuildGroupBox
            // 
            resources.ApplyResources(this._beforeBuildGroupBox, "_beforeBuildGroupBox");
            this._beforeBuildGroupBox.Controls.Add(this._manCheckDependencyCheckBox);
            this._beforeBuildGroupBox.Name = "_beforeBuildGroupBox";
            this._beforeBuildGroupBox.TabStop = false;
            // 
            // _manCheckDependencyCheckBox
            // 
            resources.ApplyResources(this._manCheckDependencyCheckBox, "_manCheckDependencyCheckBox");
            this._manCheckDependencyCheckBox.Name = "_manCheckDependencyCheckBox";
            this._manCheckDependencyCheckBox.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _buildGroupBox
            // 
            resources.ApplyResources(this._buildGroupBox, "_buildGroupBox");
            this._buildGroupBox.Controls.Add(this.button1);
            this._buildGroupBox.Controls.Add(this.checkedListBox1);
            this._buildGroupBox.Name = "_buildGroupBox";
            this._buildGroupBox.TabStop = false;
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.BackColor = System.Drawing.SystemColors.Window;
            this.checkedListBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.checkedListBox1.CheckOnClick = true;
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Items.AddRange(new object[] {
            resources.GetString("checkedListBox1.Items"),
            resources.GetString("checkedListBox1.Items1"),
            resources.GetString("checkedListBox1.Items2")});
            resources.ApplyResources(this.checkedListBox1, "checkedListBox1");
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBox1_ItemCheck);
            // 
            // _lpsolveTabPage
            // 
            this._lpsolveTabPage.Controls.Add(this.groupBox3);
            resources.ApplyResources(this._lpsolveTabPage, "_lpsolveTabPage");
            this._lpsolveTabPage.Name = "_lpsolveTabPage";
            this._lpsolveTabPage.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this._presolveCheckBox1);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // _presolveCheckBox1
            // 
            resources.ApplyResources(this._presolveCheckBox1, "_presolveCheckBox1");
            this._presolveCheckBox1.Name = "_presolveCheckBox1";
            this._presolveCheckBox1.UseVisualStyleBackColor = true;
            // 
            // _cplexTabPage
            // 
            this._cplexTabPage.Controls.Add(this.groupBox1);
            resources.ApplyResources(this._cplexTabPage, "_cplexTabPage");
            this._cplexTabPage.Name = "_cplexTabPage";
            this._cplexTabPage.UseVisualStyleBackColor = true;
            // 
            // _scipTabPage
            // 
            this._scipTabPage.Controls.Add(this.groupBox2);
            resources.ApplyResources(this._scipTabPage, "_scipTabPage");
            this._scipTabPage.Name = "_scipTabPage";
            this._scipTabPage.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._showScipSoplexOutputCheckBox);
            this.groupBox2.Controls.Add(this._scipExecutableBrowseButton);
            this.groupBox2.Controls.Add(this._scipExecutableFilenameTextBox);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // _showScipSoplexOutputCheckBox
            // 
            resources.ApplyResources(this._showScipSoplexOutputCheckBox, "_showScipSoplexOutputCheckBox");
            this._showScipSoplexOutputCheckBox.Name = "_showScipSoplexOutputCheckBox";
            this._showScipSoplexOutputCheckBox.UseVisualStyleBackColor = true;
            // 
            // _scipExecutableBrowseButton
            // 
            resources.ApplyResources(this._scipExecutableBrowseButton, "_scipExecutableBrowseButton");
            this._scipExecutableBrowseButton.Name = "_scipExecutableBrowseButton";
            this._scipExecutableBrowseButton.UseVisualStyleBackColor = true;
            this._scipExecutableBrowseButton.Click += new System.EventHandler(this._scipExecutableBrowseButton_Click);
            // 
            // _scipExecutableFilenameTextBox
            // 
            resources.ApplyResources(this._scipExecutableFilenameTextBox, "_scipExecutableFilenameTextBox");
            this._scipExecutableFilenameTextBox.Name = "_scipExecutableFilenameTextBox";
            // 
            // openFileDialog1
            // 
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // OptimizationSettingsDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this.tabControl1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptimizationSettingsDialog";
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OptimizationSettings_HelpButtonClicked);
            this.Load += new System.EventHandler(this.OptimizationSettings_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this._generalTabPage.ResumeLayout(false);
            this._generalTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._selectSolverComboBox)).EndInit();
            this._duringSolveGroupBox.ResumeLayout(false);
            this._duringSolveGroupBox.PerformLayout();
            this._afterSolveGroupBox.ResumeLayout(false);
            this._afterSolveGroupBox.PerformLayout();
            this._beforeBuildGroupBox.ResumeLayout(false);
            this._beforeBuildGroupBox.PerformLayout();
            this._buildGroupBox.ResumeLayout(false);
            this._lpsolveTabPage.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this._cplexTabPage.ResumeLayout(false);
            this._scipTabPage.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
