/*
 * Builds a resizable dialog in which the user picks result types and run settings before a forest
 * simulation. Callers construct it, reveal the option panels they need through the Show methods,
 * load the start-year and optimization lists, preset values through the properties, show it
 * modally and then read the properties back. Each optional panel's visibility is recorded in
 * _visibility. setPanelVisible uses that map to keep _panelHeight, the minimum size and the form
 * height in step, and the resize handler gives the result-type control whatever height remains.
 * Getters such as LogToFile and StartYearSimulation return false, empty or null while their panel
 * is hidden, and OK only closes the dialog after isValid accepts the inputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.Controllers;
using Teldevex.Heureka.DomainLayer.ResultHandling.UI;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using System.Drawing;
using System.Globalization;
using Teldevex.Heureka.DomainLayer.Properties;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
	public class SelectResultTypesDialog : HeurekaForm
	{
		/// <summary>
		/// Controls the visibility and default contents of the dialog.
		/// </summary>
		public Dictionary<Control, bool> _visibility;

		/// <summary>
		/// Sum of the heights of every panel whose _visibility entry is true, plus the OK panel.
		/// setPanelVisible recomputes it and Dialog_Resize subtracts it. It stays zero until the
		/// first setPanelVisible call in the constructor.
		/// </summary>
		private int _panelHeight;
		/// <summary>
		/// Caption height plus one border height, fixed at construction. Dialog_Resize subtracts it
		/// so the result-type control is sized against the space below the title bar.
		/// </summary>
		private readonly int _titlebarHeight;
		private int _assignmentRandomSeed;
		private string _settingsKey;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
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
		/// Takes an optional key that is handed to the result-type control as its StoreIdentifier
		/// before anything else touches that control.
		/// </summary>
		public SelectResultTypesDialog(string settingsKey = "") : base()
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
			// Set before any selection can be saved, since okButton_Click later calls
			// SaveLastSelection on this same control.
			selectResultTypesControl1.StoreIdentifier = settingsKey;			

            // Every panel starts as true, so each Show call with false below sees a change and
            // shrinks the form by that panel's height. The map must be filled before those calls,
            // because setPanelVisible indexes it for all ten panels and a missing key throws
            // KeyNotFoundException.
            _visibility = new Dictionary<Control, bool>();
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

            _titlebarHeight = SystemInformation.CaptionHeight + SystemInformation.BorderSize.Height;

			// Hides every optional panel so that the caller re-shows only the ones its run needs.
			// Afterwards _panelHeight holds just the OK panel's height, and the minimum height is
			// 278 plus that.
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

			// Default for an empty start year. _startYearComboBox_SelectedIndexChanged overwrites
			// it when a real start-year simulation is chosen, and the value must lie within the
			// designer range of 1975 to 2100.
			_referenceYearNumericUpDown.Value = DateTime.Now.Year;

            // The keystroke filters limit the discount rate to decimal input and the additional
            // periods to integers. The Leave handler reruns checkDiscountRate, so the error icon
            // updates as soon as focus leaves the box.
            _discountRateTextBox.KeyPress += InputHelper.KeyPress_ensureDecimal;
            _discountRateTextBox.Leave += discountRate_Leave;
            _additionalPeriods.KeyPress += InputHelper.KeyPress_ensureInteger;

			// Subscribed only now, so the height changes made by the hide calls above do not
			// resize the result-type control with half-set values.
			Resize += Dialog_Resize;

			this._simulationNameTextBox.Select();	
		}

		/// <summary>
		/// Gives the result-type control the vertical space that the visible panels and the title
		/// bar leave, minus a further 7. Example: Height 700, _panelHeight 200 and _titlebarHeight
		/// 25 give 700 - 200 - 25 - 7 = 468.
		/// </summary>
		void Dialog_Resize(object sender, EventArgs e)
		{
			selectResultTypesControl1.Height = Height - _panelHeight - _titlebarHeight - 7;
		}

		/// <summary>
		/// Shows or hides one optional panel and keeps the stored flag, _panelHeight, the minimum
		/// size and the form height consistent. The panel must be a key of _visibility. The sum
		/// always includes the OK panel, which this method never hides.
		/// </summary>
		private void setPanelVisible(Panel p, bool visible)
		{

			// The old state is read before the overwrite, because the height adjustment at the end
			// depends on whether the state changed.
			bool wasVisible = _visibility[p];
			p.Visible = visible;
			_visibility[p] = visible;

			// determine how much to increase or decrease the form size
			_panelHeight =
				(_visibility[_optimizationPanel] ? _optimizationPanel.Height : 0) +
				(_visibility[_simulationYearPanel] ? _simulationYearPanel.Height : 0) +
				(_visibility[_periodMidthPanel] ? _periodMidthPanel.Height : 0) +
				(_visibility[_logPanel] ? _logPanel.Height : 0) +
				(_visibility[_simulationDescriptionPanel] ? _simulationDescriptionPanel.Height : 0) +
				(_visibility[_discountRatePanel] ? _discountRatePanel.Height : 0) +
				(_visibility[_additionalPeriodsPanel] ? _additionalPeriodsPanel.Height : 0) +
				(_visibility[_randomSeedPanel] ? _randomSeedPanel.Height : 0) +
				(_visibility[_assignmentRandomSeedPanel] ? _assignmentRandomSeedPanel.Height : 0) +
				(_visibility[_monteCarloPanel] ? _monteCarloPanel.Height : 0) +
				_okPanel.Height;

			// Tracks the visible panels: with _panelHeight 150 the minimum height becomes 278 +
			// 150 = 428, so the user cannot drag the form smaller than that.
			Size minSize = MinimumSize;
			minSize.Height = 278 + _panelHeight;
			MinimumSize = minSize;

			// The form grows or shrinks by exactly one panel height, and only when the panel's
			// visibility really changes, so calling this twice with the same value moves the
			// height once.
			if (visible != wasVisible)
			{
				if (visible)
					Height += p.Height;
				else
					Height -= p.Height;
			}
		}

		/// <summary>
		/// Shows or hides one control and trims its parent to end just below or just above it, so
		/// any sibling lower in the parent is cut off. Example: Y 40, Height 20 and a parent bottom
		/// margin of 3 give a parent height of 63 when shown and 39 when hidden. The parent's new
		/// height is not added to _panelHeight, which only setPanelVisible recomputes.
		/// </summary>
		private void setControlVisible(Control c, bool visible)
		{
			c.Visible = visible;
			Control parent = c.Parent;
			if (visible)
				parent.Height = c.Location.Y + c.Height + parent.Margin.Bottom;
			else
				parent.Height = c.Location.Y - 1;
		}

		#region PublicProperties

        /// <summary>
        /// The ResultControl contained in the dialog.
        /// </summary>
		public ResultControl ResultControl
		{
			get
			{
				// The embedded control's tree, which okButton_Click and the optimization handler
				// drive directly.
				return this.selectResultTypesControl1.ResultControl;
			}
		}

        /// <summary>
        /// The title of the dialog.
        /// </summary>
		public string Title
		{
			set
			{
				this.Text = value;
			}
		}

        /// <summary>
        /// Indicates if the engine should produce extra information when running the scenario.
        /// </summary>
		public bool VerboseOutput
		{
			get
			{
				return this.verboseOutputCheckBox.Checked;
			}
		}

        /// <summary>
        /// The optional name assigned to this simulation.
        /// </summary>
        public string SimulationName
        {
			get
			{
                // Trimmed, so input that is only whitespace yields an empty name.
                return this._simulationNameTextBox.Text.Trim();
			}
        }

        /// <summary>
        /// The maximum number of periods to run in simulation.
        /// </summary>
        public int MaxPeriods
        {
			get
			{
                // Cast from the box's decimal. The designer minimum is 2, and assigning a value
                // outside the box's Minimum and Maximum throws ArgumentOutOfRangeException.
                return (int)this.maxPeriodsNumericUpDown.Value;
			}
			set
			{
				this.maxPeriodsNumericUpDown.Value = value;
			}
        }

		public bool PeriodMidth
		{
			get
			{
				// Returns false whenever the period-midth panel is hidden, whatever the check box
				// says. The box starts checked, and the setter changes only the box.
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
				// Gated by the same period-midth panel, because both check boxes sit in it.
				return _visibility[_periodMidthPanel] && useTreatmentProposalCheckBox.Checked;
			}
			set
			{
				useTreatmentProposalCheckBox.Checked = value;
			}
		}

        /// <summary>
        /// When <see cref="LogToFile"/> is <c>true</c>, indicates the periods that should be logged.
        /// </summary>
        /// <remarks>
        /// This property is a list of zero-based period indices. It is converted to a string
        /// containing periods to log in one-based format by <see cref="Teldevex.Heureka.DomainLayer.ResultHandling.Controllers.SimulationController"/>.
        /// </remarks>
        public IList<int> LogPeriods
        {
            get
            {
                // With logging off, the result is an empty list rather than null.
                if (this.LogToFile)
                {
                    List<int> periods = selectPeriodsControl1.SelectedPeriods;
                    // No explicit selection means every period: with MaxPeriods 5 the result is 0,
                    // 1, 2, 3, 4.
                    if (periods.Count == 0)
                    {
						List<int> defaultPeriods = new List<int>(this.MaxPeriods);
						for (int i = 0; i < MaxPeriods; i++)
							defaultPeriods.Add(i);
						return defaultPeriods;
                    }
                    return periods;
                }
                return new List<int>();
            }
            set
            {
                // Stores a new list, so later changes to the caller's list do not reach the
                // control. Null becomes an empty selection.
                selectPeriodsControl1.SelectedPeriods = value == null ? new List<int>() : new List<int>(value);
            }
        }

        /// <summary>
        /// When <see cref="LogToFile"/> is <c>true</c>, indicates the species that should be logged.
        /// </summary>
        public ISet<SpeciesGroupCode> LogSpecies
        {
            get
            {
                if (this.LogToFile)
                {
                    return selectPeriodsControl1.SelectedSpeciesGroups;
                }
                return new HashSet<SpeciesGroupCode>();
            }
            set
            {
                // Null or an empty set selects all species groups except the unknown one, as
                // listed by SpeciesCollectionBase<double>.KeysWithoutUnknown.
                if (value == null || value.Count == 0)
                {
                    selectPeriodsControl1.SelectedSpeciesGroups = new HashSet<SpeciesGroupCode>(
                        SpeciesCollectionBase<double>.KeysWithoutUnknown);
                }
                else
                {
                    selectPeriodsControl1.SelectedSpeciesGroups = value;
                }
            }
        }

        /// <summary>
        /// Determines if detailed info about the simulation should be logged.
        /// </summary>
        /// <remarks>
        /// In heureka 2.x this corresponds to writing '.list' files incrementally.
        /// By default, this is <c>false</c>.
        /// </remarks>
        public bool LogToFile
        {
			get
			{
                // Both the panel and the check box must be on. LogPeriods, LogSpecies,
                // LogFileDestination, isValid and okButton_Click all key off this value.
                return  _visibility[_logPanel] && this._logToFileCheckBox.Checked;
			}
			set
			{
                this._logToFileCheckBox.Checked = value;
			}
        }

        /// <summary>
        /// The destination directory for log files.
        /// </summary>
        /// <remarks>
        /// If the simulation writes files (<see cref="LogToFile"/> is <c>true</c>),
        /// they are written to this directory.
        /// By default, files are written to the path configured in the app settings.
        /// </remarks>
        public string LogFileDestination
        {
            get
            {
                // Empty while logging is off, so browse_Click then opens the folder dialog without
                // a start path.
                if (this.LogToFile)
                {
                    return this._destinationTextBox.Text;
                }
                return string.Empty;
            }
            set
            {
                this._destinationTextBox.Text = value;
            }
        }

        /// <summary>
        /// The reference year for the simulation, i.e. the year of construction
        /// of the forest data to simulate.
        /// This must match the data in the start year simulation loaded from somewhere.
        /// </summary>
        public int ReferenceYear
        {
			get
			{
                // Whole years from the numeric box, within its 1975 to 2100 range.
                return (int)this._referenceYearNumericUpDown.Value;
			}
        }

        /// <summary>
        /// Use this method to load available simulations creating the input for the simulation to perform.
        /// Each <see cref="IStartYearSimulation"/> in the collection represents a set of data to use as start
        /// year when running the simulation.
        /// </summary>
        /// <param name="simulations"></param>
        public void LoadStartYearSimulations(List<IStartYearSimulation> simulations)
        {
            // The new items replace the old ones rather than merging with them.
            _startYearComboBox.Items.Clear();
            _startYearComboBox.Items.AddRange(simulations.ToArray());
            // The end user has to select something, so select the first item (if there is one)
            if (_startYearComboBox.Items.Count > 0)
            {
                // Selecting index 0 raises SelectedIndexChanged, which fills the description and
                // the reference year from that simulation.
                _startYearComboBox.SelectedIndex = 0;
            }
         }

        /// <summary>
        /// The simulation from which to import data when starting a simulation.
        /// </summary>
        public IStartYearSimulation StartYearSimulation
		{
			get
			{
                // Null when the panel is hidden or nothing is selected, so callers must handle
                // null.
                if (_visibility[_simulationYearPanel] && _startYearComboBox.SelectedIndex > -1)
                {
                    return (IStartYearSimulation)_startYearComboBox.Items[_startYearComboBox.SelectedIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// The discount rate for valuation.
        /// A discount rate of 1% should be entered as <c>0.01</c>.
        /// </summary>
        public double DiscountRate
        {
			get
			{
                // The text holds a percentage. Parsing uses NumberStyles.Any with the current
                // culture and throws FormatException on text that is not a number. Example: "2.5"
                // in a culture with a decimal point gives 0.025.
                double t = Double.Parse(_discountRateTextBox.Text, NumberStyles.Any);
				return t * 0.01;
			}
			set
			{
                // Inverse of the getter: 0.03 is shown as 3.
                _discountRateTextBox.Text = (100.0 * value).ToString();
			}
        }

        /// <summary>
        /// The number of extra periods after the main periods to simulate when
        /// performing initial optimization.
        /// </summary>
        public int AdditionalPeriods
        {
            get
            {
                // Parses the text directly and throws FormatException on empty or non-integer
                // text. The KeyPress filter only restricts typed characters.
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
				// The designer range is 1 to 10000, with a default of 20.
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
				// Assigning a seed also reveals its panel, so callers need not call ShowRandomSeed
				// first.
				ShowRandomSeed(true);
				_randomSeedNumericUpDown.Value = value;
            }
        }

        /// <summary>
        /// Selected assignment random seed.
        /// </summary>
        public int AssignmentRandomSeed
        {
			get
            {
				return (int)_assignmentRandomSeedNumericUpDown.Value;
            }
			set
            {
				// Like RandomSeed, assigning a value reveals the panel before the value is stored.
				ShowAssignmentRandomSeedPanel(true);
				_assignmentRandomSeedNumericUpDown.Value = value;
            }
        }

        /// <summary>
        /// Number of Monte Carlo simulations, at least one.
        /// </summary>
		public int MonteCarloSimulations 
		{
			get
            {
				return (int) _monteCarloSimulationsNumericUpDown.Value;
            }
			set
            {
				// Values below 1 are raised to 1, so 0 or -3 become 1. The designer maximum of
				// 10000 still applies.
				_monteCarloSimulationsNumericUpDown.Value = Math.Max(1, value);
            }
        }
		
        #endregion

        #region PublicMethods

        /// <summary>
        /// Decides if verbose output checkbox is visible or not.
        /// </summary>
        /// <param name="show">Visible if true</param>
        public void ShowVerboseOutputOption(bool show) {
            // A plain toggle: the check box lives in the OK panel, whose height is always counted,
            // so no height bookkeeping is needed.
            verboseOutputCheckBox.Visible = show;
        }

        /// <summary>
        /// Decides if simulation name textbox is visible or not.
        /// </summary>
        /// <param name="show">Visible if true</param>
        public void ShowSimulationNameOption(bool show) {
            setPanelVisible(_simulationDescriptionPanel, show);
        }

        /// <summary>
        /// Decides if discount rate textbox is visible or not.
        /// </summary>
        /// <param name="show">Visible if true</param>
        public void ShowDiscountRateOption(bool show) {
            setPanelVisible(_discountRatePanel, show);
        }

        /// <summary>
        /// Decides if optimization panel is visible or not.
        /// </summary>
        /// <param name="show">Visible if true</param>
        public void ShowOptimizationSimulationOption(bool show) {
            setPanelVisible(_optimizationPanel, show);
        }


        /// <summary>
        /// Decides if line with maximum number of periods is visible or not.
        /// </summary>
        /// <param name="show">Visible if true</param>
        public void ShowMaxPeriodOption(bool show) {
            // Toggles the two controls directly and leaves the description panel's height
            // unchanged.
            maxPeriodsLabel.Visible = show;
            maxPeriodsNumericUpDown.Visible = show;
        }

        /// <summary>
        /// Decides if simulation year panel is visible or not.
        /// </summary>
        /// <param name="show">Visible if true</param>
        public void ShowStartYearOption(bool show) {
            setPanelVisible(_simulationYearPanel, show);
        }

        public void ShowPeriodMidthOptions(bool show)
        {
			setPanelVisible(_periodMidthPanel, show);
        }

        /// <summary>
        /// Decides if Log panel is visible or not.
        /// </summary>
        /// <param name="show">Visible if true</param>
        /// <param name="showSpeciesButton">
        /// Show button for selecting the species to log data for.
        /// Not all simulations support this option.
        /// </param>
        public void ShowLogOptions(bool show, bool showSpeciesButton)
        {
            setPanelVisible(_logPanel, show);
            // Species selection is set even when the panel is being hidden.
            this.selectPeriodsControl1.AllowSpeciesSelection = showSpeciesButton;
        }

        /// <summary>
        /// Decides if additional periods label and textbox are visible or not.
        /// </summary>
        /// <param name="show">Visible if true</param>
        public void ShowAdditionalPeriodsOption(bool show) {
            setPanelVisible(_additionalPeriodsPanel, show);
        }


        /// <summary>
        /// Decides if the max programs option line is visible or not.
        /// </summary>
        /// <param name="show">Visible if true</param>
        public void ShowMaxPrograms(bool show) {
            // Goes through setControlVisible, which resizes the simulation description panel
            // around the control instead of using _visibility.
            this.setControlVisible(this._numPrograms, show);
        }

        /// <summary>
        /// Decides if random seed controls is visible or not.
        /// </summary>
        /// <param name="show">Visible if true</param>
        public void ShowRandomSeed(bool show) {
            // The random seed and Monte Carlo panels use setPanelVisible, so their _visibility
            // entries follow their visibility and hidden panels do not count toward the panel height.
            setPanelVisible(_randomSeedPanel, show);             
            // The tooltip is reassigned on every call, whether the panel is being shown or hidden.
            referenceYearToolTip.SetToolTip(_randomSeedNumericUpDown, Resources.SelectResultTypesDialog_Random_seed_Tooltip);
		}

        /// <summary>
        /// Decides if random seed monte carlo controls is visible or not.
        /// </summary>
        /// <param name="show">Visible if true</param>
        public void ShowMonteCarloSimulations(bool show) {
            setPanelVisible(_monteCarloPanel, show);  
		}
		
        /// <summary>
        /// Show/hide assignment random seed panel.
        /// </summary>
        /// <param name="show">Visible if true</param>
        public void ShowAssignmentRandomSeedPanel(bool show)
        {
			setPanelVisible(_assignmentRandomSeedPanel, show);
			referenceYearToolTip.SetToolTip(_assignmentRandomSeedNumericUpDown, Resources.SelectResultTypesDialog_Assignment_Random_seed_Tooltip);
        }

        public void LoadSimulationsCombo(ICollection<SimulationTypesContainer> simulations, string labelText)
        {
            // Drops entries whose name starts with "Based on" and lists the newest first.
            var simulationTypesContainers = simulations.Where(s => !s.Name.StartsWith("Based on")).OrderByDescending(s => s.Date).ToList();
			// isValid later splits this label text to build its warning, so the text must contain
			// at least two words.
			_optimizationLabel.Text = labelText;
			// Binding replaces the items and can raise SelectedIndexChanged, which applies the
			// first simulation's settings to the tree, discount rate and seed.
			this._optimizationComboBox.DataSource = simulationTypesContainers;
			this._optimizationComboBox.DisplayMember = "Name";
			this._optimizationComboBox.ValueMember = "Guid";
		}

        public SimulationTypesContainer SelectedSimulation
        {
			get
			{
				// Null when no item is selected, for example when the bound list is empty.
				if (this._optimizationComboBox.SelectedIndex < 0)
                {
					return null;
                }
				return _optimizationComboBox.SelectedItem as SimulationTypesContainer;
			}
        }

		#endregion

		#region PrivateMethods

		/// <summary>
        /// Checks if settings are valid for ok click.
        /// </summary>
        /// <returns>True if all is valid</returns>
        bool isValid() {

            double discountRate;

            // Check if log period string is ok
            if (this.LogToFile) {
                // Both log checks run before the message box appears. When both fail, only the
                // period message is shown, though the path box still gets its error icon.
                string message = "";
                bool foundError = false;

                // Check if destination directory exists
                if (!Directory.Exists(this.LogFileDestination)) {
                    this.errorProvider1.SetError(this._destinationTextBox, "Invalid path");
                    message = "Invalid directory for log file";
                    foundError = true;
                } else {
                    this.errorProvider1.SetError(this._destinationTextBox, null);
                }

                // Check if logged periods is ok
                try {
                    // Reading SelectedPeriods serves as the format check: any exception from
                    // interpreting the period text becomes a warning.
                    _ = selectPeriodsControl1.SelectedPeriods;
                } catch (Exception) {
                    message = "Invalid content of periods to log. Check format.";
                    foundError = true;
                }

                if (foundError) {
                    MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            // Check if discount rate is valid
            if (_visibility[_discountRatePanel] && this._discountRateTextBox.Visible) {
                // Zero and negative rates are rejected. checkDiscountRate then marks the box with
                // the error icon and selects its text.
                if (!double.TryParse(this._discountRateTextBox.Text, out discountRate) || discountRate <= 0.0)
				{
					MessageBox.Show("Invalid discount rate. Check format and that value > 0.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    checkDiscountRate();
					return false;
				}
            }

            // Check if max program is valid
            if (_visibility[_simulationDescriptionPanel] && this._numPrograms.Visible && !Int32.TryParse(this._numPrograms.Text, out int maxPrograms)) {
                MessageBox.Show("Invalid max programs to generate. Check format.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Check if random seed is valid
            if (_visibility[_randomSeedPanel] && this._randomSeedNumericUpDown.Visible && !Int32.TryParse(this._randomSeedNumericUpDown.Text, out int randomSeed)) {
                MessageBox.Show("Invalid random seed. Check format.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Check if assignment random seed is valid
            if (_visibility[_assignmentRandomSeedPanel] && this._assignmentRandomSeedNumericUpDown.Visible && !Int32.TryParse(this._assignmentRandomSeedNumericUpDown.Text, out int assignmentSeed))
            {
                MessageBox.Show("Invalid random seed for control categories. Check format.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Check is a optimization simulation is selected (if optimization simulation visible)
            if (_visibility[_optimizationPanel] && SelectedSimulation == null) {
                // skapar problem om det följer en mer än 1 version efter "Select"
                string labelText = _optimizationLabel.Text.Split(' ').ToArray()[1].ToLower();
                // Drops the last character of the second word, so a label "Select simulation:"
                // gives "simulation". A label with fewer than two space-separated words, or an
                // empty second word, makes this step throw.
                labelText = labelText.Substring(0, labelText.Length - 1);
				MessageBox.Show(string.Format(Resources.SelectResultTypesDialog_no_simulation_selected, labelText), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Reached only when every check that applies has passed.
            return true;

        }

        private void selectContents(object sender)
		{
			// Only NumericUpDown senders are handled, and any other sender is ignored.
			NumericUpDown n = sender as NumericUpDown;
			if (n != null)
			{
				n.Select(0, n.ToString().Length);
			} 
		}
        #endregion

		#region EventHandlers

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// okButton is the AcceptButton, so Enter pressed in the search box lands here. The
			// search then runs and the dialog stays open.
			if (this.ResultControl.SearchBarFocused)
			{
				this.ResultControl.SearchBoxSearch();
				return;
			}
			
            // On failure isValid has already shown its message and DialogResult stays unset, so
            // the modal dialog remains open.
            if (isValid()) {
                // The selection is saved only after validation passes, so a rejected OK stores
                // nothing.
                this.selectResultTypesControl1.SaveLastSelection();
				if (this.LogToFile)
				{
					// store the selected log location in the app settings
					var logFileSettings = AppSettingsManager.Settings<LogFileSettings>();
					// Written only while logging is on. _logToFileCheckBox_CheckedChanged reads
					// this setting, so the next dialog's default destination follows the last one
					// used.
					logFileSettings.TreeLogDirectory = this.LogFileDestination;
				}

				// Setting DialogResult closes a dialog shown with ShowDialog.
				this.DialogResult = DialogResult.OK;
            }
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// InitializeComponent also gives the button DialogResult.Cancel and makes it the
			// form's CancelButton, so Escape closes the dialog as well.
			this.DialogResult = DialogResult.Cancel;
		}
		private void _numericUpDown_Enter(object sender, EventArgs e)
		{
			// Wired only to the max periods box in InitializeComponent.
			selectContents(sender);
		}


        /// <summary>
        /// Changes visibility of elements depending on if LogToFile checkbox is checked or not.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Ignored</param>
		private void _logToFileCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // The period selection and the destination can be edited only while the box is
            // checked.
            selectPeriodsControl1.Enabled = _logToFileCheckBox.Checked;
            _logDestinationPanel.Enabled = _logToFileCheckBox.Checked;
			// The default path is filled in only when the box is empty, so a path set by a caller
			// or the user is kept.
			if (String.IsNullOrEmpty(this._destinationTextBox.Text))
			{
				// set the default log file path from the app settings
				this.LogFileDestination = AppSettingsManager.Settings<LogFileSettings>().TreeLogDirectory;
			}
        }

        private void _startYearComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			IStartYearSimulation startYear = _startYearComboBox.SelectedItem as IStartYearSimulation;
			
			// A missing selection or an empty simulation counts as year zero: no description and a
			// reference year the user can edit.
			bool isYearZero = startYear == null || startYear.IsEmptySimulation;
			
			_startYearDescriptionTextBox.Text = isYearZero ? "" : startYear.Description;
			_referenceYearNumericUpDown.Enabled = isYearZero;

            // This fetches the reference year from the database
            if (!isYearZero) {
                // A real start year copies its own reference year into the box and locks it, so
                // the year always matches the loaded data.
                _referenceYearNumericUpDown.Value = startYear.ReferenceYear;
            }

			_referenceYearNumericUpDown.Enabled = isYearZero;
		}

        private void _optimizationComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Only a non-null selection changes anything, so losing the selection leaves the
            // current settings in place.
            SimulationTypesContainer s = _optimizationComboBox.SelectedItem as SimulationTypesContainer;
			if (s != null)
			{
				// Clears the tree before checking the stored properties, so only the chosen
				// simulation's result types stay selected.
				this.ResultControl.UncheckAllNodes();
                this.ResultControl.CheckPropertiesFromDbNameList(s.DbPropertyNames, false);
				selectResultTypesControl1.SetNodesSetup();
				// The decimal rate times 100, formatted with G29 in the current culture: 0.025
				// shows as 2.5, or 2,5 in comma cultures, which matches how the DiscountRate
				// getter parses.
				_discountRateTextBox.Text = (s.Simulation.DiscountRate * 100M).ToString("G29", CultureInfo.CurrentCulture);
				// The seed is copied even when its panel is hidden.
				_randomSeedNumericUpDown.Value = s.Simulation.RandomSeed;
				// Rechecks the new text, so a stale error icon is cleared or a stored rate of zero
				// or less is flagged.
				checkDiscountRate();
			}
        }

		private void browse_Click(object sender, EventArgs e)
		{
			// Browsing starts from the current destination, which is empty while logging is off.
			FolderBrowserDialog f = new FolderBrowserDialog();
			f.SelectedPath = this.LogFileDestination;
			f.RootFolder = Environment.SpecialFolder.MyComputer;
			
			if (f.ShowDialog() == DialogResult.OK)
			{
				this.LogFileDestination = f.SelectedPath;
				Validate();
			}
		}

		void discountRate_Leave(object sender, EventArgs e)
		{
			checkDiscountRate();
		}
		#endregion

        /// <summary>
        /// Flags the discount rate box without blocking input. Empty or whitespace text returns
        /// early and leaves any existing error in place. Unparsable text or a value of zero or
        /// less, such as "-1", gets the error icon and has its text selected, and a positive value
        /// such as "3" clears the error.
        /// </summary>
        private void checkDiscountRate()
        {
            TextBox t = this._discountRateTextBox; 
        	if (t == null || String.IsNullOrWhiteSpace(t.Text))
				return;
			double val;
			if (!double.TryParse(t.Text, out val) || val <= 0.0)
			{
				t.Select(0, t.Text.Length);
				errorProvider1.SetError(t, "Discount rate must be larger than 0");
			}
			else
			{
				errorProvider1.SetError(t, "");
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the container that holds the tooltip and the error provider, both created
			// with it in InitializeComponent.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectResultTypesDialog));
			this._okPanel = new System.Windows.Forms.Panel();
			this.verboseOutputCheckBox = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this._logPanel = new System.Windows.Forms.Panel();
			this._logDestinationPanel = new System.Windows.Forms.Panel();
			this._logDestLabel = new System.Windows.Forms.Label();
			this._browseButton = new System.Windows.Forms.Button();
			this._destinationTextBox = new System.Windows.Forms.TextBox();
			this.selectPeriodsControl1 = new Teldevex.Heureka.DomainLayer.ResultHandling.UI.SelectPeriodsControl();
			this._logToFileCheckBox = new System.Windows.Forms.CheckBox();
			this._simulationDescriptionPanel = new System.Windows.Forms.Panel();
			this.maxPeriodsNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.maxPeriodsLabel = new System.Windows.Forms.Label();
			this._simulationNameTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this._numPrograms = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this._discountRateTextBox = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this._periodMidthPanel = new System.Windows.Forms.Panel();
			this.useTreatmentProposalCheckBox = new System.Windows.Forms.CheckBox();
			this.periodMidthCheckBox = new System.Windows.Forms.CheckBox();
			this._simulationYearPanel = new System.Windows.Forms.Panel();
			this._referenceYearNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this._startYearDescriptionTextBox = new System.Windows.Forms.TextBox();
			this._startYearComboBox = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.referenceYearToolTip = new System.Windows.Forms.ToolTip(this.components);
			this._optimizationPanel = new System.Windows.Forms.Panel();
			this._optimizationComboBox = new System.Windows.Forms.ComboBox();
			this._optimizationLabel = new System.Windows.Forms.Label();
			this._additionalPeriodsPanel = new System.Windows.Forms.Panel();
			this._additionalPeriods = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this._discountRatePanel = new System.Windows.Forms.Panel();
			this.mainPanel = new System.Windows.Forms.Panel();
			this._assignmentRandomSeedPanel = new System.Windows.Forms.Panel();
			this._assignmentRandomSeedNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.label7 = new System.Windows.Forms.Label();
			this._randomSeedPanel = new System.Windows.Forms.Panel();
			this._randomSeedNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.randomSeedLabel = new System.Windows.Forms.Label();
			this._monteCarloPanel = new System.Windows.Forms.Panel();
			this._monteCarloSimulationsNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.label8 = new System.Windows.Forms.Label();
			this.selectResultTypesControl1 = new Teldevex.Heureka.DomainLayer.Forest.UI.SelectResultTypesControl();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this._okPanel.SuspendLayout();
			this._logPanel.SuspendLayout();
			this._logDestinationPanel.SuspendLayout();
			this._simulationDescriptionPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.maxPeriodsNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._numPrograms)).BeginInit();
			this._periodMidthPanel.SuspendLayout();
			this._simulationYearPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._referenceYearNumericUpDown)).BeginInit();
			this._optimizationPanel.SuspendLayout();
			this._additionalPeriodsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._additionalPeriods)).BeginInit();
			this._discountRatePanel.SuspendLayout();
			this.mainPanel.SuspendLayout();
			this._assignmentRandomSeedPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._assignmentRandomSeedNumericUpDown)).BeginInit();
			this._randomSeedPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._randomSeedNumericUpDown)).BeginInit();
			this._monteCarloPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._monteCarloSimulationsNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// _okPanel
			// 
			resources.ApplyResources(this._okPanel, "_okPanel");
			this._okPanel.Controls.Add(this.verboseOutputCheckBox);
			this._okPanel.Controls.Add(this.okButton);
			this._okPanel.Controls.Add(this.cancelButton);
			this.errorProvider1.SetError(this._okPanel, resources.GetString("_okPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._okPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_okPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._okPanel, ((int)(resources.GetObject("_okPanel.IconPadding"))));
			this._okPanel.Name = "_okPanel";
			this.referenceYearToolTip.SetToolTip(this._okPanel, resources.GetString("_okPanel.ToolTip"));
			// 
			// verboseOutputCheckBox
			// 
			resources.ApplyResources(this.verboseOutputCheckBox, "verboseOutputCheckBox");
			this.errorProvider1.SetError(this.verboseOutputCheckBox, resources.GetString("verboseOutputCheckBox.Error"));
			this.errorProvider1.SetIconAlignment(this.verboseOutputCheckBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("verboseOutputCheckBox.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.verboseOutputCheckBox, ((int)(resources.GetObject("verboseOutputCheckBox.IconPadding"))));
			this.verboseOutputCheckBox.Name = "verboseOutputCheckBox";
			this.verboseOutputCheckBox.TabStop = false;
			this.referenceYearToolTip.SetToolTip(this.verboseOutputCheckBox, resources.GetString("verboseOutputCheckBox.ToolTip"));
			this.verboseOutputCheckBox.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.errorProvider1.SetError(this.okButton, resources.GetString("okButton.Error"));
			this.errorProvider1.SetIconAlignment(this.okButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("okButton.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.okButton, ((int)(resources.GetObject("okButton.IconPadding"))));
			this.okButton.Name = "okButton";
			this.referenceYearToolTip.SetToolTip(this.okButton, resources.GetString("okButton.ToolTip"));
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.errorProvider1.SetError(this.cancelButton, resources.GetString("cancelButton.Error"));
			this.errorProvider1.SetIconAlignment(this.cancelButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cancelButton.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.cancelButton, ((int)(resources.GetObject("cancelButton.IconPadding"))));
			this.cancelButton.Name = "cancelButton";
			this.referenceYearToolTip.SetToolTip(this.cancelButton, resources.GetString("cancelButton.ToolTip"));
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// _logPanel
			// 
			resources.ApplyResources(this._logPanel, "_logPanel");
			this._logPanel.Controls.Add(this._logDestinationPanel);
			this._logPanel.Controls.Add(this.selectPeriodsControl1);
			this._logPanel.Controls.Add(this._logToFileCheckBox);
			this.errorProvider1.SetError(this._logPanel, resources.GetString("_logPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._logPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_logPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._logPanel, ((int)(resources.GetObject("_logPanel.IconPadding"))));
			this._logPanel.Name = "_logPanel";
			this.referenceYearToolTip.SetToolTip(this._logPanel, resources.GetString("_logPanel.ToolTip"));
			// 
			// _logDestinationPanel
			// 
			resources.ApplyResources(this._logDestinationPanel, "_logDestinationPanel");
			this._logDestinationPanel.Controls.Add(this._logDestLabel);
			this._logDestinationPanel.Controls.Add(this._browseButton);
			this._logDestinationPanel.Controls.Add(this._destinationTextBox);
			this.errorProvider1.SetError(this._logDestinationPanel, resources.GetString("_logDestinationPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._logDestinationPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_logDestinationPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._logDestinationPanel, ((int)(resources.GetObject("_logDestinationPanel.IconPadding"))));
			this._logDestinationPanel.Name = "_logDestinationPanel";
			this.referenceYearToolTip.SetToolTip(this._logDestinationPanel, resources.GetString("_logDestinationPanel.ToolTip"));
			// 
			// _logDestLabel
			// 
			resources.ApplyResources(this._logDestLabel, "_logDestLabel");
			this.errorProvider1.SetError(this._logDestLabel, resources.GetString("_logDestLabel.Error"));
			this.errorProvider1.SetIconAlignment(this._logDestLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_logDestLabel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._logDestLabel, ((int)(resources.GetObject("_logDestLabel.IconPadding"))));
			this._logDestLabel.Name = "_logDestLabel";
			this.referenceYearToolTip.SetToolTip(this._logDestLabel, resources.GetString("_logDestLabel.ToolTip"));
			// 
			// _browseButton
			// 
			resources.ApplyResources(this._browseButton, "_browseButton");
			this.errorProvider1.SetError(this._browseButton, resources.GetString("_browseButton.Error"));
			this.errorProvider1.SetIconAlignment(this._browseButton, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_browseButton.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._browseButton, ((int)(resources.GetObject("_browseButton.IconPadding"))));
			this._browseButton.Image = global::Teldevex.Heureka.DomainLayer.Properties.Resources.browse;
			this._browseButton.Name = "_browseButton";
			this.referenceYearToolTip.SetToolTip(this._browseButton, resources.GetString("_browseButton.ToolTip"));
			this._browseButton.UseVisualStyleBackColor = true;
			this._browseButton.Click += new System.EventHandler(this.browse_Click);
			// 
			// _destinationTextBox
			// 
			resources.ApplyResources(this._destinationTextBox, "_destinationTextBox");
			this.errorProvider1.SetError(this._destinationTextBox, resources.GetString("_destinationTextBox.Error"));
			this.errorProvider1.SetIconAlignment(this._destinationTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_destinationTextBox.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._destinationTextBox, ((int)(resources.GetObject("_destinationTextBox.IconPadding"))));
			this._destinationTextBox.Name = "_destinationTextBox";
			this.referenceYearToolTip.SetToolTip(this._destinationTextBox, resources.GetString("_destinationTextBox.ToolTip"));
			// 
			// selectPeriodsControl1
			// 
			resources.ApplyResources(this.selectPeriodsControl1, "selectPeriodsControl1");
			this.selectPeriodsControl1.AllowSpeciesSelection = false;
			this.errorProvider1.SetError(this.selectPeriodsControl1, resources.GetString("selectPeriodsControl1.Error"));
			this.errorProvider1.SetIconAlignment(this.selectPeriodsControl1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("selectPeriodsControl1.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.selectPeriodsControl1, ((int)(resources.GetObject("selectPeriodsControl1.IconPadding"))));
			this.selectPeriodsControl1.MaxPeriods = 0;
			this.selectPeriodsControl1.Name = "selectPeriodsControl1";
			this.selectPeriodsControl1.SelectedPeriods = ((System.Collections.Generic.List<int>)(resources.GetObject("selectPeriodsControl1.SelectedPeriods")));
			this.selectPeriodsControl1.SelectedPeriodsString = "";
			this.selectPeriodsControl1.SelectedSpeciesGroups = null;
			this.selectPeriodsControl1.TabStop = false;
			this.referenceYearToolTip.SetToolTip(this.selectPeriodsControl1, resources.GetString("selectPeriodsControl1.ToolTip"));
			// 
			// _logToFileCheckBox
			// 
			resources.ApplyResources(this._logToFileCheckBox, "_logToFileCheckBox");
			this.errorProvider1.SetError(this._logToFileCheckBox, resources.GetString("_logToFileCheckBox.Error"));
			this.errorProvider1.SetIconAlignment(this._logToFileCheckBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_logToFileCheckBox.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._logToFileCheckBox, ((int)(resources.GetObject("_logToFileCheckBox.IconPadding"))));
			this._logToFileCheckBox.Name = "_logToFileCheckBox";
			this._logToFileCheckBox.TabStop = false;
			this.referenceYearToolTip.SetToolTip(this._logToFileCheckBox, resources.GetString("_logToFileCheckBox.ToolTip"));
			this._logToFileCheckBox.UseVisualStyleBackColor = true;
			this._logToFileCheckBox.CheckedChanged += new System.EventHandler(this._logToFileCheckBox_CheckedChanged);
			// 
			// _simulationDescriptionPanel
			// 
			resources.ApplyResources(this._simulationDescriptionPanel, "_simulationDescriptionPanel");
			this._simulationDescriptionPanel.Controls.Add(this.maxPeriodsNumericUpDown);
			this._simulationDescriptionPanel.Controls.Add(this.maxPeriodsLabel);
			this._simulationDescriptionPanel.Controls.Add(this._simulationNameTextBox);
			this._simulationDescriptionPanel.Controls.Add(this.label1);
			this._simulationDescriptionPanel.Controls.Add(this._numPrograms);
			this._simulationDescriptionPanel.Controls.Add(this.label4);
			this.errorProvider1.SetError(this._simulationDescriptionPanel, resources.GetString("_simulationDescriptionPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._simulationDescriptionPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_simulationDescriptionPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._simulationDescriptionPanel, ((int)(resources.GetObject("_simulationDescriptionPanel.IconPadding"))));
			this._simulationDescriptionPanel.Name = "_simulationDescriptionPanel";
			this.referenceYearToolTip.SetToolTip(this._simulationDescriptionPanel, resources.GetString("_simulationDescriptionPanel.ToolTip"));
			// 
			// maxPeriodsNumericUpDown
			// 
			resources.ApplyResources(this.maxPeriodsNumericUpDown, "maxPeriodsNumericUpDown");
			this.errorProvider1.SetError(this.maxPeriodsNumericUpDown, resources.GetString("maxPeriodsNumericUpDown.Error"));
			this.errorProvider1.SetIconAlignment(this.maxPeriodsNumericUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("maxPeriodsNumericUpDown.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.maxPeriodsNumericUpDown, ((int)(resources.GetObject("maxPeriodsNumericUpDown.IconPadding"))));
			this.maxPeriodsNumericUpDown.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.maxPeriodsNumericUpDown.Name = "maxPeriodsNumericUpDown";
			this.referenceYearToolTip.SetToolTip(this.maxPeriodsNumericUpDown, resources.GetString("maxPeriodsNumericUpDown.ToolTip"));
			this.maxPeriodsNumericUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.maxPeriodsNumericUpDown.Enter += new System.EventHandler(this._numericUpDown_Enter);
			// 
			// maxPeriodsLabel
			// 
			resources.ApplyResources(this.maxPeriodsLabel, "maxPeriodsLabel");
			this.errorProvider1.SetError(this.maxPeriodsLabel, resources.GetString("maxPeriodsLabel.Error"));
			this.errorProvider1.SetIconAlignment(this.maxPeriodsLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("maxPeriodsLabel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.maxPeriodsLabel, ((int)(resources.GetObject("maxPeriodsLabel.IconPadding"))));
			this.maxPeriodsLabel.Name = "maxPeriodsLabel";
			this.referenceYearToolTip.SetToolTip(this.maxPeriodsLabel, resources.GetString("maxPeriodsLabel.ToolTip"));
			// 
			// _simulationNameTextBox
			// 
			resources.ApplyResources(this._simulationNameTextBox, "_simulationNameTextBox");
			this.errorProvider1.SetError(this._simulationNameTextBox, resources.GetString("_simulationNameTextBox.Error"));
			this.errorProvider1.SetIconAlignment(this._simulationNameTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_simulationNameTextBox.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._simulationNameTextBox, ((int)(resources.GetObject("_simulationNameTextBox.IconPadding"))));
			this._simulationNameTextBox.Name = "_simulationNameTextBox";
			this.referenceYearToolTip.SetToolTip(this._simulationNameTextBox, resources.GetString("_simulationNameTextBox.ToolTip"));
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.errorProvider1.SetError(this.label1, resources.GetString("label1.Error"));
			this.errorProvider1.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding"))));
			this.label1.Name = "label1";
			this.referenceYearToolTip.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
			// 
			// _numPrograms
			// 
			resources.ApplyResources(this._numPrograms, "_numPrograms");
			this.errorProvider1.SetError(this._numPrograms, resources.GetString("_numPrograms.Error"));
			this.errorProvider1.SetIconAlignment(this._numPrograms, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_numPrograms.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._numPrograms, ((int)(resources.GetObject("_numPrograms.IconPadding"))));
			this._numPrograms.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this._numPrograms.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this._numPrograms.Name = "_numPrograms";
			this.referenceYearToolTip.SetToolTip(this._numPrograms, resources.GetString("_numPrograms.ToolTip"));
			this._numPrograms.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.errorProvider1.SetError(this.label4, resources.GetString("label4.Error"));
			this.errorProvider1.SetIconAlignment(this.label4, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label4.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label4, ((int)(resources.GetObject("label4.IconPadding"))));
			this.label4.Name = "label4";
			this.referenceYearToolTip.SetToolTip(this.label4, resources.GetString("label4.ToolTip"));
			// 
			// _discountRateTextBox
			// 
			resources.ApplyResources(this._discountRateTextBox, "_discountRateTextBox");
			this.errorProvider1.SetError(this._discountRateTextBox, resources.GetString("_discountRateTextBox.Error"));
			this.errorProvider1.SetIconAlignment(this._discountRateTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_discountRateTextBox.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._discountRateTextBox, ((int)(resources.GetObject("_discountRateTextBox.IconPadding"))));
			this._discountRateTextBox.Name = "_discountRateTextBox";
			this.referenceYearToolTip.SetToolTip(this._discountRateTextBox, resources.GetString("_discountRateTextBox.ToolTip"));
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.errorProvider1.SetError(this.label5, resources.GetString("label5.Error"));
			this.errorProvider1.SetIconAlignment(this.label5, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label5.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label5, ((int)(resources.GetObject("label5.IconPadding"))));
			this.label5.Name = "label5";
			this.referenceYearToolTip.SetToolTip(this.label5, resources.GetString("label5.ToolTip"));
			// 
			// _periodMidthPanel
			// 
			resources.ApplyResources(this._periodMidthPanel, "_periodMidthPanel");
			this._periodMidthPanel.Controls.Add(this.useTreatmentProposalCheckBox);
			this._periodMidthPanel.Controls.Add(this.periodMidthCheckBox);
			this.errorProvider1.SetError(this._periodMidthPanel, resources.GetString("_periodMidthPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._periodMidthPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_periodMidthPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._periodMidthPanel, ((int)(resources.GetObject("_periodMidthPanel.IconPadding"))));
			this._periodMidthPanel.Name = "_periodMidthPanel";
			this.referenceYearToolTip.SetToolTip(this._periodMidthPanel, resources.GetString("_periodMidthPanel.ToolTip"));
			// 
			// useTreatmentProposalCheckBox
			// 
			resources.ApplyResources(this.useTreatmentProposalCheckBox, "useTreatmentProposalCheckBox");
			this.useTreatmentProposalCheckBox.Checked = true;
			this.useTreatmentProposalCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.errorProvider1.SetError(this.useTreatmentProposalCheckBox, resources.GetString("useTreatmentProposalCheckBox.Error"));
			this.errorProvider1.SetIconAlignment(this.useTreatmentProposalCheckBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("useTreatmentProposalCheckBox.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.useTreatmentProposalCheckBox, ((int)(resources.GetObject("useTreatmentProposalCheckBox.IconPadding"))));
			this.useTreatmentProposalCheckBox.Name = "useTreatmentProposalCheckBox";
			this.useTreatmentProposalCheckBox.TabStop = false;
			this.referenceYearToolTip.SetToolTip(this.useTreatmentProposalCheckBox, resources.GetString("useTreatmentProposalCheckBox.ToolTip"));
			this.useTreatmentProposalCheckBox.UseVisualStyleBackColor = true;
			// 
			// periodMidthCheckBox
			// 
			resources.ApplyResources(this.periodMidthCheckBox, "periodMidthCheckBox");
			this.periodMidthCheckBox.Checked = true;
			this.periodMidthCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.errorProvider1.SetError(this.periodMidthCheckBox, resources.GetString("periodMidthCheckBox.Error"));
			this.errorProvider1.SetIconAlignment(this.periodMidthCheckBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("periodMidthCheckBox.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.periodMidthCheckBox, ((int)(resources.GetObject("periodMidthCheckBox.IconPadding"))));
			this.periodMidthCheckBox.Name = "periodMidthCheckBox";
			this.periodMidthCheckBox.TabStop = false;
			this.referenceYearToolTip.SetToolTip(this.periodMidthCheckBox, resources.GetString("periodMidthCheckBox.ToolTip"));
			this.periodMidthCheckBox.UseVisualStyleBackColor = true;
			// 
			// _simulationYearPanel
			// 
			resources.ApplyResources(this._simulationYearPanel, "_simulationYearPanel");
			this._simulationYearPanel.Controls.Add(this._referenceYearNumericUpDown);
			this._simulationYearPanel.Controls.Add(this.label3);
			this._simulationYearPanel.Controls.Add(this._startYearDescriptionTextBox);
			this._simulationYearPanel.Controls.Add(this._startYearComboBox);
			this._simulationYearPanel.Controls.Add(this.label2);
			this.errorProvider1.SetError(this._simulationYearPanel, resources.GetString("_simulationYearPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._simulationYearPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_simulationYearPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._simulationYearPanel, ((int)(resources.GetObject("_simulationYearPanel.IconPadding"))));
			this._simulationYearPanel.Name = "_simulationYearPanel";
			this.referenceYearToolTip.SetToolTip(this._simulationYearPanel, resources.GetString("_simulationYearPanel.ToolTip"));
			// 
			// _referenceYearNumericUpDown
			// 
			resources.ApplyResources(this._referenceYearNumericUpDown, "_referenceYearNumericUpDown");
			this.errorProvider1.SetError(this._referenceYearNumericUpDown, resources.GetString("_referenceYearNumericUpDown.Error"));
			this.errorProvider1.SetIconAlignment(this._referenceYearNumericUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_referenceYearNumericUpDown.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._referenceYearNumericUpDown, ((int)(resources.GetObject("_referenceYearNumericUpDown.IconPadding"))));
			this._referenceYearNumericUpDown.Maximum = new decimal(new int[] {
            2100,
            0,
            0,
            0});
			this._referenceYearNumericUpDown.Minimum = new decimal(new int[] {
            1975,
            0,
            0,
            0});
			this._referenceYearNumericUpDown.Name = "_referenceYearNumericUpDown";
			this.referenceYearToolTip.SetToolTip(this._referenceYearNumericUpDown, resources.GetString("_referenceYearNumericUpDown.ToolTip"));
			this._referenceYearNumericUpDown.Value = new decimal(new int[] {
            1975,
            0,
            0,
            0});
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.errorProvider1.SetError(this.label3, resources.GetString("label3.Error"));
			this.errorProvider1.SetIconAlignment(this.label3, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label3.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label3, ((int)(resources.GetObject("label3.IconPadding"))));
			this.label3.Name = "label3";
			this.referenceYearToolTip.SetToolTip(this.label3, resources.GetString("label3.ToolTip"));
			// 
			// _startYearDescriptionTextBox
			// 
			resources.ApplyResources(this._startYearDescriptionTextBox, "_startYearDescriptionTextBox");
			this.errorProvider1.SetError(this._startYearDescriptionTextBox, resources.GetString("_startYearDescriptionTextBox.Error"));
			this.errorProvider1.SetIconAlignment(this._startYearDescriptionTextBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_startYearDescriptionTextBox.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._startYearDescriptionTextBox, ((int)(resources.GetObject("_startYearDescriptionTextBox.IconPadding"))));
			this._startYearDescriptionTextBox.Name = "_startYearDescriptionTextBox";
			this._startYearDescriptionTextBox.ReadOnly = true;
			this._startYearDescriptionTextBox.TabStop = false;
			this.referenceYearToolTip.SetToolTip(this._startYearDescriptionTextBox, resources.GetString("_startYearDescriptionTextBox.ToolTip"));
			// 
			// _startYearComboBox
			// 
			resources.ApplyResources(this._startYearComboBox, "_startYearComboBox");
			this._startYearComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.errorProvider1.SetError(this._startYearComboBox, resources.GetString("_startYearComboBox.Error"));
			this._startYearComboBox.FormattingEnabled = true;
			this.errorProvider1.SetIconAlignment(this._startYearComboBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_startYearComboBox.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._startYearComboBox, ((int)(resources.GetObject("_startYearComboBox.IconPadding"))));
			this._startYearComboBox.Name = "_startYearComboBox";
			this.referenceYearToolTip.SetToolTip(this._startYearComboBox, resources.GetString("_startYearComboBox.ToolTip"));
			this._startYearComboBox.SelectedIndexChanged += new System.EventHandler(this._startYearComboBox_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.errorProvider1.SetError(this.label2, resources.GetString("label2.Error"));
			this.errorProvider1.SetIconAlignment(this.label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label2, ((int)(resources.GetObject("label2.IconPadding"))));
			this.label2.Name = "label2";
			this.referenceYearToolTip.SetToolTip(this.label2, resources.GetString("label2.ToolTip"));
			// 
			// _optimizationPanel
			// 
			resources.ApplyResources(this._optimizationPanel, "_optimizationPanel");
			this._optimizationPanel.Controls.Add(this._optimizationComboBox);
			this._optimizationPanel.Controls.Add(this._optimizationLabel);
			this.errorProvider1.SetError(this._optimizationPanel, resources.GetString("_optimizationPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._optimizationPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_optimizationPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._optimizationPanel, ((int)(resources.GetObject("_optimizationPanel.IconPadding"))));
			this._optimizationPanel.Name = "_optimizationPanel";
			this.referenceYearToolTip.SetToolTip(this._optimizationPanel, resources.GetString("_optimizationPanel.ToolTip"));
			// 
			// _optimizationComboBox
			// 
			resources.ApplyResources(this._optimizationComboBox, "_optimizationComboBox");
			this._optimizationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.errorProvider1.SetError(this._optimizationComboBox, resources.GetString("_optimizationComboBox.Error"));
			this._optimizationComboBox.FormattingEnabled = true;
			this.errorProvider1.SetIconAlignment(this._optimizationComboBox, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_optimizationComboBox.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._optimizationComboBox, ((int)(resources.GetObject("_optimizationComboBox.IconPadding"))));
			this._optimizationComboBox.Name = "_optimizationComboBox";
			this.referenceYearToolTip.SetToolTip(this._optimizationComboBox, resources.GetString("_optimizationComboBox.ToolTip"));
			this._optimizationComboBox.SelectedIndexChanged += new System.EventHandler(this._optimizationComboBox_SelectedIndexChanged);
			// 
			// _optimizationLabel
			// 
			resources.ApplyResources(this._optimizationLabel, "_optimizationLabel");
			this.errorProvider1.SetError(this._optimizationLabel, resources.GetString("_optimizationLabel.Error"));
			this.errorProvider1.SetIconAlignment(this._optimizationLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_optimizationLabel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._optimizationLabel, ((int)(resources.GetObject("_optimizationLabel.IconPadding"))));
			this._optimizationLabel.Name = "_optimizationLabel";
			this.referenceYearToolTip.SetToolTip(this._optimizationLabel, resources.GetString("_optimizationLabel.ToolTip"));
			// 
			// _additionalPeriodsPanel
			// 
			resources.ApplyResources(this._additionalPeriodsPanel, "_additionalPeriodsPanel");
			this._additionalPeriodsPanel.Controls.Add(this._additionalPeriods);
			this._additionalPeriodsPanel.Controls.Add(this.label6);
			this.errorProvider1.SetError(this._additionalPeriodsPanel, resources.GetString("_additionalPeriodsPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._additionalPeriodsPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_additionalPeriodsPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._additionalPeriodsPanel, ((int)(resources.GetObject("_additionalPeriodsPanel.IconPadding"))));
			this._additionalPeriodsPanel.Name = "_additionalPeriodsPanel";
			this.referenceYearToolTip.SetToolTip(this._additionalPeriodsPanel, resources.GetString("_additionalPeriodsPanel.ToolTip"));
			// 
			// _additionalPeriods
			// 
			resources.ApplyResources(this._additionalPeriods, "_additionalPeriods");
			this.errorProvider1.SetError(this._additionalPeriods, resources.GetString("_additionalPeriods.Error"));
			this.errorProvider1.SetIconAlignment(this._additionalPeriods, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_additionalPeriods.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._additionalPeriods, ((int)(resources.GetObject("_additionalPeriods.IconPadding"))));
			this._additionalPeriods.Name = "_additionalPeriods";
			this.referenceYearToolTip.SetToolTip(this._additionalPeriods, resources.GetString("_additionalPeriods.ToolTip"));
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.errorProvider1.SetError(this.label6, resources.GetString("label6.Error"));
			this.errorProvider1.SetIconAlignment(this.label6, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label6.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label6, ((int)(resources.GetObject("label6.IconPadding"))));
			this.label6.Name = "label6";
			this.referenceYearToolTip.SetToolTip(this.label6, resources.GetString("label6.ToolTip"));
			// 
			// _discountRatePanel
			// 
			resources.ApplyResources(this._discountRatePanel, "_discountRatePanel");
			this._discountRatePanel.Controls.Add(this.label5);
			this._discountRatePanel.Controls.Add(this._discountRateTextBox);
			this.errorProvider1.SetError(this._discountRatePanel, resources.GetString("_discountRatePanel.Error"));
			this.errorProvider1.SetIconAlignment(this._discountRatePanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_discountRatePanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._discountRatePanel, ((int)(resources.GetObject("_discountRatePanel.IconPadding"))));
			this._discountRatePanel.Name = "_discountRatePanel";
			this.referenceYearToolTip.SetToolTip(this._discountRatePanel, resources.GetString("_discountRatePanel.ToolTip"));
			// 
			// mainPanel
			// 
			resources.ApplyResources(this.mainPanel, "mainPanel");
			this.mainPanel.Controls.Add(this._logPanel);
			this.mainPanel.Controls.Add(this._additionalPeriodsPanel);
			this.mainPanel.Controls.Add(this._discountRatePanel);
			this.mainPanel.Controls.Add(this._assignmentRandomSeedPanel);
			this.mainPanel.Controls.Add(this._randomSeedPanel);
			this.mainPanel.Controls.Add(this._monteCarloPanel);
			this.mainPanel.Controls.Add(this._simulationDescriptionPanel);
			this.mainPanel.Controls.Add(this._periodMidthPanel);
			this.mainPanel.Controls.Add(this._simulationYearPanel);
			this.mainPanel.Controls.Add(this.selectResultTypesControl1);
			this.mainPanel.Controls.Add(this._optimizationPanel);
			this.mainPanel.Controls.Add(this._okPanel);
			this.errorProvider1.SetError(this.mainPanel, resources.GetString("mainPanel.Error"));
			this.errorProvider1.SetIconAlignment(this.mainPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("mainPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.mainPanel, ((int)(resources.GetObject("mainPanel.IconPadding"))));
			this.mainPanel.Name = "mainPanel";
			this.referenceYearToolTip.SetToolTip(this.mainPanel, resources.GetString("mainPanel.ToolTip"));
			// 
			// _assignmentRandomSeedPanel
			// 
			resources.ApplyResources(this._assignmentRandomSeedPanel, "_assignmentRandomSeedPanel");
			this._assignmentRandomSeedPanel.Controls.Add(this._assignmentRandomSeedNumericUpDown);
			this._assignmentRandomSeedPanel.Controls.Add(this.label7);
			this.errorProvider1.SetError(this._assignmentRandomSeedPanel, resources.GetString("_assignmentRandomSeedPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._assignmentRandomSeedPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_assignmentRandomSeedPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._assignmentRandomSeedPanel, ((int)(resources.GetObject("_assignmentRandomSeedPanel.IconPadding"))));
			this._assignmentRandomSeedPanel.Name = "_assignmentRandomSeedPanel";
			this.referenceYearToolTip.SetToolTip(this._assignmentRandomSeedPanel, resources.GetString("_assignmentRandomSeedPanel.ToolTip"));
			// 
			// _assignmentRandomSeedNumericUpDown
			// 
			resources.ApplyResources(this._assignmentRandomSeedNumericUpDown, "_assignmentRandomSeedNumericUpDown");
			this.errorProvider1.SetError(this._assignmentRandomSeedNumericUpDown, resources.GetString("_assignmentRandomSeedNumericUpDown.Error"));
			this.errorProvider1.SetIconAlignment(this._assignmentRandomSeedNumericUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_assignmentRandomSeedNumericUpDown.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._assignmentRandomSeedNumericUpDown, ((int)(resources.GetObject("_assignmentRandomSeedNumericUpDown.IconPadding"))));
			this._assignmentRandomSeedNumericUpDown.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
			this._assignmentRandomSeedNumericUpDown.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
			this._assignmentRandomSeedNumericUpDown.Name = "_assignmentRandomSeedNumericUpDown";
			this.referenceYearToolTip.SetToolTip(this._assignmentRandomSeedNumericUpDown, resources.GetString("_assignmentRandomSeedNumericUpDown.ToolTip"));
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.errorProvider1.SetError(this.label7, resources.GetString("label7.Error"));
			this.errorProvider1.SetIconAlignment(this.label7, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label7.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label7, ((int)(resources.GetObject("label7.IconPadding"))));
			this.label7.Name = "label7";
			this.referenceYearToolTip.SetToolTip(this.label7, resources.GetString("label7.ToolTip"));
			// 
			// _randomSeedPanel
			// 
			resources.ApplyResources(this._randomSeedPanel, "_randomSeedPanel");
			this._randomSeedPanel.Controls.Add(this._randomSeedNumericUpDown);
			this._randomSeedPanel.Controls.Add(this.randomSeedLabel);
			this.errorProvider1.SetError(this._randomSeedPanel, resources.GetString("_randomSeedPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._randomSeedPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_randomSeedPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._randomSeedPanel, ((int)(resources.GetObject("_randomSeedPanel.IconPadding"))));
			this._randomSeedPanel.Name = "_randomSeedPanel";
			this.referenceYearToolTip.SetToolTip(this._randomSeedPanel, resources.GetString("_randomSeedPanel.ToolTip"));
			// 
			// _randomSeedNumericUpDown
			// 
			resources.ApplyResources(this._randomSeedNumericUpDown, "_randomSeedNumericUpDown");
			this.errorProvider1.SetError(this._randomSeedNumericUpDown, resources.GetString("_randomSeedNumericUpDown.Error"));
			this.errorProvider1.SetIconAlignment(this._randomSeedNumericUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_randomSeedNumericUpDown.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._randomSeedNumericUpDown, ((int)(resources.GetObject("_randomSeedNumericUpDown.IconPadding"))));
			this._randomSeedNumericUpDown.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
			this._randomSeedNumericUpDown.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
			this._randomSeedNumericUpDown.Name = "_randomSeedNumericUpDown";
			this.referenceYearToolTip.SetToolTip(this._randomSeedNumericUpDown, resources.GetString("_randomSeedNumericUpDown.ToolTip"));
			// 
			// randomSeedLabel
			// 
			resources.ApplyResources(this.randomSeedLabel, "randomSeedLabel");
			this.errorProvider1.SetError(this.randomSeedLabel, resources.GetString("randomSeedLabel.Error"));
			this.errorProvider1.SetIconAlignment(this.randomSeedLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("randomSeedLabel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.randomSeedLabel, ((int)(resources.GetObject("randomSeedLabel.IconPadding"))));
			this.randomSeedLabel.Name = "randomSeedLabel";
			this.referenceYearToolTip.SetToolTip(this.randomSeedLabel, resources.GetString("randomSeedLabel.ToolTip"));
			// 
			// _monteCarloPanel
			// 
			resources.ApplyResources(this._monteCarloPanel, "_monteCarloPanel");
			this._monteCarloPanel.Controls.Add(this._monteCarloSimulationsNumericUpDown);
			this._monteCarloPanel.Controls.Add(this.label8);
			this.errorProvider1.SetError(this._monteCarloPanel, resources.GetString("_monteCarloPanel.Error"));
			this.errorProvider1.SetIconAlignment(this._monteCarloPanel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_monteCarloPanel.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._monteCarloPanel, ((int)(resources.GetObject("_monteCarloPanel.IconPadding"))));
			this._monteCarloPanel.Name = "_monteCarloPanel";
			this.referenceYearToolTip.SetToolTip(this._monteCarloPanel, resources.GetString("_monteCarloPanel.ToolTip"));
			// 
			// _monteCarloSimulationsNumericUpDown
			// 
			resources.ApplyResources(this._monteCarloSimulationsNumericUpDown, "_monteCarloSimulationsNumericUpDown");
			this.errorProvider1.SetError(this._monteCarloSimulationsNumericUpDown, resources.GetString("_monteCarloSimulationsNumericUpDown.Error"));
			this.errorProvider1.SetIconAlignment(this._monteCarloSimulationsNumericUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_monteCarloSimulationsNumericUpDown.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this._monteCarloSimulationsNumericUpDown, ((int)(resources.GetObject("_monteCarloSimulationsNumericUpDown.IconPadding"))));
			this._monteCarloSimulationsNumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this._monteCarloSimulationsNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this._monteCarloSimulationsNumericUpDown.Name = "_monteCarloSimulationsNumericUpDown";
			this.referenceYearToolTip.SetToolTip(this._monteCarloSimulationsNumericUpDown, resources.GetString("_monteCarloSimulationsNumericUpDown.ToolTip"));
			this._monteCarloSimulationsNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.errorProvider1.SetError(this.label8, resources.GetString("label8.Error"));
			this.errorProvider1.SetIconAlignment(this.label8, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label8.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.label8, ((int)(resources.GetObject("label8.IconPadding"))));
			this.label8.Name = "label8";
			this.referenceYearToolTip.SetToolTip(this.label8, resources.GetString("label8.ToolTip"));
			// 
			// selectResultTypesControl1
			// 
			resources.ApplyResources(this.selectResultTypesControl1, "selectResultTypesControl1");
			this.errorProvider1.SetError(this.selectResultTypesControl1, resources.GetString("selectResultTypesControl1.Error"));
			this.errorProvider1.SetIconAlignment(this.selectResultTypesControl1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("selectResultTypesControl1.IconAlignment"))));
			this.errorProvider1.SetIconPadding(this.selectResultTypesControl1, ((int)(resources.GetObject("selectResultTypesControl1.IconPadding"))));
			this.selectResultTypesControl1.Name = "selectResultTypesControl1";
			this.selectResultTypesControl1.StoreIdentifier = null;
			this.selectResultTypesControl1.TabStop = false;
			this.referenceYearToolTip.SetToolTip(this.selectResultTypesControl1, resources.GetString("selectResultTypesControl1.ToolTip"));
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			resources.ApplyResources(this.errorProvider1, "errorProvider1");
			// 
			// SelectResultTypesDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.mainPanel);
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectResultTypesDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
			this.referenceYearToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this._okPanel.ResumeLayout(false);
			this._okPanel.PerformLayout();
			this._logPanel.ResumeLayout(false);
			this._logPanel.PerformLayout();
			this._logDestinationPanel.ResumeLayout(false);
			this._logDestinationPanel.PerformLayout();
			this._simulationDescriptionPanel.ResumeLayout(false);
			this._simulationDescriptionPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.maxPeriodsNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._numPrograms)).EndInit();
			this._periodMidthPanel.ResumeLayout(false);
			this._periodMidthPanel.PerformLayout();
			this._simulationYearPanel.ResumeLayout(false);
			this._simulationYearPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._referenceYearNumericUpDown)).EndInit();
			this._optimizationPanel.ResumeLayout(false);
			this._optimizationPanel.PerformLayout();
			this._additionalPeriodsPanel.ResumeLayout(false);
			this._additionalPeriodsPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._additionalPeriods)).EndInit();
			this._discountRatePanel.ResumeLayout(false);
			this._discountRatePanel.PerformLayout();
			this.mainPanel.ResumeLayout(false);
			this._assignmentRandomSeedPanel.ResumeLayout(false);
			this._assignmentRandomSeedPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._assignmentRandomSeedNumericUpDown)).EndInit();
			this._randomSeedPanel.ResumeLayout(false);
			this._randomSeedPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._randomSeedNumericUpDown)).EndInit();
			this._monteCarloPanel.ResumeLayout(false);
			this._monteCarloPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._monteCarloSimulationsNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);

		}
        #endregion
    }
}
