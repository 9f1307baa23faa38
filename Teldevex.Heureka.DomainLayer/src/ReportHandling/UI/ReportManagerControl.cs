/*
 * The report container's left side: the saved reports of the report manager's folder as a
 * checkable tree and, when ShowResults is on, the project's optimization results as a checkable
 * list, filtered by simulation type when ShowSimulationTypeControl is on. View raises ViewDiagram
 * with the checked reports and results (the default result header alone when the results are not
 * shown) for the host to open. New and Edit open the report builder on a new report (in the
 * selected folder) or on the selected one, and save what it made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.ReportHandling.UI
{
    public class ReportManagerControl : UserControl
    {
        /// <summary>
        /// Sentinel put first in the type box; loadResults reads it as no filter, because the
        /// string is not a SimulationType and the nullable cast gives null.
        /// </summary>
        private const string _allTypes = "All";
        private readonly TreeView _reportTree = new TreeView { CheckBoxes = true, Dock = DockStyle.Fill, HideSelection = false };
        private readonly CheckedListBox _resultList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false, DisplayMember = nameof(IResultHeader.DisplayName) };
        private readonly ComboBox _simulationTypeComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Horizontal split with the report tree on top and the result list below; ShowResults
        /// collapses or shows the lower panel.
        /// </summary>
        private readonly SplitContainer _split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
        private Project _project;
        private IResultHeader _defaultResultHeader;

        public delegate void ViewDiagramEventHandler(object sender, DiagramManagerControlEventArgs e);

        public event ViewDiagramEventHandler ViewDiagram;

        public ReportManagerControl()
        {
            var viewButton = new Button { Text = "View", Dock = DockStyle.Bottom };
            var refreshButton = new Button { Text = "Refresh", Dock = DockStyle.Bottom };
            var tools = new ToolStrip();
            // New and Edit share editReport; the flag decides whether the builder gets a fresh
            // definition or the selected one.
            tools.Items.Add("New", null, (s, e) => editReport(true));
            tools.Items.Add("Edit", null, (s, e) => editReport(false));
            _split.Panel1.Controls.Add(_reportTree);
            _split.Panel2.Controls.Add(_resultList);
            _split.Panel2.Controls.Add(_simulationTypeComboBox);
            // The split is added first and the buttons and toolbar after it, so under WinForms
            // z-order docking the bars take their edges first and the fill split gets the space
            // left over.
            Controls.Add(_split);
            Controls.Add(refreshButton);
            Controls.Add(viewButton);
            Controls.Add(tools);
            _simulationTypeComboBox.Items.Add(_allTypes);
            foreach (SimulationType type in Enum.GetValues(typeof(SimulationType)))
                _simulationTypeComboBox.Items.Add(type);
            // The default "All" is selected before the handler below is attached, so building the
            // control does not trigger a result load before a project exists.
            _simulationTypeComboBox.SelectedIndex = 0;
            _simulationTypeComboBox.SelectedIndexChanged += (s, e) => loadResults();
            // Only direct children follow a user check. Their own AfterCheck arrives with Action
            // Unknown and stops there, so reports inside subfolders are not checked by this.
            _reportTree.AfterCheck += (s, e) =>
            {
                // Checking a folder checks the reports in it.
                if (e.Action != TreeViewAction.Unknown)
                    foreach (TreeNode child in e.Node.Nodes)
                        child.Checked = e.Node.Checked;
            };
            refreshButton.Click += (s, e) => { loadReports(); loadResults(); };
            // The checked sets are read at click time, so they reflect the current tree, list and
            // default header.
            viewButton.Click += (s, e) => ViewDiagram?.Invoke(this, new DiagramManagerControlEventArgs(CheckedReports, CheckedResults));
            // Both panels start hidden; the host turns them on through these properties.
            ShowResults = false;
            ShowSimulationTypeControl = false;
        }

        public bool ShowResults
        {
            get { return !_split.Panel2Collapsed; }
            set { _split.Panel2Collapsed = !value; }
        }

        public bool ShowSimulationTypeControl
        {
            get { return _simulationTypeComboBox.Visible; }
            set { _simulationTypeComboBox.Visible = value; }
        }

        /// <summary>Handed on by the report container; the reports' own setting decides the split.</summary>
        public bool GroupByForestDomain { get; set; }

        /// <summary>The result reported on when the result list is not shown, and checked first when it is.</summary>
        public IResultHeader DefaultResultHeader
        {
            get { return _defaultResultHeader; }
            // Reloading the list re-applies the check that marks the default result.
            set { _defaultResultHeader = value; loadResults(); }
        }

        public void SetProject(Project project)
        {
            _project = project;
            loadReports();
            loadResults();
        }

        /// <summary>
        /// Nodes whose Tag is not an IReportDefinition drop out here, such as the untagged "Graphs"
        /// node.
        /// </summary>
        public List<IReportDefinition> CheckedReports =>
            allNodes(_reportTree.Nodes).Where(n => n.Checked).Select(n => n.Tag).OfType<IReportDefinition>().ToList();

        /// <summary>
        /// With the list hidden this yields one result for the default header, or an empty list
        /// when there is none.
        /// </summary>
        public List<ReportResult> CheckedResults =>
            (ShowResults ? _resultList.CheckedItems.OfType<IResultHeader>() : new[] { _defaultResultHeader }.Where(h => h != null))
            .Select(h => new ReportResult(h)).ToList();

        /// <summary>
        /// Pre-order walk: each node comes before its descendants, at any depth.
        /// </summary>
        private static IEnumerable<TreeNode> allNodes(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(allNodes(n.Nodes)));

        private void loadReports()
        {
            _reportTree.Nodes.Clear();
            var manager = Service<IReportManager>.Get() as ReportManager;
            // Without a ReportManager service the tree stays empty, with no "Graphs" node either.
            if (manager == null)
                return;
            addFolder(_reportTree.Nodes, manager.GetDefaultReportFolder());
            // The saved diagrams beside them, which the container opens as diagram pages.
            var diagrams = _reportTree.Nodes.Add("Graphs");
            foreach (var diagram in ((Diagram.DiagramManager)Service<IDiagramManager>.Get()).ExistingReports().OfType<IReportDefinition>())
                diagrams.Nodes.Add(new TreeNode(diagram.Name) { Tag = diagram, ToolTipText = diagram.Description });
            _reportTree.ExpandAll();
        }

        private void editReport(bool isNew)
        {
            var node = _reportTree.SelectedNode;
            // Folder choice: the selected folder, else the folder holding the selected report,
            // else the first root node's folder. Selecting a report in folder A therefore puts a
            // new report in A.
            var folder = node?.Tag as ReportFolder ?? node?.Parent?.Tag as ReportFolder ?? _reportTree.Nodes.Cast<TreeNode>().FirstOrDefault()?.Tag as ReportFolder;
            var definition = isNew ? ReportDefinition.NewReportDefinition() : node?.Tag as ReportDefinition;
            if (folder == null || definition == null)
                return;
            // Kept before the dialog runs so that a rename can be detected and passed to Rename.
            string oldName = definition.Name;
            try
            {
                // A cancelled dialog returns from inside the try, so the tree is not reloaded.
                using (var dialog = new ReportBuilderDialog(definition, folder))
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                        return;
                // A new report is added and then also saved through the else branch below. An
                // edited report is renamed if its name changed, else saved.
                if (isNew)
                    folder.Add(definition);
                if (!isNew && oldName != definition.Name)
                    folder.Rename(definition, oldName);
                else
                    folder.Save(definition);
            }
            catch (Exception ex)
            {
                // Errors from the builder or the folder are shown, and the tree is still reloaded
                // afterwards.
                MessageBox.Show(this, ex.Message, Properties.Resources.ReportManagerControl_editToolStripButton_Click_Edit_report_error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            loadReports();
        }

        private static void addFolder(TreeNodeCollection nodes, ReportFolder folder)
        {
            var node = nodes.Add(folder.Name);
            node.Tag = folder;
            // Within each folder node, subfolders come before that folder's reports.
            foreach (var sub in folder.SubFolders)
                addFolder(node.Nodes, sub);
            foreach (var report in folder.ReportDefinitions)
                node.Nodes.Add(new TreeNode(report.Name) { Tag = report, ToolTipText = report.Description });
        }

        private void loadResults()
        {
            _resultList.Items.Clear();
            var simulationManager = _project?.GetItem<ResultConfiguration>()?.SimulationManager;
            // With no project, result configuration or simulation manager, the list stays empty.
            if (simulationManager == null)
                return;
            var type = _simulationTypeComboBox.SelectedItem as SimulationType?;
            // The type filter applies only while its box is visible. "All" or a hidden box loads
            // every optimization.
            var results = type.HasValue && ShowSimulationTypeControl ? simulationManager.GetOptimizations(type.Value) : simulationManager.GetOptimizations();
            foreach (var result in results)
                _resultList.Items.Add(result, _defaultResultHeader != null && result.Guid == _defaultResultHeader.Guid);
        }
    }
}
