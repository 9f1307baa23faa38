using System;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	partial class ConfigureValueTypeSelector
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

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureValueTypeSelector));
			this.radioButton_manualValues = new System.Windows.Forms.RadioButton();
			this.radioButton_Aggreate = new System.Windows.Forms.RadioButton();
			this.radioButton_Chart = new System.Windows.Forms.RadioButton();
			this.radioButton_Map = new System.Windows.Forms.RadioButton();
			this.radioButton_planwisereport = new System.Windows.Forms.RadioButton();
			this.radioButton_Images = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// radioButton_manualValues
			// 
			resources.ApplyResources(this.radioButton_manualValues, "radioButton_manualValues");
			this.radioButton_manualValues.Name = "radioButton_manualValues";
			this.radioButton_manualValues.TabStop = true;
			this.radioButton_manualValues.UseVisualStyleBackColor = true;
			// 
			// radioButton_Aggreate
			// 
			resources.ApplyResources(this.radioButton_Aggreate, "radioButton_Aggreate");
			this.radioButton_Aggreate.Name = "radioButton_Aggreate";
			this.radioButton_Aggreate.TabStop = true;
			this.radioButton_Aggreate.UseVisualStyleBackColor = true;
			// 
			// radioButton_Chart
			// 
			resources.ApplyResources(this.radioButton_Chart, "radioButton_Chart");
			this.radioButton_Chart.Name = "radioButton_Chart";
			this.radioButton_Chart.TabStop = true;
			this.radioButton_Chart.UseVisualStyleBackColor = true;
			// 
			// radioButton_Map
			// 
			resources.ApplyResources(this.radioButton_Map, "radioButton_Map");
			this.radioButton_Map.Name = "radioButton_Map";
			this.radioButton_Map.TabStop = true;
			this.radioButton_Map.UseVisualStyleBackColor = true;
			// 
			// radioButton_planwisereport
			// 
			resources.ApplyResources(this.radioButton_planwisereport, "radioButton_planwisereport");
			this.radioButton_planwisereport.Name = "radioButton_planwisereport";
			this.radioButton_planwisereport.TabStop = true;
			this.radioButton_planwisereport.UseVisualStyleBackColor = true;
			// 
			// radioButton_Images
			// 
			resources.ApplyResources(this.radioButton_Images, "radioButton_Images");
			this.radioButton_Images.Name = "radioButton_Images";
			this.radioButton_Images.TabStop = true;
			this.radioButton_Images.UseVisualStyleBackColor = true;
			// 
			// ConfigureValueTypeSelector
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.radioButton_Images);
			this.Controls.Add(this.radioButton_planwisereport);
			this.Controls.Add(this.radioButton_Map);
			this.Controls.Add(this.radioButton_Chart);
			this.Controls.Add(this.radioButton_manualValues);
			this.Controls.Add(this.radioButton_Aggreate);
			this.Name = "ConfigureValueTypeSelector";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.RadioButton radioButton_manualValues;
		private System.Windows.Forms.RadioButton radioButton_Aggreate;
		private System.Windows.Forms.RadioButton radioButton_Chart;
		private System.Windows.Forms.RadioButton radioButton_Map;
		private System.Windows.Forms.RadioButton radioButton_planwisereport;
		private System.Windows.Forms.RadioButton radioButton_Images;
	}
}
