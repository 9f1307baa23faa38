/*
 * Shows the initial state of a project in three tabs: an overview control, a map built the first
 * time its tab is opened, and a details table. A toolstrip sits above the tabs, and which of its
 * buttons are visible depends on the selected tab. Everything runs through the InitialStateManager
 * passed to the constructor. A manager state change, a details-control mode change, a
 * domain-template change and a new column choice all end in loadDetails, which refills the table
 * on the UI thread. The domain combo box turns the user's pick into the manager's FilterDomain.
 * Switching tabs or showing the tabs runs a background check that offers to calculate a missing
 * initial state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using static Teldevex.Heureka.DomainLayer.Forest.TreeCollection;
using Teldevex.Heureka.DomainLayer.GIS.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    public partial class InitialStateContainerControl : UserControl
    {
        /// <summary>
        /// Key under which the chosen detail columns are saved and loaded, so a new instance of
        /// this control reopens with the columns last picked.
        /// </summary>
        private const string storeIdentifier = "InitialState";
         
        /// <summary>
        /// Raised with this control as sender whenever the map control reports new buffer zone
        /// results; the string array is passed on unchanged.
        /// </summary>
        public event EventHandler<string[]> OnNewBufferZoneResults; 

        /// <summary>
        /// Taken from the environment service once in the constructor; the initial-state
        /// calculation runs as a command through it.
        /// </summary>
        private CommandManager _commandManager;

        private InitialStateManager _initialStateManager;
        /// <summary>
        /// Created once and reused: the details tab hosts this same instance, and loadDetails fills
        /// or clears it.
        /// </summary>
        private InitialStateDetailsControl _initialStateViewerControl;
        /// <summary>
        /// Selected detail columns, each property mapped to its species group codes. It starts from
        /// the saved selection, falls back to the defaults when that is empty, and is replaced when
        /// the user picks columns.
        /// </summary>
        IDictionary<System.Reflection.PropertyInfo, IList<SpeciesGroupCode>> _detailResultTypes;




        /// <summary>
        /// Native message send, used only to post a mouse-leave message to the combo box after its
        /// drop-down closes.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        private const int WM_MOUSELEAVE = 0x2A3;

        /// <summary>
        /// Template whose ForestDomainChanged event is currently handled; listenToDomainTemplate
        /// keeps at most one template subscribed.
        /// </summary>
        private ForestDomainTemplate? _currentTemplate;

        private ForestDataOverviewControl? _forestDataOverview;

        /// <summary>
        /// Domains the filter is built from; null stands for no filter, which is what picking the
        /// all-domains entry sets.
        /// </summary>
        List<ForestDomain>? _selectedDomains;
        /// <summary>
        /// Last confirmed multi-select dialog choice, held as objects because the dialog works on
        /// object lists; it is reset to empty every time the combo box is rebuilt.
        /// </summary>
        List<object>? _previouslySelectedDomains;  

        public InitialStateContainerControl(InitialStateManager initialStateManager)
        {
            // The manager is dereferenced throughout, so a null one is refused at once instead of
            // failing later in an event handler.
            if (initialStateManager == null)
                throw new ArgumentNullException("initialStateManager");

            // Must run before anything below, because the event wiring, listenToDomainTemplate and
            // loadDetails all touch designer controls.
            InitializeComponent();
             
            _commandManager = Service<IEnvironmentService>.Get().CommandManager;

            _initialStateManager = initialStateManager;
            _initialStateManager.InitialStateChanged += InitialStateContainerControl_InitialStateChanged;
            _initialStateViewerControl = new InitialStateDetailsControl();
            _initialStateViewerControl.SelectStandsModeChange += _initialStateViewerControl_SelectStandsModeChange;
            tabControl1.VisibleChanged += tabControl1_VisibleChanged;
            // Reads the selection saved by selectColumnsToolStripButton_Click under the same store
            // identifier; when nothing has been saved, the defaults are used instead.
            _detailResultTypes = Forest.UI.SelectPropertiesControl.GetLastSelectedProperties(null, storeIdentifier);
            if (_detailResultTypes.Count == 0)
                _detailResultTypes = Forest.UI.SelectPropertiesControl.GetDefaultProperties(null, storeIdentifier);

            // Get the active template from the underlying project
            ForestDomainTemplate? activeTemplate = _initialStateManager.Project.GetItems(typeof(ForestDomainTemplate)).Cast<ForestDomainTemplate>().FirstOrDefault(t => t.Active);

            // Listen to changes on the project
            ((INotifyPropertyChanged)_initialStateManager.Project).PropertyChanged += new PropertyChangedEventHandler(Project_PropertyChanged);


            // Subscribes to the active template, which may be null, and fills the domain combo
            // box. With no active template the box holds only the two fixed entries.
            listenToDomainTemplate(activeTemplate);

            // Load the details
            loadDetails();
        }

        private void Project_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only activation of a template is handled; a template turning inactive leaves the
            // current subscription and combo box unchanged.
            if (sender is ForestDomainTemplate template)
            {

                if (e.PropertyName == "Active")
                {
                    if (template.Active)
                    {
                        // The handler is detached first so that moving to the all-domains entry
                        // does not push a filter change to the manager while the combo box is
                        // about to be rebuilt.
                        stopListenToForestDomainCombo();
                        _forestDomainComboBox.SelectedIndex = 1;
                        listenToDomainTemplate(template);
                    }
                }
            }

        }

        private void _initialStateViewerControl_SelectStandsModeChange(object sender, EventArgs e)
        {

            // The event can arrive on another thread, so the same handler is re-run on the UI
            // thread before the details are reloaded.
            if (InvokeRequired)
            {
                Invoke(new EventHandler(_initialStateViewerControl_SelectStandsModeChange), new object[] { sender, e }); ;
                return;
            }

            loadDetails();

        }

        private void InitialStateContainerControl_InitialStateChanged(object? sender, EventArgs e)
        {

            // The manager may raise this from a worker thread; Invoke re-enters the handler on the
            // UI thread and blocks until it finishes.
            if (InvokeRequired)
            {
                Invoke(new EventHandler(InitialStateContainerControl_InitialStateChanged), new object[] { sender, e }); ;
                return;
            }

            loadDetails();
        }

        private void listenToDomainTemplate(ForestDomainTemplate? template)
        {
            // Unsubscribing the old template first means changes in a template that is no longer
            // active never reach this control.
            if (_currentTemplate != null)
                _currentTemplate.ForestDomainChanged -= onForestDomainChanged;

            if (template != null)
                template.ForestDomainChanged += onForestDomainChanged;

            _currentTemplate = template;
            updateForestDomainComboBox();
        }

        private void onForestDomainChanged(object? sender, ForestDomainTemplate.ForestDomainChangedEventArgs e)
        {
            // The domain list has changed, so the combo box is rebuilt; this also resets the
            // selection to all domains.
            updateForestDomainComboBox();

            // loadDetails marshals itself back to the UI thread with Invoke, so this thread mainly
            // keeps the event sender from waiting on the table refresh.
            Thread loadDetailsThread = new Thread(loadDetails);
            loadDetailsThread.Start();
        }

        private void loadDetails()
        {

            // Callers include a plain Thread, so the work is always redirected to the UI thread
            // before any control is touched.
            if (InvokeRequired)
            {
                Invoke(new System.Action(loadDetails));
                return;
            }

            // If an initial state exists, the table is loaded and the status strip is hidden;
            // otherwise the table is cleared and the strip is shown, so the strip is visible only
            // while there is no initial state.
            if (_initialStateManager.InitialStateExists(true))
            {

                // Get the active template from the underlying project
                ForestDomainTemplate? activeTemplate = _initialStateManager.Project.GetItems(typeof(ForestDomainTemplate)).Cast<ForestDomainTemplate>().FirstOrDefault(t => t.Active);

                _initialStateViewerControl.LoadDetails(_initialStateManager.InitialStateSimulation(), _detailResultTypes, activeTemplate);
                statusStrip1.Visible = false;
            }
            else
            {
                _initialStateViewerControl.ClearDetails();
                statusStrip1.Visible = true;
            }

        }

        /// <summary>
        /// Finds the tab by its Name key and docks the control into it; passing null leaves the tab
        /// empty, which is how the map tab starts.
        /// </summary>
        private void openTabPage(string tabName, Control? control)
        {

            // Tryk on tabcontrol
            TabPage tab = tabControl1.TabPages[tabName];

            // Now, show the control in the tab
            if (control != null)
            {
                tab.Controls.Add(control);
                control.Dock = DockStyle.Fill;
            }

        }


        private ForestDataOverviewControl getForestDataOverView()
        {
            return new ForestDataOverviewControl(_initialStateManager);
        }

        private Control getMap()
        {
            // Each call creates a new map, so tabControl1_SelectedIndexChanged makes sure this
            // runs only while the map tab is still empty.
            MapControlSingle control = new MapControlSingle(_initialStateManager);
            control.OnNewBufferZoneResults += onNewBufferZoneResults;
            return control;
        }

        private void onNewBufferZoneResults(object? sender, string[] e)
        {
            // Passes the map's results on to listeners of this control, with this control as
            // sender.
            OnNewBufferZoneResults?.Invoke(this, e);
        }

        private Control getTable()
        {
            // Returns the shared details instance rather than a new control, so the table shown is
            // the one loadDetails fills.
            return _initialStateViewerControl;
        }



        private void calculateInitialStateToolStripButton_Click(object sender, EventArgs e)
        {

            // Validate
            if (_initialStateManager.AnalysisArea.SelectedTreatmentUnitCount == 0)
            {
                // Without any selected treatment units there is nothing to calculate, so the user
                // is told and no command runs.
                MessageBox.Show(Properties.Resources.ForestDataOverviewControl_No_treatment_units_selected, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Query user
            if (MessageBox.Show(Properties.Resources.InitialStateContainerControl_initStateWillBeCalculated, Properties.Resources.GenerateInitialStateCommand_dlgTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
            {
                // Runs only after the user confirms with OK; Cancel leaves the current state
                // alone.
                calculateInitialState();
            }
        }

        private void calculateInitialState()
        {
            try
            {
                // The wait cursor is restored in the finally block, so it also resets when the
                // command throws.
                Cursor = Cursors.WaitCursor;
                _commandManager.ExecuteCommand(new GenerateInitialStateCommand(_initialStateManager, null, false, false));
            }
            finally
            {
                Cursor = Cursors.Default;
            }

        }

        private void InitialStateContainerControl_Load(object? sender, EventArgs e)
        {

            // With no active project the tabs stay empty and the toolstrip and combo box are not
            // updated.
            IProject? project = Service<IProjectService>.Get().ActiveProject;
            if (project == null)
                return;

            // One control per tab
            _forestDataOverview = getForestDataOverView();
            openTabPage("overviewTabPage", _forestDataOverview);

            // The map tab is left empty here; its control is built the first time the tab is
            // selected.
            openTabPage("mapTabPage", null);
            openTabPage("detailsTabPage", getTable());

            // Update state
            updateToolstripVisibility();
            updateForestDomainComboBox();

        }

        /// <summary>
        /// Shows the columns button only on the details tab, and the overview actions and domain
        /// filter only on the overview tab. The add-graph button is always hidden, and the
        /// calculate and help buttons are never changed here.
        /// </summary>
        private void updateToolstripVisibility()
        {
            selectColumnsToolStripButton.Visible = tabControl1.SelectedTab == detailsTabPage;
            _addGraphButton.Visible = false;
            _showDiagramTreeButton.Visible = tabControl1.SelectedTab == overviewTabPage;
            _configureAgeClassButton.Visible = tabControl1.SelectedTab == overviewTabPage;
            _configureSIClassButton.Visible = tabControl1.SelectedTab == overviewTabPage;
            _forestDomainComboBox.Visible = tabControl1.SelectedTab == overviewTabPage;
        }

        private void updateForestDomainComboBox()
        {

            // Clearing and refilling the items would otherwise raise SelectedIndexChanged and push
            // filter changes; the handler is attached again at the end.
            stopListenToForestDomainCombo();

            // Populate the forest domains
            _forestDomainComboBox.Items.Clear();

            _previouslySelectedDomains = new List<object>();

            // Both the NameValuePair entries and ForestDomain items are displayed through their
            // Name member.
            if (_forestDomainComboBox.ComboBox != null)
                _forestDomainComboBox.ComboBox.DisplayMember = "Name";

            // first select multi option
            _forestDomainComboBox.Items.Add(new NameValuePair(Properties.Resources.ComboBox_selectMultiple, null));
            // Layout relied on by the selection handler: index 0 opens the multi-select dialog,
            // index 1 means all domains, and index 2 onward holds the template's domains. An extra
            // multi-selection entry may later be appended at the end.
            NameValuePair allDomainsValue = new NameValuePair(Properties.Resources.InitialStateContainerControl_AllDomains, null);
            _forestDomainComboBox.Items.Add(allDomainsValue);

            if (_currentTemplate != null)
            {
                foreach (ForestDomain domain in _currentTemplate.ForestDomains)
                {
                    _forestDomainComboBox.Items.Add(domain);
                }
            }

            // The rebuild always shows all domains, and a domain filter in use is cleared to
            // match it.
            _forestDomainComboBox.SelectedItem = allDomainsValue;
            if (_selectedDomains != null)
            {
                _selectedDomains = null;
                _initialStateManager.FilterDomain = null;
            }

            // Resizes the box to fit the newly added names.
            ComboBoxWidthHelper.FixWidth(_forestDomainComboBox);


            startListenToForestDomainCombo();

        }

        private void startListenToForestDomainCombo()
        {
            _forestDomainComboBox.SelectedIndexChanged += onForestDomainChanged;
        }

        private void stopListenToForestDomainCombo()
        {
            _forestDomainComboBox.SelectedIndexChanged -= onForestDomainChanged;
        }

        private void onForestDomainChanged(object? sender, EventArgs e)
        {
            var cont = true;

            // Index 0 opens a dialog listing the template's domains, with the last confirmed
            // choice preselected.
            if (_forestDomainComboBox.SelectedIndex == 0 && _currentTemplate != null)
            {
                // Multi selection
                // Select domains from a list
                using SelectMultiDialog dialog = new SelectMultiDialog(new List<object>(_currentTemplate.ForestDomains), "Name");
                dialog.SelectedValues = _previouslySelectedDomains;

                if (!dialog.ShowDialog().Equals(DialogResult.OK))
                {
                    // Cancel falls back to the previous confirmed choice, so the filter is set
                    // again from that choice. With no such choice the current filter is kept.
                    if (_previouslySelectedDomains.Count > 0)
                        _selectedDomains = _previouslySelectedDomains.Cast<ForestDomain>().ToList();
                    else
                    {
                        _selectedDomains ??= _currentTemplate.ForestDomains.ToList();
                        cont = false;
                    }
                }
                else
                {
                    IList<object> domains = dialog.SelectedValues;
                    _selectedDomains = domains.Cast<ForestDomain>().ToList();
                    // The dialog's list is kept so it can be preselected the next time the dialog
                    // opens.
                    _previouslySelectedDomains = (List<object>)domains;
                }
                // The handler is detached while the selected item changes below, so those changes
                // do not re-enter this method.
                stopListenToForestDomainCombo();

                // Selection string
                var selectionString = _selectedDomains.Count + " " + Properties.Resources.ComboBox_domainsSelected;

                // Remove last selection in combo box
                var oldValue = _forestDomainComboBox.Items[_forestDomainComboBox.Items.Count - 1] as NameValuePair;
                // At most one multi-selection entry is kept: an earlier one at the end of the list
                // is removed before a new selection is shown.
                if (oldValue != null && oldValue.Value is List<ForestDomain>)
                    _forestDomainComboBox.Items.RemoveAt(_forestDomainComboBox.Items.Count - 1);

                // Shows the result in the box. A single domain selects its own entry, and picking
                // every domain selects the all-domains entry, though the filter then gets the full
                // list rather than null. Any other count, including zero, adds a summary entry.
                // For example, with five domains and three picked, the entry "3 …" is appended at
                // index 7 and selected.
                if (_selectedDomains.Count == 1 && _forestDomainComboBox.Items.Contains(_selectedDomains[0]))
                {
                    _forestDomainComboBox.SelectedItem = _selectedDomains[0];
                }
                else if (_selectedDomains.Count == _currentTemplate.ForestDomains.Count)
                {
                    _forestDomainComboBox.SelectedIndex = 1;
                }
                else
                {
                    _forestDomainComboBox.Items.Add(new NameValuePair(selectionString, _selectedDomains));
                    _forestDomainComboBox.SelectedIndex = _forestDomainComboBox.Items.Count - 1;
                }

                startListenToForestDomainCombo();
            }
            else
            {
                var handled = false;

                // Index 1, the all-domains entry, and any item that is neither a domain nor a
                // NameValuePair fall through as unhandled and clear the filter below.
                if (_forestDomainComboBox.SelectedIndex > 1)
                {
                    ForestDomain? domain = _forestDomainComboBox.SelectedItem as ForestDomain;
                    if (domain != null)
                    {
                        handled = true;

                        // Reselecting the single domain that is already the filter leaves the
                        // manager alone.
                        if (_selectedDomains?.Count == 1 && _selectedDomains?[0] == domain)
                        {
                            cont = false;
                        }
                        else
                        {
                            _selectedDomains = new List<ForestDomain>() { domain };
                        }

                    }
                    else
                    {
                        NameValuePair? selectedItem = _forestDomainComboBox.SelectedItem as NameValuePair;

                        if (selectedItem != null)
                        {
                            handled = true;

                            // The all-domains entry carries a null value, so only a
                            // multi-selection entry gets here with a list. SequenceEqual compares
                            // in order, so the same domains in another order count as a change.
                            var domains = selectedItem.Value as List<ForestDomain>;
                            if (domains != null)
                            {
                                // Continue only if the selection has changed
                                if (_selectedDomains == null || !_selectedDomains.SequenceEqual(domains))
                                    _selectedDomains = domains;
                                else
                                    cont = false;
                            }
                        }


                    }

                }

                if (!handled)
                {
                    // Null means no domain filter; the box is moved back to the all-domains entry.
                    _selectedDomains = null;
                    _forestDomainComboBox.SelectedIndex = 1;
                }
            }

            if (cont)
            {
                // Reached unless the choice matches the current one; it sets null for all domains
                // or the chosen list.
                _initialStateManager.FilterDomain = _selectedDomains;
            }
        }

        private void selectColumnsToolStripButton_Click(object sender, EventArgs e)
        {

            using SelectInititialStateDialog dialog = new SelectInititialStateDialog();
            dialog.StoreIdentifier = storeIdentifier;

            // Set the user defined column alias
            List<Type> resultTypes = new List<Type>(_initialStateManager.GetResultTypes());
            // The manager's result types plus the site, stand, treatment unit and aggregated types
            // are offered as columns.
            resultTypes.Add(typeof(AggregatedValues));
            resultTypes.Add(typeof(SiteData));
            resultTypes.Add(typeof(StandObjectData));
            resultTypes.Add(typeof(TreatmentUnit));
            resultTypes.Add(typeof(TreatmentUnitExternalData));

            var alias = _initialStateManager.AnalysisArea.GetStandRegisterColumnAlias();

            if (alias != null)
                dialog.ResultControl.UserDefinedColumnAlias = alias;

            dialog.ResultControl.Types = ResultCollection.AllowedTypes.InitialResults;
            dialog.ResultControl.ResultVariables.Clear();
            dialog.ResultControl.ResultVariables.Add(resultTypes);
            dialog.ResultControl.BuildTree(null, null);

            dialog.SelectPropertiesControl.LoadLastSelection();

            if (dialog.ShowDialog() == DialogResult.OK)
            {

                // Columns chosen for the Treatment result type come first; any property also
                // picked for the Before type replaces its entry with the Before species groups.
                _detailResultTypes = dialog.ResultControl.GetSelectedProperties(TreatmentUnitResultType.Treatment);

                var beforeTypes = dialog.ResultControl.GetSelectedProperties(TreatmentUnitResultType.Before);
                foreach (System.Reflection.PropertyInfo info in beforeTypes.Keys)
                {
                    _detailResultTypes[info] = beforeTypes[info];
                }

                // Saved under the store identifier set above, which is also the key the
                // constructor reads next time.
                dialog.SelectPropertiesControl.SaveLastSelection(null);

                loadDetails();
            }
        }

        private void checkInitialStateExists()
        {
            ProjectHandling.Project? project = (ProjectHandling.Project?)Service<IProjectService>.Get().ActiveProject;
            if (project == null || project.IsDisposed)
                return;

            AnalysisArea analysisArea = project.GetItem<AnalysisArea>();

            // Pickup results in a background thread
            bool recalculateInitialState = false;
            // Checking for the initial state can be slow, so it runs in DoWork. The answer comes
            // back through the captured flag, and RunWorkerCompleted, on the UI thread, shows the
            // prompt.
            BackgroundWorker bwGenerateExportTables = new BackgroundWorker();
            bwGenerateExportTables.DoWork += new DoWorkEventHandler((o, e) =>
            {
                // No prompt when there is no result database; only a database that lacks the
                // initial state sets the flag.
                if (_initialStateManager.ResultDb != null && !_initialStateManager.InitialStateExists(true))
                {
                    recalculateInitialState = true;
                }
            });
            bwGenerateExportTables.RunWorkerCompleted += new RunWorkerCompletedEventHandler((o, e) =>
            {
                // The user is asked only when forest data is valid and the selected areas hold
                // treatment units. Because every tab switch and show runs this check, the question
                // returns each time while no state exists.
                if (recalculateInitialState && analysisArea.ForestDbValid && analysisArea.TreatmentUnitCountInSelectedAreas > 0 && analysisArea.HasAreas())
                {
                    // ask user
                    DialogResult result = MessageBox.Show(Properties.Resources.InitialStateContainerControl_askIfCalculateInitStateNow, Properties.Resources.GenerateInitialStateCommand_dlgTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        calculateInitialState();
                    }
                }
            });

            // Start the worker
            bwGenerateExportTables.RunWorkerAsync();


        }

        private void tabControl1_SelectedIndexChanged(object? sender, EventArgs e)
        {
            updateToolstripVisibility();

            // The empty-tab test makes the map be built once, on the first visit to its tab.
            if (tabControl1.SelectedTab == mapTabPage && mapTabPage.Controls.Count == 0)
            {
                Control control = getMap();
                control.Dock = DockStyle.Fill;
                mapTabPage.Controls.Add(control);
            }

            checkInitialStateExists();
        }

        private void tabControl1_VisibleChanged(object? sender, EventArgs e)
        {
            // Runs the same check as a tab switch when the tabs become shown; hiding them does
            // nothing.
            if (tabControl1.Visible)
            {
                checkInitialStateExists();
            }
        }

        private void _addGraphButton_Click(object? sender, EventArgs e)
        {

            // Acts on the first control of the overview tab and does nothing when that control is
            // not the overview control.
            ForestDataOverviewControl? control = overviewTabPage.Controls[0] as ForestDataOverviewControl;

            if (control != null)
            {
                control.AddGraph();
            }
        }

        private void _showDiagramTreeButton_Click(object? sender, EventArgs e)
        {
            ForestDataOverviewControl? control = overviewTabPage.Controls[0] as ForestDataOverviewControl;

            if (control != null)
            {
                control.ShowDiagramTree();
            }
        }

        private void _configureAgeClassButton_Click(object? sender, EventArgs e)
        {
            ForestDataOverviewControl? control = overviewTabPage.Controls[0] as ForestDataOverviewControl;

            if (control != null)
            {
                control.ShowConfigureAgeClassDialog();
            }
        }

        private void _configureSIClassButton_Click(object? sender, EventArgs e)
        {
            ForestDataOverviewControl? control = overviewTabPage.Controls[0] as ForestDataOverviewControl;

            if (control != null)
            {
                control.ShowConfigureSIClassDialog();
            }
        }

        private void helpButton_Click(object sender, EventArgs e)
        {

            // Show a custom help (almost same content as the InitialStateControl
            HeurekaHelp.ShowHelp(this, Properties.Resources.InitialStateContainerControl_helpPage);
        }

        /// <summary>
        /// BeginInvoke defers the work until the drop-down has finished closing. Focus then moves
        /// to the toolstrip, and a mouse-leave message is sent to the combo box's native handle so
        /// its open tooltip is dismissed.
        /// </summary>
        private void _forestDomainComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Workaround for bug with tooltips not disappearing
            // http://social.msdn.microsoft.com/Forums/en-US/winforms/thread/61ed5506-5f83-490f-9bfe-6f8eee4abde7/
            // Found a solution that works http://www.codeproject.com/Articles/10951/How-To-Dynamically-Hide-A-TooltipPopup-Window-Aka
            BeginInvoke(
                    new MethodInvoker(
                         delegate
                         {
                             ActiveControl = toolStrip1;
                             if (_forestDomainComboBox.ComboBox != null)
                                 SendMessage(_forestDomainComboBox.ComboBox.Handle, WM_MOUSELEAVE, IntPtr.Zero, IntPtr.Zero);
                         }
                   )
           );


        }


        #region Overloaded methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Detaches from the manager, the project, the template and the details control so a
                // later event does not call into this disposed control; the field is then cleared.
                if (_initialStateManager != null)
                {
                    ((INotifyPropertyChanged)_initialStateManager.Project).PropertyChanged -= Project_PropertyChanged;
                    if (_currentTemplate != null)
                        _currentTemplate.ForestDomainChanged -= onForestDomainChanged;
                    _initialStateViewerControl.SelectStandsModeChange -= _initialStateViewerControl_SelectStandsModeChange;
                    _initialStateManager.InitialStateChanged -= InitialStateContainerControl_InitialStateChanged;
                    _initialStateManager = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

    }
}
