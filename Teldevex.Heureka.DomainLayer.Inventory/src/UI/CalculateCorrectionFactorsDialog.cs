/*
 * Runs a three-page wizard that calibrates the sample trees of one inventory and shows the
 * resulting correction-factor tables. The user picks a sampling type and a whole-number parameter.
 * If the inventory has no sample design, the user then imports or clears stratum assignments per
 * treatment unit. The shared calculateCorrectionFactors step runs a SampleTreeCalibrator under a
 * modal progress form and binds five read-only grids. Each page is driven by a nested state class
 * that reaches into the dialog's private controls and _inventory. The chain of states is fixed
 * when the dialog is constructed. Finishing marks the inventory ReadyToPublish and saves it, and
 * cancelling closes the dialog without saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Inventory.Functions;
using Teldevex.Heureka.DomainLayer.Inventory.Properties;
using Teldevex.Heureka.DomainLayer.Inventory.SummaryInventory;
using System.IO;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.Inventory.UI
{
    public class CalculateCorrectionFactorsDialog : Form
    {
        /// <summary>
        /// The inventory being calibrated. The states read its SampleDesign and TreatmentUnits. The
        /// import page rewrites the MockStratumId of its units, and the results page saves it.
        /// </summary>
        private Inventory _inventory;
        /// <summary>
        /// Moves wizardControl1 between pages through a chain of page states. Its current State
        /// supplies the help topic.
        /// </summary>
        private WizardHelper _wizardHelper;
        /// <summary>
        /// Calibrator from the most recent run. It is replaced on every calculation, and its tables
        /// are what the result grids show.
        /// </summary>
        private SampleTreeCalibrator _sampleTreeCalibrator;
        #region Designer code
        private IContainer components;
        private Crownwood.DotNetMagic.Controls.WizardPage resultsPage;
        private Crownwood.DotNetMagic.Controls.TabControl tabControl1;
        private Crownwood.DotNetMagic.Controls.TabPage tabPage1;
        private DataGridView averageValuesDataGridView;
        private Crownwood.DotNetMagic.Controls.TabPage tabPage2;
        private DataGridView correctionFactorsDataGridView;
        private Crownwood.DotNetMagic.Controls.TabPage tabPage3;
        private DataGridView correctionStratumDataGridView;
        private Crownwood.DotNetMagic.Controls.TabPage tabPage4;
        private DataGridView correctionAreaDataGridView;
        private Crownwood.DotNetMagic.Controls.WizardPage importStratumNoPage;
        private Crownwood.DotNetMagic.Controls.WizardPage calibrationTypeWizardPage;
        private Label label1;
        private EnumComboBox enumComboBox1;
        private Crownwood.DotNetMagic.Controls.WizardControl wizardControl1;
        private Button _browseButton;
        private TextBox _stratumTextBox;
        private Label label2;
        private Panel _importStratumPanel;
        private RadioButton _importStratumRadioButton;
        private RadioButton _skipStratumRadioButton;
        private Label label3;
        private ToolTip toolTip1;
        /// <summary>
        /// Whole-number calibration parameter, 10 by default. It is always passed to the
        /// calibrator, even while hidden.
        /// </summary>
        private NumericUpDown numericUpDown1;
        private Crownwood.DotNetMagic.Controls.TabPage tabPage5;
        private DataGridView correctionFactorsAssignment;
        #endregion

        /// <summary>
        /// InitializeComponent must come first so wizardControl1 exists for the helper. _inventory
        /// must be set before SamplingTypeState is built, because that constructor reads its
        /// SampleDesign.
        /// </summary>
        public CalculateCorrectionFactorsDialog(Inventory inventory)
        {
            InitializeComponent();
            _inventory = inventory;
            _wizardHelper = new WizardHelper(wizardControl1);
            // The wizard starts at the sampling-type page. Each state builds its successor in its
            // constructor.
            _wizardHelper.State = new SamplingTypeState(this, _wizardHelper);
            _wizardHelper.Finished += _wizardHelper_Finished;
        }

        #region Dialog Event Handlers

        private void _wizardHelper_Finished(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Closes the dialog with Cancel. Nothing is saved here; only ResultState.DoFinish saves.
        /// </summary>
        private void _wizardControl1_CancelClick(Object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// The designer leaves EnumType null, so the combo box gets its enum items only here,
        /// inside one BeginInit/EndInit batch.
        /// </summary>
        private void SummaryInventoryForm_Load(object sender, EventArgs e)
        {
            _wizardHelper.Load();
            enumComboBox1.BeginInit();
            enumComboBox1.EnumType = typeof(CorrectionSamplingType);
            enumComboBox1.MultipleSelect = false;
            enumComboBox1.EndInit();
            // Set after EndInit so the enum items exist. CalibrationFunction is the default
            // choice.
            enumComboBox1.SelectedValue = CorrectionSamplingType.CalibrationFunction;
        }

        /// <summary>
        /// Opens the help topic of whichever page state is current, so the topic follows the
        /// visible page.
        /// </summary>
        private void SummaryInventoryForm_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            HeurekaHelp.ShowHelp(this, _wizardHelper.State.HelpLink);
        }
        #endregion


        /// <summary>
        /// Runs the calibration under a progress dialog and binds the result tables. On cancel or
        /// failure it returns false with a message and leaves the grids empty.
        /// </summary>
        private bool calculateCorrectionFactors(out string error)
        {
            try
            {
                // The cursor is set inside the try so the finally block always restores it, even
                // if the grid resets throw.
                Cursor = Cursors.WaitCursor;
                // Grids are emptied first, so a cancelled or failed run never shows the tables
                // from a previous run.
                correctionStratumDataGridView.DataSource = null;
                correctionFactorsDataGridView.DataSource = null;
                correctionAreaDataGridView.DataSource = null;
                averageValuesDataGridView.DataSource = null;
                correctionFactorsAssignment.DataSource = null;

                // The decimal is truncated to int. It is passed even when the control is hidden
                // for MinimumSDSample.
                _sampleTreeCalibrator = new SampleTreeCalibrator(_inventory, 
                    (CorrectionSamplingType)enumComboBox1.SelectedValue,
                    (int)numericUpDown1.Value);

                // The form is modal and disposed after use. Abort and Cancel are handled
                // explicitly, and any other result is treated as a successful run.
                using (var progress = new ProgressForm(_sampleTreeCalibrator))
                {
                    var result = progress.ShowDialog();
                    // Abort means the calibrator failed. Its exception is rethrown here and turned
                    // into the error text by the catch below.
                    if (result == DialogResult.Abort)
                    {
                        throw progress.Error;
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        error = "Cancelled by user";
                        return false;
                    }
                   
                    // Grids are bound only after a run that was neither aborted nor cancelled, so
                    // partial results never appear.
                    correctionStratumDataGridView.DataSource = _sampleTreeCalibrator.CorrectionFactorStratum;
                    correctionFactorsDataGridView.DataSource = _sampleTreeCalibrator.CorrectionFactorTreatmentUnit;
                    correctionAreaDataGridView.DataSource = _sampleTreeCalibrator.CorrectionFactorArea;
                    correctionFactorsAssignment.DataSource = _sampleTreeCalibrator.CorrectionFactorAssignment;
                    // This table comes from CorrectionFactorSummary reading the inventory, not
                    // from the calibrator's own tables.
                    averageValuesDataGridView.DataSource = CorrectionFactorSummary.GetResultsTable(_inventory);
                }
                error = String.Empty;
                return true;
            }
            catch (Exception e)
            {
                // Only the message reaches the caller. Both callers show it in a message box and
                // keep the wizard on the current page.
                error = e.Message;
                return false;
            }
            finally
            {
                // The cursor is restored on success, cancel and failure alike.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Only fills in the path. The file is read later, in ImportStratumState.DoNext, and the
        /// text change re-evaluates whether Next is allowed.
        /// </summary>
        private void _browseButton_Click(object sender, EventArgs e)
        {
            using (var open = new OpenFileDialog())
            {
                open.CheckFileExists = true;
                open.Multiselect = false;
                // A .csv file is later parsed by the CSV reader. A .dat, .txt or any other file is
                // parsed as fixed-width text.
                open.Filter =
                    @"Supported files (*.dat; *.txt; *.csv)|*.dat;*.txt;*.csv|All files (*.*)|*.*";
                if (open.ShowDialog(this) == DialogResult.OK)
                {
                    _stratumTextBox.Text = open.FileName;
                }
            }
        }

        /// <summary>
        /// Raised when the selected sampling type changes. It toggles the parameter controls so
        /// they show only for types that use them.
        /// </summary>
        private void _enumComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

            var comboBox = sender as EnumComboBox;
            // The numeric input is hidden only while MinimumSDSample is selected. Any other sender
            // or enum type keeps it visible.
            var visible = comboBox == null 
                || comboBox.EnumType != typeof(CorrectionSamplingType)
                || (CorrectionSamplingType)comboBox.SelectedValue != CorrectionSamplingType.MinimumSDSample;

            // The label and the numeric input are always shown or hidden together.
            label3.Visible = visible;
            numericUpDown1.Visible = visible;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. The wizard pages are ordered as sampling type, stratum import, then
        /// results. Most text, sizes and positions come from the resource file. Browse click, combo
        /// selection change, cancel, help and load handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalculateCorrectionFactorsDialog));
            this.resultsPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.tabControl1 = new Crownwood.DotNetMagic.Controls.TabControl();
            this.tabPage1 = new Crownwood.DotNetMagic.Controls.TabPage();
            this.averageValuesDataGridView = new System.Windows.Forms.DataGridView();
            this.tabPage2 = new Crownwood.DotNetMagic.Controls.TabPage();
            this.correctionFactorsDataGridView = new System.Windows.Forms.DataGridView();
            this.tabPage3 = new Crownwood.DotNetMagic.Controls.TabPage();
            this.correctionStratumDataGridView = new System.Windows.Forms.DataGridView();
            this.tabPage4 = new Crownwood.DotNetMagic.Controls.TabPage();
            this.correctionAreaDataGridView = new System.Windows.Forms.DataGridView();
            this.tabPage5 = new Crownwood.DotNetMagic.Controls.TabPage();
            this.correctionFactorsAssignment = new System.Windows.Forms.DataGridView();
            this.importStratumNoPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this._importStratumPanel = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this._stratumTextBox = new System.Windows.Forms.TextBox();
            this._browseButton = new System.Windows.Forms.Button();
            this._importStratumRadioButton = new System.Windows.Forms.RadioButton();
            this._skipStratumRadioButton = new System.Windows.Forms.RadioButton();
            this.calibrationTypeWizardPage = new Crownwood.DotNetMagic.Controls.WizardPage();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.enumComboBox1 = new Teldevex.Heureka.BaseLayer.HeurekaForms.EnumComboBox();
            this.wizardControl1 = new Crownwood.DotNetMagic.Controls.WizardControl();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.resultsPage.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.averageValuesDataGridView)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.correctionFactorsDataGridView)).BeginInit();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.correctionStratumDataGridView)).BeginInit();
            this.tabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.correctionAreaDataGridView)).BeginInit();
            this.tabPage5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.correctionFactorsAssignment)).BeginInit();
            this.importStratumNoPage.SuspendLayout();
            this._importStratumPanel.SuspendLayout();
            this.calibrationTypeWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.enumComboBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // resultsPage
            // 
            resources.ApplyResources(this.resultsPage, "resultsPage");
            this.resultsPage.Controls.Add(this.tabControl1);
            this.resultsPage.FullPage = false;
            this.resultsPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.resultsPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.resultsPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.resultsPage.Name = "resultsPage";
            this.resultsPage.SelectBackColor = System.Drawing.Color.Empty;
            this.resultsPage.Selected = false;
            this.resultsPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.resultsPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.OfficeDockSides = false;
            this.tabControl1.PositionTop = true;
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.ShowDropSelect = false;
            this.tabControl1.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.tabControl1.TabPages.AddRange(new Crownwood.DotNetMagic.Controls.TabPage[] {
            this.tabPage1,
            this.tabPage2,
            this.tabPage3,
            this.tabPage4,
            this.tabPage5});
            this.tabControl1.TextTips = true;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.averageValuesDataGridView);
            this.tabPage1.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabPage1.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabPage1.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.SelectBackColor = System.Drawing.Color.Empty;
            this.tabPage1.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabPage1.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // averageValuesDataGridView
            // 
            this.averageValuesDataGridView.AllowUserToAddRows = false;
            this.averageValuesDataGridView.AllowUserToDeleteRows = false;
            this.averageValuesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.averageValuesDataGridView, "averageValuesDataGridView");
            this.averageValuesDataGridView.Name = "averageValuesDataGridView";
            this.averageValuesDataGridView.ReadOnly = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.correctionFactorsDataGridView);
            this.tabPage2.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabPage2.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabPage2.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.SelectBackColor = System.Drawing.Color.Empty;
            this.tabPage2.Selected = false;
            this.tabPage2.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabPage2.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // correctionFactorsDataGridView
            // 
            this.correctionFactorsDataGridView.AllowUserToAddRows = false;
            this.correctionFactorsDataGridView.AllowUserToDeleteRows = false;
            this.correctionFactorsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.correctionFactorsDataGridView, "correctionFactorsDataGridView");
            this.correctionFactorsDataGridView.Name = "correctionFactorsDataGridView";
            this.correctionFactorsDataGridView.ReadOnly = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.correctionStratumDataGridView);
            this.tabPage3.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabPage3.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabPage3.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.SelectBackColor = System.Drawing.Color.Empty;
            this.tabPage3.Selected = false;
            this.tabPage3.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabPage3.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // correctionStratumDataGridView
            // 
            this.correctionStratumDataGridView.AllowUserToAddRows = false;
            this.correctionStratumDataGridView.AllowUserToDeleteRows = false;
            this.correctionStratumDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.correctionStratumDataGridView, "correctionStratumDataGridView");
            this.correctionStratumDataGridView.Name = "correctionStratumDataGridView";
            this.correctionStratumDataGridView.ReadOnly = true;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.correctionAreaDataGridView);
            this.tabPage4.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabPage4.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabPage4.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tabPage4, "tabPage4");
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.SelectBackColor = System.Drawing.Color.Empty;
            this.tabPage4.Selected = false;
            this.tabPage4.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabPage4.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // correctionAreaDataGridView
            // 
            this.correctionAreaDataGridView.AllowUserToAddRows = false;
            this.correctionAreaDataGridView.AllowUserToDeleteRows = false;
            this.correctionAreaDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.correctionAreaDataGridView, "correctionAreaDataGridView");
            this.correctionAreaDataGridView.Name = "correctionAreaDataGridView";
            this.correctionAreaDataGridView.ReadOnly = true;
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.correctionFactorsAssignment);
            this.tabPage5.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabPage5.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabPage5.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tabPage5, "tabPage5");
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.SelectBackColor = System.Drawing.Color.Empty;
            this.tabPage5.Selected = false;
            this.tabPage5.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabPage5.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // correctionFactorsAssignment
            // 
            this.correctionFactorsAssignment.AllowUserToAddRows = false;
            this.correctionFactorsAssignment.AllowUserToDeleteRows = false;
            this.correctionFactorsAssignment.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.correctionFactorsAssignment, "correctionFactorsAssignment");
            this.correctionFactorsAssignment.Name = "correctionFactorsAssignment";
            this.correctionFactorsAssignment.ReadOnly = true;
            // 
            // importStratumNoPage
            // 
            resources.ApplyResources(this.importStratumNoPage, "importStratumNoPage");
            this.importStratumNoPage.Controls.Add(this._importStratumPanel);
            this.importStratumNoPage.Controls.Add(this._importStratumRadioButton);
            this.importStratumNoPage.Controls.Add(this._skipStratumRadioButton);
            this.importStratumNoPage.FullPage = false;
            this.importStratumNoPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.importStratumNoPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.importStratumNoPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.importStratumNoPage.Name = "importStratumNoPage";
            this.importStratumNoPage.SelectBackColor = System.Drawing.Color.Empty;
            this.importStratumNoPage.Selected = false;
            this.importStratumNoPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.importStratumNoPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // _importStratumPanel
            // 
            resources.ApplyResources(this._importStratumPanel, "_importStratumPanel");
            this._importStratumPanel.Controls.Add(this.label2);
            this._importStratumPanel.Controls.Add(this._stratumTextBox);
            this._importStratumPanel.Controls.Add(this._browseButton);
            this._importStratumPanel.Name = "_importStratumPanel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _stratumTextBox
            // 
            resources.ApplyResources(this._stratumTextBox, "_stratumTextBox");
            this._stratumTextBox.Name = "_stratumTextBox";
            // 
            // _browseButton
            // 
            resources.ApplyResources(this._browseButton, "_browseButton");
            this._browseButton.Image = global::Teldevex.Heureka.DomainLayer.Inventory.Properties.Resources.browse;
            this._browseButton.Name = "_browseButton";
            this._browseButton.UseVisualStyleBackColor = true;
            this._browseButton.Click += new System.EventHandler(this._browseButton_Click);
            // 
            // _importStratumRadioButton
            // 
            resources.ApplyResources(this._importStratumRadioButton, "_importStratumRadioButton");
            this._importStratumRadioButton.Checked = true;
            this._importStratumRadioButton.Name = "_importStratumRadioButton";
            this._importStratumRadioButton.TabStop = true;
            this._importStratumRadioButton.UseVisualStyleBackColor = true;
            // 
            // _skipStratumRadioButton
            // 
            resources.ApplyResources(this._skipStratumRadioButton, "_skipStratumRadioButton");
            this._skipStratumRadioButton.Name = "_skipStratumRadioButton";
            this._skipStratumRadioButton.UseVisualStyleBackColor = true;
            // 
            // calibrationTypeWizardPage
            // 
            resources.ApplyResources(this.calibrationTypeWizardPage, "calibrationTypeWizardPage");
            this.calibrationTypeWizardPage.Controls.Add(this.numericUpDown1);
            this.calibrationTypeWizardPage.Controls.Add(this.label3);
            this.calibrationTypeWizardPage.Controls.Add(this.label1);
            this.calibrationTypeWizardPage.Controls.Add(this.enumComboBox1);
            this.calibrationTypeWizardPage.FullPage = false;
            this.calibrationTypeWizardPage.InactiveBackColor = System.Drawing.Color.Empty;
            this.calibrationTypeWizardPage.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.calibrationTypeWizardPage.InactiveTextColor = System.Drawing.Color.Empty;
            this.calibrationTypeWizardPage.Name = "calibrationTypeWizardPage";
            this.calibrationTypeWizardPage.SelectBackColor = System.Drawing.Color.Empty;
            this.calibrationTypeWizardPage.SelectTextBackColor = System.Drawing.Color.Empty;
            this.calibrationTypeWizardPage.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // numericUpDown1
            // 
            resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
            this.numericUpDown1.Name = "numericUpDown1";
            this.toolTip1.SetToolTip(this.numericUpDown1, resources.GetString("numericUpDown1.ToolTip"));
            this.numericUpDown1.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.toolTip1.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // enumComboBox1
            // 
            this.enumComboBox1.EnumType = null;
            resources.ApplyResources(this.enumComboBox1, "enumComboBox1");
            this.enumComboBox1.MultipleSelect = false;
            this.enumComboBox1.Name = "enumComboBox1";
            this.enumComboBox1.ResourceManager = null;
            this.enumComboBox1.SelectedIndex = -1;
            this.enumComboBox1.SelectedValue = null;
            this.enumComboBox1.SelectedValues = null;
            this.enumComboBox1.Subset = null;
            this.enumComboBox1.Tag = "";
            this.enumComboBox1.SelectedIndexChanged += _enumComboBox1_SelectedIndexChanged;
            // 
            // wizardControl1
            // 
            resources.ApplyResources(this.wizardControl1, "wizardControl1");
            this.wizardControl1.HeaderPanel.BackColor = System.Drawing.SystemColors.Window;
            this.wizardControl1.HeaderPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl1.HeaderPanel.Dock")));
            this.wizardControl1.HeaderPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl1.HeaderPanel.Location")));
            this.wizardControl1.HeaderPanel.Name = "_panelTop";
            this.wizardControl1.HeaderPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl1.HeaderPanel.Size")));
            this.wizardControl1.HeaderPanel.TabIndex = ((int)(resources.GetObject("wizardControl1.HeaderPanel.TabIndex")));
            this.wizardControl1.Name = "wizardControl1";
            this.wizardControl1.SelectedIndex = 0;
            this.wizardControl1.TrailerPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wizardControl1.TrailerPanel.Dock")));
            this.wizardControl1.TrailerPanel.Location = ((System.Drawing.Point)(resources.GetObject("wizardControl1.TrailerPanel.Location")));
            this.wizardControl1.TrailerPanel.Name = "_panelBottom";
            this.wizardControl1.TrailerPanel.Size = ((System.Drawing.Size)(resources.GetObject("wizardControl1.TrailerPanel.Size")));
            this.wizardControl1.TrailerPanel.TabIndex = ((int)(resources.GetObject("wizardControl1.TrailerPanel.TabIndex")));
            this.wizardControl1.WizardPages.AddRange(new Crownwood.DotNetMagic.Controls.WizardPage[] {
            this.calibrationTypeWizardPage,
            this.importStratumNoPage,
            this.resultsPage});
            this.wizardControl1.CancelClick += new System.EventHandler(this._wizardControl1_CancelClick);
            // 
            // CalculateCorrectionFactorsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.wizardControl1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalculateCorrectionFactorsDialog";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.SummaryInventoryForm_HelpButtonClicked);
            this.Load += new System.EventHandler(this.SummaryInventoryForm_Load);
            this.resultsPage.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.averageValuesDataGridView)).EndInit();
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.correctionFactorsDataGridView)).EndInit();
            this.tabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.correctionStratumDataGridView)).EndInit();
            this.tabPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.correctionAreaDataGridView)).EndInit();
            this.tabPage5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.correctionFactorsAssignment)).EndInit();
            this.importStratumNoPage.ResumeLayout(false);
            this.importStratumNoPage.PerformLayout();
            this._importStratumPanel.ResumeLayout(false);
            this._importStratumPanel.PerformLayout();
            this.calibrationTypeWizardPage.ResumeLayout(false);
            this.calibrationTypeWizardPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.enumComboBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Wizard States
        /// <summary>
        /// First page, where the sampling type is chosen. It either calculates immediately or hands
        /// over to the stratum import.
        /// </summary>
        private class SamplingTypeState : PageStateBase<CalculateCorrectionFactorsDialog>
        {
            /// <summary>
            /// Built once from the dialog constructor, so the branch reflects SampleDesign as it
            /// was when the dialog opened.
            /// </summary>
            public SamplingTypeState(CalculateCorrectionFactorsDialog dialog, WizardHelper helper, PageStateBase<CalculateCorrectionFactorsDialog> prevState = null)
                : base(dialog, helper, prevState)
            {
                // This branch must match the one in DoNext. Without a sample design, the
                // calculation is deferred until strata have been assigned on the import page. With
                // one, it runs here and the import page is never shown.
                if (Dialog._inventory.SampleDesign == null)
                {
                    NextState = new ImportStratumState(dialog, helper, this);
                }
                else
                {
                    NextState = new ResultState(dialog, helper, this);
                }
            }
            public override Crownwood.DotNetMagic.Controls.WizardPage Page
            {
                get { return Dialog.calibrationTypeWizardPage; }
            }

            public override string HelpLink
            {
                get { return "Sample_Tree_Calibration_Wizard#Select_Sampling_Type_Page"; }
            }

            /// <summary>
            /// With no sample design it advances without calculating, and ImportStratumState
            /// calculates later. Otherwise it advances only when the calculation succeeds. On
            /// failure it shows the error and stays on this page.
            /// </summary>
            protected override void DoNext()
            {
                if (Dialog._inventory.SampleDesign == null)
                {
                    base.DoNext();
                    return;
                }

                string error;
                if (Dialog.calculateCorrectionFactors(out error))
                {
                    base.DoNext();
                }
                else
                {
                    MessageBox.Show(error, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Shown only when the inventory has no sample design. It assigns MockStratumId per
        /// treatment unit from a file, or clears it, and then calculates.
        /// </summary>
        private class ImportStratumState : PageStateBase<CalculateCorrectionFactorsDialog>
        {
            /// <summary>
            /// Built once, from SamplingTypeState's constructor and only when there is no sample
            /// design, so these handlers are attached a single time.
            /// </summary>
            public ImportStratumState(CalculateCorrectionFactorsDialog dialog, WizardHelper helper, PageStateBase<CalculateCorrectionFactorsDialog> prevState = null)
                : base(dialog, helper, prevState)
            {
                // Typing or browsing re-evaluates IsNextAllowed, so Next turns on as soon as the
                // path is non-blank.
                Dialog._stratumTextBox.TextChanged+= (o, e) => updateNextStatus();
                // Radio buttons in one container toggle together, so this single handler fires
                // whenever either option changes.
                Dialog._skipStratumRadioButton.CheckedChanged += _importStratumRadioButton_CheckedChanged;
                NextState = new ResultState(dialog, helper, this);
            }
            
            public override Crownwood.DotNetMagic.Controls.WizardPage Page
            {
                get { return Dialog.importStratumNoPage; }
            }

            protected override bool IsFinishAllowed()
            {
                // Finish stays disabled here, so the inventory can only be finished from the
                // results page.
                return false;
            }

            protected override bool IsNextAllowed()
            {
                // Next is blocked only while importing with a blank path.
                return !ImportStratum || Dialog._stratumTextBox.Text.Trim().Length > 0;
            }

            public override string HelpLink
            {
                get { return "Sample_Tree_Calibration_Wizard#Import_Stratum_No_Page"; }
            }

            /// <summary>
            /// Strata are written to the units before the calculation runs. If the calculation then
            /// fails or is cancelled, the imported or cleared MockStratumId values stay on the
            /// units. The user stays on this page and can retry.
            /// </summary>
            protected override void DoNext()
            {
                try
                {
                    if (ImportStratum)
                    {
                        assignStratumFromFile(Dialog._stratumTextBox.Text);
                    }
                    else
                    {
                        // Skipping clears strata left over from an earlier import, so they do not
                        // feed into this calculation.
                        clearStratumAssignments();
                    }

                    string error;
                    // The same shared calculation as the sampling page, now run after strata are
                    // assigned.
                    if (Dialog.calculateCorrectionFactors(out error))
                    {
                        base.DoNext();
                    }
                    else
                    {
                        MessageBox.Show(error, global::Teldevex.Heureka.DomainLayer.Properties.Resources.Error_Label,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                catch (Exception e)
                {
                    // File and parse errors land here and keep the wizard on the import page.
                    using (var dialog = new ErrorDialog(e, true))
                    {
                        dialog.ShowDialog(Dialog);
                    }
                }
            }

            /// <summary>
            /// Keeps the panel's enabled state and the Next button in step with the chosen option.
            /// </summary>
            private void _importStratumRadioButton_CheckedChanged(object sender, EventArgs e)
            {
                updateEnabling();
                updateNextStatus();
            }

            /// <summary>
            /// The path panel is disabled when skipping, so a stale path cannot be edited or
            /// browsed while it is ignored.
            /// </summary>
            private void updateEnabling()
            {
                Dialog._importStratumPanel.Enabled = ImportStratum;
            }

            /// <summary>
            /// True while the import option is checked, which the designer makes the default.
            /// </summary>
            private bool ImportStratum
            {
                get { return Dialog._importStratumRadioButton.Checked; }
            }

            private void assignStratumFromFile(string file)
            {
                // A ".csv" extension, in any case, selects the CSV reader. Every other file is
                // parsed as fixed-width text.
                var assignmentDictionary = string.Equals(Path.GetExtension(file), ".csv", StringComparison.OrdinalIgnoreCase)
                    ? getAssignmentsFromCsvData(file)
                    : getAssignmentsFromDatData(file);

                // The whole dictionary is built before any unit is touched, so a parse error in
                // the file leaves every MockStratumId unchanged.
                var remaining = 0;
                foreach (var treatmentUnit in Dialog._inventory.TreatmentUnits)
                {
                    int stratum;
                    // Units without a MapId or DeptId, or missing from the file, keep whatever
                    // MockStratumId they already had. They are only counted as unresolved.
                    if ((treatmentUnit.MapId != null) && 
                    treatmentUnit.DeptId.HasValue
                        && assignmentDictionary.TryGetValue(
                            new Tuple<int, int>(treatmentUnit.MapId.Value, treatmentUnit.DeptId.Value),
                            out stratum))
                    {
                        treatmentUnit.MockStratumId = stratum;
                    }
                    else
                    {
                        remaining++;
                    }
                }
                // Example: three units with no match give "3" followed by the plural resource
                // text, while exactly one gives the singular.
                if (remaining > 0)
                {
                    var plotsString = remaining == 1 ? Resources.ImportStratumState_plot : Resources.ImportStratumState_plots;
                    // This is informational only. Calculation still proceeds with the units that
                    // did resolve.
                    MessageBox.Show($"{remaining} {plotsString} {Resources.ImportStratumState_could_not_be_resolved}");
                }
            }

            private IDictionary<Tuple<int, int>, int> getAssignmentsFromCsvData(string file)
            {
                var dictionary = new Dictionary<Tuple<int, int>, int>();
                if (!string.Equals(Path.GetExtension(file), ".csv", StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception("File is not of type 'csv'");
                }

                // The header row is skipped. Columns are map id, department id and stratum, in
                // that order. A non-integer field throws, and ImportStratumState.DoNext reports
                // it.
                foreach (var fields in new CsvReader(file, (string[])null, CsvHeaderMode.FirstLineIsHeader, null).ReadLines())
                {
                    // A row with fewer than three fields, or with a non-integer field, throws. The
                    // exception is shown by ImportStratumState.DoNext, and no unit has been
                    // changed yet.
                    int mapId = int.Parse(fields[0]);
                    int deptId = int.Parse(fields[1]);
                    int stratum = int.Parse(fields[2]);
                    // If a map/department pair appears more than once, the last line wins.
                    dictionary[new Tuple<int, int>(mapId, deptId)] = stratum;
                }
                return dictionary;
            }

            private IDictionary<Tuple<int, int>, int> getAssignmentsFromDatData(string file)
            {
                var dictionary = new Dictionary<Tuple<int, int>, int>();

                // The whole file is read into memory at once. A missing file throws and is
                // reported by DoNext.
                var lines = File.ReadAllLines(file);
                // True when the file name starts with rutdr in any case. It changes only the width
                // of the department field.
                bool majus = Path.GetFileName(file).StartsWith("rutdr", true, System.Globalization.CultureInfo.InvariantCulture);
                foreach (var line in lines)
                {
                    // Skips "//" comment lines and lines shorter than 13 characters. The length
                    // check guarantees at least one character at index 12 for the stratum.
                    if (line.StartsWith("//") || line.Length < 13)
                    {
                        continue;
                    }
                    // int.Parse accepts leading and trailing spaces, so space-padded columns
                    // parse. Any other non-digit throws a FormatException.
                    int mapId = int.Parse(line.Substring(0, 6));
                    // The department id spans columns 6-10 (five digits) when the file name starts
                    // with "rutdr" in any case. Otherwise it spans columns 6-11 (six digits).
                    // Column 11 is ignored in the five-digit layout.
                    int deptId = int.Parse(line.Substring(6, majus ? 5 : 6));
                    // Reads up to three digits from column 12 onward. A 14-character line yields
                    // Min(3, 14 - 12) = 2 characters, and a 20-character line yields 3.
                    int stratum = int.Parse(line.Substring(12, Math.Min(3, line.Length-12)));
                    dictionary[new Tuple<int, int>(mapId, deptId)] = stratum;
                }
                return dictionary;
            }

            /// <summary>
            /// Runs on every unit in the inventory, not only those named in an earlier file.
            /// </summary>
            private void clearStratumAssignments()
            {
                foreach (var treatmentUnit in Dialog._inventory.TreatmentUnits)
                {
                    treatmentUnit.ClearMockStratumId();
                }
            }
        }

        /// <summary>
        /// Final page with the result tables. Finishing marks the inventory ready to publish and
        /// saves it.
        /// </summary>
        private class ResultState : PageStateBase<CalculateCorrectionFactorsDialog>
        {
            /// <summary>
            /// The last state. It sets no NextState, so Finish is the only way forward.
            /// </summary>
            public ResultState(CalculateCorrectionFactorsDialog dialog, WizardHelper helper, PageStateBase<CalculateCorrectionFactorsDialog> prevState = null)
                : base(dialog, helper, prevState)
            { }
            public override Crownwood.DotNetMagic.Controls.WizardPage Page
            {
                get { return Dialog.resultsPage; }
            }

            public override string HelpLink
            {
                get { return "Sample_Tree_Calibration_Wizard#Results_Page"; }
            }
               /// <summary>
               /// The only page where Finish is enabled.
               /// </summary>
               protected override bool IsFinishAllowed()
               {
                   return true;
               }

            protected override bool DoFinish()
            {
                // The state is set before Save so the persisted inventory is marked ready to
                // publish.
                Dialog._inventory.State = InventoryState.ReadyToPublish;
                Dialog._inventory.Save();
                return base.DoFinish();
            }
        }

        #endregion
    }
}
