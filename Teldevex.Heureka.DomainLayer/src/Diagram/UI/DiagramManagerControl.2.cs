/*
 * A WinForms user control that lists the diagram templates returned by the diagram manager service
 * as checkable nodes in a tree. A context menu and a toolbar let the user view, create, edit,
 * copy, rename and delete them. SetProject subscribes to the project's PropertyChanged event and
 * rebuilds the tree. Each rebuild goes through loadDiagrams, which can restore earlier checks.
 * enableMenus recomputes which items are enabled or visible from the selected node's type and
 * whether any node is checked; it runs on load, after every rebuild, select and check. Viewing
 * does not draw anything here: it raises ViewDiagram with the chosen diagrams wrapped in
 * DiagramManagerControlEventArgs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Crownwood.DotNetMagic.Controls;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.DataHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ReportHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Diagram.UI 
{
    /// <summary>
    /// Shows diaggrams available to view in the current <see cref="Project.SimulationStatus.OptimizeStatus"/>. 
    /// </summary>
    public class DiagramManagerControl : System.Windows.Forms.UserControl
    {        
        /// <summary>
        /// Occurs when viewing diagram.
        /// </summary>
        public event ViewDiagramEventHandler ViewDiagram;        
        
        /// <summary>
        /// The current project; when null, the tree and toolbar are hidden and the tree is left
        /// empty.
        /// </summary>
        private Project _project;                
        private System.ComponentModel.IContainer components;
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

        private Dictionary<string, IList<string>> _reportDataSources = new Dictionary<string, IList<string>>();
        private ImageList imageList1;

        /// <summary>
        /// Holds the toolstrip items registered through SetProjectAnalysisAreaValidationMethod and
        /// re-evaluates them against _project on every project property change and at the end of
        /// enableMenus.
        /// </summary>
        private ProjectStatusHandler _projectStatusHandler = new ProjectStatusHandler();
        private ToolStripMenuItem deleteResultsToolStripMenuItem;
        private TreeControl treeViewTemplates;
        private ToolStripMenuItem viewSelectedDiagramToolStripMenuItem;

        /// <summary>
        /// Instantiates a <see cref="DiagramManagerControl"/>.
        /// </summary>
        public DiagramManagerControl()
        {
            InitializeComponent();            
        }                       

        /// <summary>
        /// Sets <see cref="Project"/> in <see cref="DiagramManagerControl"/>.
        /// </summary>
        /// <param name="project"><see cref="Project"/>.</param>
        public void SetProject(Project project)
        {            
            // The handler is detached from the previous project before switching, so its property
            // changes no longer re-evaluate this control's items.
            if (_project != null)
            {
                _project.PropertyChanged -= projectPropertyChanged;
            }
            _project = project;
            if (_project != null)
            {
                _project.PropertyChanged += projectPropertyChanged;
            }                      
            // With a null project, loadDiagrams below still runs and empties the tree, because
            // loadUserDefinedDiagrams only asks the service for templates when a project is set.
            treeViewTemplates.Visible = _project != null;
            toolStrip1.Visible = _project != null;
            loadDiagrams(false);        
        }

        /// <summary>
        /// Set the method (ie. function pointer) to use to validate is project has analysis areas.
        /// </summary>
        /// <param name="method">Projec.AnalysisAreas method.</param>
        public void SetProjectAnalysisAreaValidationMethod(Predicate<Project> method)
        {
            // what controls need project analysis areas...
            _projectStatusHandler.AddToolStripItemsToEvaluate(method, new ToolStripItem[] { viewCheckedDiagramsToolStripMenuItem, viewToolStripButton });
        }

        /// <summary>
        /// Reloads diagrams.
        /// </summary>
        /// <param name="keepSelections"><c>True</c> to keep current selections.</param>
        public void LoadDiagrams(bool keepSelections)
        {
            loadDiagrams(keepSelections);
        }

        /// <summary>
        /// Unchecks all selected diagrams in the tree view template.
        /// </summary>
        public void UncheckSelectedDiagrams()
        {
            // Only top-level nodes are visited, which covers every diagram because
            // loadUserDefinedDiagrams adds all nodes at the top level.
            foreach (Node n in treeViewTemplates.Nodes)
            {
                n.CheckState = Crownwood.DotNetMagic.Controls.CheckState.Unchecked;
            }
        }
 
        /// <summary>
        /// Wired to Load in InitializeComponent, so the menus get their initial enabled state
        /// before the control is first shown.
        /// </summary>
        private void DiagramManagerControl_Load(object sender, EventArgs e)
        {
            initializeControl();
        }

        private void initializeControl()
        {
            enableMenus();
        }

        /// <summary>
        /// The property name is not inspected: any change to the project re-evaluates the
        /// registered items.
        /// </summary>
        private void projectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _projectStatusHandler.UpdateStatus(_project);
        }

        /// <summary>
        /// Order matters: checks live only on the nodes, so they are captured before
        /// loadUserDefinedDiagrams clears the tree. They are then reapplied to the new nodes, and
        /// enableMenus runs last so it sees the restored checks. With keepSelections false, every
        /// rebuilt node starts unchecked.
        /// </summary>
        private void loadDiagrams(bool keepSelections)
        {                    
            List<IDiagram> previouslySelected = getCheckedDiagrams();                    
            loadUserDefinedDiagrams();                        
            treeViewTemplates.ExpandAll();            
            if (keepSelections)
            {
                checkNodes(treeViewTemplates.Nodes, previouslySelected);
            }
            enableMenus();
        }

        /// <summary>
        /// A node counts as the same diagram only when IsUserConfigurable, Id and Name all match.
        /// The inner loop breaks at the first match, so if two nodes share those values only the
        /// first is re-checked. The cost is diagrams times nodes comparisons.
        /// </summary>
        private void checkNodes(NodeCollection nodeList, List<IDiagram> diagramList)
        {
            foreach (IDiagram d in diagramList)
            {
                foreach (Node n in nodeList)
                {
                    if ((n.Tag as IDiagram).IsUserConfigurable() == d.IsUserConfigurable() &&
                        (n.Tag as IDiagram).Id == d.Id && (n.Tag as IDiagram).Name == d.Name)
                    {
                        n.Checked = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the tree as a flat list with one checkbox node per template, showing the
        /// diagram name with the description as tooltip. The node's Tag holds the IDiagram itself,
        /// which the rest of the control reads back. The service is cast to the concrete
        /// DiagramManager to reach ExistingReports.
        /// </summary>
        private void loadUserDefinedDiagrams()
        {
            List<IDiagram> templateDiagrams = new List<IDiagram>();
            if (_project != null)
            {
                templateDiagrams = ((DiagramManager)Service<IDiagramManager>.Get()).ExistingReports();                
            }
            treeViewTemplates.Nodes.Clear();
            foreach (IDiagram d in templateDiagrams)
            {
                // add to tree.
                Node cn = new Node(d.Name);
                cn.Tooltip = d.Description;
                cn.Tag = d;
                // Index 1 is the imageList1 entry keyed "chart_bar_16.png" in InitializeComponent.
                cn.ImageIndex = 1;

                cn.CheckStates = NodeCheckStates.CheckBox;
                

                this.treeViewTemplates.Nodes.Add(cn);
            }
        }

        private IDiagram createDiagramInstance(DiagramType diagramType)
        {
            // diag starts as a DynamicDiagram and the default branch leaves it, so any DiagramType
            // not listed yields a DynamicDiagram.
            IDiagram diag = new DynamicDiagram();
            switch (diagramType)
            {
                case DiagramType.Dynamic:
                    diag = new DynamicDiagram();
                    break;
                case DiagramType.VolumeSpeciesBefore:
                    diag = new VolumeSpeciesBeforeDiagram();
                    break;
                case DiagramType.AreaPerAgeClass:
                    diag = new AreaDiagram();
                    break;
                default:
                    break;
            }

            return diag;
        }

        /// <summary>
        /// Returns the checked diagrams in tree order, or an empty list when nothing is checked or
        /// the tree is empty; the type test skips nodes whose Tag is not an IDiagram.
        /// </summary>
        private List<IDiagram> getCheckedDiagrams()
        {
            List<IDiagram> checkedDiagrams = new List<IDiagram>();
            foreach (Node n in treeViewTemplates.Nodes)
            {
                if ((n.Checked) && n.Tag is IDiagram)
                {
                    checkedDiagrams.Add((IDiagram)n.Tag);
                }
            }
            return checkedDiagrams;
        }

        /// <summary>
        /// The event is raised only when a handler is attached. Exceptions thrown by handlers
        /// propagate to the view handlers below, which show them in an ErrorDialog.
        /// </summary>
        private void onViewDiagram(List<IDiagram> diagrams)
        {
            DiagramManagerControlEventArgs args = new DiagramManagerControlEventArgs(diagrams);            
            if (ViewDiagram != null)
            {
                ViewDiagram(this, args);
            }
        }

        /// <summary>
        /// Shared by the context menu item and the edit toolbar button. On OK, the dialog's Diagram
        /// replaces the node's Tag and is saved to the project; on cancel nothing changes.
        /// </summary>
        private void editContentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IDiagram diagram = null;
            Node n = treeViewTemplates.SelectedNode;
            if (n.Tag is IDiagram)
            {
                diagram = (IDiagram)n.Tag;
            }
           
            if (diagram == null)
            {
                return;
            }

            DiagramSettings diagramSettings = new DiagramSettings(diagram);
            diagramSettings.ShowAfterResults = true;
            if (diagramSettings.ShowDialog() == DialogResult.OK)
            {
                diagram = diagramSettings.Diagram;
                treeViewTemplates.SelectedNode.Tag = diagram;            
                diagram.Save(_project);
            }
        }
        
        /// <summary>
        /// Shared by the rename menu item and toolbar button; nodes tagged with an IOptimization
        /// are left alone.
        /// </summary>
        private void renameTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (treeViewTemplates.SelectedNode.Tag is IOptimization )
            {
                return;
            }

            IDiagram template = (IDiagram)treeViewTemplates.SelectedNode.Tag;

            // Captured before the dialog because template.Name is read again afterwards as the new
            // name passed to Rename, so this holds the old one.
            string currentName = template.Name;
            DiagramSettings rs = new DiagramSettings(template);
            rs.ShowAfterResults = true;
            if (rs.ShowDialog() == DialogResult.OK)
            {
                template.Rename(_project, currentName, template.Name);
                // Rebuilding with keepSelections true refreshes the node label while trying to
                // keep existing checks.
                loadDiagrams(true);
            }

        }

        /// <summary>
        /// The copy is made through the diagram manager with the name and description entered in
        /// the dialog.
        /// </summary>
        private void copyDiagramToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IDiagram template = (IDiagram)treeViewTemplates.SelectedNode.Tag;
            DiagramTemplateSaveDialog ds = new DiagramTemplateSaveDialog(_project,
                template.Name, template.Description, true);

            if (ds.ShowDialog() == DialogResult.OK)
            {
                ((DiagramManager)Service<IDiagramManager>.Get()).Copy(
                    template, ds.TemplateName, ds.TemplateDescription);
                
            }

            // Runs whether or not the dialog was confirmed, so a cancelled copy still rebuilds the
            // tree with checks kept.
            loadDiagrams(true);
        }

        private void createNewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // New templates created here are always DynamicDiagram instances.
            IDiagram newReport = new DynamicDiagram();
            DiagramSettings rs = new DiagramSettings(newReport);
            rs.ShowAfterResults = true;
            if (rs.ShowDialog() == DialogResult.OK)
            {
                // The count is read from newReport after the dialog, so the dialog's edits land on
                // that same object. With zero y-axis columns the error is shown and nothing is
                // saved or reloaded.
                if (newReport.YAxisColumns.Count < 1)
                {
                    MessageBox.Show("To save as template at least one column needs to be specified for the y-axis", "Save as template", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                newReport.Save(_project);
                // Only the node list is rebuilt, without loadDiagrams, so every check is dropped
                // and the menus are refreshed for the rebuilt nodes.
                loadUserDefinedDiagrams();
                enableMenus();
            }
        }

        /// <summary>
        /// Updates the enabled/checked/etc. depending on information.
        /// </summary>
        private void enableMenus()
        {
            // get selected node value.
            Node selectedNode = treeViewTemplates.SelectedNode;
            // Only DynamicDiagram tags enable editing, copying, renaming and viewing a single
            // selected diagram; other diagram types, or no selection, disable them.
            bool isDynamic = selectedNode != null && selectedNode.Tag is DynamicDiagram;
            bool anyChecked = getCheckedDiagrams().Count > 0;

            // toolstrip buttons.
            deleteToolStripButton.Enabled = anyChecked;            
            viewCheckedDiagramsToolStripMenuItem.Enabled = anyChecked;
            createNewToolStripMenuItem.Enabled = true;
            createNewToolStripButton.Enabled = true;

            // menu items.
            viewCheckedDiagramsToolStripMenuItem.Visible = anyChecked;
            // The two view items are exclusive. Example: with nothing checked and a DynamicDiagram
            // selected, "view selected" shows and "view checked" hides. Checking any node swaps
            // them.
            viewSelectedDiagramToolStripMenuItem.Visible = !anyChecked && isDynamic;
            editContentToolStripMenuItem.Enabled = isDynamic;
            editToolStripButton.Enabled = isDynamic;
            renameTemplateToolStripMenuItem.Enabled = isDynamic;
            renameToolStripButton.Enabled = isDynamic;
            // The delete button acts on checked diagrams, so it follows whether any node is
            // checked, not the selected node's type.
            deleteToolStripButton.Enabled = anyChecked;
            copyDiagramToolStripMenuItem.Enabled = isDynamic;
            copyToolStripButton.Enabled = isDynamic;

            // Runs after the assignments above, so whatever the status handler sets on its
            // registered items is what remains.
            _projectStatusHandler.UpdateStatus(_project);
        }

        /// <summary>
        /// Shared by the "view checked" menu item and the view toolbar button. If nothing is
        /// checked, the event is still raised with an empty list. The cursor is reset in finally
        /// even when a handler throws.
        /// </summary>
        private void viewCheckedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                // as checkboxes; onclick event has already taken place when checkbox value changes from checked to unchecked or vice versa, so - retrieve selected checkboxes.
                onViewDiagram(getCheckedDiagrams());
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Selecting a node changes which node-type-dependent items are enabled.
        /// </summary>
        private void treeViewTemplates_AfterSelect(TreeControl tc, NodeEventArgs e)
        {
            enableMenus();
        }

        private void diagramsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            deleteSelectedDiagrams();
        }

        /// <summary>
        /// With zero checked diagrams the short-circuit skips the question entirely. Button2 makes
        /// "No" the default answer. Each checked diagram is deleted through the manager, then the
        /// tree is rebuilt with checks kept for any diagram still returned. An exception from
        /// Delete ends the loop before the rebuild.
        /// </summary>
        private void deleteSelectedDiagrams()
        {
            // delete distinct checked diagrams.            
            List<IDiagram> diagrams = getCheckedDiagrams();
            if (diagrams.Count > 0 && MessageBox.Show(
                String.Format(Resources.DiagramManagerControl_msg_AskIfDeleteDiagrams),
            Resources.DiagramManagerControl_dlgTitle_DeleteDiagrams,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                DiagramManager diagramManager = (DiagramManager)Service<IDiagramManager>.Get();                
                foreach (IDiagram diagram in diagrams)
                {
                    diagramManager.Delete(diagram);
                }                
                loadDiagrams(true);
            }
        }

        /// <summary>
        /// Checking or unchecking a node changes anyChecked, which drives the delete and "view
        /// checked" items.
        /// </summary>
        private void treeViewTemplates_AfterCheck(TreeControl tc, NodeEventArgs e)
        {
            enableMenus();
        }

        /// <summary>
        /// Shared by the context menu delete item and the delete toolbar button.
        /// </summary>
        private void deleteSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            deleteSelectedDiagrams();
        }

        private void viewSelectedDiagramsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Returns quietly when no node is selected or its Tag is not a diagram; this handler
            // itself does not require a DynamicDiagram.
            if (treeViewTemplates.SelectedNode == null || !(treeViewTemplates.SelectedNode.Tag is IDiagram))
            {
                return;
            }
            try
            {
                Cursor = Cursors.WaitCursor;

                List<IDiagram> diagrams = new List<IDiagram>();
                // The single selected diagram is sent in a one-element list, so subscribers handle
                // both view paths the same way.
                diagrams.Add((IDiagram)treeViewTemplates.SelectedNode.Tag);
                onViewDiagram(diagrams);
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #region Component Designer generated code
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the context menu and image list, which InitializeComponent creates
            // with it as their container.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides layout, this wires several toolbar buttons and menu items to the same click
        /// handlers. It attaches the context menu to the tree and hooks AfterSelect and AfterCheck
        /// to enableMenus.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagramManagerControl));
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
            this.diagramContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewCheckedDiagramsToolStripMenuItem,
            this.viewSelectedDiagramToolStripMenuItem,
            this.toolStripSeparator1,
            this.createNewToolStripMenuItem,
            this.editContentToolStripMenuItem,
            this.copyDiagramToolStripMenuItem,
            this.renameTemplateToolStripMenuItem,
            this.deleteResultsToolStripMenuItem});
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
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "chart_bar_16.png");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "Book_StackOfReportsHS.png");
            this.imageList1.Images.SetKeyName(4, "book_reportHS.png");
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewToolStripButton,
            this.toolStripSeparator2,
            this.createNewToolStripButton,
            this.editToolStripButton,
            this.copyToolStripButton,
            this.renameToolStripButton,
            this.deleteToolStripButton});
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
            this.treeViewTemplates.GroupBorderStyle = Crownwood.DotNetMagic.Controls.GroupBorderStyle.None;
            this.treeViewTemplates.GroupFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.treeViewTemplates.GroupForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
            this.treeViewTemplates.GroupHotFontStyle = System.Drawing.FontStyle.Bold;
            this.treeViewTemplates.GroupHotTrack = false;
            this.treeViewTemplates.HotBackColor = System.Drawing.Color.Empty;
            this.treeViewTemplates.HotForeColor = System.Drawing.Color.Empty;
            this.treeViewTemplates.ImageList = this.imageList1;
            this.treeViewTemplates.Name = "treeViewTemplates";
            this.treeViewTemplates.SelectedNode = null;
            this.treeViewTemplates.SelectedNoFocusBackColor = System.Drawing.SystemColors.Control;
            this.treeViewTemplates.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.treeViewTemplates.VerticalGranularity = Crownwood.DotNetMagic.Controls.VerticalGranularity.Low;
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

        #endregion

        /// <summary>
        /// Defines the event handler signature for viewing diagram event.
        /// </summary>
        public delegate void ViewDiagramEventHandler(object sender, DiagramManagerControlEventArgs e);        
    }

    /// <summary>
    /// Event args for the <see cref="DiagramManagerControl"/>.
    /// </summary>
    public class DiagramManagerControlEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the list passed by the raising code; SelectedDiagrams returns that same instance,
        /// so a change made by one subscriber is seen by the next.
        /// </summary>
        private List<IDiagram> _selectedDiagrams;

        /// <summary>
        /// Instantiates a <see cref="DiagramManagerControlEventArgs"/>.
        /// </summary>
        /// <param name="selectedDiagrams">Selected diagrams.</param>        
        public DiagramManagerControlEventArgs(List<IDiagram> selectedDiagrams)
        {
            _selectedDiagrams = selectedDiagrams;            
        }

        /// <summary>
        /// Selected diagrams.
        /// </summary>
        public List<IDiagram> SelectedDiagrams
        {
            get { return _selectedDiagrams; }
        }
    }
}
