namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.UI
{
    partial class ImportedCategoryConfigControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportedCategoryConfigControl));
            this._configurationComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._importButton = new System.Windows.Forms.Button();
            this._previewButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _configurationComboBox
            // 
            this._configurationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._configurationComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._configurationComboBox, "_configurationComboBox");
            this._configurationComboBox.Name = "_configurationComboBox";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _importButton
            // 
            resources.ApplyResources(this._importButton, "_importButton");
            this._importButton.Name = "_importButton";
            this._importButton.UseVisualStyleBackColor = true;
            this._importButton.Click += new System.EventHandler(this._importButton_Click);
            // 
            // _previewButton
            // 
            resources.ApplyResources(this._previewButton, "_previewButton");
            this._previewButton.Name = "_previewButton";
            this._previewButton.UseVisualStyleBackColor = true;
            this._previewButton.Click += new System.EventHandler(this._previewButton_Click);
            // 
            // ImportedCategoryConfigControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._previewButton);
            this.Controls.Add(this._importButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._configurationComboBox);
            this.Name = "ImportedCategoryConfigControl";
            this.Load += new System.EventHandler(this.ImportedCategoryConfigControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox _configurationComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button _importButton;
        private System.Windows.Forms.Button _previewButton;
    }
}
