namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	partial class ConfigureMapControl
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Disposes resources used by the control.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureMapControl));
			this.grpManualValues = new System.Windows.Forms.GroupBox();
			this.selectPeriodsControl = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.SelectPeriodsControl();
			this.selectVariableControl = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.SelectVariableControl();
			this.grpManualValues.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpManualValues
			// 
			this.grpManualValues.Controls.Add(this.selectPeriodsControl);
			this.grpManualValues.Controls.Add(this.selectVariableControl);
			resources.ApplyResources(this.grpManualValues, "grpManualValues");
			this.grpManualValues.Name = "grpManualValues";
			this.grpManualValues.TabStop = false;
			// 
			// selectPeriodsControl
			// 
			resources.ApplyResources(this.selectPeriodsControl, "selectPeriodsControl");
			this.selectPeriodsControl.Name = "selectPeriodsControl";
			this.selectPeriodsControl.SelectedPeriods = ((System.Collections.Generic.List<int>)(resources.GetObject("selectPeriodsControl.SelectedPeriods")));
			this.selectPeriodsControl.SelectedPeriodsString = "";
			// 
			// selectVariableControl
			// 
			resources.ApplyResources(this.selectVariableControl, "selectVariableControl");
			this.selectVariableControl.Name = "selectVariableControl";
            this.selectVariableControl.ShowOnlyGeneratedResults = false;
			this.selectVariableControl.Variable = null;
			this.selectVariableControl.VariableText = "Variable";
			// 
			// ConfigureMapControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.grpManualValues);
			this.Name = "ConfigureMapControl";
			this.grpManualValues.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		private System.Windows.Forms.GroupBox grpManualValues;
		private Teldevex.Heureka.DomainLayer.ResultHandling.UI.SelectPeriodsControl selectPeriodsControl;
		private Teldevex.Heureka.DomainLayer.ResultHandling.UI.SelectVariableControl selectVariableControl;
	}
}
