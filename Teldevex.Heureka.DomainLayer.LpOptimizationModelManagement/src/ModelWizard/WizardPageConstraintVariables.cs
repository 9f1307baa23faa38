/*
 * A wizard page lists the environmental constraints as checkboxes and turns the ticked ones into
 * model items. Each checkbox keeps its label and up-down inputs as an array in its Tag. Ticking or
 * unticking any box re-flows the page, so a ticked box shows its inputs on a row below it. The
 * checkboxes must exist before initializeInputControls, which reads their TabIndex and fills their
 * Tag. When the host calls AddModelItems, the page adds parameters, period-indexed variables and
 * constraints to the model, filling each language-specific definition template with the values
 * entered here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    public partial class WizardPageConstraintVariables : UserControl, IWizardPage
    {
        /// <summary>
        /// Builds the page where each environmental constraint is a checkbox that reveals its own
        /// percentage and age inputs when ticked.
        /// </summary>
        public WizardPageConstraintVariables()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because setupControls reads each checkbox's
            // TabIndex and stores the input controls in its Tag.
            initializeInputControls();
            // The layout pass is not called here, so until the first checkbox changes, the
            // checkboxes stay where InitializeComponent placed them and all inputs stay hidden.
            Title = Properties.Resources.WizardPageConstraintVariables_Title;
        }

        private IContainer components;
        /// <summary>
        /// InitializeComponent creates these checkboxes. Their TabIndex sets the stacking order in
        /// updateCheckboxLocations and the tab stops of their inputs.
        /// </summary>
        private CheckBox _minimumVolumeBroadleaf;
        private CheckBox _minimumAreaOldForest;
        private CheckBox _maximumAreaYoungForest;
        private CheckBox _minimumIncreaseStandingVolume;
        private CheckBox _minimumIncreaseDownedDeadwood;

        /// <summary>
        /// Pixel spacings, read only by updateCheckboxLocations.
        /// </summary>
        private readonly int _checkBoxesTopLeftYLoc = 24;
        private readonly int _checkBoxesYDistance = 24;
        private readonly int _upDownControlsYDistance = 18;

        /// <summary>
        /// The values are whole percentages in the UI, and addModelItems divides them by 100 before
        /// they go into any definition.
        /// </summary>
        private readonly PercentUpDown _minimumVolumeBroadleafPercentUpDown = new PercentUpDown();
        private readonly PercentUpDown _minimumAreaOldForestPercentUpDown = new PercentUpDown();
        private readonly PercentUpDown _maximumAreaYoungForestPercentUpDown = new PercentUpDown();
        private readonly PercentUpDown _minimumIncreaseDownedDeadwoodPercentUpDown = new PercentUpDown();
        private readonly PercentUpDown _minimumIncreaseStandingVolumePercentUpDown = new PercentUpDown();

        /// <summary>
        /// Ages in years, inserted into the area definitions without conversion.
        /// </summary>
        private readonly NumericUpDown _oldForestAge = new NumericUpDown();
        private readonly NumericUpDown _youngForestAge = new NumericUpDown();

        /// <summary>
        /// setupLabel creates every label hidden, and it becomes visible only while its checkbox is
        /// ticked.
        /// </summary>
        private readonly Label _minimumVolumeBroadleafPercentUpDownLabel = new Label();
        private readonly Label _minimumAreaOldForestPercentUpDownLabel = new Label();
        private readonly Label _oldForestAgeLabel = new Label();
        private readonly Label _youngForestAgeLabel = new Label();
        private readonly Label _maximumAreaYoungForestLabel = new Label();
        private readonly Label _minimumIncreaseDownedDeadwoodLabel = new Label();
        private readonly Label _minimumIncreaseStandingVolumeLabel = new Label();
        

        /// <summary>
        /// Each group sets up its controls first and then binds them to a checkbox. The array order
        /// is both the left-to-right layout order and the tab order of the inputs.
        /// </summary>
        private void initializeInputControls()
        {
            setupLabel(_minimumVolumeBroadleafPercentUpDownLabel, Properties.Resources.WizardPageConstraintVariables_initializeInputControls_Broadleaf_proportion_minimum_);
            // The broadleaf share starts at 5 percent and steps by 1, with a floor of 0.
            setupPercentUpDown(_minimumVolumeBroadleafPercentUpDown, 5, 1, 0);
            setupControls(new Control[] { _minimumVolumeBroadleafPercentUpDownLabel, _minimumVolumeBroadleafPercentUpDown }, _minimumVolumeBroadleaf);

            setupLabel(_minimumAreaOldForestPercentUpDownLabel, Properties.Resources.WizardPageConstraintVariables_initializeInputControls_Old_forest_proportion_minimum_);
            setupPercentUpDown(_minimumAreaOldForestPercentUpDown, 5, 1, 0);
            setupLabel(_oldForestAgeLabel, Properties.Resources.WizardPageConstraintVariables_initializeInputControls_Old_forest_minimum_age_years_);
            // Old forest age starts at 140 years.
            setupNumericUpDown(_oldForestAge, 140);
            // The old forest row holds four controls: the percentage, then the age threshold.
            setupControls(new Control[] { _minimumAreaOldForestPercentUpDownLabel, _minimumAreaOldForestPercentUpDown, _oldForestAgeLabel, _oldForestAge }, _minimumAreaOldForest);

            setupLabel(_maximumAreaYoungForestLabel, Properties.Resources.WizardPageConstraintVariables_initializeInputControls_Young_forest_proportion_maximum_);
            // Young forest is a maximum, so it starts higher, at 50 percent, and steps by 5.
            setupPercentUpDown(_maximumAreaYoungForestPercentUpDown, 50, 5, 0);
            setupLabel(_youngForestAgeLabel, Properties.Resources.WizardPageConstraintVariables_initializeInputControls_Young_forest_maximum_age_years_);
            // Young forest age starts at 20 years.
            setupNumericUpDown(_youngForestAge, 20);
            setupControls(new Control[] { _maximumAreaYoungForestLabel, _maximumAreaYoungForestPercentUpDown, _youngForestAgeLabel, _youngForestAge }, _maximumAreaYoungForest);

			setupLabel(_minimumIncreaseDownedDeadwoodLabel, Properties.Resources.WizardPageConstraintVariables_initializeInputControls_Proportion_downed_deadwood__minimum__);
			// Unlike the other percentages, the two increase constraints accept negative values
			// down to -100.
			setupPercentUpDown(_minimumIncreaseDownedDeadwoodPercentUpDown, 5, 1, -100);
			setupControls(new Control[] { _minimumIncreaseDownedDeadwoodLabel, _minimumIncreaseDownedDeadwoodPercentUpDown }, _minimumIncreaseDownedDeadwood);

			setupLabel(_minimumIncreaseStandingVolumeLabel, Properties.Resources.WizardPageConstraintVariables_initializeInputControls_Minimum_increase_of_standing_volume);
			setupPercentUpDown(_minimumIncreaseStandingVolumePercentUpDown, 5, 1, -100);
			setupControls(new Control[] { _minimumIncreaseStandingVolumeLabel, _minimumIncreaseStandingVolumePercentUpDown }, _minimumIncreaseStandingVolume);
		}

		/// <summary>
		/// Gives the controls tab stops right after their checkbox and keeps them in the checkbox's
		/// Tag, which is how updateCheckboxLocations finds them. For example, a checkbox with
		/// TabIndex 2 and four controls gives them 3, 4, 5 and 6.
		/// </summary>
		private void setupControls(Control[] controls, Control parentControl)
		{
			// The offsets start at 1, so no input takes the checkbox's own TabIndex.
			for (var ctrl = 0; ctrl < controls.Length; ctrl++)
			{
				controls[ctrl].TabIndex = ctrl + 1 + parentControl.TabIndex;
			}
			// The controls become direct children of the page, next to the checkboxes.
			// updateCheckboxLocations filters by CheckBox so that it does not stack them as rows.
			Controls.AddRange(controls);
			parentControl.Tag = controls;
		}

		private static void setupLabel(Label label, string text)
		{
			label.AutoSize = true;
			label.Name = "label";
			label.Text = text;
			label.Visible = false;
			// The 3-pixel top padding shifts the label text down relative to the neighbouring
			// up-down in the same row.
			label.Padding= new Padding(0,3,0,0);
			label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		}

		private void setupPercentUpDown(PercentUpDown percentUpDown, decimal initialValue, decimal increment = 5, decimal minimum = 0)
		{
            percentUpDown.Increment = increment;
			percentUpDown.Name = "percentUpDown";
			// The fixed 60-pixel width is what the layout adds to the x position after each
			// up-down.
			percentUpDown.Size = new Size(60, 20);
			percentUpDown.Value = initialValue;
			percentUpDown.Visible = false;
            percentUpDown.Minimum = minimum;
        }

		/// <summary>
		/// Maximum must be set before Value. The default NumericUpDown maximum of 100 would reject
		/// the 140-year old forest age.
		/// </summary>
		private static void setupNumericUpDown(NumericUpDown numericUpDown, decimal initialValue)
		{
			// The age steps by 5 years. The Value assignment below sets the start, 140 or 20.
			numericUpDown.Increment = 5;
			numericUpDown.Name = "numericUpDown";
			numericUpDown.Size = new Size(60, 20);
			numericUpDown.Maximum = 999;
			numericUpDown.Value = initialValue;
			numericUpDown.Visible = false;

        }

        /// <summary>
        /// Adds the parameters, variables and constraints of each ticked environmental constraint,
        /// the percentages as fractions in the definitions (5 becomes "0.05").
        /// </summary>
        private void addModelItems(Model model, ModelingLanguage language)
        {
            // Dividing the decimal by 100 and formatting with the invariant culture gives a point
            // as the decimal separator under any UI culture, so 5 gives "0.05" and -10 gives
            // "-0.1".
            string fraction(PercentUpDown upDown) => (upDown.Value / 100).ToString(System.Globalization.CultureInfo.InvariantCulture);

            // Total standing volume per period, which the broadleaf share and the volume increase
            // are measured against.
            if ((_minimumVolumeBroadleaf.Checked || _minimumIncreaseStandingVolume.Checked) && null == model.FindItem("volumeAllTrees"))
            {
                ResultProperty volumeAllTrees = new ResultProperty(typeof(ForestData).GetProperty("Volume"), TreatmentUnitResultType.Before, new SpeciesGroupCode[] { });
                // The parameter instance is not kept. It is tied to the model only through the
                // model argument passed to its constructor.
                new HeurekaParameter(model, volumeAllTrees, "volumeAllTrees", "", "Standing volume, all trees", true, 0, false, 0, new string[] { "i", "j", "p" });
                // The definition text comes from WizardModelItemDefinitions for the chosen
                // language. Adding set "p" makes the variable indexed by period.
                Variable volTot = new Variable { Name = "volTot", Description = "Total standing volume per period", Definition = { Definition = WizardModelItemDefinitions.GetDefinition("volTot", language) } };
                volTot.Sets.Add("p");
                model.AddOrReplaceItem(volTot);
            }

            if (_minimumVolumeBroadleaf.Checked)
            {
                // Birch, aspen and other broadleaves only; the southern broadleaves are not counted.
                ResultProperty broadleaves = new ResultProperty(typeof(ForestData).GetProperty("Volume"), TreatmentUnitResultType.Before, new[] { SpeciesGroupCode.Birch, SpeciesGroupCode.Aspen, SpeciesGroupCode.OtherBroadleaf });
                // This parameter carries the same "i", "j", "p" indexes as volumeAllTrees, so the
                // two volumes line up per period for the ratio constraint.
                new HeurekaParameter(model, broadleaves, "volumeAllBroadleaves", "", "Standing volume, broadleaves", true, 0, false, 0, new string[] { "i", "j", "p" });
                Variable volAllBroadleaves = new Variable { Name = "volAllBroadleaves", Description = "Standing volume of broadleaves per period", Definition = { Definition = WizardModelItemDefinitions.GetDefinition("volAllBroadleaves", language) } };
                volAllBroadleaves.Sets.Add("p");
                model.AddOrReplaceItem(volAllBroadleaves);
                // The template's placeholder receives the minimum share as a fraction, so 5
                // percent becomes 0.05.
                model.AddOrReplaceItem(new ConstraintHeureka { Name = "minVolAllBroadleaves", Description = "Minimum proportion of broadleaves of the standing volume", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("minVolAllBroadleaves", language), fraction(_minimumVolumeBroadleafPercentUpDown)) } });
            }

            // meanAge and areaTotal are shared by the old and young forest constraints. They are
            // added when either box is ticked, and meanAge only if the model lacks it.
            if (_minimumAreaOldForest.Checked || _maximumAreaYoungForest.Checked)
            {
                if (null == model.FindItem("meanAge"))
                {
                    ResultProperty meanAge = new ResultProperty(typeof(ForestData).GetProperty("MeanAgeTotal"), TreatmentUnitResultType.Before, new SpeciesGroupCode[] { });
                    new HeurekaParameter(model, meanAge, "meanAge", "", "Mean age", true, 0, false, 0, new string[] { "i", "j", "p" });
                }
                // Unlike the per-period variables, areaTotal gets no set, so it has no period
                // index.
                model.AddOrReplaceItem(new Variable { Name = "areaTotal", Description = "Total area", Definition = { Definition = WizardModelItemDefinitions.GetDefinition("areaTotal", language) } });
            }

            if (_minimumAreaOldForest.Checked)
            {
                // The age value is formatted as is, so 140 years gives "140" in the template.
                Variable areaOldStands = new Variable { Name = "areaOldStands", Description = "Area of old forest per period", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("areaOldStands", language), _oldForestAge.Value) } };
                areaOldStands.Sets.Add("p");
                model.AddOrReplaceItem(areaOldStands);
                model.AddOrReplaceItem(new ConstraintHeureka { Name = "minimumAreaProportionOldForest", Description = "Minimum proportion of old forest of the area", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("minimumAreaProportionOldForest", language), fraction(_minimumAreaOldForestPercentUpDown)) } });
            }

            if (_maximumAreaYoungForest.Checked)
            {
                // The young forest age bounds stands from above, just as the old forest age bounds
                // them from below.
                Variable areaYoungStands = new Variable { Name = "areaYoungStands", Description = "Area of young forest per period", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("areaYoungStands", language), _youngForestAge.Value) } };
                areaYoungStands.Sets.Add("p");
                model.AddOrReplaceItem(areaYoungStands);
                model.AddOrReplaceItem(new ConstraintHeureka { Name = "maximumAreaProportionYoungForest", Description = "Maximum proportion of young forest of the area", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("maximumAreaProportionYoungForest", language), fraction(_maximumAreaYoungForestPercentUpDown)) } });
            }

            if (_minimumIncreaseDownedDeadwood.Checked)
            {
                // Downed dead wood is read from the dead wood results (DeadWoodData) instead of
                // ForestData.
                ResultProperty downedDeadwood = new ResultProperty(typeof(DeadWoodData).GetProperty("VolumeLying"), TreatmentUnitResultType.Before, new SpeciesGroupCode[] { });
                new HeurekaParameter(model, downedDeadwood, "downedDeadwood", "", "Volume of downed dead wood", true, 0, false, 0, new string[] { "i", "j", "p" });
                Variable downedDeadwoodSum = new Variable { Name = "downedDeadwoodSum", Description = "Downed dead wood per period", Definition = { Definition = WizardModelItemDefinitions.GetDefinition("downedDeadwoodSum", language) } };
                downedDeadwoodSum.Sets.Add("p");
                model.AddOrReplaceItem(downedDeadwoodSum);
                model.AddOrReplaceItem(new ConstraintHeureka { Name = "minimumIncreaseDownedDeadwood", Description = "Minimum increase of downed dead wood between periods", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("minimumIncreaseDownedDeadwood", language), fraction(_minimumIncreaseDownedDeadwoodPercentUpDown)) } });
            }

            if (_minimumIncreaseStandingVolume.Checked)
            {
                // This constraint adds no variable of its own. It relies on volTot, which is why
                // the first block also runs when only this box is ticked.
                model.AddOrReplaceItem(new ConstraintHeureka { Name = "minimumIncreaseStandingVolume", Description = "Minimum increase of standing volume between periods", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("minimumIncreaseStandingVolume", language), fraction(_minimumIncreaseStandingVolumePercentUpDown)) } });
            }
        }

        #region Implementation of IWizardPage

        /// <summary>
        /// The host displays the page itself as the content.
        /// </summary>
        public UserControl Content { get { return this; } }
        public event EventHandler UpdateHost;
        /// <summary>
        /// Returning false keeps this page from ending the wizard, so the user has to go on to
        /// NextPage.
        /// </summary>
        public bool CanFinish()
        {
            return false;
        }

        public void SaveSelection()
        {

        }

        public void LoadSelection()
        {

        }

        /// <summary>
        /// Part of the IWizardPage contract. It passes straight to addModelItems, which reads the
        /// checkbox and input states at the moment of the call.
        /// </summary>
        public void AddModelItems(Model model, ModelingLanguage language)
        {
            addModelItems(model, language);
        }

        public Type NextPage()
        {
            // The even-flow constraint page always comes next, whatever is ticked here.
            return typeof (WizardPageEvenFlowConstraint);
        }

        public Type PreviousPage { get; set; }
        public string Title { get; set; }

        #endregion

        /// <summary>
        /// Stacks the checkboxes from y = 24, 24 pixels apart. A ticked box first inserts an
        /// 18-pixel row for its inputs. For example, a ticked first box puts its inputs at y = 42
        /// and the next box at 66, while an unticked one puts the next box at 48.
        /// </summary>
        private void updateCheckboxLocations()
        {
            // Layout is suspended while every location and visibility changes, so the page lays
            // out once at ResumeLayout.
            SuspendLayout();
            // The running y value moves down through every checkbox and every inserted input row.
            var yLocation = _checkBoxesTopLeftYLoc;
            // Only CheckBox children are placed here. Their labels and up-downs are reached
            // through the Tag array.
            foreach (var element in Controls.Cast<Control>().OrderBy(x => x.TabIndex).OfType<CheckBox>())
            {
                // Checkboxes are ordered by TabIndex, not by the order they were added to
                // Controls, and each is placed at x = 28.
                element.Location = new Point(28, yLocation);
                // A checkbox without a control array in its Tag is still stacked, but it has no
                // inputs to show or hide.
                if (element.Tag is Control [] controls)
                {
                    if (element.Checked)
                    {
                        yLocation+=_upDownControlsYDistance;
                        // Inputs start at x = 45, each one right after the previous one's width.
                        // The up-downs are 60 pixels wide and the labels size to their text.
                        int xLocation = 17;
                        foreach (var c in controls)
                        {
                            // Inputs of a ticked box sit on the new row below the box, which is
                            // why yLocation grows before they are placed.
                            c.Location = new Point(28 + xLocation, yLocation);
                            // This branch runs only for a ticked box, so this always shows the
                            // control.
                            c.Visible = element.Checked;
                            xLocation += c.Size.Width;
                        }
                    }
                    else
                    {
                        foreach (var c in controls)
                        {
                            // Inputs of an unticked box are only hidden. They keep their old
                            // positions and values, so ticking the box again restores what was
                            // entered.
                            c.Visible = element.Checked;
                        }
                    }
                }

                // The standard gap comes after any input row, so every checkbox advances y by at
                // least 24.
                yLocation+=_checkBoxesYDistance;
            }
            // The page lays out once here with all the new positions applied.
            ResumeLayout();

        }

        /// <summary>
        /// Every checkbox shares this handler, so ticking any one of them re-flows the whole page.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // Because layout depends on every box, the handler ignores the sender and rebuilds the
            // page from the current state.
            updateCheckboxLocations();
        }

        /// <summary>
        /// Only the components container is disposed here. The base class disposes the child
        /// controls it holds.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ApplyResources loads each checkbox's localized properties from the page's resources.
        /// Each checkbox is wired to the shared CheckedChanged handler. The add order differs from
        /// the display order, which follows TabIndex.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(WizardPageConstraintVariables));
            _minimumVolumeBroadleaf = new CheckBox();
            _minimumAreaOldForest = new CheckBox();
            _maximumAreaYoungForest = new CheckBox();
            _minimumIncreaseStandingVolume = new CheckBox();
            _minimumIncreaseDownedDeadwood = new CheckBox();
            SuspendLayout();
            // 
            // _minimumVolumeBroadleaf
            // 
            resources.ApplyResources(_minimumVolumeBroadleaf, "_minimumVolumeBroadleaf");
            _minimumVolumeBroadleaf.Name = "_minimumVolumeBroadleaf";
            _minimumVolumeBroadleaf.UseVisualStyleBackColor = true;
            _minimumVolumeBroadleaf.CheckedChanged += checkBox_CheckedChanged;
            // 
            // _minimumAreaOldForest
            // 
            resources.ApplyResources(_minimumAreaOldForest, "_minimumAreaOldForest");
            _minimumAreaOldForest.Name = "_minimumAreaOldForest";
            _minimumAreaOldForest.UseVisualStyleBackColor = true;
            _minimumAreaOldForest.CheckedChanged += checkBox_CheckedChanged;
            // 
            // _maximumAreaYoungForest
            // 
            resources.ApplyResources(_maximumAreaYoungForest, "_maximumAreaYoungForest");
            _maximumAreaYoungForest.Name = "_maximumAreaYoungForest";
            _maximumAreaYoungForest.UseVisualStyleBackColor = true;
            _maximumAreaYoungForest.CheckedChanged += checkBox_CheckedChanged;
            // 
            // _minimumIncreaseStandingVolume
            // 
            resources.ApplyResources(_minimumIncreaseStandingVolume, "_minimumIncreaseStandingVolume");
            _minimumIncreaseStandingVolume.Name = "_minimumIncreaseStandingVolume";
            _minimumIncreaseStandingVolume.UseVisualStyleBackColor = true;
            _minimumIncreaseStandingVolume.CheckedChanged += checkBox_CheckedChanged;
            // 
            // _minimumIncreaseDownedDeadwood
            // 
            resources.ApplyResources(_minimumIncreaseDownedDeadwood, "_minimumIncreaseDownedDeadwood");
            _minimumIncreaseDownedDeadwood.Name = "_minimumIncreaseDownedDeadwood";
            _minimumIncreaseDownedDeadwood.UseVisualStyleBackColor = true;
            _minimumIncreaseDownedDeadwood.CheckedChanged += checkBox_CheckedChanged;
            // 
            // WizardPageConstraintVariables
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_minimumVolumeBroadleaf);
            Controls.Add(_minimumAreaOldForest);
            Controls.Add(_maximumAreaYoungForest);
            Controls.Add(_minimumIncreaseDownedDeadwood);
            Controls.Add(_minimumIncreaseStandingVolume);
            Name = "WizardPageConstraintVariables";
            ResumeLayout(false);
            PerformLayout();
        }
    }

}
