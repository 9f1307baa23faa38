/*
 * Runs the application's main window: a menu bar, tool strips, a status bar with a progress bar,
 * and a docking area whose inner control is a tab group that holds the start page and other pages.
 * On Load it sets up the command manager, controls, docking layout, menus and tool strips. It then
 * follows the project service's active project: each change closes all tabs, reopens the start
 * page, moves the PropertyChanged and ResultChanged subscriptions and may shrink database logs.
 * Most menu and toolbar clicks become command objects run through ExecuteCommand. Subclasses
 * extend the form through virtual hooks and designer properties, and callbacks from worker threads
 * are marshalled to the UI thread before they touch controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Docking;
using log4net;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.AppSettings.UI;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.DbHandling.UI;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling.UI;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling.ProjectWizard;
using Teldevex.Heureka.DomainLayer.ProjectHandling.UI;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Application = System.Windows.Forms.Application;
using ProgressForm = Teldevex.Heureka.BaseLayer.HeurekaForms.ProgressForm;
using Timer = System.Windows.Forms.Timer;
using Window = Crownwood.DotNetMagic.Docking.Window;

namespace Teldevex.Heureka.DomainLayer.Applications {
    /// <summary>
    /// The IProgressReporter members map onto progressBar1 (Start, IncreaseProgress, Stop) and onto
    /// the text status panel (Message).
    /// </summary>
    public class MainFormBase : HeurekaForm, IProgressReporter {
        /// <summary>
        /// The lock is static, so every instance of the form shares it, while the warning timestamp
        /// it guards belongs to each instance.
        /// </summary>
        private static object _warningConcLock = new object();

        /// <summary>
        /// The filter uses the "description|pattern" form that file dialogs expect. The save-as-zip
        /// dialog and the import dialog both use it.
        /// </summary>
        private const string ProjectZipFilter = "Zip files (*.zip)|*.zip";
        private DockingManager _dockingManager;
        /// <summary>
        /// Holds the project the form currently shows. It is null while no project is open and is
        /// replaced only inside changeProject.
        /// </summary>
        private IProject _project;
        /// <summary>
        /// Created in initializeApplication during Load, so it is null if a project event arrives
        /// before the form has loaded.
        /// </summary>
        private ProjectStatusHandler _projectStatusHandler;
        private OutputWindowControl _outputControl;
        private StartPageControl _startPage;
        private IProjectService _projectService;
        /// <summary>
        /// The current project's simulation manager. The form subscribes to its ResultChanged event
        /// only while it is held here.
        /// </summary>
        private SimulationManager _simulationManager;
        /// <summary>
        /// Stays null when no environment service is loaded. ExecuteCommand then calls Do directly,
        /// and no command history is kept.
        /// </summary>
        private CommandManager _commandManager;
        /// <summary>
        /// These designer-set values are copied to the start page once, in createControls. A change
        /// made after Load does not reach the start page.
        /// </summary>
        private bool _selectArea;
        private bool _allowPricelist;
        private bool _targetCanBeEmpty;
        private string[] _requiredTargetTables;
        /// <summary>
        /// Set once by the constructor and passed on to every SaveProjectAsCommand.
        /// </summary>
        private bool _saveAsChangesGuid;
        /// <summary>
        /// Null until the first large-database warning is shown. Afterwards it holds the time of
        /// the most recent warning.
        /// </summary>
        private DateTime? _lastResultDbWarningTime;
        /// <summary>
        /// Set in MainForm_FormClosed, after the close has been confirmed. It is protected so that
        /// subclasses can read it.
        /// </summary>
        protected bool FormIsClosing;
        /// <summary>
        /// There are three slots, filled through CustomToolStrip1 to CustomToolStrip3 in reverse
        /// index order. Empty slots stay null and are skipped when the strips are loaded.
        /// </summary>
        private ToolStrip[] _customToolStrips = new ToolStrip[3];
        /// <summary>
        /// Holds the menu items from the active tab page's control that are currently added to the
        /// base menu, or null if there are none. loadControlMenu compares this array by reference.
        /// </summary>
        private ToolStripItem[] _controlMenu;

        private IContainer components;
        private ErrorProvider errorProvider1;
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
        private ToolStripMenuItem recentProjectsToolStripMenuItem;
        private ToolStripSeparator exitToolStripSeparator;
        private StatusBarControl statusBarControl1;
        private StatusPanel _textStatusPanel;
        private StatusPanel _progressStatusPanel;
        private ProgressBar progressBar1;
        private ToolStripContainer toolStripContainer1;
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
        private ToolStripContainer customToolStripContainer;
        private ToolStripMenuItem installSQLLocalDBToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem templatesToolStripMenuItem;
        private ToolStripMenuItem _saveAsTemplateToolStripMenuItem;
        private ToolStripMenuItem _applyTemplateToolStripMenuItem;

        /// <summary>
        /// The arguments carry the project being closed. The event is raised from changeProject
        /// before _project is replaced, and from FormClosing once the unsaved-changes check has
        /// passed.
        /// </summary>
        public event EventHandler<ProjectEventArgs> ProjectClosing;

        /// <summary>
        /// The parameterless form passes false, so Save As is built with the GUID flag turned off.
        /// </summary>
        public MainFormBase()
            : this(false) {
        }

        /// <summary>
        /// InitializeComponent runs first, so every designer control exists before any service
        /// event can reach a handler. The InterfaceSettings category is cast to
        /// AppSettingsCategorySimple so that OnPropertyChanged can watch for Culture changes.
        /// </summary>
        public MainFormBase(bool saveAsChangesGuidOfProject) {
            InitializeComponent();
            _saveAsChangesGuid = saveAsChangesGuidOfProject;
            // If no project service is loaded, _projectService stays null. The form then never
            // receives an active project, and the recent-projects list stays empty.
            if (ServiceManager.Instance.IsServiceLoaded<IProjectService>()) {
                _projectService = Service<IProjectService>.Get();
                _projectService.ActiveProjectChanged += projectService_ActiveProjectChanged;
                _projectService.RecentProjectsChanged += projectService_RecentProjectsChanged;
            }
            ((AppSettingsCategorySimple)AppSettingsManager.Settings<InterfaceSettings>()).PropertyChanged +=
                OnPropertyChanged;
            // With this style set, the form accepts a BackColor whose alpha is below 255. Without
            // it, Windows Forms throws when such a color is assigned.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }


        /// <summary>
        /// CustomToolStrip1 is stored in slot 2 and CustomToolStrip3 in slot 0.
        /// loadCustomToolStrips adds the non-null slots in array order, so strip 3 is added first,
        /// then strip 2, then strip 1.
        /// </summary>
        [Description("First custom tool strip")]
        [Category("Tool Strips")]
        public ToolStrip CustomToolStrip1{get{ return _customToolStrips[2];}set { _customToolStrips[2] = value; }}

        [Description("Second custom tool strip")]
        [Category("Tool Strips")]
        public ToolStrip CustomToolStrip2 { get { return _customToolStrips[1]; } set { _customToolStrips[1] = value; } }

        [Description("Third custom tool strip")]
        [Category("Tool Strips")]
        public ToolStrip CustomToolStrip3 { get { return _customToolStrips[0]; } set { _customToolStrips[0] = value; } }


        /// <summary>
        /// Read once by createControls, which copies the array reference to the start page.
        /// </summary>
        [Description("Tables that are required in the target database")]
        [Category("Heureka")]
        public string[] RequiredTargetTables {
            get {
                return _requiredTargetTables;
            }
            set {
                _requiredTargetTables = value;
            }
        }
        /// <summary>
        /// DefaultValue only affects designer serialization. The backing field is false anyway
        /// until it is set.
        /// </summary>
        [Description("Allow empty target database (true) or require that all defined tables must exist (false)")]
        [Category("Heureka")]
        [DefaultValue(false)]
        public bool TargetCanBeEmpty {
            get {
                return _targetCanBeEmpty;
            }
            set {
                _targetCanBeEmpty = value;
            }
        }
        [Description("Select area (true) or treatment unit (false) in new project wizard")]
        [Category("Heureka")]
        [DefaultValue(false)]
        public bool SelectArea {
            get {
                return _selectArea;
            }
            set {
                _selectArea = value;
            }
        }
        [Description("Allow pricelist in new project wizard")]
        [Category("Heureka")]
        [DefaultValue(false)]
        public bool AllowPricelist {
            get {
                return _allowPricelist;
            }
            set {
                _allowPricelist = value;
            }
        }

        


        #region Public/Internal Methods and Private helper methods

        /// <summary>
        /// The status bar is reset to Ready before every command. Without an environment service
        /// the command runs directly, with no undo history.
        /// </summary>
        public void ExecuteCommand(ICommand command) {
            resetStatusBar();
            // A command run through the manager can be undone. One called directly cannot, and any
            // exception from Do goes straight to the caller.
            if (_commandManager != null) {
                _commandManager.ExecuteCommand(command);
            } else {
                command.Do();
            }
        }

        /// <summary>
        /// Does nothing if the top-level item at menuIndex is not a ToolStripMenuItem. The position
        /// must be within the dropdown's range.
        /// </summary>
        protected void addMenuItem(int menuIndex,int position,ToolStripMenuItem item) {
            // menuIndex counts the current top-level items, hidden ones included. Custom menus
            // inserted before Tools shift the later indices. In the designer order File=0, Edit=1,
            // View=2, Tools=3; after one custom menu is inserted, Tools becomes 4.
            var menu = _baseMenuStrip.Items[menuIndex] as ToolStripMenuItem;
            if (menu == null) {
                return;
            }
            // Insert throws ArgumentOutOfRangeException when position is below 0 or above the
            // dropdown's item count.
            menu.DropDownItems.Insert(position, item);
        }

        /// <summary>
        /// Called by addDefaultContent after the output pane has been docked at the bottom. It runs
        /// again each time the window layout is reset.
        /// </summary>
        protected virtual void addCustomContent(WindowContent wcBottom) {
        }

        /// <summary>
        /// Called at the end of createControls. The output control and the start page exist by
        /// then, but the docking manager does not.
        /// </summary>
        protected virtual void createCustomControls() {
        }

        /// <summary>
        /// Called at the end of initializeApplication, after the base menu items have been
        /// registered with the status handler.
        /// </summary>
        protected virtual void initializeCustomApplication() {
        }

        /// <summary>
        /// Called in Load after the saved docking layout has been applied. Changes made here
        /// therefore replace the restored layout.
        /// </summary>
        protected virtual void OverrideDocking() {
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread, it blocks until the UI thread has
        /// updated the panel.
        /// </summary>
        protected void updateStatus(String newStatus) {
            // Invoke waits for the UI thread, so a worker thread that reports status is blocked
            // until the panel has been updated.
            if (this.InvokeRequired) {
                this.Invoke(new SetText(updateStatus), new object[] {newStatus});
                return;
            }
            // Refresh repaints at once, so the new text appears even while the UI thread is busy
            // with a long operation.
            _textStatusPanel.Text = newStatus;
            _textStatusPanel.Refresh();
        }

        /// <summary>
        /// This is the same bar that Start, IncreaseProgress and Stop drive. Browsable(false) keeps
        /// these properties out of the designer's property grid.
        /// </summary>
        [Browsable(false)]
        protected ProgressBar ProgressBar
        {
            get
            {
                return progressBar1;
            }
        }

        [Browsable(false)]
        protected IProject Project
        {
            get
            {
                return _project;
            }
        }

        /// <summary>
        /// The setter lets a subclass that overrides intializeDockingManager install its own
        /// manager. It must be set before addDefaultContent reads it.
        /// </summary>
        [Browsable(false)]
        protected DockingManager DockingManager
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

        /// <summary>
        /// Subclasses can register more items with this handler in initializeCustomApplication,
        /// because it has been created by then.
        /// </summary>
        [Browsable(false)]
        protected ProjectStatusHandler ProjectStatusHandler
        {
            get
            {
                return _projectStatusHandler;
            }
        }

        [Browsable(false)]
        protected TabbedGroups TabbedGroups
        {
            get
            {
                return _tabbedGroups;
            }
        }

        /// <summary>
        /// Only auto-hidden contents are removed. The output pane is then docked at the bottom, and
        /// subclasses add their panes beside it.
        /// </summary>
        private void addDefaultContent() {
            SuspendLayout();

            // remove existing contents
            for (int i = DockingManager.Contents.Count - 1; i >= 0; i--) {
                if (DockingManager.Contents[i].IsAutoHidden) {
                    DockingManager.Contents.RemoveAt(i);
                }
            }

            // add default contents
            Content c8 = DockingHelper.GetContent(Resources.OutputPageName, _outputControl, _dockingManager);
            // The returned window content is passed to subclasses so they can place their panes
            // next to the output pane.
            WindowContent wcBottom = _dockingManager.AddContentWithState(c8, State.DockBottom);

            addCustomContent(wcBottom);

            ResumeLayout();
        }

        /// <summary>
        /// At Load the docking manager does not exist yet, so only the form's style changes. The
        /// manager is later created with IDE style.
        /// </summary>
        private void changeStyle(VisualStyle vs) {
            Style = vs;
            if (_dockingManager != null) {
                _dockingManager.Style = vs;
            }
        }

        /// <summary>
        /// The order matters here. The old project is unsubscribed and ProjectClosing is raised
        /// before _project is replaced, so handlers still see the old project. The start page is
        /// reopened at tab index 0 after all tabs are closed.
        /// </summary>
        protected virtual void changeProject() {
            if (_project != null) {
                _project.PropertyChanged -= project_PropertyChanged;
                projectClosing();
            }
            // Running this through ExecuteCommand also resets the status bar to Ready.
            ExecuteCommand(new CloseAllTabPagesCommand(_tabbedGroups));
            if (_projectService != null) {
                _project = _projectService.ActiveProject;
            }
            setText(_project);

            // The null check covers an ActiveProjectChanged event that arrives before Load has
            // created the handler.
            if (_projectStatusHandler != null) {
                _projectStatusHandler.UpdateStatus(_project);
            }
            ExecuteCommand(new OpenTabPageCommand(_tabbedGroups, Resources.StartPageName, () => _startPage) { TabIndex = 0});

            if (_project != null) {
                _project.PropertyChanged += project_PropertyChanged;
                // A newly opened project has its forest and target database logs checked and
                // shrunk right away.
                shrinkDatabasesIfNecessary();
            }
            // The ResultChanged handler is moved from the old simulation manager to the new one.
            // Without the unsubscribe, a closed project's results would still trigger warnings and
            // shrinking.
            if (_simulationManager != null) {
                _simulationManager.ResultChanged -= SimulationManagerOnResultChanged;
            }
            // The simulation manager is null when there is no project or no result configuration.
            _simulationManager = _project == null ? null : ResultConfiguration.GetResultConfiguration(_project)?.SimulationManager;
            if (_simulationManager != null) {
                _simulationManager.ResultChanged += SimulationManagerOnResultChanged;
            }
        }

        /// <summary>
        /// Only Added results are handled. The call is marshalled to the UI thread with
        /// BeginInvoke, so the thread that raised the event does not wait for the dialog.
        /// </summary>
        private void SimulationManagerOnResultChanged(object sender, ResultChangedEventArgs eventArgs) {
            if (eventArgs.ChangeType != Base.ChangeType.Added) {
                return;
            }
            if (InvokeRequired) {
                BeginInvoke(new EventHandler<ResultChangedEventArgs>(SimulationManagerOnResultChanged),
                    new object[] {sender, eventArgs});
                return;
            }
            // The project or the simulation manager may have changed or closed between BeginInvoke
            // and this call, so both are checked again.
            if (_simulationManager == null || _project == null) {
                return;
            }
            // A warning is shown at most once every 60 seconds, and only when the result database
            // is over 4096 MB and holds more than one simulation. The timestamp is set only when
            // the warning is actually shown, so a small database does not start the 60-second
            // wait.
            lock (_warningConcLock) {
                if (!_lastResultDbWarningTime.HasValue ||
                    (DateTime.Now - _lastResultDbWarningTime.Value).TotalSeconds >= 60) {
                    // The using block disposes the database object after the size check, whether
                    // or not a warning is shown.
                    using (var db = DBFactory.GetDB(_simulationManager.ResultDb.DBInfo)) {
                        // check size of result database
                        var dbSizeHandler = new DbSizeHandler(db);
                        var sizeMB = dbSizeHandler.DatabaseSize;
                        // The comparison is strict. A database of 5000 MB holding 2 simulations
                        // gives a warning, 5000 MB with 1 simulation does not, and exactly 4096 MB
                        // does not.
                        if (sizeMB > 4096 && _simulationManager.ResultDb.GetTotalNumberOfSimulations() > 1) {
                            _lastResultDbWarningTime = DateTime.Now;
                            // The timestamp is set before the box is shown. If the user has chosen
                            // not to see the "LargeResultDatabase" box again, the 60-second wait
                            // still starts.
                            DontShowAgainInfoBox.Show(
                                String.Format(
                                    Resources.MainFormBase_Large_result_database_text,
                                    sizeMB),
                                Resources.MainFormBase_Large_result_database_caption,
                                "LargeResultDatabase",
                                DontShowAgainButtons.OK,
                                this);
                        }
                    }
                }
            }
            // The logs are shrunk after every added result, even when the size warning was skipped
            // or suppressed.
            shrinkDatabasesIfNecessary();
        }

        /// <summary>
        /// Assumes _project is not null; both callers check this before calling. Any SqlException
        /// is swallowed, so a database that cannot be reached does not block opening a project or
        /// adding a result.
        /// </summary>
        private void shrinkDatabasesIfNecessary() {
            // Only SqlException is caught. Any other exception from reading items or shrinking
            // reaches the caller.
            try {
                // GetItem may return null when the project holds no such item. Both results are
                // checked before use.
                var area = (AnalysisArea)_project.GetItem(typeof(AnalysisArea));
                var resultConfig = (ResultConfiguration)_project.GetItem(typeof(ResultConfiguration));

                if (area != null) {
                    shrinkDb(area.ForestDb);
                }
                if (resultConfig != null) {
                    shrinkDb(resultConfig.TargetDb);
                }
            } catch (SqlException) {
            }
        }

        private void shrinkDb(DBInfo info) {
            // A missing database description is skipped, so a project without a target database is
            // still handled.
            if (info == null) {
                return;
            }
            using (var db = DBFactory.GetDB(info)) {
                var dbSizeHandler = new DbSizeHandler(db);
                // When the log is over 500, it is shrunk down to 500. Sizes are read from
                // DbSizeHandler in the same unit as the 4096 MB check.
                if (dbSizeHandler.LogSize > 500) {
                    // A log of 700 is shrunk to 500. A log of exactly 500 is left alone, because
                    // the check is strict.
                    dbSizeHandler.ShrinkDb(500);
                }
            }
        }

        private void createControls() {
            // output window
            _outputControl = new OutputWindowControl();
            // The start page receives NewProject as a callback, so its new-project action runs the
            // same command as the File menu.
            _startPage = new StartPageControl(NewProject, this);
            _startPage.LoadNews();
            // These values are copied once here. Setting TargetCanBeEmpty, RequiredTargetTables or
            // SelectArea after Load does not update the start page.
            _startPage.TargetCanBeEmpty = _targetCanBeEmpty;
            _startPage.RequiredTargetTables = _requiredTargetTables;
            _startPage.SelectArea = _selectArea;
            _startPage.OpeningHelpPage += startPage_OpeningHelpPage;
            // PaneUpdated may be raised from a worker thread. ExecuteViewOutputWindowCommand moves
            // the call to the UI thread before it opens the pane.
            OutputWindow.Instance.PaneUpdated += ExecuteViewOutputWindowCommand;
            createCustomControls();
        }

        private void initializeApplication() {
            // Without an environment service, _commandManager stays null.
            if (ServiceManager.Instance.IsServiceLoaded<IEnvironmentService>()) {
                _commandManager = Service<IEnvironmentService>.Get().CommandManager;
                _commandManager.Changed += commandManager_Changed;
            }

            startPageToolStripMenuItem.Checked = false;

            _projectStatusHandler = new ProjectStatusHandler();
            // The save items depend on both a change to the project and the project not being
            // read-only.
            _projectStatusHandler.AddToolStripItemsToEvaluate(ProjectStatusHandler.ProjectIsChangedAndNotReadOnly,
                saveToolStripButton, saveToolStripMenuItem);
            // These items depend only on whether a project is open.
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
            // Evaluating with no project puts every registered item into its no-project state
            // before changeProject runs.
            _projectStatusHandler.UpdateStatus((Project)null);

            initializeCustomApplication();
        }

        

        /// <summary>
        /// The update check runs on a background worker. The completed handler runs on the UI
        /// thread, where the dialogs are shown.
        /// </summary>
        private void checkForUpdate(bool showAlreadyUpToDateMessage) {
            var bw = new BackgroundWorker();
            bw.DoWork += checkIfUpdateIsAvailable;
            bw.RunWorkerCompleted += updateCheckCompleted;
            // The flag reaches checkIfUpdateIsAvailable as e.Argument on the worker thread.
            bw.RunWorkerAsync(showAlreadyUpToDateMessage);
        }

        private void checkIfUpdateIsAvailable(object sender, DoWorkEventArgs e) {
            var showAlreadyUpToDateMessage = (bool) e.Argument;
            var updateHandler = new ApplicationUpdateHandler();
            Version newVersion;
            var updateAvailable = updateHandler.IsUpdateAvailable(out newVersion);
            // The tuple carries the same handler instance back to the UI thread, so the download
            // uses the handler that found the update. The items are handler, available flag,
            // version and the show-message flag, in that order.
            e.Result = new Tuple<ApplicationUpdateHandler, bool, Version, bool>(updateHandler, updateAvailable,
                newVersion, showAlreadyUpToDateMessage);
        }

        private void updateCheckCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // If the check threw an exception, Result is not available. Reading it would throw, so
            // the error is checked first.
            if (e.Error != null) {
                return;
            }
            var result = (Tuple<ApplicationUpdateHandler, bool, Version, bool>) e.Result;
            if (result == null) {
                return;
            }

            var updateHandler = result.Item1;
            var updateAvailable = result.Item2;
            var newVersion = result.Item3;
            var showAlreadyUpToDateMessage = result.Item4;
            // The "already up to date" message is shown only for the manual check from the menu,
            // not for the automatic check at startup.
            if (updateAvailable) {
                if (MessageBox.Show(string.Format(Resources.UpdateAvailable, newVersion),
                        Resources.UpdateAvailable_Caption, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes) {
                    // The same update handler is given to a progress dialog, which is shown
                    // modally over this form.
                    var progressForm = new ProgressForm(updateHandler);
                    progressForm.ShowDialog(this);
                }
            } else if (showAlreadyUpToDateMessage) {
                MessageBox.Show(Resources.UpdateNotAvailable, string.Empty, MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            }
        }

        private void initializeDocking() {
            intializeDockingManager();
            
            addDefaultContent();
        }

        protected virtual void intializeDockingManager() {
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // The manager is hosted in the content panel of toolStripContainer1, so docked panes
            // stay below the tool strips.
            _dockingManager = new DockingManager(toolStripContainer1.ContentPanel, VisualStyle.IDE);
            _dockingManager.WindowActivated += _dockingManager_WindowActivated;
            // A subclass that overrides this method must still create a manager. addDefaultContent
            // and the menu handlers use _dockingManager without checking it for null.
            _dockingManager.InnerControl = _tabbedGroups;
        }

        private void _dockingManager_WindowActivated(DockingManager dm, Window wd) {
        }

        private void loadCustomMenu() {
            MenuStrip menu = null;
            // Only direct children of the form are searched. A MenuStrip nested inside another
            // container is not found.
            foreach (var control in Controls) {
                if (control is MenuStrip && control != _baseMenuStrip) {
                    menu = (MenuStrip) control;
                    break;
                }
            }
            // The designer's extra MenuStrip is hidden, and its items are moved into the base
            // menu. Only the first such strip found is used.
            if (menu != null) {
                menu.Visible = false;
                // The items are copied into an array first, because addCustomMenu moves items out
                // of this MenuStrip. Looping over the live collection would skip items as it
                // shrinks.
                var customMenuItems = new ToolStripItem[menu.Items.Count];
                menu.Items.CopyTo(customMenuItems, 0);
                addCustomMenu(customMenuItems, true);
            }

            // Top-level base menus that have no dropdown items, such as an empty Edit menu, are
            // hidden.
            foreach (ToolStripItem item in _baseMenuStrip.Items) {
                // This loop runs after the merge, so an empty base menu that received custom items
                // stays visible.
                var it = item as ToolStripMenuItem;
                if (it != null && !it.HasDropDownItems) {
                    it.Visible = false;
                }
            }
        }

        private void addCustomMenu(ToolStripItem[] customMenuItems,bool mixWithExistingMenus) {
            // Top-level entries that are not menu items, such as separators, are skipped.
            for (int i = 0; i < customMenuItems.Length; i++) {
                var customItem = customMenuItems[i] as ToolStripMenuItem;
                if(customItem != null) {
                    ToolStripMenuItem mixedWithParent = null;
                    if(mixWithExistingMenus) {
                        foreach(ToolStripItem it in _baseMenuStrip.Items) {
                            // Top-level custom menus are merged into existing menus by matching
                            // their displayed text. A menu with new text is inserted as its own
                            // menu before Tools.
                            if(it is ToolStripMenuItem && it.Text == customItem.Text) {
                                mixedWithParent = (ToolStripMenuItem)it;
                                break;
                            }
                        }
                    }
                    if(mixedWithParent !=null) {
                        // Adding an item to another collection removes it from its source, so the
                        // loop always takes index 0 until the source is empty.
                        while(customItem.DropDownItems.Count > 0) {
                            mixedWithParent.DropDownItems.Add(customItem.DropDownItems[0]);
                        }
                        // The recent projects and exit items are added again, which moves them to
                        // the end of the File menu, after the merged custom items.
                        if (mixedWithParent == fileToolStripMenuItem) {
                            // add recent projects and exit items after separator
                            mixedWithParent.DropDownItems.Add(new ToolStripSeparator());
                            // These items already belong to the File menu, so adding them moves
                            // them instead of copying them. Each merge also adds a new separator.
                            mixedWithParent.DropDownItems.Add(recentProjectsToolStripMenuItem);
                            mixedWithParent.DropDownItems.Add(exitToolStripSeparator);
                            mixedWithParent.DropDownItems.Add(exitToolStripMenuItem);
                        }
                    } else {
                        // insert as a top level menu before the tools menu
                        _baseMenuStrip.Items.Insert(_baseMenuStrip.Items.IndexOf(toolsToolStripMenuItem), customItem);
                    }
                }
            }
        }

        private void removeCustomMenu(ToolStripItem[] customMenuItems) {
            // Items are matched by reference, and items not found in the base menu are skipped. A
            // second call with the same array therefore changes nothing.
            for (int i = 0; i < customMenuItems.Length; i++) {
                var customItem = customMenuItems[i] as ToolStripMenuItem;
                if (customItem != null) {
                    int idx = _baseMenuStrip.Items.IndexOf(customItem);
                    if (idx >= 0) {
                        _baseMenuStrip.Items.RemoveAt(idx);
                    }
                }
            }
        }

        private void loadCustomToolStrips() {
            // Clear also removes the standard tool strip, which is added back at the end of the
            // method.
            toolStripContainer1.TopToolStripPanel.Controls.Clear();
            customToolStripContainer.TopToolStripPanel.Controls.Clear();
            customToolStripContainer.Visible = false;

            // Where keeps the array order, so the strips are added as slot 0, 1, 2, which is
            // CustomToolStrip3 first.
            var toolStrips = _customToolStrips.Where(toolStrip => toolStrip != null).ToList();
            // move tool strips to custom container if total number of visible items is more than 5
            var container = toolStripContainer1;
            // The tool strips move to the custom container when all their visible items together
            // number more than 5. For example, strips with 3 and 3 visible items give 6, so they
            // move. Strips with 2 and 3 give 5, so they stay.
            if (toolStrips.Sum(strip => strip.Items.Cast<ToolStripItem>().Count(i => i.Visible)) > 5) {
                container = customToolStripContainer;
                customToolStripContainer.Visible = true;
            }
            foreach (var strip in toolStrips) {
                container.TopToolStripPanel.Controls.Add(strip);
            }
            // always add standard tool strip
            toolStripContainer1.TopToolStripPanel.Controls.Add(_standardToolStrip);
        }

        private void resetStatusBar() {
            _textStatusPanel.Text = "Ready";
        }

        /// <summary>
        /// The title is the product name, followed by the project name and a read-only marker when
        /// a project is open.
        /// </summary>
        protected virtual void setText(IProject project) {
            // With an open read-only project named Test, the title becomes the product name, then
            // " - Test (Read Only)". With no project, it is the product name alone.
            Text = project == null ? Application.ProductName : Application.ProductName + " - " + project.Name + (project.ReadOnly ? " (Read Only)" : "");
        }

        /// <summary>
        /// Handlers on the old items are removed before clearing, so the old items do not keep
        /// calling recentProjectMenuItem_Click. The entries are numbered from 1, in the order the
        /// service returns them.
        /// </summary>
        private void updateRecentProjects() {
            foreach (ToolStripItem tmi in recentProjectsToolStripMenuItem.DropDownItems) {
                tmi.Click -= recentProjectMenuItem_Click;
            }
            recentProjectsToolStripMenuItem.DropDownItems.Clear();

            if (_projectService != null) {
                // Numbering starts at 1 and increases for each file. With files Alpha.x and
                // Beta.x, the entries read "1 Alpha" and "2 Beta".
                int i = 1;
                foreach (string filename in _projectService.GetRecentProjects()) {
                    var text = (i++) + " " + Path.GetFileNameWithoutExtension(filename); 
                    // Tag holds the full path that recentProjectMenuItem_Click reads back, and the
                    // tooltip shows that same path.
                    var tmi = new ToolStripMenuItem {
                                                        Text = text,
                                                        Tag = filename,
                                                        ToolTipText = filename
                                                    };
                    tmi.Click += recentProjectMenuItem_Click;
                    recentProjectsToolStripMenuItem.DropDownItems.Add(tmi);
                }
            }
        }

        #endregion

        #region Event handlers

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e) {
            ExecuteCommand(new AboutCommand());
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e) {
            // The cast assumes the active project is a Project. Any other IProject implementation
            // throws InvalidCastException here, and the same applies to the other project
            // commands.
            ExecuteCommand(new CloseProjectCommand((Project)_project));
        }

        private void commandManager_Changed(object sender, EventArgs e) {
        }

        protected virtual void contentsToolStripMenuItem_Click(object sender, EventArgs e) {
            HeurekaHelp.ShowHelp(this, HelpNavigator.TableOfContents);
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e) {
            ExecuteCommand(new DeleteProjectCommand((Project)_project));
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e) {
            // Close raises FormClosing, so unsaved changes can still stop the exit.
            Close();
        }

        private void hideAllToolStripMenuItem_Click(object sender, EventArgs e) {
            _dockingManager.HideAllContents();
        }

        private void heurekaWikiToolStripMenuItem_Click(object sender, EventArgs e) {
            HeurekaHelp.ShowHeurekaWikiPage(null, string.Empty, null);
        }

        /// <summary>
        /// The docking layout and both settings stores are saved only after the close has been
        /// confirmed.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e) {
            // FormClosed runs only if FormClosing was not cancelled, so the layout and settings
            // are saved only for a close that goes through.
            FormIsClosing = true;
            DockingHelper.SaveDocking(_dockingManager);
            Settings.Default.Save();
            AppSettingsManager.SaveSettings();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
            // If the user cancels at the unsaved-changes check, the form stays open and
            // ProjectClosing is not raised.
            e.Cancel = !ProjectChecker.CheckForUnsavedChanges();

            // ProjectClosing is raised with the project that is still open, so handlers can save
            // or release it.
            if (!e.Cancel) {
                projectClosing();
            }
        }

        /// <summary>
        /// The startup order matters. The command manager and status handler are set up first.
        /// Controls are created before docking, because addDefaultContent uses _outputControl.
        /// Menus and tool strips are loaded before changeProject opens the start page. The saved
        /// layout is loaded last, so OverrideDocking can adjust it.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e) {
            // The docking manager does not exist yet at this point, so only the form's style is
            // set.
            changeStyle(VisualStyle.IDE);
            initializeApplication();
            createControls();
            initializeDocking();
            loadCustomMenu();
            loadCustomToolStrips();
            changeProject();
            updateRecentProjects();

            // The update menu item is turned visible here at Load time.
            _checkUpdateToolStripMenuItem.Visible = true;

            DockingHelper.LoadDocking(this, _dockingManager);

            OverrideDocking();

            var appSettings = AppSettingsManager.Settings<GeneralAppSettings>();
            // The automatic check passes false, so no "already up to date" box appears at startup.
            if (appSettings != null && appSettings.CheckForUpdates) {
                checkForUpdate(false);
            }

            if (isProjectPrimedForLoading()) {
                loadPrimedProject();
            }
        }

        public void NewProject() {
            // The base versions of GetProjectStarts and GetForestImporters return empty lists.
            // Subclasses supply the project start types and forest importers the wizard offers.
            ExecuteCommand(new NewProjectCommand(this, GetProjectStarts(), GetForestImporters(), this));
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e) {
            NewProject();
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e) {
            ExecuteCommand(new OpenProjectCommand(this));
        }

        private void outputWindowToolStripMenuItem_Click(object sender, EventArgs e) {
            executeViewOutputWindowCommand();
        }
        /// <summary>
        /// For calls from a background worker thread
        /// </summary>
        protected void ExecuteViewOutputWindowCommand(object sender, EventArgs e) {
            if (InvokeRequired) {
                // Invoke is synchronous, so the raising thread waits until the pane has been
                // opened. The array holds the handler's two arguments.
                Invoke(new EventHandler(ExecuteViewOutputWindowCommand), new[] {sender, e});
                return;
            }
            executeViewOutputWindowCommand();
        }
        private void executeViewOutputWindowCommand() {
             // The factory always returns the same _outputControl, so reopening the pane shows the
             // same output control.
             ExecuteCommand(new OpenContentPageCommand(_dockingManager, Resources.OutputPageName, State.DockBottom,
                                                      () => _outputControl));
        }

        /// <summary>
        /// Uses BeginInvoke, so a worker thread that raises PropertyChanged is not blocked. The
        /// title changes only when the project's Name changes.
        /// </summary>
        private void project_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (InvokeRequired) {
                BeginInvoke(new PropertyChangedEventHandler(project_PropertyChanged), new object[] {sender, e});
                return;
            }
            // The status handler is updated on every property change, not only on Name, so the
            // save items follow the project's changed state.
            _projectStatusHandler.UpdateStatus((Project)_project);
            if (sender is IProject && e.PropertyName == "Name") {
                setText(_project);
            }
        }

        private void projectService_ActiveProjectChanged(object sender, EventArgs e) {
            changeProject();
        }

        private void projectService_RecentProjectsChanged(object sender, EventArgs e) {
            updateRecentProjects();
        }

        /// <summary>
        /// The start page's help navigation is cancelled and the URL opens in its own tab instead.
        /// </summary>
        private void startPage_OpeningHelpPage(object sender, WebBrowserNavigatingEventArgs e) {
            // Each help link opens in a new WebBrowser tab titled with the URL text.
            ExecuteCommand(new OpenTabPageCommand(_tabbedGroups, e.Url.OriginalString, () => new WebBrowser() {Url = e.Url}));
            // Cancelling stops the start page's own browser from leaving its page.
            e.Cancel = true;
        }

        private void recentProjectMenuItem_Click(object sender, EventArgs e) {
            var tmi = sender as ToolStripMenuItem;
            if (tmi == null) {
                return;
            }
            // Tag holds the full path stored by updateRecentProjects.
            string filename = (string)tmi.Tag;
            // A recent project that no longer exists gets a message, and the list is rebuilt.
            // Whether the entry disappears depends on the project service.
            if (!File.Exists(filename)) {
                var sb = new StringBuilder();
                sb.AppendLine("Selected project could not be found.").AppendLine().AppendLine(
                    "Try to browse for the desired project using Open in the File menu");
                MessageBox.Show(sb.ToString(), Application.ProductName, MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
                updateRecentProjects();
            } else {
                ExecuteCommand(new OpenProjectCommand(this, filename,this,true));
            }
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e) {
            _commandManager.Redo();
        }

        private void resetWindowLayoutToolStripMenuItem_Click(object sender, EventArgs e) {
            // Resetting removes only auto-hidden panes and docks the output pane at the bottom
            // again. Visible panes that are not auto-hidden stay where they are.
            addDefaultContent();
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e) {
            ExecuteCommand(new SaveProjectCommand((Project)_project));
        }

        private void startPageToolStripMenuItem_Click(object sender, EventArgs e) {
            ExecuteCommand(new OpenTabPageCommand(_tabbedGroups, Resources.StartPageName, () => _startPage) { TabIndex = 0});
        }

        private void showAllToolStripMenuItem_Click(object sender, EventArgs e) {
            _dockingManager.ShowAllContents();
        }

        private void undoToolStripMenuItem_Click(object sender, EventArgs e) {
            _commandManager.Undo();
        }

        /// <summary>
        /// Progress reporting must be called on the UI thread. These methods do not marshal the
        /// call themselves.
        /// </summary>
        public void Start(int max) {
            // Value starts at Minimum. After Start(10), ten calls to IncreaseProgress fill the
            // bar.
            progressBar1.Visible = true;
            progressBar1.Maximum = max;
            progressBar1.Value = progressBar1.Minimum;
            progressBar1.Refresh();
        }

        public void IncreaseProgress() {
            // Increment stops at Maximum, so extra calls after the bar is full leave it full.
            progressBar1.Increment(1);
            progressBar1.Refresh();
        }

        public void Stop() {
            progressBar1.Visible = false;
            progressBar1.Refresh();
            _progressStatusPanel.Refresh();
        }

        public void Message(string text) {
            // Unlike the other progress members, this one goes through updateStatus, so it can be
            // called from a worker thread.
            updateStatus(text);
        }

        #endregion

        /// <summary>
        /// A change of interface language only takes effect after a restart. The message is shown
        /// in the newly chosen language.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
            if (propertyChangedEventArgs.PropertyName == "Culture") {
                // The text is chosen by the new Culture value, so a switch to English asks in
                // English and any other language asks in Swedish.
                var message =
                    AppSettingsManager.Settings<InterfaceSettings>().Culture == InterfaceSettings.Language.English
                        ? "Changing the interface language setting will not take affect until you have restarted the application. Restart now?"
                        : "Ändringen av gränssnittets språk börjar inte gälla förrän du startat om applikationen. Starta om nu?";
                var caption =
                    AppSettingsManager.Settings<InterfaceSettings>().Culture == InterfaceSettings.Language.English
                        ? "Restart Required"
                        : "Omstart krävs";
                if (MessageBox.Show(message, caption, MessageBoxButtons.YesNo) == DialogResult.Yes) {
                    Application.Restart();
                }
            }
        }

        protected virtual void _tabbedGroups_PageChanged(TabbedGroups tg, Crownwood.DotNetMagic.Controls.TabPage tp) {
            ToolStripItem[] newControlMenu = null;
            // tp is null when no page is active. In that case null is passed on, and the current
            // page menu is removed.
            if(tp != null && tp.Control is IControlMenu) {
                newControlMenu = ((IControlMenu)tp.Control).GetMainMenuItems();
            } 
            loadControlMenu(newControlMenu);
        }

        protected virtual IEnumerable<IProjectStart> GetProjectStarts() {
            return Enumerable.Empty<IProjectStart>();
        }

        protected virtual IEnumerable<IForestImporter> GetForestImporters() {
            return Enumerable.Empty<IForestImporter>();
        }

        private void _tabbedGroups_Enter(object sender, EventArgs e) {
            ToolStripItem[] newControlMenu = null;
            // This uses the same rule as PageChanged, applied to the active page, so the page's
            // menu comes back when focus returns to the tab area.
            if (_tabbedGroups.ActiveTabPage != null && _tabbedGroups.ActiveTabPage.Control is IControlMenu) {
                newControlMenu = ((IControlMenu)_tabbedGroups.ActiveTabPage.Control).GetMainMenuItems();
            }
            loadControlMenu(newControlMenu);
        }

        /// <summary>
        /// Menus are compared by reference. If a page returns a new array each time, the old items
        /// are removed and the new ones added on every call. Passing null removes the current page
        /// menu.
        /// </summary>
        private void loadControlMenu(ToolStripItem[] controlMenu) {
            // Passing the same array again does nothing. A page that builds a new array on every
            // call gets its items removed and added again on each page change or focus.
            if(controlMenu == _controlMenu) {
                // same as before, do nothing
                return;
            }
            // The old page menu is removed before the new one is added, so two pages' menus never
            // appear at the same time.
            if(_controlMenu!= null) {
                removeCustomMenu(_controlMenu);
            }
            if(controlMenu != null) {
                _controlMenu = controlMenu;
                addCustomMenu(controlMenu,false);
            } else {
                _controlMenu = null;
            }
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e) {
            ExecuteCommand(new SaveProjectAsCommand((Project)_project,_saveAsChangesGuid));
        }

        private void heurekaHelpToolStripMenuItem_Click(object sender, EventArgs e) {
            HeurekaHelp.ShowHelp(this, Resources.HeurekaHelpDocMainPage);
        }

        private void heurekaForumToolStripMenuItem_Click(object sender, EventArgs e) {
            Process.Start(Resources.HeurekaForumUrl);
        }

        private void performanceToolStripMenuItem_Click(object sender, EventArgs e) {
        }

        private void _saveAsZipToolStripMenuItem_Click(object sender, EventArgs e) {
            openSaveAsZipDialog();
        }

        private void _sendViaEmailToolStripMenuItem_Click(object sender, EventArgs e) {
            sendProjectViaEmail();
        }

        private void importProjectToolStripMenuItem_Click(object sender, EventArgs e) {
            openImportProjectDialog();
        }

        private void openSaveAsZipDialog() {
            if (_project == null) {
                return;
            }

            var success = false;
            do {
                // A new dialog is created on each pass. The suggested name is the project file's
                // base name plus .zip, so Plot.proj suggests Plot.zip.
                var saveFileDialog = new SaveFileDialog {
                    AddExtension = true,
                    Filter = ProjectZipFilter,
                    FileName = Path.GetFileNameWithoutExtension(_project.FileName)+".zip"
                };
                if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                    // A separator is appended to both paths before they are compared. A project in
                    // Projects\P rejects Projects\P\sub, but it accepts Projects\P2, because
                    // "Projects\P2\" does not start with "Projects\P\".
                    var originPath = Path.GetDirectoryName(_project.FileName);
                    var targetPath = Path.GetDirectoryName(saveFileDialog.FileName);
                    // The zip may not be saved in the project's own folder or any subfolder. The
                    // user is asked again until they pick another folder or cancel.
                    if (targetPath != null && originPath != null &&
                        (targetPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(
                            originPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar,
                            StringComparison.OrdinalIgnoreCase)) {
                        MessageBox.Show(Resources.MainFormBase_saveZipError_text,
                            Resources.Resources_MainFormBase_saveZipError_title, MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    } else {
                        success = true;
                        saveZip(saveFileDialog.FileName);
                    }
                } else {
                    // Cancelling the dialog ends the loop without saving.
                    success = true;
                }
            } while (!success);
        }

        private void saveZip(string filename) {
            try {
                // save first
                ExecuteCommand(new SaveProjectCommand((Project)_project));
                var project = (Project)_project;
                // The project file stream is closed while the zipper runs and reopened afterwards.
                // The stream is reopened even if zipping throws.
                project.CloseFileStream();
                try {
                    new ProgressForm(new ProjectZipper((Project)_project, filename)).ShowDialog(this);
                } finally {
                    project.OpenFileStream();
                }
            } catch (Exception exc) {
                // Every exception from saving, closing the file stream or zipping ends up in this
                // dialog.
                new ErrorDialog(exc, true).ShowDialog();
            }
        }

        private void sendProjectViaEmail() {
            if (_project == null) {
                return;
            }
            try {
                ExecuteCommand(new SaveProjectCommand((Project)_project));
                ((Project)_project).CloseFileStream();
                try {
                    new MailWizard(_project).ShowDialog(this);
                } finally {
                    ((Project)_project).OpenFileStream();
                }
            } catch (Exception exc) {
                new ErrorDialog(exc, true).ShowDialog();
            }
        }

        private void openImportProjectDialog() {
            var openFileDialog = new OpenFileDialog {AddExtension = true, Filter = ProjectZipFilter, Multiselect = false};
            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                try {
                    // A null file name means no project was imported, and nothing more happens.
                    var filename = ProjectImporter.ImportProject(openFileDialog.FileName);
                    if (filename != null) {
                        var result = MessageBox.Show(Resources.MainFormBase_Import_succeeded_text,
                            Resources.MainFormBase_Import_succeeded_caption, MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question);
                        if(result == DialogResult.Yes) {
                            // The imported project opens with the same arguments as a
                            // recent-project entry.
                            ExecuteCommand(new OpenProjectCommand(this, filename, this, true));
                        }
                    }
                } catch (Exception exc) {
                    new ErrorDialog(exc, true).ShowDialog();
                }
            }
        }

        private void projectClosing() {
            if (ProjectClosing != null) {
                // The event carries _project as it is at the time of the call, which callers
                // ensure is still the old project.
                ProjectClosing(this, new ProjectEventArgs(_project));
            }
        }

        private void installSQLExpressToolStripMenuItem_Click(object sender, EventArgs e) {
            // The two install items differ only in the flag passed to SqlDownloadDialog.
            new SqlDownloadDialog(false).ShowDialog();
        }

        private void settingsToolStripMenuItem1_Click(object sender, EventArgs e) {
            new AppSettingsDialog().ShowDialog();
        }

        /// <summary>
        /// Switches between English and Swedish, then saves. The PropertyChanged handler asks
        /// whether to restart.
        /// </summary>
        private void changeToLanguageToolStripMenuItem_Click(object sender, EventArgs e) {
            var lang = AppSettingsManager.Settings<InterfaceSettings>().Culture;
            // Any culture other than English switches to English, so the item only switches
            // between the two languages.
            AppSettingsManager.Settings<InterfaceSettings>().Culture = lang == InterfaceSettings.Language.English
                ? InterfaceSettings.Language.Swedish
                : InterfaceSettings.Language.English;
            AppSettingsManager.SaveSettings();
        }

        private void _checkUpdateToolStripMenuItem_Click(object sender, EventArgs e) {
            checkForUpdate(true);
        }

        private void installSQLLocalDBToolStripMenuItem_Click(object sender, EventArgs e) {
            new SqlDownloadDialog(true).ShowDialog();
        }

        private void _applyTemplateToolStripMenuItem_Click(object sender, EventArgs e) {
            string path;
            // A cancelled file choice returns false, and the template is applied to the service's
            // active project.
            if (_projectService != null && TemplateManager.SelectTemplateFromFile(this, out path)) { 
                TemplateManager.LoadFromTemplate(_projectService.ActiveProject, path);
            }
        }

        private void _saveAsTemplateToolStripMenuItem_Click(object sender, EventArgs e) {
            var dialog = new SaveFileDialog();
            var templateDir = AppSettingsManager.Settings<DirectorySettings>().GetCommonSubDirectory("Templates");
            // The templates folder is created if it is missing, so the dialog can open in it.
            Directory.CreateDirectory(templateDir);
            dialog.InitialDirectory = templateDir;
            // The extension is used for both the label and the pattern. An extension "x" gives the
            // filter "*.x|*.x".
            dialog.Filter = "*." + TemplateManager.TemplateExtension + "|*." + TemplateManager.TemplateExtension;
            if (dialog.ShowDialog(this) == DialogResult.OK) {
                // Cancelling the price list dialog drops the save even though a file name was
                // chosen.
                var pricelistDialog = new IncludePricelistsInTemplateDialog(_project);
                if (pricelistDialog.ShowDialog(this) == DialogResult.OK) {
                    TemplateManager.SaveToTemplate(_project, dialog.FileName, pricelistDialog.IncludePricelists);
                }
            }
        }

        // load a project that was saved for loading on the next run (for example after an update)
        private bool isProjectPrimedForLoading() {
            // A project is loaded at startup only if a path was set and the file still exists.
            return ProgramBase.ProjectToLoadOnStartup != null && File.Exists(ProgramBase.ProjectToLoadOnStartup);
        }
        private void loadPrimedProject() {
            // The service is fetched directly here rather than through _projectService. The loaded
            // project reaches the form through ActiveProjectChanged.
            Service<IProjectService>.Get().LoadProject(ProgramBase.ProjectToLoadOnStartup, false, false, null,true);
        }

        protected override void Dispose(bool disposing) {
            // components holds the ErrorProvider. The other controls are disposed through the
            // form's control tree by base.Dispose.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control and wires the handlers for Load, FormClosing, FormClosed, menu
        /// clicks and the tab group's PageChanged and Enter events. The base menu order File, Edit,
        /// View, Tools, window, Help matters, because custom menus are inserted relative to Tools.
        /// </summary>
        private void InitializeComponent() {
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
            _tabbedGroups.Style = VisualStyle.IDE;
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
            _standardToolStrip.Items.AddRange(new ToolStripItem[] {
                newToolStripButton,
                openToolStripButton,
                saveToolStripButton,
                deleteProjectToolStripButton});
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
            _baseMenuStrip.Items.AddRange(new ToolStripItem[] {
                fileToolStripMenuItem,
                editToolStripMenuItem,
                viewToolStripMenuItem1,
                toolsToolStripMenuItem,
                toolStripMenuItem1,
                helpToolStripMenuItem});
            resources.ApplyResources(_baseMenuStrip, "_baseMenuStrip");
            _baseMenuStrip.Name = "_baseMenuStrip";
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                newToolStripMenuItem,
                openToolStripMenuItem,
                toolStripSeparator,
                closeToolStripMenuItem,
                toolStripSeparator11,
                deleteToolStripMenuItem,
                toolStripSeparator3,
                saveToolStripMenuItem,
                saveAsToolStripMenuItem,
                toolStripSeparator1,
                templatesToolStripMenuItem,
                toolStripSeparator2,
                importProjectToolStripMenuItem,
                _exportProjectToolStripMenuItem,
                toolStripSeparator6,
                recentProjectsToolStripMenuItem,
                exitToolStripSeparator,
                exitToolStripMenuItem});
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
            templatesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                _saveAsTemplateToolStripMenuItem,
                _applyTemplateToolStripMenuItem});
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
            _exportProjectToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                _saveAsZipToolStripMenuItem,
                _sendViaEmailToolStripMenuItem});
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
            viewToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
                outputWindowToolStripMenuItem,
                startPageToolStripMenuItem});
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
            toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                settingsToolStripMenuItem1});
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
            toolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
                resetWindowLayoutToolStripMenuItem,
                showToolStripMenuItem});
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
            showToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                showAllToolStripMenuItem,
                hideAllToolStripMenuItem});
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
            helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                heurekaHelpToolStripMenuItem,
                heurekaForumToolStripMenuItem,
                heurekaWikiToolStripMenuItem,
                installSQLExpressToolStripMenuItem,
                installSQLLocalDBToolStripMenuItem,
                _checkUpdateToolStripMenuItem,
                toolStripSeparator5,
                aboutToolStripMenuItem,
                changeToLanguageToolStripMenuItem});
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
            statusBarControl1.StatusPanels.AddRange(new StatusPanel[] {
                _textStatusPanel,
                _progressStatusPanel});
            statusBarControl1.Style = VisualStyle.IDE;
            // 
            // _textStatusPanel
            // 
            resources.ApplyResources(_textStatusPanel, "_textStatusPanel");
            _textStatusPanel.AutoSizing = StatusBarPanelAutoSize.Spring;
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
            Style = VisualStyle.IDE;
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
    }
}
