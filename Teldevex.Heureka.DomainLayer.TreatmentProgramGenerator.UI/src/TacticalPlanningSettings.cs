/*
 * Shows a modal dialog that collects the inputs for a tactical planning run: the number and length
 * of tactical periods, the additional result periods, the discount rate, the period-middle and
 * empty-program options, and whether the input comes from selected areas or from a stored
 * strategic optimization. The constructor builds the controls and, when the optimization service
 * is loaded, fills the optimization list. LoadSettings can prefill the controls from an analysis
 * area. The OK handler checks the optimization choice and the discount rate, copies the numeric
 * values into properties and saves the result type selection. Callers should read the results only
 * after the dialog returns OK.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using BaseLayer.HeurekaForms;
    using BaseLayer.Services;
    using BaseLayer.Utilities;
    using Crownwood.DotNetMagic.Common;
    using Crownwood.DotNetMagic.Forms;
    using DomainLayer.Forest;
    using DomainLayer.Forest.UI;
    using DomainLayer.ResultHandling;
    using DomainLayer.TreatmentProgramGenerator.UI.Properties;

    /// <summary>
    /// Settings dialog for tactical planning settings.
    /// </summary>
    public class TacticalPlanningSettings : HeurekaForm
    {
        #region Fields

        /// <summary>
        /// Holds the tooltip so that Dispose releases it together with the form.
        /// </summary>
        private IContainer components;
        private Button okButton;
        private Button cancelButton;
        private GroupBox groupBox1;
        private ComboBox optimizationComboBox;
        private RadioButton selectedAreasRadioButton;
        private RadioButton optimizationRadioButton;
        private SelectResultTypesControl selectResultTypesControl1;
        private Panel panel2;
        private TextBox _simulationNameTextBox;
        private Label label2;
        private NumericUpDown nbTacticalPeriodsNumericUpDown;
        private Label label1;
        private Label label4;
        private NumericUpDown nbAdditionalResultsPeriodsUpDown;
        private ToolTip toolTip1;
        private Label label3;
        private NumericUpDown tacticalPeriodLengthUpDown;
        private CheckBox periodMiddleCheckBox;
        private TextBox _discountRate;
        private Label label5;
        private CheckBox includeEmptyProgramCheckBox;
        private CheckBox _forceTreatmentCheckbox;
        private Panel panel3;

        #endregion

        #region Constructors

        public TacticalPlanningSettings()
        {
            this.InitializeComponent();
            // Set after InitializeComponent, which resets it to null. The identifier keys the
            // saved result selection.
            this.selectResultTypesControl1.StoreIdentifier = "TacticalTPG";
            // Changing this fires dataSource_CheckedChanged, which disables the optimization
            // controls.
            this.selectedAreasRadioButton.Checked = true;
            // Filters typed characters only. The OK handler still checks the full text with
            // TryParse before the dialog closes.
            _discountRate.KeyPress += new KeyPressEventHandler(InputHelper.KeyPress_ensureDecimal);
            // Populate optimizations
            if (ServiceManager.Instance.IsServiceLoaded<IOptimizationService>()) {
                var os = Service<IOptimizationService>.Get();
                // Only strategic optimization headers are requested, so tactical planning can
                // start only from a strategic optimization.
                _availableOptimizations = os.GetOptimizationHeaders(SimulationType.Strategic);
                // Sort in descending order. Latest first.
                _availableOptimizations = _availableOptimizations.OrderByDescending(o => o.OptimizationDate).ToList();
                foreach (IOptimization opt in _availableOptimizations) {
                    // Each item reads as the description, then the simulation number and the
                    // optimization number in parentheses. For example, description "Plan A" with
                    // simulation 3 and optimization 7 gives "Plan A (3 - 7)".
                    this.optimizationComboBox.Items.Add(opt.Description + " " + "(" + opt.SimulationNo + " - " + opt.OptimizationNo + ")");
                }
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Assigned only in the constructor. It is null when the optimization service is not
        /// loaded. Its order matches the combo box items index by index.
        /// </summary>
        private readonly IList<IOptimization> _availableOptimizations;

        /// <summary>
        /// This and the next three properties are written only by okButton_Click.
        /// </summary>
        public int NbTacticalPeriods { get; private set; }

        public int NbAdditionalResultPeriods { get; private set; }

        public int PeriodLengthTactical { get; private set; }

        public bool PeriodMiddle { get; private set; }

        /// <summary>
        /// Option to include empty program or not.
        /// </summary>
        public bool IncludeEmptyProgram
        {
            // Unlike the period values, this is read live from the checkbox rather than captured
            // on OK.
            get => includeEmptyProgramCheckBox.CheckState == CheckState.Checked;
            private set => includeEmptyProgramCheckBox.Checked = value;
        }

        public bool ForceTreatmentTo5YearPeriod
        {
            // Forcing only applies when the input comes from an optimization. The checkbox starts
            // checked.
            get => optimizationRadioButton.Checked && _forceTreatmentCheckbox.Checked;
            // The setter writes the checkbox even while it is disabled. The getter still returns
            // false unless the optimization source is chosen.
            set => _forceTreatmentCheckbox.Checked = value;
        }

        public double DiscountRate
        {
            // Converts the percent text to a fraction, e.g. "4" gives 0.04. Parsing follows the
            // current culture and throws if the text is empty or not a number.
            get => double.Parse(_discountRate.Text) * 0.01; // % to fraction of 1
            // A fraction of 0.035 is shown as "3.5".
            set => _discountRate.Text = (value * 100).ToString(); // Fraction of 1 to %
        }

        /// <summary>
        /// Returns null when the selected-areas source is chosen or when no optimization is picked.
        /// </summary>
        public IOptimization Optimization
        {
            get
            {
                if (this.optimizationRadioButton.Checked && this.optimizationComboBox.SelectedItem != null) {
                    // The combo box items were added in the same sorted order as
                    // _availableOptimizations, so the selected index picks the matching
                    // optimization. When the service is not loaded the list is null, but then the
                    // combo box is empty and SelectedItem is null, so this line is not reached.
                    return this._availableOptimizations[optimizationComboBox.SelectedIndex];
                } else {
                    return null;
                }
            }
        }

        public ResultControl ResultControl => this.selectResultTypesControl1.ResultControl;

        /// <summary>
        /// Returns the name of the simulation. This may be an empty string.
        /// </summary>
        public string SimulationName => this._simulationNameTextBox.Text.Trim();

        #endregion

        #region Event handlers

        /// <summary>
        /// The checks run in order: search bar, optimization choice, discount rate. Each failure
        /// returns without setting DialogResult, so the dialog stays open and no property is
        /// updated.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // okButton is the AcceptButton, so Enter in the search bar lands here. In that case
            // the search runs and the dialog stays open.
            if (this.ResultControl.SearchBarFocused) {
                this.ResultControl.SearchBoxSearch();
                return;
            }

            if (this.optimizationRadioButton.Checked && this.optimizationComboBox.SelectedItem == null) {
                MessageBox.Show(
                    "Select optimization",
                    Application.ProductName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return;
            }

            // TryParse uses the same current culture as double.Parse in the DiscountRate getter,
            // so text accepted here also parses there.
            if (!double.TryParse(_discountRate.Text, out _)) {
                MessageBox.Show(
                    "Enter discount rate",
                    Application.ProductName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                return;
            }

            // These properties are only set when OK succeeds and stay 0 or false until then. The
            // control limits keep them at 1–20 tactical periods, 1–5 period length and 0–20
            // additional periods.
            this.NbTacticalPeriods = (int) this.nbTacticalPeriodsNumericUpDown.Value;
            this.PeriodLengthTactical = (int) this.tacticalPeriodLengthUpDown.Value;
            this.NbAdditionalResultPeriods = (int)this.nbAdditionalResultsPeriodsUpDown.Value;

            // Read from CheckState rather than Checked. On a two-state checkbox both give the same
            // result.
            this.PeriodMiddle = this.periodMiddleCheckBox.CheckState == CheckState.Checked;

            // Runs only on a successful OK, so cancelling leaves the previously stored selection
            // unchanged.
            this.selectResultTypesControl1.SaveLastSelection();

            // Setting DialogResult on a modal form closes it and returns this value from
            // ShowDialog.
            this.DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The designer also sets cancelButton.DialogResult and the form's CancelButton, so
            // Escape closes the dialog with Cancel as well.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Both radio buttons share this handler. It fires for the button that is unchecked and for
        /// the one that is checked, and the final state is read from optimizationRadioButton.
        /// </summary>
        private void dataSource_CheckedChanged(object sender, EventArgs e)
        {
            this.optimizationComboBox.Enabled = this.optimizationRadioButton.Checked;
            _forceTreatmentCheckbox.Enabled = optimizationRadioButton.Checked;
        }

        private void helpButtonClicked(object sender, CancelEventArgs e)
        {
            // The help topic comes from a resource string, so the page can differ by culture.
            HeurekaHelp.ShowHelp(this, Resources.TacticalPlanningSettings_helpPage);
        }

        private void numericUpDown_Enter(object sender, EventArgs e)
        {
            // Only the three NumericUpDown controls are wired to this handler. The null check
            // guards against any other sender.
            NumericUpDown control = sender as NumericUpDown;
            if (control == null)
                return;
            // Selects the whole number so that typing replaces it.
            control.Select(0, control.Value.ToString().Length);
        }

        #endregion
        #region Methods

        /// <summary>
        /// Load the tactical planning settings for an area.
        /// </summary>
        public void LoadSettings(AnalysisArea area)
        {
            // Goes through the property setter, so the area's fraction is shown as a percent. For
            // example, 0.03 appears as "3".
            DiscountRate = area.DiscountRate;
            // Assigning a value outside a control's Minimum or Maximum throws, so the area's
            // values must lie within those ranges.
            this.nbTacticalPeriodsNumericUpDown.Value = area.TacticalNumPeriods;
            this.tacticalPeriodLengthUpDown.Value = area.TacticalPeriodLength;
            this.nbAdditionalResultsPeriodsUpDown.Value = area.AdditionalPeriods;
            this.periodMiddleCheckBox.Checked = area.TacticalPeriodMidth;
            // IncludeEmptyProgram reads this checkbox live, so this value is what callers see
            // unless the user changes it.
            this.includeEmptyProgramCheckBox.Checked = area.TacticalIncludeEmptyProgram;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing components releases the tooltip. The child controls are disposed by the
            // base form.
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Sets the control defaults: 2 tactical periods, a period length of 5, and the
        /// period-middle, include-empty-program and force-treatment checkboxes checked.
        /// nbAdditionalResultsPeriodsUpDown sets no Minimum, so it keeps the NumericUpDown default
        /// of 0 and starts at 0. BeginInit and EndInit bracket the range setup so that Value is
        /// checked against Minimum and Maximum only at EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TacticalPlanningSettings));
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.groupBox1 = new GroupBox();
            this._forceTreatmentCheckbox = new CheckBox();
            this.optimizationComboBox = new ComboBox();
            this.selectedAreasRadioButton = new RadioButton();
            this.optimizationRadioButton = new RadioButton();
            this.panel2 = new Panel();
            this.includeEmptyProgramCheckBox = new CheckBox();
            this._discountRate = new TextBox();
            this.label5 = new Label();
            this.periodMiddleCheckBox = new CheckBox();
            this.label4 = new Label();
            this.nbAdditionalResultsPeriodsUpDown = new NumericUpDown();
            this.label3 = new Label();
            this.tacticalPeriodLengthUpDown = new NumericUpDown();
            this._simulationNameTextBox = new TextBox();
            this.label2 = new Label();
            this.nbTacticalPeriodsNumericUpDown = new NumericUpDown();
            this.label1 = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.selectResultTypesControl1 = new SelectResultTypesControl();
            this.panel3 = new Panel();
            this.groupBox1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((ISupportInitialize)this.nbAdditionalResultsPeriodsUpDown).BeginInit();
            ((ISupportInitialize)this.tacticalPeriodLengthUpDown).BeginInit();
            ((ISupportInitialize)this.nbTacticalPeriodsNumericUpDown).BeginInit();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            //
            // okButton
            //
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            //
            // cancelButton
            //
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this._forceTreatmentCheckbox);
            this.groupBox1.Controls.Add(this.optimizationComboBox);
            this.groupBox1.Controls.Add(this.selectedAreasRadioButton);
            this.groupBox1.Controls.Add(this.optimizationRadioButton);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            //
            // _forceTreatmentCheckbox
            //
            resources.ApplyResources(this._forceTreatmentCheckbox, "_forceTreatmentCheckbox");
            this._forceTreatmentCheckbox.Checked = true;
            this._forceTreatmentCheckbox.CheckState = CheckState.Checked;
            this._forceTreatmentCheckbox.Name = "_forceTreatmentCheckbox";
            this._forceTreatmentCheckbox.UseVisualStyleBackColor = true;
            //
            // optimizationComboBox
            //
            resources.ApplyResources(this.optimizationComboBox, "optimizationComboBox");
            this.optimizationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.optimizationComboBox.FormattingEnabled = true;
            this.optimizationComboBox.Name = "optimizationComboBox";
            //
            // selectedAreasRadioButton
            //
            resources.ApplyResources(this.selectedAreasRadioButton, "selectedAreasRadioButton");
            this.selectedAreasRadioButton.Name = "selectedAreasRadioButton";
            this.selectedAreasRadioButton.TabStop = true;
            this.toolTip1.SetToolTip(this.selectedAreasRadioButton, resources.GetString("selectedAreasRadioButton.ToolTip"));
            this.selectedAreasRadioButton.UseVisualStyleBackColor = true;
            this.selectedAreasRadioButton.CheckedChanged += new EventHandler(this.dataSource_CheckedChanged);
            //
            // optimizationRadioButton
            //
            resources.ApplyResources(this.optimizationRadioButton, "optimizationRadioButton");
            this.optimizationRadioButton.Name = "optimizationRadioButton";
            this.optimizationRadioButton.TabStop = true;
            this.toolTip1.SetToolTip(this.optimizationRadioButton, resources.GetString("optimizationRadioButton.ToolTip"));
            this.optimizationRadioButton.UseVisualStyleBackColor = true;
            this.optimizationRadioButton.CheckedChanged += new EventHandler(this.dataSource_CheckedChanged);
            //
            // panel2
            //
            this.panel2.Controls.Add(this.includeEmptyProgramCheckBox);
            this.panel2.Controls.Add(this._discountRate);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this.periodMiddleCheckBox);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.nbAdditionalResultsPeriodsUpDown);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.tacticalPeriodLengthUpDown);
            this.panel2.Controls.Add(this._simulationNameTextBox);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.nbTacticalPeriodsNumericUpDown);
            this.panel2.Controls.Add(this.label1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            //
            // includeEmptyProgramCheckBox
            //
            resources.ApplyResources(this.includeEmptyProgramCheckBox, "includeEmptyProgramCheckBox");
            this.includeEmptyProgramCheckBox.Checked = true;
            this.includeEmptyProgramCheckBox.CheckState = CheckState.Checked;
            this.includeEmptyProgramCheckBox.Name = "includeEmptyProgramCheckBox";
            this.toolTip1.SetToolTip(this.includeEmptyProgramCheckBox, resources.GetString("includeEmptyProgramCheckBox.ToolTip"));
            this.includeEmptyProgramCheckBox.UseVisualStyleBackColor = true;
            //
            // _discountRate
            //
            resources.ApplyResources(this._discountRate, "_discountRate");
            this._discountRate.Name = "_discountRate";
            //
            // label5
            //
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            //
            // periodMiddleCheckBox
            //
            resources.ApplyResources(this.periodMiddleCheckBox, "periodMiddleCheckBox");
            this.periodMiddleCheckBox.Checked = true;
            this.periodMiddleCheckBox.CheckState = CheckState.Checked;
            this.periodMiddleCheckBox.Name = "periodMiddleCheckBox";
            this.toolTip1.SetToolTip(this.periodMiddleCheckBox, resources.GetString("periodMiddleCheckBox.ToolTip"));
            this.periodMiddleCheckBox.UseVisualStyleBackColor = true;
            //
            // label4
            //
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            //
            // nbAdditionalResultsPeriodsUpDown
            //
            resources.ApplyResources(this.nbAdditionalResultsPeriodsUpDown, "nbAdditionalResultsPeriodsUpDown");
            this.nbAdditionalResultsPeriodsUpDown.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.nbAdditionalResultsPeriodsUpDown.Name = "nbAdditionalResultsPeriodsUpDown";
            this.toolTip1.SetToolTip(this.nbAdditionalResultsPeriodsUpDown, resources.GetString("nbAdditionalResultsPeriodsUpDown.ToolTip"));
            this.nbAdditionalResultsPeriodsUpDown.Enter += new EventHandler(this.numericUpDown_Enter);
            //
            // label3
            //
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.toolTip1.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
            //
            // tacticalPeriodLengthUpDown
            //
            resources.ApplyResources(this.tacticalPeriodLengthUpDown, "tacticalPeriodLengthUpDown");
            this.tacticalPeriodLengthUpDown.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
            this.tacticalPeriodLengthUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.tacticalPeriodLengthUpDown.Name = "tacticalPeriodLengthUpDown";
            this.toolTip1.SetToolTip(this.tacticalPeriodLengthUpDown, resources.GetString("tacticalPeriodLengthUpDown.ToolTip"));
            this.tacticalPeriodLengthUpDown.Value = new decimal(new int[] { 5, 0, 0, 0 });
            this.tacticalPeriodLengthUpDown.Enter += new EventHandler(this.numericUpDown_Enter);
            //
            // _simulationNameTextBox
            //
            resources.ApplyResources(this._simulationNameTextBox, "_simulationNameTextBox");
            this._simulationNameTextBox.Name = "_simulationNameTextBox";
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // nbTacticalPeriodsNumericUpDown
            //
            resources.ApplyResources(this.nbTacticalPeriodsNumericUpDown, "nbTacticalPeriodsNumericUpDown");
            this.nbTacticalPeriodsNumericUpDown.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.nbTacticalPeriodsNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nbTacticalPeriodsNumericUpDown.Name = "nbTacticalPeriodsNumericUpDown";
            this.nbTacticalPeriodsNumericUpDown.Value = new decimal(new int[] { 2, 0, 0, 0 });
            this.nbTacticalPeriodsNumericUpDown.Enter += new EventHandler(this.numericUpDown_Enter);
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // selectResultTypesControl1
            //
            resources.ApplyResources(this.selectResultTypesControl1, "selectResultTypesControl1");
            ((Control)this.selectResultTypesControl1).Name = "selectResultTypesControl1";
            this.selectResultTypesControl1.StoreIdentifier = null;
            //
            // panel3
            //
            this.panel3.Controls.Add(this.cancelButton);
            this.panel3.Controls.Add(this.okButton);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            //
            // TacticalPlanningSettings
            //
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.selectResultTypesControl1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel3);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TacticalPlanningSettings";
            this.ShowInTaskbar = false;
            ((DotNetMagicForm)this).Style = VisualStyle.Plain;
            this.HelpButtonClicked += new CancelEventHandler(this.helpButtonClicked);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((ISupportInitialize)this.nbAdditionalResultsPeriodsUpDown).EndInit();
            ((ISupportInitialize)this.tacticalPeriodLengthUpDown).EndInit();
            ((ISupportInitialize)this.nbTacticalPeriodsNumericUpDown).EndInit();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
