using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI {
    partial class AreaProjectionControl : UserControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
    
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AreaProjectionControl));
            this._copyMapCheckBox = new System.Windows.Forms.CheckBox();
            this._browseReportFile = new System.Windows.Forms.Button();
            this._treatmentReport = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this._dateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._removeOverstoreyCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // _copyMapCheckBox
            // 
            resources.ApplyResources(this._copyMapCheckBox, "_copyMapCheckBox");
            this._copyMapCheckBox.Checked = true;
            this._copyMapCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._copyMapCheckBox.Name = "_copyMapCheckBox";
            this._copyMapCheckBox.UseVisualStyleBackColor = true;
            // 
            // _browseReportFile
            // 
            resources.ApplyResources(this._browseReportFile, "_browseReportFile");
            this._browseReportFile.Name = "_browseReportFile";
            this._browseReportFile.UseVisualStyleBackColor = true;
            this._browseReportFile.Click += new System.EventHandler(this._browseReportFile_Click);
            // 
            // _treatmentReport
            // 
            resources.ApplyResources(this._treatmentReport, "_treatmentReport");
            this._treatmentReport.Name = "_treatmentReport";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.toolTip1.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
            // 
            // _dateTimePicker
            // 
            resources.ApplyResources(this._dateTimePicker, "_dateTimePicker");
            this._dateTimePicker.Name = "_dateTimePicker";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _removeOverstoreyCheckBox
            // 
            resources.ApplyResources(this._removeOverstoreyCheckBox, "_removeOverstoreyCheckBox");
            this._removeOverstoreyCheckBox.Name = "_removeOverstoreyCheckBox";
            this._removeOverstoreyCheckBox.UseVisualStyleBackColor = true;
            // 
            // AreaProjectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._removeOverstoreyCheckBox);
            this.Controls.Add(this._copyMapCheckBox);
            this.Controls.Add(this._browseReportFile);
            this.Controls.Add(this._treatmentReport);
            this.Controls.Add(this.label4);
            this.Controls.Add(this._dateTimePicker);
            this.Controls.Add(this.label2);
            this.Name = "AreaProjectionControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
      private System.Windows.Forms.CheckBox _copyMapCheckBox;
      private System.Windows.Forms.Button _browseReportFile;
      private System.Windows.Forms.TextBox _treatmentReport;
      private System.Windows.Forms.Label label4;
      private System.Windows.Forms.DateTimePicker _dateTimePicker;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.ToolTip toolTip1;
      private System.Windows.Forms.CheckBox _removeOverstoreyCheckBox;
    }
}
