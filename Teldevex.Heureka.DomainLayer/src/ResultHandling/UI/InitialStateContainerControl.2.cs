/*
 * Hosts an initial-state view on three tabs: an overview, a map created on first visit, and a
 * details table, with a toolbar whose buttons change with the selected tab. Events from the
 * initial state manager, the details control and the active forest domain template all end in
 * loadDetails, which moves onto the UI thread and then either loads or clears the details,
 * depending on whether an initial state exists. A domain combo box lists two fixed entries
 * followed by the active template's domains. Its selection, including picks from a multi-select
 * dialog, becomes the manager's FilterDomain, and rebuilding the combo clears that filter.
 * Switching tabs or showing the tab control checks in the background for a missing initial state
 * and may offer to compute it through the command manager.
 */
namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    using Forest;
    using Forest.TreeCollection;
    using Forest.UI;
    using ForestDomainHandling;
    using GIS.UI;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Threading;
    using System.Runtime.InteropServices;

    public partial class InitialStateContainerControl : UserControl
    {
        #region Constants
        /// <summary>
        /// Key under which the chosen detail columns are stored and read back, shared by the
        /// constructor's lookups and the column selection dialog.
        /// </summary>
        private const string storeIdentifier = "InitialState";
        #endregion

        /// <summary>
        /// Domains that filter the initial state; null means no filter, which the combo shows as
        /// "all domains".
        /// </summary>
        private List<ForestDomainHandling.ForestDomain> _selectedDomains;
        /// <summary>
        /// Selection handed to the multi-select dialog so it reopens with the last choice; reset to
        /// an empty list each time the combo is rebuilt.
        /// </summary>
        private List<object> _previouslySelectedDomains;
        private const int WM_MOUSELEAVE = 0x02A3;
        #region Private fields

        /// <summary>
        /// Pushes the generate command through the environment's command manager rather than
        /// running it directly.
        /// </summary>
        private Teldevex.Heureka.BaseLayer.CommandHandling.CommandManager _commandManager;
        private InitialStateManager _initialStateManager;
        private InitialStateDetailsControl _initialStateViewerControl;
        /// <summary>
        /// Detail columns mapped to their species group codes, passed to the details control on
        /// every load.
        /// </summary>
        private IDictionary<PropertyInfo, IList<CommonForestModels.SpeciesGroupCode>> _detailResultTypes;
        /// <summary>
        /// Template whose ForestDomainChanged event is currently subscribed; kept so the handler
        /// can be detached when the template changes or on dispose.
        /// </summary>
        private ForestDomainHandling.ForestDomainTemplate _currentTemplate;
        /// <summary>
        /// Set only in Load, and only when a project is active.
        /// </summary>
        private ForestDataOverviewControl _forestDataOverview;
        #endregion

        #region Constructors

        /// <summary>
        /// Requires a manager, which is checked before any designer controls are created.
        /// </summary>
        public InitialStateContainerControl(InitialStateManager initialStateManager)
        {
            if (initialStateManager == null) { throw new ArgumentNullException(nameof(initialStateManager)); }

            // Must run first, because the handlers and listenToDomainTemplate below touch the
            // designer controls.
            InitializeComponent();
            _commandManager = BaseLayer.Services.Service<BaseLayer.EnvironmentHandling.IEnvironmentService>.Get().CommandManager;

            _initialStateManager = initialStateManager;
            _initialStateManager.InitialStateChanged += InitialStateContainerControl_InitialStateChanged;

            _initialStateViewerControl = new InitialStateDetailsControl();
            _initialStateViewerControl.SelectStandsModeChange += _initialStateViewerControl_SelectStandsModeChange;

            tabControl1.VisibleChanged += tabControl1_VisibleChanged;

            //Add user result types
            _detailResultTypes = SelectPropertiesControl.GetLastSelectedProperties(null, storeIdentifier);
            // An empty stored selection falls back to the defaults, so the details table always
            // gets a column set to start with.
            if (_detailResultTypes.Count == 0)
            {
                _detailResultTypes = SelectPropertiesControl.GetDefaultProperties(null, storeIdentifier);
            }

            // The first template with Active set is followed; with none, the combo holds only its
            // two fixed entries.
            var activeTemplate = _initialStateManager.Project.GetItems(typeof(ForestDomainTemplate)).Cast<ForestDomainTemplate>().FirstOrDefault(t => t.Active);
            _initialStateManager.Project.PropertyChanged += Project_PropertyChanged;
            listenToDomainTemplate(activeTemplate);
            loadDetails();
        }

        /// <summary>
        /// Reacts only when a template becomes active, not when one is deactivated.
        /// </summary>
        private void Project_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ForestDomainTemplate template && e.PropertyName == "Active" && template.Active)
            {
                // Listening stops so that moving to "all domains" does not run the combo handler
                // against the old item list; listenToDomainTemplate rebuilds the items and starts
                // listening again.
                stopListenToForestDomainCombo();
                _forestDomainComboBox.SelectedIndex = 1;
                listenToDomainTemplate(template);
            }
        }

        /// <summary>
        /// Can be raised off the UI thread; Invoke blocks the caller until the handler has run
        /// again on the UI thread.
        /// </summary>
        private void _initialStateViewerControl_SelectStandsModeChange(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler(_initialStateViewerControl_SelectStandsModeChange), sender, e);
                return;
            }

            loadDetails();
        }

        /// <summary>
        /// Same marshalling as above, so the details reload on the UI thread whatever thread
        /// changed the state.
        /// </summary>
        private void InitialStateContainerControl_InitialStateChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler(InitialStateContainerControl_InitialStateChanged), sender, e);
                return;
            }

            loadDetails();
        }

        #endregion


        /// <summary>
        /// Moves the ForestDomainChanged subscription from the old template to the new one, so only
        /// one template is ever followed, and then rebuilds the combo for it.
        /// </summary>
        private void listenToDomainTemplate(ForestDomainTemplate template)
        {
            if (_currentTemplate != null)
            {
                _currentTemplate.ForestDomainChanged -= onForestDomainChanged;
            }

            if (template != null)
            {
                template.ForestDomainChanged += onForestDomainChanged;
            }

            _currentTemplate = template;
            updateForestDomainComboBox();
        }

        /// <summary>
        /// Overload for template events, told apart from the combo handler by its argument type.
        /// The combo is rebuilt on the raising thread, while loadDetails is started on a new thread
        /// and marshals itself straight back to the UI thread.
        /// </summary>
        private void onForestDomainChanged(object sender, ForestDomainTemplate.ForestDomainChangedEventArgs e)
        {
            updateForestDomainComboBox();
            Thread workerThread = new Thread(loadDetails);
            workerThread.Start();
        }

        /// <summary>
        /// Single reload point for the details control; every caller may be on any thread.
        /// </summary>
        private void loadDetails()
        {
            if (this.InvokeRequired)
            {
                this.Invoke((System.Action)loadDetails);
                return;
            }

            // The active template is looked up again on each load rather than taken from
            // _currentTemplate. The status strip is shown only while no initial state exists.
            if (_initialStateManager.InitialStateExists(true))
            {
                var activeTemplate = _initialStateManager.Project.GetItems(typeof(ForestDomainTemplate)).Cast<ForestDomainTemplate>().FirstOrDefault(t => t.Active);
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
        /// Looks up the tab by its designer name; a null control leaves the page empty, which the
        /// map tab relies on to be filled later in tabControl1_SelectedIndexChanged.
        /// </summary>
        private void openTabPage(string tabName, Control control)
        {
            TabPage tp = tabControl1.TabPages[tabName];
            if (control != null)
            {
                tp.Controls.Add(control);
                control.Dock = DockStyle.Fill;
            }
        }

        /// <summary>
        /// Overview of the initial states contents
        /// </summary>
        /// <returns></returns>
        private ForestDataOverviewControl getForestDataOverView()
        {
            // A new overview control is built for each call; Load calls it once.
            return new ForestDataOverviewControl(_initialStateManager);
        }

        /// <summary>
        /// A map showing the activity where the initial state should be generated
        /// </summary>
        /// <returns></returns>
        private Control getMap()
        {
            // The map's buffer zone results are forwarded through this control's own event.
            var r = new MapControlSingle(_initialStateManager);
            r.OnNewBufferZoneResults += onNewBufferZoneResults;
            return r;
        }

        private void onNewBufferZoneResults(object sender, String[] e)
        {
            // Re-raised with this control as the sender; with no subscribers nothing happens.
            OnNewBufferZoneResults?.Invoke(this, e);
        }

        /// <summary>
        /// Detailed view of the initial state contents
        /// </summary>
        /// <returns></returns>
        private Control getTable()
        {
            // Returns the one details instance made in the constructor, so its loaded state
            // survives being placed on the tab.
            return _initialStateViewerControl;
        }

        private void calculateInitialStateToolStripButton_Click(object sender, EventArgs e)
        {
            // With no selected treatment units nothing is computed; the user is told and the
            // confirmation step is skipped.
            if (_initialStateManager.AnalysisArea.SelectedTreatmentUnitCount == 0)
            {
                MessageBox.Show(Properties.Resources.ForestDataOverviewControl_No_treatment_units_selected, Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (MessageBox.Show(Properties.Resources.InitialStateContainerControl_initStateWillBeCalculated, Properties.Resources.GenerateInitialStateCommand_dlgTitle,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
            {
                calculateInitialState();
            }
        }

        /// <summary>
        /// The finally block puts the default cursor back even if executing the command throws.
        /// </summary>
        private void calculateInitialState()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                _commandManager.ExecuteCommand(new GenerateInitialStateCommand(_initialStateManager, null, false, false));

            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        public event EventHandler<String[]> OnNewBufferZoneResults;

        /// <summary>
        /// Without an active project the tabs stay empty and the toolbar keeps its designer state.
        /// </summary>
        private void InitialStateContainerControl_Load(object sender, EventArgs e)
        {
            if (BaseLayer.Services.Service<BaseLayer.Projects.IProjectService>.Get().ActiveProject != null)
            {
                _forestDataOverview = getForestDataOverView();
                openTabPage("overviewTabPage", _forestDataOverview);
                openTabPage("mapTabPage", null);
                openTabPage("detailsTabPage", getTable());
                updateToolstripVisibility();
                updateForestDomainComboBox();
            }
        }

        /// <summary>
        /// The add-graph button stays hidden on every tab; the column picker shows only on the
        /// details tab, and the diagram, class and domain controls only on the overview tab.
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

        
        /// <summary>
        /// Listening is stopped so that clearing, adding and selecting items do not run the
        /// selection handler. Items are laid out as index 0 "select multiple", index 1 "all
        /// domains", then the template's domains from index 2; both NameValuePair entries and
        /// domains are displayed through their Name member.
        /// </summary>
        private void updateForestDomainComboBox()
        {
            stopListenToForestDomainCombo();
            _forestDomainComboBox.Items.Clear();
            _previouslySelectedDomains = new List<object>();
            if (_forestDomainComboBox.ComboBox != null)
            {
                _forestDomainComboBox.ComboBox.DisplayMember = "Name";
            }

            _forestDomainComboBox.Items.Add(new BaseLayer.Utilities.NameValuePair(Properties.Resources.ComboBox_selectMultiple, null));
            var allDomainsItem = new BaseLayer.Utilities.NameValuePair(Properties.Resources.InitialStateContainerControl_AllDomains, null);
            _forestDomainComboBox.Items.Add(allDomainsItem);
            if (_currentTemplate != null)
            {
                foreach(var domain in _currentTemplate.ForestDomains)
                {
                    _forestDomainComboBox.Items.Add(domain);
                }
            }
            // The display returns to "all domains", and a domain filter in use is cleared to
            // match it.
            _forestDomainComboBox.SelectedItem = allDomainsItem;
            // The manager is only told to drop its filter when one was actually set.
            if (_selectedDomains != null)
            {
                _selectedDomains = null;
                _initialStateManager.FilterDomain = null;
            }
            BaseLayer.Utilities.ComboBoxWidthHelper.FixWidth(_forestDomainComboBox);
            startListenToForestDomainCombo();
        }

        /// <summary>
        /// Start and stop are called in pairs; a second start without a stop would attach the
        /// handler twice and run each selection twice.
        /// </summary>
        private void startListenToForestDomainCombo()
        {
            _forestDomainComboBox.SelectedIndexChanged += onForestDomainChanged;
        }

        private void stopListenToForestDomainCombo()
        {
            _forestDomainComboBox.SelectedIndexChanged -= onForestDomainChanged;
        }

        /// <summary>
        /// Turns the combo selection into _selectedDomains and, unless doFilter is cleared, into
        /// FilterDomain. Index 0 with no template, or index -1, falls through to the "all domains"
        /// branch.
        /// </summary>
        private void onForestDomainChanged(object sender, EventArgs e)
        {
            bool doFilter = true;
            // Index 0 is the "select multiple" entry, which opens a dialog rather than filtering
            // directly when a template is active. Index 1 is "all domains", and the template's
            // domains start at index 2.
            if (_forestDomainComboBox.SelectedIndex == 0 && _currentTemplate != null) //Select "multiple domains"
            {
                // The dialog is offered every domain of the current template and reopens with the
                // previous pick.
                using (var dialog = new BaseLayer.HeurekaForms.SelectMultiDialog(new List<object>(_currentTemplate.ForestDomains), "Name"))
                {
                    dialog.SelectedValues = _previouslySelectedDomains;
                    if (!dialog.ShowDialog().Equals(DialogResult.OK))
                    {
                        // On cancel the current filter is kept and shown again. Without a filter
                        // the combo returns to "all domains".
                        doFilter = false;
                        if (_selectedDomains == null)
                        {
                            stopListenToForestDomainCombo();
                            _forestDomainComboBox.SelectedIndex = 1;
                            startListenToForestDomainCombo();
                            return;
                        }
                    }
                    else
                    {
                        // The dialog's values are kept both as typed domains for filtering and as
                        // the object list used to seed the dialog next time.
                        var selectedItems = dialog.SelectedValues;
                        _selectedDomains = selectedItems.Cast<ForestDomainHandling.ForestDomain>().ToList();
                        _previouslySelectedDomains = (List<object>)selectedItems;
                    }
                }

                // Items are edited with listening stopped, so the index changes below do not
                // re-enter this handler.
                stopListenToForestDomainCombo();
                var numDomains = _selectedDomains.Count.ToString() + " " + Properties.Resources.ComboBox_domainsSelected;
                // At most one summary entry exists; it sits last and is recognised by its value
                // being a domain list, so an older one is removed before a new one may be added.
                var multiSelectItem = _forestDomainComboBox.Items[_forestDomainComboBox.Items.Count - 1] as BaseLayer.Utilities.NameValuePair;
                if (multiSelectItem != null && multiSelectItem.Value is List<ForestDomainHandling.ForestDomain>)
                {
                    _forestDomainComboBox.Items.RemoveAt(_forestDomainComboBox.Items.Count - 1);
                }
                // Example: a template with five domains fills indexes 0 to 6. Picking one domain
                // selects its own entry; picking all five shows "all domains" while FilterDomain
                // still gets the five-item list; picking three appends a "3 ..." summary at index
                // 7 and selects it.
                if (_selectedDomains.Count == 1 && _forestDomainComboBox.Items.Contains(_selectedDomains[0]))
                {
                    _forestDomainComboBox.SelectedItem = _selectedDomains[0];
                }
                else if ( _selectedDomains.Count == _currentTemplate.ForestDomains.Count)
                {
                    _forestDomainComboBox.SelectedIndex = 1; //Selected all domains
                }
                else
                {
                    _forestDomainComboBox.Items.Add(new BaseLayer.Utilities.NameValuePair(numDomains, _selectedDomains));
                    _forestDomainComboBox.SelectedIndex = _forestDomainComboBox.Items.Count - 1;
                }
                startListenToForestDomainCombo();
            }
            else if (_forestDomainComboBox.SelectedIndex <= 1)
            {
                _selectedDomains = null;
                _forestDomainComboBox.SelectedIndex = 1;
            }
            else if (_forestDomainComboBox.SelectedItem is ForestDomainHandling.ForestDomain domain)
            {
                // Picking the domain that already forms the whole filter leaves FilterDomain
                // untouched.
                if (_selectedDomains?.Count == 1 && _selectedDomains?[0] == domain)
                {
                    doFilter = false;
                }       
                else
                {
                    _selectedDomains = new List<ForestDomainHandling.ForestDomain>() { domain };
                }
            }
            else if (_forestDomainComboBox.SelectedItem is BaseLayer.Utilities.NameValuePair pair)
            {
                // Reselecting the summary entry only refilters when its list differs, element by
                // element and in order, from the current filter.
                if (pair.Value is List<ForestDomainHandling.ForestDomain> multiSelectDomains)
                {
                    if (_selectedDomains != null && _selectedDomains.SequenceEqual(multiSelectDomains))
                    {
                        doFilter = false;
                    }
                    else
                    {
                        _selectedDomains = multiSelectDomains;
                    }
                }
            }
            else
            {
                _selectedDomains = null;
                _forestDomainComboBox.SelectedIndex = 1;
            }
            // FilterDomain receives null for no filter or the list of chosen domains.
            if (doFilter)
            {
                _initialStateManager.FilterDomain = _selectedDomains;
            }
        }

        /// <summary>
        /// Builds the column picker from the manager's result types plus five fixed types, and on
        /// OK stores the chosen columns and reloads the details.
        /// </summary>
        private void selectColumnsToolStripButton_Click(object sender, EventArgs e)
        {
            var dlg = new SelectInititialStateDialog();
            dlg.StoreIdentifier = storeIdentifier;

            var resultTypeConstraints = new List<Type>(_initialStateManager.GetResultTypes());
            resultTypeConstraints.Add(typeof(AggregatedValues));
            resultTypeConstraints.Add(typeof(SiteData));
            resultTypeConstraints.Add(typeof(StandObjectData));
            resultTypeConstraints.Add(typeof(TreatmentUnit));
            resultTypeConstraints.Add(typeof(TreatmentUnitExternalData));

            // Stand register aliases are passed to the dialog only when the analysis area supplies
            // them.
            var userStandRegisters = _initialStateManager.AnalysisArea.GetStandRegisterColumnAlias();
            if (userStandRegisters != null)
            {
                dlg.ResultControl.UserDefinedColumnAlias = userStandRegisters;
            }

            dlg.ResultControl.Types = ResultCollection.AllowedTypes.InitialResults;
            dlg.ResultControl.ResultVariables.Clear();
            dlg.ResultControl.ResultVariables.Add(resultTypeConstraints, null);
            
            dlg.ResultControl.BuildTree(null, null, null);
            dlg.SelectPropertiesControl.LoadLastSelection();

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Treatment columns are read first and Before columns are written over them; a
                // property that appears in both keeps its Before species list.
                _detailResultTypes = dlg.ResultControl.GetSelectedProperties(CommonForestModels.TreatmentUnitResultType.Treatment);
                foreach (var x in dlg.ResultControl.GetSelectedProperties(CommonForestModels.TreatmentUnitResultType.Before))
                {
                    _detailResultTypes[x.Key] = x.Value;
                }
                dlg.SelectPropertiesControl.SaveLastSelection();
                loadDetails();
            }
            // Disposed once the dialog has closed, whichever button was pressed.
            dlg.Dispose();
        }

        /// <summary>
        /// Checks in the background whether an initial state is missing and, if so, offers to
        /// compute it on completion.
        /// </summary>
        private void checkInitialStateExists()
        {
            ProjectHandling.Project project = (ProjectHandling.Project)BaseLayer.Services.Service<BaseLayer.Projects.IProjectService>.Get().ActiveProject;
            // A missing or disposed project skips the check entirely.
            if (project == null || project.IsDisposed)
            {
                return;
            }

            var analysisArea = project.GetItem<Forest.AnalysisArea>();
            bool recalculateInitialState = false;

            // DoWork runs the existence check off the UI thread; the flag it sets is read in
            // RunWorkerCompleted, which runs only after DoWork has finished.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, e) =>
            {
                // Without a result database no recalculation is offered.
                if (_initialStateManager.ResultDb != null && !_initialStateManager.InitialStateExists(true))
                {
                    recalculateInitialState = true;
                }
            };
            worker.RunWorkerCompleted += (o, e) =>
            {
                // The && chain stops at the first failing condition, so the question is only shown
                // when the area has a valid forest database, selected treatment units and areas.
                if (recalculateInitialState &&
                        analysisArea.ForestDbValid &&
                        analysisArea.TreatmentUnitCountInSelectedAreas > 0 &&
                        analysisArea.HasAreas() &&
                        MessageBox.Show(Properties.Resources.InitialStateContainerControl_askIfCalculateInitStateNow, Properties.Resources.GenerateInitialStateCommand_dlgTitle,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    calculateInitialState();
                }
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The map is created on the first visit to its tab and kept after that; the initial-state
        /// check runs on every tab switch.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            updateToolstripVisibility();
            if (tabControl1.SelectedTab == mapTabPage && mapTabPage.Controls.Count == 0)
            {
                var ctrl = getMap();
                ctrl.Dock = DockStyle.Fill;
                mapTabPage.Controls.Add(ctrl);
            }
            checkInitialStateExists();
        }

        /// <summary>
        /// The check also runs each time the tab control becomes visible.
        /// </summary>
        private void tabControl1_VisibleChanged(object sender, EventArgs e)
        {
            if (tabControl1.Visible)
            {
                checkInitialStateExists();
            }
        }

        /// <summary>
        /// Works on the first child of the overview tab, which is the overview control that Load
        /// added; the as-cast skips the call if that child is some other control.
        /// </summary>
        private void _addGraphButton_Click(object sender, EventArgs e)
        {
            ForestDataOverviewControl ctrl = tabControl1.TabPages["overviewTabPage"].Controls[0] as ForestDataOverviewControl;
            if (ctrl != null)
            {
                ctrl.AddGraph();
            }
        }

        private void _showDiagramTreeButton_Click(object sender, EventArgs e)
        {
            ForestDataOverviewControl ctrl = tabControl1.TabPages["overviewTabPage"].Controls[0] as ForestDataOverviewControl;
            if (ctrl != null)
            {
                ctrl.ShowDiagramTree();
            }
        }

        private void _configureAgeClassButton_Click(object sender, EventArgs e)
        {
            ForestDataOverviewControl ctrl = tabControl1.TabPages["overviewTabPage"].Controls[0] as ForestDataOverviewControl;
            if (ctrl != null)
            {
                ctrl.ShowConfigureAgeClassDialog();
            }
        }

        private void _configureSIClassButton_Click(object sender, EventArgs e)
        {
            ForestDataOverviewControl ctrl = tabControl1.TabPages["overviewTabPage"].Controls[0] as ForestDataOverviewControl;
            if (ctrl != null)
            {
                ctrl.ShowConfigureSIClassDialog();
            }
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            BaseLayer.HeurekaForms.HeurekaHelp.ShowHelp(this, Properties.Resources.InitialStateContainerControl_helpPage);
        }

        #region IDisposable implementation

        /// <summary>
        /// Releases designer components and then detaches the handlers attached in the constructor
        /// and by listenToDomainTemplate.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Handlers are detached only once, because the manager field is set to null
                // afterwards.
                if (_initialStateManager != null)
                {
                    _initialStateManager.Project.PropertyChanged -= Project_PropertyChanged;
                    if (_currentTemplate != null)
                    {
                        _currentTemplate.ForestDomainChanged -= onForestDomainChanged;
                    }
                    _initialStateViewerControl.SelectStandsModeChange -= _initialStateViewerControl_SelectStandsModeChange;
                    _initialStateManager.InitialStateChanged -= InitialStateContainerControl_InitialStateChanged;
                    _initialStateManager = null;
                }
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Native SendMessage, used below to post WM_MOUSELEAVE to the combo box window.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        #endregion

        /// <summary>
        /// Deferred with BeginInvoke so that it runs after the drop-down has finished closing;
        /// focus moves to the toolbar and the combo's window is sent a mouse-leave message.
        /// </summary>
        private void _forestDomainComboBox_DropDownClosed(object sender, EventArgs e)
        {
            BeginInvoke(new MethodInvoker(() =>
            {
                ActiveControl = toolStrip1;
                if (_forestDomainComboBox.ComboBox != null)
                {
                    SendMessage(this._forestDomainComboBox.ComboBox.Handle, WM_MOUSELEAVE, IntPtr.Zero, IntPtr.Zero);
                }
            }));
        }
    }
}
