/*
 * Lets the user edit optimization settings: on Load it lists the names of licensed solver plugins,
 * adds a tab for each solver settings plugin, then copies stored values from the configuration
 * store and the active project's AnalysisArea into the controls. SaveValues writes them back the
 * same way. _solverName is the shared state: loadValues seeds it, the combo box handler overwrites
 * it on each selection, and SaveValues stores it. Load must run before SaveValues, because it
 * fills _solversSettingsControls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;


using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using ConfigurationHandling = Teldevex.Heureka.BaseLayer.ConfigurationHandling;

using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Solver;

using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.UI
{
    /// <summary>
    /// User control containing general settings for optimization model creation and management.
    /// </summary>
    public class OptimizationSettingsControl : UserControl
    {
        /// <summary>Constructor.</summary>
        public OptimizationSettingsControl(ModelManager modelManager)
        {
            // Runs first so every control exists and the Load handler is attached before any field
            // is used.
            InitializeComponent();

            _modelManager = modelManager;
            // Default solver, whose Name is the fallback when the stored solver name is missing or
            // not licensed.
            _solver = new CoinOrSolver();
        }

        #region Event handlers

        //----------------------------------------------------------
        //Event handlers
        //----------------------------------------------------------
        private void OptimizationSettings_Load(object sender, EventArgs e)
        {
            // The order matters: loadValues selects a solver by matching combo box text, so the
            // items must already be there.
            loadSolvers();
            loadSolverSettings();
            loadValues();
        }

        private void loadSolvers()
        {
            ConfigurationHandling.ConfigurationStore cs = ModelManager.Configuration;

            _selectSolverComboBox.Items.Clear();
            // All plugins are kept in _solvers, but the combo box only gets the names of those
            // with a license, as plain strings.
            _solvers = PluginLoader.GetPlugins<ISolver>(false).Cast<ISolver>().ToList();
            _selectSolverComboBox.Items.AddRange(_solvers.Where(s=> s.HasLicense).Select(s=> s.Name).Cast<object>().ToArray()); // announce available solvers
        }

        private void loadSolverSettings()
        {
            ConfigurationHandling.ConfigurationStore cs = ModelManager.Configuration;

            //load settings for all available solvers
            _solversSettingsControls = PluginLoader.GetPlugins<ISolverSettingsControl>(false);
            // Every settings plugin reads from the shared store. It gets a tab only when its
            // CustomSettingsControl is a Control, but SaveValues still saves it either way.
            foreach (ISolverSettingsControl ssc in _solversSettingsControls)
            {
                ssc.LoadSettings(cs);

                TabPage customSettingsTab = new TabPage(ssc.Name + " " + Properties.Resources.OptimizationSettingsControl_Settings);
                Control c = ssc.CustomSettingsControl as Control;
                if (c != null)
                {
                    c.Dock = DockStyle.Fill;
                    customSettingsTab.Controls.Add(c);
                    tabControl1.TabPages.Add(customSettingsTab);
                }
            }
            
        }

        private void loadValues()
        {
            ConfigurationHandling.ConfigurationStore cs = ModelManager.Configuration;

            // When the key is absent the default solver's name is used, so a first run selects it.
            _solverName = cs.GetString("SolverName", _solver.Name); //load name of the solver

            string tempFilesLocation = cs.GetString("TempFilesLocation", string.Empty);
            _tempFilesLocationTextBox.Text = tempFilesLocation;

            //locate the solver based on name
            bool foundLicensedSolver = false;
            // Matches on the displayed text. Setting SelectedIndex fires the handler, which sets
            // _solverName to this same name.
            for (int i = 0; i < _selectSolverComboBox.Items.Count; ++i)
            {
                if (_selectSolverComboBox.GetItemText(_selectSolverComboBox.Items[i]) == _solverName)
                {
                    _selectSolverComboBox.SelectedIndex = i; //this will invoke the _selectSolverComboBox_SelectedIndexChanged method
                    foundLicensedSolver = true;
                    break;
                }
            }

            //Unlicensed solver, use the default solver
            if (!foundLicensedSolver)
            {
                // Example: if "SolverName" holds a solver that is not among the licensed names,
                // this message is written and the default name is selected instead. If the default
                // is not listed either, nothing is selected and _solverName still holds the
                // default name for SaveValues.
                OutputWindow.OutputGeneral(string.Format("License not valid for {0}. Using {1} instead.", _solverName, _solver.Name));
                _solverName = _solver.Name;
                for (int i = 0; i < _selectSolverComboBox.Items.Count; ++i)
                {
                    if (_selectSolverComboBox.GetItemText(_selectSolverComboBox.Items[i]) == _solverName)
                    {
                        _selectSolverComboBox.SelectedIndex = i;
                        break;
                    }
                }
            }

            //update model display information
            string modelCompileResultPath = _modelManager.CompiledModelDirectory;
            // A null directory disables the open-folder button, which leaves _initialDirectory
            // null so that button1_Click cannot be reached.
            if (modelCompileResultPath == null)
            {
                button1.Enabled = false;
            }
            else
            {
                _initialDirectory = modelCompileResultPath;
            }
            _manCheckDependencyCheckBox.Checked = cs.GetBoolean("ManualCheckDependency", false);

            IProjectService ps = Service<IProjectService>.Get();
            // Without an active project, the solve-time and after-solve groups are disabled and
            // their edits keep the text the designer gave them.
            if (_modelManager != null && ps.ActiveProject != null)
            {
                Teldevex.Heureka.DomainLayer.Forest.AnalysisArea AnalysisArea = ps.ActiveProject.GetItem<AnalysisArea>();

                _roundToIntegerCheckBox.Checked = AnalysisArea.OptimizationRoundToInteger;
                _absoluteMipGapNumEdit.Text = AnalysisArea.OptimizationAbsoluteMipGap.ToString();
                _relativeMipGapNumEdit.Text = AnalysisArea.OptimizationRelativeMipGap.ToString();
                _timeLimitNumEdit.Text = AnalysisArea.OptimizationTimeLimit.ToString();
            }
            else
            {
                _duringSolveGroupBox.Enabled = false;
                _afterSolveGroupBox.Enabled = false;
            }
        }

        /// <summary>
        /// Runs both on user selection and when loadValues sets SelectedIndex.
        /// </summary>
        private void _selectSolverComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _solverName = _selectSolverComboBox.GetItemText(_selectSolverComboBox.SelectedItem);
            updateMipGapControls();

            // These fixed English texts replace the label text applied from resources.
            _relativeMipGapLabel.Text = "Relative mip gap:";
            _absoluteMipGapLabel.Text = "Absolute mip gap:";
        }

        /// <summary>
        /// Enables both gap editors, whatever solver is selected.
        /// </summary>
        private void updateMipGapControls()
        {
                _relativeMipGapNumEdit.Enabled = true;
                _absoluteMipGapNumEdit.Enabled = true;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The folder is opened in the shell only if it still exists on disk. Otherwise the
            // click does nothing.
            DirectoryInfo directoryInfo = new DirectoryInfo(_initialDirectory);
            if (directoryInfo.Exists)
            {
                System.Diagnostics.Process.Start(_initialDirectory);
            }
        }
        #endregion

        #region Public methods
        //----------------------------------------------------------
        //Public methods
        //----------------------------------------------------------

        //saves values to configuration store
        public void SaveValues()
        {
            // Must run after Load, because _solversSettingsControls is only filled there. Each
            // plugin saves its own settings before the general keys are written.
            ConfigurationHandling.ConfigurationStore cs = ModelManager.Configuration;

            foreach(ISolverSettingsControl ssc in _solversSettingsControls)
            {
                ssc.SaveSettings(cs);
            }
    
            cs.SetString("SolverName", _solverName);
            cs.SetBoolean("ManualCheckDependency", _manCheckDependencyCheckBox.Checked);
            cs.SetString("TempFilesLocation", _tempFilesLocationTextBox.Text);

            IProjectService ps = Service<IProjectService>.Get();
            if (_modelManager != null && ps.ActiveProject != null)
            {
                Teldevex.Heureka.DomainLayer.Forest.AnalysisArea AnalysisArea = ps.ActiveProject.GetItem<AnalysisArea>();

                AnalysisArea.OptimizationRoundToInteger = _roundToIntegerCheckBox.Checked;
                AnalysisArea.OptimizationAbsoluteMipGap = Convert.ToDouble(_absoluteMipGapNumEdit.Text);
                AnalysisArea.OptimizationRelativeMipGap = Convert.ToDouble(_relativeMipGapNumEdit.Text);
                AnalysisArea.OptimizationTimeLimit = Convert.ToInt32(_timeLimitNumEdit.Text);
                // The gap is always marked relative, whatever is entered for the absolute gap.
                AnalysisArea.OptimizationMipIsRelative = true;
            }
        }

        #endregion

        #region Visual component dispose
        /// <summary>
        /// Disposes the designer container along with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the General tab with its group boxes, applies localized layout and text from
        /// resources, and hooks the Load, combo selection and button click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptimizationSettingsControl));
            this._generalTabPage = new System.Windows.Forms.TabPage();
            this._buildLocationGroupBox = new System.Windows.Forms.GroupBox();
            this._tempFilesLocationTextBox = new System.Windows.Forms.TextBox();
            this._selectSolverComboBox = new System.Windows.Forms.ComboBox();
            this._duringSolveGroupBox = new System.Windows.Forms.GroupBox();
            this._relativeMipGapUnitLabel = new System.Windows.Forms.Label();
            this._relativeMipGapLabel = new System.Windows.Forms.Label();
            this._relativeMipGapNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._absoluteMipGapNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._timeLimitNumEdit = new Teldevex.Heureka.BaseLayer.HeurekaForms.NumEdit();
            this._absoluteMipGapUnitLabel = new System.Windows.Forms.Label();
            this._timeLimitUnitLabel = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this._absoluteMipGapLabel = new System.Windows.Forms.Label();
            this._afterSolveGroupBox = new System.Windows.Forms.GroupBox();
            this._roundToIntegerCheckBox = new System.Windows.Forms.CheckBox();
            this._beforeBuildGroupBox = new System.Windows.Forms.GroupBox();
            this._manCheckDependencyCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this._buildGroupBox = new System.Windows.Forms.GroupBox();
            this.button1 = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this._generalTabPage.SuspendLayout();
            this._buildLocationGroupBox.SuspendLayout();
            this._duringSolveGroupBox.SuspendLayout();
            this._afterSolveGroupBox.SuspendLayout();
            this._beforeBuildGroupBox.SuspendLayout();
            this._buildGroupBox.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _generalTabPage
            // 
            this._generalTabPage.Controls.Add(this._buildLocationGroupBox);
            this._generalTabPage.Controls.Add(this._selectSolverComboBox);
            this._generalTabPage.Controls.Add(this._duringSolveGroupBox);
            this._generalTabPage.Controls.Add(this._afterSolveGroupBox);
            this._generalTabPage.Controls.Add(this._beforeBuildGroupBox);
            this._generalTabPage.Controls.Add(this.label1);
            this._generalTabPage.Controls.Add(this._buildGroupBox);
            resources.ApplyResources(this._generalTabPage, "_generalTabPage");
            this._generalTabPage.Name = "_generalTabPage";
            this._generalTabPage.UseVisualStyleBackColor = true;
            // 
            // _buildLocationGroupBox
            // 
            resources.ApplyResources(this._buildLocationGroupBox, "_buildLocationGroupBox");
            this._buildLocationGroupBox.Controls.Add(this._tempFilesLocationTextBox);
            this._buildLocationGroupBox.Name = "_buildLocationGroupBox";
            this._buildLocationGroupBox.TabStop = false;
            // 
            // _tempFilesLocationTextBox
            // 
            resources.ApplyResources(this._tempFilesLocationTextBox, "_tempFilesLocationTextBox");
            this._tempFilesLocationTextBox.Name = "_tempFilesLocationTextBox";
            // 
            // _selectSolverComboBox
            // 
            this._selectSolverComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._selectSolverComboBox, "_selectSolverComboBox");
            this._selectSolverComboBox.Name = "_selectSolverComboBox";
            this._selectSolverComboBox.SelectedIndexChanged += new System.EventHandler(this._selectSolverComboBox_SelectedIndexChanged);
            // 
            // _duringSolveGroupBox
            // 
            resources.ApplyResources(this._duringSolveGroupBox, "_duringSolveGroupBox");
            this._duringSolveGroupBox.Controls.Add(this._relativeMipGapUnitLabel);
            this._duringSolveGroupBox.Controls.Add(this._relativeMipGapLabel);
            this._duringSolveGroupBox.Controls.Add(this._relativeMipGapNumEdit);
            this._duringSolveGroupBox.Controls.Add(this._absoluteMipGapNumEdit);
            this._duringSolveGroupBox.Controls.Add(this._timeLimitNumEdit);
            this._duringSolveGroupBox.Controls.Add(this._absoluteMipGapUnitLabel);
            this._duringSolveGroupBox.Controls.Add(this._timeLimitUnitLabel);
            this._duringSolveGroupBox.Controls.Add(this.label8);
            this._duringSolveGroupBox.Controls.Add(this._absoluteMipGapLabel);
            this._duringSolveGroupBox.Name = "_duringSolveGroupBox";
            this._duringSolveGroupBox.TabStop = false;
            // 
            // _relativeMipGapUnitLabel
            // 
            resources.ApplyResources(this._relativeMipGapUnitLabel, "_relativeMipGapUnitLabel");
            this._relativeMipGapUnitLabel.Name = "_relativeMipGapUnitLabel";
            // 
            // _relativeMipGapLabel
            // 
            resources.ApplyResources(this._relativeMipGapLabel, "_relativeMipGapLabel");
            this._relativeMipGapLabel.Name = "_relativeMipGapLabel";
            // 
            // _relativeMipGapNumEdit
            // 
            this._relativeMipGapNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Double;
            resources.ApplyResources(this._relativeMipGapNumEdit, "_relativeMipGapNumEdit");
            this._relativeMipGapNumEdit.Name = "_relativeMipGapNumEdit";
            // 
            // _absoluteMipGapNumEdit
            // 
            this._absoluteMipGapNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Double;
            resources.ApplyResources(this._absoluteMipGapNumEdit, "_absoluteMipGapNumEdit");
            this._absoluteMipGapNumEdit.Name = "_absoluteMipGapNumEdit";
            // 
            // _timeLimitNumEdit
            // 
            this._timeLimitNumEdit.InputType = Teldevex.Heureka.BaseLayer.HeurekaForms.NumEditType.Integer;
            resources.ApplyResources(this._timeLimitNumEdit, "_timeLimitNumEdit");
            this._timeLimitNumEdit.Name = "_timeLimitNumEdit";
            // 
            // _absoluteMipGapUnitLabel
            // 
            resources.ApplyResources(this._absoluteMipGapUnitLabel, "_absoluteMipGapUnitLabel");
            this._absoluteMipGapUnitLabel.Name = "_absoluteMipGapUnitLabel";
            // 
            // _timeLimitUnitLabel
            // 
            resources.ApplyResources(this._timeLimitUnitLabel, "_timeLimitUnitLabel");
            this._timeLimitUnitLabel.Name = "_timeLimitUnitLabel";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // _absoluteMipGapLabel
            // 
            resources.ApplyResources(this._absoluteMipGapLabel, "_absoluteMipGapLabel");
            this._absoluteMipGapLabel.Name = "_absoluteMipGapLabel";
            // 
            // _afterSolveGroupBox
            // 
            resources.ApplyResources(this._afterSolveGroupBox, "_afterSolveGroupBox");
            this._afterSolveGroupBox.Controls.Add(this._roundToIntegerCheckBox);
            this._afterSolveGroupBox.Name = "_afterSolveGroupBox";
            this._afterSolveGroupBox.TabStop = false;
            // 
            // _roundToIntegerCheckBox
            // 
            resources.ApplyResources(this._roundToIntegerCheckBox, "_roundToIntegerCheckBox");
            this._roundToIntegerCheckBox.Name = "_roundToIntegerCheckBox";
            this._roundToIntegerCheckBox.UseVisualStyleBackColor = true;
            // 
            // _beforeBuildGroupBox
            // 
            resources.ApplyResources(this._beforeBuildGroupBox, "_beforeBuildGroupBox");
            this._beforeBuildGroupBox.Controls.Add(this._manCheckDependencyCheckBox);
            this._beforeBuildGroupBox.Name = "_beforeBuildGroupBox";
            this._beforeBuildGroupBox.TabStop = false;
            // 
            // _manCheckDependencyCheckBox
            // 
            resources.ApplyResources(this._manCheckDependencyCheckBox, "_manCheckDependencyCheckBox");
            this._manCheckDependencyCheckBox.Name = "_manCheckDependencyCheckBox";
            this._manCheckDependencyCheckBox.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _buildGroupBox
            // 
            resources.ApplyResources(this._buildGroupBox, "_buildGroupBox");
            this._buildGroupBox.Controls.Add(this.button1);
            this._buildGroupBox.Name = "_buildGroupBox";
            this._buildGroupBox.TabStop = false;
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this._generalTabPage);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // OptimizationSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tabControl1);
            this.Name = "OptimizationSettingsControl";
            this.Load += new System.EventHandler(this.OptimizationSettings_Load);
            this._generalTabPage.ResumeLayout(false);
            this._generalTabPage.PerformLayout();
            this._buildLocationGroupBox.ResumeLayout(false);
            this._buildLocationGroupBox.PerformLayout();
            this._duringSolveGroupBox.ResumeLayout(false);
            this._duringSolveGroupBox.PerformLayout();
            this._afterSolveGroupBox.ResumeLayout(false);
            this._afterSolveGroupBox.PerformLayout();
            this._beforeBuildGroupBox.ResumeLayout(false);
            this._beforeBuildGroupBox.PerformLayout();
            this._buildGroupBox.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Fields

        private ModelManager _modelManager;
        /// <summary>
        /// Compiled model folder opened by button1. It stays null when ModelManager reports no
        /// directory.
        /// </summary>
        private string _initialDirectory;

        /// <summary>
        /// Every solver plugin found, licensed or not.
        /// </summary>
        private IList<ISolver> _solvers;

        private IList<ISolverSettingsControl> _solversSettingsControls;      //settings controls of all available solvers

        /// <summary>
        /// Name of the selected solver, as shown in the combo box and stored under "SolverName".
        /// </summary>
        private string _solverName;
        /// <summary>
        /// Default solver, used only for its Name.
        /// </summary>
        private SolverBase _solver;

        private IContainer components;

        private TabPage _generalTabPage;

        private ComboBox _selectSolverComboBox;
        private GroupBox _duringSolveGroupBox;
        private Label _relativeMipGapUnitLabel;
        private Label _relativeMipGapLabel;
        private NumEdit _relativeMipGapNumEdit;
        private NumEdit _absoluteMipGapNumEdit;
        private NumEdit _timeLimitNumEdit;
        private Label _absoluteMipGapUnitLabel;
        private Label _timeLimitUnitLabel;
        private Label label8;
        private Label _absoluteMipGapLabel;
        private GroupBox _afterSolveGroupBox;
        private CheckBox _roundToIntegerCheckBox;
        private GroupBox _beforeBuildGroupBox;
        private CheckBox _manCheckDependencyCheckBox;
        private Label label1;
        private GroupBox _buildGroupBox;
        private Button button1;
        private TabControl tabControl1;
        private GroupBox _buildLocationGroupBox;
        private TextBox _tempFilesLocationTextBox;
        #endregion

    }
}
