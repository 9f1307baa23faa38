/*
 * Builds the start module's main window on top of MainFormBase: the constructor runs
 * InitializeComponent, which creates the menu strip and wires every Click, and the Load event then
 * builds the two docked panes that the View handlers hand out. Most handlers show a modal dialog
 * inside a using block, while others pass a command to ExecuteCommand, open a tab in TabbedGroups
 * or dock a pane in DockingManager. initializeCustomApplication registers most menu items with
 * ProjectStatusHandler so they follow ProjectHasForestDb. The pane fields are the only state the
 * handlers share; every other handler builds what it needs on each click.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.ApplicationLayer.PlanStart.Properties;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Teldevex.Heureka.DomainLayer.Imputation.UI;
using Teldevex.Heureka.DomainLayer.Import.KNN.UI;
using Teldevex.Heureka.DomainLayer.Import.FMPP.UI;
using Teldevex.Heureka.DomainLayer.Import.ClimateScenario.UI;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.UI;
using Teldevex.Heureka.DomainLayer.Import.GIS.Shape.UI;
using Teldevex.Heureka.DomainLayer.Import.GIS.Map.UI;
using Teldevex.Heureka.DomainLayer.Inventory.UI;
using Teldevex.Heureka.DomainLayer.StratificationPackage.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;
using Teldevex.Heureka.DomainLayer.StratificationPackage;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDB;
using Teldevex.Heureka.DomainLayer.Import.TreeList.UI;

namespace Teldevex.Heureka.ApplicationLayer.PlanStart
{
    /// <summary>
    /// Main window of the start module. Each menu handler opens a modal dialog, a tab page or a
    /// docked pane. InitializeComponent also sets RequiredTargetTables to the stand tables and sets
    /// SelectArea.
    /// </summary>
    public class MainForm : MainFormBase
    {
        /// <summary>
        /// Null until Load reaches createCustomControls; the explorer pane factory returns this
        /// field itself, so the docking command gets whatever instance is stored here at click
        /// time.
        /// </summary>
        private CategoryExplorerControl _categoryExplorer;
        /// <summary>
        /// Created with default settings in createCustomControls and handed out by the properties
        /// pane factory; both View paths share this one instance.
        /// </summary>
        private PropertiesControl _propertiesControl;

        public MainForm()
        {
            // Must come before anything touches a menu item, because every menu field,
            // actionToolStripMenuItem included, is null until InitializeComponent assigns it.
            InitializeComponent();
            // The Action menu has no drop-down items, so it is hidden rather than shown empty.
            actionToolStripMenuItem.Visible = false;
        }

        /// <summary>
        /// Reads the menu item fields directly, so it relies on InitializeComponent having already
        /// run; a field left unassigned would be passed as null.
        /// </summary>
        protected override void initializeCustomApplication()
        {
            // Registers these items to be evaluated against ProjectHasForestDb.
            // _createForestDatabaseToolStripMenuItem is left out of this list, so this gating does
            // not apply to it and the database can still be created before one exists. An import,
            // removal or inventory item added later must be listed here to get the same gating.
            ProjectStatusHandler.AddToolStripItemsToEvaluate(ProjectStatusHandler.ProjectHasForestDb,
                _imputeToolStripMenuItem,
                _importIpakToolStripMenuItem,
                _importKNNToolStripMenuItem,
                _importKNN2ToolStripMenuItem,
                _importMapToolStripMenuItem,
                _updateShapeBorderToolStripMenuItem,
                _findCliquesAndClustersToolStripMenuItem,
                _dataRemovalToolStripMenuItem,
                _removeStandRegisterToolStripMenuItem,
                _removeForestToolStripMenuItem,
                _importInventoryToolStripMenuItem,
                _importShapeToolStripMenuItem,
                _standRegisterToolStripMenuItem,
                _sampleDesignToolStripMenuItem,
                _simulateTreelistToolStripMenuItem,
                _treeListToolStripMenuItem,
                _importClimateScenarioToolStripMenuItem,
                newInventoryInventoryToolStripMenuItem);
        }


        /// <summary>
        /// The new project wizard offers a project copied from a template and a blank project.
        /// </summary>
        protected override IEnumerable<IProjectStart> GetProjectStarts()
        {
            // A new array with new start objects is built on each call, so no start object is
            // reused across calls.
            return new IProjectStart[] { new LoadFromTemplateStart(), new BlankProjectStart() };
        }

        private void imputeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The command gets the analysis area's forest database for both of its first two
            // arguments, and TabbedGroups to place its output.
            AnalysisArea ia = Project.GetItem<AnalysisArea>();
            ExecuteCommand(new ImputeCommand(ia.ForestDb, ia.ForestDb, TabbedGroups));
        }

        private void _importIpakToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor is set before the dialog is constructed, so it covers a slow
                // constructor too. The finally block restores the cursor even if the constructor
                // or ShowDialog throws. There is no catch, so the exception still propagates.
                Cursor = Cursors.WaitCursor;
                // A form shown with ShowDialog is not disposed when it closes, so the using block
                // disposes it after ShowDialog returns, whatever the DialogResult.
                using (ImportFromFMPPDialog dlg = new ImportFromFMPPDialog(null))
                    dlg.ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Same wait-cursor, using and finally pattern as the FMPP import; the DialogResult is
        /// discarded, so this handler does nothing after the dialog closes.
        /// </summary>
        private void _importKNNToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (ImportKNNDialog dlg = new ImportKNNDialog())
                    dlg.ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Second KNN importer on its own menu item; it follows the same pattern and ignores the
        /// dialog's result.
        /// </summary>
        private void _importKNN2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (ImportKNNDialog2 dlg = new ImportKNNDialog2())
                    dlg.ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Shape import with the wait-cursor pattern; an exception from the constructor or dialog
        /// propagates after the cursor is reset.
        /// </summary>
        private void _importShapeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (ImportFromShapeDialog dlg = new ImportFromShapeDialog())
                    dlg.ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        private void _removeStandRegisterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The removal handlers do not change the cursor. Any exception is shown in an
                // ErrorDialog instead of propagating.
                using (RemoveStandRegisterDialog dlg = new RemoveStandRegisterDialog())
                    dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                // After the error dialog closes the handler returns normally, so the exception
                // goes no further than this handler.
                new ErrorDialog(ex).ShowDialog();
            }
        }

        /// <summary>
        /// Follows the stand register removal handler: the cursor is left unchanged and any
        /// exception is shown in an ErrorDialog.
        /// </summary>
        private void _removeForestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (RemoveForestDialog dlg = new RemoveForestDialog())
                    dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).ShowDialog();
            }
        }

        /// <summary>
        /// Wait cursor while the dialog is constructed and shown; it is reset to Default in finally
        /// even if either step throws.
        /// </summary>
        private void _findCliquesAndClustersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (CliquesAndClustersDialog dlg = new CliquesAndClustersDialog())
                    dlg.ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Handler for the update shape border item under Tools; it uses the same cursor pattern
        /// and lets exceptions propagate.
        /// </summary>
        private void _updateShapeBorderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (UpdateNeighbourBorder dlg = new UpdateNeighbourBorder())
                    dlg.ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Map import with the wait-cursor pattern and no catch, so failures reach the caller after
        /// the cursor is reset.
        /// </summary>
        private void _importMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (ImportFromMap dlg = new ImportFromMap())
                    dlg.ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// This item is not in the gating list itself; its parent, _standRegisterToolStripMenuItem,
        /// is.
        /// </summary>
        private void _importStandRegisterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (ImportStandRegisterDialog dlg = new ImportStandRegisterDialog())
                    dlg.ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Sits under the same stand register parent as the import and simulate items, and uses the
        /// same cursor pattern.
        /// </summary>
        private void _standRegisterLinkToExistingToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (LinkToTreatmentUnitDialog dlg = new LinkToTreatmentUnitDialog())
                    dlg.ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void projectExplorerWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The factory returns the one _categoryExplorer made in createCustomControls.
            // Reopening the pane reuses that instance, so its settings are kept.
            ExecuteCommand(new OpenContentPageCommand(DockingManager,
                Resources.ControlCategoriesPageName,
                Crownwood.DotNetMagic.Docking.State.DockRight,
                delegate { return _categoryExplorer; }));

            // Opening the explorer also opens the properties pane. The explorer's selection is
            // then shown next to it without a second menu click.
            propertiesWindowToolStripMenuItem_Click(this, e);
        }


        private void MainForm_Load(object sender, EventArgs e)
        {
            // Load runs before the menu can be clicked, so the pane fields are ready before any
            // handler reads them.
            createControls();
        }

        /// <summary>
        /// Only forwards to the overridable createCustomControls, so an override in a derived form
        /// changes what Load builds.
        /// </summary>
        private void createControls()
        {
            createCustomControls();
        }

        /// <summary>
        /// Builds each docked pane once. Both open-pane handlers return these fields, so they must
        /// be set before the View menu is used.
        /// </summary>
        protected override void createCustomControls()
        {
            // Each call replaces the stored instance, and the explorer pane handler returns
            // whichever instance is current.
            _categoryExplorer = new CategoryExplorerControl();
            _categoryExplorer.ShowContextMenu = true;
            _categoryExplorer.ShowDefaultMenuItems = false;
            _categoryExplorer.OnlyDefaultControlTables = true;
            _propertiesControl = new PropertiesControl();
        }


        private void newInventoryInventoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                AnalysisArea aa = Project.GetItem<AnalysisArea>();

                // Opens or reuses the inventory tab. A failure while building the start page is
                // reported in an ErrorDialog.
                ExecuteCommand(new OpenTabPageCommand(TabbedGroups,
                    Resources.InventoryTabPageName,
                    delegate { return new InventoryStartPageControl(null); }));
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).ShowDialog();
            }
        }

        private void inventoryStratifyToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }



        /// <summary>
        /// InitializeComponent wires this to _simulateTreelistToolStripMenuItem, under the stand
        /// register menu.
        /// </summary>
        private void weibullToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // No try block or cursor change: an exception from constructing or showing the dialog
            // propagates to the caller.
            using (SimulateTreeDialog f = new SimulateTreeDialog())
                f.ShowDialog();

        }

        private void _sampleDesignToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // Runs the command with Do() rather than ExecuteCommand. No try block and no cursor
            // change are used here.
            new OpenTabPageCommand(TabbedGroups, Resources.SampleDesignTabPageName,
                delegate
                {
                    return new SampleDesignStartPageControl();
                }).Do();
        }

        private void _createForestDatabaseToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // This command is reached even without a forest database, because its menu item is
                // not gated in initializeCustomApplication.
                ExecuteCommand(new CreateForestDBCommand());
            }
            finally
            {
                // Restores the cursor after the command returns or throws; without a catch, a
                // failure still propagates.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Uses the same wait-cursor, using and finally pattern as the other importers.
        /// </summary>
        private void _importClimateScenarioToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (ImportDialog importDialog = new ImportDialog())
                    importDialog.ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Docks the shared _propertiesControl on the right. The explorer handler calls this too,
        /// so both panes open together.
        /// </summary>
        private void propertiesWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExecuteCommand(new OpenContentPageCommand(DockingManager,
                Resources.PropertyPageName,
                Crownwood.DotNetMagic.Docking.State.DockRight,
                delegate { return _propertiesControl; }));
        }

        /// <summary>
        /// Unlike the other importers, no wait cursor is set here; the finally block only sets the
        /// cursor to Default, and exceptions propagate.
        /// </summary>
        private void _treeListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (TreeListImporterDialog dlg = new TreeListImporterDialog())
                    dlg.ShowDialog();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is null when the designer added no components. The base Dispose still
            // runs in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.viewToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this._controlCategoryWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.propertiesWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._stratifyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.actionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._createForestDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._dataRemovalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._removeStandRegisterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._removeForestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._updateShapeBorderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._findCliquesAndClustersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inventoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newInventoryInventoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._sampleDesignToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.externalDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._standRegisterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importStandRegisterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._standRegisterLinkToExistingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._simulateTreelistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importIpakToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importKNNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importKNN2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importClimateScenarioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importShapeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importMapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._imputeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._treeListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importInventoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewToolStripMenuItem1,
            this.actionToolStripMenuItem,
            this.toolsMenuItem,
            this.inventoryToolStripMenuItem,
            this.externalDataToolStripMenuItem});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // viewToolStripMenuItem1
            // 
            this.viewToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._controlCategoryWindowToolStripMenuItem,
            this.propertiesWindowToolStripMenuItem});
            this.viewToolStripMenuItem1.Name = "viewToolStripMenuItem1";
            resources.ApplyResources(this.viewToolStripMenuItem1, "viewToolStripMenuItem1");
            // 
            // _controlCategoryWindowToolStripMenuItem
            // 
            this._controlCategoryWindowToolStripMenuItem.Image = global::Teldevex.Heureka.ApplicationLayer.PlanStart.Properties.Resources.index;
            this._controlCategoryWindowToolStripMenuItem.Name = "_controlCategoryWindowToolStripMenuItem";
            resources.ApplyResources(this._controlCategoryWindowToolStripMenuItem, "_controlCategoryWindowToolStripMenuItem");
            this._controlCategoryWindowToolStripMenuItem.Click += new System.EventHandler(this.projectExplorerWindowToolStripMenuItem_Click);
            // 
            // propertiesWindowToolStripMenuItem
            // 
            this.propertiesWindowToolStripMenuItem.Image = global::Teldevex.Heureka.ApplicationLayer.PlanStart.Properties.Resources.Properties;
            resources.ApplyResources(this.propertiesWindowToolStripMenuItem, "propertiesWindowToolStripMenuItem");
            this.propertiesWindowToolStripMenuItem.Name = "propertiesWindowToolStripMenuItem";
            this.propertiesWindowToolStripMenuItem.Click += new System.EventHandler(this.propertiesWindowToolStripMenuItem_Click);
            // 
            // _stratifyToolStripMenuItem
            // 
            this._stratifyToolStripMenuItem.Name = "_stratifyToolStripMenuItem";
            resources.ApplyResources(this._stratifyToolStripMenuItem, "_stratifyToolStripMenuItem");
            // 
            // actionToolStripMenuItem
            // 
            this.actionToolStripMenuItem.Name = "actionToolStripMenuItem";
            resources.ApplyResources(this.actionToolStripMenuItem, "actionToolStripMenuItem");
            // 
            // toolsMenuItem
            // 
            this.toolsMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._createForestDatabaseToolStripMenuItem,
            this.toolStripSeparator1,
            this._dataRemovalToolStripMenuItem,
            this.toolStripSeparator2,
            this._updateShapeBorderToolStripMenuItem,
            this._findCliquesAndClustersToolStripMenuItem});
            this.toolsMenuItem.Name = "toolsMenuItem";
            resources.ApplyResources(this.toolsMenuItem, "toolsMenuItem");
            // 
            // _createForestDatabaseToolStripMenuItem
            // 
            this._createForestDatabaseToolStripMenuItem.Name = "_createForestDatabaseToolStripMenuItem";
            resources.ApplyResources(this._createForestDatabaseToolStripMenuItem, "_createForestDatabaseToolStripMenuItem");
            this._createForestDatabaseToolStripMenuItem.Click += new System.EventHandler(this._createForestDatabaseToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _dataRemovalToolStripMenuItem
            // 
            this._dataRemovalToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._removeStandRegisterToolStripMenuItem,
            this._removeForestToolStripMenuItem});
            this._dataRemovalToolStripMenuItem.Name = "_dataRemovalToolStripMenuItem";
            resources.ApplyResources(this._dataRemovalToolStripMenuItem, "_dataRemovalToolStripMenuItem");
            // 
            // _removeStandRegisterToolStripMenuItem
            // 
            this._removeStandRegisterToolStripMenuItem.Name = "_removeStandRegisterToolStripMenuItem";
            resources.ApplyResources(this._removeStandRegisterToolStripMenuItem, "_removeStandRegisterToolStripMenuItem");
            this._removeStandRegisterToolStripMenuItem.Click += new System.EventHandler(this._removeStandRegisterToolStripMenuItem_Click);
            // 
            // _removeForestToolStripMenuItem
            // 
            this._removeForestToolStripMenuItem.Name = "_removeForestToolStripMenuItem";
            resources.ApplyResources(this._removeForestToolStripMenuItem, "_removeForestToolStripMenuItem");
            this._removeForestToolStripMenuItem.Click += new System.EventHandler(this._removeForestToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // _updateShapeBorderToolStripMenuItem
            // 
            this._updateShapeBorderToolStripMenuItem.Name = "_updateShapeBorderToolStripMenuItem";
            resources.ApplyResources(this._updateShapeBorderToolStripMenuItem, "_updateShapeBorderToolStripMenuItem");
            this._updateShapeBorderToolStripMenuItem.Click += new System.EventHandler(this._updateShapeBorderToolStripMenuItem_Click);
            // 
            // _findCliquesAndClustersToolStripMenuItem
            // 
            this._findCliquesAndClustersToolStripMenuItem.Name = "_findCliquesAndClustersToolStripMenuItem";
            resources.ApplyResources(this._findCliquesAndClustersToolStripMenuItem, "_findCliquesAndClustersToolStripMenuItem");
            this._findCliquesAndClustersToolStripMenuItem.Click += new System.EventHandler(this._findCliquesAndClustersToolStripMenuItem_Click);
            // 
            // inventoryToolStripMenuItem
            // 
            this.inventoryToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newInventoryInventoryToolStripMenuItem,
            this._sampleDesignToolStripMenuItem});
            this.inventoryToolStripMenuItem.Name = "inventoryToolStripMenuItem";
            resources.ApplyResources(this.inventoryToolStripMenuItem, "inventoryToolStripMenuItem");
            // 
            // newInventoryInventoryToolStripMenuItem
            // 
            this.newInventoryInventoryToolStripMenuItem.Name = "newInventoryInventoryToolStripMenuItem";
            resources.ApplyResources(this.newInventoryInventoryToolStripMenuItem, "newInventoryInventoryToolStripMenuItem");
            this.newInventoryInventoryToolStripMenuItem.Click += new System.EventHandler(this.newInventoryInventoryToolStripMenuItem_Click);
            // 
            // _sampleDesignToolStripMenuItem
            // 
            this._sampleDesignToolStripMenuItem.Name = "_sampleDesignToolStripMenuItem";
            resources.ApplyResources(this._sampleDesignToolStripMenuItem, "_sampleDesignToolStripMenuItem");
            this._sampleDesignToolStripMenuItem.Click += new System.EventHandler(this._sampleDesignToolStripMenuItem_Click);
            // 
            // externalDataToolStripMenuItem
            // 
            this.externalDataToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._standRegisterToolStripMenuItem,
            this._importIpakToolStripMenuItem,
            this._importKNNToolStripMenuItem,
            this._importKNN2ToolStripMenuItem,
            this._importClimateScenarioToolStripMenuItem,
            this._importShapeToolStripMenuItem,
            this._importMapToolStripMenuItem,
            this._imputeToolStripMenuItem,
            this._treeListToolStripMenuItem});
            this.externalDataToolStripMenuItem.Name = "externalDataToolStripMenuItem";
            resources.ApplyResources(this.externalDataToolStripMenuItem, "externalDataToolStripMenuItem");
            // 
            // _standRegisterToolStripMenuItem
            // 
            this._standRegisterToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._importStandRegisterToolStripMenuItem,
            this._standRegisterLinkToExistingToolStripMenuItem,
            this._simulateTreelistToolStripMenuItem});
            this._standRegisterToolStripMenuItem.Name = "_standRegisterToolStripMenuItem";
            resources.ApplyResources(this._standRegisterToolStripMenuItem, "_standRegisterToolStripMenuItem");
            // 
            // _importStandRegisterToolStripMenuItem
            // 
            this._importStandRegisterToolStripMenuItem.Name = "_importStandRegisterToolStripMenuItem";
            resources.ApplyResources(this._importStandRegisterToolStripMenuItem, "_importStandRegisterToolStripMenuItem");
            this._importStandRegisterToolStripMenuItem.Click += new System.EventHandler(this._importStandRegisterToolStripMenuItem_Click);
            // 
            // _standRegisterLinkToExistingToolStripMenuItem
            // 
            this._standRegisterLinkToExistingToolStripMenuItem.Name = "_standRegisterLinkToExistingToolStripMenuItem";
            resources.ApplyResources(this._standRegisterLinkToExistingToolStripMenuItem, "_standRegisterLinkToExistingToolStripMenuItem");
            this._standRegisterLinkToExistingToolStripMenuItem.Click += new System.EventHandler(this._standRegisterLinkToExistingToolStripMenuItem_Click);
            // 
            // _simulateTreelistToolStripMenuItem
            // 
            this._simulateTreelistToolStripMenuItem.Name = "_simulateTreelistToolStripMenuItem";
            resources.ApplyResources(this._simulateTreelistToolStripMenuItem, "_simulateTreelistToolStripMenuItem");
            this._simulateTreelistToolStripMenuItem.Click += new System.EventHandler(this.weibullToolStripMenuItem_Click);
            // 
            // _importIpakToolStripMenuItem
            // 
            this._importIpakToolStripMenuItem.Name = "_importIpakToolStripMenuItem";
            resources.ApplyResources(this._importIpakToolStripMenuItem, "_importIpakToolStripMenuItem");
            this._importIpakToolStripMenuItem.Click += new System.EventHandler(this._importIpakToolStripMenuItem_Click);
            // 
            // _importKNNToolStripMenuItem
            // 
            this._importKNNToolStripMenuItem.Name = "_importKNNToolStripMenuItem";
            resources.ApplyResources(this._importKNNToolStripMenuItem, "_importKNNToolStripMenuItem");
            this._importKNNToolStripMenuItem.Click += new System.EventHandler(this._importKNNToolStripMenuItem_Click);
            // 
            // _importKNN2ToolStripMenuItem
            // 
            this._importKNN2ToolStripMenuItem.Name = "_importKNN2ToolStripMenuItem";
            resources.ApplyResources(this._importKNN2ToolStripMenuItem, "_importKNN2ToolStripMenuItem");
            this._importKNN2ToolStripMenuItem.Click += new System.EventHandler(this._importKNN2ToolStripMenuItem_Click);
            // 
            // _importClimateScenarioToolStripMenuItem
            // 
            this._importClimateScenarioToolStripMenuItem.Name = "_importClimateScenarioToolStripMenuItem";
            resources.ApplyResources(this._importClimateScenarioToolStripMenuItem, "_importClimateScenarioToolStripMenuItem");
            this._importClimateScenarioToolStripMenuItem.Click += new System.EventHandler(this._importClimateScenarioToolStripMenuItem_Click);
            // 
            // _importShapeToolStripMenuItem
            // 
            this._importShapeToolStripMenuItem.Name = "_importShapeToolStripMenuItem";
            resources.ApplyResources(this._importShapeToolStripMenuItem, "_importShapeToolStripMenuItem");
            this._importShapeToolStripMenuItem.Click += new System.EventHandler(this._importShapeToolStripMenuItem_Click);
            // 
            // _importMapToolStripMenuItem
            // 
            this._importMapToolStripMenuItem.Name = "_importMapToolStripMenuItem";
            resources.ApplyResources(this._importMapToolStripMenuItem, "_importMapToolStripMenuItem");
            this._importMapToolStripMenuItem.Click += new System.EventHandler(this._importMapToolStripMenuItem_Click);
            // 
            // _imputeToolStripMenuItem
            // 
            resources.ApplyResources(this._imputeToolStripMenuItem, "_imputeToolStripMenuItem");
            this._imputeToolStripMenuItem.Name = "_imputeToolStripMenuItem";
            this._imputeToolStripMenuItem.Click += new System.EventHandler(this.imputeToolStripMenuItem_Click);
            // 
            // _treeListToolStripMenuItem
            // 
            this._treeListToolStripMenuItem.Name = "_treeListToolStripMenuItem";
            resources.ApplyResources(this._treeListToolStripMenuItem, "_treeListToolStripMenuItem");
            this._treeListToolStripMenuItem.Click += new System.EventHandler(this._treeListToolStripMenuItem_Click);
            // 
            // _importInventoryToolStripMenuItem
            // 
            this._importInventoryToolStripMenuItem.Name = "_importInventoryToolStripMenuItem";
            resources.ApplyResources(this._importInventoryToolStripMenuItem, "_importInventoryToolStripMenuItem");
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.menuStrip1);
            this.Name = "MainForm";
            this.RequiredTargetTables = new string[] {
        "STANDOBJECTCELL",
        "STANDOBJECT",
        "STANDREGISTER"};
            this.SelectArea = true;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Controls.SetChildIndex(this.menuStrip1, 0);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Protected rather than private, so a form derived from this one can reach the strip.
        /// </summary>
        protected System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem1;

        /// <summary>
        /// Public, so code outside this form can reach the Action menu after the constructor has
        /// hidden it.
        /// </summary>
        public System.Windows.Forms.ToolStripMenuItem actionToolStripMenuItem;
        #region View Tab

        #endregion
        #region Action Tab
        #endregion
        private System.Windows.Forms.ToolStripMenuItem _imputeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importIpakToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importKNNToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importKNN2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importShapeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _updateShapeBorderToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importInventoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _standRegisterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importStandRegisterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _standRegisterLinkToExistingToolStripMenuItem;
        /// <summary>
        /// Neither View item is in the ProjectHasForestDb list, so both panes can be opened before
        /// a forest database exists.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem _controlCategoryWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _stratifyToolStripMenuItem;
        #region ToolsTab
        #endregion
        private System.Windows.Forms.ToolStripMenuItem inventoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newInventoryInventoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem externalDataToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _simulateTreelistToolStripMenuItem;
        private ToolStripMenuItem toolsMenuItem;
        private ToolStripMenuItem _findCliquesAndClustersToolStripMenuItem;
        private ToolStripMenuItem _sampleDesignToolStripMenuItem;
        /// <summary>
        /// Among the Tools items, this is the only one not registered in
        /// initializeCustomApplication.
        /// </summary>
        private ToolStripMenuItem _createForestDatabaseToolStripMenuItem;
        private ToolStripMenuItem _importClimateScenarioToolStripMenuItem;
        private ToolStripMenuItem propertiesWindowToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem _dataRemovalToolStripMenuItem;
        private ToolStripMenuItem _removeStandRegisterToolStripMenuItem;
        private ToolStripMenuItem _removeForestToolStripMenuItem;
        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem _treeListToolStripMenuItem;
    }
}
