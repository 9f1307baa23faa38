/*
 * Pairs a result list, filtered to optimization results, with a tab area holding a details page
 * and a lazily built map page. Row selection in the list is the one driver: it feeds the details
 * control and the map content toolstrip, and it feeds the map itself once that exists. When a
 * project is active at load, the project's ResultConfiguration is kept so Dispose can detach the
 * deletion handler it attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.GIS.UI;


namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public class OptimizationResultDetailsContainerControl : UserControl
    {
        private System.ComponentModel.IContainer components;

        private SplitContainer _optimizationResultSplitContainer;
        private OptimizationResultDetailsControl _optimizationResultControl;

        private MapControlSingle _mapControl;
        private TabPage _mapTabPage;
        private ResultListControl _resultListControl;
        private TabControl tabControl1;
        private TabPage _detailsTabPage;
        private ResultConfiguration _resultConfig;

        
        //Constructor
        public OptimizationResultDetailsContainerControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// This runs when the details control loads and subscribes two handlers to row selection.
        /// The ResultConfiguration is stored only when a project is active, and Dispose relies on
        /// that stored value to unsubscribe.
        /// </summary>
        private void optimizationResultControl_Load(object sender, EventArgs e)
        {
            _resultListControl.ViewSelectedRow += new EventHandler<ResultListControl.ResultHeaderEventArgs>(_optimizationResultControl.OptimizationChanged);
            _resultListControl.ViewSelectedRow += new EventHandler<ResultListControl.ResultHeaderEventArgs>(onSelectedOptimizationChanged);

            IProject project = ServiceManager.Instance.GetService<IProjectService>().ActiveProject;
            if (project != null)
            {
                ResultConfiguration resultConfig = (ResultConfiguration)project.GetItem(typeof(ResultConfiguration));
                resultConfig.SimulationManager.OptimizationsDeleted += new EventHandler<EventArgs<List<Guid>>>(_optimizationResultControl.OptimizationsDeleted);
                _resultConfig = resultConfig;
            }
        }

        /// <summary>
        /// This does nothing until the map tab has created the map, and also returns when the
        /// selection is not exactly one header or that header is not an IOptimization. Otherwise it
        /// passes the optimization's Guid and whether the list is in strategic mode to the map's
        /// toolstrip.
        /// </summary>
        private void onSelectedOptimizationChanged(object sender, ResultListControl.ResultHeaderEventArgs e)
        {
            if (_mapControl != null)
            {
                if (e.ResultHeaders.Count != 1) // Only for a single result at a time.
                    return;

                IOptimization optimization = e.ResultHeaders[0] as IOptimization;

                if (optimization != null)
                {
                    MapContentsToolStrip toolStrip = _mapControl.GetContentToolStrip();

                    if (toolStrip != null)
                    {
                        toolStrip.SetSimulaton(_resultListControl.SimulationType == SimulationType.Strategic, optimization.Guid);
                    }
                }
            }
        }


        //Unique events and event handlers for this class

        //Map tab page entered
        private void mapTabPage_Enter(object sender, EventArgs e)
        {
            // The map is created only on the first entry. Selection events raised before its
            // subscription never reached it, so the current single selection is pushed to it
            // directly.
            if (_mapControl == null)
            {
                _mapControl = new MapControlSingle(ResultType.Optimization);
                _resultListControl.ViewSelectedRow += new EventHandler<ResultListControl.ResultHeaderEventArgs>(_mapControl.ActiveResultChanged);
                List<IResultHeader> activeResults = _resultListControl.GetSelectedResults();
                if (activeResults.Count == 1)
                {
                    _mapControl.SetActiveResult(activeResults[0]);
                }

                _mapControl.SimulationControlsVisible = false;
                _mapControl.DescriptionLabel.Visible = true;
                _mapControl.Dock = DockStyle.Fill;
                _mapTabPage.Controls.Add(_mapControl);

                // An index of -1 means no simulation is selected. Otherwise ViewSimulation is
                // called again after the map has been added.
                if (_resultListControl.SelectedSimulationIndex > -1)
                    _resultListControl.ViewSimulation();
            }
        }

        /// <summary>
        /// This connects the details control's change-simulation request to the list, which reopens
        /// its Monte Carlo selector.
        /// </summary>
        void _resultListControl_Load(object sender, EventArgs e)
        {
            _optimizationResultControl.ChangeSimulationRequested +=new EventHandler<EventArgs>(_optimizationResultControl_ChangeSimulationRequested);
        }

        void _optimizationResultControl_ChangeSimulationRequested(object sender, EventArgs e)
        {
            _resultListControl.ReopenMonteCarloSelector();
        }

        protected override void Dispose(bool disposing)
        {
            // A new delegate built over the same target and method is equal to the one added at
            // load, so this removes it. After that, deletions no longer reach the disposed details
            // control.
            if (disposing && _resultConfig != null)
            {
                _resultConfig.SimulationManager.OptimizationsDeleted -= new EventHandler<EventArgs<List<Guid>>>(_optimizationResultControl.OptimizationsDeleted);
                _resultConfig = null;
            }
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptimizationResultDetailsContainerControl));
            this._optimizationResultSplitContainer = new System.Windows.Forms.SplitContainer();
            this._resultListControl = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.ResultListControl();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this._detailsTabPage = new System.Windows.Forms.TabPage();
            this._optimizationResultControl = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.OptimizationResultDetailsControl();
            this._mapTabPage = new System.Windows.Forms.TabPage();
            ((System.ComponentModel.ISupportInitialize)(this._optimizationResultSplitContainer)).BeginInit();
            this._optimizationResultSplitContainer.Panel1.SuspendLayout();
            this._optimizationResultSplitContainer.Panel2.SuspendLayout();
            this._optimizationResultSplitContainer.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this._detailsTabPage.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this._optimizationResultSplitContainer, "_optimizationResultSplitContainer");
            this._optimizationResultSplitContainer.Name = "_optimizationResultSplitContainer";
            this._optimizationResultSplitContainer.Panel1.Controls.Add(this._resultListControl);
            this._optimizationResultSplitContainer.Panel2.Controls.Add(this.tabControl1);
            resources.ApplyResources(this._resultListControl, "_resultListControl");
            this._resultListControl.Name = "_resultListControl";
            this._resultListControl.ResultType = Teldevex.Heureka.DomainLayer.CommonForestModels.ResultType.Optimization;
            this._resultListControl.ShowResultTypes = true;
            this._resultListControl.ShowSimulationTypeControl = true;
            this._resultListControl.ShowToolbar = true;
            this._resultListControl.TreatmentUnitGuid = null;
            this._resultListControl.Load += new System.EventHandler(this._resultListControl_Load);
            this.tabControl1.Controls.Add(this._detailsTabPage);
            this.tabControl1.Controls.Add(this._mapTabPage);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this._detailsTabPage.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this._detailsTabPage.Controls.Add(this._optimizationResultControl);
            resources.ApplyResources(this._detailsTabPage, "_detailsTabPage");
            this._detailsTabPage.Name = "_detailsTabPage";
            this._detailsTabPage.UseVisualStyleBackColor = true;
            resources.ApplyResources(this._optimizationResultControl, "_optimizationResultControl");
            this._optimizationResultControl.Name = "_optimizationResultControl";
            this._optimizationResultControl.Load += new System.EventHandler(this.optimizationResultControl_Load);
            resources.ApplyResources(this._mapTabPage, "_mapTabPage");
            this._mapTabPage.Name = "_mapTabPage";
            this._mapTabPage.UseVisualStyleBackColor = true;
            this._mapTabPage.Enter += new System.EventHandler(this.mapTabPage_Enter);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._optimizationResultSplitContainer);
            this.Name = "OptimizationResultDetailsContainerControl";
            this._optimizationResultSplitContainer.Panel1.ResumeLayout(false);
            this._optimizationResultSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._optimizationResultSplitContainer)).EndInit();
            this._optimizationResultSplitContainer.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this._detailsTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
