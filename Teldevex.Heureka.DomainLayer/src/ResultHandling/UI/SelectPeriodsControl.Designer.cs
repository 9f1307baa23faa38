namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI {
    partial class SelectPeriodsControl {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPeriodsControl));
            this.label1 = new System.Windows.Forms.Label();
            this.txtPeriods = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this._speciesButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // txtPeriods
            // 
            resources.ApplyResources(this.txtPeriods, "txtPeriods");
            this.txtPeriods.Name = "txtPeriods";
            this.toolTip1.SetToolTip(this.txtPeriods, resources.GetString("txtPeriods.ToolTip"));
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.toolTip1.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            // 
            // _speciesButton
            // 
            resources.ApplyResources(this._speciesButton, "_speciesButton");
            this._speciesButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.SpruceSmall;
            this._speciesButton.Name = "_speciesButton";
            this.toolTip1.SetToolTip(this._speciesButton, resources.GetString("_speciesButton.ToolTip"));
            this._speciesButton.UseVisualStyleBackColor = true;
            this._speciesButton.Click += new System.EventHandler(this._speciesButton_Click);
            // 
            // SelectPeriodsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._speciesButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtPeriods);
            this.Controls.Add(this.label1);
            this.Name = "SelectPeriodsControl";
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Load += new System.EventHandler(this.SelectPeriodsControl_Load);
            this.Resize += new System.EventHandler(this.SelectPeriodsControl_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtPeriods;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button _speciesButton;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
