/*
 * Lets the user edit a report definition through a ReportBuilderControl that works on a clone, and
 * copies the edited settings back only when OK is pressed. The OK handler first asks the control
 * to validate, then rejects a rename to a name the report folder already has, and only then
 * overwrites the caller's definition field by field. Cancel writes nothing back, because the
 * cancel button carries DialogResult.Cancel and has no handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.Diagram.UI;
using Teldevex.Heureka.DomainLayer.Diagram;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.BaseLayer.HeurekaForms;


namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{
    /// <summary>
    /// Summary description for ReportBuilderDialog.
    /// </summary>
    public class ReportBuilderDialog : Form
    {
        #region constants and fields
        /// <summary>
        /// Consulted only in the OK handler, to check whether the new name is already taken.
        /// </summary>
        private readonly ReportFolder _reportManager;
        /// <summary>
        /// The caller's definition, which receives the edited values only after validation and the
        /// name check both pass.
        /// </summary>
        private readonly ReportDefinition _reportDefinition;
        #endregion

        #region Defined controls
        private Button _okButton;
        private Button _cancelButton;
        private ReportBuilderControl reportBuilderControl1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip1; //not used at present, but can still be added to the dialog
        #endregion

        #region constructors and destructor
        /// <summary>
        /// Only builds the controls, so both fields stay null; the OK handler dereferences them and
        /// needs the two-argument constructor.
        /// </summary>
        public ReportBuilderDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to this() makes the child control exist before the clone is handed to it.
        /// </summary>
        public ReportBuilderDialog(ReportDefinition reportDefinition, ReportFolder reportManager)
            : this()
        {
            _reportDefinition = reportDefinition;
            _reportManager = reportManager;
            // Clone to make sure original report definition doesn't change.
            reportBuilderControl1.SetReportDefinition(_reportDefinition.Clone());
        }
        #endregion

        private void helpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Teldevex.Heureka.DomainLayer.Properties.Resources.ReportBuilderDialog_helpPage);
            e.Cancel = true;
        }

        /// <summary>
        /// Steps run in a fixed order (validate, check the name, copy) so that a failed check
        /// leaves the caller's definition untouched and the dialog open.
        /// </summary>
        private void _okButton_Click(object sender, System.EventArgs e)
        {
            if (!reportBuilderControl1.IsValid())
                return;

            // The lookup runs only when the name has changed, so saving under the report's own
            // name never counts as a clash; renaming "Volume" to "Growth" while "Growth" exists
            // shows the error and keeps the dialog open.
            if (_reportDefinition.Name != reportBuilderControl1.ReportName && _reportManager.Exists(reportBuilderControl1.ReportName))
            {
                MessageBox.Show(this, "Report cannot be saved. Report with given name alredy exists.",
                                Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            _reportDefinition.PeriodAggregates = reportBuilderControl1.PeriodAggregates;
            _reportDefinition.YAxisLabel = reportBuilderControl1.YAxisLabel;
            _reportDefinition.DefaultChartType = reportBuilderControl1.DefaultChartType;
            _reportDefinition.DefaultViewType = reportBuilderControl1.DefaultViewType;
            _reportDefinition.Header = reportBuilderControl1.Header;
            _reportDefinition.Name = reportBuilderControl1.ReportName;
            // A new outer list replaces the old one, so condition groups removed in the editor
            // disappear; the inner lists are added as the control returns them.
            _reportDefinition.GlobalConditions = new List<IList<ConditionProperty>>();
            foreach (var l in reportBuilderControl1.GlobalConditions)
            {
                _reportDefinition.GlobalConditions.Add(l);
            }
            _reportDefinition.GroupByForestDomain = reportBuilderControl1.GroupByForestDomain;
            _reportDefinition.ShowInSameReport = reportBuilderControl1.ShowInSameReport;
            _reportDefinition.IncludeOnlyProductiveArea = reportBuilderControl1.IncludeOnlyProductiveArea;
            // The caller sees OK only on this path; the dialog's AcceptButton is this button, so
            // Enter takes the same checks.
            DialogResult = DialogResult.OK;
            Close();
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportBuilderDialog));
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.reportBuilderControl1 = new Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportBuilderControl();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // reportBuilderControl1
            // 
            resources.ApplyResources(this.reportBuilderControl1, "reportBuilderControl1");
            this.reportBuilderControl1.Name = "reportBuilderControl1";
            // 
            // ReportBuilderDialog
            // 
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
        #endregion
    }
}
