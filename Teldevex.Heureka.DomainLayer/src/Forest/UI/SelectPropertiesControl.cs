/*
 * Wraps a result-variable tree in a user control and persists which variables are checked. Last
 * selections are kept per identifier in the project configuration, with a separate per-identifier
 * store as fallback, while defaults live in a shared result-types store with the same fallback.
 * The static getters turn a stored collection into a property-to-species map for callers that have
 * no control, and the instance methods check, clear or save nodes on the embedded tree. On load,
 * multi-select mode restores the last selection or the default, while any other mode hides the
 * button panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    public class SelectPropertiesControl : System.Windows.Forms.UserControl
    {
        private const string DefaultResultPropertiesSection = "Default";
        private const string LastSelectedPropertiesSection = "LastSelected";
        private const string ResultTypesStore = "ResultTypes";
        /// <summary>
        /// Appended to section names, so each identifier keeps its own last and default selection;
        /// a null identifier leaves just the section prefix.
        /// </summary>
        private string _storeIdentifier;
        /// <summary>
        /// Captured once in the constructor from the project active at that moment; null when there
        /// is no project service or active project, which turns off the instance save and load
        /// paths that depend on it.
        /// </summary>
        private ProjectConfiguration _projectConfig;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button setAsDefaultButton;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button selectDefaultButton;
        private System.Windows.Forms.Button showDefaultButton;
        private System.Windows.Forms.Button showAllButton;
        private System.Windows.Forms.Panel panel3;
        private ResultControl _resultControl;
        private System.Windows.Forms.Button selectNoneButton;
        private System.Windows.Forms.Button saveResultVariableSettingsButton;
        private System.Windows.Forms.Button loadResultVariableSettingsButton;
        private System.Windows.Forms.ToolTip toolTip1;

        
        public static IDictionary<PropertyInfo, IList<SpeciesGroupCode>> GetDefaultProperties(
            TreatmentUnitResultType? treatmentUnitResultType, string identifier)
        {
            // A null default becomes an empty collection, so the result is then an empty map
            // rather than null.
            return getProperties(GetDefaultSelectionFromStore(identifier) ?? new ResultPropertyCollection(), treatmentUnitResultType);
        }

        public static IDictionary<PropertyInfo, IList<SpeciesGroupCode>> GetLastSelectedProperties(
            TreatmentUnitResultType? treatmentUnitResultType, string identifier, ProjectConfiguration config = null)
        {
            // Defaults are used only when no last selection is found at all; a found but empty
            // collection gives an empty map.
            var propertyCollection = GetLastSelection(identifier, config);
            if (propertyCollection == null)
            {
                return GetDefaultProperties(treatmentUnitResultType, identifier);
            }

            return getProperties(propertyCollection, treatmentUnitResultType);
        }


        private static IDictionary<PropertyInfo, IList<SpeciesGroupCode>> getProperties(ResultPropertyCollection propertyCollection,
                                                                                        TreatmentUnitResultType? treatmentUnitResultType)
        {
            var selectedProperties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
            foreach (var property in propertyCollection)
            {
                // A null result type keeps every property; otherwise only properties of exactly
                // that type pass, so a collection of three with one match yields a one-entry map.
                if (treatmentUnitResultType == null || property.TreatmentUnitResultType == treatmentUnitResultType.Value)
                {
                    // An empty species list is stored as null, and a non-empty one is copied into
                    // a new list for the map.
                    var species = property.Species.Count > 0 ? new List<SpeciesGroupCode>(property.Species) : null;
                    // Add throws if two entries in the collection share the same property.
                    selectedProperties.Add(property.Property, species);
                }
            }
            return selectedProperties;
        }        
        

        /// <summary>
        /// Create property selection dialog
        /// </summary>
        public SelectPropertiesControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Taken in the constructor, this is the assembly of the code that creates the control;
            // its result variables are added before the tree is built.
            var assembly = Assembly.GetCallingAssembly();
            _projectConfig = GetProjectConfigurationFromActiveProject();
            this._resultControl.ResultVariables.Add(assembly);
            this._resultControl.BuildTree(null, null, null);
        }

        private static ProjectConfiguration GetProjectConfigurationFromActiveProject()
        {
            // Checking that the service is loaded before asking for it lets the control be built
            // when no project service exists.
            if (ServiceLocator.GetServiceManager().IsServiceLoaded<IProjectService>())
            {
                var activeProject = Service<IProjectService>.Get().ActiveProject;
                if (activeProject != null)
                {
                    return activeProject.GetItem<ProjectConfiguration>();
                }
            }

            return null;
        }

        public ResultControl ResultControl
        {
            get { return _resultControl; }
        }

        /// <summary>
        /// An identifier to use when storing selection in config file
        /// </summary>
        public string StoreIdentifier
        {
            get { return _storeIdentifier; }
            set { _storeIdentifier = value; }
        }

        /// <summary>
        /// Save last selection using supplied as current project
        /// </summary>
        public void SaveLastSelection(ProjectConfiguration config = null)
        {
            // Writes to the project captured at construction and, separately, to the given
            // configuration; when both are set the selection is written once to each.
            if (_projectConfig != null)
            {
                var section = LastSelectedPropertiesSection + _storeIdentifier;
                var selection = new ResultPropertyCollection(_resultControl.GetSelectedResultProperties());
                _projectConfig.SetLastPropertiesSelection(section, selection);
            }

            if (config != null)
            {
                var section = LastSelectedPropertiesSection + _storeIdentifier;
                var selection = new ResultPropertyCollection(_resultControl.GetSelectedResultProperties());
                config.SetLastPropertiesSelection(section, selection);
            }
        }


        /// <summary>
        /// load last selection for current project
        /// </summary>
        public void LoadLastSelection()
        {
            if (_projectConfig != null)
            {
                // Reads through the currently active project rather than the captured
                // configuration, and runs only when a configuration was captured at construction.
                var propertyCollection = GetLastSelection(this._storeIdentifier);
                if (propertyCollection != null)
                {
                    selectProperties(propertyCollection);
                }
                else
                {
                    selectDefaultProperties();
                }
            }
        }


        /// <summary>
        /// Try to return last selection from the project configuration, otherwise from the old configuration store. 
        /// </summary>
        public static ResultPropertyCollection GetLastSelection(string identifier, ProjectConfiguration config = null)
        {
            var section = LastSelectedPropertiesSection + identifier;
            ResultPropertyCollection result = null;
            // An explicit configuration takes precedence over the active project's.
            var projectConfig = config ?? GetProjectConfigurationFromActiveProject();
            if (projectConfig != null)
            {
                result = projectConfig.GetLastPropertiesSelection(section);
            }

            // A null from the project configuration, or no project at all, drops back to the
            // per-identifier store.
            return result ?? getOldSelectionFromStore(identifier);
        }


        public static ResultPropertyCollection GetDefaultSelectionFromStore(string identifier)
        {
            var store = Configuration.Instance.GetStore(ResultTypesStore);
            var section = DefaultResultPropertiesSection + identifier;
            // An absent section yields an empty collection, which, like a stored empty one, falls
            // back to the per-identifier store.
            var result = store.GetObject(section, new ResultPropertyCollection());
            if (result == null || result.Count == 0)
            {
                result = getOldSelectionFromStore(identifier);
            }
            return result;
        }

        public void MovePresetButtons(int buttonSteps)
        {
            // Each step moves a button up by its height plus twice its top margin; with height 23
            // and margin 3, two steps raise it by 2 × 29 = 58 pixels, and a negative count moves
            // it down.
            loadResultVariableSettingsButton.Top -= buttonSteps * (loadResultVariableSettingsButton.Size.Height + 2 * loadResultVariableSettingsButton.Margin.Top);
            saveResultVariableSettingsButton.Top -= buttonSteps * (saveResultVariableSettingsButton.Size.Height + 2 * saveResultVariableSettingsButton.Margin.Top);
        }

        private static ResultPropertyCollection getOldSelectionFromStore(string identifier)
        {
            // One store per identifier, in which the default section is preferred, then the
            // last-selected section, then an empty collection.
            var store = Configuration.Instance.GetStore("ResultProperties " + identifier);
            var initialResultPropertyCollection = new ResultPropertyCollection();
            var lastSelection = store.GetObject(LastSelectedPropertiesSection, initialResultPropertyCollection);
            var defaultSelection = store.GetObject(DefaultResultPropertiesSection, lastSelection);
            return defaultSelection;
        }
        
        private void writeDefaultPropertiesToStore()
        {
            var store = Configuration.Instance.GetStore(ResultTypesStore);
            var properties = new ResultPropertyCollection(_resultControl.GetSelectedResultProperties());
            var section = DefaultResultPropertiesSection + _storeIdentifier;
            store.SetObject(section, properties);
            // The store is saved immediately, so the new default is written as soon as the button
            // is clicked.
            store.Save();
        }

        private ResultPropertyCollection SelectedPropertiesCollection
        {
            get
            {
                return new ResultPropertyCollection(_resultControl.GetSelectedResultProperties());
            }
        }

        /// <summary>
        /// Load selection stored as 'default'
        /// </summary>
        private void selectDefaultProperties()
        {
            // Cleared first so that a null default leaves nothing checked.
            _resultControl.UncheckAllNodes();
            var savedPropertyCollection = GetDefaultSelectionFromStore(_storeIdentifier);
            if (savedPropertyCollection != null)
            {
                selectProperties(savedPropertyCollection);
            }
        }

        /// <summary>
        /// Update the control to select propeties in the collection
        /// </summary>
        private void selectProperties(ResultPropertyCollection properties)
        {
            _resultControl.UncheckAllNodes();
            if (properties == null)
                return;

            foreach (ResultProperty item in properties)
            {
                // Each stored property is checked in turn, and the tree is then collapsed.
                _resultControl.CheckProperty(item, false);
            }
            _resultControl.CollapseAll();
        }

        private void SelectPropertiesControl_Load(object sender, EventArgs e)
        {
            // Skipped at design time so the designer never reads project or configuration stores.
            if (DesignMode)
                return;
            if (_resultControl.Mode == ResultControl.SelectionMode.MultipleProperties)
            {
                LoadLastSelection();
            }
            else
            {
                // Outside multi-select mode no selection is restored and the panel of preset and
                // default buttons is hidden.
                panel2.Visible = false;
            }
        }

        private void setAsDefaultButton_Click(object sender, System.EventArgs e)
        {
            writeDefaultPropertiesToStore();
        }

        private void selectDefaultButton_Click(object sender, System.EventArgs e)
        {
            selectDefaultProperties();
        }
        
        private void showAllButton_Click(object sender, EventArgs e)
        {
            _resultControl.ShowAll();
        }

        private void showDefault_Click(object sender, EventArgs e)
        {

        }

        private void selectNoneButton_Click(object sender, EventArgs e)
        {
            _resultControl.UncheckAllNodes();
        }

        private void loadResultVariableSettingsButton_Click(object sender, EventArgs e)
        {
            _resultControl.LoadResultVariableSettings();
        }

        private void saveResultVariableSettingsButton_Click(object sender, EventArgs e)
        {
            _resultControl.SaveResultVariableSettings();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tree starts in multi-select mode with treatment results only, which makes the load
        /// handler restore a selection unless the mode is changed before the control loads.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPropertiesControl));
            ResultCollection resultCollection1 = new ResultCollection();
            this.setAsDefaultButton = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.saveResultVariableSettingsButton = new System.Windows.Forms.Button();
            this.loadResultVariableSettingsButton = new System.Windows.Forms.Button();
            this.selectNoneButton = new System.Windows.Forms.Button();
            this.selectDefaultButton = new System.Windows.Forms.Button();
            this.showDefaultButton = new System.Windows.Forms.Button();
            this.showAllButton = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this._resultControl = new ResultControl();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // setAsDefaultButton
            // 
            resources.ApplyResources(this.setAsDefaultButton, "setAsDefaultButton");
            this.setAsDefaultButton.Name = "setAsDefaultButton";
            this.setAsDefaultButton.UseVisualStyleBackColor = true;
            this.setAsDefaultButton.Click += new System.EventHandler(this.setAsDefaultButton_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.saveResultVariableSettingsButton);
            this.panel2.Controls.Add(this.loadResultVariableSettingsButton);
            this.panel2.Controls.Add(this.selectNoneButton);
            this.panel2.Controls.Add(this.setAsDefaultButton);
            this.panel2.Controls.Add(this.selectDefaultButton);
            this.panel2.Controls.Add(this.showDefaultButton);
            this.panel2.Controls.Add(this.showAllButton);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // saveResultVariableSettingsButton
            // 
            this.saveResultVariableSettingsButton.BackColor = System.Drawing.Color.Transparent;
            this.saveResultVariableSettingsButton.Image = Resources.disk_blue_window;
            resources.ApplyResources(this.saveResultVariableSettingsButton, "saveResultVariableSettingsButton");
            this.saveResultVariableSettingsButton.Name = "saveResultVariableSettingsButton";
            this.toolTip1.SetToolTip(this.saveResultVariableSettingsButton, resources.GetString("saveResultVariableSettingsButton.ToolTip"));
            this.saveResultVariableSettingsButton.UseVisualStyleBackColor = true;
            this.saveResultVariableSettingsButton.Click += new System.EventHandler(this.saveResultVariableSettingsButton_Click);
            // 
            // loadResultVariableSettingsButton
            // 
            this.loadResultVariableSettingsButton.BackColor = System.Drawing.Color.Transparent;
            this.loadResultVariableSettingsButton.Image = Resources.OpenFile;
            resources.ApplyResources(this.loadResultVariableSettingsButton, "loadResultVariableSettingsButton");
            this.loadResultVariableSettingsButton.Name = "loadResultVariableSettingsButton";
            this.toolTip1.SetToolTip(this.loadResultVariableSettingsButton, resources.GetString("loadResultVariableSettingsButton.ToolTip"));
            this.loadResultVariableSettingsButton.UseVisualStyleBackColor = true;
            this.loadResultVariableSettingsButton.Click += new System.EventHandler(this.loadResultVariableSettingsButton_Click);
            // 
            // selectNoneButton
            // 
            resources.ApplyResources(this.selectNoneButton, "selectNoneButton");
            this.selectNoneButton.Name = "selectNoneButton";
            this.selectNoneButton.UseVisualStyleBackColor = true;
            this.selectNoneButton.Click += new System.EventHandler(this.selectNoneButton_Click);
            // 
            // selectDefaultButton
            // 
            resources.ApplyResources(this.selectDefaultButton, "selectDefaultButton");
            this.selectDefaultButton.Name = "selectDefaultButton";
            this.selectDefaultButton.UseVisualStyleBackColor = true;
            this.selectDefaultButton.Click += new System.EventHandler(this.selectDefaultButton_Click);
            // 
            // showDefaultButton
            // 
            resources.ApplyResources(this.showDefaultButton, "showDefaultButton");
            this.showDefaultButton.Name = "showDefaultButton";
            this.showDefaultButton.UseVisualStyleBackColor = true;
            this.showDefaultButton.Click += new System.EventHandler(this.showDefault_Click);
            // 
            // showAllButton
            // 
            resources.ApplyResources(this.showAllButton, "showAllButton");
            this.showAllButton.Name = "showAllButton";
            this.showAllButton.UseVisualStyleBackColor = true;
            this.showAllButton.Click += new System.EventHandler(this.showAllButton_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this._resultControl);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // _resultControl
            // 
            this._resultControl.AbideMandatoryProperty = false;
            this._resultControl.AlwaysShowUserResults = false;
            resources.ApplyResources(this._resultControl, "_resultControl");
            this._resultControl.Mode = ResultControl.SelectionMode.MultipleProperties;
            this._resultControl.MultipleSimulations = false;
            this._resultControl.Name = "_resultControl";
            resultCollection1.IncludedTypes = ResultCollection.AllowedTypes.TreatmentResults;
            resultCollection1.ShowOnlyGeneratedResults = false;
            this._resultControl.ResultVariables = resultCollection1;
            this._resultControl.SelectedOptimization = null;
            this._resultControl.SelectedSimulation = null;
            this._resultControl.ShowOnlyGeneratedResults = false;
            this._resultControl.Types = ResultCollection.AllowedTypes.TreatmentResults;
            this._resultControl.UserDefinedColumnAlias = null;
            // 
            // SelectPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Name = "SelectPropertiesControl";
            this.Load += new System.EventHandler(this.SelectPropertiesControl_Load);
            this.panel2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
