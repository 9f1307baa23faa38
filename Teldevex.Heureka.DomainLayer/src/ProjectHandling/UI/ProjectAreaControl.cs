/*
 * Shows the areas of an analysis area's forest database as a tree (root areas, their sub-areas
 * read when a node is expanded) and lets the user pick the areas the analysis area holds. With
 * SelectSingleArea the selected node's area replaces the analysis area's areas; with Areas each
 * checked node's area is added, with all its treatment units selected, and an unchecked one is
 * removed. The toolbar refreshes the tree from the database and removes the forest of the picked
 * areas. The inventory years of the picked areas show under the tree unless hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class ProjectAreaControl : UserControl
    {
        public enum SelectionTypes
        {
            /// <summary>
            /// One area at a time: the selected node.
            /// </summary>
            SelectSingleArea,
            /// <summary>
            /// Any number of areas: the checked nodes.
            /// </summary>
            Areas,
            /// <summary>
            /// The names the FMPP import's ImportFromFMPPControl and the inventory part's SaveAnalysisAreaForm give the single-area selection.
            /// </summary>
            Single = SelectSingleArea,
            Area = SelectSingleArea
        }

        private AnalysisArea _analysisArea;
        private SelectionTypes _selectionType = SelectionTypes.Areas;
        private bool _alwaysHideInventoryYearPanel;
        private bool _updating;

        private ToolStrip _toolStrip;
        private ToolStripButton _refreshButton;
        private ToolStripButton _removeForestButton;
        private ToolStripButton _helpButton;
        private TreeView _treeView;
        private Panel _inventoryYearPanel;
        private Label _inventoryYearLabel;

        public ProjectAreaControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised when the user picks a node.
        /// </summary>
        public event EventHandler NodeSelected;

        /// <summary>
        /// On load, show the active project's analysis area instead of one given through
        /// LoadAnalysisArea.
        /// </summary>
        [DefaultValue(true)]
        public bool UseActiveProjectAnalysisArea { get; set; } = true;

        [DefaultValue(true)]
        public bool ShowToolbar
        {
            get { return _toolStrip.Visible; }
            set { _toolStrip.Visible = value; }
        }

        [DefaultValue(false)]
        public bool AlwaysHideInventoryYearPanel
        {
            get { return _alwaysHideInventoryYearPanel; }
            set
            {
                _alwaysHideInventoryYearPanel = value;
                _inventoryYearPanel.Visible = !value;
            }
        }

        [DefaultValue(SelectionTypes.Areas)]
        public SelectionTypes SelectionType
        {
            get { return _selectionType; }
            set
            {
                _selectionType = value;
                _treeView.CheckBoxes = value == SelectionTypes.Areas;
                _removeForestButton.Text = value == SelectionTypes.Areas
                    ? Resources.ProjectAreaControl_RemoveForestToolStripText_Plural
                    : Resources.ProjectAreaControl_RemoveForestToolStripText_Singular;
            }
        }

        /// <summary>
        /// The area of the selected node; null when none is selected.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Area SelectedArea => _treeView.SelectedNode?.Tag as Area;

        /// <summary>
        /// Shows the areas of the analysis area's forest database, its own areas picked.
        /// </summary>
        public void LoadAnalysisArea(AnalysisArea analysisArea)
        {
            _analysisArea = analysisArea;
            RefreshNodes(false);
        }

        /// <summary>
        /// Rebuilds the tree; with reload the analysis area first reads its areas from the
        /// database again.
        /// </summary>
        public void RefreshNodes(bool reload)
        {
            if (_analysisArea == null)
            {
                return;
            }
            if (reload)
            {
                _analysisArea.Refresh();
            }
            _updating = true;
            _treeView.BeginUpdate();
            try
            {
                _treeView.Nodes.Clear();
                if (_analysisArea.ForestDb != null && _analysisArea.ForestDbValid)
                {
                    foreach (var area in _analysisArea.GetRootAreas())
                    {
                        _treeView.Nodes.Add(createNode(area));
                    }
                }
            }
            finally
            {
                _treeView.EndUpdate();
                _updating = false;
            }
            updateInventoryYears();
        }

        /// <summary>
        /// Removes the forest of the picked areas from the database, after the user confirms.
        /// </summary>
        public void RemoveSelectedForests()
        {
            var areas = pickedAreas();
            new RemoveForestControl(_analysisArea).RemoveForests(areas);
            RefreshNodes(false);
        }

        private IList<Area> pickedAreas()
        {
            if (_selectionType == SelectionTypes.SelectSingleArea)
            {
                return SelectedArea == null ? new List<Area>() : new List<Area> { SelectedArea };
            }
            return allNodes(_treeView.Nodes).Where(n => n.Checked).Select(n => (Area)n.Tag).ToList();
        }

        private static IEnumerable<TreeNode> allNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (var child in allNodes(node.Nodes))
                {
                    yield return child;
                }
            }
        }

        private TreeNode createNode(Area area)
        {
            var node = new TreeNode(area.Description) { Tag = area };
            node.Checked = _analysisArea.ContainsArea(area);
            if (area.ChildAreaCount > 0)
            {
                node.Nodes.Add(new TreeNode()); // filled when expanded
            }
            return node;
        }

        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null)
            {
                _updating = true;
                e.Node.Nodes.Clear();
                foreach (var child in ((Area)e.Node.Tag).Children)
                {
                    e.Node.Nodes.Add(createNode(child));
                }
                _updating = false;
            }
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (_updating || _analysisArea == null || !(e.Node.Tag is Area area))
            {
                return;
            }
            if (_selectionType == SelectionTypes.SelectSingleArea)
            {
                area.SelectAllTreatmentUnits();
                addArea(area, false);
                updateInventoryYears();
            }
            NodeSelected?.Invoke(this, EventArgs.Empty);
        }

        private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (_updating || _analysisArea == null || !(e.Node.Tag is Area area))
            {
                return;
            }
            if (e.Node.Checked)
            {
                area.SelectAllTreatmentUnits();
                addArea(area, true);
            }
            else
            {
                area.ClearSelectedTreatmentUnits();
                _analysisArea.RemoveArea(area);
            }
            updateInventoryYears();
            NodeSelected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds the area through the undoable Add area command (Edit › Undo takes it back); a
        /// single selection replaces the analysis area's areas.
        /// </summary>
        private void addArea(Area area, bool selectMultipleAreas) =>
            Service<IEnvironmentService>.Get().CommandManager.ExecuteCommand(new AddAreaCommand(_analysisArea, area, selectMultipleAreas));

        private void updateInventoryYears()
        {
            if (_analysisArea == null || !_analysisArea.HasInventoryYears)
            {
                _inventoryYearLabel.Text = string.Empty;
                return;
            }
            _inventoryYearLabel.Text = _analysisArea.MinYear == _analysisArea.MaxYear
                ? _analysisArea.MinYear.ToString()
                : _analysisArea.MinYear + " - " + _analysisArea.MaxYear;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode || !UseActiveProjectAnalysisArea || _analysisArea != null)
            {
                return;
            }
            var project = Service<IProjectService>.Get().ActiveProject;
            var analysisArea = project?.GetItem<AnalysisArea>();
            if (analysisArea != null)
            {
                LoadAnalysisArea(analysisArea);
            }
        }

        private void refreshButton_Click(object sender, EventArgs e) => RefreshNodes(true);

        private void removeForestButton_Click(object sender, EventArgs e) => RemoveSelectedForests();

        private void helpButton_Click(object sender, EventArgs e) => HeurekaHelp.ShowHelp(this, Resources.ProjectAreaControl_helpPage);

        private void InitializeComponent()
        {
            _toolStrip = new ToolStrip();
            _refreshButton = new ToolStripButton();
            _removeForestButton = new ToolStripButton();
            _helpButton = new ToolStripButton();
            _treeView = new TreeView();
            _inventoryYearPanel = new Panel();
            _inventoryYearLabel = new Label();
            _toolStrip.SuspendLayout();
            _inventoryYearPanel.SuspendLayout();
            SuspendLayout();
            _toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            _toolStrip.Items.AddRange(new ToolStripItem[] { _refreshButton, _removeForestButton, _helpButton });
            _toolStrip.Name = "_toolStrip";
            _refreshButton.Name = "_refreshButton";
            _refreshButton.Text = "Refresh";
            _refreshButton.Click += refreshButton_Click;
            _removeForestButton.Name = "_removeForestButton";
            _removeForestButton.Text = "Remove forest";
            _removeForestButton.Click += removeForestButton_Click;
            _helpButton.Name = "_helpButton";
            _helpButton.Text = "Help";
            _helpButton.Alignment = ToolStripItemAlignment.Right;
            _helpButton.Click += helpButton_Click;
            _treeView.Dock = DockStyle.Fill;
            _treeView.HideSelection = false;
            _treeView.CheckBoxes = true;
            _treeView.Name = "_treeView";
            _treeView.BeforeExpand += treeView_BeforeExpand;
            _treeView.AfterSelect += treeView_AfterSelect;
            _treeView.AfterCheck += treeView_AfterCheck;
            _inventoryYearPanel.Dock = DockStyle.Bottom;
            _inventoryYearPanel.Height = 22;
            _inventoryYearPanel.Name = "_inventoryYearPanel";
            _inventoryYearPanel.Controls.Add(_inventoryYearLabel);
            _inventoryYearLabel.Dock = DockStyle.Fill;
            _inventoryYearLabel.Name = "_inventoryYearLabel";
            _inventoryYearLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            Controls.Add(_treeView);
            Controls.Add(_inventoryYearPanel);
            Controls.Add(_toolStrip);
            Name = "ProjectAreaControl";
            Size = new System.Drawing.Size(300, 300);
            _toolStrip.ResumeLayout(false);
            _inventoryYearPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
