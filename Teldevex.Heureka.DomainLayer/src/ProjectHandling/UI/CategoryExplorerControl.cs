/*
 * Tree of the active project's control categories, each with its control tables. It follows the
 * project service: a new active project, or a category added to or removed from the project,
 * rebuilds the tree. Selecting a node raises SelectedItemChanged with the category or table and,
 * unless UseEnvironmetPropertyGrid is off, makes it the environment's selected object, which the
 * properties pane shows. The context menu adds, copies and deletes categories (the default items)
 * and resets a table's property to its default value; a category is renamed by editing its label.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using LabelEditEventArgs = Crownwood.DotNetMagic.Controls.LabelEditEventArgs;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public class CategoryExplorerControl : UserControl
    {
        protected TreeControl _controlCategoryTreeView;
        protected IProject _project;
        protected ContextMenuStrip contextMenuStrip1;
        private ToolStrip _toolStrip;
        private ToolStripButton _pricelistButton;
        private ToolStripMenuItem _newCategoryMenuItem;
        private ToolStripMenuItem _copyCategoryMenuItem;
        private ToolStripMenuItem _deleteCategoryMenuItem;
        private ToolStripMenuItem _resetTableMenuItem;
        private readonly IProjectService _projectService;

        public event EventHandler<ObjectEventArgs> SelectedItemChanged;

        public CategoryExplorerControl()
        {
            initializeComponent();

            if (ServiceLocator.IsConfigured && ServiceLocator.GetServiceManager().IsServiceLoaded<IProjectService>())
            {
                _projectService = Service<IProjectService>.Get();
                _projectService.ActiveProjectChanged += projectService_ActiveProjectChanged;
                setProject(_projectService.ActiveProject);
            }
        }

        /// <summary>
        /// Whether a right click on a node opens the context menu.
        /// </summary>
        public bool ShowContextMenu
        {
            get { return _controlCategoryTreeView.ContextMenuNode != null; }
            set { _controlCategoryTreeView.ContextMenuNode = value ? contextMenuStrip1 : null; }
        }

        /// <summary>
        /// Whether the context menu offers to add, copy and delete categories.
        /// </summary>
        public bool ShowDefaultMenuItems { get; set; } = true;

        /// <summary>
        /// Shows only the default category of each category type.
        /// </summary>
        public bool OnlyDefaultControlTables
        {
            get { return _onlyDefaultControlTables; }
            set
            {
                _onlyDefaultControlTables = value;
                rebuild();
            }
        }
        private bool _onlyDefaultControlTables;

        /// <summary>
        /// Whether a selected node becomes the environment service's selected object.
        /// </summary>
        public bool UseEnvironmetPropertyGrid { get; set; } = true;

        public void SetPricelistButtonVisible(bool visible)
        {
            _toolStrip.Visible = visible;
        }

        private void projectService_ActiveProjectChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(projectService_ActiveProjectChanged), sender, e);
                return;
            }
            setProject(_projectService.ActiveProject);
        }

        private void setProject(IProject project)
        {
            setProjectEventsOff();
            _project = project;
            _pricelistButton.Enabled = _project != null;
            if (_project != null)
            {
                // The defaults are made on demand, so every type has at least one category; they
                // are made before the tree listens to the project's items.
                ControlCategory.GetDefaultArray(_project);
                _project.ItemAdded += project_ItemsChanged;
                _project.ItemRemoved += project_ItemsChanged;
            }
            rebuild();
        }

        private void project_ItemsChanged(object sender, ProjectItemEventArgs e)
        {
            if (e.Item is ControlCategory)
            {
                if (InvokeRequired)
                    BeginInvoke(new MethodInvoker(rebuild));
                else
                    rebuild();
            }
        }

        private void rebuild()
        {
            if (_project == null)
            {
                _controlCategoryTreeView.Nodes.Clear();
                return;
            }
            createProjectTree();
        }

        /// <summary>
        /// One root per category type, its categories (the default first) and their tables in the
        /// order of their descriptions.
        /// </summary>
        protected virtual void createProjectTree()
        {
            _controlCategoryTreeView.Nodes.Clear();

            foreach (ControlCategoryType type in Enum.GetValues(typeof(ControlCategoryType)))
            {
                int imageIndex = type == ControlCategoryType.ControlCategory ? 0 : 4;
                var root = new Node(type == ControlCategoryType.ControlCategory ? "Control Categories" : "Domain Settings")
                               {ImageIndex = imageIndex, SelectedImageIndex = imageIndex};
                _controlCategoryTreeView.Nodes.Add(root);

                var categories = _project.GetItems<ControlCategory>().Where(c => c.CategoryType == type && (c.Default || !OnlyDefaultControlTables))
                    .OrderBy(c => !c.Default).ThenBy(c => c.Name);
                foreach (ControlCategory category in categories)
                {
                    var categoryNode = new Node(category.Name) {ImageIndex = imageIndex, SelectedImageIndex = imageIndex, Tag = category};
                    root.Nodes.Add(categoryNode);
                    foreach (ControlTable table in category.ControlTables.OrderBy(t => ControlTableManager.GetDescription(t.GetType())))
                    {
                        categoryNode.Nodes.Add(new Node(ControlTableManager.GetDescription(table.GetType()))
                                                   {ImageIndex = 1, SelectedImageIndex = 1, Tag = table});
                    }
                    categoryNode.Expand();
                }
                root.Expand();
            }
        }

        private void controlCategoryTreeView_AfterSelect(TreeControl tc, NodeEventArgs e)
        {
            object item = e.Node?.Tag;
            SelectedItemChanged?.Invoke(this, new ObjectEventArgs(item));

            if (UseEnvironmetPropertyGrid && item != null && ServiceLocator.IsConfigured && ServiceLocator.GetServiceManager().IsServiceLoaded<IEnvironmentService>())
            {
                Service<IEnvironmentService>.Get().SetSelectedObject(item, null);
            }
        }

        /// <summary>
        /// A category's new label becomes its name; a default category and the other nodes keep
        /// theirs.
        /// </summary>
        private void controlCategoryTreeView_AfterLabelEdit(TreeControl tc, LabelEditEventArgs e)
        {
            if (!(e.Node.Tag is ControlCategory category) || category.Default || string.IsNullOrWhiteSpace(e.Label))
            {
                e.Cancel = true;
                return;
            }
            category.Name = e.Label;
        }

        protected virtual void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            object item = _controlCategoryTreeView.SelectedNode?.Tag;
            var category = item as ControlCategory;
            _newCategoryMenuItem.Visible = ShowDefaultMenuItems;
            _copyCategoryMenuItem.Visible = ShowDefaultMenuItems && category != null;
            _deleteCategoryMenuItem.Visible = ShowDefaultMenuItems && category != null;
            _deleteCategoryMenuItem.Enabled = category != null && !category.Default;
            _resetTableMenuItem.Visible = item is ControlTable;
            e.Cancel = _project == null || !contextMenuStrip1.Items.Cast<ToolStripItem>().Any(i => i.Available);
        }

        /// <summary>
        /// The new category is of the selected node's type, or a control category.
        /// </summary>
        private void newCategoryMenuItem_Click(object sender, EventArgs e)
        {
            var type = selectedCategoryType();
            string name = type == ControlCategoryType.ControlCategory ? "New control category" : "New domain settings";
            var category = new ControlCategory(uniqueName(name), type, false);
            _project.AddItem(category);
            category.ProjectLoaded(_project);
        }

        private void copyCategoryMenuItem_Click(object sender, EventArgs e)
        {
            if (!(_controlCategoryTreeView.SelectedNode?.Tag is ControlCategory category))
                return;
            var copy = (ControlCategory)category.Clone();
            copy.Name = uniqueName(category.Name);
            _project.AddItem(copy);
            copy.ProjectLoaded(_project);
        }

        private void deleteCategoryMenuItem_Click(object sender, EventArgs e)
        {
            if (!(_controlCategoryTreeView.SelectedNode?.Tag is ControlCategory category) || category.Default)
                return;
            if (MessageBox.Show($"Delete the category '{category.Name}'?", Application.ProductName,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                _project.RemoveItem(category);
            }
        }

        /// <summary>
        /// Sets every property of the selected table back to its declared default.
        /// </summary>
        private void resetTableMenuItem_Click(object sender, EventArgs e)
        {
            if (!(_controlCategoryTreeView.SelectedNode?.Tag is ControlTable table))
                return;
            foreach (var property in ControlTableManager.GetSerializableProperties(table.GetType(), false))
            {
                ControlTableManager.ResetToDefault(property, table);
            }
            controlCategoryTreeView_AfterSelect(_controlCategoryTreeView, new NodeEventArgs(_controlCategoryTreeView.SelectedNode));
        }

        private ControlCategoryType selectedCategoryType()
        {
            for (Node node = _controlCategoryTreeView.SelectedNode; node != null; node = node.Parent)
            {
                if (node.Tag is ControlCategory category)
                    return category.CategoryType;
            }
            Node selected = _controlCategoryTreeView.SelectedNode;
            return selected != null && _controlCategoryTreeView.Nodes.IndexOf(selected) == 1
                ? ControlCategoryType.DomainSettingsCategory
                : ControlCategoryType.ControlCategory;
        }

        private string uniqueName(string name)
        {
            var names = _project.GetItems<ControlCategory>().Select(c => c.Name).ToList();
            string candidate = name;
            for (int i = 2; names.Contains(candidate); i++)
                candidate = $"{name} ({i})";
            return candidate;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_projectService != null)
                    _projectService.ActiveProjectChanged -= projectService_ActiveProjectChanged;
                setProjectEventsOff();
            }
            base.Dispose(disposing);
        }

        private void setProjectEventsOff()
        {
            if (_project != null)
            {
                _project.ItemAdded -= project_ItemsChanged;
                _project.ItemRemoved -= project_ItemsChanged;
            }
        }

        private void initializeComponent()
        {
            _controlCategoryTreeView = new TreeControl();
            contextMenuStrip1 = new ContextMenuStrip();
            _toolStrip = new ToolStrip();
            _pricelistButton = new ToolStripButton();
            _newCategoryMenuItem = new ToolStripMenuItem("New category", null, newCategoryMenuItem_Click);
            _copyCategoryMenuItem = new ToolStripMenuItem("Copy", null, copyCategoryMenuItem_Click);
            _deleteCategoryMenuItem = new ToolStripMenuItem("Delete", null, deleteCategoryMenuItem_Click);
            _resetTableMenuItem = new ToolStripMenuItem("Reset to default values", null, resetTableMenuItem_Click);
            SuspendLayout();

            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {_newCategoryMenuItem, _copyCategoryMenuItem, _deleteCategoryMenuItem, _resetTableMenuItem});
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;

            // The project pricelists are edited in ValueModel.UI's ProjectPricelistsEditorDialog.
            _pricelistButton.Text = "Pricelists";
            _pricelistButton.Enabled = false;
            _pricelistButton.Click += (s, e) => new ValueModel.UI.ProjectPricelistsEditorDialog(_project).ShowDialog(this);
            _toolStrip.Items.Add(_pricelistButton);
            _toolStrip.Dock = DockStyle.Top;

            _controlCategoryTreeView.Dock = DockStyle.Fill;
            _controlCategoryTreeView.AfterSelect += controlCategoryTreeView_AfterSelect;
            _controlCategoryTreeView.AfterLabelEdit += controlCategoryTreeView_AfterLabelEdit;

            Controls.Add(_controlCategoryTreeView);
            Controls.Add(_toolStrip);
            Name = "CategoryExplorerControl";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
