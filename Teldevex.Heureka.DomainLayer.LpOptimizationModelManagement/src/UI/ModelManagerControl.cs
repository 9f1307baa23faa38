/*
 * Shows the optimization model files (.hops) found under a common model folder and under the
 * project's models folder as a tree. It lets the user open, copy, rename, delete and drag models
 * between folders, create folders, and start the new-model wizard. Each node's Tag holds the full
 * path of its file or folder, or a marker string for the notice node. A node's kind is worked out
 * from that path and the file system each time it is asked for. That kind is a flag mask that
 * decides which toolbar buttons and context menu items are enabled. Reloads go through
 * refreshModels, which stores a path in _prevSelectedNode. loadModels then rebuilds the tree and
 * collapseTreeView reopens only the branch that leads to that path.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    using Properties = Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties.Resources;

    public partial class ModelManagerControl : UserControl
    {
        #region Private Fields

        /// <summary>
        /// Set through SetProject. getDirectories casts it to Project, and the delete and wizard
        /// code read and replace its ProjectModel item, so it must be set before Load runs.
        /// </summary>
        private IProject _project;

        /// <summary>
        /// Resolved in the Load handler and used by executeCommand to run commands, so commands
        /// cannot run before the control has loaded.
        /// </summary>
        private IEnvironmentService _environmentService;
        /// <summary>
        /// Stays null until Load has run; projectPropertyChanged checks it so that a save event
        /// arriving earlier does nothing.
        /// </summary>
        private ModelManager _modelManager;
        /// <summary>
        /// Only assigned when the default model folder exists on disk. Otherwise it keeps its old
        /// value, null at first, and loadModels skips it while fileExistInTree treats it as empty.
        /// </summary>
        private string _commonFolder;

        /// <summary>
        /// The project directory combined with the configured relative path. It stays null while
        /// the project has no directory, which makes loadModels show the save-project notice
        /// instead.
        /// </summary>
        private string _projectModelsFolder;

        /// <summary>
        /// Full path of the node to select again after a reload or collapse. hasSelectedChildNode
        /// also reads it while the tree is being expanded, so it must be set before ExpandAll runs.
        /// </summary>
        private string _prevSelectedNode;

        /// <summary>
        /// Tag value of the notice node. isVirtualNode compares against it so that the path-based
        /// checks never treat the notice as a file or folder.
        /// </summary>
        private static readonly string _saveProjectNotice = "saveProjectNotice";

        #endregion Private Fields

        #region Constructors

        public ModelManagerControl()
        {
            // Must run first, because every control field used below is created inside
            // InitializeComponent.
            InitializeComponent();

            // Only for the toolstrip menu
            _copyModelButton.Tag = TreeNodeItemType.ModelItem;
            // Each Tag is a mask of the node kinds for which the item is enabled. refreshMenus
            // enables an item only when (Tag & mask) == mask, and disables any item whose Tag is
            // not a TreeNodeItemType, such as the empty strings set by the designer.
            _viewToolStripButton.Tag = TreeNodeItemType.ModelItem;
            _deleteToolStripButton.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem;
            _newFolderButton.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem | TreeNodeItemType.RootFolderItem;
            _modelWizardButton.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem | TreeNodeItemType.RootFolderItem;
            _collapseButton.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem | TreeNodeItemType.RootFolderItem | TreeNodeItemType.MiscItem;
            _expandButton.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem | TreeNodeItemType.RootFolderItem | TreeNodeItemType.MiscItem;
            _refreshButton.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem | TreeNodeItemType.RootFolderItem | TreeNodeItemType.MiscItem;

            // The context menu items use the same mask scheme and are checked in a second loop
            // inside refreshMenus. The create-model item gets no mask, so refreshMenus also
            // disables it.
            _viewToolStripMenuItem.Tag = TreeNodeItemType.ModelItem;
            _copyToolStripMenuItem.Tag = TreeNodeItemType.ModelItem;
            _renameToolStripMenuItem.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem;
            _deleteToolStripMenuItem.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem;
            _refreshToolStripMenuItem.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem | TreeNodeItemType.RootFolderItem;
            _newFolderToolStripMenuItem.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem | TreeNodeItemType.RootFolderItem;
            _openFileExplorerToolStripMenuItem.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem | TreeNodeItemType.RootFolderItem;
            _openWizardToolStripMenuItem.Tag = TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem | TreeNodeItemType.RootFolderItem;

            // Just temporary hidden
            _createModelToolStripMenuItem.Visible = false;


            // A right click does not change the TreeView selection by itself. Selecting the
            // clicked node here makes the context menu commands act on that node, and the
            // resulting AfterSelect also refreshes which items are enabled.
            _modelsTreeView.NodeMouseClick +=
                (sender, args) => { _modelsTreeView.SelectedNode = args.Node; };


            // A save in the explorer reloads the tree. Its new-model request opens the wizard with
            // an intro page first.
            modelExplorerControl.ModelSaved += modelExplorerControl_onModelSaved;
            modelExplorerControl.NewModel += modelExplorerControl_onNewModel;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Gives callers the embedded explorer shown in the left panel of the split container.
        /// </summary>
        public ModelExplorerControl GetModelExplorerControl()
        {
            return modelExplorerControl;
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old project to the new one, so only the
        /// current project can trigger reloads. Passing null just unsubscribes.
        /// </summary>
        public void SetProject(Project project)
        {
            if (_project != null)
            {
                _project.PropertyChanged -= projectPropertyChanged;
            }

            _project = project;

            if (_project != null)
            {
                _project.PropertyChanged += projectPropertyChanged;
            }
        }

        #endregion Public Methods

        #region Private Methods

        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        private void projectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // When a project is saved its directory may now exist. The folders are resolved again,
            // and the project models folder may be created, before the tree is rebuilt.
            if (sender is Project)
            {
                if (e.PropertyName == "ProjectSaved" && _modelManager != null)
                {
                    // Looking for project directory
                    getDirectories();
                    loadModels();
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree with redrawing suspended. The common folder is added first if it
        /// exists. Then comes either the project models folder or a single notice node. Finally the
        /// tree is collapsed back onto _prevSelectedNode, which undoes the full expansion that
        /// loadDirectory applies to each root.
        /// </summary>
        private void loadModels()
        {
            // Load tree views
            _modelsTreeView.BeginUpdate();
            _modelsTreeView.Nodes.Clear();
            if (Directory.Exists(_commonFolder))
            {
                loadDirectory(_commonFolder);
            }

            if (Directory.Exists(_projectModelsFolder))
            {
                loadDirectory(_projectModelsFolder);
            }
            else
            {
                // Add item informing the user to save project so that the directory can be created
                var node =new TreeNode("Save project to create project folder")
                {
                    Tag = _saveProjectNotice,
                    StateImageIndex = 2
                };
                
                // State image 2 is the warning icon in imageList1. The marker Tag makes every node
                // kind check treat this node as MiscItem.
                _modelsTreeView.Nodes.Add(node);
            }

            _modelsTreeView.EndUpdate();
            collapseTreeView(_prevSelectedNode);
        }

        private void loadDirectory(string dir)
        {
            // Adds the folder as a top-level node, so isRootFolder counts it as a root. Its files
            // and then its nested folders are loaded beneath it.
            DirectoryInfo d = new DirectoryInfo(dir);
            TreeNode t = _modelsTreeView.Nodes.Add(d.Name);
            t.Tag = d.FullName;
            t.StateImageIndex = 0;
            // Folders sort before models. The sorter is assigned again for each root, and the
            // assignment makes the tree re-sort its nodes.
            _modelsTreeView.TreeViewNodeSorter = new NodeSorter();

            loadFiles(dir, t);
            loadSubDirectories(dir, t);
            t.Expand();
        }

        /// <summary>
        /// Adds a child node only for files whose extension is .hops in any letter case. The node
        /// text drops the extension, so "Plan.HOPS" shows as "Plan", and the Tag keeps the full
        /// path.
        /// </summary>
        private static void loadFiles(string dir, TreeNode td)
        {

            foreach (string fileInPath in Directory.GetFiles(dir))
            {
                FileInfo fInfo = new FileInfo(fileInPath);
                if (string.Equals(fInfo.Extension, ".hops", StringComparison.OrdinalIgnoreCase))
                {
                    var t = new TreeNode(fInfo.Name.Substring(0, fInfo.Name.Length - fInfo.Extension.Length));
                    t.Tag = fInfo.FullName;
                    t.StateImageIndex = 1;
                    td.Nodes.Add(t);
                }
            }
        }

        /// <summary>
        /// Walks depth first. Each subfolder node gets its model files before its own subfolders
        /// are visited, so the whole directory tree under dir is mirrored.
        /// </summary>
        private void loadSubDirectories(string dir, TreeNode td)
        {
            // Get sub directories
            foreach (string subDirPath in Directory.GetDirectories(dir))
            {
                DirectoryInfo subDirInfo = new DirectoryInfo(subDirPath);
                TreeNode t = new TreeNode(subDirInfo.Name);
                t.Tag = subDirInfo.FullName;
                t.StateImageIndex = 0;
                td.Nodes.Add(t);
                loadFiles(subDirPath, t);
                loadSubDirectories(subDirPath, t);
            }
        }

        /// <summary>
        /// Ignores nodes that are not models. If the file has vanished from disk, the tree is
        /// reloaded with nothing remembered for selection. Otherwise an open command is built for
        /// the active project and run through the command manager.
        /// </summary>
        private void openModel(TreeNode tn)
        {
            if (tn == null || !isModel(tn))
            {
                return;
            }

            var fInfo = new FileInfo(tn.Tag as string ?? throw new InvalidOperationException());
            if (!fInfo.Exists)
            {
                refreshModels("");
                return;
            }

            if (!string.Equals(fInfo.Extension, ".hops", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var command = new OpenModelCommand(Service<IProjectService>.Get().ActiveProject, fInfo.FullName);
            executeCommand(command);
        }

        /// <summary>
        /// Any exception from the command is shown in an error dialog instead of escaping from the
        /// UI event handler.
        /// </summary>
        private void executeCommand(ICommand command)
        {
            try
            {
                _environmentService.CommandManager.ExecuteCommand(command);
            }
            catch (Exception ex)
            {
                BaseLayer.HeurekaForms.ErrorDialog errorDialog = new BaseLayer.HeurekaForms.ErrorDialog(ex, true);
                errorDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Services are only resolved at run time, so the control can load in the designer without
        /// them.
        /// </summary>
        private void modelManagerControl_Load(object sender, EventArgs e)
        {
            if (!DesignMode)
            {
                _environmentService = Service<IEnvironmentService>.Get();
                _modelManager = (ModelManager)Service<IOptimizationService>.Get();
                getDirectories();
                loadModels();
                // Selects the node whose Tag exactly equals the active model's file name. If there
                // is no active model or no node matches, the first visible node is selected
                // instead.
                var selectedNode = (_modelManager.ActiveModel == null) ? null : getNodeByPath(_modelManager.ActiveModel.FileName, _modelsTreeView.Nodes);
                _modelsTreeView.SelectedNode = selectedNode ?? _modelsTreeView.TopNode;
                _modelsTreeView.SelectedNode.EnsureVisible();
            }
        }

        /// <summary>
        /// Reads the directory settings. A common folder that is missing leaves _commonFolder
        /// unchanged. When the project directory exists, the models subfolder is created on disk if
        /// it is missing, so loadModels can list it.
        /// </summary>
        private void getDirectories()
        {
            var appSettings = AppSettingsManager.Settings<DirectorySettings>();

            if (Directory.Exists(_modelManager.GetDefaultModelFolder()))
            {
                _commonFolder = _modelManager.GetDefaultModelFolder();
            }

            string projectDir = ((Project)_project).Directory;
            if (Directory.Exists(projectDir))
            {
                _projectModelsFolder = Path.Combine(projectDir, appSettings.ProjectModelsRelativePath);
                if (!Directory.Exists(_projectModelsFolder))
                {
                    Directory.CreateDirectory(_projectModelsFolder);
                }
            }
        }

        private void deleteToolStripButton_Click(object sender, EventArgs e)
        {
            deleteSelection(_modelsTreeView.SelectedNode);
        }

        /// <summary>
        /// Shows an OK-only exclamation box whose caption comes from the resource strings.
        /// </summary>
        private static void showWarning(string message)
        {
            MessageBox.Show(message, Properties.ModelManagerControl_showWarning_Action_not_allowed,
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        private static void showInfo(string message)
        {
            MessageBox.Show(message, "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// The steps run in this order: return on no node; refuse roots; find the active project
        /// model's file name, or an empty string if there is none; reject other node kinds; ask for
        /// confirmation; then refuse to delete the active model, or a folder that has subfolders or
        /// holds the active model. A successful delete removes only the node and does not reload
        /// the tree.
        /// </summary>
        private void deleteSelection(TreeNode tn)
        {
            if (tn == null)
            {
                return;
            }

            if (isRootFolder(tn))
            {
                showWarning(@"Root folder may not be removed.");
                return;
            }

            ProjectModel projectModel = (ProjectModel)_project.GetItem(typeof(ProjectModel));
            string fileName = projectModel == null ? string.Empty : projectModel.Filename;

            // The notice node and any other MiscItem end up here and cause an ArgumentException.
            // Roots were already turned away above.
            if ((getTreeNodeItemType(tn) & (TreeNodeItemType.ModelItem | TreeNodeItemType.FolderItem)) == 0)
            {
                throw new ArgumentException(@"Deleting a node of this type is not possible");
            }

            string deleteItemName;
            if (isModel(tn))
            {
                deleteItemName = tn.Text;
            }
            else if (isFolder(tn))
            {
                deleteItemName = string.Format("{0}{1}", tn.Text, Properties.ModelManagerControl_deleteAndContent);
            }
            else
            {
                throw new ArgumentException($@"Deleting a node of this type is not possible: '{tn.GetType()}'");
            }

            // confirmAction uses No as the default button, so pressing Enter cancels.
            if (confirmAction(Properties.ModelManagerControl_deleteSelection_DeleteCaption,
                string.Format(Properties.ModelManagerControl_deleteInquiry, deleteItemName)) !=
                DialogResult.Yes)
            {
                return;
            }

            if (isModel(tn))
            {
                FileInfo fi = new FileInfo(tn.Tag as string ?? throw new InvalidOperationException());

                // This is an exact, case-sensitive match against the active project model's file.
                // For that model a warning is shown and nothing is deleted.
                if (string.Equals(fi.FullName, fileName))
                {
                    showWarning(Properties.ModelManagerControl_deleteSelection_warning_deleteactivemodel);
                    return;
                }

                fi.Delete();
                tn.Remove();
            }
            else if (isFolder(tn))
            {
                DirectoryInfo di = new DirectoryInfo(tn.Tag as string ?? throw new InvalidOperationException());

                // Because folders with subfolders are refused here, the check of direct files
                // below covers every file that the recursive delete would remove. That includes
                // files that are not models.
                if (di.GetDirectories().Length != 0)
                {
                    showWarning(Properties.ModelManagerControl_deleteSelection_warning_deletesubdirectories);
                    return;
                }

                if (hasDirectoryActiveModel(di.GetFiles(), fileName))
                {
                    showWarning(Properties.ModelManagerControl_deleteSelection_warning_deletefolder);
                    return;
                }

                di.Delete(true);
                tn.Remove();
            }
        }

        /// <summary>
        /// Compares full paths ignoring case and returns on the first match. An empty
        /// modelFilename, used when the project has no model, matches no real file.
        /// </summary>
        private bool hasDirectoryActiveModel(FileInfo[] files, string modelFilename)
        {
            foreach (FileInfo fInfo in files)
            {
                if (string.Equals(fInfo.FullName, modelFilename, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// Yes/No question box with the second button, No, as the default.
        /// </summary>
        private static DialogResult confirmAction(string caption, string message)
        {
            return MessageBox.Show(message, caption, MessageBoxButtons.YesNo,
                 MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }

        /// <summary>
        /// Opens the selected node. Non-model nodes are ignored by openModel.
        /// </summary>
        private void modelsTreeView_DoubleClick(object sender, EventArgs e)
        {
            if (!(sender is TreeView tv))
            {
                return;
            }

            TreeNode tn = tv.SelectedNode;
            openModel(tn);
        }

        /// <summary>
        /// This also runs when code changes SelectedNode, for example during drag-over or collapse,
        /// so the enabled items always follow the current selection.
        /// </summary>
        private void modelsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            refreshMenus();
        }

        private void viewToolStripButton_Click(object sender, EventArgs e)
        {
            TreeNode tn = _modelsTreeView.SelectedNode;
            openModel(tn);
        }

        private void refreshMenus()
        {
            var mask = getTreeNodeItemType(_modelsTreeView.SelectedNode);
            refreshMenus(mask);
        }

        /// <summary>
        /// Example: with a folder selected the mask is FolderItem (2). The copy button's mask
        /// ModelItem (1) gives 1 &amp; 2 = 0, so it is disabled. The new-folder button's mask 7
        /// gives 7 &amp; 2 = 2, so it is enabled. With no selection the mask is None (0), and every
        /// item with a mask gets enabled. Separators are neither buttons nor menu items, so they
        /// are left alone.
        /// </summary>
        private void refreshMenus(TreeNodeItemType mask)
        {
            foreach (ToolStripButton tsb in modelsToolStrip.Items.OfType<ToolStripButton>())
            {
                object tag = tsb.Tag;
                if (!(tag is TreeNodeItemType))
                {
                    tsb.Enabled = false;
                    continue;
                }
                var itemType = (TreeNodeItemType)tag;
                if ((itemType & mask) == mask)
                {
                    tsb.Enabled = true;
                }
                else
                {
                    tsb.Enabled = false;
                }
            }

            foreach (ToolStripMenuItem tsmi in modelsContextMenuStrip.Items.OfType<ToolStripMenuItem>())
            {
                object tag = tsmi.Tag;
                if (!(tag is TreeNodeItemType))
                {
                    tsmi.Enabled = false;
                    continue;
                }
                var itemType = (TreeNodeItemType)tag;
                if ((itemType & mask) == mask)
                {
                    tsmi.Enabled = true;
                }
                else
                {
                    tsmi.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Compares the Tag with the marker by string value. Only the notice node created in
        /// loadModels carries it.
        /// </summary>
        private static bool isVirtualNode(TreeNode tn)
        {
            if (Equals(tn.Tag, _saveProjectNotice))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides by the extension of the Tag path only, without checking that the file exists. A
        /// Tag that is not a string throws InvalidOperationException.
        /// </summary>
        private static bool isModel(TreeNode tn)
        {
            if (tn == null)
            {
                return false;
            }

            if (isVirtualNode(tn))
            {
                return false;
            }

            var fInfo = new FileInfo(tn.Tag as string ?? throw new InvalidOperationException());
            if (string.Equals(fInfo.Extension, ".hops", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any top-level node other than the notice node is a root, meaning the common or the
        /// project models folder.
        /// </summary>
        private static bool isRootFolder(TreeNode tn)
        {
            if (tn == null)
            {
                return false;
            }

            if (isVirtualNode(tn))
            {
                return false;
            }

            return tn.Parent == null;
        }

        /// <summary>
        /// Asks the file system each time, so a folder that was removed outside the application
        /// stops counting as a folder. Root nodes pass this check as well.
        /// </summary>
        private static bool isFolder(TreeNode tn)
        {
            if (tn == null)
            {
                return false;
            }

            if (isVirtualNode(tn))
            {
                return false;
            }

            return Directory.Exists((string)tn.Tag);
        }

        /// <summary>
        /// The order matters. Roots are tested before folders because roots also pass isFolder. A
        /// missing folder whose name lacks .hops, and the notice node, fall through to MiscItem.
        /// </summary>
        private static TreeNodeItemType getTreeNodeItemType(TreeNode tn)
        {
            if (tn == null)
            {
                return TreeNodeItemType.None;
            }

            if (isRootFolder(tn))
            {
                return TreeNodeItemType.RootFolderItem;
            }

            if (isFolder(tn))
            {
                return TreeNodeItemType.FolderItem;
            }

            if (isModel(tn))
            {
                return TreeNodeItemType.ModelItem;
            }

            return TreeNodeItemType.MiscItem;
        }
        #endregion Private Methods

        /// <summary>
        /// Each value is a single bit, so menu masks can combine several kinds with | and
        /// refreshMenus can test them with &amp;.
        /// </summary>
        [Flags]
        private enum TreeNodeItemType
        {
            None = 0,
            ModelItem = 1 << 0,
            FolderItem = 1 << 1,
            RootFolderItem = 1 << 2,
            MiscItem = 1 << 3
        }

        /// <summary>
        /// Passes the selected node's path so the reload selects it again. A node without a string
        /// Tag, or no selection, passes an empty string, which matches no node.
        /// </summary>
        private void _refreshButton_Click(object sender, EventArgs e)
        {
            if (_modelsTreeView.SelectedNode != null)
            {
                refreshModels(_modelsTreeView.SelectedNode.Tag as string ?? string.Empty);
            }
            else
            {
                refreshModels("");
            }
        }

        /// <summary>
        /// The path must be stored before loadModels, because loadModels hands _prevSelectedNode to
        /// collapseTreeView.
        /// </summary>
        private void refreshModels(string selectedNodeTag)
        {
            _prevSelectedNode = selectedNodeTag;
            loadModels();
        }

        private void newFolderButton_Click(object sender, EventArgs e)
        {
            addNewFolder(_modelsTreeView.SelectedNode);
        }

        /// <summary>
        /// A selected model is replaced by its parent folder. Only root or ordinary folders then go
        /// on to the name prompt. The trimmed name is created as a subfolder, and the reload
        /// selects it. Example: with a model in folder A selected and " New " typed, A\New is
        /// created and selected.
        /// </summary>
        private void addNewFolder(TreeNode tn)
        {
            if (tn == null)
            {
                return;
            }

            if ((getTreeNodeItemType(tn) & TreeNodeItemType.ModelItem) == TreeNodeItemType.ModelItem)
            {
                tn = tn.Parent;
            }

            if ((getTreeNodeItemType(tn) & (TreeNodeItemType.RootFolderItem | TreeNodeItemType.FolderItem)) > 0)
            {
                DirectoryInfo di = new DirectoryInfo(tn.Tag as string ?? throw new InvalidOperationException());
                TextInputDialog td = new TextInputDialog(Properties.ModelManagerControl_addNewFolder_Create_new_folder,
                    Properties.ModelManagerControl_addNewFolder_Enter_name_of_new_folder,
                    Properties.ModelManagerControl_addNewFolder_New_folder,
                    false, null);
                if (td.ShowDialog() == DialogResult.OK)
                {
                    di.CreateSubdirectory(td.InputText.Trim());
                    string newPath = Path.Combine(di.FullName, td.InputText.Trim());
                    refreshModels(newPath);
                }
            }
        }

        /// <summary>
        /// Expands every node with redrawing suspended, then scrolls so the selected node stays in
        /// view.
        /// </summary>
        private void expandButton_Click(object sender, EventArgs e)
        {
            _modelsTreeView.BeginUpdate();
            _modelsTreeView.ExpandAll();
            if (_modelsTreeView.SelectedNode != null)
            {
                _modelsTreeView.SelectedNode.EnsureVisible();
            }

            _modelsTreeView.EndUpdate();
        }

        /// <summary>
        /// Collapses onto the selected node's path. With nothing selected it passes an empty
        /// string, which ends with every node collapsed.
        /// </summary>
        private void collapseButton_Click(object sender, EventArgs e)
        {
            if (_modelsTreeView.SelectedNode == null)
            {
                collapseTreeView("");
            }
            else
            {
                collapseTreeView(_modelsTreeView.SelectedNode.Tag as string);
            }
        }

        /// <summary>
        /// Collapses everything, then expands all with a BeforeExpand filter that cancels any node
        /// without a descendant tagged with the remembered path. The filter is removed right
        /// afterwards so later user expansions are not blocked. Example: for Root\A\m.hops, Root
        /// and A open while a sibling B stays closed. If no node matches, everything stays
        /// collapsed and the selection is cleared.
        /// </summary>
        private void collapseTreeView(string selectedNode)
        {
            _prevSelectedNode = selectedNode;
            _modelsTreeView.BeginUpdate();
            _modelsTreeView.CollapseAll();
            _modelsTreeView.BeforeExpand += checkForSelectedChildNode;
            _modelsTreeView.ExpandAll();
            _modelsTreeView.BeforeExpand -= checkForSelectedChildNode;
            _modelsTreeView.SelectedNode = getNodeByPath(_prevSelectedNode, _modelsTreeView.Nodes);
            _modelsTreeView.SelectedNode?.EnsureVisible();
            _modelsTreeView.EndUpdate();
        }

        private void checkForSelectedChildNode(object sender, TreeViewCancelEventArgs e)
        {
            if (!hasSelectedChildNode(e.Node))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Searches all descendants depth first, comparing Tags with the remembered path. As a side
        /// effect it selects the matching child. A null remembered path never matches, so nothing
        /// expands.
        /// </summary>
        private bool hasSelectedChildNode(TreeNode tn)
        {
            if (tn.Nodes.Count == 0 || _prevSelectedNode == null)
            {
                return false;
            }

            foreach (TreeNode chtn in tn.Nodes)
            {
                if (Equals(chtn.Tag, _prevSelectedNode))
                {
                    _modelsTreeView.SelectedNode = chtn;
                    return true;
                }
                if (hasSelectedChildNode(chtn))
                {
                    return true;
                }
            }
            return false;
        }

        private void _createModelToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void _newFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            addNewFolder(_modelsTreeView.SelectedNode);
        }

        private void _deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            deleteSelection(_modelsTreeView.SelectedNode);
        }

        private void _copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            copySelectedNode();
        }

        /// <summary>
        /// Copies the selected model file into its own folder under the first free name, adds a
        /// node for the copy under the same parent without reloading, and selects it. Nodes that
        /// are not models, and files that no longer exist, are ignored.
        /// </summary>
        private void copySelectedNode()
        {
            TreeNode tn = _modelsTreeView.SelectedNode;
            if (!isModel(tn))
            {
                return;
            }

            FileInfo fInfo = new FileInfo(tn.Tag as string ?? string.Empty);
            if (!fInfo.Exists || fInfo.DirectoryName == null)
            {
                return;
            }

            string fnBase = fInfo.Name.Substring(0, fInfo.Name.Length - fInfo.Extension.Length);
            FileInfo newFile;
            // i is bumped before each retry, so the first attempt has no number and the second
            // uses " (2)". Example: "Plan" gives "Plan" + copy suffix + ".hops", then "Plan" +
            // copy suffix + " (2).hops", and so on while the name exists.
            int i = 1;
            string addition = string.Empty;
            do
            {
                newFile = new FileInfo(Path.Combine(fInfo.DirectoryName, fnBase + Properties.ModelManagerControl_copySelectedNode_Copy + addition
                          + fInfo.Extension));
                i = i + 1;
                addition = string.Format(" ({0})", i);
            } while (newFile.Exists);

            fInfo.CopyTo(newFile.FullName);

            TreeNode t = new TreeNode(newFile.Name.Substring(0, newFile.Name.Length - newFile.Extension.Length));
            t.Tag = newFile.FullName;
            t.StateImageIndex = 1;
            tn.Parent.Nodes.Add(t);
            _modelsTreeView.SelectedNode = t;
        }

        /// <summary>
        /// Label editing is switched on only for this edit. modelsTreeView_AfterLabelEdit switches
        /// it off again on every path.
        /// </summary>
        private void _renameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _modelsTreeView.LabelEdit = true;
            _modelsTreeView.SelectedNode.BeginEdit();
        }

        /// <summary>
        /// If CancelCloseOfCurrentModel returns true, no wizard is shown. Otherwise the four model
        /// pages are added after any pages the caller has already added. The completion handler is
        /// attached before the modal dialog opens so that it runs when the wizard finishes.
        /// </summary>
        private void openModelWizard(NewModelWizardHost host)
        {
            // Handle cancelation
            if (_modelManager.CancelCloseOfCurrentModel())
            {
                return;
            }

            host.WizardCompleted += onCompletedWizard;
            host.Add(new WizardPageDecisionVariable());
            host.Add(new WizardPageTargetVariable());
            host.Add(new WizardPageConstraintVariables());
            host.Add(new WizardPageEvenFlowConstraint());

            host.LoadWizard();
            host.ShowDialog();
        }

        private void _openWizardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NewModelWizardHost nmwh = new NewModelWizardHost();
            openModelWizard(nmwh);
        }

        private void _modelWizardButton_Click(object sender, EventArgs e)
        {
            NewModelWizardHost nmwh = new NewModelWizardHost();
            openModelWizard(nmwh);
        }

        /// <summary>
        /// Requests from the explorer start with an intro page ahead of the usual wizard pages.
        /// </summary>
        private void modelExplorerControl_onNewModel(object sender, EventArgs e)
        {
            NewModelWizardHost nmwh = new NewModelWizardHost();
            nmwh.Add(new WizardPageIntroPage());
            openModelWizard(nmwh);

        }

        /// <summary>
        /// Searches parentFolder and all its subfolders for fileName. A null parentFolder (a folder
        /// not set) holds no file.
        /// </summary>
        private static bool fileExistInTree(string parentFolder, string fileName)
        {
            if (parentFolder == null) return false;

            // Check if file exist in parent directory
            if (File.Exists(Path.Combine(parentFolder, fileName)))
            {
                return true;
            }

            // If loop not left, no directory have fileName
            foreach (string subDir in Directory.GetDirectories(parentFolder))
            {
                if (fileExistInTree(subDir, fileName)) // Search child nodes
                {
                    return true;
                }
            }
            // Returns false only after the folder and every nested subfolder have been checked
            // without a match.
            return false;
        }

        /// <summary>
        /// Removes any ProjectModel the project already has before attaching the new one. The
        /// target folder comes from the selection: a model's folder, a folder or root itself, or
        /// otherwise the common folder. A free default name is picked, and a save dialog is
        /// offered.
        /// </summary>
        private void onCompletedWizard(NewModelWizardHost.WizardCompletedEventHandlerArgs e)
        {
            ProjectModel projectModel = (ProjectModel)_project.GetItem(typeof(ProjectModel));
            if (projectModel != null)
            {
                _project.RemoveItem(projectModel);
            }

            Model newModel = e.ConstructedModel;

            string newDirectory;

            if (isModel(_modelsTreeView.SelectedNode))
            {
                FileInfo fInfo = new FileInfo(_modelsTreeView.SelectedNode.Tag as string ?? throw new InvalidOperationException());
                newDirectory = fInfo.DirectoryName ?? _commonFolder;
            }
            else if (isFolder(_modelsTreeView.SelectedNode))
            {
                newDirectory = _modelsTreeView.SelectedNode.Tag as string ?? throw new InvalidOperationException();
            }
            else
            {
                newDirectory = _commonFolder;
            }

            // Bumps n while "Model n" (or "WizardModel n") exists anywhere in the common tree
            // or in the project tree. count is post-incremented, so the first
            // try uses 1. Example: with "Model 1" and "Model 2" in the common tree, the name
            // becomes "Model 3".
            int count = 1;
            string s = e.WizardModel ? "WizardModel " : "Model ";
            string name;
            name = s + count++;

            // Check if model with name already exist, increment number if it do
            // Create new incremented name
            while (fileExistInTree(_commonFolder, name + "." + ModelManager.ModelExtension)
                || fileExistInTree(_projectModelsFolder, name + "." + ModelManager.ModelExtension))
            {
                name = s + count++;
            }

            newModel.FileName = Path.Combine(newDirectory, name + "." + ModelManager.ModelExtension);

            ProjectModel pm = new ProjectModel(_project, newModel);

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.Filter = @"Optimization model|*." + ModelManager.ModelExtension;
            saveFileDialog1.InitialDirectory = newDirectory;
            saveFileDialog1.DefaultExt = ModelManager.ModelExtension;
            saveFileDialog1.FileName = name;

            // After OK the dialog's FileName is a full path. Path.Combine returns a rooted second
            // argument unchanged, so the location the user chose wins over newDirectory.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK && !saveFileDialog1.FileName.Equals(""))
            {
                newModel.FileName = Path.Combine(newDirectory, saveFileDialog1.FileName);
                pm.Model.Save();
                _project.AddItem(pm);
                refreshModels(newModel.FileName);
            }
            else
            {
                // If the dialog is cancelled, the model is still attached to the project under its
                // default path but is not written to disk, and the tree is not reloaded.
                _project.AddItem(pm);
                showInfo(Properties.ModelManagerControl_onCompletedWizard_Model_created_but_not_saved);
            }
        }

        /// <summary>
        /// A null or empty label cancels without a message. e.Label is null when the edit ends
        /// without a change.
        /// </summary>
        private void modelsTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            TreeNode tn = e.Node;

            if (!string.IsNullOrEmpty(e.Label))
            {
                if (e.Label.IndexOfAny(new[] { '@', ',', '!' }) == -1)
                {
                    // Stop editing without canceling the label change.
                    if (isModel(tn))
                    {
                        // The user types the name without an extension and the old extension is
                        // added back. Example: renaming "Plan.hops" to "Plan 2" moves the file to
                        // "Plan 2.hops" in the same folder, then reloads and selects it. An
                        // existing target is refused.
                        FileInfo fInfo = new FileInfo(tn.Tag as string ?? throw new InvalidOperationException());
                        if (fInfo.DirectoryName != null)
                        {
                            string newPath = Path.Combine(fInfo.DirectoryName, e.Label) + fInfo.Extension;
                            FileInfo fi = new FileInfo(newPath);
                            if (!fi.Exists)
                            {
                                fInfo.MoveTo(newPath);
                                _prevSelectedNode = newPath;
                                refreshModels(_prevSelectedNode);
                                e.Node.EndEdit(false);
                            }
                            else
                            {
                                showWarning(Properties.ModelManagerControl_modelsTreeView_AfterLabelEdit_File_already_exists_);
                                e.CancelEdit = true;
                            }

                        }
                    }
                    else if (isFolder(tn))
                    {
                        // A folder is renamed by moving it to a sibling path under the same
                        // parent. An existing target is refused, and on success the tree is
                        // reloaded with the renamed folder selected.
                        var dInfo = new DirectoryInfo(tn.Tag as string ?? throw new InvalidOperationException());
                        if (dInfo.Parent != null)
                        {
                            string newPath = Path.Combine(dInfo.Parent.FullName, e.Label);
                            DirectoryInfo di = new DirectoryInfo(newPath);
                            if (!di.Exists)
                            {
                                dInfo.MoveTo(newPath);
                                _prevSelectedNode = newPath;
                                refreshModels(_prevSelectedNode);
                                e.Node.EndEdit(false);
                            }
                            else
                            {
                                showWarning(Properties.ModelManagerControl_modelsTreeView_AfterLabelEdit_Directory_already_exists_);
                                e.CancelEdit = true;
                            }

                        }
                    }
                    else
                    {
                        // Nodes that are neither models nor existing folders cannot be renamed.
                        e.CancelEdit = true;
                    }
                }
                else
                {
                    // Cancel the label edit action and inform the user.
                    e.CancelEdit = true;
                    showWarning("Invalid tree node label.\nThe invalid characters are: '@', ',', '!'");
                }
            }
            else
            {
                // Cancel the label edit action without informing the user.
                e.CancelEdit = true;
            }

            // Runs after every branch, so labels cannot be edited again until the rename command
            // is used.
            _modelsTreeView.LabelEdit = false;
        }

        private void modelsTreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Enable movement of items in the tree view
            if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
            {
                // Starts a move drag with the dragged TreeNode as the data for either mouse
                // button.
                DoDragDrop(e.Item, DragDropEffects.Move);
            }
        }

        private void modelsTreeView_DragEnter(object sender, DragEventArgs e)
        {
            // Accepts whatever effect the source allows. ItemDrag only offers Move.
            e.Effect = e.AllowedEffect;
        }

        private void modelsTreeView_DragOver(object sender, DragEventArgs e)
        {
            // Set the drop node to the current location of the mouse pointer.
            Point targetPoint = _modelsTreeView.PointToClient(new Point(e.X, e.Y));
            // Selecting the node under the pointer shows the drop target. It also fires
            // AfterSelect, and the selection is cleared over empty space.
            _modelsTreeView.SelectedNode = _modelsTreeView.GetNodeAt(targetPoint);
        }

        private void modelsTreeView_DragDrop(object sender, DragEventArgs e)
        {
            // Retrieve the client coordinates of the drop location.
            Point targetPoint = _modelsTreeView.PointToClient(new Point(e.X, e.Y));

            // Retrieve the node at the drop location.
            TreeNode targetNode = _modelsTreeView.GetNodeAt(targetPoint);

            // Retrieve the node that was dragged.
            TreeNode droppedNode = (TreeNode)e.Data.GetData(typeof(TreeNode));

            // Confirm that the node at the drop location is not 
            // the dragged node or a descendant of the dragged node.
            if (droppedNode != null && !droppedNode.Equals(targetNode) && !containsNode(droppedNode, targetNode))
            {
                // Only model nodes can be moved, and only into folders or roots. Dropping on a
                // model targets that model's folder. A null target, or data that is not a
                // TreeNode, does nothing. An existing file of the same name is refused.
                if (e.Effect == DragDropEffects.Move)
                {
                    // If it is a model get parent instead
                    if (isModel(targetNode))
                    {
                        targetNode = targetNode.Parent;
                    }

                    // Move the dragged model node when the target node is a directory.
                    if (isModel(droppedNode) && (isFolder(targetNode) || isRootFolder(targetNode)))
                    {
                        FileInfo oldFile = new FileInfo(droppedNode.Tag as string ?? throw new InvalidOperationException());
                            DirectoryInfo newDirInfo = new DirectoryInfo(targetNode.Tag as string ?? throw new InvalidOperationException());
                            string newPath = Path.Combine(newDirInfo.FullName, oldFile.Name);
                            FileInfo fi = new FileInfo(newPath);
                            if (!fi.Exists)
                            {
                                // The node is detached, the file is moved, and the node gets its
                                // new path as Tag and is reattached under the target, all without
                                // a full reload.
                                droppedNode.Remove();
                                oldFile.MoveTo(newPath);
                                _prevSelectedNode = newPath;
                                droppedNode.Tag = newPath;
                                targetNode.Nodes.Add(droppedNode);
                                _modelsTreeView.SelectedNode = droppedNode;
                            }
                            else
                            {
                                showWarning(Properties.ModelManagerControl_modelsTreeView_DragDrop_File_already_exists_);
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up node2's ancestors and returns true if node1 is any of them. Example: with node1
        /// = A and node2 = A\B\m, the walk reaches B and then A and returns true. A null node2 or a
        /// root returns false.
        /// </summary>
        private bool containsNode(TreeNode node1, TreeNode node2)
        {
            // Check if node2 is a child of node1
            if (node2 == null || node2.Parent == null)
            {
                return false;
            }

            if (node2.Parent.Equals(node1))
            {
                return true;
            }

            return containsNode(node1, node2.Parent);
        }

        /// <summary>
        /// Depth-first search that returns the first node whose Tag equals nodePath by exact,
        /// case-sensitive string equality. A null or empty path matches no file or folder node and
        /// returns null.
        /// </summary>
        private TreeNode getNodeByPath(string nodePath, TreeNodeCollection nodeTree)
        {
            foreach (TreeNode tn in nodeTree)
            {
                if (Equals(nodePath, tn.Tag))
                {
                    return tn;
                }
                if (tn.Nodes.Count <= 0) continue;
                var childTn = getNodeByPath(nodePath, tn.Nodes);
                if (childTn != null)
                {
                    return childTn;
                }
            }
            return null;
        }

        private void _copyModelButton_Click(object sender, EventArgs e)
        {
            copySelectedNode();
        }

        /// <summary>
        /// Reacts only to changes of the IsChanged property coming from the explorer. The reload
        /// selects the saved model's file, or the previous selection when the model has no file
        /// name yet.
        /// </summary>
        private void modelExplorerControl_onModelSaved(object sender, System.ComponentModel.PropertyChangedEventArgs e, Model model)
        {
            if (e.PropertyName != "IsChanged")
            {
                return;
            }
            if (sender is ModelExplorerControl)
            {
                refreshModels(model.FileName ?? _prevSelectedNode);
            }
        }

        /// <summary>
        /// Opens the file explorer at the selected folder itself. For any other node it opens the
        /// parent folder of the Tag path, which is the folder that holds a model.
        /// </summary>
        private void _openFileExplorerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo((string)_modelsTreeView.SelectedNode.Tag);
            if (isFolder(_modelsTreeView.SelectedNode))
            {
                if (directoryInfo != null)
                {
                    System.Diagnostics.Process.Start("explorer.exe", directoryInfo.FullName);
                }
            }
            else
            {
                if (directoryInfo.Parent != null)
                {
                    System.Diagnostics.Process.Start("explorer.exe", directoryInfo.Parent.FullName);
                }
            }
        }

        /// <summary>
        /// Puts folders before models and otherwise orders by a culture-sensitive comparison of the
        /// display text. Example: folder "Zeta" sorts before model "Alpha". isFolder asks the file
        /// system on every comparison.
        /// </summary>
        private class NodeSorter : IComparer
        {
            public int Compare(object x, object y)
            {
                TreeNode tx = (TreeNode)x;
                TreeNode ty = (TreeNode)y;

                if (isFolder(tx) && !isFolder(ty))
                {
                    return -1;
                }

                if (!isFolder(tx) && isFolder(ty))
                {
                    return 1;
                }

                return string.Compare(tx.Text, ty.Text);
            }
        }
    }
}
