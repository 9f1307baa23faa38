/*
 * Runs a modal dialog that edits a report definition. The embedded builder control works on a
 * clone, and the edited values are copied back to the original definition only when OK passes the
 * control's validation and the duplicate-name check. Cancel closes the dialog through the cancel
 * button's DialogResult and copies nothing back. The title-bar help button opens a help page
 * instead of starting context help.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.Properties;


namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{

	public class ReportBuilderDialog : Form
	{

		private readonly ReportFolder _reportManager;

		private readonly ReportDefinition _reportDefinition;

		private IContainer components;

		private Button _okButton;

		private Button _cancelButton;

		private ReportBuilderControl reportBuilderControl1;

		private ToolTip toolTip1;

		public ReportBuilderDialog()
		{
			this.InitializeComponent();
		}

		public ReportBuilderDialog(ReportDefinition reportDefinition, ReportFolder reportManager) : this()
		{
			this._reportDefinition = reportDefinition;
			this._reportManager = reportManager;
			// The builder edits a clone, so the caller's definition changes only when
			// _okButton_Click copies values back.
			this.reportBuilderControl1.SetReportDefinition(this._reportDefinition.Clone());
		}

		private void helpButtonClicked(object sender, CancelEventArgs e)
		{
			HeurekaHelp.ShowHelp(this, Resources.ReportBuilderDialog_helpPage);
			// Setting Cancel stops the form from switching to the question-mark context-help
			// cursor after the help page is shown.
			e.Cancel = true;
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			if (!this.reportBuilderControl1.IsValid())
			{
				return;
			}
			// The existence check only runs when the name was changed, so saving a report under
			// its own name is not treated as a duplicate.
			if ((this._reportDefinition.Name != this.reportBuilderControl1.ReportName) && this._reportManager.Exists(this.reportBuilderControl1.ReportName))
			{
				MessageBox.Show(this, "Report cannot be saved. Report with given name alredy exists.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			this._reportDefinition.PeriodAggregates = this.reportBuilderControl1.PeriodAggregates;
			this._reportDefinition.YAxisLabel = this.reportBuilderControl1.YAxisLabel;
			this._reportDefinition.DefaultChartType = this.reportBuilderControl1.DefaultChartType;
			this._reportDefinition.DefaultViewType = this.reportBuilderControl1.DefaultViewType;
			this._reportDefinition.Header = this.reportBuilderControl1.Header;
			this._reportDefinition.Name = this.reportBuilderControl1.ReportName;
			// The definition gets a new outer list, but each inner condition list from the control
			// is added as the same object.
			this._reportDefinition.GlobalConditions = new List<IList<ConditionProperty>>();
			foreach (IList<ConditionProperty> filter in this.reportBuilderControl1.GlobalConditions)
			{
				this._reportDefinition.GlobalConditions.Add(filter);
			}
			this._reportDefinition.GroupByForestDomain = this.reportBuilderControl1.GroupByForestDomain;
			this._reportDefinition.ShowInSameReport = this.reportBuilderControl1.ShowInSameReport;
			this._reportDefinition.IncludeOnlyProductiveArea = this.reportBuilderControl1.IncludeOnlyProductiveArea;
			// Setting DialogResult before Close lets the caller of ShowDialog tell a save from a
			// cancel.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportBuilderDialog));
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this.reportBuilderControl1 = new Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportBuilderControl();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.reportBuilderControl1, "reportBuilderControl1");
			this.reportBuilderControl1.Name = "reportBuilderControl1";
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this.reportBuilderControl1);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._cancelButton);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReportBuilderDialog";
			this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.helpButtonClicked);
			this.ResumeLayout(false);
		}
	}
}
