namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    partial class WizardPageTargetVariable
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardPageTargetVariable));
            this._netPresentValueRadioButton = new System.Windows.Forms.RadioButton();
            this._netRevenueRadioButton = new System.Windows.Forms.RadioButton();
            this._netGrowthRadioButton = new System.Windows.Forms.RadioButton();
            this._standingVolumeRadioButton = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // _netPresentValueRadioButton
            // 
            resources.ApplyResources(this._netPresentValueRadioButton, "_netPresentValueRadioButton");
            this._netPresentValueRadioButton.Checked = true;
            this._netPresentValueRadioButton.Name = "_netPresentValueRadioButton";
            this._netPresentValueRadioButton.TabStop = true;
            this._netPresentValueRadioButton.UseVisualStyleBackColor = true;
            // 
            // _netRevenueRadioButton
            // 
            resources.ApplyResources(this._netRevenueRadioButton, "_netRevenueRadioButton");
            this._netRevenueRadioButton.Name = "_netRevenueRadioButton";
            this._netRevenueRadioButton.TabStop = true;
            this._netRevenueRadioButton.UseVisualStyleBackColor = true;
            // 
            // _netGrowthRadioButton
            // 
            resources.ApplyResources(this._netGrowthRadioButton, "_netGrowthRadioButton");
            this._netGrowthRadioButton.Name = "_netGrowthRadioButton";
            this._netGrowthRadioButton.TabStop = true;
            this._netGrowthRadioButton.UseVisualStyleBackColor = true;
            // 
            // _standingVolumeRadioButton
            // 
            resources.ApplyResources(this._standingVolumeRadioButton, "_standingVolumeRadioButton");
            this._standingVolumeRadioButton.Name = "_standingVolumeRadioButton";
            this._standingVolumeRadioButton.TabStop = true;
            this._standingVolumeRadioButton.UseVisualStyleBackColor = true;
            // 
            // WizardPageTargetVariable
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._netPresentValueRadioButton);
            this.Controls.Add(this._netRevenueRadioButton);
            this.Controls.Add(this._netGrowthRadioButton);
            this.Controls.Add(this._standingVolumeRadioButton);
            this.Name = "WizardPageTargetVariable";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton _netPresentValueRadioButton;
        private System.Windows.Forms.RadioButton _netRevenueRadioButton;
        private System.Windows.Forms.RadioButton _netGrowthRadioButton;
        private System.Windows.Forms.RadioButton _standingVolumeRadioButton;
    }
}
