/*
 * Lets the user choose one or more saved result headers (simulations or optimizations) from a grid
 * and hands them back to the caller. Two constructors fix the list up front to the Monte Carlo
 * runs of a parent simulation or of an optimization, switch to single selection and hide the
 * planning-level combo box. The third constructor leaves the list open, so it is read from the
 * simulation manager and filtered by the level chosen in the combo box and by the required result
 * types. On Load the combo box is filled, which already rebinds the grid, then the grid is bound
 * again and the preselected row is marked. OK copies the selected rows into _selectedHeaders,
 * which the GetSelected methods then split by type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{

    /// <summary>
    /// Set ShowStrategicResults and ShowTacticalResults after construction but before the form is
    /// shown, since they are read only when the Load handler fills the combo box.
    /// </summary>
    public class SelectSimulationDialog : HeurekaForm
    {
        SimulationManager _simulationManager;
        /// <summary>
        /// Fixed list from a Monte Carlo constructor; null when the third constructor is used,
        /// which makes bindDataGrid query the simulation manager instead.
        /// </summary>
        IList<IResultHeader> _headersToChooseFrom;
        /// <summary>
        /// Assigned only in okButton_Click, so it stays null until the user confirms with at least
        /// one row selected; every GetSelected method reads it.
        /// </summary>
        IList<IResultHeader> _selectedHeaders;

        /// <summary>
        /// Result types every listed simulation must have; empty for the Monte Carlo constructors,
        /// so their lists are never narrowed.
        /// </summary>
        Type[] _requiredResults;
        ResultType _resultType;
        private bool _showStrategicResults = true;
        private bool _showTacticalResults;
        private bool _multiSelect = true;
        /// <summary>
        /// Planning level taken from the combo box; until a level is picked it keeps the enum's
        /// default value.
        /// </summary>
        private SimulationType _selectedSimulationType; 
        private bool _monteCarloSelect;
        /// <summary>
        /// Guid of the row to select after binding; null or Guid.Empty means no preselection.
        /// </summary>
        private Guid? _preselectedGuid;

        private System.ComponentModel.IContainer components = null;
        private DataGridView dataGridView1;
        private Button cancelButton;
        private Button okButton;
        private Label label1;
        private ComboBox resultTypeComboBox;
        private Label label2;
        private SplitContainer splitContainer1;
        private Panel panel1;
        private Panel panel2;

        public bool MonteCarloSelect
        {
            get { return _monteCarloSelect; }
            set
            {
                // Columns are rebuilt only when the flag turns on; turning it off leaves the Monte
                // Carlo columns in place until the next bindDataGrid call rebuilds them.
                if (value != _monteCarloSelect)
                {
                    _monteCarloSelect = value;
                    if (_monteCarloSelect)
                        defineColumns();
                }
            }
        }

        /// <summary>
        /// This constructor lists the Monte Carlo simulations of a parent simulation.
        /// </summary>
        /// <param name="simulationManager"></param>
        /// <param name="parentGuid"></param>
        /// <param name="preselectGuid"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public SelectSimulationDialog(SimulationManager simulationManager, Guid parentGuid, Guid? preselectGuid = default)
        {
            _simulationManager = simulationManager ?? throw new ArgumentNullException(nameof(simulationManager));
            _resultType = ResultType.Simulation;
            // The headers are copied into a list once here, so the set of rows offered is fixed
            // when the dialog is built.
            _headersToChooseFrom = simulationManager.GetMonteCarloSimulations(parentGuid).Cast<IResultHeader>().ToList();
            _requiredResults = Array.Empty<Type>();
            InitializeComponent();
            // MultiSelect writes to the grid and to label1, so it must come after
            // InitializeComponent.
            MultiSelect = false;
            MonteCarloSelect = true;
            splitContainer1.Panel1Collapsed = true; // Hide strat/tactical selection
            // Only read when the grid is bound on Load, so setting it last is enough.
            _preselectedGuid = preselectGuid;
        }

        /// <summary>
        /// This constructor lists the Monte Carlo optimizations of an optimization.
        /// </summary>
        /// <param name="simulationManager"></param>
        /// <param name="optimization"></param>
        /// <param name="preselectOptimization"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public SelectSimulationDialog(SimulationManager simulationManager, IOptimization optimization, Guid? preselectOptimization = default)
        {
            _simulationManager = simulationManager ?? throw new ArgumentNullException(nameof(simulationManager));
            _resultType = ResultType.Optimization;
            _headersToChooseFrom = simulationManager.GetMonteCarloOptimizations(optimization).Cast<IResultHeader>().ToList();
            _requiredResults = Array.Empty<Type>();
            InitializeComponent();
            MultiSelect = false;
            MonteCarloSelect = true;
            // Collapses the combo box panel, as in the Monte Carlo simulation constructor.
            splitContainer1.Panel1Collapsed = true;
            _preselectedGuid = preselectOptimization;
        }

        /// <summary>
        /// This constructor should only be used if strategic or tactical simulations are required.
        /// </summary>
        /// <param name="simulationManager"></param>
        /// <param name="requiredResults"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public SelectSimulationDialog(SimulationManager simulationManager, params Type[] requiredResults)
        {
            _simulationManager = simulationManager ?? throw new ArgumentNullException(nameof(simulationManager));
            _resultType = ResultType.Simulation;
            // With params, a call with no types gives an empty array, so every simulation with
            // results of the chosen level is listed.
            _requiredResults = requiredResults;
            InitializeComponent();
            // Builds the non-Monte-Carlo columns now; _headersToChooseFrom stays null, so the grid
            // later lists the manager's simulations.
            defineColumns();
        }

        /// <summary>
        /// Set/clear flag indicating if the dialog should list strategic simulations in the selection list.
        /// </summary>
        public bool ShowStrategicResults
        {
            get { return _showStrategicResults; }
            set { _showStrategicResults = value; }
        }

        /// <summary>
        /// Set/clear flag indicating if the dialog should list tactical simulations in the selection list.
        /// </summary>
        public bool ShowTacticalResults
        {
            get { return _showTacticalResults; }
            set { _showTacticalResults = value; }
        }

        /// <summary>
        /// Set/clear flag indicating if the dialog should allow more than one simulation/optimization to be selected.
        /// </summary>
        public bool MultiSelect
        {
            get { return _multiSelect; }
            set
            {
                _multiSelect = value;
                // Keeps the field, the grid's selection mode and the instruction label in step;
                // for optimizations the label text is replaced again on Load.
                dataGridView1.MultiSelect = value;
                label1.Text = _multiSelect ? Resources.SelectSimulationDialog_Select_one_or_more_sims : Resources.SelectSimulationDialog_Select_a_simulation;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // With no row selected the user is warned and DialogResult stays unset, so the dialog
            // remains open.
            if (dataGridView1.SelectedRows.Count == 0)
            {
                MessageBox.Show(Resources.ResultsContainerControl_No_simulation_selected, Resources.SelectSimulationDialog_okButton_Click_Select_simulation, MessageBoxButtons.OK);
                return;
            }
            // A new list on each OK, holding each selected row's bound header in SelectedRows
            // order.
            _selectedHeaders = new List<IResultHeader>();
            foreach (DataGridViewRow row in dataGridView1.SelectedRows)
            {
                _selectedHeaders.Add((IResultHeader)row.DataBoundItem);
            }
            // Setting DialogResult closes the modal dialog and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void bindComboBox()
        {
            // Cleared first so repeated calls do not duplicate the levels. Selecting index 0 below
            // raises SelectedIndexChanged, which sets the level and binds the grid, so on Load the
            // grid is bound here and once more by the Load handler. If both flags are false the
            // combo stays empty and the level keeps its default value.
            resultTypeComboBox.Items.Clear();
            // Add strategic and tactical simulation options if required.
            if (_showStrategicResults)
                resultTypeComboBox.Items.Add(SimulationType.Strategic);
            if (_showTacticalResults)
                resultTypeComboBox.Items.Add(SimulationType.Tactical);

            // Select a simulation type.
            if (resultTypeComboBox.Items.Count > 0)
                resultTypeComboBox.SelectedIndex = 0;
        }

        private void bindDataGrid()
        {
            // Collects the headers that pass the required-result check.
            var filteredList = new List<IResultHeader>();

            // Use persisted simulations if the list isn't predefined.
            IEnumerable<IResultHeader> simsToSelect =
                (IEnumerable<IResultHeader>)_headersToChooseFrom ??
                    _simulationManager.Simulations.Where(s => s.ResultsCount > 0 && s.SimulationType == _selectedSimulationType);

            // When the list comes from the manager, the Where query is deferred, so it is
            // evaluated here with the current _selectedSimulationType.
            foreach (var sim in simsToSelect)
            {
                // A header stays in unless a required treatment-unit result type is missing from
                // it.
                bool include = true;

                // Loop through required results and make sure that each sim has each result
                // that is required. If not, remove the selected sim from the list.
                // NOTE - required results for optimization are NOT included in this process
                //        as optimizations don't contain results - the simulation they point 
                //        at contains the actual results.

                // However, treatment results are available in the parameters collection and so
                // we still need to supply these but not the variable results.
                foreach (var requiredResult in _requiredResults)
                {
                    // Only required types carrying TreatmentUnitResultAttribute are checked; other
                    // types never exclude a header. Example: required {A, B} with only A marked, a
                    // simulation whose ResultTypes hold A but not B is still listed.
                    if (requiredResult.GetCustomAttribute(typeof(TreatmentUnitResultAttribute)) != null)
                    {
                        var simulation = sim as Simulation;
                        if (simulation != null && !simulation.ResultTypes.Contains(requiredResult))
                        {
                            include = false;
                            break;
                        }

                        // An optimization is checked against the result types of the simulation it
                        // refers to.
                        var optimization = sim as IOptimization;
                        if (optimization != null && !optimization.Simulation.ResultTypes.Contains(requiredResult))
                        {
                            include = false;
                            break;
                        }
                    }
                }

                // If we can still include the sim, add it to the filtered list
                if (include)
                    filteredList.Add(sim);
            }

            // Monte Carlo and optimization lists are bound as given, so the required-result filter
            // above takes effect only for the plain simulation list.
            if (_monteCarloSelect || _resultType == ResultType.Optimization)
            {
                // Use the un-filtered list for MonteCarlo simulations or Optimization results
                dataGridView1.DataSource = simsToSelect;
            }
            else
            {
                // Binds a concrete List of Simulation built from the filtered headers.
                dataGridView1.DataSource = filteredList.Cast<Simulation>().ToList();
            }

            // Columns are rebuilt after every rebind; with AutoGenerateColumns off (set on Load)
            // these are the only columns shown.
            defineColumns();
           
            // Preselect the desired row
            if (_preselectedGuid.HasValue && _preselectedGuid.Value != Guid.Empty)
            {
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    // Rows are matched on their bound header's Guid; the first match is selected
                    // and the search stops.
                    if (row.DataBoundItem is IResultHeader item && item.Guid == _preselectedGuid)
                    {
                        row.Selected = true;
                        break;
                    }
                }
            }
        }

        private void defineColumns()
        {
            // Clearing first lets the method run after every rebind without stacking duplicate
            // columns.
            dataGridView1.Columns.Clear();
            var keyColumn = new DataGridViewTextBoxColumn();
            // Monte Carlo lists are numbered by their Monte Carlo index, other lists by simulation
            // number.
            keyColumn.DataPropertyName = _monteCarloSelect ? "MonteCarloIndex" : "SimulationNo";
            keyColumn.HeaderText = "No";
            keyColumn.ReadOnly = true;
            keyColumn.Width = 50;
            dataGridView1.Columns.Add(keyColumn);

            var nameColumn = new DataGridViewTextBoxColumn();
            nameColumn.DataPropertyName = "Description";
            nameColumn.HeaderText = "Name";
            nameColumn.ReadOnly = true;
            dataGridView1.Columns.Add(nameColumn);
            // In Monte Carlo mode the name column takes the spare width, since the date and
            // result-type columns are left out.
            if (_monteCarloSelect)
                nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            if (!_monteCarloSelect)
            {
                var createdColumn = new DataGridViewTextBoxColumn();
                // When _resultType equals the enum's zero value the column binds SimulationDate,
                // otherwise CreateDate.
                createdColumn.DataPropertyName = _resultType == 0 ? "SimulationDate" : "CreateDate";
                createdColumn.HeaderText = "Date";
                createdColumn.ReadOnly = true;
                dataGridView1.Columns.Add(createdColumn);

                var resultTypesColumn = new DataGridViewTextBoxColumn();
                resultTypesColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                // Read by property name from each bound item.
                resultTypesColumn.DataPropertyName = "ResultTypesString";
                resultTypesColumn.HeaderText = "Result Types";
                resultTypesColumn.ReadOnly = true;
                dataGridView1.Columns.Add(resultTypesColumn);
            }
        }

        private void SelectSimulationDialog_Load(object sender, EventArgs e)
        {
            // Turned off before any binding so the grid shows only the columns built by
            // defineColumns.
            dataGridView1.AutoGenerateColumns = false;
            if (_resultType == ResultType.Optimization)
            {
                // Sets both the instruction label and the window title, replacing the label text
                // written by MultiSelect.
                label1.Text = Text = Resources.SelectSimulationDialog_Select_Optimization;
            }

            // Monte Carlo lists are fixed, so the planning-level combo box is not filled for them.
            if (!_monteCarloSelect)
            {
                bindComboBox();
            }

            // Binds with the level chosen above and applies the preselection.
            bindDataGrid();
        }

        /// <summary>
        /// This method returns simulations only. If <see cref="IOptimization"/> results are returned, 
        /// they are ignored.
        /// </summary>
        /// <returns>List of <see cref="Simulation"/> results.</returns>
        public IList<Simulation> GetSelectedSimulations()
        {
            // OfType drops any optimizations; the result is empty when only optimizations were
            // chosen.
            return _selectedHeaders.OfType<Simulation>().ToList();
        }

        /// <summary>
        /// This method returns the first selected simulation only. If <see cref="IOptimization"/> 
        /// results are returned, they are ignored.
        /// </summary>
        /// <returns>The first selected <see cref="Simulation"/> result.</returns>
        public Simulation GetSelectedSimulation()
        {
            // FirstOrDefault gives null when no simulation was selected.
            return _selectedHeaders.OfType<Simulation>().FirstOrDefault();
        }

        /// <summary>
        /// This method returns optimizations only. If <see cref="Simulation"/> results are returned, 
        /// they are ignored.
        /// </summary>
        /// <returns>List of <see cref="IOptimization"/> results.</returns>
        public IList<IOptimization> GetSelectedOptimizations()
        {
            // OfType drops any simulations from the selection.
            return _selectedHeaders.OfType<IOptimization>().ToList();
        }

        /// <summary>
        /// This method returns the first selected optimization only. If <see cref="Simulation"/> 
        /// results are returned, they are ignored.
        /// </summary>
        /// <returns>The first selected <see cref="IOptimization"/> result.</returns>
        public IOptimization GetSelectedOptimization()
        {
            // Gives null when no optimization was selected.
            return _selectedHeaders.OfType<IOptimization>().FirstOrDefault();
        }

        private void resultTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // At index -1 the previous level is kept, but the grid is still rebound.
            if (resultTypeComboBox.SelectedIndex > -1)
            {
                _selectedSimulationType = (SimulationType)resultTypeComboBox.SelectedItem;
            }

            bindDataGrid();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSimulationDialog));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.label2 = new System.Windows.Forms.Label();
            this.resultTypeComboBox = new System.Windows.Forms.ComboBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.label1 = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.resultTypeComboBox);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel2);
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // resultTypeComboBox
            // 
            this.resultTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.resultTypeComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.resultTypeComboBox, "resultTypeComboBox");
            this.resultTypeComboBox.Name = "resultTypeComboBox";
            this.resultTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.resultTypeComboBox_SelectedIndexChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.dataGridView1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.okButton);
            this.panel1.Controls.Add(this.cancelButton);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // SelectSimulationDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectSimulationDialog";
            this.ShowIcon = false;
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.Load += new System.EventHandler(this.SelectSimulationDialog_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
