/*
 * Shows a report list beside a tabbed area and opens a tab for every pairing of a selected result
 * with a selected report or diagram when the list raises ViewDiagram. It follows the project
 * service, passing each new active project to the list and closing all tabs. Reports grouped by
 * forest domain are split by domain: either one tab whose aggregates each carry a domain
 * condition, or one tab per domain with the condition added to the global conditions for that tab
 * only. openTabPage validates a definition, builds a ReportViewer under a progress dialog and
 * returns a TabPageOpenResult, which the forest-domain paths use to stop on Error.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.Diagram;
using Teldevex.Heureka.DomainLayer.Diagram.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling;


namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{

	public class ReportContainerControl : UserControl
	{

		private IProjectService _projectService;

		private Project _project;

		private bool _includeOptimization;

		private IContainer components;

		private ReportManagerControl reportManagerControl1;

		private Crownwood.DotNetMagic.Controls.TabbedGroups _tabbedGroups;

		private SplitContainer splitContainer1;

		public ReportContainerControl(bool groupByForestDomain)
		{
			this.InitializeComponent();
			this.reportManagerControl1.ViewDiagram += this.reportManagerControl1_ViewDiagram;
			this.reportManagerControl1.ShowResults = true;
			this.reportManagerControl1.ShowSimulationTypeControl = true;
			this.reportManagerControl1.GroupByForestDomain = groupByForestDomain;
			this._includeOptimization = false;
			this._projectService = Service<IProjectService>.Get();
			// The first project is applied directly; later changes arrive through
			// ActiveProjectChanged, which Dispose unsubscribes.
			this.SetProject((Project)this._projectService.ActiveProject);
			this._projectService.ActiveProjectChanged += this._projectService_ActiveProjectChanged;
		}

		public bool ShowResults
		{
			get
			{
				return this.reportManagerControl1.ShowResults;
			}
			set
			{
				this.reportManagerControl1.ShowResults = value;
			}
		}

		public bool ShowSimulationTypeControl
		{
			get
			{
				return this.reportManagerControl1.ShowSimulationTypeControl;
			}
			set
			{
				this.reportManagerControl1.ShowSimulationTypeControl = value;
			}
		}

		public bool GroupByForestDomains
		{
			get
			{
				return this.reportManagerControl1.GroupByForestDomain;
			}
			set
			{
				this.reportManagerControl1.GroupByForestDomain = value;
			}
		}

		public bool IncludeOptimization
		{
			set
			{
				this._includeOptimization = value;
			}
		}

		public void SetProject(Project project)
		{
			this._project = project;
			this.reportManagerControl1.SetProject(this._project);
			// Open tabs hold controls built with the previous project, so they are all closed
			// whenever the project is replaced.
			new CloseAllTabPagesCommand(this._tabbedGroups).Do();
		}

		public void SetDefaultResultHeader(IResultHeader resultHeader)
		{
			this.reportManagerControl1.DefaultResultHeader = resultHeader;
		}

		private void reportManagerControl1_ViewDiagram(object sender, DiagramManagerControlEventArgs e)
		{
			List<ReportResult> selectedResults = e.SelectedResults;
			// Both a result and a report must be selected; either check failing shows a warning
			// and opens nothing.
			if (selectedResults.Count < 1)
			{
				MessageBox.Show("No result selected", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if (e.SelectedDiagrams.Count < 1)
			{
				MessageBox.Show("No report selected", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			// Each result gets its own tabs, e.g. 2 results and 3 reports give up to 6 tabs, and
			// more when reports are split by forest domain.
			foreach (ReportResult reportResult in selectedResults)
			{
				this.addDiagramPages(e.SelectedDiagrams, reportResult);
			}
		}

		private void addDiagramPages(List<IReportDefinition> diagrams, ReportResult result)
		{
			foreach (IReportDefinition reportDefinition in diagrams)
			{
				// The IDiagram and ReportDefinition checks are independent, so a definition
				// matching both would open two tabs.
				if (reportDefinition is IDiagram)
				{
					DiagramControl c;
					if (((IDiagram)reportDefinition).SupportsClasses())
					{
						// Diagrams that support classes get a period range from 0 to the analysis
						// area's MaxPeriods.
						int min = 0;
						int max = this._project.GetItem<AnalysisArea>().MaxPeriods;
						c = new DiagramControl(this._project, result, (IDiagram)reportDefinition, min, max);
					}
					else
					{
						c = new DiagramControl(this._project, result, (IDiagram)reportDefinition);
					}
					string tabName = this.generateTabName(reportDefinition.Name, new ReportResult[] {result});
					new OpenTabPageCommand(this._tabbedGroups, tabName,
					                       delegate()
					                       {
					                       	return c;
					                       }).Do();
				}
				if (reportDefinition is ReportDefinition)
				{
					ReportDefinition def = reportDefinition as ReportDefinition;
					if (def.GroupByForestDomain)
					{
						// One row per forest domain in the result; column 0 is read as the domain
						// number and column 1 as its name.
						DataTable ts = getForestDomains(result);
						// The reflected property is wrapped in a ResultProperty below to build
						// conditions that filter treatment units by forest domain number.
						PropertyInfo forestDomainProperty = typeof(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit).GetProperty("ForestDomainNo");
						if (forestDomainProperty == null)
						{
							throw new Exception("Property 'ForestDomainNo' not found on TreatmentUnit");
						}
						string reportName = reportDefinition.Name;
						// Cleared once a domain's tab reports excluded aggregates, so the
						// excluded-aggregates dialog appears only once, and later domains also
						// skip the missing-properties warning.
						bool showErrors = true;
						if (def.ShowInSameReport)
						{
							ReportDefinition newReportDefinition = def.Clone();
							// Only the first aggregate is used as a template; the clone's
							// aggregate list is then cleared and refilled with one aggregate per
							// forest domain.
							IConditionalPeriodAggregate conditionalAgg = newReportDefinition.PeriodAggregates[0] as IConditionalPeriodAggregate;
							if (conditionalAgg == null)
							{
								// A first aggregate that is not conditional skips this definition
								// and moves on to the next one.
								continue;
							}
							ConditionalPeriodAggregate original = conditionalAgg as ConditionalPeriodAggregate;
							AreaPeriodAggregate areaOriginal = conditionalAgg as AreaPeriodAggregate;
							if ((original == null) && (areaOriginal == null))
							{
								// A conditional aggregate of neither known type stops processing
								// of all remaining definitions for this result.
								return;
							}
							// An aggregate with no condition lists gets one empty list, so the
							// Select below has a list to append the domain condition to; with no
							// lists, no domain filter would be applied.
							if ((original != null) && (original.ConditionProperties.Count == 0))
							{
								original = new ConditionalPeriodAggregate(original.ResultProperty, original.AggregateType, original.AreaType, new List<IList<ConditionProperty>>(new List<ConditionProperty>[] {new List<ConditionProperty>()}));
								original.ReportDefinition = def;
								conditionalAgg = original;
							}
							else if ((areaOriginal != null) && (areaOriginal.ConditionProperties.Count == 0))
							{
								areaOriginal = new AreaPeriodAggregate(areaOriginal.AreaType, new List<IList<ConditionProperty>>(new List<ConditionProperty>[] {new List<ConditionProperty>()}));
								areaOriginal.ReportDefinition = def;
								conditionalAgg = areaOriginal;
							}
							newReportDefinition.PeriodAggregates.Clear();
							foreach (DataRow r in ts.Rows)
							{
								int fdNo = (int) r.ItemArray[0];
								string fdName = (string) r.ItemArray[1];
								ConditionProperty condition = new ConditionProperty(new ResultProperty(forestDomainProperty, Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentUnitResultType.Treatment, new Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode[] { }), OperatorType.Equal, fdNo);
								// Each template condition list is copied with the domain condition
								// appended, e.g. lists [A] and [B] become [A, fd] and [B, fd].
								List<IList<ConditionProperty>> conditions = new List<IList<ConditionProperty>>(conditionalAgg.ConditionProperties.Select(vlist => new List<ConditionProperty>(vlist) { condition }));
								PeriodAggregate pa;
								if (original == null)
								{
									// Area aggregates take the domain name through the constructor
									// and conditional ones through UserDefinedColumnAlias, so each
									// column is labelled with its forest domain.
									pa = new AreaPeriodAggregate(areaOriginal.AreaType, conditions, fdName);
								}
								else
								{
									pa =
										new ConditionalPeriodAggregate(original.ResultProperty, original.AggregateType,
										                               original.AreaType, conditions);
									pa.UserDefinedColumnAlias = fdName;
								}
								pa.ReportDefinition = newReportDefinition;
								newReportDefinition.PeriodAggregates.Add(pa);
							}
							// Only Error ends the work for this result; success, excluded
							// aggregates or cancel moves on to the next definition.
							if (this.openTabPage(result, newReportDefinition, reportDefinition, true) != TabPageOpenResult.Error)
							{
								continue;
							}
							return;
						}
						foreach (DataRow r in ts.Rows)
						{
							int fdNo = (int) r.ItemArray[0];
							string fdName = (string) r.ItemArray[1];
							// This path changes def itself, adding a name suffix and the domain
							// condition, and the finally block restores both even if openTabPage
							// throws.
							def.Name = reportName + " - " + fdName;
							ConditionProperty condition = new ConditionProperty(new ResultProperty(forestDomainProperty, Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentUnitResultType.Treatment, new Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesGroupCode[] { }), OperatorType.Equal, fdNo);
							bool addedFilter = false;
							// With no global conditions, one list holding only the domain
							// condition is added; otherwise the condition is appended to every
							// existing list, e.g. [A] and [B] become [A, fd] and [B, fd].
							if (def.GlobalConditions.Count == 0)
							{
								addedFilter = true;
								def.GlobalConditions.Add(new List<ConditionProperty>(new ConditionProperty[] {condition}));
							}
							else
							{
								foreach (IList<ConditionProperty> filter in def.GlobalConditions)
								{
									filter.Add(condition);
								}
							}
							try
							{
								TabPageOpenResult res = this.openTabPage(result, def, reportDefinition, showErrors);
								if (res == TabPageOpenResult.Error)
								{
									return;
								}
								if (res == TabPageOpenResult.ExcludedAggregates)
								{
									showErrors = false;
								}
							}
							finally
							{
								def.Name = reportName;
								if (addedFilter)
								{
									// The list added above went into an empty collection, so it is
									// the one at index 0.
									def.GlobalConditions.RemoveAt(0);
								}
								else
								{
									foreach (IList<ConditionProperty> filter in def.GlobalConditions)
									{
										// Remove looks for the same condition object that was
										// appended above.
										filter.Remove(condition);
									}
								}
							}
						}
					}
					else
					{
						// The outcome is not checked here, so a failing report does not stop the
						// remaining definitions.
						this.openTabPage(result, def, reportDefinition);
					}
				}
			}
		}

		/// <summary>
		/// The property order fixes the column order that addDiagramPages reads through
		/// ItemArray[0] and ItemArray[1].
		/// </summary>
		private static DataTable getForestDomains(ReportResult result)
		{
			ResultReader reader = result.ResultHeader.GetResultReader();
			string[] properties = new[] {"ForestDomainNo", "ForestDomainName"};
			return reader.GetRows(properties, "ForestDomain", string.Empty);
		}


		/// <summary>
		/// Checks run in order: definition load failure, unresolved properties, then missing global
		/// properties only when showErrors is set. After that the report is built under a progress
		/// dialog, cancellation is reported, and excluded aggregates are shown before the tab
		/// opens.
		/// </summary>
		private TabPageOpenResult openTabPage(ReportResult result, ReportDefinition def, IReportDefinition diagram, bool showErrors = true)
		{
			if (def.DeserializationGoneWrong)
			{
				MessageBox.Show(string.Concat("Selected report refers to result that no longer exist. \nReport name: ", def.Name), "Report error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				return TabPageOpenResult.Error;
			}


			if (getInvalidPropertiesCount(def) > 0)
			{
				MessageBox.Show("Selected report refers to properties that are not available: " + def.Name, "Report error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				return TabPageOpenResult.Error;
			}
			ReportViewer reportControl = new ReportViewer(this._project, result, def);
			IEnumerable<string> missingProperties;
			// The non-short-circuit & always runs HasAllGlobalProperties, but missing properties
			// only cause Error when showErrors is set.
			if (!reportControl.HasAllGlobalProperties(out missingProperties) & showErrors)
			{
				string prop = string.Join("\n", missingProperties);
				MessageBox.Show(Teldevex.Heureka.DomainLayer.Properties.Resources.ReportContainerControl_Missing_variable_text + "\n" + prop, Teldevex.Heureka.DomainLayer.Properties.Resources.ReportContainerControl_Missing_variable_caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				return TabPageOpenResult.Error;
			}
			using (ProgressForm progress = new ProgressForm(reportControl))
			{
				progress.ShowDialog(this);
			}
			// The viewer's Cancelled flag is read after the progress dialog closes; a cancelled
			// report opens no tab.
			if (reportControl.Cancelled)
			{
				return TabPageOpenResult.Cancelled;
			}
			
			TabPageOpenResult res = TabPageOpenResult.Success;
			if (reportControl.ExcludedAggregates.Count > 0 & showErrors)
			{
				ExcludedAggregatesDialog.Show(reportControl.ExcludedAggregates);
				res = TabPageOpenResult.ExcludedAggregates;
				// If every aggregate was excluded there is nothing to show, e.g. 3 aggregates with
				// 3 excluded returns Error and opens no tab.
				if (def.PeriodAggregates.Count == reportControl.ExcludedAggregates.Count)
				{
					return TabPageOpenResult.Error;
				}
			}
			string tabName = this.generateTabName(diagram.Name, new ReportResult[] {result});
			reportControl.DisplayDiagram();
			new OpenTabPageCommand(this._tabbedGroups, tabName,
			                       delegate()
			                       {
			                       	return reportControl;
			                       }).Do();
			return res;
		}

		/// <summary>
		/// Each simple aggregate with a null ResultProperty or a null Property adds one, and so
		/// does each such property in the conditional aggregates' condition lists and in the global
		/// conditions.
		/// </summary>
		private int getInvalidPropertiesCount(ReportDefinition def)
		{
			int res = 0;
			foreach (SimplePeriodAggregate pa in def.PeriodAggregates.OfType<SimplePeriodAggregate>())
			{
				if ((pa.ResultProperty == null) || (pa.ResultProperty.Property == null))
				{
					++res;
				}
			}
			foreach (IList<ConditionProperty> conditionList in def.PeriodAggregates.OfType<ConditionalPeriodAggregate>().SelectMany(c => c.ConditionProperties).Concat(def.GlobalConditions))
			{
				foreach (ConditionProperty condition in conditionList)
				{
					foreach (ResultProperty prop in condition.Properties)
					{
						if ((prop == null) || (prop.Property == null))
						{
							++res;
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Appends a bracketed suffix, e.g. simulation 3, optimization 2 and forest domains 5 and 7
		/// give "Name [3:2:5,7]"; several results are joined with "; ".
		/// </summary>
		private string generateTabName(string reportName, ReportResult[] results)
		{
			bool first = true;
			string res = " [";
			foreach (ReportResult result in results)
			{
				res = res + (first ? "" : "; ") + result.ResultHeader.SimulationNo;
				first = false;
				if (result.ResultHeader is IOptimization)
				{
					res = res + ":" + ((IOptimization) result.ResultHeader).OptimizationNo;
				}
				if (result.ForestDomains.Count > 0)
				{
					res += ":";
					bool firstFD = true;
					foreach (int fdno in result.ForestDomains.Keys)
					{
						res = res + (firstFD ? "" : ",") + fdno;
						firstFD = false;
					}
				}
			}
			res += "]";
			return reportName + res;
		}

		private void _projectService_ActiveProjectChanged(object sender, EventArgs e)
		{
			this.SetProject((Project)this._projectService.ActiveProject);
		}

		/// <summary>
		/// Puts Close All and Close Tabs to Right right after the "&amp;Close" item. If that item
		/// is missing, closeIndex equals the item count, and the HMath.MinMax bounds of 0 and the
		/// current count keep each insert index within the list.
		/// </summary>
		private void _tabbedGroups_PageContextMenu(Crownwood.DotNetMagic.Controls.TabbedGroups tg,
		                                           Crownwood.DotNetMagic.Controls.TGContextMenuEventArgs e)
		{
			int closeIndex = 0;
			for (; closeIndex < e.ContextMenuStrip.Items.Count; closeIndex++)
			{
				ToolStripMenuItem item = e.ContextMenuStrip.Items[closeIndex] as ToolStripMenuItem;
				if (item != null && item.Text == "&Close")
				{
					break;
				}
			}
			ToolStripMenuItem closeAll = new ToolStripMenuItem("Close All", null, this.closeAllTabs);
			ToolStripMenuItem closeRight = new ToolStripMenuItem("Close Tabs to Right", null, this.closeToRightTabs);
			e.ContextMenuStrip.Items.Insert(
				HMath.MinMax(0, closeIndex + 1, e.ContextMenuStrip.Items.Count), closeAll);
			// The second insert sees a count already raised by the first, so Close Tabs to Right
			// lands directly below Close All.
			e.ContextMenuStrip.Items.Insert(
				HMath.MinMax(0, closeIndex + 2, e.ContextMenuStrip.Items.Count), closeRight);
		}

		private void closeAllTabs(object sender, EventArgs e)
		{
			new CloseAllTabPagesCommand(this._tabbedGroups).Do();
		}

		private void closeToRightTabs(object sender, EventArgs e)
		{
			new CloseTabPagesRightCommand(this._tabbedGroups).Do();
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribing means the project service no longer holds this control through its
			// handler.
			if (disposing && (this._projectService != null))
			{
				this._projectService.ActiveProjectChanged -= this._projectService_ActiveProjectChanged;
			}
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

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
			this._tabbedGroups.AllowDrop = true;
			this._tabbedGroups.AtLeastOneLeaf = true;
			resources.ApplyResources(this._tabbedGroups, "_tabbedGroups");
			this._tabbedGroups.Name = "_tabbedGroups";
			this._tabbedGroups.ProminentLeaf = null;
			this._tabbedGroups.ResizeBarColor = System.Drawing.SystemColors.Control;
			this._tabbedGroups.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2003;
			this._tabbedGroups.PageContextMenu += new Crownwood.DotNetMagic.Controls.TabbedGroups.PageContextMenuHandler(this._tabbedGroups_PageContextMenu);
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.reportManagerControl1);
			this.splitContainer1.Panel2.Controls.Add(this._tabbedGroups);
			this.reportManagerControl1.Cursor = System.Windows.Forms.Cursors.Default;
			this.reportManagerControl1.DefaultResultHeader = null;
			resources.ApplyResources(this.reportManagerControl1, "reportManagerControl1");
			this.reportManagerControl1.GroupByForestDomain = false;
			this.reportManagerControl1.Name = "reportManagerControl1";
			this.reportManagerControl1.ShowResults = false;
			this.reportManagerControl1.ShowSimulationTypeControl = false;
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

		/// <summary>
		/// Error makes the forest-domain loops stop; ExcludedAggregates makes later domains stop
		/// showing warnings.
		/// </summary>
		private enum TabPageOpenResult
		{
			Success,
			ExcludedAggregates,
			Error,
			Cancelled
		}
	}
}
