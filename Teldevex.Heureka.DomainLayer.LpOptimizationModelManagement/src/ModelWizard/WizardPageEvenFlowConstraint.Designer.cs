namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    partial class WizardPageEvenFlowConstraint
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardPageEvenFlowConstraint));
            this._radioButtonToolTip = new System.Windows.Forms.ToolTip(this.components);
            this._totalVolumeCutCheckBox = new System.Windows.Forms.CheckBox();
            this._finalFellingVolumeCutCheckBox = new System.Windows.Forms.CheckBox();
            this._netRevenueCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // _radioButtonToolTip
            // 
            this._radioButtonToolTip.AutoPopDelay = 20000;
            this._radioButtonToolTip.InitialDelay = 150;
            this._radioButtonToolTip.ReshowDelay = 100;
            this._radioButtonToolTip.ShowAlways = true;
            // 
            // _totalVolumeCutCheckBox
            // 
            resources.ApplyResources(this._totalVolumeCutCheckBox, "_totalVolumeCutCheckBox");
            this._totalVolumeCutCheckBox.Name = "_totalVolumeCutCheckBox";
            this._radioButtonToolTip.SetToolTip(this._totalVolumeCutCheckBox, resources.GetString("_totalVolumeCutCheckBox.ToolTip"));
            this._totalVolumeCutCheckBox.UseVisualStyleBackColor = true;
            // 
            // _finalFellingVolumeCutCheckBox
            // 
            resources.ApplyResources(this._finalFellingVolumeCutCheckBox, "_finalFellingVolumeCutCheckBox");
            this._finalFellingVolumeCutCheckBox.Name = "_finalFellingVolumeCutCheckBox";
            this._radioButtonToolTip.SetToolTip(this._finalFellingVolumeCutCheckBox, resources.GetString("_finalFellingVolumeCutCheckBox.ToolTip"));
            this._finalFellingVolumeCutCheckBox.UseVisualStyleBackColor = true;
            // 
            // _netRevenueCheckBox
            // 
            resources.ApplyResources(this._netRevenueCheckBox, "_netRevenueCheckBox");
            this._netRevenueCheckBox.Name = "_netRevenueCheckBox";
            this._radioButtonToolTip.SetToolTip(this._netRevenueCheckBox, resources.GetString("_netRevenueCheckBox.ToolTip"));
            this._netRevenueCheckBox.UseVisualStyleBackColor = true;
            // 
            // WizardPageEvenFlowConstraint
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._totalVolumeCutCheckBox);
            this.Controls.Add(this._finalFellingVolumeCutCheckBox);
            this.Controls.Add(this._netRevenueCheckBox);
            this.Name = "WizardPageEvenFlowConstraint";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolTip _radioButtonToolTip;
        private System.Windows.Forms.CheckBox _totalVolumeCutCheckBox;
        private System.Windows.Forms.CheckBox _finalFellingVolumeCutCheckBox;
        private System.Windows.Forms.CheckBox _netRevenueCheckBox;
    }
}
