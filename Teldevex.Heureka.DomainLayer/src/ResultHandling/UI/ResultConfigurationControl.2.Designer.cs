namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    partial class ResultConfigurationControl
    {
        private System.ComponentModel.IContainer components;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultConfigurationControl));
            this.selectTargetLinkLabel = new System.Windows.Forms.LinkLabel();
            this.targetDatabaseTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.browseDbButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // selectTargetLinkLabel
            // 
            resources.ApplyResources(this.selectTargetLinkLabel, "selectTargetLinkLabel");
            this.selectTargetLinkLabel.Name = "selectTargetLinkLabel";
            this.selectTargetLinkLabel.TabStop = true;
            this.selectTargetLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.selectTargetLinkLabel_LinkClicked);
            // 
            // targetDatabaseTextBox
            // 
            resources.ApplyResources(this.targetDatabaseTextBox, "targetDatabaseTextBox");
            this.targetDatabaseTextBox.Name = "targetDatabaseTextBox";
            this.targetDatabaseTextBox.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // browseDbButton
            // 
            resources.ApplyResources(this.browseDbButton, "browseDbButton");
            this.browseDbButton.Name = "browseDbButton";
            this.browseDbButton.UseVisualStyleBackColor = true;
            this.browseDbButton.Click += new System.EventHandler(this.browseDbButton_Click);
            // 
            // ResultConfigurationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.browseDbButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.targetDatabaseTextBox);
            this.Controls.Add(this.selectTargetLinkLabel);
            this.Name = "ResultConfigurationControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.LinkLabel selectTargetLinkLabel;
        private System.Windows.Forms.TextBox targetDatabaseTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button browseDbButton;
    }
}
