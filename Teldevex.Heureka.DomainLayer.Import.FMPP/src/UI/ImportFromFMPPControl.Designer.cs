namespace Teldevex.Heureka.DomainLayer.Import.FMPP.UI
{
    partial class ImportFromFMPPControl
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportFromFMPPControl));
            this._descriptionTextBox = new System.Windows.Forms.TextBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.btnSelectPath = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this._ytorTextBox = new System.Windows.Forms.TextBox();
            this.lblYtor = new System.Windows.Forms.Label();
            this._importParametersGroupBox = new System.Windows.Forms.GroupBox();
            this._samplingTypeComboBox = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this._countyComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this._heightModelComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this._importAreaGroupBox = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.newRootAreaCheckBox = new System.Windows.Forms.CheckBox();
            this.projectAreaControl1 = new Teldevex.Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._importParametersGroupBox.SuspendLayout();
            this._importAreaGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _descriptionTextBox
            // 
            resources.ApplyResources(this._descriptionTextBox, "_descriptionTextBox");
            this._descriptionTextBox.Name = "_descriptionTextBox";
            this.toolTip1.SetToolTip(this._descriptionTextBox, resources.GetString("_descriptionTextBox.ToolTip"));
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            this.toolTip1.SetToolTip(this.lblDescription, resources.GetString("lblDescription.ToolTip"));
            // 
            // btnSelectPath
            // 
            resources.ApplyResources(this.btnSelectPath, "btnSelectPath");
            this.btnSelectPath.Name = "btnSelectPath";
            this.btnSelectPath.UseVisualStyleBackColor = true;
            this.btnSelectPath.Click += new System.EventHandler(this.btnSelectPath_Click);
            // 
            // folderBrowserDialog1
            // 
            this.folderBrowserDialog1.ShowNewFolderButton = false;
            // 
            // _ytorTextBox
            // 
            resources.ApplyResources(this._ytorTextBox, "_ytorTextBox");
            this._ytorTextBox.Name = "_ytorTextBox";
            this._ytorTextBox.ReadOnly = true;
            this.toolTip1.SetToolTip(this._ytorTextBox, resources.GetString("_ytorTextBox.ToolTip"));
            // 
            // lblYtor
            // 
            resources.ApplyResources(this.lblYtor, "lblYtor");
            this.lblYtor.Name = "lblYtor";
            this.toolTip1.SetToolTip(this.lblYtor, resources.GetString("lblYtor.ToolTip"));
            // 
            // _importParametersGroupBox
            // 
            resources.ApplyResources(this._importParametersGroupBox, "_importParametersGroupBox");
            this._importParametersGroupBox.Controls.Add(this._samplingTypeComboBox);
            this._importParametersGroupBox.Controls.Add(this.label5);
            this._importParametersGroupBox.Controls.Add(this._countyComboBox);
            this._importParametersGroupBox.Controls.Add(this.label2);
            this._importParametersGroupBox.Controls.Add(this._heightModelComboBox);
            this._importParametersGroupBox.Controls.Add(this.label1);
            this._importParametersGroupBox.Name = "_importParametersGroupBox";
            this._importParametersGroupBox.TabStop = false;
            // 
            // _samplingTypeComboBox
            // 
            resources.ApplyResources(this._samplingTypeComboBox, "_samplingTypeComboBox");
            this._samplingTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._samplingTypeComboBox.FormattingEnabled = true;
            this._samplingTypeComboBox.Name = "_samplingTypeComboBox";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // _countyComboBox
            // 
            resources.ApplyResources(this._countyComboBox, "_countyComboBox");
            this._countyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._countyComboBox.FormattingEnabled = true;
            this._countyComboBox.Name = "_countyComboBox";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _heightModelComboBox
            // 
            resources.ApplyResources(this._heightModelComboBox, "_heightModelComboBox");
            this._heightModelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._heightModelComboBox.FormattingEnabled = true;
            this._heightModelComboBox.Name = "_heightModelComboBox";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _importAreaGroupBox
            // 
            resources.ApplyResources(this._importAreaGroupBox, "_importAreaGroupBox");
            this._importAreaGroupBox.Controls.Add(this.label3);
            this._importAreaGroupBox.Controls.Add(this.newRootAreaCheckBox);
            this._importAreaGroupBox.Controls.Add(this.projectAreaControl1);
            this._importAreaGroupBox.Name = "_importAreaGroupBox";
            this._importAreaGroupBox.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // newRootAreaCheckBox
            // 
            resources.ApplyResources(this.newRootAreaCheckBox, "newRootAreaCheckBox");
            this.newRootAreaCheckBox.Checked = true;
            this.newRootAreaCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.newRootAreaCheckBox.Name = "newRootAreaCheckBox";
            this.newRootAreaCheckBox.UseVisualStyleBackColor = true;
            this.newRootAreaCheckBox.CheckedChanged += new System.EventHandler(this.newRootAreaCheckBox_CheckedChanged);
            // 
            // projectAreaControl1
            // 
            this.projectAreaControl1.AlwaysHideInventoryYearPanel = true;
            resources.ApplyResources(this.projectAreaControl1, "projectAreaControl1");
            this.projectAreaControl1.Name = "projectAreaControl1";
            this.projectAreaControl1.SelectionType = Teldevex.Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl.SelectionTypes.Single;
            this.projectAreaControl1.ShowToolbar = false;
            this.projectAreaControl1.UseActiveProjectAnalysisArea = false;
            // 
            // ImportFromFMPPControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._importAreaGroupBox);
            this.Controls.Add(this._importParametersGroupBox);
            this.Controls.Add(this.btnSelectPath);
            this.Controls.Add(this._descriptionTextBox);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this._ytorTextBox);
            this.Controls.Add(this.lblYtor);
            this.Name = "ImportFromFMPPControl";
            this.Load += new System.EventHandler(this.ImportFromFMPPDialog_Load);
            this._importParametersGroupBox.ResumeLayout(false);
            this._importParametersGroupBox.PerformLayout();
            this._importAreaGroupBox.ResumeLayout(false);
            this._importAreaGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox _descriptionTextBox;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Button btnSelectPath;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.TextBox _ytorTextBox;
        private System.Windows.Forms.Label lblYtor;
        private System.Windows.Forms.GroupBox _importParametersGroupBox;
        private System.Windows.Forms.ComboBox _samplingTypeComboBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox _countyComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox _heightModelComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox _importAreaGroupBox;
        private Teldevex.Heureka.DomainLayer.ProjectHandling.UI.ProjectAreaControl projectAreaControl1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox newRootAreaCheckBox;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
