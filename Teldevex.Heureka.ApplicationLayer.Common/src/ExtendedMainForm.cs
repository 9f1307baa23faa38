/*
 * Adds a Data Management menu to the main form. Its items open import, removal and database
 * dialogs, or run commands against the active project. The constructor builds that menu, merges it
 * into the base strip, subscribes to the project service and sets the first enabled state.
 * OnActiveProjectChanged caches the active project in _project and moves the item listeners onto
 * it, and each project or item change re-runs updateMenuItemEnabling. Several imports call
 * AnalysisAreaChanged when they succeed; it resets the active forest domain template's evaluation,
 * and subclasses can override it and MapImported. The form also supplies the project start options
 * and the new-project importers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Teldevex.Heureka.ApplicationLayer.Common.Properties;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels.UI;
using Teldevex.Heureka.DomainLayer.ForestDB;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.HabitatModel.UI;
using Teldevex.Heureka.DomainLayer.Applications;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.GIS.UI;
using Teldevex.Heureka.DomainLayer.Import.ClimateScenario.UI;
using Teldevex.Heureka.DomainLayer.Import.FMPP;
using Teldevex.Heureka.DomainLayer.Import.FMPP.UI;
using Teldevex.Heureka.DomainLayer.Import.GIS.Shape.UI;
using Teldevex.Heureka.DomainLayer.Import.HarvesterSimulator;
using Teldevex.Heureka.DomainLayer.Import.KNN;
using Teldevex.Heureka.DomainLayer.Import.KNN.UI;
using Teldevex.Heureka.DomainLayer.Import.StandRegister;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.UI;
using Teldevex.Heureka.DomainLayer.Import.TreeList;
using Teldevex.Heureka.DomainLayer.Import.TreeList.UI;
using Teldevex.Heureka.DomainLayer.Import.UI;
using Teldevex.Heureka.DomainLayer.Imputation.UI;
using Teldevex.Heureka.DomainLayer.Inventory.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.StratificationPackage.UI;
using Teldevex.Heureka.DomainLayer.ValueModel.UI;
using ImportFromShapeDialog=Teldevex.Heureka.DomainLayer.Import.GIS.Shape.UI.ImportFromShapeDialog;

namespace Teldevex.Heureka.ApplicationLayer.Common
{
    /// <summary>
    /// Extends the MainFormBase with functions for importing standregisters, FMPPdata, KNNdata 
    /// and climatescenarios. Also provides example code on how to initialize a project and give
    /// it an analysis area as well as selecting databases.
    /// </summary>
    public class ExtendedMainForm : MainFormBase
    {
        /// <summary>
        /// Fires when there's a change to the project area(stratification).
        /// </summary>
        public EventHandler RefreshProjectArea;


        /// <summary>
        /// Cached active project, set only by OnActiveProjectChanged and null while no project is
        /// active. The enabling rule and several handlers read this field, while the inventory,
        /// impute, tree-registration and correction-factor handlers read the inherited Project
        /// property instead.
        /// </summary>
        private Project _project = null;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStripMenuItem _sampleDesignToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _inventoryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dataManagementToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importStandRegisterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _standRegisterLinkToExistingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _simulateTreelistToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importIpakToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importKNNToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importKNN2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importClimateScenarioToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importShapeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _imputeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _treeListToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _createForestDBMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _selectDatabasesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _dataRemovalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _removeStandRegisterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _removeForestToolStripMenuItem;
        /// <summary>
        /// Protected so subclasses can reach the strip; the constructor hides it and merges its
        /// items into the base form's strip.
        /// </summary>
        protected MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem _importToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _standRegisterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _registerTreedataToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _treatmentProposalToolStrip;
        private System.Windows.Forms.ToolStripMenuItem _importTreatmentProposalToolStrip;
        private System.Windows.Forms.ToolStripMenuItem _editTreatmentProposalToolStrip;
        private System.Windows.Forms.ToolStripMenuItem _importTreatmentProposal2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem _projectPricelistsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _retentionPatchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _removeDatabaseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _calculateCorrectionFactorsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _completeDBMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _administrationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _removeClimateScenarioToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _manageStandRegistersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _removeHabitatDataToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _cloneAreaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _importFromHarvesterSimulatorToolStripMenuItem;

        /// <summary>
        /// The active project is read after the command has run, so the event carries the newly
        /// created project.
        /// </summary>
        private void NewDefaultProject_OnClick(object sender, EventArgs eventArgs)
        {
            ExecuteCommand(new NewDefaultProjectCommand(this));

            // Read from the service rather than from _project, so the event does not depend on
            // OnActiveProjectChanged having been hooked in the constructor.
            IProject project = Service<IProjectService>.Get().ActiveProject;

            // If the command leaves no active project, the event carries a null project; the ?.
            // call skips raising when nothing has subscribed.
            NewDefaultProject?.Invoke(this, new ProjectEventArgs(project));
        }
        #region Constructors and Destructor

        public ExtendedMainForm()
        {
            // Must run first: the merge, the enabling refresh and every handler use the menu
            // fields it creates, and touching them earlier throws NullReferenceException.
            InitializeComponent();

            menuStrip1.Visible = false;
            // The form's own strip is hidden and its items are merged into the base strip named
            // "_baseMenuStrip", so the Data Management menu appears there, at the positions set by
            // the MergeIndex values in InitializeComponent.
            ToolStripManager.Merge(menuStrip1, "_baseMenuStrip");

            // Need to add the project item changed method
            if (ServiceManager.Instance.IsServiceLoaded<IProjectService>())
            {
                // Without a loaded project service this handler is never attached, so _project
                // stays null and every project-dependent item stays disabled for the life of the
                // form.
                Service<IProjectService>.Get().ActiveProjectChanged+= OnActiveProjectChanged;
            }

            // The added entry's handler runs NewDefaultProjectCommand and then raises
            // NewDefaultProject for subclasses.
            addMenuItem(0, 1, new ToolStripMenuItem("New Default Project...", Resources.docment_def, NewDefaultProject_OnClick));


            // Sets the starting menu state; with no active project every project-dependent item
            // starts disabled.
            updateMenuItemEnabling();
        }

        #endregion Constructors and Destructor

        /// <summary>
        /// Raised only from NewDefaultProject_OnClick, after the command has run; subclasses
        /// subscribe to act on the newly created project.
        /// </summary>
        protected event EventHandler<ProjectEventArgs> NewDefaultProject;

        /// <summary>
        /// Moves the item listeners from the old active project to the new one before refreshing
        /// the menus. Unhooking first keeps a closed project from raising menu updates, and keeps
        /// it from staying referenced through these handlers.
        /// </summary>
        private void OnActiveProjectChanged(object sender, EventArgs eventArgs)
        {
            // The first change finds no previous project; later changes unhook the old project
            // before the field is overwritten.
            if (_project != null)
            {
                _project.ItemChanged -= ProjectOnItemChanged;
                _project.ItemAdded -= ProjectOnItemChanged;
                _project.ItemRemoved -= ProjectOnItemChanged;
            }
            // The cast assumes the active project is a Project; any other IProject implementation
            // makes this throw.
            _project = (Project)Service<IProjectService>.Get().ActiveProject;
            // When the project is closed the service reports null, so nothing is hooked and the
            // refresh below turns all project-dependent items off.
            if (_project != null)
            {
                _project.ItemChanged += ProjectOnItemChanged;
                _project.ItemAdded += ProjectOnItemChanged;
                _project.ItemRemoved += ProjectOnItemChanged;
            }

            // Runs even when the project is null, so closing a project disables the dependent
            // items at once.
            updateMenuItemEnabling();
        }

        /// <summary>
        /// Added, removed and changed items share this handler. Only analysis areas and result
        /// configurations affect menu enabling, so other item kinds are ignored.
        /// </summary>
        private void ProjectOnItemChanged(object sender, ProjectItemEventArgs projectItemEventArgs)
        {
            // The two checks are independent; an item of any other type leaves the menus as they
            // are and causes no refresh.
            if (projectItemEventArgs.Item is AnalysisArea)
            {
                updateMenuItemEnabling();
            }
            if (projectItemEventArgs.Item is ResultConfiguration)
            {
                updateMenuItemEnabling();
            }
        }


        /// <summary>
        /// The array must hold at least three strings. They reach the dialog reordered as e[1],
        /// e[0], e[2].
        /// </summary>
        protected void onNewBufferZoneResults(object sender, string[] e)
        {
            using (ImportStandRegisterAndMapDialog dlg = new ImportStandRegisterAndMapDialog(e[1], e[0], e[2]))
            {
                dlg.ShowDialog();
            }
        }
        private void _createForestDatabaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor is set before the command runs and is reset in finally, so the
                // cursor is restored even when the command throws.
                Cursor = Cursors.WaitCursor;
                // CreateForestDBCommand receives neither form nor project, so it does not depend
                // on an active project; its item's enabled state is set only through
                // setCreateDBEnabled.
                ExecuteCommand(new CreateForestDBCommand());
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }


        /// <summary>
        /// Nothing happens without an active project. After the selection command runs, the change
        /// handler is called so the active template is re-evaluated against the newly selected
        /// databases.
        /// </summary>
        private void _selectDatabasesMenuItemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Without a project the handler only resets the cursor; the item is disabled in
                // that case anyway, because enabling needs an analysis area.
                if (_project != null)
                {
                    Cursor = Cursors.WaitCursor;
                    ExecuteCommand(new SelectDatabasesCommand(this, _project));
                    // The reset runs right after the command returns, whatever the user chose
                    // inside it.
                    AnalysisAreaChanged();
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }            
        }

        /// <summary>
        /// Unlike the inventory item, this command's Do is called directly instead of going through
        /// ExecuteCommand, and the page control is passed as a factory rather than an instance.
        /// </summary>
        private void _sampleDesignToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ( new OpenTabPageCommand(TabbedGroups,
                    Resources.SampleDesignPageName, () => new SampleDesignStartPageControl() )).Do();
        }

        /// <summary>
        /// The tab is created through a factory. The start page calls back into AnalysisAreaChanged
        /// when the inventory changes the area's data.
        /// </summary>
        private void _inventoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var analysisArea = Project.GetItem<AnalysisArea>();
            ExecuteCommand(
                new OpenTabPageCommand(TabbedGroups, Resources.InventoryPageName,
                                       () => new InventoryStartPageControl(() =>
                                                                               {
                                                                                   AnalysisAreaChanged();
                                                                               })));
        }

        /// <summary>
        /// The evaluation is reset only when the import dialog returns OK. A cancelled import
        /// leaves the template's state unchanged.
        /// </summary>
        private void _importStandRegisterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // The dialog is disposed when the using block ends, whatever its result.
                using (ImportStandRegisterDialog dlg = new ImportStandRegisterDialog())
                {
                    // Shown with this form as owner, so it stays above the main window while open.
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        AnalysisAreaChanged();
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void _standRegisterLinkToExistingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (global::Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.LinkToTreatmentUnitDialog dlg = new global::Teldevex.Heureka.DomainLayer.Import.StandRegister.UI.LinkToTreatmentUnitDialog())
                {
                    // The dialog's result is ignored, so linking never resets the template
                    // evaluation from here.
                    dlg.ShowDialog();
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Wired to _simulateTreelistToolStripMenuItem in InitializeComponent. This handler sets no
        /// wait cursor, and a successful simulation resets the template evaluation like an import
        /// does.
        /// </summary>
        private void weibullToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (SimulateTreeDialog dlg = new SimulateTreeDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    AnalysisAreaChanged();
                }
            }
        }

        private void _importIpakToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // The import dialog receives the change handler itself and decides when to call
                // it, so it is not called here after the dialog closes.
                using (ImportFromFMPPDialog dlg = new ImportFromFMPPDialog(AnalysisAreaChanged))
                {
                    dlg.ShowDialog(this);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void _importKNNToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // The KNN dialog's result is ignored, so no template reset follows; the second KNN
                // item below behaves the same with ImportKNNDialog2.
                using (ImportKNNDialog dlg = new ImportKNNDialog())
                {
                    dlg.ShowDialog();
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        private void _importKNN2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (ImportKNNDialog2 dlg = new ImportKNNDialog2())
                {
                    dlg.ShowDialog();
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void _importClimateScenarioToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // ImportDialog is shown without an owner and its result is ignored, so a climate
                // scenario import does not reset the template evaluation.
                using (ImportDialog dialog = new ImportDialog())
                {
                    dialog.ShowDialog();
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }

        }

        /// <summary>
        /// A successful shape import calls MapImported, which does nothing here, instead of
        /// AnalysisAreaChanged. Subclasses override MapImported to react to new map data.
        /// </summary>
        private void _importShapeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                using (ImportFromShapeDialog dlg = new ImportFromShapeDialog())
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        MapImported();
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void _importMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// The analysis area's forest database is passed as both the source and the target of the
        /// imputation.
        /// </summary>
        private void imputeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var analysisArea = Project.GetItem<AnalysisArea>();

            // This relies on the enabling rule, which enables the item only when an analysis area
            // with a forest database exists; without an analysis area the member access throws.
            ExecuteCommand(new ImputeCommand(analysisArea.ForestDb,analysisArea.ForestDb, TabbedGroups));
        }

        private void _treeListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (TreeListImporterDialog dialog = new TreeListImporterDialog())
                {
                    // Only an OK result resets the evaluation; this handler never sets the wait
                    // cursor, so the finally just restores the default.
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        AnalysisAreaChanged();
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }


        #region Data Removal
        private void _removeStandRegisterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            
            {
                // The null argument is the only difference from the manage item below, which
                // passes its own menu text to the same dialog type.
                using (RemoveStandRegisterDialog dlgRemoveStandRegister = new RemoveStandRegisterDialog(null))
                {
                    dlgRemoveStandRegister.ShowDialog();
                }
            
            }
            catch (Exception ex)
            {
                // Failures while building or showing the dialog end in an error dialog instead of
                // leaving the click handler.
                new ErrorDialog(ex, true).ShowDialog();
            }
        }
        private void _removeForestToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (RemoveForestDialog dlgRemoveForest = new RemoveForestDialog())
                {
                    dlgRemoveForest.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
        }
        #endregion


        private void registerTreedataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The control gets AreaControlChanged as its callback, so its reports reach
            // RefreshProjectArea listeners; the cast throws if the active project is not a
            // Project.
            ExecuteCommand(
            new OpenTabPageCommand(TabbedGroups, Resources.RegisterTreeDataPageName,
                                   () => new TreeRegistrationControl((Project) Project, AreaControlChanged)));
                      
        }


        /// <summary>
        /// Recomputes which menu items can be used. Most items need an analysis area with a forest
        /// database (the flag named threadSafe). The complete-database and remove-habitat-data
        /// items instead need a result configuration with a target database. With no project both
        /// flags are false.
        /// </summary>
        private  void updateMenuItemEnabling()
        {
            // Worked case: an analysis area whose ForestDb is null plus a result configuration
            // with a TargetDb gives threadSafe false and databasesSelected true. Only the
            // complete-database item is then switched on, and it still sits under the disabled
            // administration menu.
            AnalysisArea analysisArea = _project == null ? null : _project.GetItem<AnalysisArea>() as AnalysisArea;
            ResultConfiguration resultConfig = _project == null ? null : _project.GetItem<ResultConfiguration>() as ResultConfiguration;
            bool threadSafe = analysisArea != null && analysisArea.ForestDb != null;
            bool databasesSelected = resultConfig != null && resultConfig.TargetDb != null;

            // Submenus not listed here, such as the retention patch, harvester simulator and
            // second treatment-proposal imports, keep their own state and are reached only through
            // their parent menu, which is switched here.
            _importToolStripMenuItem.Enabled = threadSafe;
            _standRegisterToolStripMenuItem.Enabled = threadSafe;
            _selectDatabasesToolStripMenuItem.Enabled = threadSafe;
            _importStandRegisterToolStripMenuItem.Enabled = threadSafe;
            _importIpakToolStripMenuItem.Enabled = threadSafe;
            _importKNNToolStripMenuItem.Enabled = threadSafe;
            _importKNN2ToolStripMenuItem.Enabled = threadSafe;
            _importClimateScenarioToolStripMenuItem.Enabled = threadSafe;
            _importShapeToolStripMenuItem.Enabled = threadSafe;
            _treeListToolStripMenuItem.Enabled = threadSafe;
            _dataRemovalToolStripMenuItem.Enabled = threadSafe;
            _inventoryToolStripMenuItem.Enabled = threadSafe;
            _sampleDesignToolStripMenuItem.Enabled = threadSafe;
            _cloneAreaToolStripMenuItem.Enabled = threadSafe;
            // Sample design is forced visible on every refresh, whatever its state was before.
            _sampleDesignToolStripMenuItem.Visible = true;
            _registerTreedataToolStripMenuItem.Enabled = threadSafe;
            _imputeToolStripMenuItem.Enabled = threadSafe;
            _treatmentProposalToolStrip.Enabled = threadSafe;
            _importTreatmentProposalToolStrip.Enabled = threadSafe;
            _editTreatmentProposalToolStrip.Enabled = threadSafe;
            _projectPricelistsToolStripMenuItem.Enabled = threadSafe;
            _calculateCorrectionFactorsToolStripMenuItem.Enabled = threadSafe;
            _completeDBMenuItem.Enabled = databasesSelected;
            _administrationToolStripMenuItem.Enabled = threadSafe;
            // Habitat data removal needs both flags in effect: the item itself follows
            // databasesSelected, and its parent data-removal menu follows threadSafe.
            _removeHabitatDataToolStripMenuItem.Enabled = databasesSelected;
        }

        /// <summary>
        /// Lets subclasses switch the create-database item on or off; updateMenuItemEnabling never
        /// changes it.
        /// </summary>
        protected void setCreateDBEnabled(bool enabled)
        {
            _createForestDBMenuItem.Enabled = enabled;
        }

        /// <summary>
        /// Offers the project start options in this order: from a template, then blank.
        /// </summary>
        protected override IEnumerable<IProjectStart> GetProjectStarts()
        {
            return new IProjectStart[]
            {
                new LoadFromTemplateStart(),
                new BlankProjectStart()
            };
        }

        /// <summary>
        /// Offers the importers used when a new project is set up. They are yielded lazily, in this
        /// order.
        /// </summary>
        protected override IEnumerable<IForestImporter> GetForestImporters()
        {
            yield return new NewProjectStandRegisterImporter();
            yield return new NewProjectTreeListImporter();
            yield return new NewProjectFMPPImporter();
            yield return new NewProjectKNNImporter();
            yield return new NewProjectHarvesterImporter();
        }

        #region Refreshing

        /// <summary>
        /// Called when the stands analysisarea changes databases
        /// </summary>
        protected virtual void AnalysisAreaChanged()
        {
            // Without a project there is no template to reset, so the call does nothing.
            if (_project != null)
            {
                // FirstOrDefault takes only the first active template; if several are marked
                // active, the later ones keep their evaluation state, and if none is active the
                // reset below is skipped.
                var activeForestTemplate =
                    _project.GetItems(typeof (global::Teldevex.Heureka.DomainLayer.ForestDomainHandling.ForestDomainTemplate)).Cast<global::Teldevex.Heureka.DomainLayer.ForestDomainHandling.ForestDomainTemplate>().
                        FirstOrDefault(t => t.Active);
                activeForestTemplate?.ResetEvaluationUpToDate();
            }
        }

        /// <summary>
        /// Empty in this class; called only after a shape import dialog returns OK.
        /// </summary>
        protected virtual void MapImported()
        {
            
        }
        /// <summary>
        /// Raises RefreshProjectArea with the treatment unit id passed as the sender, so listeners
        /// have to read the id from the sender argument; without a listener nothing is raised.
        /// </summary>
        private void AreaControlChanged(Guid? treatmentUnit)
        {
            RefreshProjectArea?.Invoke(treatmentUnit, new EventArgs());
        }

        #endregion // Refreshing

        private void _importTreatmentProposalToolStrip_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // This handler serves both the import item under the treatment-proposal menu and
                // the second treatment-proposal entry in the Import menu, as wired in
                // InitializeComponent.
                using (TreatmentProposalDialog dlg = new TreatmentProposalDialog())
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        AnalysisAreaChanged();
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void _editTreatmentProposalToolStrip_Click(object sender, EventArgs e)
        {
            // The editor's result is ignored, so editing proposals does not reset the template
            // evaluation from here.
            new TreatmentProposalEditorDialog().ShowDialog();
        }

        /// <summary>
        /// Opens a project priclist dialog for the active project
        /// </summary>
        private void projectPricelistsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openProjectPricelistDialog();
        }

        /// <summary>
        /// Recalculation covers the root areas of the analysis area's forest. The dialog is shown
        /// modeless, so the main form stays usable while it is open.
        /// </summary>
        private void calculateCorrectionFactorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Without an analysis area the click does nothing.
            AnalysisArea analysisArea = Project.GetItem<AnalysisArea>();
            if (analysisArea != null)
            {
                // ForestDb and GetRootAreas are read from the same analysis area, so the dialog
                // works on the roots of that area's forest manager.
                RecalculateCorrectionFactorDialog dialog = new RecalculateCorrectionFactorDialog(analysisArea.ForestDb,analysisArea.GetForestManager().GetRootAreas());
                dialog.Show();
            }
        }

        /// <summary>
        /// Opens a project priclist dialog for the active project
        /// </summary>
        protected static void openProjectPricelistDialog()
        {
            // Static, so it needs no form instance and reads the project only from the service;
            // with no service or no active project it returns without showing anything.
            IProjectService pService = Service<IProjectService>.Get();
            if (pService != null)
            {
                IProject aProj = pService.ActiveProject;
                if (aProj != null)
                {
                    ProjectPricelistsEditorDialog dialog = new ProjectPricelistsEditorDialog(aProj);
                    // Modal, unlike the correction-factor dialog; the call returns when the editor
                    // closes.
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Convenience method to set disabled tooltip of a property.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="tooltip"></param>
        protected void setDisabledTooltip(ToolStripItem item, string tooltip)
        {
            // The first time the item is disabled or enabled, its current tooltip (empty if it has
            // none) is stored in Tag. When the item is enabled again that stored text is shown.
            // While it is disabled, the given text is shown followed by the stored text in lower
            // case, e.g. "Requires a project" + " " + "import data".
            item.EnabledChanged += (o, e) => {
                if (item.Tag == null)
                {
                    item.Tag = item.ToolTipText ?? string.Empty;
                }
                // Worked case: an item with no tooltip stores an empty Tag, so disabling it with
                // the text "Requires a project" gives "Requires a project " with a trailing space.
                // A Tag already set by other code is used through its ToString. Each call adds
                // another handler; they run in order, so on a second call for one item the later
                // text wins.
                item.ToolTipText = item.Enabled ? item.Tag.ToString() : tooltip + " " + item.Tag.ToString().ToLower();

            };
        }

        private void _retentionPatchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog's result is ignored, and this item is not switched by
            // updateMenuItemEnabling.
            var dialog = new RetentionPatchLinkageImporterDialog();
            dialog.ShowDialog();
        }

        private void _removeDatabaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shown without an owner; its result is ignored, so no template reset follows.
            RemoveDatabaseDialog dialog = new RemoveDatabaseDialog();
            dialog.ShowDialog();
        }

        /// <summary>
        /// Asks for confirmation and names the target database before filling the full result
        /// database. Any failure is shown in an error dialog and the cursor is restored either way.
        /// Cursor.Current is set here rather than the form's Cursor, so the wait cursor lasts only
        /// while this method runs.
        /// </summary>
        private void _completeDBMenuItem_Click(object sender, EventArgs e)
        {
            // This assumes a project is active. The item is only enabled when a result
            // configuration with a target database exists.
            var aProj = _project;
            // A missing result configuration makes the handler return silently, without the
            // confirmation box.
            var resConfig = aProj.GetItem<ResultConfiguration>();
            // The target database is formatted into the confirmation text and the menu item's own
            // text is the caption; only OK continues.
            if (resConfig != null && MessageBox.Show(
                     string.Format(Resources.ExtendedMainForm_completeDB_text,
                                   resConfig.TargetDb), _completeDBMenuItem.Text, MessageBoxButtons.OKCancel) ==
                 DialogResult.OK)
            {
                try
                {
                    System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                    resConfig.SimulationManager.InitFullResultDatabase();
                }
                catch (Exception ex)
                {
                    ErrorDialog errorDialog = new ErrorDialog(ex, true);
                    // Shown with this form as owner, unlike the error dialogs in the other
                    // handlers.
                    errorDialog.ShowDialog(this);
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                }
            }
        }


        private void _removeClimateScenarioToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var dialog = new RemoveClimateScenarioDialog();
            dialog.ShowDialog(this);
        }

        private void _manageStandRegistersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            
            {
                // Every dot is stripped from the menu text, so a text such as "Manage stand
                // registers..." reaches the dialog as "Manage stand registers".
                using (RemoveStandRegisterDialog dlgRemoveStandRegister = new RemoveStandRegisterDialog(
                    _manageStandRegistersToolStripMenuItem.Text.Replace(".", string.Empty)))
                {
                    dlgRemoveStandRegister.ShowDialog();
                }
            
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }        
        
        }

        /// <summary>
        /// Needs an active project, because the remover works on that project's data.
        /// </summary>
        private void _removeHabitatDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_project == null)
            {
                return;
            }
            try
            {
                // The remover is a disposable dialog built for the cached project and disposed
                // when it closes.
                using (HabitatModelDataRemover habitatModelDataRemover = new HabitatModelDataRemover(_project))
                {
                    habitatModelDataRemover.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
        }

        /// <summary>
        /// The clone dialog reports through Changed whether anything was created. Only then is the
        /// template evaluation reset.
        /// </summary>
        private void _cloneAreaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // With no project, _project.GetItem throws inside the try, and the exception ends
                // in the error dialog rather than a quiet return.
                AnalysisArea analysisArea = (AnalysisArea)_project.GetItem(typeof(AnalysisArea));
                if (analysisArea != null)
                {
                    // The dialog gets only the area's forest database, not the area itself.
                    CloneAreaWithNCUnitsDialog cloneAreaDialog = new CloneAreaWithNCUnitsDialog(analysisArea.ForestDb);
                    cloneAreaDialog.ShowDialog(this);
                    // Changed is read after the modal dialog has closed, so it reflects the whole
                    // session.
                    if (cloneAreaDialog.Changed)
                    {
                        AnalysisAreaChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
        }

        /// <summary>
        /// Does nothing without an active project. Exceptions from the wizard are shown in an error
        /// dialog instead of propagating.
        /// </summary>
        private void _importFromOryxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Wired to _importFromHarvesterSimulatorToolStripMenuItem in InitializeComponent; that
            // item is not switched by updateMenuItemEnabling, only its Import parent menu is.
            try
            {
                if (_project == null)
                {
                    return;
                }
                HarvesterSimulatorImportWizard dlg = new HarvesterSimulatorImportWizard(_project);
                // The wizard's result is ignored, so no template reset follows the import here.
                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex, true).ShowDialog();
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExtendedMainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.dataManagementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._selectDatabasesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importStandRegisterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importTreatmentProposal2 = new System.Windows.Forms.ToolStripMenuItem();
            this._importIpakToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importKNNToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importKNN2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importClimateScenarioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importShapeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._treeListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._retentionPatchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._importFromHarvesterSimulatorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._standRegisterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._standRegisterLinkToExistingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._simulateTreelistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._manageStandRegistersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._treatmentProposalToolStrip = new System.Windows.Forms.ToolStripMenuItem();
            this._importTreatmentProposalToolStrip = new System.Windows.Forms.ToolStripMenuItem();
            this._editTreatmentProposalToolStrip = new System.Windows.Forms.ToolStripMenuItem();
            this._registerTreedataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._imputeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._calculateCorrectionFactorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._cloneAreaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._sampleDesignToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._inventoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._administrationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._createForestDBMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._completeDBMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._dataRemovalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._removeForestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._removeStandRegisterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._removeDatabaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._removeClimateScenarioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._removeHabitatDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._projectPricelistsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.dataManagementToolStripMenuItem});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // dataManagementToolStripMenuItem
            // 
            this.dataManagementToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this._selectDatabasesToolStripMenuItem,
            this.toolStripSeparator1,
            this._importToolStripMenuItem,
            this._standRegisterToolStripMenuItem,
            this._treatmentProposalToolStrip,
            this._registerTreedataToolStripMenuItem,
            this._imputeToolStripMenuItem,
            this._calculateCorrectionFactorsToolStripMenuItem,
            this._cloneAreaToolStripMenuItem,
            this.toolStripSeparator3,
            this._sampleDesignToolStripMenuItem,
            this._inventoryToolStripMenuItem,
            this.toolStripSeparator2,
            this._administrationToolStripMenuItem,
            this.toolStripSeparator4,
            this._projectPricelistsToolStripMenuItem});
            this.dataManagementToolStripMenuItem.MergeAction = MergeAction.Insert;
            this.dataManagementToolStripMenuItem.MergeIndex = 4;
            this.dataManagementToolStripMenuItem.Name = "dataManagementToolStripMenuItem";
            resources.ApplyResources(this.dataManagementToolStripMenuItem, "dataManagementToolStripMenuItem");
            // 
            // _selectDatabasesToolStripMenuItem
            // 
            this._selectDatabasesToolStripMenuItem.MergeAction = MergeAction.Insert;
            this._selectDatabasesToolStripMenuItem.MergeIndex = 3;
            this._selectDatabasesToolStripMenuItem.Name = "_selectDatabasesToolStripMenuItem";
            resources.ApplyResources(this._selectDatabasesToolStripMenuItem, "_selectDatabasesToolStripMenuItem");
            this._selectDatabasesToolStripMenuItem.Click += new System.EventHandler(this._selectDatabasesMenuItemToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _importToolStripMenuItem
            // 
            this._importToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this._importStandRegisterToolStripMenuItem,
            this._importTreatmentProposal2,
            this._importIpakToolStripMenuItem,
            this._importKNNToolStripMenuItem,
            this._importKNN2ToolStripMenuItem,
            this._importClimateScenarioToolStripMenuItem,
            this._importShapeToolStripMenuItem,
            this._treeListToolStripMenuItem,
            this._retentionPatchToolStripMenuItem,
            this._importFromHarvesterSimulatorToolStripMenuItem});
            this._importToolStripMenuItem.Name = "_importToolStripMenuItem";
            resources.ApplyResources(this._importToolStripMenuItem, "_importToolStripMenuItem");
            // 
            // _importStandRegisterToolStripMenuItem
            // 
            this._importStandRegisterToolStripMenuItem.Name = "_importStandRegisterToolStripMenuItem";
            resources.ApplyResources(this._importStandRegisterToolStripMenuItem, "_importStandRegisterToolStripMenuItem");
            this._importStandRegisterToolStripMenuItem.Click += new System.EventHandler(this._importStandRegisterToolStripMenuItem_Click);
            // 
            // _importTreatmentProposal2
            // 
            this._importTreatmentProposal2.Name = "_importTreatmentProposal2";
            resources.ApplyResources(this._importTreatmentProposal2, "_importTreatmentProposal2");
            this._importTreatmentProposal2.Click += new System.EventHandler(this._importTreatmentProposalToolStrip_Click);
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
            // _treeListToolStripMenuItem
            // 
            this._treeListToolStripMenuItem.Name = "_treeListToolStripMenuItem";
            resources.ApplyResources(this._treeListToolStripMenuItem, "_treeListToolStripMenuItem");
            this._treeListToolStripMenuItem.Click += new System.EventHandler(this._treeListToolStripMenuItem_Click);
            // 
            // _retentionPatchToolStripMenuItem
            // 
            this._retentionPatchToolStripMenuItem.Name = "_retentionPatchToolStripMenuItem";
            resources.ApplyResources(this._retentionPatchToolStripMenuItem, "_retentionPatchToolStripMenuItem");
            this._retentionPatchToolStripMenuItem.Click += new System.EventHandler(this._retentionPatchToolStripMenuItem_Click);
            // 
            // _importFromHarvesterSimulatorToolStripMenuItem
            // 
            this._importFromHarvesterSimulatorToolStripMenuItem.Name = "_importFromHarvesterSimulatorToolStripMenuItem";
            resources.ApplyResources(this._importFromHarvesterSimulatorToolStripMenuItem, "_importFromHarvesterSimulatorToolStripMenuItem");
            this._importFromHarvesterSimulatorToolStripMenuItem.Click += new System.EventHandler(this._importFromOryxToolStripMenuItem_Click);
            // 
            // _standRegisterToolStripMenuItem
            // 
            this._standRegisterToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this._standRegisterLinkToExistingToolStripMenuItem,
            this._simulateTreelistToolStripMenuItem,
            this._manageStandRegistersToolStripMenuItem});
            this._standRegisterToolStripMenuItem.Name = "_standRegisterToolStripMenuItem";
            resources.ApplyResources(this._standRegisterToolStripMenuItem, "_standRegisterToolStripMenuItem");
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
            // _manageStandRegistersToolStripMenuItem
            // 
            this._manageStandRegistersToolStripMenuItem.Name = "_manageStandRegistersToolStripMenuItem";
            resources.ApplyResources(this._manageStandRegistersToolStripMenuItem, "_manageStandRegistersToolStripMenuItem");
            this._manageStandRegistersToolStripMenuItem.Click += new System.EventHandler(this._manageStandRegistersToolStripMenuItem_Click);
            // 
            // _treatmentProposalToolStrip
            // 
            this._treatmentProposalToolStrip.DropDownItems.AddRange(new ToolStripItem[] {
            this._importTreatmentProposalToolStrip,
            this._editTreatmentProposalToolStrip});
            this._treatmentProposalToolStrip.Name = "_treatmentProposalToolStrip";
            resources.ApplyResources(this._treatmentProposalToolStrip, "_treatmentProposalToolStrip");
            // 
            // _importTreatmentProposalToolStrip
            // 
            this._importTreatmentProposalToolStrip.Name = "_importTreatmentProposalToolStrip";
            resources.ApplyResources(this._importTreatmentProposalToolStrip, "_importTreatmentProposalToolStrip");
            this._importTreatmentProposalToolStrip.Click += new System.EventHandler(this._importTreatmentProposalToolStrip_Click);
            // 
            // _editTreatmentProposalToolStrip
            // 
            this._editTreatmentProposalToolStrip.Name = "_editTreatmentProposalToolStrip";
            resources.ApplyResources(this._editTreatmentProposalToolStrip, "_editTreatmentProposalToolStrip");
            this._editTreatmentProposalToolStrip.Click += new System.EventHandler(this._editTreatmentProposalToolStrip_Click);
            // 
            // _registerTreedataToolStripMenuItem
            // 
            this._registerTreedataToolStripMenuItem.Name = "_registerTreedataToolStripMenuItem";
            resources.ApplyResources(this._registerTreedataToolStripMenuItem, "_registerTreedataToolStripMenuItem");
            this._registerTreedataToolStripMenuItem.Click += new System.EventHandler(this.registerTreedataToolStripMenuItem_Click);
            // 
            // _imputeToolStripMenuItem
            // 
            resources.ApplyResources(this._imputeToolStripMenuItem, "_imputeToolStripMenuItem");
            this._imputeToolStripMenuItem.Name = "_imputeToolStripMenuItem";
            this._imputeToolStripMenuItem.Click += new System.EventHandler(this.imputeToolStripMenuItem_Click);
            // 
            // _calculateCorrectionFactorsToolStripMenuItem
            // 
            this._calculateCorrectionFactorsToolStripMenuItem.Name = "_calculateCorrectionFactorsToolStripMenuItem";
            resources.ApplyResources(this._calculateCorrectionFactorsToolStripMenuItem, "_calculateCorrectionFactorsToolStripMenuItem");
            this._calculateCorrectionFactorsToolStripMenuItem.Click += new System.EventHandler(this.calculateCorrectionFactorsToolStripMenuItem_Click);
            // 
            // _cloneAreaToolStripMenuItem
            // 
            this._cloneAreaToolStripMenuItem.Name = "_cloneAreaToolStripMenuItem";
            resources.ApplyResources(this._cloneAreaToolStripMenuItem, "_cloneAreaToolStripMenuItem");
            this._cloneAreaToolStripMenuItem.Click += new System.EventHandler(this._cloneAreaToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // _sampleDesignToolStripMenuItem
            // 
            this._sampleDesignToolStripMenuItem.Name = "_sampleDesignToolStripMenuItem";
            resources.ApplyResources(this._sampleDesignToolStripMenuItem, "_sampleDesignToolStripMenuItem");
            this._sampleDesignToolStripMenuItem.Click += new System.EventHandler(this._sampleDesignToolStripMenuItem_Click);
            // 
            // _inventoryToolStripMenuItem
            // 
            resources.ApplyResources(this._inventoryToolStripMenuItem, "_inventoryToolStripMenuItem");
            this._inventoryToolStripMenuItem.Name = "_inventoryToolStripMenuItem";
            this._inventoryToolStripMenuItem.Click += new System.EventHandler(this._inventoryToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // _administrationToolStripMenuItem
            // 
            this._administrationToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this._createForestDBMenuItem,
            this._completeDBMenuItem,
            this._dataRemovalToolStripMenuItem});
            this._administrationToolStripMenuItem.Name = "_administrationToolStripMenuItem";
            resources.ApplyResources(this._administrationToolStripMenuItem, "_administrationToolStripMenuItem");
            // 
            // _createForestDBMenuItem
            // 
            this._createForestDBMenuItem.MergeAction = MergeAction.Insert;
            this._createForestDBMenuItem.MergeIndex = 2;
            this._createForestDBMenuItem.Name = "_createForestDBMenuItem";
            resources.ApplyResources(this._createForestDBMenuItem, "_createForestDBMenuItem");
            this._createForestDBMenuItem.Click += new System.EventHandler(this._createForestDatabaseToolStripMenuItem_Click);
            // 
            // _completeDBMenuItem
            // 
            this._completeDBMenuItem.Name = "_completeDBMenuItem";
            resources.ApplyResources(this._completeDBMenuItem, "_completeDBMenuItem");
            this._completeDBMenuItem.Click += new System.EventHandler(this._completeDBMenuItem_Click);
            // 
            // _dataRemovalToolStripMenuItem
            // 
            this._dataRemovalToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this._removeForestToolStripMenuItem,
            this._removeStandRegisterToolStripMenuItem,
            this._removeDatabaseToolStripMenuItem,
            this._removeClimateScenarioToolStripMenuItem,
            this._removeHabitatDataToolStripMenuItem});
            this._dataRemovalToolStripMenuItem.MergeAction = MergeAction.Insert;
            this._dataRemovalToolStripMenuItem.MergeIndex = 3;
            this._dataRemovalToolStripMenuItem.Name = "_dataRemovalToolStripMenuItem";
            resources.ApplyResources(this._dataRemovalToolStripMenuItem, "_dataRemovalToolStripMenuItem");
            // 
            // _removeForestToolStripMenuItem
            // 
            this._removeForestToolStripMenuItem.Name = "_removeForestToolStripMenuItem";
            resources.ApplyResources(this._removeForestToolStripMenuItem, "_removeForestToolStripMenuItem");
            this._removeForestToolStripMenuItem.Click += new System.EventHandler(this._removeForestToolStripMenuItem_Click);
            // 
            // _removeStandRegisterToolStripMenuItem
            // 
            this._removeStandRegisterToolStripMenuItem.Name = "_removeStandRegisterToolStripMenuItem";
            resources.ApplyResources(this._removeStandRegisterToolStripMenuItem, "_removeStandRegisterToolStripMenuItem");
            this._removeStandRegisterToolStripMenuItem.Click += new System.EventHandler(this._removeStandRegisterToolStripMenuItem_Click);
            // 
            // _removeDatabaseToolStripMenuItem
            // 
            this._removeDatabaseToolStripMenuItem.Name = "_removeDatabaseToolStripMenuItem";
            resources.ApplyResources(this._removeDatabaseToolStripMenuItem, "_removeDatabaseToolStripMenuItem");
            this._removeDatabaseToolStripMenuItem.Click += new System.EventHandler(this._removeDatabaseToolStripMenuItem_Click);
            // 
            // _removeClimateScenarioToolStripMenuItem
            // 
            this._removeClimateScenarioToolStripMenuItem.Name = "_removeClimateScenarioToolStripMenuItem";
            resources.ApplyResources(this._removeClimateScenarioToolStripMenuItem, "_removeClimateScenarioToolStripMenuItem");
            this._removeClimateScenarioToolStripMenuItem.Click += new System.EventHandler(this._removeClimateScenarioToolStripMenuItem_Click);
            // 
            // _removeHabitatDataToolStripMenuItem
            // 
            this._removeHabitatDataToolStripMenuItem.Name = "_removeHabitatDataToolStripMenuItem";
            resources.ApplyResources(this._removeHabitatDataToolStripMenuItem, "_removeHabitatDataToolStripMenuItem");
            this._removeHabitatDataToolStripMenuItem.Click += new System.EventHandler(this._removeHabitatDataToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // _projectPricelistsToolStripMenuItem
            // 
            this._projectPricelistsToolStripMenuItem.Image = global::Teldevex.Heureka.ApplicationLayer.Common.Properties.Resources.moneybag;
            this._projectPricelistsToolStripMenuItem.Name = "_projectPricelistsToolStripMenuItem";
            resources.ApplyResources(this._projectPricelistsToolStripMenuItem, "_projectPricelistsToolStripMenuItem");
            this._projectPricelistsToolStripMenuItem.Click += new System.EventHandler(this.projectPricelistsToolStripMenuItem_Click);
            // 
            // ExtendedMainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "ExtendedMainForm";
            this.Controls.SetChildIndex(this.menuStrip1, 0);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion



        /// <summary>
        /// Only the designer container is disposed here; the menu items belong to the form's
        /// controls and are disposed by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base class is disposed whether disposing is true or false, after the container.
            base.Dispose(disposing);
        }

        #region Member Functions

        #endregion Member Functions
    }
}
