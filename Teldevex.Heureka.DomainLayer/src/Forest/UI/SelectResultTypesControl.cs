/*
 * Wraps a ResultControl tree and lets the user change, save and restore which result types or
 * properties are checked in it. On Load, the tree is built from the result variables of this
 * control's assembly. In MultipleProperties mode, the last selection is then restored. Selections
 * live in two places, each keyed by a section prefix plus StoreIdentifier: the "last" selection in
 * the active project's ProjectConfiguration, and the "default" selection in the global
 * "ResultTypes" configuration store. StoreIdentifier should therefore be set before Load, and
 * SaveLastSelection called when the user is done.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using Teldevex.Heureka.DomainLayer.UserDefined;
using Teldevex.Heureka.DomainLayer.UserDefined.UI;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    public partial class SelectResultTypesControl : UserControl
    {
        /// <summary>
        /// Prefixes joined with _storeIdentifier, so each host gets its own sections. For example,
        /// identifier "X" gives "DefaultPropertiesX"; a null identifier leaves just the prefix.
        /// </summary>
        private const string DefaultResultPropertiesSection = "DefaultProperties";
        private const string LastSelectedPropertiesSection = "LastSelectedProperties";

        private const string ResultTypesStore = "ResultTypes";
        private string _storeIdentifier;

        private ProjectConfiguration _projectConfig;

        public SelectResultTypesControl()
        {
            InitializeComponent();

            // Without a loaded project service, such as in the designer, _projectConfig stays null
            // and SaveLastSelection and LoadLastSelection do nothing.
            if (ServiceLocator.GetServiceManager().IsServiceLoaded<IProjectService>())
            {
                IProject project = Service<IProjectService>.Get().ActiveProject;
                UserResultData.SetDefinition(project.GetItem<UserResultDefinition>());
                _projectConfig = project.GetItem<ProjectConfiguration>();
            }
        }

        public ResultControl ResultControl
        {
            get { return resultControl1; }
        }

        public string StoreIdentifier
        {
            get { return _storeIdentifier; }
            set { _storeIdentifier = value; }
        }

        #region Nodes selection

        /// <summary>
        /// When true, the Load handler skips building the tree and restoring a selection, leaving
        /// the tree as the caller set it up.
        /// </summary>
        private bool _initialSelectionSetUp;

        public void SetNodesSetup()
        {
            _initialSelectionSetUp = true;
        }

        /// <summary>
        /// Works only in MultipleProperties mode with a project configuration. The checked
        /// properties are copied into a new collection before being stored.
        /// </summary>
        public void SaveLastSelection()
        {
            if (canSelectProperties() && _projectConfig != null)
            {
                string section = LastSelectedPropertiesSection + _storeIdentifier;
                ResultPropertyCollection properities = new ResultPropertyCollection(resultControl1.GetSelectedResultProperties());
                _projectConfig.SetLastPropertiesSelection(section, properities);
            }
        }

        /// <summary>
        /// An empty or missing stored selection falls back to the default selection rather than
        /// leaving the tree unchecked.
        /// </summary>
        public void LoadLastSelection()
        {
            if (canSelectProperties() && _projectConfig != null)
            {
                string section = LastSelectedPropertiesSection + _storeIdentifier;
                ResultPropertyCollection lastSelection = _projectConfig.GetLastPropertiesSelection(section);
                if (lastSelection != null && lastSelection.Count > 0)
                {
                    selectProperties(lastSelection);
                    return;
                }
                //nothing selected, default selection
                selectDefaultProperties();
            }
        }

        /// <summary>
        /// Unchecks everything first, so the result is exactly the given set. A null collection
        /// leaves nothing checked and the tree is not collapsed.
        /// </summary>
        private void selectProperties(ResultPropertyCollection properties)
        {
            resultControl1.UncheckAllNodes();
            if (properties == null)
                return;
            foreach (ResultProperty property in properties)
            {
                resultControl1.CheckProperty(property, false);
            }
            resultControl1.CollapseAll();
        }

        public void HideSimulationButtons()
        {
            selectDefaultButton.Hide();
            setAsDefaultButton.Hide();
            selectFromSimulation.Hide();
            SetUserResultsButton.Hide();
            label2.Hide();

            // Moves both file buttons up by two button slots to fill the gap left by the hidden
            // buttons. Each slot is the height plus twice the top margin; for example, height 23
            // and margin 3 give 29 per slot, so the buttons move up 58 pixels.
            loadResultVariableSettingsButton.Top -=
                 2 * (loadResultVariableSettingsButton.Size.Height + 2 * loadResultVariableSettingsButton.Margin.Top);

            saveResultVariableSettingsButton.Top -=
                2 * (saveResultVariableSettingsButton.Size.Height + 2 * saveResultVariableSettingsButton.Margin.Top);
            // Also stops the Load handler from building the tree and loading a selection.
            SetNodesSetup();
        }

        private void selectDefaultProperties()
        {
            resultControl1.UncheckAllNodes();
            ResultPropertyCollection properties = getDefaultPropertiesFromStore();
            if (properties != null)
            {
                selectProperties(properties);
            }
        }

        /// <summary>
        /// Reads the "ResultTypes" store first. Only when that entry is missing or empty does it
        /// consult the older per-identifier store.
        /// </summary>
        private ResultPropertyCollection getDefaultPropertiesFromStore()
        {
            string section = DefaultResultPropertiesSection + _storeIdentifier;
            ResultPropertyCollection defaultSelection = ConfigStore.GetObject(section, new ResultPropertyCollection());
            if (defaultSelection == null || defaultSelection.Count == 0)
            {
                defaultSelection = getOldSelectionFromStore();
            }
            return defaultSelection;
        }

        /// <summary>
        /// In the store named "ResultProperties " plus the identifier, the "Default" entry wins. If
        /// it is absent, "LastSelected" is used, and failing both, an empty collection.
        /// </summary>
        private ResultPropertyCollection getOldSelectionFromStore()
        {
            ConfigurationStore configStore = Configuration.Instance.GetStore("ResultProperties " + _storeIdentifier);
            ResultPropertyCollection lastSelection = configStore.GetObject("LastSelected", new ResultPropertyCollection());
            ResultPropertyCollection defaultSelection = configStore.GetObject("Default", lastSelection);
            return defaultSelection;
        }


        private ConfigurationStore ConfigStore
        {
            get
            {
                return Configuration.Instance.GetStore(ResultTypesStore);
            }
        }

        /// <summary>
        /// Writes and saves the store at once, so the default outlives the session. This has no
        /// effect outside MultipleProperties mode.
        /// </summary>
        private void writeDefaultPropertiesToStore()
        {
            if (canSelectProperties())
            {
                ConfigurationStore configStore = ConfigStore;
                ResultPropertyCollection properities = new ResultPropertyCollection(resultControl1.GetSelectedResultProperties());
                string section = DefaultResultPropertiesSection + _storeIdentifier;
                configStore.SetObject(section, properities);
                configStore.Save();
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Selects everything by checking each type the ResultControl reports as enabled; disabled
        /// types stay as they were.
        /// </summary>
        private void selectAllButton_Click(object sender, EventArgs e)
        {
            foreach (Type type in resultControl1.GetAllEnabledTypes())
            {
                resultControl1.CheckType(type);
            }
        }

        private void selectNoneButton_Click(object sender, EventArgs e)
        {
            resultControl1.UncheckAllNodes();
        }

        private void selectDefaultButton_Click(object sender, EventArgs e)
        {
            selectDefaultProperties();
        }

        private void setAsDefaultButton_Click(object sender, EventArgs e)
        {
            writeDefaultPropertiesToStore();
        }

        private void SelectResultTypesControl_Load(object sender, EventArgs e)
        {
            if (DesignMode || _initialSelectionSetUp)
                return;

            resultControl1.CollapseAll();

            // The result variables come from the assembly that contains this control.
            Assembly assembly = typeof(SelectResultTypesControl).Assembly;
            resultControl1.ResultVariables.Add(assembly);
            resultControl1.BuildTree(null, null, null);

            // Types and MultipleProperties modes keep the button panel, but only
            // MultipleProperties restores a stored selection. Any other mode hides the panel.
            if (resultControl1.Mode == (ResultControl.SelectionMode.Types) ||
                (resultControl1.Mode == (ResultControl.SelectionMode.MultipleProperties)))
            {
                if (canSelectProperties())
                {
                    LoadLastSelection();
                }
            }
            else
            {
                panel2.Visible = false;
            }
        }

        private void SetUserResultsButton_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // The finally block restores the cursor even if the dialog throws. Node names are
                // refreshed only after OK.
                using (UserResultDialog dlg = new UserResultDialog())
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        resultControl1.RefreshUserNodeNames(null);
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private bool canSelectProperties()
        {
            return resultControl1.Mode == ResultControl.SelectionMode.MultipleProperties;
        }

        private void selectFromSimulation_Click(object sender, EventArgs e)
        {
            // Without a result configuration for the active project, the handler returns and
            // leaves the current selection untouched.
            ResultConfiguration resultConfig = ResultConfiguration.GetResultConfiguration(Service<IProjectService>.Get().ActiveProject);

            if (resultConfig == null)
                return;

            using (SelectSimulationDialog dlg = new SelectSimulationDialog(resultConfig.SimulationManager, new Type[] { }))
            {
            dlg.MultiSelect = false;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Unchecks before reading the simulation. The simulation's stored property names
                // take precedence over its result types. If it has neither, the tree ends up with
                // nothing checked.
                resultControl1.UncheckAllNodes();
                Simulation sim = dlg.GetSelectedSimulation();

                if (sim.SelectedProperties != null && sim.SelectedProperties.Count > 0)
                {
                    resultControl1.CheckPropertiesFromDbNameList(sim.SelectedProperties, true);
                }
                else if (sim.ResultTypes != null && sim.ResultTypes.Count > 0)
                {
                    foreach (Type type in sim.ResultTypes)
                    {
                        resultControl1.CheckType(type);
                    }
                }

                resultControl1.CollapseAll();
            }
            }
        }

        #endregion

        private void loadResultVariableSettingsButton_Click(object sender, EventArgs e)
        {
            // Loading and saving variable settings are handled entirely by the ResultControl.
            resultControl1.LoadResultVariableSettings();
        }

        private void saveResultVariableSettingsButton_Click(object sender, EventArgs e)
        {
            resultControl1.SaveResultVariableSettings();
        }


    }

}
