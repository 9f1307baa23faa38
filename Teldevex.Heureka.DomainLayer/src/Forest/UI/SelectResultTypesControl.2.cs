/*
 * A user control that wraps a result tree and lets the user pick result types or properties, then
 * remembers the picks. Load adds this assembly's result variables, builds the tree and, in
 * MultipleProperties mode, restores the last selection unless SetNodesSetup ran first. The last
 * selection is kept in the active project's configuration, while defaults go to the shared
 * "ResultTypes" configuration store, with an older per-identifier store read as a fallback. The
 * buttons change the tree's checks directly or through these store helpers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Soap;
using System.Reflection;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Datasources;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.UserDefined;
using Teldevex.Heureka.DomainLayer.UserDefined.UI;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    public partial class SelectResultTypesControl : UserControl
    {
        /// <summary>
        /// Each section name gets _storeIdentifier appended, so each identifier keeps its own
        /// defaults and last selection; for example, identifier "X" gives "DefaultPropertiesX".
        /// </summary>
        const string DefaultResultPropertiesSection = "DefaultProperties";
        const string LastSelectedPropertiesSection = "LastSelectedProperties";
        const string ResultTypesStore = "ResultTypes";
        /// <summary>
        /// When this is null, string concatenation leaves just the bare prefixes, so every control
        /// without an identifier shares the same sections.
        /// </summary>
        string _storeIdentifier;
        /// <summary>
        /// Stays null when no project service was loaded at construction, and then
        /// SaveLastSelection and LoadLastSelection do nothing.
        /// </summary>
        ProjectConfiguration _projectConfig;
        /// <summary>
        /// Once true, Load returns before building the tree or restoring any selection.
        /// </summary>
        bool _initialSelectionSetUp;

        public SelectResultTypesControl()
        {
            InitializeComponent();
            // Without the project service, no project is read and the project-bound state stays
            // null.
            if (ServiceManager.Instance.IsServiceLoaded<IProjectService>())
            {
                IProject project = Service<IProjectService>.Get().ActiveProject;
                UserResultData.SetDefinition(project.GetItem<UserResultDefinition>());
                _projectConfig = project.GetItem<ProjectConfiguration>();
            }
        }
        public ResultControl ResultControl
        {
            get
            {
                return resultControl1;
            }
        }
        public string StoreIdentifier
        {
            get
            {
                return _storeIdentifier;
            }
            set
            {
                _storeIdentifier = value;
            }
        }

        /// <summary>
        /// Only has an effect if called before Load runs; afterwards the flag is never read again.
        /// </summary>
        public void SetNodesSetup()
        {
            _initialSelectionSetUp = true;
        }
        
        /// <summary>
        /// Works only in MultipleProperties mode with a project configuration, and stores a new
        /// collection built from the currently checked properties.
        /// </summary>
        public void SaveLastSelection()
        {
            if (canSelectProperties() && _projectConfig != null)
            {
                string section = LastSelectedPropertiesSection + _storeIdentifier;
                ResultPropertyCollection props = new ResultPropertyCollection(resultControl1.GetSelectedResultProperties());
                _projectConfig.SetLastPropertiesSelection(section, props);
            }
        }

        /// <summary>
        /// A missing or empty saved selection falls back to the defaults, so an empty selection is
        /// never restored as empty.
        /// </summary>
        public void LoadLastSelection()
        {
            if (canSelectProperties() && _projectConfig != null)
            {
                string section = LastSelectedPropertiesSection + _storeIdentifier;
                ResultPropertyCollection lastSelectedProperties = _projectConfig.GetLastPropertiesSelection(section);
                if (lastSelectedProperties != null && lastSelectedProperties.Count > 0)
                {
                    selectProperties(lastSelectedProperties);
                }
                else
                {
                    selectDefaultProperties();
                }
            }
        }

        /// <summary>
        /// Unchecking first makes the result exactly the given set; with null the tree is left with
        /// nothing checked.
        /// </summary>
        private void selectProperties(ResultPropertyCollection properties)
        {
            resultControl1.UncheckAllNodes();
            if (properties == null)
            {
                return;
            }
            foreach (var p in properties)
            {
                resultControl1.CheckProperty(p, false);
            }
            resultControl1.CollapseAll();
            return;
        }

        /// <summary>
        /// Each of the two remaining buttons moves up by 2 × (height + 2 × top margin); for
        /// example, a height of 23 and a margin of 3 give 2 × (23 + 6) = 58 pixels. Calling
        /// SetNodesSetup here also makes a later Load skip tree setup.
        /// </summary>
        public void HideSimulationButtons()
        {
            selectDefaultButton.Hide();
            setAsDefaultButton.Hide();
            selectFromSimulation.Hide();
            SetUserResultsButton.Hide();
            label2.Hide();
            int newHeightLocation = loadResultVariableSettingsButton.Top - 2 * (loadResultVariableSettingsButton.Size.Height + 2 * loadResultVariableSettingsButton.Margin.Top);
            loadResultVariableSettingsButton.Top = newHeightLocation;
            newHeightLocation = saveResultVariableSettingsButton.Top - 2 * (saveResultVariableSettingsButton.Size.Height + 2 * saveResultVariableSettingsButton.Margin.Top);
            saveResultVariableSettingsButton.Top = newHeightLocation;

            SetNodesSetup(); 
        }

        /// <summary>
        /// Unchecks even when no defaults are found, so a missing default leaves nothing selected.
        /// </summary>
        private void selectDefaultProperties()
        {
            resultControl1.UncheckAllNodes();
            ResultPropertyCollection defaultProperties = getDefaultPropertiesFromStore();
            if (defaultProperties != null)
            {
                selectProperties(defaultProperties);
            }
        }

        /// <summary>
        /// The lookup tries the section in the "ResultTypes" store first, and only when that is
        /// null or empty does it read the older per-identifier store.
        /// </summary>
        private ResultPropertyCollection getDefaultPropertiesFromStore()
        {
            string section = DefaultResultPropertiesSection + _storeIdentifier;
            ResultPropertyCollection defaults = (ResultPropertyCollection)ConfigStore.GetObject(section, new ResultPropertyCollection());
            if ((defaults == null)||(defaults.Count == 0))
            {
                defaults = getOldSelectionFromStore();
            }
            return defaults;

        }
        private ResultPropertyCollection getOldSelectionFromStore()
        {
            ConfigurationStore store = Configuration.Instance.GetStore("ResultProperties " + _storeIdentifier);
            // This last selection is passed as the fallback argument for "Default", so an old
            // store with no "Default" value yields its "LastSelected" value; an empty collection
            // is the fallback for that.
            ResultPropertyCollection lastSelection = (ResultPropertyCollection)store.GetObject("LastSelected", new ResultPropertyCollection());
            ResultPropertyCollection defaults;
            defaults = (ResultPropertyCollection)store.GetObject("Default", lastSelection);
            return defaults;

        }

        /// <summary>
        /// Fetched from Configuration again on each access rather than cached.
        /// </summary>
        private ConfigurationStore ConfigStore
        {
            get
            {
                return Configuration.Instance.GetStore(ResultTypesStore);
            }

        }

        /// <summary>
        /// Works only in MultipleProperties mode; Save is called right after SetObject, so the new
        /// default is written at once.
        /// </summary>
        private void writeDefaultPropertiesToStore()
        {
            if (canSelectProperties())
            {
                ConfigurationStore store = ConfigStore;
                ResultPropertyCollection selection = new ResultPropertyCollection(resultControl1.GetSelectedResultProperties());
                string section = DefaultResultPropertiesSection + _storeIdentifier;
                store.SetObject(section, selection);
                store.Save();
            }
        }

        /// <summary>
        /// Adds checks for every enabled type and keeps the checks that are already set.
        /// </summary>
        private void selectAllButton_Click(object sender, EventArgs e)
        {
            foreach (Type t in resultControl1.GetAllEnabledTypes())
            {
                resultControl1.CheckType(t);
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

        /// <summary>
        /// Steps run in a fixed order: collapse, add variables, build the tree, then restore. In
        /// Types mode nothing is restored, because canSelectProperties requires MultipleProperties.
        /// </summary>
        private void SelectResultTypesControl_Load(object sender, EventArgs e)
        {
            // Skips all setup inside the designer.
            if (DesignMode) return;
            if (_initialSelectionSetUp) return;

            resultControl1.CollapseAll();

            // GetExecutingAssembly reports the assembly that contains this control, so the result
            // variables added here do not depend on how Load is invoked.
            Assembly myassembly = Assembly.GetExecutingAssembly();
            
            resultControl1.ResultVariables.Add(myassembly);           
            resultControl1.BuildTree(null, null, null);
            if (resultControl1.Mode == ResultControl.SelectionMode.Types ||
                resultControl1.Mode == ResultControl.SelectionMode.MultipleProperties)
            {
                if (canSelectProperties())
                {
                    LoadLastSelection();
                }
            }
            else
            {
                // Any mode other than Types or MultipleProperties hides the whole button panel.
                panel2.Visible = false;
            }   
        }

        private void SetUserResultsButton_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // The finally block resets the cursor even if the dialog throws.
                using (UserResultDialog dlg = new UserResultDialog())
                {
                    DialogResult dlgResult = dlg.ShowDialog(this);
                    if (dlgResult == DialogResult.OK)
                    {
                        // Node names are refreshed only after OK, so a cancelled dialog leaves the
                        // tree as it was.
                        resultControl1.RefreshUserNodeNames(null);
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Only MultipleProperties counts, so every save, load and default operation is skipped in
        /// Types mode.
        /// </summary>
        private bool canSelectProperties()
        {
            return resultControl1.Mode == ResultControl.SelectionMode.MultipleProperties;
        }

        private void selectFromSimulation_Click(object sender, EventArgs e)
        {           
            // If the active project has no result configuration, the click does nothing.
            ResultConfiguration config = ResultConfiguration.GetResultConfiguration(Service<IProjectService>.Get().ActiveProject);
            if (config == null)
            {
                return;
            }
            using (SelectSimulationDialog dlg = new SelectSimulationDialog(config.SimulationManager))
            {
            dlg.MultiSelect = false;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                resultControl1.UncheckAllNodes();
                Simulation sim = dlg.GetSelectedSimulation();                
                // Named properties stored with the simulation take precedence over its result
                // types; when it has neither, the tree stays fully unchecked.
                if ((sim.SelectedProperties != null)&&(sim.SelectedProperties.Count > 0))
                {
                    resultControl1.CheckPropertiesFromDbNameList(sim.SelectedProperties, true);
                }             
                else if ((sim.ResultTypes != null)&&(sim.ResultTypes.Count > 0))
                {
                    foreach (Type t in sim.ResultTypes)
                    {                        
                        resultControl1.CheckType(t);
                    }
                }
                resultControl1.CollapseAll();

            }
            }

        }

        private void loadResultVariableSettingsButton_Click(object sender, EventArgs e)
        {
            resultControl1.LoadResultVariableSettings();
        }

        private void saveResultVariableSettingsButton_Click(object sender, EventArgs e)
        {
            resultControl1.SaveResultVariableSettings();
        }
    }
}
