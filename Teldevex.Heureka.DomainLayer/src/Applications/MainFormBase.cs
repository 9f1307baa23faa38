/*
 * Hosts the application's main window and ties project state, commands, panes and menus together.
 * On Load it wires the command manager and the status handler, builds the start page and output
 * pane, and sets up docking around the tab area. It then merges any subclass menus and tool
 * strips, shows the active project, and may check for updates or open a project given at startup.
 * The project service drives project switches through changeProject, which unhooks the old project
 * and rebinds the title, status, start page and simulation-result listener. Menu and toolbar
 * clicks become command objects run through ExecuteCommand. Work from other threads (update
 * checks, result events, output updates) is marshalled back to the UI thread before it touches
 * controls.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Docking;
using Crownwood.DotNetMagic.Controls;
using System.Drawing;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.DbHandling.UI;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling.UI;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.BaseLayer.Utilities;
using Resources = Teldevex.Heureka.DomainLayer.Properties.Resources;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
#pragma warning disable CS0612
#pragma warning disable 1591

namespace Teldevex.Heureka.DomainLayer.Applications
{
    /// <summary>
    /// Base form that subclasses extend through the virtual hooks (custom content, controls,
    /// application setup, docking override, project starts and importers) and through the designer
    /// properties below; it also reports progress for long operations through IProgressReporter.
    /// </summary>
    public class MainFormBase
        : HeurekaForm, IProgressReporter
    {
        /// <summary>
        /// Created in intializeDockingManager during Load and null before that; subclasses can
        /// replace it through the DockingManager property, and addDefaultContent uses it right
        /// after it is created.
        /// </summary>
        private DockingManager? _dockingManager;
        /// <summary>
        /// Mirrors the project service's ActiveProject but is refreshed only inside changeProject;
        /// null while no project is open, which is why status items bound to ProjectNotNull are
        /// disabled then.
        /// </summary>
        private IProject? _project;
        /// <summary>
        /// Created in initializeApplication; it enables or disables the registered toolbar and menu
        /// items whenever UpdateStatus is called with the current project.
        /// </summary>
        private ProjectStatusHandler? _projectStatusHandler;
        private OutputWindowControl? _outputControl;
        private StartPageControl? _startPage;
        /// <summary>
        /// Set only in the constructor, and only when an IProjectService is loaded; if it stays
        /// null, project switching, recent projects and template application have no source.
        /// </summary>
        private readonly IProjectService? _projectService;
        /// <summary>
        /// The active project's simulation manager, kept so the ResultChanged subscription can be
        /// moved from the old manager to the new one on every project change.
        /// </summary>
        private SimulationManager? _simulationManager;
        /// <summary>
        /// Null unless an environment service is loaded; when set, ExecuteCommand routes every
        /// command through it, and the Undo and Redo menu handlers call it directly.
        /// </summary>
        private CommandManager? _commandManager;
        /// <summary>
        /// These flags and _requiredTargetTables are set through the designer properties below;
        /// createControls copies SelectArea, TargetCanBeEmpty and RequiredTargetTables onto the
        /// start page once during Load, so later changes do not reach it.
        /// </summary>
        private bool _selectArea;
        private bool _allowPricelist;
        private bool _targetCanBeEmpty;
        private string[] _requiredTargetTables;
        /// <summary>
        /// Passed unchanged to SaveProjectAsCommand from the Save As menu item.
        /// </summary>
        private bool _saveAsChangesGuid;
        /// <summary>
        /// Time the large result database warning was last shown. Together with the lock below, it
        /// limits that warning to at most one per 60 seconds.
        /// </summary>
        private DateTime? _lastResultDbWarningTime;
        /// <summary>
        /// Static, so the lock is shared by every instance of the form, not just this one.
        /// </summary>
        private static readonly object _warningConcLock = new object();

        #region Constructors

        /// <summary>
        /// Default constructor for the designer and simple subclasses; passes false for
        /// saveAsChangesGuidOfProject.
        /// </summary>
        public MainFormBase()
            : this(false)
        {

        }

        /// <summary>
        /// Raised by projectClosing before changeProject replaces a non-null project, and when the
        /// form is closing and the close was not cancelled; the arguments carry the project that is
        /// going away.
        /// </summary>
        public event EventHandler<ProjectEventArgs> ProjectClosing;

        #endregion

        /// <summary>
        /// Backing store kept in reverse order: CustomToolStrip1 is index 2 and CustomToolStrip3 is
        /// index 0. loadCustomToolStrips adds the strips in array order, so strip 3 goes into the
        /// panel first.
        /// </summary>
        private readonly ToolStrip[] _customToolStrips = new ToolStrip[3];
        /// <summary>
        /// InitializeComponent must run first because the rest of the form relies on the designer
        /// fields. The project service events are hooked only when that service is loaded. The
        /// interface settings subscription drives the restart prompt in OnPropertyChanged.
        /// </summary>
        public MainFormBase(bool saveAsChangesGuidOfProject)
        {
            this.InitializeComponent();
            _saveAsChangesGuid = saveAsChangesGuidOfProject;

            if (ServiceLocator.GetServiceManager().IsServiceLoaded<IProjectService>())
            {
                _projectService = Service<IProjectService>.Get();
                _projectService.ActiveProjectChanged += projectService_ActiveProjectChanged;
                _projectService.RecentProjectsChanged += projectService_RecentProjectsChanged;
            }
            AppSettingsManager.Settings<InterfaceSettings>().PropertyChanged += OnPropertyChanged;
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        #region Properties

        /// <summary>
        /// Set in a subclass designer; unset strips stay null and loadCustomToolStrips skips them.
        /// </summary>
        [Description("First custom tool strip")]
        [Category("Tool Strips")]
        public ToolStrip CustomToolStrip1
        {
            get
            {
                return _customToolStrips[2];
            }
            set { _customToolStrips[2] = value; }
        }

        [Description("Second custom tool strip")]
        [Category("Tool Strips")]
        public ToolStrip CustomToolStrip2
        {
            get
            {
                return _customToolStrips[1];
            }
            set { _customToolStrips[1] = value; }
        }

        [Description("Third custom tool strip")]
        [Category("Tool Strips")]
        public ToolStrip CustomToolStrip3
        {
            get
            {
                return _customToolStrips[0];
            }
            set { _customToolStrips[0] = value; }
        }

        /// <summary>
        /// Copied to the start page during Load; an unset value reaches the start page as null.
        /// </summary>
        [Description("Tables that are required in the target database")]
        [Category("Heureka")]
        public string[] RequiredTargetTables
        {
            get { return _requiredTargetTables; }
            set { _requiredTargetTables = value; }
        }

        [Description("Allow empty target database (true) or require that all defined tables must exist (false)")]
        [Category("Heureka"), DefaultValue(false)]
        public bool TargetCanBeEmpty
        {
            get { return _targetCanBeEmpty; }
            set { _targetCanBeEmpty = value; }
        }

        [Description("Select area (true) or treatment unit (false) in new project wizard")]
        [Category("Heureka"), DefaultValue(false)]
        public bool SelectArea
        {
            get { return _selectArea; }
            set { _selectArea = value; }
        }

        [Description("Allow pricelist in new project wizard")]
        [Category("Heureka"), DefaultValue(false)]
        public bool AllowPricelist
        {
            get { return _allowPricelist; }
            set { _allowPricelist = value; }
        }

        #endregion

        /// <summary>
        /// Every menu and toolbar action goes through here. The status text goes back to "Ready"
        /// first. With a command manager the command is handed to it, so it can take part in undo
        /// and redo. Without one, Do is called directly and nothing is recorded.
        /// </summary>
        public void ExecuteCommand(ICommand command)
        {
            resetStatusBar();
            if (_commandManager != null)
            {
                _commandManager.ExecuteCommand(command);
                return;
            }

            command.Do();
        }

        #region Protected Members

        /// <summary>
        /// menuIndex is the position among the top-level base menus, which InitializeComponent adds
        /// in the order File, Edit, View, Tools, the window-layout menu, then Help, and position is
        /// within that menu's drop-down. If the item at menuIndex is not a ToolStripMenuItem,
        /// nothing is inserted.
        /// </summary>
        protected void addMenuItem(int menuIndex, int position, ToolStripMenuItem item)
        {
            if (_baseMenuStrip.Items[menuIndex] is ToolStripMenuItem toolStripItem)
                toolStripItem.DropDownItems.Insert(position, item);
        }

        /// <summary>
        /// Called from addDefaultContent with the window that holds the bottom-docked output pane,
        /// so a subclass can add its own panes beside it. It runs at Load and again on every Reset
        /// Window Layout, so overrides must tolerate repeated calls.
        /// </summary>
        protected virtual void addCustomContent(WindowContent wcBottom)
        {
        }

        /// <summary>
        /// Called at the end of createControls, after the output control and start page exist.
        /// </summary>
        protected virtual void createCustomControls()
        {
        }

        /// <summary>
        /// Called at the end of initializeApplication, after the command manager and status handler
        /// are set up.
        /// </summary>
        protected virtual void initializeCustomApplication()
        {
        }

        /// <summary>
        /// Called after the saved docking layout is loaded in MainForm_Load, so anything an
        /// override arranges takes precedence over the persisted layout.
        /// </summary>
        protected virtual void OverrideDocking()
        {
        }

        /// <summary>
        /// Safe to call from worker threads. Invoke marshals synchronously, so the caller waits
        /// until the text is set. Refresh forces an immediate repaint, so the text appears even
        /// while the UI thread is busy with long work.
        /// </summary>
        protected void updateStatus(string newStatus)
        {
            if (InvokeRequired)
            {
                Invoke(new SetText(updateStatus), newStatus);
                return;
            }
            _textStatusPanel.Text = newStatus;
            _textStatusPanel.Refresh();
        }

        #endregion

        #region Private Members

        [Browsable(false)]
        protected ProgressBar ProgressBar
        {
            get { return progressBar1; }
        }


        [Browsable(false)]
        protected IProject Project
        {
            get
            {
                return _project;
            }
        }

        [Browsable(false)]
        protected DockingManager? DockingManager
        {
            get
            {
                return _dockingManager;
            }
            set
            {
                _dockingManager = value;
            }
        }

        [Browsable(false)]
        protected ProjectStatusHandler? ProjectStatusHandler
        {
            get
            {
                return _projectStatusHandler;
            }
        }

        [Browsable(false)]
        protected TabbedGroups TabbedGroups
        {
            get { return _tabbedGroups; }
        }


        /// <summary>
        /// Builds the default pane layout. Auto-hidden contents are removed by walking the list
        /// backwards, so RemoveAt never shifts an index that has not been visited yet. Then the
        /// output pane is docked at the bottom and handed to addCustomContent. Layout is suspended
        /// around the changes so the panes are arranged once.
        /// </summary>
        private void addDefaultContent()
        {
            SuspendLayout();
            Content? c;

            // Remove any autoHidden contents to get rid of any selected tooltips
            // that can linger (issue with docking manager from .netMagic)
            for (int i = DockingManager.Contents.Count - 1; i >= 0; i--)
            {
                if (DockingManager.Contents[i].IsAutoHidden)
                    DockingManager.Contents.RemoveAt(i);
            }

            c = DockingHelper.GetContent(Resources.OutputPageName, _outputControl, _dockingManager);
            WindowContent w = _dockingManager.AddContentWithState(c, State.DockBottom);

            addCustomContent(w);
            ResumeLayout();
        }

        /// <summary>
        /// Keeps the form and the docking manager in the same visual style. It runs in
        /// MainForm_Load before the docking manager exists, so at that point only the form's style
        /// changes.
        /// </summary>
        private void changeStyle(VisualStyle vs)
        {
            Style = vs;
            if (_dockingManager != null)
                _dockingManager.Style = vs;
        }

        /// <summary>
        /// The order matters. The old project is unhooked and ProjectClosing is raised while
        /// _project still points to it. All tabs are closed, the new active project is taken from
        /// the service, and the title and status are updated. The start page is reopened at tab 0.
        /// Finally the new project is hooked and its databases are checked for compaction; that
        /// check is started without awaiting, so it finishes in the background.
        /// </summary>
        protected virtual void changeProject()
        {
            if (_project != null)
            {
                _project.PropertyChanged -= project_PropertyChanged;
                projectClosing();
            }

            ExecuteCommand(new CloseAllTabPagesCommand(_tabbedGroups));

            if (_projectService != null)
            {
                _project = _projectService.ActiveProject;
            }

            setText(_project);
            _projectStatusHandler?.UpdateStatus(_project);

            ExecuteCommand(new OpenTabPageCommand(_tabbedGroups, Resources.StartPageName,
                                                  () => _startPage) { TabIndex = 0 });

            if (_project != null)
            {
                _project.PropertyChanged += project_PropertyChanged;
                shrinkDatabasesIfNecessary();
            }

            // Unsubscribing before reassigning keeps an old project's completions from reaching
            // this form and avoids a second subscription when the same manager comes back.
            if(_simulationManager != null)
                _simulationManager.ResultChanged -= SimulationManagerOnResultChanged;
            // Null when there is no project or the project has no result configuration; the
            // handler below is then simply not attached.
            _simulationManager = _project == null ? null : ResultConfiguration.GetResultConfiguration(_project)?.SimulationManager;
            if(_simulationManager != null)
                _simulationManager.ResultChanged += SimulationManagerOnResultChanged;
        }

        /// <summary>
        /// Reacts only to completed results. Calls from other threads are re-posted with
        /// BeginInvoke, so the rest runs on the UI thread. Two separate contexts are used because
        /// the simulation count and the log size queries run at the same time, and one EF Core
        /// DbContext does not allow concurrent operations. Example: a 5000 MB log with 3
        /// simulations shows the warning; the same log with 1 simulation does not.
        /// </summary>
        private async void SimulationManagerOnResultChanged(object sender, ResultChangedEventArgs eventArgs)
        {
            if (eventArgs.ChangeType != ResultChangeType.ResultAdded)
                return;

            if (InvokeRequired)
            {
                BeginInvoke(new Action<object, ResultChangedEventArgs>(SimulationManagerOnResultChanged), sender, eventArgs);
                return;
            }
            if (_simulationManager == null || _project == null)
                return;

            // Completions within 60 seconds of the last shown warning are dropped before any
            // database work. For example, a completion 45 s after the last warning returns here,
            // and one 65 s after goes on.
            lock(_warningConcLock)
            {
                if (_lastResultDbWarningTime.HasValue && (DateTime.Now-_lastResultDbWarningTime.Value).TotalSeconds < 60)
                    return;
            }

            // Nothing is checked or compacted when the result database does not exist.
            if (!ConnectionValidator.Create(_simulationManager.ResultDb.DbInfo.Provider, _simulationManager.ResultDb.DbInfo.ConnectionString).Exists())
                return;

            // ReSharper disable once DisposeOnUsingVariable
            ResultDbContext? resultDbContext = null;
            // ReSharper disable once DisposeOnUsingVariable
            ResultDbContext? resultDbContext2 = null;
            try
            {
                resultDbContext = _simulationManager.ResultDb.DbInfo.CreateResultContext();
                resultDbContext2 = _simulationManager.ResultDb.DbInfo.CreateResultContext();
                var simCountTask = resultDbContext.Simulations.CountAsync();
                var resultSizeTask = resultDbContext2.GetDatabaseSizeMb(DbFileType.Log);
                await Task.WhenAll(simCountTask, resultSizeTask);

                // The size is compared in MB: 4 * 1024 = 4096, so the log must exceed 4096 MB and
                // more than one simulation must be stored.
                if (resultSizeTask.Result > 4 * 1024 && simCountTask.Result > 1)
                {
                    bool showWarning;
                    lock (_warningConcLock)
                    { 
                        // The timestamp is set only when the warning is actually shown, so checks
                        // that find nothing do not start the 60-second quiet period.
                        showWarning = !_lastResultDbWarningTime.HasValue || (DateTime.Now-_lastResultDbWarningTime.Value).TotalSeconds >= 60;
                        if (showWarning)
                            _lastResultDbWarningTime = DateTime.Now;
                    }
                    // The key string identifies this message to DontShowAgainInfoBox; the
                    // formatted text receives the measured log size in MB.
                    if (showWarning)
                    DontShowAgainInfoBox.Show(String.Format(
                             Resources.MainFormBase_Large_result_database_text, resultSizeTask.Result),
                         Resources.MainFormBase_Large_result_database_caption, "LargeResultDatabase", DontShowAgainButtons.OK, this);
                }

                // After every completed result, the forest and target databases are also checked
                // and compacted if needed.
                await shrinkDatabasesIfNecessary();
            }
            finally
            {
                // Both contexts are disposed even when a query throws; the null checks cover a
                // failure while creating the first or second context.
                if (resultDbContext != null)
                    await resultDbContext.DisposeAsync();
                if (resultDbContext2 != null)
                    await resultDbContext2.DisposeAsync();
            }
        }

        /// <summary>
        /// Collects at most two compaction tasks, one for the analysis area's forest database and
        /// one for the result configuration's target database, and runs them concurrently. If the
        /// project has neither item, the list is empty and WhenAll completes at once. The caller
        /// must ensure _project is not null.
        /// </summary>
        private async Task shrinkDatabasesIfNecessary()
        {
            var tasks = new List<Task>(2);
            var aa = _project.GetItem<AnalysisArea>();
            if (aa != null)
            {
                tasks.Add(shrinkDb(aa.ForestDb));
            }

            var resConfig = _project.GetItem<ResultConfiguration>();
            if (resConfig != null)
            {
                tasks.Add(shrinkDb(resConfig.TargetDb));
            }

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Compacts only databases of 500 MB or more; for example 730 MB is compacted and 499 MB is
        /// left alone. The same 500 is passed to CompactDatabase. A null DBInfo is a no-op, and the
        /// context is always disposed.
        /// </summary>
        private static async Task shrinkDb(DBInfo? info)
        {
            if (info == null)
                return;

            // ReSharper disable once DisposeOnUsingVariable
            var context = info.CreateContext();
            try
            {
                var size = await context.GetDatabaseSizeMb(DbFileType.Rows);
                if (size >= 500)
                {
                    await context.CompactDatabase(500);
                }
            }
            finally
            {
                if (context != null)
                    await context.DisposeAsync();

            }
        }

        /// <summary>
        /// Creates the controls that docking and changeProject depend on. The start page gets
        /// NewProject as its callback. Output pane updates can come from other threads and bring
        /// the pane into view through the marshalling handler. Subclass controls are created last.
        /// </summary>
        private void createControls()
        {
            _outputControl = new OutputWindowControl();
            _startPage = new StartPageControl(NewProject, this);
            _startPage.LoadNews();
            _startPage.TargetCanBeEmpty = _targetCanBeEmpty;
            _startPage.RequiredTargetTables = _requiredTargetTables;
            _startPage.SelectArea = _selectArea;
            _startPage.OpeningHelpPage += startPage_OpeningHelpPage;
            
            OutputWindow.Instance.PaneUpdated += ExecuteViewOutputWindowCommand;
            
            createCustomControls();
        }

        /// <summary>
        /// Runs before createControls and changeProject in MainForm_Load. The command manager is
        /// attached only when the environment service is loaded. The status handler rules decide
        /// which items stay enabled.
        /// </summary>
        private void initializeApplication()
        {
            if (ServiceLocator.GetServiceManager().IsServiceLoaded<IEnvironmentService>())
            {
                _commandManager = Service<IEnvironmentService>.Get().CommandManager;
                _commandManager.Changed += commandManager_Changed;
            }

            startPageToolStripMenuItem.Checked = false;

            _projectStatusHandler = new ProjectStatusHandler();
            // Save is enabled only when the project has changes and is not read-only. The items in
            // the next group only need some project to be open.
            _projectStatusHandler.AddToolStripItemsToEvaluate(ProjectStatusHandler.ProjectIsChangedAndNotReadOnly, saveToolStripButton, saveToolStripMenuItem);
            _projectStatusHandler.AddToolStripItemsToEvaluate(ProjectStatusHandler.ProjectNotNull,
                                                              deleteProjectToolStripButton,
                                                              deleteToolStripMenuItem,
                                                              closeToolStripMenuItem,
                                                              saveAsToolStripMenuItem,
                                                              _exportProjectToolStripMenuItem,
                                                              templatesToolStripMenuItem,
                                                              _applyTemplateToolStripMenuItem,
                                                              _saveAsTemplateToolStripMenuItem
                                                              );

            // Starts with everything disabled as if no project were open; changeProject later in
            // Load applies the real state.
            _projectStatusHandler.UpdateStatus((Project?)null);

            initializeCustomApplication();
        }

        /// <summary>
        /// Runs the update query on a BackgroundWorker so the UI stays responsive. The completion
        /// handler runs back on the UI thread because the worker was started from it. The flag
        /// travels through Argument and returns inside the result tuple.
        /// </summary>
        private void checkForUpdate(bool showAlreadyUpToDateMessage)
        {
            var bw = new BackgroundWorker();
            bw.DoWork += checkIfUpdateIsAvailable;
            bw.RunWorkerCompleted += updateCheckCompleted;
            bw.RunWorkerAsync(showAlreadyUpToDateMessage);
        }

        /// <summary>
        /// Runs off the UI thread and touches no controls. It packs the handler, the availability
        /// flag, the new version and the caller's flag into one tuple, because a BackgroundWorker
        /// can return only one Result.
        /// </summary>
        private void checkIfUpdateIsAvailable(object? sender, DoWorkEventArgs e)
        {
            var showAlreadyUpToDateMessage = (bool)e.Argument;
            var audatehandler = new ApplicationUpdateHandler();
            bool update = audatehandler.IsUpdateAvailable(out var newVersion);
            e.Result = new Tuple<ApplicationUpdateHandler, bool, Version?, bool>(audatehandler, update, newVersion, showAlreadyUpToDateMessage);
        }

        /// <summary>
        /// A null result means there is nothing to report.
        /// </summary>
        private void updateCheckCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            var tuple = (Tuple<ApplicationUpdateHandler, bool, Version?, bool>?)e.Result;
            if (tuple == null)
                return;

            var audatehandler = tuple.Item1;
            var updateIsAvailable = tuple.Item2;
            var newVersion = tuple.Item3;
            var showAlreadyUpToDateMessage = tuple.Item4;

            // When an update is found, the user is asked and a Yes runs the same handler inside a
            // modal ProgressForm. When none is found, only a manual check (flag true) shows the
            // up-to-date message; the automatic startup check passes false and stays silent.
            if (updateIsAvailable)
            {
                if (MessageBox.Show(String.Format(Resources.UpdateAvailable, newVersion), Resources.UpdateAvailable_Caption,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    var d = new ProgressForm(audatehandler);
                    d.ShowDialog(this);
                }
            }
            else if (showAlreadyUpToDateMessage)
            {
                MessageBox.Show(Resources.UpdateNotAvailable, String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The docking manager must exist before addDefaultContent adds the output pane to it.
        /// </summary>
        private void initializeDocking()
        {
            intializeDockingManager();
            addDefaultContent();
        }

        /// <summary>
        /// Double buffering reduces flicker while panes are redrawn. The manager is hosted in the
        /// main container's content panel, with the tab groups as its inner control so docked panes
        /// surround the tab area. An override must still leave a working manager in
        /// _dockingManager, because addDefaultContent uses it right away.
        /// </summary>
        protected virtual void intializeDockingManager()
        {
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            _dockingManager = new DockingManager(toolStripContainer1.ContentPanel, VisualStyle.Office2007);
            _dockingManager.WindowActivated += _dockingManager_WindowActivated;
            _dockingManager.InnerControl = _tabbedGroups;
        }

        /// <summary>
        /// Subscribed in intializeDockingManager but does nothing.
        /// </summary>
        private void _dockingManager_WindowActivated(DockingManager dm, Window wd)
        {
           
        }
        /// <summary>
        /// A subclass designer can put its own MenuStrip on the form. The first one found, other
        /// than the base strip, is hidden and its items are merged into the base menus. Afterwards,
        /// top-level base menus with no drop-down items, such as an Edit menu nothing was merged
        /// into, are hidden.
        /// </summary>
        private void loadCustomMenu()
        {
            MenuStrip? customMenuBase = null;
            foreach (Control c in Controls)
            {
                if (c is MenuStrip && c != _baseMenuStrip)
                {
                    customMenuBase = (MenuStrip)c;
                    break;
                }
            }

            if (customMenuBase != null)
            {
                customMenuBase.Visible = false;
                // The items are copied to an array first because addCustomMenu moves them out of
                // customMenuBase.Items, and iterating that collection while it shrinks would skip
                // items.
                var menuItems = new ToolStripItem[customMenuBase.Items.Count];
                customMenuBase.Items.CopyTo(menuItems, 0);
                addCustomMenu(menuItems, true);
            }

            foreach (var item in _baseMenuStrip.Items)
            {
                if (item is ToolStripMenuItem toolStripItem && !toolStripItem.HasDropDownItems)
                {
                    toolStripItem.Visible = false;
                }
            }
        }

        /// <summary>
        /// A menu whose Text matches an existing top-level menu is merged into it when mixing is
        /// allowed; otherwise it is inserted as a new top-level menu just before Tools. Control
        /// menus from tab pages are always added unmixed, so removeCustomMenu can later take them
        /// out whole.
        /// </summary>
        private void addCustomMenu(ToolStripItem[] customMenuItems, bool mixWithExistingMenus)
        {
            for (int i = 0; i < customMenuItems.Length; i++)
            {
                if (customMenuItems[i] is ToolStripMenuItem customItem)
                {
                    ToolStripMenuItem? existingMenu = null;
                    if (mixWithExistingMenus)
                    {
                        foreach (ToolStripItem item in _baseMenuStrip.Items)
                        {
                            if (item is ToolStripMenuItem && item.Text == customItem.Text)
                            {
                                existingMenu = (ToolStripMenuItem)item;
                                break;
                            }
                        }
                    }

                    if (existingMenu != null)
                    {
                        // Each item is taken out of the custom menu before it is added (under Mono
                        // adding does not take it from its previous owner), so index 0 always
                        // holds the next unmoved item and the loop ends once the custom menu is
                        // empty.
                        while (customItem.DropDownItems.Count > 0)
                        {
                            ToolStripItem moved = customItem.DropDownItems[0];
                            customItem.DropDownItems.RemoveAt(0);
                            existingMenu.DropDownItems.Add(moved);
                        }
                        // Taking out and re-adding the recent projects item, the exit separator and
                        // Exit moves them to the end, so merged File items land above them. For
                        // example, two custom items end up after Templates and Import/Export,
                        // followed by a new separator, Recent Projects, the separator and Exit.
                        if (existingMenu == fileToolStripMenuItem)
                        {
                            existingMenu.DropDownItems.Add(new ToolStripSeparator());
                            foreach (ToolStripItem last in new ToolStripItem[] { recentProjectsToolStripMenuItem, exitToolStripSeparator, exitToolStripMenuItem })
                            {
                                existingMenu.DropDownItems.Remove(last);
                                existingMenu.DropDownItems.Add(last);
                            }
                        }
                    }
                    else
                    {
                        customItem.Owner?.Items.Remove(customItem);
                        _baseMenuStrip.Items.Insert(_baseMenuStrip.Items.IndexOf(toolsToolStripMenuItem), customItem);
                    }
                }
            }
        }

        /// <summary>
        /// Removes only top-level items that are currently on the base strip; items not found are
        /// ignored, and items merged into existing menus are not touched.
        /// </summary>
        private void removeCustomMenu(ToolStripItem[] customMenuItems)
        {
            for (int j = 0; j < customMenuItems.Length; j++)
            {
                if (customMenuItems[j] is ToolStripMenuItem customItem)
                {
                    var index = _baseMenuStrip.Items.IndexOf(customItem);
                    if (index >= 0)
                    {
                        _baseMenuStrip.Items.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the tool strip area from scratch. All non-null custom strips go together either
        /// into the main top panel or, when they hold more than 5 visible items in total, into the
        /// second container, which is then shown. Example: strips with 3 and 4 visible items total
        /// 7, so they move to the second container. The standard strip is always added back to the
        /// main panel last.
        /// </summary>
        private void loadCustomToolStrips()
        {
            toolStripContainer1.TopToolStripPanel.Controls.Clear();
            customToolStripContainer.TopToolStripPanel.Controls.Clear();
            customToolStripContainer.Visible = false;

            var custToolStrips = _customToolStrips.Where(toolStrip => toolStrip != null).ToList();
            var targetTStripContainer = toolStripContainer1;
            if(custToolStrips.Sum(strip => strip.Items.Cast<ToolStripItem>().Count(i => i.Visible)) > 5)
            {
                targetTStripContainer = customToolStripContainer;
                customToolStripContainer.Visible = true;
            }

            foreach (var strip in custToolStrips)
            {
                targetTStripContainer.TopToolStripPanel.Controls.Add(strip);
            }

            toolStripContainer1.TopToolStripPanel.Controls.Add(_standardToolStrip);
        }

        /// <summary>
        /// Called at the start of every ExecuteCommand.
        /// </summary>
        private void resetStatusBar()
        {
            _textStatusPanel.Text = "Ready";
        }

        /// <summary>
        /// Example: a read-only project named Plot A gives "&lt;product&gt; - Plot A (Read Only)";
        /// with no project only the product name is shown.
        /// </summary>
        protected virtual void setText(IProject? project)
        {
            Text = (project == null) ? Application.ProductName : Application.ProductName + " - " + project.Name + (project.ReadOnly ?  " (Read Only)" : "");
        }

        /// <summary>
        /// Click handlers are removed before the items are cleared so the discarded items keep no
        /// reference to this form. Items are numbered from 1, show the file name without its
        /// extension, and keep the full path in Tag for the click handler and in the tooltip.
        /// Example: the first file North.x shows as "1 North".
        /// </summary>
        private void updateRecentProjects()
        {
            foreach (var menuItem in recentProjectsToolStripMenuItem.DropDownItems)
            {
                ((ToolStripItem)menuItem).Click -= recentProjectMenuItem_Click;
            }

            recentProjectsToolStripMenuItem.DropDownItems.Clear();

            if (_projectService != null)
            {   
                int index = 1;
                foreach (string file in _projectService.GetRecentProjects())
                {
                    var menuitem = $"{index++} {Path.GetFileNameWithoutExtension(file)}"; 
                    var newMenuItem = new ToolStripMenuItem
                                          {
                                              Text = menuitem,
                                              Tag = file,
                                              ToolTipText = file
                                          };
                    newMenuItem.Click += recentProjectMenuItem_Click;

                    recentProjectsToolStripMenuItem.DropDownItems.Add(newMenuItem);
                }
            }
        }

        private void aboutToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            ExecuteCommand(new AboutCommand());
        }

        /// <summary>
        /// Cast to the concrete Project type; the item is enabled only while a project is open.
        /// </summary>
        private void closeToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            ExecuteCommand(new CloseProjectCommand((Project)_project));
        }

        private void commandManager_Changed(object? sender, EventArgs e)
        {
        }

        protected virtual void contentsToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            HeurekaHelp.ShowHelp(this, HelpNavigator.TableOfContents);
        }

        private void deleteToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            ExecuteCommand(new DeleteProjectCommand((Project)_project));
        }

        private void exitToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            Close();
        }

        private void hideAllToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            _dockingManager.HideAllContents();
        }

        private void heurekaWikiToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            HeurekaHelp.ShowHeurekaWikiPage(null, string.Empty, null);
        }

        /// <summary>
        /// Runs after closing was not cancelled. The flag is set first, then the docking layout and
        /// both settings stores are saved, so the next start restores this layout.
        /// </summary>
        private void MainForm_FormClosed(object? sender, FormClosedEventArgs e)
        {
            FormIsClosing = true;
            DockingHelper.SaveDocking(_dockingManager);

            Properties.Settings.Default.Save();
            AppSettingsManager.SaveSettings();
        }

        /// <summary>
        /// Set only in MainForm_Closed, so it is true only once the form has closed.
        /// </summary>
        protected bool FormIsClosing;

        /// <summary>
        /// Closing is cancelled when the unsaved-changes check returns false. ProjectClosing is
        /// raised only when the close goes ahead.
        /// </summary>
        private void MainForm_FormClosing(object? sender, FormClosingEventArgs e)
        {
            e.Cancel = !ProjectChecker.CheckForUnsavedChanges();

            if (!e.Cancel)
                projectClosing();
        }

        /// <summary>
        /// The order matters. The status handler and command manager must exist before
        /// changeProject. Controls must exist before docking adds the output pane. Menus and tool
        /// strips are merged after docking. The saved layout is loaded after the default content so
        /// it can replace it, and OverrideDocking runs after that. The update check depends on the
        /// general settings, and a project passed at startup is opened last.
        /// </summary>
        private void MainForm_Load(object? sender, EventArgs e)
        {
            changeStyle(VisualStyle.Office2007);

            initializeApplication();

            createControls();

            initializeDocking();

            loadCustomMenu();
            loadCustomToolStrips();

            changeProject();
            updateRecentProjects();

            _checkUpdateToolStripMenuItem.Visible = true;

            DockingHelper.LoadDocking(this, _dockingManager);

            OverrideDocking();

            GeneralAppSettings? settings = AppSettingsManager.Settings<GeneralAppSettings>();
            if(settings != null && settings.CheckForUpdates)
                checkForUpdate(false);

            if (isProjectPrimedForLoading())
            {
                loadPrimedProject();
            }
        }

        /// <summary>
        /// The subclass overrides supply the project starts and forest importers offered by the new
        /// project wizard.
        /// </summary>
        public void NewProject()
        {
            ExecuteCommand(new NewProjectCommand(this, GetProjectStarts(), GetForestImporters(), this));
        }

        private void newToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            NewProject();
        }

        private void openToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            ExecuteCommand(new OpenProjectCommand(this));
        }

        private void outputWindowToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            executeViewOutputWindowCommand();
        }

        /// <summary>
        /// Invoke is synchronous, so a worker thread raising PaneUpdated waits until the output
        /// pane is shown.
        /// </summary>
        protected void ExecuteViewOutputWindowCommand(object? sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new EventHandler(ExecuteViewOutputWindowCommand), sender, e);
                return;
            }
            executeViewOutputWindowCommand();
        }
        /// <summary>
        /// Opens or brings forward the output pane, docked at the bottom and reusing the single
        /// output control.
        /// </summary>
        private void executeViewOutputWindowCommand()
        {
            ExecuteCommand(new OpenContentPageCommand(_dockingManager, Resources.OutputPageName, State.DockBottom, () => _outputControl));     }

        /// <summary>
        /// BeginInvoke re-posts asynchronously, so the project's thread is not blocked. Any
        /// property change re-evaluates the enabled items, but only a Name change on the project
        /// itself updates the title.
        /// </summary>
        private void project_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new PropertyChangedEventHandler(project_PropertyChanged), sender, e);
                return;
            }
            _projectStatusHandler.UpdateStatus((Project)_project);

            if (sender is IProject && e.PropertyName == "Name")
            {
                setText(_project);
            }
        }

        private void projectService_ActiveProjectChanged(object? sender, EventArgs e)
        {
            changeProject();
        }

        private void projectService_RecentProjectsChanged(object? sender, EventArgs e)
        {
            updateRecentProjects();
        }

        /// <summary>
        /// The start page's own navigation is cancelled and the URL opens instead in a new tab
        /// titled with the URL, so the start page stays on its content.
        /// </summary>
        private void startPage_OpeningHelpPage(object? sender, WebBrowserNavigatingEventArgs e)
        {
            ExecuteCommand(new OpenTabPageCommand(_tabbedGroups, e.Url.OriginalString,
                () => new WebBrowser { Url = e.Url }));

            e.Cancel = true;
        }

        /// <summary>
        /// The Tag path set by updateRecentProjects decides what opens. A missing file shows a
        /// message and rebuilds the menu from the service's current list instead of failing on
        /// open.
        /// </summary>
        private void recentProjectMenuItem_Click(object? sender, EventArgs e)
        {
            var menuItem = sender as ToolStripMenuItem;

            if (menuItem == null)
                return;

            string projectFile = (menuItem.Tag as string) ?? string.Empty;

            if (!File.Exists(projectFile))
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine("Selected project could not be found.").AppendLine().
                    AppendLine("Try to browse for the desired project using Open in the File menu");
                MessageBox.Show(sb.ToString(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                updateRecentProjects();
            }
            else
                ExecuteCommand(new OpenProjectCommand(this, projectFile, this, true));
        }

        

        /// <summary>
        /// Relies on the command manager being set, which happens only when the environment service
        /// is loaded.
        /// </summary>
        private void redoToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            _commandManager.Redo();
        }

        /// <summary>
        /// Re-adds the default panes; addDefaultContent first removes auto-hidden contents.
        /// </summary>
        private void resetWindowLayoutToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            addDefaultContent();
        }


        private void saveToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            ExecuteCommand(new SaveProjectCommand((Project)_project));
        }

        private void startPageToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            ExecuteCommand(new OpenTabPageCommand(_tabbedGroups, Resources.StartPageName,
                                                  () => _startPage) { TabIndex = 0 });
        }

        private void showAllToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            _dockingManager.ShowAllContents();
        }

        /// <summary>
        /// Relies on the command manager being set, which happens only when the environment service
        /// is loaded.
        /// </summary>
        private void undoToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            _commandManager.Undo();
        }

        #endregion

        #region IProgressReporter Members

        /// <summary>
        /// The progress members touch the bar directly, unlike Message, so callers must be on the
        /// UI thread. Example: Start(4) followed by four IncreaseProgress calls moves the bar
        /// through 1 to 4, and Stop hides it again.
        /// </summary>
        public void Start(int max)
        {
            progressBar1.Visible = true;
            progressBar1.Maximum = max;
            progressBar1.Value = progressBar1.Minimum;
            progressBar1.Refresh();

        }

        public void IncreaseProgress()
        {
            progressBar1.Increment(1);
            progressBar1.Refresh();
        }

        public void Stop()
        {
            progressBar1.Visible = false;
            progressBar1.Refresh();
            _progressStatusPanel.Refresh();
        }

        /// <summary>
        /// Goes through updateStatus, so unlike the other progress members it may be called from
        /// any thread.
        /// </summary>
        public void Message(string text)
        {
            updateStatus(text);
        }

        #endregion

        /// <summary>
        /// Only a Culture change prompts. The prompt is worded in the newly chosen language,
        /// because it reads the Culture value after the change; accepting restarts the application
        /// at once so the new language takes effect.
        /// </summary>
        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
  

            if (propertyChangedEventArgs.PropertyName == "Culture")
            {
                string text = (AppSettingsManager.Settings<InterfaceSettings>().Culture == InterfaceSettings.Language.English
                                  ? "Changing the interface language setting will not take affect until you have restarted the application. Restart now?"
                                  : "Ändringen av gränssnittets språk börjar inte gälla förrän du startat om applikationen. Starta om nu?");
                string caption = (AppSettingsManager.Settings<InterfaceSettings>().Culture == InterfaceSettings.Language.English
                               ? "Restart Required"
                               : "Omstart krävs");

                if (MessageBox.Show(text, caption, MessageBoxButtons.YesNo) ==
                    DialogResult.Yes)
                    Application.Restart();
            }

        }


        /// <summary>
        /// A tab whose control implements IControlMenu supplies its own top-level menus; any other
        /// page passes null, which removes the previous page's menus.
        /// </summary>
        protected virtual void _tabbedGroups_PageChanged(TabbedGroups tg, Crownwood.DotNetMagic.Controls.TabPage? tp)
        {
            ToolStripItem[]? controlMenu = null;

            if (tp is {Control: IControlMenu})
            {
                controlMenu = ((IControlMenu) tp.Control).GetMainMenuItems();
            }

            loadControlMenu(controlMenu);
        }

        /// <summary>
        /// Empty by default; subclasses override it to offer project starts in the new project
        /// wizard.
        /// </summary>
        protected virtual IEnumerable<IProjectStart> GetProjectStarts()
        {
            return Enumerable.Empty<IProjectStart>();
        }

        /// <summary>
        /// Empty by default; subclasses override it to offer forest importers in the new project
        /// wizard.
        /// </summary>
        protected virtual IEnumerable<IForestImporter> GetForestImporters()
        {
             return Enumerable.Empty<IForestImporter>();
        }

        /// <summary>
        /// Reapplies the active tab's menus when focus enters the tab area, following the same rule
        /// as the page-changed handler.
        /// </summary>
        private void _tabbedGroups_Enter(object? sender, EventArgs e)
        {
            ToolStripItem[]? controlMenu = null;

            if (_tabbedGroups.ActiveTabPage?.Control is IControlMenu)
            {
                controlMenu = ((IControlMenu)_tabbedGroups.ActiveTabPage.Control).GetMainMenuItems();
            }
            loadControlMenu(controlMenu);
        }

        private ToolStripItem[]? _controlMenu;
        /// <summary>
        /// The comparison is by reference, so a control that returns the same array each time
        /// causes no menu churn; a new array replaces the old menus. Old menus are always removed
        /// before new ones are added, so two tabs' menus are never shown together.
        /// </summary>
        private void loadControlMenu(ToolStripItem[]? controlMenu)
        {
            if (controlMenu == _controlMenu)
                return;

            if (_controlMenu != null)
            {
                removeCustomMenu(_controlMenu);
            }

            if (controlMenu != null)
            {
                _controlMenu = controlMenu;
                addCustomMenu(controlMenu, false);
            }
            else
                _controlMenu = null;
        }

        private void saveAsToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            ExecuteCommand(new SaveProjectAsCommand((Project)_project, _saveAsChangesGuid));
        }

        private void heurekaHelpToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            HeurekaHelp.ShowHelp(this, Resources.HeurekaHelpDocMainPage);
        }

        private void heurekaForumToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            Process.Start(new ProcessStartInfo(Resources.HeurekaForumUrl) { UseShellExecute = true });
        }

        private void performanceToolStripMenuItem_Click(object? sender, EventArgs e)
        {
        }

        private void _saveAsZipToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            openSaveAsZipDialog();
        }

        private void _sendViaEmailToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            sendProjectViaEmail();
        }

        private void importProjectToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            openImportProjectDialog();
        }

        /// <summary>
        /// Shared by the export and import dialogs, so both accept only .zip files.
        /// </summary>
        private const string ProjectZipFilter = "Zip files (*.zip)|*.zip";
        /// <summary>
        /// Repeats the dialog until the user cancels or picks an allowed destination. A destination
        /// in the project's folder or any of its subfolders is rejected with a warning. For
        /// example, a project in D:\Work cannot be zipped into D:\Work\Zips.
        /// </summary>
        private void openSaveAsZipDialog()
        {
            if (_project == null)
                return;

            bool saved = false;
            do
            {
                var sf = new SaveFileDialog
                             {
                                 AddExtension = true,
                                 Filter = ProjectZipFilter,
                                 FileName = Path.GetFileNameWithoutExtension(_project.FileName) + ".zip"
                             };

                if (sf.ShowDialog() == DialogResult.OK)
                {
                    var baseFolder = Path.GetDirectoryName(_project.FileName);
                    var destFolder = Path.GetDirectoryName(sf.FileName);

                    if (baseFolder != null && destFolder != null && (destFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(baseFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show(Resources.MainFormBase_saveZipError_text, Resources.Resources_MainFormBase_saveZipError_title,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        saved = true;
                        saveZip(sf.FileName);
                    }
                }
                else
                    saved = true;
            }
            while (!saved);
        }

        /// <summary>
        /// The project is saved first so the archive holds its current state. Its file stream is
        /// closed while the zipper runs inside a modal progress form and reopened afterwards. Any
        /// exception is shown in an ErrorDialog instead of ending the application.
        /// </summary>
        private void saveZip(string filename)
        {
            try
            {
                ExecuteCommand(new SaveProjectCommand((Project)_project));
                
                Project project = (Project)_project;
                project.CloseFileStream();

                try
                {
                    new ProgressForm(new ProjectZipper((Project)_project, filename)).ShowDialog(this);
                }
                finally
                {
                    project.OpenFileStream();
                }
            }
            catch (Exception x)
            {
                new ErrorDialog(x, true).ShowDialog();
            }
        }

        /// <summary>
        /// Same sequence as saveZip: save, close the file stream, run the mail wizard modally, then
        /// reopen the stream, with exceptions shown in an ErrorDialog.
        /// </summary>
        private void sendProjectViaEmail()
        {
            if (_project == null)
                return;

            try
            {
                ExecuteCommand(new SaveProjectCommand((Project)_project));

                ((Project)_project).CloseFileStream();

                try
                {
                    new MailWizard(_project).ShowDialog(this);
                }
                finally
                {
                    ((Project)_project).OpenFileStream();
                }
            }
            catch (Exception x)
            {
                new ErrorDialog(x, true).ShowDialog();
            }
        }

        /// <summary>
        /// A null path from ProjectImporter means nothing to open. On success the user may open the
        /// imported project at once; any exception is shown in an ErrorDialog.
        /// </summary>
        private void openImportProjectDialog()
        {
            var sf = new OpenFileDialog
            {
                AddExtension = true,
                Filter = ProjectZipFilter,
                Multiselect = false,
            };

            if (sf.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    string? importedProjectPath = ProjectImporter.ImportProject(sf.FileName);
                    if (importedProjectPath != null)
                    {
                        if (MessageBox.Show(Resources.MainFormBase_Import_succeeded_text,
                                Resources.MainFormBase_Import_succeeded_caption,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            ExecuteCommand(new OpenProjectCommand(this, importedProjectPath, this, true));
                        }
                    }
                }
                catch (Exception x)
                {
                    new ErrorDialog(x, true).ShowDialog();
                }
            }
        }

        /// <summary>
        /// Uses the current value of _project, so it must run before changeProject replaces it.
        /// </summary>
        private void projectClosing()
        {
            ProjectClosing?.Invoke(this, new ProjectEventArgs(_project));
        }

        private void installSQLExpressToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            new SqlDownloadDialog(false).ShowDialog();
        }

        private void settingsToolStripMenuItem1_Click(object? sender, EventArgs e)
        {
            new BaseLayer.AppSettings.UI.AppSettingsDialog().ShowDialog();
        }

        /// <summary>
        /// Toggles between English and Swedish and saves at once. OnPropertyChanged reacts to the
        /// Culture change notification with the restart prompt.
        /// </summary>
        private void changeToLanguageToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            InterfaceSettings.Language from = AppSettingsManager.Settings<InterfaceSettings>().Culture;
            var settings = AppSettingsManager.Settings<InterfaceSettings>();
            settings.Culture = from == InterfaceSettings.Language.English ? InterfaceSettings.Language.Swedish : InterfaceSettings.Language.English;
            AppSettingsManager.SaveSettings();
        }

        private void _checkUpdateToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            checkForUpdate(true);
        }

        private void installSQLLocalDBToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            new SqlDownloadDialog(true).ShowDialog();
        }

        /// <summary>
        /// Needs the project service; cancelling the file selection changes nothing, otherwise the
        /// template is applied to the active project.
        /// </summary>
        private void _applyTemplateToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            if(_projectService != null && TemplateManager.SelectTemplateFromFile(this, out var templatePath))
            {
                TemplateManager.LoadFromTemplate(_projectService.ActiveProject, templatePath);
            }
        }

        /// <summary>
        /// The shared Templates directory is created first so the dialog can start there. The
        /// filter accepts only the template extension. Cancelling either the file dialog or the
        /// pricelist dialog aborts without saving.
        /// </summary>
        private void _saveAsTemplateToolStripMenuItem_Click(object? sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            var templateDir = AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory("Templates");
            Directory.CreateDirectory(templateDir);
            dialog.InitialDirectory = templateDir;
            dialog.Filter = "*."+TemplateManager.TemplateExtension+"|*."+TemplateManager.TemplateExtension;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                var incPricelistDialog = new IncludePricelistsInTemplateDialog(_project);
                if (incPricelistDialog.ShowDialog(this) == DialogResult.OK)
                {
                    TemplateManager.SaveToTemplate(_project, dialog.FileName, incPricelistDialog.IncludePricelists);
                }
            }
        }

        /// <summary>
        /// True only when a startup project path was given and the file still exists.
        /// </summary>
        private bool isProjectPrimedForLoading()
        {
            return (ProgramBase.ProjectToLoadOnStartup != null && File.Exists(ProgramBase.ProjectToLoadOnStartup));
        }

        /// <summary>
        /// Assumes the project service is loaded.
        /// </summary>
        private void loadPrimedProject()
        {
            var projService = Service<IProjectService>.Get();
            projService.LoadProject(ProgramBase.ProjectToLoadOnStartup!, false, false, null, true);
        }


        /// <summary>
        /// Disposes the designer components container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Designer container that owns components such as errorProvider1 and is disposed in
        /// Dispose.
        /// </summary>
        private IContainer components;
        private ErrorProvider errorProvider1;
        /// <summary>
        /// The top-level order set in InitializeComponent defines the menuIndex values for
        /// addMenuItem and the Tools anchor used by addCustomMenu.
        /// </summary>
        private MenuStrip _baseMenuStrip;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem heurekaWikiToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem1;
        private ToolStripMenuItem startPageToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem resetWindowLayoutToolStripMenuItem;
        private ToolStripMenuItem showToolStripMenuItem;
        private ToolStripMenuItem showAllToolStripMenuItem;
        private ToolStripMenuItem hideAllToolStripMenuItem;
        private ToolStripMenuItem outputWindowToolStripMenuItem;
        private ToolStripMenuItem closeToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator11;
        /// <summary>
        /// Its drop-down is rebuilt by updateRecentProjects, and addCustomMenu moves it back to the
        /// end of File.
        /// </summary>
        private ToolStripMenuItem recentProjectsToolStripMenuItem;
        private ToolStripSeparator exitToolStripSeparator;
        private StatusBarControl statusBarControl1;
        private StatusPanel _textStatusPanel;
        private StatusPanel _progressStatusPanel;
        private ProgressBar progressBar1;
        private ToolStripContainer toolStripContainer1;
        /// <summary>
        /// Holds the start page and tool tabs; PageChanged and Enter drive the per-tab menus, and
        /// intializeDockingManager uses it as the docking manager's inner control.
        /// </summary>
        private TabbedGroups _tabbedGroups;
        private ToolStripButton newToolStripButton;
        private ToolStripButton openToolStripButton;
        private ToolStripButton saveToolStripButton;
        private ToolStripButton deleteProjectToolStripButton;
        private ToolStrip _standardToolStrip;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem heurekaHelpToolStripMenuItem;
        private ToolStripMenuItem _exportProjectToolStripMenuItem;
        private ToolStripMenuItem _saveAsZipToolStripMenuItem;
        private ToolStripMenuItem _sendViaEmailToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem importProjectToolStripMenuItem;
        private ToolStripMenuItem installSQLExpressToolStripMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem1;
        private ToolStripMenuItem heurekaForumToolStripMenuItem;
        private ToolStripMenuItem changeToLanguageToolStripMenuItem;
        private ToolStripMenuItem _checkUpdateToolStripMenuItem;
        /// <summary>
        /// Hidden by default; shown only when the custom strips hold more than 5 visible items in
        /// total.
        /// </summary>
        private ToolStripContainer customToolStripContainer;
        private ToolStripMenuItem installSQLLocalDBToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem templatesToolStripMenuItem;
        private ToolStripMenuItem _saveAsTemplateToolStripMenuItem;
        private ToolStripMenuItem _applyTemplateToolStripMenuItem;

        /// <summary>
        /// Designer-generated layout. Besides building the controls, it wires the Load, FormClosing
        /// and FormClosed handlers and every menu and toolbar click handler. It also fixes the
        /// top-level menu order that addMenuItem and addCustomMenu depend on.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(MainFormBase));
            toolStripContainer1 = new ToolStripContainer();
            _tabbedGroups = new TabbedGroups();
            customToolStripContainer = new ToolStripContainer();
            _standardToolStrip = new ToolStrip();
            newToolStripButton = new ToolStripButton();
            openToolStripButton = new ToolStripButton();
            saveToolStripButton = new ToolStripButton();
            deleteProjectToolStripButton = new ToolStripButton();
            errorProvider1 = new ErrorProvider(components);
            _baseMenuStrip = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            newToolStripMenuItem = new ToolStripMenuItem();
            openToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator = new ToolStripSeparator();
            closeToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator11 = new ToolStripSeparator();
            deleteToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            saveToolStripMenuItem = new ToolStripMenuItem();
            saveAsToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            templatesToolStripMenuItem = new ToolStripMenuItem();
            _saveAsTemplateToolStripMenuItem = new ToolStripMenuItem();
            _applyTemplateToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            importProjectToolStripMenuItem = new ToolStripMenuItem();
            _exportProjectToolStripMenuItem = new ToolStripMenuItem();
            _saveAsZipToolStripMenuItem = new ToolStripMenuItem();
            _sendViaEmailToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator6 = new ToolStripSeparator();
            recentProjectsToolStripMenuItem = new ToolStripMenuItem();
            exitToolStripSeparator = new ToolStripSeparator();
            exitToolStripMenuItem = new ToolStripMenuItem();
            editToolStripMenuItem = new ToolStripMenuItem();
            viewToolStripMenuItem1 = new ToolStripMenuItem();
            outputWindowToolStripMenuItem = new ToolStripMenuItem();
            startPageToolStripMenuItem = new ToolStripMenuItem();
            toolsToolStripMenuItem = new ToolStripMenuItem();
            settingsToolStripMenuItem1 = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripMenuItem();
            resetWindowLayoutToolStripMenuItem = new ToolStripMenuItem();
            showToolStripMenuItem = new ToolStripMenuItem();
            showAllToolStripMenuItem = new ToolStripMenuItem();
            hideAllToolStripMenuItem = new ToolStripMenuItem();
            helpToolStripMenuItem = new ToolStripMenuItem();
            heurekaHelpToolStripMenuItem = new ToolStripMenuItem();
            heurekaForumToolStripMenuItem = new ToolStripMenuItem();
            heurekaWikiToolStripMenuItem = new ToolStripMenuItem();
            installSQLExpressToolStripMenuItem = new ToolStripMenuItem();
            installSQLLocalDBToolStripMenuItem = new ToolStripMenuItem();
            _checkUpdateToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator5 = new ToolStripSeparator();
            aboutToolStripMenuItem = new ToolStripMenuItem();
            changeToLanguageToolStripMenuItem = new ToolStripMenuItem();
            statusBarControl1 = new StatusBarControl();
            _textStatusPanel = new StatusPanel();
            _progressStatusPanel = new StatusPanel();
            progressBar1 = new ProgressBar();
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.TopToolStripPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            ((ISupportInitialize)_tabbedGroups).BeginInit();
            customToolStripContainer.SuspendLayout();
            _standardToolStrip.SuspendLayout();
            ((ISupportInitialize)errorProvider1).BeginInit();
            _baseMenuStrip.SuspendLayout();
            _progressStatusPanel.SuspendLayout();
            SuspendLayout();
            // 
            // toolStripContainer1
            // 
            toolStripContainer1.BottomToolStripPanelVisible = false;
            toolStripContainer1.ContentPanel.Controls.Add(_tabbedGroups);
            toolStripContainer1.ContentPanel.Controls.Add(customToolStripContainer);
            resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
            toolStripContainer1.LeftToolStripPanelVisible = false;
            toolStripContainer1.Name = "toolStripContainer1";
            toolStripContainer1.RightToolStripPanelVisible = false;
            toolStripContainer1.TopToolStripPanel.Controls.Add(_standardToolStrip);
            // 
            // _tabbedGroups
            // 
            _tabbedGroups.AllowDrop = true;
            _tabbedGroups.AtLeastOneLeaf = true;
            resources.ApplyResources(_tabbedGroups, "_tabbedGroups");
            _tabbedGroups.Name = "_tabbedGroups";
            _tabbedGroups.ProminentLeaf = null;
            _tabbedGroups.ResizeBarColor = SystemColors.Control;
            _tabbedGroups.Style = VisualStyle.Office2007;
            _tabbedGroups.PageChanged += _tabbedGroups_PageChanged;
            _tabbedGroups.Enter += _tabbedGroups_Enter;
            // 
            // customToolStripContainer
            // 
            customToolStripContainer.BottomToolStripPanelVisible = false;
            resources.ApplyResources(customToolStripContainer.ContentPanel, "customToolStripContainer.ContentPanel");
            resources.ApplyResources(customToolStripContainer, "customToolStripContainer");
            customToolStripContainer.LeftToolStripPanelVisible = false;
            customToolStripContainer.Name = "customToolStripContainer";
            customToolStripContainer.RightToolStripPanelVisible = false;
            // 
            // _standardToolStrip
            // 
            resources.ApplyResources(_standardToolStrip, "_standardToolStrip");
            _standardToolStrip.Items.AddRange(new ToolStripItem[] { newToolStripButton, openToolStripButton, saveToolStripButton, deleteProjectToolStripButton });
            _standardToolStrip.Name = "_standardToolStrip";
            // 
            // newToolStripButton
            // 
            newToolStripButton.Image = Resources.New;
            resources.ApplyResources(newToolStripButton, "newToolStripButton");
            newToolStripButton.Name = "newToolStripButton";
            newToolStripButton.Click += newToolStripMenuItem_Click;
            // 
            // openToolStripButton
            // 
            openToolStripButton.Image = Resources.OpenFile;
            resources.ApplyResources(openToolStripButton, "openToolStripButton");
            openToolStripButton.Name = "openToolStripButton";
            openToolStripButton.Click += openToolStripMenuItem_Click;
            // 
            // saveToolStripButton
            // 
            saveToolStripButton.Image = Resources.Save;
            resources.ApplyResources(saveToolStripButton, "saveToolStripButton");
            saveToolStripButton.Name = "saveToolStripButton";
            saveToolStripButton.Click += saveToolStripMenuItem_Click;
            // 
            // deleteProjectToolStripButton
            // 
            deleteProjectToolStripButton.Image = Resources.DeleteHS;
            resources.ApplyResources(deleteProjectToolStripButton, "deleteProjectToolStripButton");
            deleteProjectToolStripButton.Name = "deleteProjectToolStripButton";
            deleteProjectToolStripButton.Click += deleteToolStripMenuItem_Click;
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            // 
            // _baseMenuStrip
            // 
            _baseMenuStrip.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, editToolStripMenuItem, viewToolStripMenuItem1, toolsToolStripMenuItem, toolStripMenuItem1, helpToolStripMenuItem });
            resources.ApplyResources(_baseMenuStrip, "_baseMenuStrip");
            _baseMenuStrip.Name = "_baseMenuStrip";
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { newToolStripMenuItem, openToolStripMenuItem, toolStripSeparator, closeToolStripMenuItem, toolStripSeparator11, deleteToolStripMenuItem, toolStripSeparator3, saveToolStripMenuItem, saveAsToolStripMenuItem, toolStripSeparator1, templatesToolStripMenuItem, toolStripSeparator2, importProjectToolStripMenuItem, _exportProjectToolStripMenuItem, toolStripSeparator6, recentProjectsToolStripMenuItem, exitToolStripSeparator, exitToolStripMenuItem });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // newToolStripMenuItem
            // 
            resources.ApplyResources(newToolStripMenuItem, "newToolStripMenuItem");
            newToolStripMenuItem.Name = "newToolStripMenuItem";
            newToolStripMenuItem.Click += newToolStripMenuItem_Click;
            // 
            // openToolStripMenuItem
            // 
            resources.ApplyResources(openToolStripMenuItem, "openToolStripMenuItem");
            openToolStripMenuItem.Name = "openToolStripMenuItem";
            openToolStripMenuItem.Click += openToolStripMenuItem_Click;
            // 
            // toolStripSeparator
            // 
            toolStripSeparator.Name = "toolStripSeparator";
            resources.ApplyResources(toolStripSeparator, "toolStripSeparator");
            // 
            // closeToolStripMenuItem
            // 
            closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            resources.ApplyResources(closeToolStripMenuItem, "closeToolStripMenuItem");
            closeToolStripMenuItem.Click += closeToolStripMenuItem_Click;
            // 
            // toolStripSeparator11
            // 
            toolStripSeparator11.Name = "toolStripSeparator11";
            resources.ApplyResources(toolStripSeparator11, "toolStripSeparator11");
            // 
            // deleteToolStripMenuItem
            // 
            deleteToolStripMenuItem.Image = Resources.DeleteHS;
            resources.ApplyResources(deleteToolStripMenuItem, "deleteToolStripMenuItem");
            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            deleteToolStripMenuItem.Click += deleteToolStripMenuItem_Click;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // saveToolStripMenuItem
            // 
            resources.ApplyResources(saveToolStripMenuItem, "saveToolStripMenuItem");
            saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            saveToolStripMenuItem.Click += saveToolStripMenuItem_Click;
            // 
            // saveAsToolStripMenuItem
            // 
            saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            resources.ApplyResources(saveAsToolStripMenuItem, "saveAsToolStripMenuItem");
            saveAsToolStripMenuItem.Click += saveAsToolStripMenuItem_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // templatesToolStripMenuItem
            // 
            templatesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { _saveAsTemplateToolStripMenuItem, _applyTemplateToolStripMenuItem });
            templatesToolStripMenuItem.Name = "templatesToolStripMenuItem";
            resources.ApplyResources(templatesToolStripMenuItem, "templatesToolStripMenuItem");
            // 
            // _saveAsTemplateToolStripMenuItem
            // 
            _saveAsTemplateToolStripMenuItem.Name = "_saveAsTemplateToolStripMenuItem";
            resources.ApplyResources(_saveAsTemplateToolStripMenuItem, "_saveAsTemplateToolStripMenuItem");
            _saveAsTemplateToolStripMenuItem.Click += _saveAsTemplateToolStripMenuItem_Click;
            // 
            // _applyTemplateToolStripMenuItem
            // 
            _applyTemplateToolStripMenuItem.Name = "_applyTemplateToolStripMenuItem";
            resources.ApplyResources(_applyTemplateToolStripMenuItem, "_applyTemplateToolStripMenuItem");
            _applyTemplateToolStripMenuItem.Click += _applyTemplateToolStripMenuItem_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // importProjectToolStripMenuItem
            // 
            importProjectToolStripMenuItem.Name = "importProjectToolStripMenuItem";
            resources.ApplyResources(importProjectToolStripMenuItem, "importProjectToolStripMenuItem");
            importProjectToolStripMenuItem.Click += importProjectToolStripMenuItem_Click;
            // 
            // _exportProjectToolStripMenuItem
            // 
            _exportProjectToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { _saveAsZipToolStripMenuItem, _sendViaEmailToolStripMenuItem });
            _exportProjectToolStripMenuItem.Name = "_exportProjectToolStripMenuItem";
            resources.ApplyResources(_exportProjectToolStripMenuItem, "_exportProjectToolStripMenuItem");
            // 
            // _saveAsZipToolStripMenuItem
            // 
            _saveAsZipToolStripMenuItem.Name = "_saveAsZipToolStripMenuItem";
            resources.ApplyResources(_saveAsZipToolStripMenuItem, "_saveAsZipToolStripMenuItem");
            _saveAsZipToolStripMenuItem.Click += _saveAsZipToolStripMenuItem_Click;
            // 
            // _sendViaEmailToolStripMenuItem
            // 
            _sendViaEmailToolStripMenuItem.Name = "_sendViaEmailToolStripMenuItem";
            resources.ApplyResources(_sendViaEmailToolStripMenuItem, "_sendViaEmailToolStripMenuItem");
            _sendViaEmailToolStripMenuItem.Click += _sendViaEmailToolStripMenuItem_Click;
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(toolStripSeparator6, "toolStripSeparator6");
            // 
            // recentProjectsToolStripMenuItem
            // 
            recentProjectsToolStripMenuItem.Name = "recentProjectsToolStripMenuItem";
            resources.ApplyResources(recentProjectsToolStripMenuItem, "recentProjectsToolStripMenuItem");
            // 
            // exitToolStripSeparator
            // 
            exitToolStripSeparator.Name = "exitToolStripSeparator";
            resources.ApplyResources(exitToolStripSeparator, "exitToolStripSeparator");
            // 
            // exitToolStripMenuItem
            // 
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(exitToolStripMenuItem, "exitToolStripMenuItem");
            exitToolStripMenuItem.Click += exitToolStripMenuItem_Click;
            // 
            // editToolStripMenuItem
            // 
            editToolStripMenuItem.Name = "editToolStripMenuItem";
            resources.ApplyResources(editToolStripMenuItem, "editToolStripMenuItem");
            // 
            // viewToolStripMenuItem1
            // 
            viewToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] { outputWindowToolStripMenuItem, startPageToolStripMenuItem });
            viewToolStripMenuItem1.Name = "viewToolStripMenuItem1";
            resources.ApplyResources(viewToolStripMenuItem1, "viewToolStripMenuItem1");
            // 
            // outputWindowToolStripMenuItem
            // 
            outputWindowToolStripMenuItem.Name = "outputWindowToolStripMenuItem";
            resources.ApplyResources(outputWindowToolStripMenuItem, "outputWindowToolStripMenuItem");
            outputWindowToolStripMenuItem.Click += outputWindowToolStripMenuItem_Click;
            // 
            // startPageToolStripMenuItem
            // 
            startPageToolStripMenuItem.Name = "startPageToolStripMenuItem";
            resources.ApplyResources(startPageToolStripMenuItem, "startPageToolStripMenuItem");
            startPageToolStripMenuItem.Click += startPageToolStripMenuItem_Click;
            // 
            // toolsToolStripMenuItem
            // 
            toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { settingsToolStripMenuItem1 });
            toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            resources.ApplyResources(toolsToolStripMenuItem, "toolsToolStripMenuItem");
            // 
            // settingsToolStripMenuItem1
            // 
            settingsToolStripMenuItem1.Name = "settingsToolStripMenuItem1";
            resources.ApplyResources(settingsToolStripMenuItem1, "settingsToolStripMenuItem1");
            settingsToolStripMenuItem1.Click += settingsToolStripMenuItem1_Click;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] { resetWindowLayoutToolStripMenuItem, showToolStripMenuItem });
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // resetWindowLayoutToolStripMenuItem
            // 
            resetWindowLayoutToolStripMenuItem.Name = "resetWindowLayoutToolStripMenuItem";
            resources.ApplyResources(resetWindowLayoutToolStripMenuItem, "resetWindowLayoutToolStripMenuItem");
            resetWindowLayoutToolStripMenuItem.Click += resetWindowLayoutToolStripMenuItem_Click;
            // 
            // showToolStripMenuItem
            // 
            showToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { showAllToolStripMenuItem, hideAllToolStripMenuItem });
            showToolStripMenuItem.Name = "showToolStripMenuItem";
            resources.ApplyResources(showToolStripMenuItem, "showToolStripMenuItem");
            // 
            // showAllToolStripMenuItem
            // 
            showAllToolStripMenuItem.Name = "showAllToolStripMenuItem";
            resources.ApplyResources(showAllToolStripMenuItem, "showAllToolStripMenuItem");
            showAllToolStripMenuItem.Click += showAllToolStripMenuItem_Click;
            // 
            // hideAllToolStripMenuItem
            // 
            hideAllToolStripMenuItem.Name = "hideAllToolStripMenuItem";
            resources.ApplyResources(hideAllToolStripMenuItem, "hideAllToolStripMenuItem");
            hideAllToolStripMenuItem.Click += hideAllToolStripMenuItem_Click;
            // 
            // helpToolStripMenuItem
            // 
            helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { heurekaHelpToolStripMenuItem, heurekaForumToolStripMenuItem, heurekaWikiToolStripMenuItem, installSQLExpressToolStripMenuItem, installSQLLocalDBToolStripMenuItem, _checkUpdateToolStripMenuItem, toolStripSeparator5, aboutToolStripMenuItem, changeToLanguageToolStripMenuItem });
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // heurekaHelpToolStripMenuItem
            // 
            heurekaHelpToolStripMenuItem.Name = "heurekaHelpToolStripMenuItem";
            resources.ApplyResources(heurekaHelpToolStripMenuItem, "heurekaHelpToolStripMenuItem");
            heurekaHelpToolStripMenuItem.Click += heurekaHelpToolStripMenuItem_Click;
            // 
            // heurekaForumToolStripMenuItem
            // 
            heurekaForumToolStripMenuItem.Name = "heurekaForumToolStripMenuItem";
            resources.ApplyResources(heurekaForumToolStripMenuItem, "heurekaForumToolStripMenuItem");
            heurekaForumToolStripMenuItem.Click += heurekaForumToolStripMenuItem_Click;
            // 
            // heurekaWikiToolStripMenuItem
            // 
            heurekaWikiToolStripMenuItem.Name = "heurekaWikiToolStripMenuItem";
            resources.ApplyResources(heurekaWikiToolStripMenuItem, "heurekaWikiToolStripMenuItem");
            heurekaWikiToolStripMenuItem.Click += heurekaWikiToolStripMenuItem_Click;
            // 
            // installSQLExpressToolStripMenuItem
            // 
            installSQLExpressToolStripMenuItem.Name = "installSQLExpressToolStripMenuItem";
            resources.ApplyResources(installSQLExpressToolStripMenuItem, "installSQLExpressToolStripMenuItem");
            installSQLExpressToolStripMenuItem.Click += installSQLExpressToolStripMenuItem_Click;
            // 
            // installSQLLocalDBToolStripMenuItem
            // 
            installSQLLocalDBToolStripMenuItem.Name = "installSQLLocalDBToolStripMenuItem";
            resources.ApplyResources(installSQLLocalDBToolStripMenuItem, "installSQLLocalDBToolStripMenuItem");
            installSQLLocalDBToolStripMenuItem.Click += installSQLLocalDBToolStripMenuItem_Click;
            // 
            // _checkUpdateToolStripMenuItem
            // 
            _checkUpdateToolStripMenuItem.Name = "_checkUpdateToolStripMenuItem";
            resources.ApplyResources(_checkUpdateToolStripMenuItem, "_checkUpdateToolStripMenuItem");
            _checkUpdateToolStripMenuItem.Click += _checkUpdateToolStripMenuItem_Click;
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
            // 
            // aboutToolStripMenuItem
            // 
            aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(aboutToolStripMenuItem, "aboutToolStripMenuItem");
            aboutToolStripMenuItem.Click += aboutToolStripMenuItem_Click;
            // 
            // changeToLanguageToolStripMenuItem
            // 
            changeToLanguageToolStripMenuItem.Name = "changeToLanguageToolStripMenuItem";
            resources.ApplyResources(changeToLanguageToolStripMenuItem, "changeToLanguageToolStripMenuItem");
            changeToLanguageToolStripMenuItem.Click += changeToLanguageToolStripMenuItem_Click;
            // 
            // statusBarControl1
            // 
            resources.ApplyResources(statusBarControl1, "statusBarControl1");
            statusBarControl1.Name = "statusBarControl1";
            statusBarControl1.StatusPanels.AddRange(new StatusPanel[] { _textStatusPanel, _progressStatusPanel });
            statusBarControl1.Style = VisualStyle.Office2007;
            // 
            // _textStatusPanel
            // 
            resources.ApplyResources(_textStatusPanel, "_textStatusPanel");
            _textStatusPanel.AutoSizing = StatusPanelAutoSize.Spring;
            _textStatusPanel.Name = "_textStatusPanel";
            _textStatusPanel.PanelBorder = PanelBorder.None;
            _textStatusPanel.RequestedWidth = 300;
            // 
            // _progressStatusPanel
            // 
            _progressStatusPanel.Alignment = StringAlignment.Far;
            resources.ApplyResources(_progressStatusPanel, "_progressStatusPanel");
            _progressStatusPanel.Controls.Add(progressBar1);
            _progressStatusPanel.Name = "_progressStatusPanel";
            _progressStatusPanel.PanelBorder = PanelBorder.None;
            // 
            // progressBar1
            // 
            resources.ApplyResources(progressBar1, "progressBar1");
            progressBar1.Name = "progressBar1";
            // 
            // MainFormBase
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(toolStripContainer1);
            Controls.Add(statusBarControl1);
            Controls.Add(_baseMenuStrip);
            Name = "MainFormBase";
            Style = VisualStyle.Office2007;
            WindowState = FormWindowState.Maximized;
            FormClosing += MainForm_FormClosing;
            FormClosed += MainForm_FormClosed;
            Load += MainForm_Load;
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.PerformLayout();
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            ((ISupportInitialize)_tabbedGroups).EndInit();
            customToolStripContainer.ResumeLayout(false);
            customToolStripContainer.PerformLayout();
            _standardToolStrip.ResumeLayout(false);
            _standardToolStrip.PerformLayout();
            ((ISupportInitialize)errorProvider1).EndInit();
            _baseMenuStrip.ResumeLayout(false);
            _baseMenuStrip.PerformLayout();
            _progressStatusPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
