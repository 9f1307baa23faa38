using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>Raised when the model shown is saved.</summary>
    public delegate void ModelSavedEventHandler(object sender, PropertyChangedEventArgs e, Model model);

    /// <summary>
    /// Shows the items of the active model (sets, parameters, variables, constraints) in a tree with
    /// their properties beside it, and runs the steps of SolveBuildAction on the model: write the
    /// model file, build the LP file, solve it with the solver chosen in the settings.
    /// </summary>
    public class ModelExplorerControl : UserControl
    {
        private ToolStrip _toolStrip;
        private ToolStripButton _newModelButton;
        private ToolStripButton _buildButton;
        private ToolStripButton _solveButton;
        private SplitContainer _splitContainer;
        private TreeView _itemsTreeView;
        private PropertyGrid _propertyGrid;
        private ModelManager _modelManager;
        private Model _model;

        public ModelExplorerControl()
        {
            InitializeComponent();
        }

        /// <summary>Raised when the user asks for a new model.</summary>
        public event EventHandler NewModel;

        /// <summary>Raised when the model shown has been saved.</summary>
        public event ModelSavedEventHandler ModelSaved;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode || !ServiceManager.Instance.IsServiceLoaded<IOptimizationService>())
            {
                return;
            }
            _modelManager = (ModelManager)Service<IOptimizationService>.Get();
            _modelManager.ModelChanged += modelManager_ModelChanged;
            showModel(_modelManager.ActiveModel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _modelManager != null)
            {
                _modelManager.ModelChanged -= modelManager_ModelChanged;
                showModel(null);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs one step on the active model: GenerateZimpl and GenerateAmpl write the model file
        /// only, BuildLp also the LP file, SolveModel builds and solves. The results of a solve are
        /// kept on the model manager until the user saves them.
        /// </summary>
        public SolverResult Run(SolveBuildAction action)
        {
            var projectModel = _modelManager.ProjectModel;
            var solverManager = _modelManager.SolverManager;
            solverManager.InstantiateParser(_model.ModelingLanguage);
            bool onlyModelFile = action == SolveBuildAction.GenerateZimpl || action == SolveBuildAction.GenerateAmpl;
            if (!solverManager.Build(projectModel, onlyModelFile, () => false) || action != SolveBuildAction.SolveModel)
            {
                return null;
            }
            var result = solverManager.Solve(projectModel, SolverManager.GetLpSolverName());
            _modelManager.UnsavedOptimizationResult = result?.OptimizationResult;
            return result;
        }

        private void modelManager_ModelChanged(object sender, EventArgs e)
        {
            showModel(_modelManager.ActiveModel);
        }

        private void showModel(Model model)
        {
            if (_model != null)
            {
                _model.PropertyChanged -= model_PropertyChanged;
            }
            _model = model;
            _itemsTreeView.Nodes.Clear();
            _propertyGrid.SelectedObject = null;
            _buildButton.Enabled = _solveButton.Enabled = model != null;
            if (model == null)
            {
                return;
            }
            model.PropertyChanged += model_PropertyChanged;
            TreeNode root = _itemsTreeView.Nodes.Add(model.Name);
            root.Tag = model;
            addItems(root, "Sets", model.Sets);
            addItems(root, "Parameters", model.Parameters);
            addItems(root, "Variables", model.Variables);
            addItems(root, "Constraints", model.Constraints);
            root.Expand();
        }

        private static void addItems(TreeNode root, string text, IEnumerable items)
        {
            TreeNode folder = root.Nodes.Add(text);
            foreach (ModelItem item in items)
            {
                folder.Nodes.Add(item.Name).Tag = item;
            }
        }

        private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChanged" && ModelSaved != null)
            {
                ModelSaved(this, e, _model);
            }
        }

        private void itemsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            _propertyGrid.SelectedObject = e.Node.Tag;
        }

        private void newModelButton_Click(object sender, EventArgs e)
        {
            NewModel?.Invoke(this, EventArgs.Empty);
        }

        private void runButton_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                Run(sender == _solveButton ? SolveBuildAction.SolveModel : SolveBuildAction.BuildLp);
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog(this);
            }
            finally
            {
                Cursor = Cursors.Default;
                showModel(_model);
            }
        }

        private void InitializeComponent()
        {
            _toolStrip = new ToolStrip();
            _newModelButton = new ToolStripButton("New model");
            _buildButton = new ToolStripButton("Build");
            _solveButton = new ToolStripButton("Solve");
            _splitContainer = new SplitContainer();
            _itemsTreeView = new TreeView();
            _propertyGrid = new PropertyGrid();
            _splitContainer.Panel1.SuspendLayout();
            _splitContainer.Panel2.SuspendLayout();
            _splitContainer.SuspendLayout();
            SuspendLayout();

            _newModelButton.Click += newModelButton_Click;
            _buildButton.Click += runButton_Click;
            _solveButton.Click += runButton_Click;
            _toolStrip.Items.AddRange(new ToolStripItem[] { _newModelButton, _buildButton, _solveButton });
            _itemsTreeView.Dock = DockStyle.Fill;
            _itemsTreeView.HideSelection = false;
            _itemsTreeView.AfterSelect += itemsTreeView_AfterSelect;
            _propertyGrid.Dock = DockStyle.Fill;
            _splitContainer.Dock = DockStyle.Fill;
            _splitContainer.Orientation = Orientation.Horizontal;
            _splitContainer.Panel1.Controls.Add(_itemsTreeView);
            _splitContainer.Panel2.Controls.Add(_propertyGrid);

            Controls.Add(_splitContainer);
            Controls.Add(_toolStrip);
            Name = "ModelExplorerControl";
            _splitContainer.Panel1.ResumeLayout(false);
            _splitContainer.Panel2.ResumeLayout(false);
            _splitContainer.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
