 using System.Collections.Generic;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.Forest.UI 
{
    public class SelectPropertiesControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPropertiesControl));
            this._resultControl = new Teldevex.Heureka.DomainLayer.Forest.UI.ResultControl();
            this.setAsDefaultButton = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.saveResultVariableSettingsButton = new System.Windows.Forms.Button();
            this.loadResultVariableSettingsButton = new System.Windows.Forms.Button();
            this.selectNoneButton = new System.Windows.Forms.Button();
            this.selectDefaultButton = new System.Windows.Forms.Button();
            this.showDefaultButton = new System.Windows.Forms.Button();
            this.showAllButton = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ResultCollection resultCollection1 = new ResultCollection();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // _resultControl
            // 
            this._resultControl.AbideMandatoryProperty = false;
            this._resultControl.AlwaysShowUserResults = false;
            resources.ApplyResources(this._resultControl, "_resultControl");
            this._resultControl.Mode = Teldevex.Heureka.DomainLayer.Forest.UI.ResultControl.SelectionMode.MultipleProperties;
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
            this.saveResultVariableSettingsButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.disk_blue_window;
            resources.ApplyResources(this.saveResultVariableSettingsButton, "saveResultVariableSettingsButton");
            this.saveResultVariableSettingsButton.Name = "saveResultVariableSettingsButton";
            this.toolTip1.SetToolTip(this.saveResultVariableSettingsButton, resources.GetString("saveResultVariableSettingsButton.ToolTip"));
            this.saveResultVariableSettingsButton.UseVisualStyleBackColor = true;
            this.saveResultVariableSettingsButton.Click += new System.EventHandler(this.saveResultVariableSettingsButton_Click);
            // 
            // loadResultVariableSettingsButton
            // 
            this.loadResultVariableSettingsButton.BackColor = System.Drawing.Color.Transparent;
            this.loadResultVariableSettingsButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.OpenFile;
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
        #endregion

        private const string DefaultResultPropertiesSection = "Default";
        private const string LastSelectedPropertiesSection = "LastSelected";
        private const string ResultTypesStore = "ResultTypes";
        private string _storeIdentifier;
        private ProjectConfiguration _projectConfig;
        private System.Windows.Forms.Button setAsDefaultButton;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button selectDefaultButton;
        private System.Windows.Forms.Button showDefaultButton;
        private System.Windows.Forms.Button showAllButton;
        private System.Windows.Forms.Panel panel3;
        private Teldevex.Heureka.DomainLayer.Forest.UI.ResultControl _resultControl;
        private System.Windows.Forms.Button selectNoneButton;
        private System.Windows.Forms.Button saveResultVariableSettingsButton;
        private System.Windows.Forms.Button loadResultVariableSettingsButton;
        private System.Windows.Forms.ToolTip toolTip1;

        public static IDictionary<PropertyInfo, IList<SpeciesGroupCode>> GetDefaultProperties(TreatmentUnitResultType? treatmentUnitResultType, string identifier)
        {
            ResultPropertyCollection properties = GetDefaultSelectionFromStore(identifier)??new ResultPropertyCollection();
            return getProperties(properties, treatmentUnitResultType);
        }

        public static IDictionary<PropertyInfo, IList<SpeciesGroupCode>> GetLastSelectedProperties(TreatmentUnitResultType? treatmentUnitResultType, string identifier)
        {
            ResultPropertyCollection properties = GetLastSelection(identifier);
            if (properties == null)
            {
                return GetDefaultProperties(treatmentUnitResultType, identifier);
            }
            return getProperties(properties, treatmentUnitResultType);
        }

        private static IDictionary<PropertyInfo, IList<SpeciesGroupCode>> getProperties(ResultPropertyCollection propertyCollection, TreatmentUnitResultType? treatmentUnitResultType)
        {
            var properties = new Dictionary<PropertyInfo, IList<SpeciesGroupCode>>();
            foreach (ResultProperty resultProperty in propertyCollection)
            {
                if (!treatmentUnitResultType.HasValue || resultProperty.TreatmentUnitResultType == treatmentUnitResultType.Value)
                {
                    var list = resultProperty.Species.Count > 0? new List<SpeciesGroupCode>( resultProperty.Species):null;
                    properties.Add(resultProperty.Property, list);
                }
            }
            return properties;
        }

        public SelectPropertiesControl()
        {
            InitializeComponent();
            var assembly = Assembly.GetCallingAssembly();
            _projectConfig = GetProjectConfigurationFromActiveProject();

            _resultControl.ResultVariables.Add(assembly);
            _resultControl.BuildTree(null, null, null);
        }

        private static ProjectConfiguration GetProjectConfigurationFromActiveProject()
        {
            if (Teldevex.Heureka.BaseLayer.Services.ServiceManager.Instance.IsServiceLoaded<Teldevex.Heureka.BaseLayer.Projects.IProjectService>())
            {
                var project = Teldevex.Heureka.BaseLayer.Services.Service<Teldevex.Heureka.BaseLayer.Projects.IProjectService>.Get().ActiveProject;
                if (project != null)
                {
                    return project.GetItem<ProjectConfiguration>();
                }
            }
            return null;
        }

        public ResultControl ResultControl
        {
            get { return _resultControl; }
        }

        public string StoreIdentifier
        {
            get { return _storeIdentifier; }
            set { _storeIdentifier = value; }
        }

        #region Default and Last Selected

        public void SaveLastSelection()
        {
            if (_projectConfig != null)
            {
                string stored = LastSelectedPropertiesSection + _storeIdentifier;
                var collection = new ResultPropertyCollection(_resultControl.GetSelectedResultProperties());
                _projectConfig.SetLastPropertiesSelection(stored, collection);
            }
        }

        public void LoadLastSelection()
        {
            if (_projectConfig != null)
            {
                ResultPropertyCollection props = GetLastSelection(_storeIdentifier);
                if (props != null)
                {
                    selectProperties(props);
                    return;
                }
                selectDefaultProperties();
            }
        }

        public static ResultPropertyCollection GetLastSelection(string identifier)
        {
            string stored = LastSelectedPropertiesSection + identifier;
            ResultPropertyCollection properties = null;
            ProjectConfiguration projectConfig = GetProjectConfigurationFromActiveProject();
            if (projectConfig != null)
            {
                properties = projectConfig.GetLastPropertiesSelection(stored);
            }
            return properties ?? getOldSelectionFromStore(identifier);
        }

        public static ResultPropertyCollection GetDefaultSelectionFromStore(string identifier)
        {
            ConfigurationStore store = Teldevex.Heureka.BaseLayer.ConfigurationHandling.Configuration.Instance.GetStore(ResultTypesStore);
            string stored = DefaultResultPropertiesSection + identifier;
            var props = store.GetObject(stored, null) as ResultPropertyCollection;
            if( props == null || props.Count == 0 )
            {
                props = getOldSelectionFromStore(identifier);
            }
            return props;
        }
        #endregion

        public void MovePresetButtons(int buttonSteps)
        {
            loadResultVariableSettingsButton.Top -= buttonSteps*(loadResultVariableSettingsButton.Size.Height + 2*loadResultVariableSettingsButton.Margin.Top);
            saveResultVariableSettingsButton.Top -= buttonSteps * (saveResultVariableSettingsButton.Size.Height + 2 * saveResultVariableSettingsButton.Margin.Top);
        }
        private static ResultPropertyCollection getOldSelectionFromStore(string identifier)
        {
            ConfigurationStore store = Teldevex.Heureka.BaseLayer.ConfigurationHandling.Configuration.Instance.GetStore("ResultProperties " + identifier);
            var lastSelectedCollection = (ResultPropertyCollection) store.GetObject(LastSelectedPropertiesSection, null);
            return (ResultPropertyCollection) store.GetObject(DefaultResultPropertiesSection, lastSelectedCollection);
        }

        private void writeDefaultPropertiesToStore()
        {
            ConfigurationStore store = Teldevex.Heureka.BaseLayer.ConfigurationHandling.Configuration.Instance.GetStore(ResultTypesStore);
            var collection = new ResultPropertyCollection(_resultControl.GetSelectedResultProperties());
            string stored = DefaultResultPropertiesSection + _storeIdentifier;
            store.SetObject(stored, collection);
            store.Save();
        }

        private ResultPropertyCollection SelectedPropertiesCollection
        {
            get
            {
                return new ResultPropertyCollection(_resultControl.GetSelectedResultProperties());
            }
        }

        private void selectDefaultProperties()
        {
            _resultControl.UncheckAllNodes();
            ResultPropertyCollection properties = GetDefaultSelectionFromStore(_storeIdentifier);
            if (properties != null)
            {
                selectProperties(properties);
            }
        }

        private void selectProperties(ResultPropertyCollection properties)
        {
            _resultControl.UncheckAllNodes();
            if (properties == null)
            {
                return;
            }
            foreach (ResultProperty property in properties)
            {
                _resultControl.CheckProperty(property, false);
            }

            _resultControl.CollapseAll();
        }

        private void SelectPropertiesControl_Load(object sender, System.EventArgs e)
        {
            if (DesignMode)
            {
                return;
            }

            if (_resultControl.Mode == ResultControl.SelectionMode.MultipleProperties)
            {
                LoadLastSelection();
            }
            else
            {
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

        private void showAllButton_Click(object sender, System.EventArgs e)
        {
            _resultControl.ShowAll();
        }

        private void showDefault_Click(object sender, System.EventArgs e)
        {
        }

        private void selectNoneButton_Click(object sender, System.EventArgs e)
        {
            _resultControl.UncheckAllNodes();
        }

        private void loadResultVariableSettingsButton_Click(object sender, System.EventArgs e)
        {
            _resultControl.LoadResultVariableSettings();
        }

        private void saveResultVariableSettingsButton_Click(object sender, System.EventArgs e)
        {
            _resultControl.SaveResultVariableSettings();
        }
    }
}
