namespace Teldevex.Heureka.DomainLayer.Import.UI
{
    partial class CorrectionFactorsControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button _saveButton;
        private System.Windows.Forms.Button _closeButton;
        private System.Windows.Forms.ComboBox correctionTypeComboBox;
        private System.Windows.Forms.Label correctionTypeLabel;
        private System.Windows.Forms.GroupBox correctionFactorsGroupBox;
        private System.Windows.Forms.ToolTip toolTip1;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Teldevex.Heureka.DomainLayer.Import.UI.CorrectionFactorsControl));
            this._saveButton = new System.Windows.Forms.Button();
            this._closeButton = new System.Windows.Forms.Button();
            this.correctionTypeComboBox = new System.Windows.Forms.ComboBox();
            this.correctionTypeLabel = new System.Windows.Forms.Label();
            this.correctionFactorsGroupBox = new System.Windows.Forms.GroupBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // _saveButton
            // 
            this._saveButton.AccessibleDescription = null;
            this._saveButton.AccessibleName = null;
            resources.ApplyResources(this._saveButton, "_saveButton");
            this._saveButton.BackgroundImage = null;
            this._saveButton.Font = null;
            this._saveButton.Name = "_saveButton";
            this.toolTip1.SetToolTip(this._saveButton, resources.GetString("_saveButton.ToolTip"));
            this._saveButton.UseVisualStyleBackColor = true;
            this._saveButton.Click += new System.EventHandler(this._saveButton_Click);
            // 
            // _closeButton
            // 
            this._closeButton.AccessibleDescription = null;
            this._closeButton.AccessibleName = null;
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.BackgroundImage = null;
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeButton.Font = null;
            this._closeButton.Name = "_closeButton";
            this.toolTip1.SetToolTip(this._closeButton, resources.GetString("_closeButton.ToolTip"));
            this._closeButton.UseVisualStyleBackColor = true;
            this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
            // 
            // correctionTypeComboBox
            // 
            this.correctionTypeComboBox.AccessibleDescription = null;
            this.correctionTypeComboBox.AccessibleName = null;
            resources.ApplyResources(this.correctionTypeComboBox, "correctionTypeComboBox");
            this.correctionTypeComboBox.BackgroundImage = null;
            this.correctionTypeComboBox.Font = null;
            this.correctionTypeComboBox.FormattingEnabled = true;
            this.correctionTypeComboBox.Name = "correctionTypeComboBox";
            this.toolTip1.SetToolTip(this.correctionTypeComboBox, resources.GetString("correctionTypeComboBox.ToolTip"));
            this.correctionTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.correctionTypeComboBox_SelectedIndexChanged);
            // 
            // correctionTypeLabel
            // 
            this.correctionTypeLabel.AccessibleDescription = null;
            this.correctionTypeLabel.AccessibleName = null;
            resources.ApplyResources(this.correctionTypeLabel, "correctionTypeLabel");
            this.correctionTypeLabel.Font = null;
            this.correctionTypeLabel.Name = "correctionTypeLabel";
            this.toolTip1.SetToolTip(this.correctionTypeLabel, resources.GetString("correctionTypeLabel.ToolTip"));
            // 
            // correctionFactorsGroupBox
            // 
            this.correctionFactorsGroupBox.AccessibleDescription = null;
            this.correctionFactorsGroupBox.AccessibleName = null;
            resources.ApplyResources(this.correctionFactorsGroupBox, "correctionFactorsGroupBox");
            this.correctionFactorsGroupBox.BackgroundImage = null;
            this.correctionFactorsGroupBox.Font = null;
            this.correctionFactorsGroupBox.Name = "correctionFactorsGroupBox";
            this.correctionFactorsGroupBox.TabStop = false;
            this.toolTip1.SetToolTip(this.correctionFactorsGroupBox, resources.GetString("correctionFactorsGroupBox.ToolTip"));
            // 
            // CorrectionFactorsControl
            // 
            this.AcceptButton = this._saveButton;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this._closeButton;
            this.Controls.Add(this.correctionFactorsGroupBox);
            this.Controls.Add(this.correctionTypeLabel);
            this.Controls.Add(this.correctionTypeComboBox);
            this.Controls.Add(this._closeButton);
            this.Controls.Add(this._saveButton);
            this.Font = null;
            this.Name = "CorrectionFactorsControl";
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Load += new System.EventHandler(this.CorrectionFactorsControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
