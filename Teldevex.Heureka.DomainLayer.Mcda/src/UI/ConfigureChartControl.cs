/*
 * Wraps a period selector and a period aggregate editor for chart settings and reports whether
 * both hold usable input. Each property getter records an error text when its child control yields
 * nothing. ValidateInput reads both getters and returns the last recorded text through its out
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.Mcda.UI
{
	/// <summary>
	/// Summary description for ConfigureChartControl.
	/// </summary>
	public class ConfigureChartControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
		private GroupBox grpManualValues;
		private SelectPeriodsControl selectPeriodsControl;
		private PeriodAggregateControl periodAggregateControl;

		/// <summary>
		/// Written only by the getters when they fail; ValidateInput passes it out unchanged.
		/// </summary>
		private string _errorText;
        private Panel panel1;


		public ConfigureChartControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public List<int> SelectedPeriods
		{
			get
			{
				// A FormatException from the selector becomes a null result plus an error text, so
				// callers test for null rather than catching the exception.
				try
				{
					return selectPeriodsControl.SelectedPeriods;
				}
				catch (FormatException)
				{
					_errorText = "Period input is invalid.";
					return null;
				}
			}
			set
			{
				selectPeriodsControl.SelectedPeriods = value;
			}
		}

		public PeriodAggregate PeriodAggregate
		{
			get
			{
				PeriodAggregate result = periodAggregateControl.PeriodAggregate;
				
				if (result == null)
					_errorText = periodAggregateControl.ErrorText;
				return result;
			}
			set
			{
				periodAggregateControl.PeriodAggregate = value;
			}
		}

		public bool ValidateInput(out string errorMessage)
		{
			bool valid = true;
			// Both getters run even when the first one fails, so when both fail the returned
			// message is the aggregate one.
			if (SelectedPeriods == null)
			{
				valid = false;
			}
			if (PeriodAggregate == null)
			{
				valid = false;
			}

			errorMessage = _errorText;
			return valid;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureChartControl));
            this.grpManualValues = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.periodAggregateControl = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.PeriodAggregateControl();
            this.selectPeriodsControl = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.SelectPeriodsControl();
            this.grpManualValues.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpManualValues
            // 
            this.grpManualValues.Controls.Add(this.periodAggregateControl);
            this.grpManualValues.Controls.Add(this.panel1);
            this.grpManualValues.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpManualValues.Location = new System.Drawing.Point(0, 0);
            this.grpManualValues.Name = "grpManualValues";
            this.grpManualValues.Size = new System.Drawing.Size(385, 250);
            this.grpManualValues.TabIndex = 0;
            this.grpManualValues.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.selectPeriodsControl);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(3, 182);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(379, 65);
            this.panel1.TabIndex = 4;
            // 
            // periodAggregateControl
            // 
            this.periodAggregateControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.periodAggregateControl.Location = new System.Drawing.Point(3, 16);
            this.periodAggregateControl.Name = "periodAggregateControl";
            this.periodAggregateControl.PeriodAggregate = null;
            this.periodAggregateControl.Size = new System.Drawing.Size(379, 166);
            this.periodAggregateControl.TabIndex = 3;
            // 
            // selectPeriodsControl
            // 
            this.selectPeriodsControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.selectPeriodsControl.Location = new System.Drawing.Point(-3, 0);
            this.selectPeriodsControl.Name = "selectPeriodsControl";
            this.selectPeriodsControl.SelectedPeriods = ((System.Collections.Generic.List<int>)(resources.GetObject("selectPeriodsControl.SelectedPeriods")));
            this.selectPeriodsControl.SelectedPeriodsString = "";
            this.selectPeriodsControl.Size = new System.Drawing.Size(382, 65);
            this.selectPeriodsControl.TabIndex = 1;
            // 
            // ConfigureChartControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpManualValues);
            this.Name = "ConfigureChartControl";
            this.Size = new System.Drawing.Size(385, 250);
            this.grpManualValues.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

	}
}
