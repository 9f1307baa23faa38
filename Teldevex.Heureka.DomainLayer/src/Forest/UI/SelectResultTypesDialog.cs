/*
 * Implements a modal dialog that gathers the settings for a simulation run: the result properties
 * to store, optional tree logging to a folder, start year, discount rate, random seeds, Monte
 * Carlo count, additional periods and a base simulation to start from. Each option sits on its own
 * panel. The caller turns panels on with the Show methods, which also grow or shrink the form, and
 * then reads the chosen values through properties. Most getters return an empty or neutral value
 * when their panel is switched off. The OK handler runs isValid, saves the result-type selection
 * and the log folder, and closes the dialog only when every visible input passes.
 */
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
    public class SelectResultTypesDialog : HeurekaForm
    {
        /// <summary>
        /// Holds the logical shown/hidden state of each option panel. The getters read this map
        /// instead of Panel.Visible, because WinForms reports Visible as false for every control
        /// until the form itself is on screen.
        /// </summary>
        public Dictionary<Control, bool> _visibility;
        /// <summary>
        /// Sum of the heights of every panel marked visible in _visibility, plus _okPanel.
        /// setPanelVisible recomputes it and Dialog_Resize uses it to size the result tree.
        /// </summary>
        private int _panelHeight;

        /// <summary>
        /// Window caption height plus border height, subtracted together with _panelHeight when
        /// sizing the result tree.
        /// </summary>
        private readonly int _titlebarHeight;
        private int _assignmentRandomSeed;
        private string _settingsKey;

        private System.ComponentModel.IContainer components;
        private SelectResultTypesControl selectResultTypesControl1;
        private System.Windows.Forms.Panel _okPanel;
        private System.Windows.Forms.CheckBox verboseOutputCheckBox;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Panel _logPanel;
        private Teldevex.Heureka.DomainLayer.ResultHandling.UI.SelectPeriodsControl selectPeriodsControl1;
        private System.Windows.Forms.CheckBox _logToFileCheckBox;
        private System.Windows.Forms.Panel _simulationDescriptionPanel;
        private System.Windows.Forms.NumericUpDown maxPeriodsNumericUpDown;
        private System.Windows.Forms.Label maxPeriodsLabel;
        private System.Windows.Forms.TextBox _simulationNameTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _discountRateTextBox;
        private System.Windows.Forms.NumericUpDown _numPrograms;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel _periodMidthPanel;
        private System.Windows.Forms.CheckBox periodMidthCheckBox;
        private System.Windows.Forms.Panel _simulationYearPanel;
        private System.Windows.Forms.NumericUpDown _referenceYearNumericUpDown;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox _startYearDescriptionTextBox;
        private System.Windows.Forms.ComboBox _startYearComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ToolTip referenceYearToolTip;
        private System.Windows.Forms.CheckBox useTreatmentProposalCheckBox;
        private System.Windows.Forms.Panel _optimizationPanel;
        private System.Windows.Forms.ComboBox _optimizationComboBox;
        private System.Windows.Forms.Label _optimizationLabel;
        private System.Windows.Forms.Panel _additionalPeriodsPanel;
        private System.Windows.Forms.NumericUpDown _additionalPeriods;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Panel _discountRatePanel;
        private System.Windows.Forms.Button _browseButton;
        private System.Windows.Forms.Label _logDestLabel;
        private System.Windows.Forms.TextBox _destinationTextBox;
        private System.Windows.Forms.Panel _logDestinationPanel;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.Panel _assignmentRandomSeedPanel;
        private System.Windows.Forms.NumericUpDown _assignmentRandomSeedNumericUpDown;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel _randomSeedPanel;
        private System.Windows.Forms.NumericUpDown _randomSeedNumericUpDown;
        private System.Windows.Forms.Label randomSeedLabel;
        private System.Windows.Forms.Panel _monteCarloPanel;
        private System.Windows.Forms.NumericUpDown _monteCarloSimulationsNumericUpDown;
        private System.Windows.Forms.Label label8;

        /// <summary>
        /// Constructs a SelectResultTypesDialog.
        /// It is possible to use the settingsKey to store/retrieve simulation specific settings
        /// e.g. related to what should be logged.
        /// When no settingskey is provided logsettings are provided "globally".
        /// </summary>
        /// <param name="settingsKey">settings key to use when saving/retrieving log settings for a specific simulation graph</param>
        public SelectResultTypesDialog(string settingsKey = "")
        {
            // The designer must create the controls first, because every line after this one works
            // on them.
            InitializeComponent();
            // The key is passed to the result-type control so that a saved selection is scoped to
            // one simulation graph; an empty key uses the shared selection.
            selectResultTypesControl1.StoreIdentifier = settingsKey;
            _visibility = new Dictionary<Control, bool>();
            // Every panel starts out marked visible to match the designer layout. Each Show call
            // below that hides a panel then subtracts its height from the form.
            _visibility.Add(_simulationYearPanel, true);
            _visibility.Add(_periodMidthPanel, true);
            _visibility.Add(_simulationDescriptionPanel, true);
            _visibility.Add(_discountRatePanel, true);
            _visibility.Add(_logPanel, true);
            _visibility.Add(_optimizationPanel, true);
            _visibility.Add(_additionalPeriodsPanel, true);
            _visibility.Add(_randomSeedPanel, true);
            _visibility.Add(_assignmentRandomSeedPanel, true);
            _visibility.Add(_monteCarloPanel, true);
            // Measured once here, because the system caption and border sizes are treated as fixed
            // for the life of the dialog.
            _titlebarHeight = SystemInformation.CaptionHeight + SystemInformation.BorderSize.Height;

            // All optional panels start hidden, so the caller must switch on each option it needs
            // after construction.
            ShowStartYearOption(false);
            ShowPeriodMidthOptions(false);
            ShowLogOptions(false, false);
            ShowSimulationNameOption(false);
            ShowDiscountRateOption(false);
            ShowOptimizationSimulationOption(false);
            ShowAdditionalPeriodsOption(false);
            ShowRandomSeed(false);
            ShowAssignmentRandomSeedPanel(false);
            ShowMonteCarloSimulations(false);

            // The default reference year is the current year. It stays this way until a non-empty
            // start-year simulation supplies its own year.
            _referenceYearNumericUpDown.Value = DateTime.Now.Year;

            // The helper key handlers filter keystrokes so that the discount rate accepts decimal
            // input and the additional-periods box accepts whole numbers. Leaving the discount box
            // runs checkDiscountRate to show or clear the error icon.
            _discountRateTextBox.KeyPress += InputHelper.KeyPress_ensureDecimal;
            _discountRateTextBox.Leave += discountRate_Leave;
            _additionalPeriods.KeyPress += InputHelper.KeyPress_ensureInteger;
            Resize += Dialog_Resize;
            // The tree is sized when the dialog opens too, for a dialog whose height no option changed.
            Load += Dialog_Resize;
            _simulationNameTextBox.Select();
        }

        private void Dialog_Resize(object sender, EventArgs e)
        {
            // The result tree gets whatever height the form has left after the option panels, the
            // title bar and a fixed 7-pixel allowance. For example, a form height of 600 with
            // _panelHeight 200 and a title bar of 25 gives 600 - 200 - 25 - 7 = 368.
            selectResultTypesControl1.Height = Height - _panelHeight - _titlebarHeight - 7;
        }

        private void setPanelVisible(Panel p, bool visible)
        {
            bool wasVisible = _visibility[p];
            p.Visible = visible;
            // The map entry is updated before the sum below, so the new state of p is already
            // counted in _panelHeight.
            _visibility[p] = visible;
            _panelHeight = (_visibility[_optimizationPanel] ? _optimizationPanel.Height : 0)
                         + (_visibility[_simulationYearPanel] ? _simulationYearPanel.Height : 0)
                         + (_visibility[_periodMidthPanel] ? _periodMidthPanel.Height : 0)
                         + (_visibility[_logPanel] ? _logPanel.Height : 0)
                         + (_visibility[_simulationDescriptionPanel] ? _simulationDescriptionPanel.Height : 0)
                         + (_visibility[_discountRatePanel] ? _discountRatePanel.Height : 0)
                         + (_visibility[_additionalPeriodsPanel] ? _additionalPeriodsPanel.Height : 0)
                         + (_visibility[_randomSeedPanel] ? _randomSeedPanel.Height : 0)
                         + (_visibility[_assignmentRandomSeedPanel] ? _assignmentRandomSeedPanel.Height : 0)
                         + (_visibility[_monteCarloPanel] ? _monteCarloPanel.Height : 0)
                         + _okPanel.Height;
            System.Drawing.Size minimumSize = MinimumSize;
            // The minimum form height is a fixed 278 for the always-present content plus the
            // visible panels. For example, with only _okPanel (40) and _logPanel (120) visible,
            // the minimum becomes 278 + 160 = 438.
            minimumSize.Height = 278 + _panelHeight;
            MinimumSize = minimumSize;
            // The form grows or shrinks by exactly the panel's height, and only when the panel's
            // visibility really changes, so the space left for the result tree stays the same when
            // panels are toggled or shown twice.
            if (visible != wasVisible)
            {
                if (visible)
                {
                    Height += p.Height;
                }
                else
                {
                    Height -= p.Height;
                }
            }
        }

        /// <summary>
        /// Unlike setPanelVisible, this resizes only the parent container and leaves _visibility,
        /// _panelHeight and the form height unchanged.
        /// </summary>
        private void setControlVisible(Control c, bool visible)
        {
            c.Visible = visible;
            Control parent = c.Parent;
            if (visible)
            {
                // When shown, the parent is sized to end at c's bottom edge plus the parent's
                // bottom margin, so c is the lowest control the parent keeps in view.
                parent.Height = c.Location.Y + c.Height + parent.Margin.Bottom;
            }
            else
            {
                // When hidden, the parent is cut off one pixel above c's top edge, which clips c
                // and everything below it.
                parent.Height = c.Location.Y - 1;
            }
        }

        public ResultControl ResultControl
        {
            get
            {
                return selectResultTypesControl1.ResultControl;
            }
        }

        public string Title
        {
            set
            {
                this.Text = value;
            }
        }

        public bool VerboseOutput
        {
            get
            {
                return verboseOutputCheckBox.Checked;
            }
        }

        public string SimulationName
        {
            get
            {
                return _simulationNameTextBox.Text.Trim();
            }
        }

        public int MaxPeriods
        {
            get
            {
                return (int)maxPeriodsNumericUpDown.Value;
            }
            set
            {
                maxPeriodsNumericUpDown.Value = value;
            }
        }

        public bool PeriodMidth
        {
            get
            {
                // Reads as false while the period-midth panel is logically hidden, whatever the
                // checkbox holds.
                return _visibility[_periodMidthPanel] && periodMidthCheckBox.Checked;
            }
            set
            {
                periodMidthCheckBox.Checked = value;
            }
        }

        public bool UseTreatmentProposals
        {
            get
            {
                // Uses the same panel gate as PeriodMidth, because both checkboxes sit on
                // _periodMidthPanel.
                return _visibility[_periodMidthPanel] && useTreatmentProposalCheckBox.Checked;
            }
            set
            {
                useTreatmentProposalCheckBox.Checked = value;
            }
        }

        public IList<int> LogPeriods
        {
            get
            {
                // With logging off or the log panel hidden, callers always get an empty list,
                // never null.
                if (LogToFile)
                {
                    List<int> logPeriods = selectPeriodsControl1.SelectedPeriods;
                    // No periods selected, 
                    if (logPeriods.Count == 0)
                    {
                        // An empty selection means every period is logged: the indices 0 to
                        // MaxPeriods - 1 are built here. For example, MaxPeriods 5 gives [0, 1, 2,
                        // 3, 4].
                        var periods = new List<int>(MaxPeriods);
                        for (int i = 0; i < MaxPeriods; i++)
                        {
                            periods.Add(i);
                        }
                        return periods;
                    }
                    else
                    {
                        return logPeriods;
                    }
                }
                else
                {
                    return new List<int>();
                }
            }

            set
            {
                // The incoming list is copied, so later changes to the caller's list do not reach
                // the control. A null value is stored as an empty selection.
                selectPeriodsControl1.SelectedPeriods = value == null ? new List<int>() : new List<int>(value);
            }
        }

        public ISet<SpeciesGroupCode> LogSpecies
        {
            get
            {
                if (LogToFile)
                {
                    // The set comes straight from the period control, so it shares that control's
                    // set rather than holding a copy.
                    return selectPeriodsControl1.SelectedSpeciesGroups;
                }
                else
                {
                    return new HashSet<SpeciesGroupCode>();
                }
            }
            set
            {
                if (value == null || value.Count == 0)
                {
                    // A null or empty value selects every species group except the unknown one.
                    // This means logging can never be left with no species chosen.
                    selectPeriodsControl1.SelectedSpeciesGroups = new HashSet<SpeciesGroupCode>(SpeciesCollectionBase<double>.KeysWithoutUnknown);
                }
                else
                {
                    selectPeriodsControl1.SelectedSpeciesGroups = value;
                }
            }
        }

        public bool LogToFile
        {
            // Logging counts as on only when the log panel is logically shown and the checkbox is
            // ticked.
            get { return _visibility[_logPanel] && _logToFileCheckBox.Checked; }
            set { _logToFileCheckBox.Checked = value; }
        }

        public string LogFileDestination
        {
            get
            {
                if (LogToFile)
                {
                    // Returns the raw textbox text with no trimming. isValid is the place that
                    // checks the folder exists.
                    return _destinationTextBox.Text;
                }
                else
                {
                    return string.Empty;
                }
            }
            set { _destinationTextBox.Text = value; }
        }

        public int ReferenceYear
        {
            get
            {
                return (int)_referenceYearNumericUpDown.Value;
            }
        }

        public void LoadStartYearSimulations(List<IStartYearSimulation> simulations)
        {
            _startYearComboBox.Items.Clear();
            // The combo holds the simulation objects themselves, so the selected item can be cast
            // back to IStartYearSimulation. Selecting the first item raises SelectedIndexChanged,
            // which fills in the description and reference year.
            _startYearComboBox.Items.AddRange(simulations.ToArray());
            if (_startYearComboBox.Items.Count > 0)
            {
                _startYearComboBox.SelectedIndex = 0;
            }
        }

        public IStartYearSimulation StartYearSimulation
        {
            get
            {
                // Returns null when the start-year panel is hidden or nothing is selected, so
                // callers must handle null.
                if (_visibility[_simulationYearPanel])
                {
                    if (_startYearComboBox.SelectedIndex > -1)
                    {
                        return (IStartYearSimulation)_startYearComboBox.Items[_startYearComboBox.SelectedIndex];
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public double DiscountRate
        {
            get
            {
                // The textbox holds a percentage, and the getter converts it to a fraction. For
                // example, "3" becomes 0.03. Text that cannot be parsed with NumberStyles.Any in
                // the current culture throws, so read this only after isValid has passed or when
                // the text is known to be good.
                return double.Parse(_discountRateTextBox.Text, NumberStyles.Any) * 0.01;
            }
            set
            {
                // The setter reverses the getter: 0.025 is written as "2.5".
                _discountRateTextBox.Text = (value * 100).ToString();
            }
        }

        public int AdditionalPeriods
        {
            get
            {
                // Parses the control's displayed Text rather than its Value, so text that cannot
                // be parsed throws a FormatException.
                return int.Parse(_additionalPeriods.Text);
            }
            set
            {
                _additionalPeriods.Text = value.ToString();
            }
        }

        public int MaxNumPrograms
        {
            get
            {
                return (int)_numPrograms.Value;
            }
            set
            {
                _numPrograms.Value = value;
            }
        }

        public int RandomSeed
        {
            get
            {
                return (int)_randomSeedNumericUpDown.Value;
            }
            set
            {
                // Assigning a seed also shows the seed panel, so a caller that sets a value never
                // has to call ShowRandomSeed as well.
                ShowRandomSeed(true);
                _randomSeedNumericUpDown.Value = value;
            }
        }

        public int AssignmentRandomSeed
        {
            get
            {
                return (int)_assignmentRandomSeedNumericUpDown.Value;
            }
            set
            {
                // Same as RandomSeed: assigning the value also shows the assignment-seed panel.
                ShowAssignmentRandomSeedPanel(true);
                _assignmentRandomSeedNumericUpDown.Value = value;
            }
        }

        public int MonteCarloSimulations
        {
            get => (int)_monteCarloSimulationsNumericUpDown.Value;
            // Values below 1 are raised to 1, matching the control's minimum. For example, 0
            // becomes 1. Values above the control's maximum of 10000 are not clamped, and
            // NumericUpDown rejects them with an ArgumentOutOfRangeException.
            set => _monteCarloSimulationsNumericUpDown.Value = Math.Max(1, value);
        }

        public void ShowVerboseOutputOption(bool show)
        {
            // The checkbox sits on _okPanel, so toggling it does not change any panel height.
            verboseOutputCheckBox.Visible = show;
        }

        public void ShowSimulationNameOption(bool show)
        {
            setPanelVisible(_simulationDescriptionPanel, show);
        }

        public void ShowDiscountRateOption(bool show)
        {
            setPanelVisible(_discountRatePanel, show);
        }

        public void ShowOptimizationSimulationOption(bool show)
        {
            setPanelVisible(_optimizationPanel, show);
        }

        public void ShowMaxPeriodOption(bool show)
        {
            // Only the label and the up-down box are toggled. The description panel keeps its
            // size.
            maxPeriodsLabel.Visible = show;
            maxPeriodsNumericUpDown.Visible = show;
        }

        public void ShowStartYearOption(bool show)
        {
            setPanelVisible(_simulationYearPanel, show);
        }

        public void ShowPeriodMidthOptions(bool show)
        {
            setPanelVisible(_periodMidthPanel, show);
        }

        public void ShowLogOptions(bool show, bool showSpeciesButton)
        {
            setPanelVisible(_logPanel, show);
            // The species button flag goes to the period control, and it applies even when the log
            // panel is being hidden.
            selectPeriodsControl1.AllowSpeciesSelection = showSpeciesButton;
        }

        public void ShowAdditionalPeriodsOption(bool show)
        {
            setPanelVisible(_additionalPeriodsPanel, show);
        }

        public void ShowMaxPrograms(bool show)
        {
            // The max-programs box shares _simulationDescriptionPanel, so hiding it trims that
            // panel's height at the box's top edge.
            setControlVisible(_numPrograms, show);
        }

        public void ShowRandomSeed(bool show)
        {
            setPanelVisible(_randomSeedPanel, show);
            // The tooltip text comes from the resources and is set on every call, whether the
            // panel is shown or hidden.
            referenceYearToolTip.SetToolTip(_randomSeedNumericUpDown, Resources.SelectResultTypesDialog_Random_seed_Tooltip);
        }
        public void ShowMonteCarloSimulations(bool show)
        {
            setPanelVisible(_monteCarloPanel, show);
        }

        public void ShowAssignmentRandomSeedPanel(bool show)
        {
            setPanelVisible(_assignmentRandomSeedPanel, show);
            referenceYearToolTip.SetToolTip(_assignmentRandomSeedNumericUpDown, Resources.SelectResultTypesDialog_Assignment_Random_seed_Tooltip);
        }

        public void LoadSimulationsCombo(ICollection<SimulationTypesContainer> simulations, string labelText)
        {
            // Entries whose name begins with "Based on" are dropped, and the rest are listed
            // newest first by Date, so the newest base simulation appears first.
            var simulationTypes = simulations.Where(s => !s.Name.StartsWith("Based on")).OrderByDescending(s => s.Date).ToList();
            _optimizationLabel.Text = labelText;
            // The combo is bound to a list of SimulationTypesContainer objects, which shows each
            // Name and uses its Guid as the value. SelectedItem therefore yields the container
            // itself.
            _optimizationComboBox.DataSource = simulationTypes;
            _optimizationComboBox.DisplayMember = "Name";
            _optimizationComboBox.ValueMember = "Guid";
        }

        public SimulationTypesContainer SelectedSimulation
        {
            get
            {
                // Returns null when nothing is selected, which isValid treats as an error while
                // the optimization panel is shown.
                if (_optimizationComboBox.SelectedIndex < 0)
                {
                    return null;
                }
                else
                {
                    return _optimizationComboBox.SelectedItem as SimulationTypesContainer;
                }
            }
        }

        private bool isValid()
        {
            double discountRate;
            int i;

            // Checks run in a fixed order and stop at the first failure, so the user sees one
            // warning at a time.
            if (LogToFile)
            {
                string errormessage = "";
                bool showMessageBox = false;
                // The error icon on the destination box is set or cleared on every validation, so
                // a corrected path clears the old icon.
                if (!Directory.Exists(LogFileDestination))
                {
                    errorProvider1.SetError(_destinationTextBox, "Invalid path");
                    errormessage = "Invalid directory for log file";
                    showMessageBox = true;
                }
                else
                {
                    errorProvider1.SetError(_destinationTextBox, null);
                }
                try
                {
                    // The value is read only to see whether the period control throws while
                    // reading its selection. Any exception is taken to mean the period text is
                    // badly formed.
                    var periodList = selectPeriodsControl1.SelectedPeriods;
                }
                catch (Exception)
                {
                    // When both the folder and the periods are bad, this message replaces the
                    // folder message, but the folder's error icon stays in place.
                    errormessage = "Invalid content of periods to log. Check format.";
                    showMessageBox = true;
                }
                if (showMessageBox)
                {
                    MessageBox.Show(errormessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            // The discount rate is checked only when its panel is logically shown and the textbox
            // itself is visible. A rate must parse and be strictly greater than 0, so "0" and "-1"
            // are both rejected.
            if (_visibility[_discountRatePanel] && _discountRateTextBox.Visible)
            {
                string discountRateString = _discountRateTextBox.Text;
                if (!double.TryParse(discountRateString, out discountRate) || discountRate <= 0)
                {
                    MessageBox.Show("Invalid discount rate. Check format and that value > 0.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Also puts the error icon on the box and selects its text, so the user can
                    // type a new value over it.
                    checkDiscountRate();
                    return false;
                }
            }

            if (_visibility[_simulationDescriptionPanel] && _numPrograms.Visible)
            {

                // Parses the displayed Text, because a NumericUpDown can hold typed text that has
                // not yet been committed to Value.
                if (!int.TryParse(_numPrograms.Text, out i))
                {
                    MessageBox.Show("Invalid max programs to generate. Check format.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            if (_visibility[_randomSeedPanel] && _randomSeedNumericUpDown.Visible)
            {
                if (!int.TryParse(_randomSeedNumericUpDown.Text, out i))
                {
                    MessageBox.Show("Invalid random seed. Check format.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            if (_visibility[_assignmentRandomSeedPanel] && _assignmentRandomSeedNumericUpDown.Visible)
            {
                if (!int.TryParse(_assignmentRandomSeedNumericUpDown.Text, out i))
                {
                    MessageBox.Show("Invalid random seed for control categories. Check format.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            // A base simulation must be chosen whenever the optimization panel is shown.
            if (_visibility[_optimizationPanel] && SelectedSimulation == null)
            {
                // The warning uses the second word of the label, lowercased and minus its last
                // character. For example, a label of "Select simulations:" gives "simulations".
                // The label text passed to LoadSimulationsCombo therefore needs at least two
                // space-separated words.
                string simNameWord = _optimizationLabel.Text.Split(' ').ToArray()[1].ToLower();
                simNameWord = simNameWord.Substring(0, simNameWord.Length - 1);
                MessageBox.Show(string.Format(Resources.SelectResultTypesDialog_no_simulation_selected, simNameWord), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        private void selectContents(object sender)
        {
            NumericUpDown textBox = sender as NumericUpDown;
            if (textBox != null)
            {
                // Selects the box's content when it gets focus, so typing replaces the current
                // number.
                textBox.Select(0, textBox.ToString().Length);
            }
        }

        #region Eventhandlers

        private void okButton_Click(object sender, EventArgs e)
        {
            // OK is the form's AcceptButton, so pressing Enter inside the result tree's search box
            // runs the search instead of closing the dialog.
            if (ResultControl.SearchBarFocused)
            {
                ResultControl.SearchBoxSearch();
                return;
            }

            if (!isValid())
            {
                return;
            }
            // The result-type selection and the log folder are saved only after validation passes,
            // so a rejected OK leaves the stored settings unchanged.
            selectResultTypesControl1.SaveLastSelection();
            if (LogToFile)
            {
                // The chosen folder is saved in the application settings, where the log checkbox
                // handler reads it back to prefill the destination next time.
                AppSettingsManager.Settings<LogFileSettings>().TreeLogDirectory = LogFileDestination;
            }
            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void _numericUpDown_Enter(object sender, EventArgs e)
        {
            selectContents(sender);
        }

        private void _logToFileCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The period selector and the destination row can be used only while logging is
            // ticked.
            selectPeriodsControl1.Enabled = _logToFileCheckBox.Checked;
            _logDestinationPanel.Enabled = _logToFileCheckBox.Checked;
            // Only an empty destination is filled from the settings, so a path the user typed is
            // kept when logging is switched off and on again.
            if (string.IsNullOrEmpty(_destinationTextBox.Text))
            {
                LogFileDestination = AppSettingsManager.Settings<LogFileSettings>().TreeLogDirectory;
            }
        }

        private void _startYearComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            IStartYearSimulation sim = _startYearComboBox.SelectedItem as IStartYearSimulation;

            // A missing or empty start-year simulation leaves the reference year for the user to
            // enter. A real simulation provides its own description and year and locks the year
            // box.
            bool disableControls = sim == null || sim.IsEmptySimulation;

            _startYearDescriptionTextBox.Text = disableControls ? "" : sim.Description;
            _referenceYearNumericUpDown.Enabled = disableControls;
            if (!disableControls)
            {
                // The simulation's year must fall within the box's 1975 to 2100 range, because
                // NumericUpDown rejects values outside its range.
                _referenceYearNumericUpDown.Value = sim.ReferenceYear;
            }
            _referenceYearNumericUpDown.Enabled = disableControls;
        }

        private void _optimizationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SimulationTypesContainer simtype = _optimizationComboBox.SelectedItem as SimulationTypesContainer;

            if (simtype != null)
            {
                // The result tree is cleared and then re-ticked from the base simulation's stored
                // property names, so the new run records the same results as its base.
                ResultControl.UncheckAllNodes();
                ResultControl.CheckPropertiesFromDbNameList(simtype.DbPropertyNames, false);
                selectResultTypesControl1.SetNodesSetup();
                // The stored rate is a fraction and is shown as a percentage. For example, 0.03 is
                // formatted with "G29" in the current culture as "3".
                _discountRateTextBox.Text = (simtype.Simulation.DiscountRate * 100).ToString("G29", CultureInfo.CurrentCulture);
                _randomSeedNumericUpDown.Value = simtype.Simulation.RandomSeed;

                // Re-checks the copied rate so that any stale error icon is updated to match the
                // new text.
                checkDiscountRate();
            }
        }

        private void browse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();

            // The browser starts at the current destination, which is empty while logging is off.
            dialog.SelectedPath = LogFileDestination;
            dialog.RootFolder = Environment.SpecialFolder.MyComputer;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                LogFileDestination = dialog.SelectedPath;
                // Validate runs validation on the control that has focus, so the new path is
                // checked immediately.
                Validate();
            }
        }

        #endregion Eventhandlers

        private void discountRate_Leave(object sender, EventArgs e)
        {
            checkDiscountRate();
        }

        private void checkDiscountRate()
        {
            var box = _discountRateTextBox;
            // Blank text is skipped and no icon is set or cleared, so an icon from earlier stays
            // in place until the box holds text.
            if (box == null || string.IsNullOrWhiteSpace(_discountRateTextBox.Text))
            {
                return;
            }

            double discountRate;
            // Same rule as isValid: the value must parse and be greater than 0.
            if (!double.TryParse(box.Text, out discountRate) || discountRate <= 0)
            {
                // Selecting the whole text lets the user type over the bad value directly.
                box.Select(0, box.Text.Length);
                errorProvider1.SetError(box, "Discount rate must be larger than 0");
            }
            else
            {
                errorProvider1.SetError(box, "");
            }
        }


        protected override void Dispose(bool disposing)
        {
            // The components container owns the tooltip and the error provider, so disposing it
            // frees both along with the form.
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
            components = (new System.ComponentModel.Container());
            System.ComponentModel.ComponentResourceManager resources = (new System.ComponentModel.ComponentResourceManager(typeof(SelectResultTypesDialog)));
            _okPanel = (new System.Windows.Forms.Panel());
            verboseOutputCheckBox = (new System.Windows.Forms.CheckBox());
            okButton = (new System.Windows.Forms.Button());
            cancelButton = (new System.Windows.Forms.Button());
            _logPanel = (new System.Windows.Forms.Panel());
            _logDestinationPanel = (new System.Windows.Forms.Panel());
            _logDestLabel = (new System.Windows.Forms.Label());
            _browseButton = (new System.Windows.Forms.Button());
            _destinationTextBox = (new System.Windows.Forms.TextBox());
            selectPeriodsControl1 = (new Teldevex.Heureka.DomainLayer.ResultHandling.UI.SelectPeriodsControl());
            _logToFileCheckBox = (new System.Windows.Forms.CheckBox());
            _simulationDescriptionPanel = (new System.Windows.Forms.Panel());
            maxPeriodsNumericUpDown = (new System.Windows.Forms.NumericUpDown());
            maxPeriodsLabel = (new System.Windows.Forms.Label());
            _simulationNameTextBox = (new System.Windows.Forms.TextBox());
            label1 = (new System.Windows.Forms.Label());
            _numPrograms = (new System.Windows.Forms.NumericUpDown());
            label4 = (new System.Windows.Forms.Label());
            _discountRateTextBox = (new System.Windows.Forms.TextBox());
            label5 = (new System.Windows.Forms.Label());
            _periodMidthPanel = (new System.Windows.Forms.Panel());
            useTreatmentProposalCheckBox = (new System.Windows.Forms.CheckBox());
            periodMidthCheckBox = (new System.Windows.Forms.CheckBox());
            _simulationYearPanel = (new System.Windows.Forms.Panel());
            _referenceYearNumericUpDown = (new System.Windows.Forms.NumericUpDown());
            label3 = (new System.Windows.Forms.Label());
            _startYearDescriptionTextBox = (new System.Windows.Forms.TextBox());
            _startYearComboBox = (new System.Windows.Forms.ComboBox());
            label2 = (new System.Windows.Forms.Label());
            referenceYearToolTip = (new System.Windows.Forms.ToolTip(components));
            _optimizationPanel = (new System.Windows.Forms.Panel());
            _optimizationComboBox = (new System.Windows.Forms.ComboBox());
            _optimizationLabel = (new System.Windows.Forms.Label());
            _additionalPeriodsPanel = (new System.Windows.Forms.Panel());
            _additionalPeriods = (new System.Windows.Forms.NumericUpDown());
            label6 = (new System.Windows.Forms.Label());
            _discountRatePanel = (new System.Windows.Forms.Panel());
            mainPanel = (new System.Windows.Forms.Panel());
            _assignmentRandomSeedPanel = (new System.Windows.Forms.Panel());
            _assignmentRandomSeedNumericUpDown = (new System.Windows.Forms.NumericUpDown());
            label7 = (new System.Windows.Forms.Label());
            _randomSeedPanel = (new System.Windows.Forms.Panel());
            _randomSeedNumericUpDown = (new System.Windows.Forms.NumericUpDown());
            randomSeedLabel = (new System.Windows.Forms.Label());
            _monteCarloPanel = (new System.Windows.Forms.Panel());
            _monteCarloSimulationsNumericUpDown = (new System.Windows.Forms.NumericUpDown());
            label8 = (new System.Windows.Forms.Label());
            selectResultTypesControl1 = (new Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesControl());
            errorProvider1 = (new System.Windows.Forms.ErrorProvider(components));
            _okPanel.SuspendLayout();
            _logPanel.SuspendLayout();
            _logDestinationPanel.SuspendLayout();
            _simulationDescriptionPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(maxPeriodsNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(_numPrograms)).BeginInit();
            _periodMidthPanel.SuspendLayout();
            _simulationYearPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_referenceYearNumericUpDown)).BeginInit();
            _optimizationPanel.SuspendLayout();
            _additionalPeriodsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_additionalPeriods)).BeginInit();
            _discountRatePanel.SuspendLayout();
            mainPanel.SuspendLayout();
            _assignmentRandomSeedPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_assignmentRandomSeedNumericUpDown)).BeginInit();
            _randomSeedPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_randomSeedNumericUpDown)).BeginInit();
            _monteCarloPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(_monteCarloSimulationsNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // _okPanel
            // 
            resources.ApplyResources(_okPanel, "_okPanel");
            _okPanel.Controls.Add(verboseOutputCheckBox);
            _okPanel.Controls.Add(okButton);
            _okPanel.Controls.Add(cancelButton);
            errorProvider1.SetError(_okPanel, resources.GetString("_okPanel.Error"));
            errorProvider1.SetIconAlignment(_okPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_okPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_okPanel, ((int)(resources.GetObject("_okPanel.IconPadding"))));
            _okPanel.Name = "_okPanel";
            referenceYearToolTip.SetToolTip(_okPanel, resources.GetString("_okPanel.ToolTip"));
            // 
            // verboseOutputCheckBox
            // 
            resources.ApplyResources(verboseOutputCheckBox, "verboseOutputCheckBox");
            errorProvider1.SetError(verboseOutputCheckBox, resources.GetString("verboseOutputCheckBox.Error"));
            errorProvider1.SetIconAlignment(verboseOutputCheckBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("verboseOutputCheckBox.IconAlignment"))));
            errorProvider1.SetIconPadding(verboseOutputCheckBox, ((int)(resources.GetObject("verboseOutputCheckBox.IconPadding"))));
            verboseOutputCheckBox.Name = "verboseOutputCheckBox";
            verboseOutputCheckBox.TabStop = false;
            referenceYearToolTip.SetToolTip(verboseOutputCheckBox, resources.GetString("verboseOutputCheckBox.ToolTip"));
            verboseOutputCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            errorProvider1.SetError(okButton, resources.GetString("okButton.Error"));
            errorProvider1.SetIconAlignment(okButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("okButton.IconAlignment"))));
            errorProvider1.SetIconPadding(okButton, ((int)(resources.GetObject("okButton.IconPadding"))));
            okButton.Name = "okButton";
            referenceYearToolTip.SetToolTip(okButton, resources.GetString("okButton.ToolTip"));
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            errorProvider1.SetError(cancelButton, resources.GetString("cancelButton.Error"));
            errorProvider1.SetIconAlignment(cancelButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cancelButton.IconAlignment"))));
            errorProvider1.SetIconPadding(cancelButton, ((int)(resources.GetObject("cancelButton.IconPadding"))));
            cancelButton.Name = "cancelButton";
            referenceYearToolTip.SetToolTip(cancelButton, resources.GetString("cancelButton.ToolTip"));
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += cancelButton_Click;
            // 
            // _logPanel
            // 
            resources.ApplyResources(_logPanel, "_logPanel");
            _logPanel.Controls.Add(_logDestinationPanel);
            _logPanel.Controls.Add(selectPeriodsControl1);
            _logPanel.Controls.Add(_logToFileCheckBox);
            errorProvider1.SetError(_logPanel, resources.GetString("_logPanel.Error"));
            errorProvider1.SetIconAlignment(_logPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_logPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_logPanel, ((int)(resources.GetObject("_logPanel.IconPadding"))));
            _logPanel.Name = "_logPanel";
            referenceYearToolTip.SetToolTip(_logPanel, resources.GetString("_logPanel.ToolTip"));
            // 
            // _logDestinationPanel
            // 
            resources.ApplyResources(_logDestinationPanel, "_logDestinationPanel");
            _logDestinationPanel.Controls.Add(_logDestLabel);
            _logDestinationPanel.Controls.Add(_browseButton);
            _logDestinationPanel.Controls.Add(_destinationTextBox);
            errorProvider1.SetError(_logDestinationPanel, resources.GetString("_logDestinationPanel.Error"));
            errorProvider1.SetIconAlignment(_logDestinationPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_logDestinationPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_logDestinationPanel, ((int)(resources.GetObject("_logDestinationPanel.IconPadding"))));
            _logDestinationPanel.Name = "_logDestinationPanel";
            referenceYearToolTip.SetToolTip(_logDestinationPanel, resources.GetString("_logDestinationPanel.ToolTip"));
            // 
            // _logDestLabel
            // 
            resources.ApplyResources(_logDestLabel, "_logDestLabel");
            errorProvider1.SetError(_logDestLabel, resources.GetString("_logDestLabel.Error"));
            errorProvider1.SetIconAlignment(_logDestLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_logDestLabel.IconAlignment"))));
            errorProvider1.SetIconPadding(_logDestLabel, ((int)(resources.GetObject("_logDestLabel.IconPadding"))));
            _logDestLabel.Name = "_logDestLabel";
            referenceYearToolTip.SetToolTip(_logDestLabel, resources.GetString("_logDestLabel.ToolTip"));
            // 
            // _browseButton
            // 
            resources.ApplyResources(_browseButton, "_browseButton");
            errorProvider1.SetError(_browseButton, resources.GetString("_browseButton.Error"));
            errorProvider1.SetIconAlignment(_browseButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_browseButton.IconAlignment"))));
            errorProvider1.SetIconPadding(_browseButton, ((int)(resources.GetObject("_browseButton.IconPadding"))));
            _browseButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.browse;
            _browseButton.Name = "_browseButton";
            referenceYearToolTip.SetToolTip(_browseButton, resources.GetString("_browseButton.ToolTip"));
            _browseButton.UseVisualStyleBackColor = true;
            _browseButton.Click += browse_Click;
            // 
            // _destinationTextBox
            // 
            resources.ApplyResources(_destinationTextBox, "_destinationTextBox");
            errorProvider1.SetError(_destinationTextBox, resources.GetString("_destinationTextBox.Error"));
            errorProvider1.SetIconAlignment(_destinationTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_destinationTextBox.IconAlignment"))));
            errorProvider1.SetIconPadding(_destinationTextBox, ((int)(resources.GetObject("_destinationTextBox.IconPadding"))));
            _destinationTextBox.Name = "_destinationTextBox";
            referenceYearToolTip.SetToolTip(_destinationTextBox, resources.GetString("_destinationTextBox.ToolTip"));
            // 
            // selectPeriodsControl1
            // 
            resources.ApplyResources(selectPeriodsControl1, "selectPeriodsControl1");
            selectPeriodsControl1.AllowSpeciesSelection = false;
            errorProvider1.SetError(selectPeriodsControl1, resources.GetString("selectPeriodsControl1.Error"));
            errorProvider1.SetIconAlignment(selectPeriodsControl1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("selectPeriodsControl1.IconAlignment"))));
            errorProvider1.SetIconPadding(selectPeriodsControl1, ((int)(resources.GetObject("selectPeriodsControl1.IconPadding"))));
            selectPeriodsControl1.MaxPeriods = 0;
            selectPeriodsControl1.Name = "selectPeriodsControl1";
            selectPeriodsControl1.SelectedPeriods = ((System.Collections.Generic.List<int>)(resources.GetObject("selectPeriodsControl1.SelectedPeriods")));
            selectPeriodsControl1.SelectedPeriodsString = "";
            selectPeriodsControl1.SelectedSpeciesGroups = null;
            selectPeriodsControl1.TabStop = false;
            referenceYearToolTip.SetToolTip(selectPeriodsControl1, resources.GetString("selectPeriodsControl1.ToolTip"));
            // 
            // _logToFileCheckBox
            // 
            resources.ApplyResources(_logToFileCheckBox, "_logToFileCheckBox");
            errorProvider1.SetError(_logToFileCheckBox, resources.GetString("_logToFileCheckBox.Error"));
            errorProvider1.SetIconAlignment(_logToFileCheckBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_logToFileCheckBox.IconAlignment"))));
            errorProvider1.SetIconPadding(_logToFileCheckBox, ((int)(resources.GetObject("_logToFileCheckBox.IconPadding"))));
            _logToFileCheckBox.Name = "_logToFileCheckBox";
            _logToFileCheckBox.TabStop = false;
            referenceYearToolTip.SetToolTip(_logToFileCheckBox, resources.GetString("_logToFileCheckBox.ToolTip"));
            _logToFileCheckBox.UseVisualStyleBackColor = true;
            _logToFileCheckBox.CheckedChanged += _logToFileCheckBox_CheckedChanged;
            // 
            // _simulationDescriptionPanel
            // 
            resources.ApplyResources(_simulationDescriptionPanel, "_simulationDescriptionPanel");
            _simulationDescriptionPanel.Controls.Add(maxPeriodsNumericUpDown);
            _simulationDescriptionPanel.Controls.Add(maxPeriodsLabel);
            _simulationDescriptionPanel.Controls.Add(_simulationNameTextBox);
            _simulationDescriptionPanel.Controls.Add(label1);
            _simulationDescriptionPanel.Controls.Add(_numPrograms);
            _simulationDescriptionPanel.Controls.Add(label4);
            errorProvider1.SetError(_simulationDescriptionPanel, resources.GetString("_simulationDescriptionPanel.Error"));
            errorProvider1.SetIconAlignment(_simulationDescriptionPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_simulationDescriptionPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_simulationDescriptionPanel, ((int)(resources.GetObject("_simulationDescriptionPanel.IconPadding"))));
            _simulationDescriptionPanel.Name = "_simulationDescriptionPanel";
            referenceYearToolTip.SetToolTip(_simulationDescriptionPanel, resources.GetString("_simulationDescriptionPanel.ToolTip"));
            // 
            // maxPeriodsNumericUpDown
            // 
            resources.ApplyResources(maxPeriodsNumericUpDown, "maxPeriodsNumericUpDown");
            errorProvider1.SetError(maxPeriodsNumericUpDown, resources.GetString("maxPeriodsNumericUpDown.Error"));
            errorProvider1.SetIconAlignment(maxPeriodsNumericUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("maxPeriodsNumericUpDown.IconAlignment"))));
            errorProvider1.SetIconPadding(maxPeriodsNumericUpDown, ((int)(resources.GetObject("maxPeriodsNumericUpDown.IconPadding"))));
            maxPeriodsNumericUpDown.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            maxPeriodsNumericUpDown.Name = "maxPeriodsNumericUpDown";
            referenceYearToolTip.SetToolTip(maxPeriodsNumericUpDown, resources.GetString("maxPeriodsNumericUpDown.ToolTip"));
            maxPeriodsNumericUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            maxPeriodsNumericUpDown.Enter += _numericUpDown_Enter;
            // 
            // maxPeriodsLabel
            // 
            resources.ApplyResources(maxPeriodsLabel, "maxPeriodsLabel");
            errorProvider1.SetError(maxPeriodsLabel, resources.GetString("maxPeriodsLabel.Error"));
            errorProvider1.SetIconAlignment(maxPeriodsLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("maxPeriodsLabel.IconAlignment"))));
            errorProvider1.SetIconPadding(maxPeriodsLabel, ((int)(resources.GetObject("maxPeriodsLabel.IconPadding"))));
            maxPeriodsLabel.Name = "maxPeriodsLabel";
            referenceYearToolTip.SetToolTip(maxPeriodsLabel, resources.GetString("maxPeriodsLabel.ToolTip"));
            // 
            // _simulationNameTextBox
            // 
            resources.ApplyResources(_simulationNameTextBox, "_simulationNameTextBox");
            errorProvider1.SetError(_simulationNameTextBox, resources.GetString("_simulationNameTextBox.Error"));
            errorProvider1.SetIconAlignment(_simulationNameTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_simulationNameTextBox.IconAlignment"))));
            errorProvider1.SetIconPadding(_simulationNameTextBox, ((int)(resources.GetObject("_simulationNameTextBox.IconPadding"))));
            _simulationNameTextBox.Name = "_simulationNameTextBox";
            referenceYearToolTip.SetToolTip(_simulationNameTextBox, resources.GetString("_simulationNameTextBox.ToolTip"));
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            errorProvider1.SetError(label1, resources.GetString("label1.Error"));
            errorProvider1.SetIconAlignment(label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
            errorProvider1.SetIconPadding(label1, ((int)(resources.GetObject("label1.IconPadding"))));
            label1.Name = "label1";
            referenceYearToolTip.SetToolTip(label1, resources.GetString("label1.ToolTip"));
            // 
            // _numPrograms
            // 
            resources.ApplyResources(_numPrograms, "_numPrograms");
            errorProvider1.SetError(_numPrograms, resources.GetString("_numPrograms.Error"));
            errorProvider1.SetIconAlignment(_numPrograms, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_numPrograms.IconAlignment"))));
            errorProvider1.SetIconPadding(_numPrograms, ((int)(resources.GetObject("_numPrograms.IconPadding"))));
            _numPrograms.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            _numPrograms.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            _numPrograms.Name = "_numPrograms";
            referenceYearToolTip.SetToolTip(_numPrograms, resources.GetString("_numPrograms.ToolTip"));
            _numPrograms.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            errorProvider1.SetError(label4, resources.GetString("label4.Error"));
            errorProvider1.SetIconAlignment(label4, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label4.IconAlignment"))));
            errorProvider1.SetIconPadding(label4, ((int)(resources.GetObject("label4.IconPadding"))));
            label4.Name = "label4";
            referenceYearToolTip.SetToolTip(label4, resources.GetString("label4.ToolTip"));
            // 
            // _discountRateTextBox
            // 
            resources.ApplyResources(_discountRateTextBox, "_discountRateTextBox");
            errorProvider1.SetError(_discountRateTextBox, resources.GetString("_discountRateTextBox.Error"));
            errorProvider1.SetIconAlignment(_discountRateTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_discountRateTextBox.IconAlignment"))));
            errorProvider1.SetIconPadding(_discountRateTextBox, ((int)(resources.GetObject("_discountRateTextBox.IconPadding"))));
            _discountRateTextBox.Name = "_discountRateTextBox";
            referenceYearToolTip.SetToolTip(_discountRateTextBox, resources.GetString("_discountRateTextBox.ToolTip"));
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            errorProvider1.SetError(label5, resources.GetString("label5.Error"));
            errorProvider1.SetIconAlignment(label5, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label5.IconAlignment"))));
            errorProvider1.SetIconPadding(label5, ((int)(resources.GetObject("label5.IconPadding"))));
            label5.Name = "label5";
            referenceYearToolTip.SetToolTip(label5, resources.GetString("label5.ToolTip"));
            // 
            // _periodMidthPanel
            // 
            resources.ApplyResources(_periodMidthPanel, "_periodMidthPanel");
            _periodMidthPanel.Controls.Add(useTreatmentProposalCheckBox);
            _periodMidthPanel.Controls.Add(periodMidthCheckBox);
            errorProvider1.SetError(_periodMidthPanel, resources.GetString("_periodMidthPanel.Error"));
            errorProvider1.SetIconAlignment(_periodMidthPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_periodMidthPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_periodMidthPanel, ((int)(resources.GetObject("_periodMidthPanel.IconPadding"))));
            _periodMidthPanel.Name = "_periodMidthPanel";
            referenceYearToolTip.SetToolTip(_periodMidthPanel, resources.GetString("_periodMidthPanel.ToolTip"));
            // 
            // useTreatmentProposalCheckBox
            // 
            resources.ApplyResources(useTreatmentProposalCheckBox, "useTreatmentProposalCheckBox");
            useTreatmentProposalCheckBox.Checked = true;
            useTreatmentProposalCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            errorProvider1.SetError(useTreatmentProposalCheckBox, resources.GetString("useTreatmentProposalCheckBox.Error"));
            errorProvider1.SetIconAlignment(useTreatmentProposalCheckBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("useTreatmentProposalCheckBox.IconAlignment"))));
            errorProvider1.SetIconPadding(useTreatmentProposalCheckBox, ((int)(resources.GetObject("useTreatmentProposalCheckBox.IconPadding"))));
            useTreatmentProposalCheckBox.Name = "useTreatmentProposalCheckBox";
            useTreatmentProposalCheckBox.TabStop = false;
            referenceYearToolTip.SetToolTip(useTreatmentProposalCheckBox, resources.GetString("useTreatmentProposalCheckBox.ToolTip"));
            useTreatmentProposalCheckBox.UseVisualStyleBackColor = true;
            // 
            // periodMidthCheckBox
            // 
            resources.ApplyResources(periodMidthCheckBox, "periodMidthCheckBox");
            periodMidthCheckBox.Checked = true;
            periodMidthCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            errorProvider1.SetError(periodMidthCheckBox, resources.GetString("periodMidthCheckBox.Error"));
            errorProvider1.SetIconAlignment(periodMidthCheckBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("periodMidthCheckBox.IconAlignment"))));
            errorProvider1.SetIconPadding(periodMidthCheckBox, ((int)(resources.GetObject("periodMidthCheckBox.IconPadding"))));
            periodMidthCheckBox.Name = "periodMidthCheckBox";
            periodMidthCheckBox.TabStop = false;
            referenceYearToolTip.SetToolTip(periodMidthCheckBox, resources.GetString("periodMidthCheckBox.ToolTip"));
            periodMidthCheckBox.UseVisualStyleBackColor = true;
            // 
            // _simulationYearPanel
            // 
            resources.ApplyResources(_simulationYearPanel, "_simulationYearPanel");
            _simulationYearPanel.Controls.Add(_referenceYearNumericUpDown);
            _simulationYearPanel.Controls.Add(label3);
            _simulationYearPanel.Controls.Add(_startYearDescriptionTextBox);
            _simulationYearPanel.Controls.Add(_startYearComboBox);
            _simulationYearPanel.Controls.Add(label2);
            errorProvider1.SetError(_simulationYearPanel, resources.GetString("_simulationYearPanel.Error"));
            errorProvider1.SetIconAlignment(_simulationYearPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_simulationYearPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_simulationYearPanel, ((int)(resources.GetObject("_simulationYearPanel.IconPadding"))));
            _simulationYearPanel.Name = "_simulationYearPanel";
            referenceYearToolTip.SetToolTip(_simulationYearPanel, resources.GetString("_simulationYearPanel.ToolTip"));
            // 
            // _referenceYearNumericUpDown
            // 
            resources.ApplyResources(_referenceYearNumericUpDown, "_referenceYearNumericUpDown");
            errorProvider1.SetError(_referenceYearNumericUpDown, resources.GetString("_referenceYearNumericUpDown.Error"));
            errorProvider1.SetIconAlignment(_referenceYearNumericUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_referenceYearNumericUpDown.IconAlignment"))));
            errorProvider1.SetIconPadding(_referenceYearNumericUpDown, ((int)(resources.GetObject("_referenceYearNumericUpDown.IconPadding"))));
            _referenceYearNumericUpDown.Maximum = new decimal(new int[] {
            2100,
            0,
            0,
            0});
            _referenceYearNumericUpDown.Minimum = new decimal(new int[] {
            1975,
            0,
            0,
            0});
            _referenceYearNumericUpDown.Name = "_referenceYearNumericUpDown";
            referenceYearToolTip.SetToolTip(_referenceYearNumericUpDown, resources.GetString("_referenceYearNumericUpDown.ToolTip"));
            _referenceYearNumericUpDown.Value = new decimal(new int[] {
            1975,
            0,
            0,
            0});
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            errorProvider1.SetError(label3, resources.GetString("label3.Error"));
            errorProvider1.SetIconAlignment(label3, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label3.IconAlignment"))));
            errorProvider1.SetIconPadding(label3, ((int)(resources.GetObject("label3.IconPadding"))));
            label3.Name = "label3";
            referenceYearToolTip.SetToolTip(label3, resources.GetString("label3.ToolTip"));
            // 
            // _startYearDescriptionTextBox
            // 
            resources.ApplyResources(_startYearDescriptionTextBox, "_startYearDescriptionTextBox");
            errorProvider1.SetError(_startYearDescriptionTextBox, resources.GetString("_startYearDescriptionTextBox.Error"));
            errorProvider1.SetIconAlignment(_startYearDescriptionTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_startYearDescriptionTextBox.IconAlignment"))));
            errorProvider1.SetIconPadding(_startYearDescriptionTextBox, ((int)(resources.GetObject("_startYearDescriptionTextBox.IconPadding"))));
            _startYearDescriptionTextBox.Name = "_startYearDescriptionTextBox";
            _startYearDescriptionTextBox.ReadOnly = true;
            _startYearDescriptionTextBox.TabStop = false;
            referenceYearToolTip.SetToolTip(_startYearDescriptionTextBox, resources.GetString("_startYearDescriptionTextBox.ToolTip"));
            // 
            // _startYearComboBox
            // 
            resources.ApplyResources(_startYearComboBox, "_startYearComboBox");
            _startYearComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            errorProvider1.SetError(_startYearComboBox, resources.GetString("_startYearComboBox.Error"));
            _startYearComboBox.FormattingEnabled = true;
            errorProvider1.SetIconAlignment(_startYearComboBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_startYearComboBox.IconAlignment"))));
            errorProvider1.SetIconPadding(_startYearComboBox, ((int)(resources.GetObject("_startYearComboBox.IconPadding"))));
            _startYearComboBox.Name = "_startYearComboBox";
            referenceYearToolTip.SetToolTip(_startYearComboBox, resources.GetString("_startYearComboBox.ToolTip"));
            _startYearComboBox.SelectedIndexChanged += _startYearComboBox_SelectedIndexChanged;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            errorProvider1.SetError(label2, resources.GetString("label2.Error"));
            errorProvider1.SetIconAlignment(label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment"))));
            errorProvider1.SetIconPadding(label2, ((int)(resources.GetObject("label2.IconPadding"))));
            label2.Name = "label2";
            referenceYearToolTip.SetToolTip(label2, resources.GetString("label2.ToolTip"));
            // 
            // _optimizationPanel
            // 
            resources.ApplyResources(_optimizationPanel, "_optimizationPanel");
            _optimizationPanel.Controls.Add(_optimizationComboBox);
            _optimizationPanel.Controls.Add(_optimizationLabel);
            errorProvider1.SetError(_optimizationPanel, resources.GetString("_optimizationPanel.Error"));
            errorProvider1.SetIconAlignment(_optimizationPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_optimizationPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_optimizationPanel, ((int)(resources.GetObject("_optimizationPanel.IconPadding"))));
            _optimizationPanel.Name = "_optimizationPanel";
            referenceYearToolTip.SetToolTip(_optimizationPanel, resources.GetString("_optimizationPanel.ToolTip"));
            // 
            // _optimizationComboBox
            // 
            resources.ApplyResources(_optimizationComboBox, "_optimizationComboBox");
            _optimizationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            errorProvider1.SetError(_optimizationComboBox, resources.GetString("_optimizationComboBox.Error"));
            _optimizationComboBox.FormattingEnabled = true;
            errorProvider1.SetIconAlignment(_optimizationComboBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_optimizationComboBox.IconAlignment"))));
            errorProvider1.SetIconPadding(_optimizationComboBox, ((int)(resources.GetObject("_optimizationComboBox.IconPadding"))));
            _optimizationComboBox.Name = "_optimizationComboBox";
            referenceYearToolTip.SetToolTip(_optimizationComboBox, resources.GetString("_optimizationComboBox.ToolTip"));
            _optimizationComboBox.SelectedIndexChanged += _optimizationComboBox_SelectedIndexChanged;
            // 
            // _optimizationLabel
            // 
            resources.ApplyResources(_optimizationLabel, "_optimizationLabel");
            errorProvider1.SetError(_optimizationLabel, resources.GetString("_optimizationLabel.Error"));
            errorProvider1.SetIconAlignment(_optimizationLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_optimizationLabel.IconAlignment"))));
            errorProvider1.SetIconPadding(_optimizationLabel, ((int)(resources.GetObject("_optimizationLabel.IconPadding"))));
            _optimizationLabel.Name = "_optimizationLabel";
            referenceYearToolTip.SetToolTip(_optimizationLabel, resources.GetString("_optimizationLabel.ToolTip"));
            // 
            // _additionalPeriodsPanel
            // 
            resources.ApplyResources(_additionalPeriodsPanel, "_additionalPeriodsPanel");
            _additionalPeriodsPanel.Controls.Add(_additionalPeriods);
            _additionalPeriodsPanel.Controls.Add(label6);
            errorProvider1.SetError(_additionalPeriodsPanel, resources.GetString("_additionalPeriodsPanel.Error"));
            errorProvider1.SetIconAlignment(_additionalPeriodsPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_additionalPeriodsPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_additionalPeriodsPanel, ((int)(resources.GetObject("_additionalPeriodsPanel.IconPadding"))));
            _additionalPeriodsPanel.Name = "_additionalPeriodsPanel";
            referenceYearToolTip.SetToolTip(_additionalPeriodsPanel, resources.GetString("_additionalPeriodsPanel.ToolTip"));
            // 
            // _additionalPeriods
            // 
            resources.ApplyResources(_additionalPeriods, "_additionalPeriods");
            errorProvider1.SetError(_additionalPeriods, resources.GetString("_additionalPeriods.Error"));
            errorProvider1.SetIconAlignment(_additionalPeriods, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_additionalPeriods.IconAlignment"))));
            errorProvider1.SetIconPadding(_additionalPeriods, ((int)(resources.GetObject("_additionalPeriods.IconPadding"))));
            _additionalPeriods.Name = "_additionalPeriods";
            referenceYearToolTip.SetToolTip(_additionalPeriods, resources.GetString("_additionalPeriods.ToolTip"));
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            errorProvider1.SetError(label6, resources.GetString("label6.Error"));
            errorProvider1.SetIconAlignment(label6, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label6.IconAlignment"))));
            errorProvider1.SetIconPadding(label6, ((int)(resources.GetObject("label6.IconPadding"))));
            label6.Name = "label6";
            referenceYearToolTip.SetToolTip(label6, resources.GetString("label6.ToolTip"));
            // 
            // _discountRatePanel
            // 
            resources.ApplyResources(_discountRatePanel, "_discountRatePanel");
            _discountRatePanel.Controls.Add(label5);
            _discountRatePanel.Controls.Add(_discountRateTextBox);
            errorProvider1.SetError(_discountRatePanel, resources.GetString("_discountRatePanel.Error"));
            errorProvider1.SetIconAlignment(_discountRatePanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_discountRatePanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_discountRatePanel, ((int)(resources.GetObject("_discountRatePanel.IconPadding"))));
            _discountRatePanel.Name = "_discountRatePanel";
            referenceYearToolTip.SetToolTip(_discountRatePanel, resources.GetString("_discountRatePanel.ToolTip"));
            // 
            // mainPanel
            // 
            resources.ApplyResources(mainPanel, "mainPanel");
            mainPanel.Controls.Add(_logPanel);
            mainPanel.Controls.Add(_additionalPeriodsPanel);
            mainPanel.Controls.Add(_discountRatePanel);
            mainPanel.Controls.Add(_assignmentRandomSeedPanel);
            mainPanel.Controls.Add(_randomSeedPanel);
            mainPanel.Controls.Add(_monteCarloPanel);
            mainPanel.Controls.Add(_simulationDescriptionPanel);
            mainPanel.Controls.Add(_periodMidthPanel);
            mainPanel.Controls.Add(_simulationYearPanel);
            mainPanel.Controls.Add(selectResultTypesControl1);
            mainPanel.Controls.Add(_optimizationPanel);
            mainPanel.Controls.Add(_okPanel);
            errorProvider1.SetError(mainPanel, resources.GetString("mainPanel.Error"));
            errorProvider1.SetIconAlignment(mainPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("mainPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(mainPanel, ((int)(resources.GetObject("mainPanel.IconPadding"))));
            mainPanel.Name = "mainPanel";
            referenceYearToolTip.SetToolTip(mainPanel, resources.GetString("mainPanel.ToolTip"));
            // 
            // _assignmentRandomSeedPanel
            // 
            resources.ApplyResources(_assignmentRandomSeedPanel, "_assignmentRandomSeedPanel");
            _assignmentRandomSeedPanel.Controls.Add(_assignmentRandomSeedNumericUpDown);
            _assignmentRandomSeedPanel.Controls.Add(label7);
            errorProvider1.SetError(_assignmentRandomSeedPanel, resources.GetString("_assignmentRandomSeedPanel.Error"));
            errorProvider1.SetIconAlignment(_assignmentRandomSeedPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_assignmentRandomSeedPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_assignmentRandomSeedPanel, ((int)(resources.GetObject("_assignmentRandomSeedPanel.IconPadding"))));
            _assignmentRandomSeedPanel.Name = "_assignmentRandomSeedPanel";
            referenceYearToolTip.SetToolTip(_assignmentRandomSeedPanel, resources.GetString("_assignmentRandomSeedPanel.ToolTip"));
            // 
            // _assignmentRandomSeedNumericUpDown
            // 
            resources.ApplyResources(_assignmentRandomSeedNumericUpDown, "_assignmentRandomSeedNumericUpDown");
            errorProvider1.SetError(_assignmentRandomSeedNumericUpDown, resources.GetString("_assignmentRandomSeedNumericUpDown.Error"));
            errorProvider1.SetIconAlignment(_assignmentRandomSeedNumericUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_assignmentRandomSeedNumericUpDown.IconAlignment"))));
            errorProvider1.SetIconPadding(_assignmentRandomSeedNumericUpDown, ((int)(resources.GetObject("_assignmentRandomSeedNumericUpDown.IconPadding"))));
            _assignmentRandomSeedNumericUpDown.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            _assignmentRandomSeedNumericUpDown.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
            _assignmentRandomSeedNumericUpDown.Name = "_assignmentRandomSeedNumericUpDown";
            referenceYearToolTip.SetToolTip(_assignmentRandomSeedNumericUpDown, resources.GetString("_assignmentRandomSeedNumericUpDown.ToolTip"));
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            errorProvider1.SetError(label7, resources.GetString("label7.Error"));
            errorProvider1.SetIconAlignment(label7, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label7.IconAlignment"))));
            errorProvider1.SetIconPadding(label7, ((int)(resources.GetObject("label7.IconPadding"))));
            label7.Name = "label7";
            referenceYearToolTip.SetToolTip(label7, resources.GetString("label7.ToolTip"));
            // 
            // _randomSeedPanel
            // 
            resources.ApplyResources(_randomSeedPanel, "_randomSeedPanel");
            _randomSeedPanel.Controls.Add(_randomSeedNumericUpDown);
            _randomSeedPanel.Controls.Add(randomSeedLabel);
            errorProvider1.SetError(_randomSeedPanel, resources.GetString("_randomSeedPanel.Error"));
            errorProvider1.SetIconAlignment(_randomSeedPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_randomSeedPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_randomSeedPanel, ((int)(resources.GetObject("_randomSeedPanel.IconPadding"))));
            _randomSeedPanel.Name = "_randomSeedPanel";
            referenceYearToolTip.SetToolTip(_randomSeedPanel, resources.GetString("_randomSeedPanel.ToolTip"));
            // 
            // _randomSeedNumericUpDown
            // 
            resources.ApplyResources(_randomSeedNumericUpDown, "_randomSeedNumericUpDown");
            errorProvider1.SetError(_randomSeedNumericUpDown, resources.GetString("_randomSeedNumericUpDown.Error"));
            errorProvider1.SetIconAlignment(_randomSeedNumericUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_randomSeedNumericUpDown.IconAlignment"))));
            errorProvider1.SetIconPadding(_randomSeedNumericUpDown, ((int)(resources.GetObject("_randomSeedNumericUpDown.IconPadding"))));
            _randomSeedNumericUpDown.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            _randomSeedNumericUpDown.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
            _randomSeedNumericUpDown.Name = "_randomSeedNumericUpDown";
            referenceYearToolTip.SetToolTip(_randomSeedNumericUpDown, resources.GetString("_randomSeedNumericUpDown.ToolTip"));
            // 
            // randomSeedLabel
            // 
            resources.ApplyResources(randomSeedLabel, "randomSeedLabel");
            errorProvider1.SetError(randomSeedLabel, resources.GetString("randomSeedLabel.Error"));
            errorProvider1.SetIconAlignment(randomSeedLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("randomSeedLabel.IconAlignment"))));
            errorProvider1.SetIconPadding(randomSeedLabel, ((int)(resources.GetObject("randomSeedLabel.IconPadding"))));
            randomSeedLabel.Name = "randomSeedLabel";
            referenceYearToolTip.SetToolTip(randomSeedLabel, resources.GetString("randomSeedLabel.ToolTip"));
            // 
            // _monteCarloPanel
            // 
            resources.ApplyResources(_monteCarloPanel, "_monteCarloPanel");
            _monteCarloPanel.Controls.Add(_monteCarloSimulationsNumericUpDown);
            _monteCarloPanel.Controls.Add(label8);
            errorProvider1.SetError(_monteCarloPanel, resources.GetString("_monteCarloPanel.Error"));
            errorProvider1.SetIconAlignment(_monteCarloPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_monteCarloPanel.IconAlignment"))));
            errorProvider1.SetIconPadding(_monteCarloPanel, ((int)(resources.GetObject("_monteCarloPanel.IconPadding"))));
            _monteCarloPanel.Name = "_monteCarloPanel";
            referenceYearToolTip.SetToolTip(_monteCarloPanel, resources.GetString("_monteCarloPanel.ToolTip"));
            // 
            // _monteCarloSimulationsNumericUpDown
            // 
            resources.ApplyResources(_monteCarloSimulationsNumericUpDown, "_monteCarloSimulationsNumericUpDown");
            errorProvider1.SetError(_monteCarloSimulationsNumericUpDown, resources.GetString("_monteCarloSimulationsNumericUpDown.Error"));
            errorProvider1.SetIconAlignment(_monteCarloSimulationsNumericUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_monteCarloSimulationsNumericUpDown.IconAlignment"))));
            errorProvider1.SetIconPadding(_monteCarloSimulationsNumericUpDown, ((int)(resources.GetObject("_monteCarloSimulationsNumericUpDown.IconPadding"))));
            _monteCarloSimulationsNumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            _monteCarloSimulationsNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            _monteCarloSimulationsNumericUpDown.Name = "_monteCarloSimulationsNumericUpDown";
            referenceYearToolTip.SetToolTip(_monteCarloSimulationsNumericUpDown, resources.GetString("_monteCarloSimulationsNumericUpDown.ToolTip"));
            _monteCarloSimulationsNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            errorProvider1.SetError(label8, resources.GetString("label8.Error"));
            errorProvider1.SetIconAlignment(label8, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label8.IconAlignment"))));
            errorProvider1.SetIconPadding(label8, ((int)(resources.GetObject("label8.IconPadding"))));
            label8.Name = "label8";
            referenceYearToolTip.SetToolTip(label8, resources.GetString("label8.ToolTip"));
            // 
            // selectResultTypesControl1
            // 
            resources.ApplyResources(selectResultTypesControl1, "selectResultTypesControl1");
            errorProvider1.SetError(selectResultTypesControl1, resources.GetString("selectResultTypesControl1.Error"));
            errorProvider1.SetIconAlignment(selectResultTypesControl1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("selectResultTypesControl1.IconAlignment"))));
            errorProvider1.SetIconPadding(selectResultTypesControl1, ((int)(resources.GetObject("selectResultTypesControl1.IconPadding"))));
            selectResultTypesControl1.Name = "selectResultTypesControl1";
            selectResultTypesControl1.StoreIdentifier = null;
            selectResultTypesControl1.TabStop = false;
            referenceYearToolTip.SetToolTip(selectResultTypesControl1, resources.GetString("selectResultTypesControl1.ToolTip"));
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            resources.ApplyResources(errorProvider1, "errorProvider1");
            // 
            // SelectResultTypesDialog
            // 
            this.AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(mainPanel);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectResultTypesDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            referenceYearToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            _okPanel.ResumeLayout(false);
            _okPanel.PerformLayout();
            _logPanel.ResumeLayout(false);
            _logPanel.PerformLayout();
            _logDestinationPanel.ResumeLayout(false);
            _logDestinationPanel.PerformLayout();
            _simulationDescriptionPanel.ResumeLayout(false);
            _simulationDescriptionPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(maxPeriodsNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(_numPrograms)).EndInit();
            _periodMidthPanel.ResumeLayout(false);
            _periodMidthPanel.PerformLayout();
            _simulationYearPanel.ResumeLayout(false);
            _simulationYearPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_referenceYearNumericUpDown)).EndInit();
            _optimizationPanel.ResumeLayout(false);
            _optimizationPanel.PerformLayout();
            _additionalPeriodsPanel.ResumeLayout(false);
            _additionalPeriodsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_additionalPeriods)).EndInit();
            _discountRatePanel.ResumeLayout(false);
            _discountRatePanel.PerformLayout();
            mainPanel.ResumeLayout(false);
            _assignmentRandomSeedPanel.ResumeLayout(false);
            _assignmentRandomSeedPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_assignmentRandomSeedNumericUpDown)).EndInit();
            _randomSeedPanel.ResumeLayout(false);
            _randomSeedPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_randomSeedNumericUpDown)).EndInit();
            _monteCarloPanel.ResumeLayout(false);
            _monteCarloPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(_monteCarloSimulationsNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
