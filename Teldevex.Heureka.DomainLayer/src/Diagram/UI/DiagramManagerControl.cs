/*
 * Shows the project's saved chart templates as a flat, checkable list and sends the toolbar
 * buttons and context menu entries to create, edit, copy, rename, delete or display them.
 * SetProject binds a project and rebuilds the list. Every rebuild goes through loadDiagrams, which
 * reads the templates from the diagram manager service, can restore the previous check marks and
 * then recomputes which commands are enabled. Selection and check changes in the tree also re-run
 * enableMenus, so command state follows the tree. The display commands draw nothing here: they
 * raise ViewDiagram with the chosen templates for the host to show.
 */
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.Diagram.UI;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Node = Crownwood.DotNetMagic.Controls.Node;
using TreeControl = Crownwood.DotNetMagic.Controls.TreeControl;
using NodeEventArgs = Crownwood.DotNetMagic.Controls.NodeEventArgs;

namespace Teldevex.Heureka.DomainLayer.Diagram.UI;

public class DiagramManagerControl : UserControl
{
    #region Fields

    /// <summary>
    /// Null until SetProject gets a project; while null, the tree and toolbar are hidden and the
    /// list is kept empty.
    /// </summary>
    private Project _project;
    private IContainer components;
    private ContextMenuStrip diagramContextMenuStrip;
    private ToolStripMenuItem editContentToolStripMenuItem;
    private ToolStripMenuItem renameTemplateToolStripMenuItem;
    private ToolStripMenuItem copyDiagramToolStripMenuItem;
    private ToolStripMenuItem createNewToolStripMenuItem;
    private ToolStripMenuItem viewCheckedDiagramsToolStripMenuItem;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStrip toolStrip1;
    private ToolStripButton viewToolStripButton;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripButton createNewToolStripButton;
    private ToolStripButton editToolStripButton;
    private ToolStripButton copyToolStripButton;
    private ToolStripButton renameToolStripButton;
    private ToolStripButton deleteToolStripButton;
    private ImageList imageList1;
    private ToolStripMenuItem deleteResultsToolStripMenuItem;

    private Dictionary<string, IList<string>> _reportDataSources = new Dictionary<string, IList<string>>();
    private TreeControl treeViewTemplates;
    private ToolStripMenuItem viewSelectedDiagramToolStripMenuItem;
    /// <summary>
    /// Evaluates the view commands registered through SetProjectAnalysisAreaValidationMethod
    /// against the current project; UpdateStatus runs on every project property change and at the
    /// end of enableMenus.
    /// </summary>
    private readonly ProjectStatusHandler _projectStatusHandler = new();
    #endregion

    public delegate void ViewDiagramEventHandler(object sender, DiagramManagerControlEventArgs e);
    /// <summary>
    /// Raised with either all checked templates or the single selected one; with no handler
    /// attached the request goes nowhere.
    /// </summary>
    public event ViewDiagramEventHandler ViewDiagram;

    public DiagramManagerControl()
    {
        InitializeComponent();
    }

    public void SetProject(Project project)
    {
        // Unhooking the previous project first stops a replaced project from still refreshing this
        // control's status.
        if (_project is not null)
        {
            _project.PropertyChanged -= projectPropertyChanged;
        }

        _project = project;

        if (_project is not null)
        {
            _project.PropertyChanged += projectPropertyChanged;
        }

        // With no project, loadDiagrams(false) below also empties the list, because
        // loadUserDefinedDiagrams then skips the service call.
        treeViewTemplates.Visible = _project is not null;
        toolStrip1.Visible = _project is not null;
        loadDiagrams(false);
    }

    public void SetProjectAnalysisAreaValidationMethod(Predicate<Project> method)
    {
        // Registers the predicate with the view-checked menu item and the view toolbar button, so
        // both are covered whenever the handler's UpdateStatus is called.
        _projectStatusHandler.AddToolStripItemsToEvaluate(method,
                                                          viewCheckedDiagramsToolStripMenuItem,
                                                          viewToolStripButton
                                                          );
    }

    public void LoadDiagrams(bool keepSelections)
    {
        loadDiagrams(keepSelections);
    }

    public void UncheckSelectedDiagrams()
    {
        // Only top-level nodes are visited, which are the only nodes loadUserDefinedDiagrams
        // creates.
        foreach (Node item in treeViewTemplates.Nodes)
        {
            item.CheckState = Crownwood.DotNetMagic.Controls.CheckState.UnChecked;
        }
    }

    #region Event Handlers

    private void DiagramManagerControl_Load(object sender, EventArgs e)
    {
        initializeControl();
    }

    private void initializeControl()
    {
        enableMenus();
    }

    private void projectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Any project property change re-evaluates the registered view commands, whatever the
        // tree's selection.
        _projectStatusHandler.UpdateStatus(_project);
    }

    #endregion

    #region Private Methods

    private void loadDiagrams(bool keepSelections)
    {
        // The checked templates are captured before the tree is cleared and rebuilt, because the
        // rebuild creates new nodes and would otherwise lose every check mark.
        var diagramList = getCheckedDiagrams();
        loadUserDefinedDiagrams();

        treeViewTemplates.ExpandAll();

        if (keepSelections)
        {
            checkNodes(treeViewTemplates.Nodes, diagramList);
        }

        enableMenus();
    }

    /// <summary>
    /// Checks a node when its template matches a previously checked one on user-configurability, Id
    /// and Name; values are compared rather than references because the rebuilt nodes hold the
    /// objects from a fresh ExistingReports call. For each old template the first match wins and
    /// the inner loop stops, so an old template with no match leaves nothing checked.
    /// </summary>
    private void checkNodes(Crownwood.DotNetMagic.Controls.NodeCollection nodeList, List<IDiagram> diagramList)
    {
        foreach (var diagram in diagramList)
        {
            foreach (Node node in nodeList)
            {
                var tempDiagram = (IDiagram) node.Tag;
                if (tempDiagram.IsUserConfigurable() == diagram.IsUserConfigurable() && tempDiagram.Id == diagram.Id &&
                    tempDiagram.Name == diagram.Name)
                {
                    node.Checked = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The service is cast to the concrete DiagramManager to reach ExistingReports; every template
    /// becomes one top-level node with its description as tooltip and a two-state check box.
    /// </summary>
    private void loadUserDefinedDiagrams()
    {
        var diagrams = new List<IDiagram>();

        if (_project is not null)
        {
            diagrams = ((DiagramManager) Service<IDiagramManager>.Get()).ExistingReports();
        }

        treeViewTemplates.Nodes.Clear();

        foreach (var item in diagrams)
        {
            var node = new Node(item.Name);
            node.Tooltip = item.Description;
            node.Tag = item;
            // Index 1 is the chart_bar_16.png entry of imageList1.
            node.ImageIndex = 1;
            node.CheckStates = Crownwood.DotNetMagic.Controls.NodeCheckStates.TwoStateCheck;
            treeViewTemplates.Nodes.Add(node);
        }
    }

    private IDiagram createDiagramInstance(DiagramType diagramType)
    {
        // Types the switch does not list fall back to this DynamicDiagram.
        IDiagram diagram = new DynamicDiagram();

        switch (diagramType)
        {
            case DiagramType.Dynamic:
                diagram = new DynamicDiagram();
                break;
            case DiagramType.VolumeSpeciesBefore:
                diagram = new VolumeSpeciesBeforeDiagram();
                break;
            case DiagramType.AreaPerAgeClass:
                diagram = new AreaDiagram();
                break;
        }

        return diagram;
    }

    /// <summary>
    /// Scans top-level nodes only and skips any whose Tag is not an IDiagram; returns an empty list
    /// when nothing is checked.
    /// </summary>
    private List<IDiagram> getCheckedDiagrams()
    {
        var result = new List<IDiagram>();

        foreach (Node node in treeViewTemplates.Nodes)
        {
            if (node.Checked && node.Tag is IDiagram)
            {
                result.Add((IDiagram) node.Tag);
            }
        }

        return result;
    }

    private void onViewDiagram(List<IDiagram> diagrams)
    {
        // The list is handed on by reference, so handlers receive the same list built by the
        // caller.
        var evt = new DiagramManagerControlEventArgs(diagrams);
        ViewDiagram?.Invoke(this, evt);
    }

    #endregion

    #region View Event Handlers

    /// <summary>
    /// On OK the dialog's Diagram replaces the node's Tag before it is saved, so the tree holds the
    /// edited object without a reload; Cancel leaves the tree and storage unchanged.
    /// </summary>
    private void editContentToolStripMenuItem_Click(object sender, EventArgs e)
    {
        IDiagram diagram = null;
        var node = treeViewTemplates.SelectedNode;

        if (node.Tag is IDiagram)
        {
            diagram = (IDiagram) node.Tag;
        }

        if (diagram is null)
        {
            return;
        }

        var diagramSettings = new DiagramSettings(diagram);
        diagramSettings.ShowAfterResults = true;

        if (diagramSettings.ShowDialog() == DialogResult.OK)
        {
            diagram = diagramSettings.Diagram;
            treeViewTemplates.SelectedNode.Tag = diagram;
            diagram.Save(_project);
        }
    }

    private void renameTemplateToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (treeViewTemplates.SelectedNode.Tag is not IOptimization)
        {
            var diagram = (IDiagram) treeViewTemplates.SelectedNode.Tag;
            var settings = new DiagramSettings(diagram);
            settings.ShowAfterResults = true;
            // After the dialog, diagram.Name is read again as the new name, so the old one must be
            // captured first for Rename; the list is then rebuilt keeping check marks.
            var oldName = diagram.Name;
            if (settings.ShowDialog() == DialogResult.OK)
            {
                diagram.Rename(_project, oldName, diagram.Name);
                loadDiagrams(true);
            }
        }
    }

    private void copyDiagramToolStripMenuItem_Click(object sender, EventArgs e)
    {
        var diagram = (IDiagram) treeViewTemplates.SelectedNode.Tag;
        var copyTemplateDialog = new DiagramTemplateSaveDialog(_project, diagram.Name, diagram.Description, true);

        if (copyTemplateDialog.ShowDialog() == DialogResult.OK)
        {
            var diagramManager = (DiagramManager) Service<IDiagramManager>.Get();
            diagramManager.Copy(diagram, copyTemplateDialog.TemplateName, copyTemplateDialog.TemplateDescription);
        }

        // The rebuild runs whether the copy dialog was confirmed or cancelled.
        loadDiagrams(true);
    }

    /// <summary>
    /// The dialog edits the new DynamicDiagram in place. After OK it is saved only if it has at
    /// least one y-axis column; otherwise an error box appears and nothing is stored. After a save
    /// only the list is rebuilt, so earlier check marks are dropped, and the menus are refreshed
    /// for the rebuilt nodes.
    /// </summary>
    private void createNewToolStripMenuItem_Click(object sender, EventArgs e)
    {
        var diagram = new DynamicDiagram();
        var diaSettings = new DiagramSettings(diagram);
        diaSettings.ShowAfterResults = true;
        if (diaSettings.ShowDialog() == DialogResult.OK)
        {
            if (diagram.YAxisColumns.Count < 1)
            {
                MessageBox.Show("To save as template at least one column " +
                                "needs to be specified for the y-axis",
                                "Save as template",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return;
            }

            diagram.Save(_project);
            loadUserDefinedDiagrams();
            enableMenus();
        }
    }

    /// <summary>
    /// Single-template commands need a selected node whose Tag is a DynamicDiagram. The context
    /// menu shows exactly one view entry: with no checks and a template selected it shows
    /// view-selected, and with one or more checks it shows view-checked instead. The status handler
    /// runs last.
    /// </summary>
    private void enableMenus()
    {
        var selectedNode = treeViewTemplates.SelectedNode;
        var singleDiagramSelected = selectedNode is not null && selectedNode.Tag is DynamicDiagram;

        var checkedDiagrams = getCheckedDiagrams();
        var anyDiagramChecked = checkedDiagrams.Count > 0;

        deleteToolStripButton.Enabled = anyDiagramChecked;
        viewCheckedDiagramsToolStripMenuItem.Enabled = anyDiagramChecked;
        createNewToolStripMenuItem.Enabled = true;
        createNewToolStripButton.Enabled = true;
        viewCheckedDiagramsToolStripMenuItem.Visible = anyDiagramChecked;
        viewSelectedDiagramToolStripMenuItem.Visible = !anyDiagramChecked && singleDiagramSelected;
        editContentToolStripMenuItem.Enabled = singleDiagramSelected;
        editToolStripButton.Enabled = singleDiagramSelected;
        renameTemplateToolStripMenuItem.Enabled = singleDiagramSelected;
        renameToolStripButton.Enabled = singleDiagramSelected;
        deleteToolStripButton.Enabled = anyDiagramChecked;
        copyDiagramToolStripMenuItem.Enabled = singleDiagramSelected;
        copyToolStripButton.Enabled = singleDiagramSelected;

        _projectStatusHandler.UpdateStatus(_project);
    }

    /// <summary>
    /// Shows a wait cursor while the host handles ViewDiagram; any exception from a handler is
    /// shown in an ErrorDialog, and the finally block always restores the cursor.
    /// </summary>
    private void viewCheckedToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            Cursor = Cursors.WaitCursor;
            onViewDiagram(getCheckedDiagrams());
        }
        catch (Exception ex)
        {
            var messageBox = new ErrorDialog(ex, true);
            messageBox.ShowDialog();
        }
        finally
        {
            Cursor = Cursors.Default;
        }
    }


    #endregion

    private void treeViewTemplates_AfterSelect(TreeControl tc, NodeEventArgs e)
    {
        enableMenus();
    }

    private void diagramsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        deleteSelectedDiagrams();
    }

    /// <summary>
    /// Acts on checked templates, not the selected one, and returns without asking when nothing is
    /// checked. The confirmation defaults to No (Button2). On Yes each template is deleted through
    /// the manager and the list is rebuilt, restoring check marks only on templates that still
    /// match.
    /// </summary>
    private void deleteSelectedDiagrams()
    {
        var diagrams = getCheckedDiagrams();
        if (diagrams.Count>0)
        {
            var confirmDialog = MessageBox.Show(string.Format(Resources.DiagramManagerControl_msg_AskIfDeleteDiagrams),
                                                Resources.DiagramManagerControl_dlgTitle_DeleteDiagrams,
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question,
                                                MessageBoxDefaultButton.Button2
                                                );

            if (confirmDialog is DialogResult.Yes)
            {
                var diagramManager = (DiagramManager) Service<IDiagramManager>.Get();
                foreach (var diagram in diagrams)
                {
                    diagramManager.Delete(diagram);
                }

                loadDiagrams(true);
            }
        }
    }

    private void treeViewTemplates_AfterCheck(TreeControl tc, NodeEventArgs e)
    {
        enableMenus();
    }

    private void deleteSelectedToolStripMenuItem_Click(object sender, EventArgs e)
    {
        deleteSelectedDiagrams();
    }

    private void viewSelectedDiagramsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Returns silently when there is no selection or its Tag is not an IDiagram.
        if (treeViewTemplates.SelectedNode is null || treeViewTemplates.SelectedNode.Tag is not IDiagram)
        {
            return;
        }

        try
        {
            Cursor = Cursors.WaitCursor;
            var list = new List<IDiagram>();
            // A one-element list gives the host the same event shape as for checked templates.
            list.Add((IDiagram) treeViewTemplates.SelectedNode.Tag);
            onViewDiagram(list);
        }
        catch (Exception ex)
        {
            var messageBox = new ErrorDialog(ex, true);
            messageBox.ShowDialog();
        }
        finally
        {
            Cursor = Cursors.Default;
        }
    }

    /// <summary>
    /// Disposing the container also disposes the context menu and image list, which were created
    /// with it as owner.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components is not null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Text and layout come from the resource file through ApplyResources, and each toolbar button
    /// shares its Click handler with the matching context menu entry.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources =
            new System.ComponentModel.ComponentResourceManager(typeof(DiagramManagerControl));
        this.diagramContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.viewCheckedDiagramsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.viewSelectedDiagramToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.createNewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.editContentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.copyDiagramToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.renameTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.deleteResultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.imageList1 = new System.Windows.Forms.ImageList(this.components);
        this.toolStrip1 = new System.Windows.Forms.ToolStrip();
        this.viewToolStripButton = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.createNewToolStripButton = new System.Windows.Forms.ToolStripButton();
        this.editToolStripButton = new System.Windows.Forms.ToolStripButton();
        this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
        this.renameToolStripButton = new System.Windows.Forms.ToolStripButton();
        this.deleteToolStripButton = new System.Windows.Forms.ToolStripButton();
        this.treeViewTemplates = new Crownwood.DotNetMagic.Controls.TreeControl();
        this.diagramContextMenuStrip.SuspendLayout();
        this.toolStrip1.SuspendLayout();
        this.SuspendLayout();
        // 
        // diagramContextMenuStrip
        // 
        resources.ApplyResources(this.diagramContextMenuStrip, "diagramContextMenuStrip");
        this.diagramContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
                                                    {
                                                        this.viewCheckedDiagramsToolStripMenuItem,
                                                        this.viewSelectedDiagramToolStripMenuItem,
                                                        this.toolStripSeparator1, this.createNewToolStripMenuItem,
                                                        this.editContentToolStripMenuItem,
                                                        this.copyDiagramToolStripMenuItem,
                                                        this.renameTemplateToolStripMenuItem,
                                                        this.deleteResultsToolStripMenuItem
                                                    });
        this.diagramContextMenuStrip.Name = "cxtMenuStripUserTemplates";
        // 
        // viewCheckedDiagramsToolStripMenuItem
        // 
        resources.ApplyResources(this.viewCheckedDiagramsToolStripMenuItem, "viewCheckedDiagramsToolStripMenuItem");
        this.viewCheckedDiagramsToolStripMenuItem.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.data_view;
        this.viewCheckedDiagramsToolStripMenuItem.Name = "viewCheckedDiagramsToolStripMenuItem";
        this.viewCheckedDiagramsToolStripMenuItem.Click += new System.EventHandler(this.viewCheckedToolStripMenuItem_Click);
        // 
        // viewSelectedDiagramToolStripMenuItem
        // 
        resources.ApplyResources(this.viewSelectedDiagramToolStripMenuItem, "viewSelectedDiagramToolStripMenuItem");
        this.viewSelectedDiagramToolStripMenuItem.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.data_view;
        this.viewSelectedDiagramToolStripMenuItem.Name = "viewSelectedDiagramToolStripMenuItem";
        this.viewSelectedDiagramToolStripMenuItem.Click += new System.EventHandler(this.viewSelectedDiagramsToolStripMenuItem_Click);
        // 
        // toolStripSeparator1
        // 
        resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        // 
        // createNewToolStripMenuItem
        // 
        resources.ApplyResources(this.createNewToolStripMenuItem, "createNewToolStripMenuItem");
        this.createNewToolStripMenuItem.Name = "createNewToolStripMenuItem";
        this.createNewToolStripMenuItem.Click += new System.EventHandler(this.createNewToolStripMenuItem_Click);
        // 
        // editContentToolStripMenuItem
        // 
        resources.ApplyResources(this.editContentToolStripMenuItem, "editContentToolStripMenuItem");
        this.editContentToolStripMenuItem.Name = "editContentToolStripMenuItem";
        this.editContentToolStripMenuItem.Click += new System.EventHandler(this.editContentToolStripMenuItem_Click);
        // 
        // copyDiagramToolStripMenuItem
        // 
        resources.ApplyResources(this.copyDiagramToolStripMenuItem, "copyDiagramToolStripMenuItem");
        this.copyDiagramToolStripMenuItem.Name = "copyDiagramToolStripMenuItem";
        this.copyDiagramToolStripMenuItem.Click += new System.EventHandler(this.copyDiagramToolStripMenuItem_Click);
        // 
        // renameTemplateToolStripMenuItem
        // 
        resources.ApplyResources(this.renameTemplateToolStripMenuItem, "renameTemplateToolStripMenuItem");
        this.renameTemplateToolStripMenuItem.Name = "renameTemplateToolStripMenuItem";
        this.renameTemplateToolStripMenuItem.Click += new System.EventHandler(this.renameTemplateToolStripMenuItem_Click);
        // 
        // deleteResultsToolStripMenuItem
        // 
        resources.ApplyResources(this.deleteResultsToolStripMenuItem, "deleteResultsToolStripMenuItem");
        this.deleteResultsToolStripMenuItem.Name = "deleteResultsToolStripMenuItem";
        this.deleteResultsToolStripMenuItem.Click += new System.EventHandler(this.deleteSelectedToolStripMenuItem_Click);
        // 
        // imageList1
        // 
        this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer) (resources.GetObject("imageList1.ImageStream")));
        this.imageList1.TransparentColor = global::System.Drawing.Color.Magenta;
        this.imageList1.Images.SetKeyName(0, "");
        this.imageList1.Images.SetKeyName(1, "chart_bar_16.png");
        this.imageList1.Images.SetKeyName(2, "");
        this.imageList1.Images.SetKeyName(3, "Book_StackOfReportsHS.png");
        this.imageList1.Images.SetKeyName(4, "book_reportHS.png");
        // 
        // toolStrip1
        // 
        resources.ApplyResources(this.toolStrip1, "toolStrip1");
        this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
                                       {
                                           this.viewToolStripButton,
                                           this.toolStripSeparator2, this.createNewToolStripButton,
                                           this.editToolStripButton,
                                           this.copyToolStripButton,
                                           this.renameToolStripButton,
                                           this.deleteToolStripButton
                                       });
        this.toolStrip1.Name = "toolStrip1";
        // 
        // viewToolStripButton
        // 
        resources.ApplyResources(this.viewToolStripButton, "viewToolStripButton");
        this.viewToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.viewToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.data_view;
        this.viewToolStripButton.Name = "viewToolStripButton";
        this.viewToolStripButton.Click += new System.EventHandler(this.viewCheckedToolStripMenuItem_Click);
        // 
        // toolStripSeparator2
        // 
        resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        // 
        // createNewToolStripButton
        // 
        resources.ApplyResources(this.createNewToolStripButton, "createNewToolStripButton");
        this.createNewToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.createNewToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.New;
        this.createNewToolStripButton.Name = "createNewToolStripButton";
        this.createNewToolStripButton.Click += new System.EventHandler(this.createNewToolStripMenuItem_Click);
        // 
        // editToolStripButton
        // 
        resources.ApplyResources(this.editToolStripButton, "editToolStripButton");
        this.editToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.editToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.EditInformation;
        this.editToolStripButton.Name = "editToolStripButton";
        this.editToolStripButton.Click += new System.EventHandler(this.editContentToolStripMenuItem_Click);
        // 
        // copyToolStripButton
        // 
        resources.ApplyResources(this.copyToolStripButton, "copyToolStripButton");
        this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.copyToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.Copy;
        this.copyToolStripButton.Name = "copyToolStripButton";
        this.copyToolStripButton.Click += new System.EventHandler(this.copyDiagramToolStripMenuItem_Click);
        // 
        // renameToolStripButton
        // 
        resources.ApplyResources(this.renameToolStripButton, "renameToolStripButton");
        this.renameToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.renameToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.PropertiesHS;
        this.renameToolStripButton.Name = "renameToolStripButton";
        this.renameToolStripButton.Click += new System.EventHandler(this.renameTemplateToolStripMenuItem_Click);
        // 
        // deleteToolStripButton
        // 
        resources.ApplyResources(this.deleteToolStripButton, "deleteToolStripButton");
        this.deleteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.deleteToolStripButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.DeleteHS;
        this.deleteToolStripButton.Name = "deleteToolStripButton";
        this.deleteToolStripButton.Click += new System.EventHandler(this.deleteSelectedToolStripMenuItem_Click);
        // 
        // treeViewTemplates
        // 
        resources.ApplyResources(this.treeViewTemplates, "treeViewTemplates");
        this.treeViewTemplates.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.FixedSingle;
        this.treeViewTemplates.ContextMenuStrip = this.diagramContextMenuStrip;
        this.treeViewTemplates.FocusNode = null;
        this.treeViewTemplates.GroupBorderStyle = Crownwood.DotNetMagic.Controls.GroupBorderStyle.Blend;
        this.treeViewTemplates.GroupFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
        this.treeViewTemplates.GroupForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (21)))), ((int) (((byte) (66)))), ((int) (((byte) (139)))));
        this.treeViewTemplates.GroupHotFontStyle = System.Drawing.FontStyle.Bold;
        this.treeViewTemplates.GroupHotTrack = false;
        this.treeViewTemplates.HotBackColor = global::System.Drawing.Color.Empty;
        this.treeViewTemplates.HotForeColor = global::System.Drawing.Color.Empty;
        this.treeViewTemplates.ImageList = this.imageList1;
        this.treeViewTemplates.Name = "treeViewTemplates";
        this.treeViewTemplates.SelectedNode = null;
        this.treeViewTemplates.SelectedNoFocusBackColor = global::System.Drawing.SystemColors.Control;
        this.treeViewTemplates.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        this.treeViewTemplates.VerticalGranularity = Crownwood.DotNetMagic.Controls.VerticalGranularity.Normal;
        this.treeViewTemplates.AfterSelect += new Crownwood.DotNetMagic.Controls.NodeEventHandler(this.treeViewTemplates_AfterSelect);
        this.treeViewTemplates.AfterCheck += new Crownwood.DotNetMagic.Controls.NodeEventHandler(this.treeViewTemplates_AfterCheck);
        // 
        // DiagramManagerControl
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.treeViewTemplates);
        this.Controls.Add(this.toolStrip1);
        this.Name = "DiagramManagerControl";
        this.Load += new System.EventHandler(this.DiagramManagerControl_Load);
        this.diagramContextMenuStrip.ResumeLayout(false);
        this.toolStrip1.ResumeLayout(false);
        this.toolStrip1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}

/// <summary>
/// Carries the templates chosen for display to ViewDiagram handlers; the constructor stores the
/// given list itself, not a copy.
/// </summary>
public class DiagramManagerControlEventArgs : EventArgs
{
    #region Fields

    private List<IDiagram> _selectedDiagrams;

    #endregion

    public DiagramManagerControlEventArgs(List<IDiagram> selectedDiagrams)
    {
        _selectedDiagrams = selectedDiagrams;
    }

    #region Public Properties

    public List<IDiagram> SelectedDiagrams
    {
        get { return _selectedDiagrams; }
    }

    #endregion
}
