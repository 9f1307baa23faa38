/*
 * Shows a report list beside a tabbed area and opens one tab for each selected report or diagram
 * and each selected simulation or optimization result. Reports flagged for grouping by forest
 * domain are either split into one tab per domain or combined into one tab with one column per
 * domain. Every tab goes through openTabPage, which checks the definition, runs the viewer behind
 * a modal progress form and reports excluded aggregates. Changing the active project rebinds the
 * report list and closes all tabs.
 */
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Diagram;
using Teldevex.Heureka.DomainLayer.Diagram.UI;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.Properties;


namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{
    /// <summary>
    /// Summary description for ReportContainerControl.
    /// </summary>
    public class ReportContainerControl : UserControl
    {
        /// <summary>
        /// Success opens a tab. ExcludedAggregates also opens a tab but tells callers to suppress
        /// the dialog for later pages. Error makes callers stop. Cancelled means the progress form
        /// was cancelled and no tab was added.
        /// </summary>
        private enum TabPageOpenResult { Success, ExcludedAggregates, Error, Cancelled };
        #region constants and fields
        private readonly IProjectService _projectService;
        private Project _project;
        bool _includeOptimization;
        #endregion

        #region Defined controls
        private System.ComponentModel.IContainer components;
        private ReportManagerControl reportManagerControl1;
        private TabbedGroups _tabbedGroups;
        private System.Windows.Forms.SplitContainer splitContainer1;
        #endregion

        #region constructors and destructor

        /// <summary>
        /// The order matters: the list control is configured before SetProject binds it, and the
        /// project-changed event is subscribed only after the first project is set.
        /// </summary>
        public ReportContainerControl(bool groupByForestDomain)
        {
            InitializeComponent();

            reportManagerControl1.ViewDiagram += reportManagerControl1_ViewDiagram;
            reportManagerControl1.ShowResults = true;
            reportManagerControl1.ShowSimulationTypeControl = true;
            reportManagerControl1.GroupByForestDomain = groupByForestDomain;

            _includeOptimization = false;

            _projectService = Service<IProjectService>.Get();
            SetProject((Project)_projectService.ActiveProject);
            _projectService.ActiveProjectChanged += _projectService_ActiveProjectChanged;
        }
        #endregion

        /// <summary>
        /// These flags only forward to the report list control, which owns the state.
        /// </summary>
        public bool ShowResults
        {
            get { return reportManagerControl1.ShowResults; }
            set { reportManagerControl1.ShowResults = value; }
        }

        public bool ShowSimulationTypeControl
        {
            get { return reportManagerControl1.ShowSimulationTypeControl; }
            set { reportManagerControl1.ShowSimulationTypeControl = value; }
        }

        public bool GroupByForestDomains
        {
            get { return reportManagerControl1.GroupByForestDomain; }
            set { reportManagerControl1.GroupByForestDomain = value; }
        }
        public bool IncludeOptimization
        { 
            set { 
                _includeOptimization = value;
            }
        }

        /// <summary>
        /// Open tabs were built against the previous project, so every project switch closes them
        /// all.
        /// </summary>
        public void SetProject(Project project)
        {
            _project = project;
            reportManagerControl1.SetProject(_project);
            new CloseAllTabPagesCommand(_tabbedGroups).Do();
            
        }

        public void SetDefaultResultHeader(IResultHeader resultHeader)
        {
            reportManagerControl1.DefaultResultHeader = resultHeader;
        }

        #region event handling
        /// <summary>
        /// Each selected result is combined with every selected definition; two results and three
        /// reports give up to six tabs, or more when reports are split per forest domain.
        /// </summary>
        private void reportManagerControl1_ViewDiagram(object sender, DiagramManagerControlEventArgs e)
        {
            List<ReportResult> selectedResults = e.SelectedResults;
            if (selectedResults.Count < 1)
            {
                MessageBox.Show("No result selected", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }


            if (e.SelectedDiagrams.Count < 1)
            {
                MessageBox.Show("No report selected", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            foreach (ReportResult result in selectedResults)
            {
                addDiagramPages(e.SelectedDiagrams, result);
            }
        }
        #endregion
        #region methods
        /// <summary>
        /// The two casts are tested independently, so a definition that is both an IDiagram and a
        /// ReportDefinition gets a diagram tab and a report tab.
        /// </summary>
        private void addDiagramPages(List<IReportDefinition> diagrams, ReportResult result)
        {
            foreach (IReportDefinition reportDef in diagrams)
            {
                IDiagram diagram = reportDef as IDiagram;
                if (diagram != null)
                {
                    DiagramControl diaControl;
                    // Diagrams that support classes are opened over the whole period range, from 0
                    // to the analysis area's MaxPeriods.
                    if (diagram.SupportsClasses())
                    {
                        int beginPeriod = 0;
                        int maxPeriods = _project.GetItem<AnalysisArea>().MaxPeriods;
                        int endPeriod = maxPeriods;
                        diaControl = new DiagramControl(_project, result, diagram, beginPeriod, endPeriod);
                    }
                    else
                        diaControl = new DiagramControl(_project, result, diagram);

                    string tabName = generateTabName(diagram.Name, result);
                    new OpenTabPageCommand(_tabbedGroups, tabName, () => diaControl).Do();
                }
                ReportDefinition reportDefinition = reportDef as ReportDefinition;
                if (reportDefinition != null)
                {
                    if (reportDefinition.GroupByForestDomain)
                    {
                        // Domains come from the result's own database, so each result is split by
                        // the domains it actually contains.
                        List<ForestDomainEntity> ffdDbList = getForestDomains(result);

                        // The domain filter is a condition on TreatmentUnit.ForestDomainNo, looked
                        // up by reflection; it throws if that property does not exist.
                        var ffdProperty = typeof(TreatmentUnit).GetProperty("ForestDomainNo");
                        if (ffdProperty == null)
                            throw new Exception("Property 'ForestDomainNo' not found on TreatmentUnit");

                        string reportName = reportDef.Name;
                        // Set to false after the first domain reports excluded aggregates, so that
                        // the dialog appears once instead of once per domain.
                        bool showExcludedAggregates = true;
                        if (reportDefinition.ShowInSameReport)
                        {
                            // Combined mode works on a clone, so the listed definition keeps its
                            // aggregates after the domain columns are built.
                            var rd = reportDefinition.Clone();

                            // Only the first aggregate is used as the template; a definition whose
                            // first aggregate is not conditional is skipped and the loop moves to
                            // the next definition.
                            if ((rd.PeriodAggregates[0] is IConditionalPeriodAggregate) == false)
                                continue;

                            var ca = rd.PeriodAggregates[0] as ConditionalPeriodAggregate;
                            var aa = rd.PeriodAggregates[0] as AreaPeriodAggregate;

                            if (ca == null && aa == null)
                                return;

                            // An aggregate with no condition groups gets one empty group;
                            // otherwise the Select below would produce no groups and no domain
                            // filter would be attached.
                            if (ca != null && ca.ConditionProperties.Count == 0)
                            {
                                ca = new ConditionalPeriodAggregate(ca.ResultProperty, ca.AggregateType, ca.AreaType,
                                    new List<IList<ConditionProperty>> { new List<ConditionProperty>() });
                                ca.ReportDefinition = reportDefinition;
                            }
                            else
                                if (aa != null && aa.ConditionProperties.Count == 0)
                                {
                                    aa = new AreaPeriodAggregate(aa.AreaType,
                                        new List<IList<ConditionProperty>> { new List<ConditionProperty>() });
                                    aa.ReportDefinition = reportDefinition;
                                }
                            // Every aggregate is removed, including any after the first, so the
                            // rebuilt definition holds exactly one column per domain.
                            rd.PeriodAggregates.Clear();

                            foreach (var ffd in ffdDbList)
                            {
                                var value = ffd.ForestDomainNo;
                                var sTitle = ffd.ForestDomainName;
                                ConditionProperty condition = new ConditionProperty(new ResultProperty(
                                    ffdProperty, TreatmentUnitResultType.Treatment, new SpeciesGroupCode[0]), OperatorType.Equal, value);

                                // Each condition group is copied and the domain condition
                                // appended, so the template aggregate's lists stay unchanged;
                                // groups [[a],[b]] for domain 3 become [[a, ForestDomainNo=3],[b,
                                // ForestDomainNo=3]].
                                List<IList<ConditionProperty>> newCondList =
                                    (ca != null ? ca.ConditionProperties : aa.ConditionProperties)
                                    .Select(vlist => (IList<ConditionProperty>)new List<ConditionProperty>(vlist) { condition })
                                    .ToList();

                                PeriodAggregate pa;
                                if (ca == null)
                                {
                                    // The domain name becomes the column title, passed through the
                                    // constructor for area aggregates and as the alias for
                                    // conditional ones.
                                    pa = new AreaPeriodAggregate(aa.AreaType, newCondList, sTitle);
                                }
                                else
                                {
                                    pa = new ConditionalPeriodAggregate(ca.ResultProperty, ca.AggregateType, ca.AreaType, newCondList);
                                    pa.UserDefinedColumnAlias = sTitle;
                                }

                                pa.ReportDefinition = rd;
                                rd.PeriodAggregates.Add(pa);
                            }
                            // An error leaves this method, which skips the remaining definitions
                            // for this result; the caller still goes on to the next result.
                            TabPageOpenResult res = openTabPage(result, rd, reportDefinition);
                            if (res == TabPageOpenResult.Error)
                                return;
                            continue;

                        }


                        // Split mode edits the listed definition in place for each domain and
                        // restores it in the finally block; "Volume" with domains North and South
                        // opens "Volume - North [...]" and "Volume - South [...]".
                        foreach (var ffd in ffdDbList)
                        {
                            var value = ffd.ForestDomainNo;
                            var sForestDomainTitle = ffd.ForestDomainName;
                            reportDefinition.Name = reportName + " - " + sForestDomainTitle;
                            ConditionProperty condition = new ConditionProperty(new ResultProperty(
                                ffdProperty, TreatmentUnitResultType.Treatment, new SpeciesGroupCode[0]), OperatorType.Equal, value);

                            bool addedGlobalCondition = false;
                            // With no global conditions, one group holding only the domain
                            // condition is added and later removed at index 0; otherwise the
                            // condition is appended to every existing group and removed from each
                            // afterwards.
                            if (reportDefinition.GlobalConditions.Count == 0)
                            {
                                addedGlobalCondition = true;
                                reportDefinition.GlobalConditions.Add(new List<ConditionProperty>() { condition });
                            }
                            else
                                foreach (var gcond in reportDefinition.GlobalConditions)
                                {
                                    gcond.Add(condition);
                                }

                            try
                            {
                                // The tab name is built inside openTabPage while the temporary
                                // name is set, so the domain suffix appears in the tab.
                                TabPageOpenResult res = openTabPage(result, reportDefinition, reportDefinition, showExcludedAggregates);
                                if (res == TabPageOpenResult.Error)
                                    return;
                                if (res == TabPageOpenResult.ExcludedAggregates)
                                    showExcludedAggregates = false;
                            }
                            finally
                            {
                                // Runs even when openTabPage throws, so the next domain and the
                                // list itself start from the original name and conditions.
                                reportDefinition.Name = reportName;

                                if (addedGlobalCondition)
                                    reportDefinition.GlobalConditions.RemoveAt(0);
                                else
                                    foreach (var gcond in reportDefinition.GlobalConditions)
                                    {
                                        gcond.Remove(condition);
                                    }
                            }
                        }
                    }
                    else
                    {
                        // Without grouping, the outcome does not matter because there is nothing
                        // further to suppress or stop.
                        openTabPage(result, reportDefinition, reportDefinition);
                    }


                }
            }
        }

        /// <summary>
        /// Reads every domain row without change tracking and disposes the context before the list
        /// is used.
        /// </summary>
        private static List<ForestDomainEntity> getForestDomains(ReportResult result)
        {
            using (var resultContext = result.ResultHeader.TargetDatabase.CreateResultContext())
                return resultContext.ForestDomains.AsNoTracking().ToList();
        }

        /// <summary>
        /// The checks run cheapest first: the deserialization flag, then null property references,
        /// then missing global variables, and only then the viewer run behind the progress form, so
        /// a bad definition never starts a computation.
        /// </summary>
        private TabPageOpenResult openTabPage(ReportResult result, ReportDefinition def, IReportDefinition diagram, bool showErrors = true)
        {
            if (def.DeserializationGoneWrong)
            {
                MessageBox.Show(
                    "Selected report refers to result that no longer exist. \n"
                    + "Report name: "
                    + def.Name
                    , "Report error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return TabPageOpenResult.Error;
            }
            if (getInvalidPropertiesCount(def) > 0)
            {
                MessageBox.Show(
                    "Selected report refers to properties that are not available: "
                    + def.Name
                    , "Report error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return TabPageOpenResult.Error;
            }

            ReportViewer reportControl = new ReportViewer(_project, result, def);

            IEnumerable<string> missingVariables;
            // The non-short-circuit & always calls HasAllGlobalProperties; with showErrors false,
            // missing variables neither show a message nor block the tab.
            if (!reportControl.HasAllGlobalProperties(out missingVariables) & showErrors)
            {
                string missingVariablesAsString = string.Join("\n", missingVariables);
                MessageBox.Show(Resources.ReportContainerControl_Missing_variable_text + "\n" + missingVariablesAsString,
                    Resources.ReportContainerControl_Missing_variable_caption,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return TabPageOpenResult.Error;
            }

            // ShowDialog blocks until the progress form closes; Cancelled and ExcludedAggregates
            // are read from the viewer only after that.
            using (ProgressForm form = new ProgressForm(reportControl))
                form.ShowDialog(this);

            if (reportControl.Cancelled)
                return TabPageOpenResult.Cancelled;

            TabPageOpenResult retVal = TabPageOpenResult.Success;

            if (reportControl.ExcludedAggregates.Count > 0 & showErrors)
            {
                ExcludedAggregatesDialog.Show(reportControl.ExcludedAggregates);
                retVal = TabPageOpenResult.ExcludedAggregates;
                // When every aggregate is excluded there is nothing to draw, so no tab opens;
                // three aggregates with three excluded returns Error after the dialog.
                if (def.PeriodAggregates.Count == reportControl.ExcludedAggregates.Count)
                    return TabPageOpenResult.Error;
            }

            string tabName = generateTabName(diagram.Name, result);
            reportControl.DisplayDiagram();
            // The delegate hands back the viewer that has already been built and displayed.
            new OpenTabPageCommand(_tabbedGroups, tabName, delegate
            {
                return reportControl;
            }).Do();
            return retVal;
        }

        /// <summary>
        /// Counts null references in simple aggregates' result properties and in every property of
        /// every condition, taken from the conditional aggregates' groups and from the global
        /// groups together.
        /// </summary>
        private int getInvalidPropertiesCount(ReportDefinition def)
        {
            int invalidPropsCount = 0;
            foreach (var p in def.PeriodAggregates.OfType<SimplePeriodAggregate>())
            {
                if (p.ResultProperty == null || p.ResultProperty.Property == null)
                    invalidPropsCount++;
            }

            foreach (var p in def.PeriodAggregates.OfType<ConditionalPeriodAggregate>().SelectMany(c=>c.ConditionProperties).Concat(def.GlobalConditions))
            {
                foreach (var p1 in p)
                    foreach (var p2 in p1.Properties)
                    {
                        if (p2 == null || p2.Property == null)
                            invalidPropsCount++;
                    }
            }
            return invalidPropsCount;
        }

        /// <summary>
        /// Appends the simulation number, an optimization number, and domain keys; simulation 4,
        /// optimization 2 and domains 1 and 3 give "Volume [4:2:1,3]", and several results would be
        /// joined with "; ".
        /// </summary>
        private string generateTabName(string reportName, params ReportResult[] results)
        {
            bool first = true;
            string sb = " [";
            foreach (var r in results)
            {
                sb += (first ? "" : "; ") + r.ResultHeader.SimulationNo.ToString();
                first = false;
                if (r.ResultHeader is IOptimization)
                {
                    sb += ":" + ((IOptimization)r.ResultHeader).OptimizationNo.ToString();
                }
                if (r.ForestDomains.Count > 0)
                {
                    sb += ":";
                    bool firstFD = true;
                    foreach (var key in r.ForestDomains.Keys)
                    {
                        sb += (firstFD ? "" : ",") + key.ToString();
                        firstFD = false;
                    }
                }
            }
            sb += "]";
            return reportName + sb;
        }

        #region projectService events

        /// <summary>
        /// Goes through SetProject, so all tabs close on every project change.
        /// </summary>
        private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            SetProject((Project)_projectService.ActiveProject);
        }
        #endregion

        #region tab bar menu
        /// <summary>
        /// Finds the "&amp;Close" item and inserts the two new items after it, bounded with
        /// HMath.MinMax by 0 and the item count; with Close at index 2, "Close All" goes to 3 and
        /// "Close Tabs to Right" to 4, and without Close i equals the item count.
        /// </summary>
        private void _tabbedGroups_PageContextMenu(TabbedGroups tg, TGContextMenuEventArgs e)
        {
            int i = 0;
            for (; i < e.ContextMenuStrip.Items.Count; i++)
            {
                ToolStripMenuItem item = e.ContextMenuStrip.Items[i] as ToolStripMenuItem;
                if (item != null && item.Text == "&Close")
                    break;
            }

            var closeAll = new ToolStripMenuItem("Close All", null, closeAllTabs);
            var closeToRight = new ToolStripMenuItem("Close Tabs to Right", null, closeToRightTabs);
            e.ContextMenuStrip.Items.Insert(
                HMath.MinMax(0, i + 1, e.ContextMenuStrip.Items.Count), closeAll);
            e.ContextMenuStrip.Items.Insert(
                HMath.MinMax(0, i + 2, e.ContextMenuStrip.Items.Count), closeToRight);
        }

        private void closeAllTabs(object sender, EventArgs e)
        {
            new CloseAllTabPagesCommand(_tabbedGroups).Do();
        }

        private void closeToRightTabs(object sender, EventArgs e)
        {
            new CloseTabPagesRightCommand(_tabbedGroups).Do();
        }
        #endregion
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent here never creates a container, so components stays null and
            // only the base disposal runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing && _projectService != null)
                _projectService.ActiveProjectChanged -= _projectService_ActiveProjectChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportContainerControl));
            this._tabbedGroups = new Crownwood.DotNetMagic.Controls.TabbedGroups();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.reportManagerControl1 = new Teldevex.Heureka.DomainLayer.ReportHandling.UI.ReportManagerControl();
            ((System.ComponentModel.ISupportInitialize)(this._tabbedGroups)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tabbedGroups
            // 
            this._tabbedGroups.AllowDrop = true;
            this._tabbedGroups.AtLeastOneLeaf = true;
            resources.ApplyResources(this._tabbedGroups, "_tabbedGroups");
            this._tabbedGroups.Name = "_tabbedGroups";
            this._tabbedGroups.ProminentLeaf = null;
            this._tabbedGroups.ResizeBarColor = System.Drawing.SystemColors.Control;
            this._tabbedGroups.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this._tabbedGroups.PageContextMenu += new Crownwood.DotNetMagic.Controls.TabbedGroups.PageContextMenuHandler(this._tabbedGroups_PageContextMenu);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.reportManagerControl1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this._tabbedGroups);
            // 
            // reportManagerControl1
            // 
            this.reportManagerControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.reportManagerControl1.DefaultResultHeader = null;
            resources.ApplyResources(this.reportManagerControl1, "reportManagerControl1");
            this.reportManagerControl1.GroupByForestDomain = false;
            this.reportManagerControl1.Name = "reportManagerControl1";
            this.reportManagerControl1.ShowResults = false;
            this.reportManagerControl1.ShowSimulationTypeControl = false;
            // 
            // ReportContainerControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ReportContainerControl";
            ((System.ComponentModel.ISupportInitialize)(this._tabbedGroups)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
