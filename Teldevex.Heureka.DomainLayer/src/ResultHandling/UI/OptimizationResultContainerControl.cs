/*
 * Builds a two-tab view whose pages stay empty until first entered: entering the details tab adds
 * an OptimizationResultDetailsContainerControl, and entering the tables-and-graphs tab adds a
 * ReportContainerControl set up to include optimizations. Each page's Enter handler fills that
 * page once and then leaves it alone, so a page that is never opened never builds its control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ReportHandling.UI;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class OptimizationResultContainerControl : UserControl
    {
        private System.ComponentModel.IContainer components;
        private TabControl _tabControl;
        private TabPage _detailsTabPage;
        private TabPage _tablesAndGraphsTabPage;

        public OptimizationResultContainerControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The empty-Controls check makes this run only on the first entry, so coming back to the
        /// tab keeps the existing report instead of stacking a second one.
        /// </summary>
        private void _tablesAndGraphsTabPage_Enter(object sender, EventArgs e)
        {
            if (_tablesAndGraphsTabPage.Controls.Count == 0)
            {
                ReportContainerControl control = new ReportContainerControl(false);
                control.ShowSimulationTypeControl = true;
                control.ShowResults = true;
                control.IncludeOptimization=true;
                control.Dock = DockStyle.Fill;
                _tablesAndGraphsTabPage.Controls.Add(control);
            }
        }

        /// <summary>
        /// This follows the same first-entry-only rule as the report tab: the details container is
        /// created once and docked to fill the page.
        /// </summary>
        private void _detailsTabPage_Enter(object sender, EventArgs e)
        {
            if (_detailsTabPage.Controls.Count == 0)
            {
                UserControl control = new OptimizationResultDetailsContainerControl();
                control.Dock = DockStyle.Fill;
                _detailsTabPage.Controls.Add(control);
            }
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptimizationResultContainerControl));
            this._tabControl = new System.Windows.Forms.TabControl();
            this._detailsTabPage = new System.Windows.Forms.TabPage();
            this._tablesAndGraphsTabPage = new System.Windows.Forms.TabPage();
            this._tabControl.SuspendLayout();
            this.SuspendLayout();
            this._tabControl.Controls.Add(this._detailsTabPage);
            this._tabControl.Controls.Add(this._tablesAndGraphsTabPage);
            resources.ApplyResources(this._tabControl, "_tabControl");
            this._tabControl.Name = "_tabControl";
            this._tabControl.SelectedIndex = 0;
            resources.ApplyResources(this._detailsTabPage, "_detailsTabPage");
            this._detailsTabPage.Name = "_detailsTabPage";
            this._detailsTabPage.UseVisualStyleBackColor = true;
            this._detailsTabPage.Enter += new System.EventHandler(this._detailsTabPage_Enter);
            resources.ApplyResources(this._tablesAndGraphsTabPage, "_tablesAndGraphsTabPage");
            this._tablesAndGraphsTabPage.Name = "_tablesAndGraphsTabPage";
            this._tablesAndGraphsTabPage.UseVisualStyleBackColor = true;
            this._tablesAndGraphsTabPage.Enter += new System.EventHandler(this._tablesAndGraphsTabPage_Enter);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tabControl);
            this.Name = "OptimizationResultContainerControl";
            this._tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
