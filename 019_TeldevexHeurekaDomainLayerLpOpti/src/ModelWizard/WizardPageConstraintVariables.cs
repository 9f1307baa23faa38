using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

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
            Title = Properties.Resources.WizardPageConstraintVariables_Title;
        }

        private IContainer components;
        private CheckBox _minimumVolumeBroadleaf;
        private CheckBox _minimumAreaOldForest;
        private CheckBox _maximumAreaYoungForest;
        private CheckBox _minimumIncreaseStandingVolume;
        private CheckBox _minimumIncreaseDownedDeadwood;

        private readonly int _checkBoxesTopLeftYLoc = 24;
        private readonly int _checkBoxesYDistance = 24;
        private readonly int _upDownControlsYDistance = 18;

        private readonly PercentUpDown _minimumVolumeBroadleafPercentUpDown = new PercentUpDown();
        private readonly PercentUpDown _minimumAreaOldForestPercentUpDown = new PercentUpDown();
        private readonly PercentUpDown _maximumAreaYoungForestPercentUpDown = new PercentUpDown();
        private readonly PercentUpDown _minimumIncreaseDownedDeadwoodPercentUpDown = new PercentUpDown();
        private readonly PercentUpDown _minimumIncreaseStandingVolumePercentUpDown = new PercentUpDown();

        private readonly NumericUpDown _oldForestAge = new NumericUpDown();
        private readonly NumericUpDown _youngForestAge = new NumericUpDown();

        private readonly Label _minimumVolumeBroadleafPercentUpDownLabel = new Label();
        private readonly Label _minimumAreaOldForestPercentUpDownLabel = new Label();
        private readonly Label _oldForestAgeLabel = new Label();
        private readonly Label _youngForestAgeLabel = new Label();
        private readonly Label _maximumAreaYoungForestLabel = new Label();
        private readonly Label _minimumIncreaseDownedDeadwoodLabel = new Label();
        private readonly Label _minimumIncreaseStandingVolumeLabel = new Label();
        

        private void initializeInputControls()
        {
            setupLabel(_minimumVolumeBroadleafPercentUpDownLabel, Properties.Resources.WizardPageConstraintVariables_initializeInputControls_Broadleaf_proportion_minimum_);
            setupPercentUpDown(_minimumVolumeBroadleafPercentUpDown, 5, 1, 0);
            setupControls(new Control[] { _minimumVolumeBroadleafPercentUpDownLabel, _minimumVolumeBroadleafPercentUpDown }, _minimumVolumeBroadleaf);

            setupLabel(_minimumAreaOldForestPercentUpDownLabel, Properties.Resources.WizardPageConstraintVariables_initializeInputControls_Old_forest_proportion_minimum_);
            setupPercentUpDown(_minimumAreaOldForestPercentUpDown, 5, 1, 0);
            setupLabel(_oldForestAgeLabel, Properties.Resources.WizardPageConstraintVariables_initializeInputControls_Old_forest_minimum_age_years_);
            // Old forest age starts at 140 years.
            setupNumericUpDown(_oldForestAge, 140);
            setupControls(new Control[] { _minimumAreaOldForestPercentUpDownLabel, _minimumAreaOldForestPercentUpDown, _oldForestAgeLabel, _oldForestAge }, _minimumAreaOldForest);

            setupLabel(_maximumAreaYoungForestLabel, Properties.Resources.WizardPageConstraintVariables_initializeInputControls_Young_forest_proportion_maximum_);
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
			for (var ctrl = 0; ctrl < controls.Length; ctrl++)
			{
				controls[ctrl].TabIndex = ctrl + 1 + parentControl.TabIndex;
			}
			Controls.AddRange(controls);
			parentControl.Tag = controls;
		}

		private static void setupLabel(Label label, string text)
		{
			label.AutoSize = true;
			label.Name = "label";
			label.Text = text;
			label.Visible = false;
			label.Padding= new Padding(0,3,0,0);
			label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		}

		private void setupPercentUpDown(PercentUpDown percentUpDown, decimal initialValue, decimal increment = 5, decimal minimum = 0)
		{
            percentUpDown.Increment = increment;
			percentUpDown.Name = "percentUpDown";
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
			numericUpDown.Increment = 5;
			numericUpDown.Name = "numericUpDown";
			numericUpDown.Size = new Size(60, 20);
			numericUpDown.Maximum = 999;
			numericUpDown.Value = initialValue;
			numericUpDown.Visible = false;

        }

        #region Implementation of IWizardPage

        public UserControl Content { get { return this; } }
        public event EventHandler UpdateHost;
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

        public void AddModelItems(Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Model model, Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.ModelingLanguage language)
        {
            addModelItems(model, language);
        }

        public Type NextPage()
        {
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
            SuspendLayout();
            var yLocation = _checkBoxesTopLeftYLoc;
            // Only CheckBox children are placed here. Their labels and up-downs are reached
            // through the Tag array.
            foreach (var element in Controls.Cast<Control>().OrderBy(x => TabIndex).OfType<CheckBox>())
            {
                element.Location = new Point(28, yLocation);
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
                            c.Location = new Point(28 + xLocation, yLocation);
                            c.Visible = element.Checked;
                            xLocation += c.Size.Width;
                        }
                    }
                    else
                    {
                        foreach (var c in controls)
                        {
                            c.Visible = element.Checked;
                        }
                    }
                }

                yLocation+=_checkBoxesYDistance;
            }
            ResumeLayout();

        }

        /// <summary>
        /// Every checkbox shares this handler, so ticking any one of them re-flows the whole page.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            updateCheckboxLocations();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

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
