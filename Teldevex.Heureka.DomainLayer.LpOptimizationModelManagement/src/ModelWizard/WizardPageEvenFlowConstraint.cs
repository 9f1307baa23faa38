using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Import.GIS;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.ValueModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Range = Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Range;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{
    public partial class WizardPageEvenFlowConstraint : UserControl, IWizardPage
    {
        /// <summary>
        /// Vertical spacing, in pixels, used by updateControlsLocation. A checked box takes 12 +
        /// _panelYDistance = 84 pixels of height and an unchecked one takes 24.
        /// </summary>
        private const int
            // There is 24 pixels between buttons when
            // there is no groupbox visible
            _buttonsYDistance = 24,
            // Panel with settings available for radioboxes
            _panelYDistance = 72,
            _buttonsTopLeftYLoc = 24,
            _xLocStart = 28;

        /// <summary>
        /// Both dictionaries use the checkbox's GetHashCode() as key and are filled together in the
        /// constructor. Every lookup must use the same call on the same checkbox instance.
        /// </summary>
        private Dictionary<int, GroupBox> _groupBoxes = new Dictionary<int, GroupBox>();
        private Dictionary<int, FlowConstraintsControl> _flowConstraintControls = new Dictionary<int, FlowConstraintsControl>();
        private System.ComponentModel.ComponentResourceManager _resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardPageEvenFlowConstraint));

        public WizardPageEvenFlowConstraint()
        {

            InitializeComponent();

            SuspendLayout();
            // Title has only a getter, so the constructor is the only place it can be assigned.
            Title = Properties.Resources.WizardPageEvenFlowConstraint_Title;


            // each flow constraint contains 3 controls: CheckBox, GroupBox and FlowConstraintsControl (GroupBox)
            // first find all checkbox controls (radiobutton - type to make it look nice
            foreach (var checkBox in Controls.Cast<Control>().OrderBy(x => TabIndex).OfType<CheckBox>())
            {
                // Any check or uncheck re-runs the full layout, so the settings panels open and
                // close in place.
                checkBox.CheckedChanged += checkBox_CheckedChanged;

                // then add control containing detailed input options
                FlowConstraintsControl temp = new FlowConstraintsControl();

                temp.Visible = false;
                // OrderBy buffers the controls before the loop starts, so adding group boxes to
                // Controls here does not disturb the enumeration. They are not CheckBoxes, so
                // OfType never picks them up.
                Controls.Add(temp.EvenFlowGroupBox);

                _groupBoxes.Add(checkBox.GetHashCode(), temp.EvenFlowGroupBox);
                _flowConstraintControls.Add(checkBox.GetHashCode(), temp);
            }

            // No checkbox is checked by the designer, so this first layout hides every group box
            // and stacks the checkboxes 24 pixels apart.
            updateControlsLocation();
            ResumeLayout();
        }

        /// <summary>
        /// Method responsible for adding optimization related items to model
        /// </summary>
        /// <param name="model"> model to add model items to </param>
        /// <param name="language"> favorite AMPL or GAMS? </param>
        private void addModelItems(Model model, ModelingLanguage language)
        {
            // Each checked branch below overwrites both strings before it formats its constraints,
            // so no value leaks from one branch into the next.
            string increaseString, decreaseString;

            // TotalVolumeCut
            if (_totalVolumeCutCheckBox.Checked)
            {
                // parse user input
                increaseString = (_flowConstraintControls[_totalVolumeCutCheckBox.GetHashCode()].MaximumIncrease / 100).ToString(System.Globalization.CultureInfo.InvariantCulture);
                // Dividing by 100 turns the percentage into a fraction, so 15 becomes "0.15". The
                // invariant culture keeps '.' as the decimal separator in the AMPL/GAMS text
                // whatever the user's locale.
                decreaseString = (_flowConstraintControls[_totalVolumeCutCheckBox.GetHashCode()].MaximumDecrease / 100).ToString(System.Globalization.CultureInfo.InvariantCulture);

                // add needed model items
                // parameter volumeCut is added here
                // we need to cheat to add it though
                ResultProperty tempResultProperty = new ResultProperty( typeof( TreatmentData ).GetProperty( "VolumeCutTotal" ), TreatmentUnitResultType.Treatment, new SpeciesGroupCode[] { } );

                // Creates "volumeCut" over i, j, p and k. The final felling branch below looks
                // this name up, so it must stay the same.
                HeurekaParameter parameter = new HeurekaParameter( model, tempResultProperty, "volumeCut", "", "Volume cut", true, 0, false, 0, new string[] { "i", "j", "p", "k" } );

                // then add needed variables
                Variable tempVariable = new Variable { Name = "volumeCutTotal", Description = "Volume cut per period", Definition = { Definition = WizardModelItemDefinitions.GetDefinition("volumeCutTotal", language) } };
                tempVariable.Sets.Add("p");
                model.AddOrReplaceItem(tempVariable);

                // and two constraints
                ConstraintHeureka tempConstraint = new ConstraintHeureka { Name = "volumeCutTotalIncrease", Description = "Maximum increase in total cut volume between periods", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("volumeCutTotalIncrease", language), increaseString) } };
                // The stored definition is a format string, and String.Format puts the fraction
                // into its placeholder.
                model.AddOrReplaceItem(tempConstraint);

                tempConstraint = new ConstraintHeureka { Name = "volumeCutTotalDecrease", Description = "Maximum decrease in total cut volume between periods", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("volumeCutTotalDecrease", language), decreaseString) } };
                model.AddOrReplaceItem(tempConstraint);
            }

            // Volume Cut Final Felling
            if (_finalFellingVolumeCutCheckBox.Checked)
            {
                // parse user input
                increaseString = (_flowConstraintControls[_finalFellingVolumeCutCheckBox.GetHashCode()].MaximumIncrease / 100).ToString(System.Globalization.CultureInfo.InvariantCulture);
                decreaseString = (_flowConstraintControls[_finalFellingVolumeCutCheckBox.GetHashCode()].MaximumDecrease / 100).ToString(System.Globalization.CultureInfo.InvariantCulture);

                // add needed model items
                // variable VolumeCut is (hopefully) already added, if not we have to add it
                // we need to cheat to add it though
                if (null == model.FindItem("volumeCut") )
                {
                    ResultProperty tempResultProperty2 = new ResultProperty( typeof( TreatmentData ).GetProperty( "VolumeCutTotal" ), TreatmentUnitResultType.Treatment, new SpeciesGroupCode[] { } );

                    new HeurekaParameter( model, tempResultProperty2, "volumeCut", "", "Volume cut", true, 0, false, 0, new string[] { "i", "j", "p", "k" } );
                }

                // then add needed variables
                Variable tempVariable = new Variable { Name = "volumeCutFinalFelling", Description = "Volume cut in Final Felling per period", Definition = { Definition = WizardModelItemDefinitions.GetDefinition("volumeCutFinalFelling", language) } };
                tempVariable.Sets.Add("p");
                model.AddOrReplaceItem(tempVariable);

                // and two constraints
                ConstraintHeureka tempConstraint = new ConstraintHeureka { Name = "volumeFinalFelledIncrease", Description = "Maximum increase in final felled volume between periods", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("volumeFinalFelledIncrease", language), increaseString) } };
                model.AddOrReplaceItem(tempConstraint);

                tempConstraint = new ConstraintHeureka { Name = "volumeFinalFelledDecrease", Description = "Maximum decrease in final felled volume between periods", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("volumeFinalFelledDecrease", language), decreaseString) } };
                model.AddOrReplaceItem(tempConstraint);
            }

            // net revenue
            if (_netRevenueCheckBox.Checked)
            {
                // parse user input
                increaseString = (_flowConstraintControls[_netRevenueCheckBox.GetHashCode()].MaximumIncrease / 100).ToString(System.Globalization.CultureInfo.InvariantCulture);
                decreaseString = (_flowConstraintControls[_netRevenueCheckBox.GetHashCode()].MaximumDecrease / 100).ToString(System.Globalization.CultureInfo.InvariantCulture);

                // add needed model items
                ResultProperty resultProperty = new ResultProperty( typeof( ValueData ).GetProperty( "Net" ), TreatmentUnitResultType.Treatment, new SpeciesGroupCode[] { } );

                // The net revenue objective page also creates "net", so it is created here only
                // when it is missing.
                if ( null == model.FindItem( "net" ) )
                {
                    new HeurekaParameter( model, resultProperty, "net", "", "Net revenue", true, 0, false, 0, new string[] { "i", "j", "p", "k" } );
                }

                // then add a variable
                Variable var = new Variable { Name = "netRevenue", Description = "net revenue per period", RangeType = Range.All, Definition = { Definition = WizardModelItemDefinitions.GetDefinition("netRevenue", language) } };
                var.Sets.Add("p");
                model.AddOrReplaceItem(var);

                // and add two constraints
                ConstraintHeureka constraint = new ConstraintHeureka { Name = "netRevenueIncrease", Description = "Maximum increase of net revenue between periods", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("netRevenueIncrease", language), increaseString) } };
                model.AddOrReplaceItem(constraint);

                constraint = new ConstraintHeureka { Name = "netRevenueDecrease", Description = "Maximum decrease of net revenue between periods", Definition = { Definition = String.Format(WizardModelItemDefinitions.GetDefinition("netRevenueDecrease", language), decreaseString) } };
                model.AddOrReplaceItem(constraint);
            }
        }

        #region layout
        /// <summary>
        /// Update positions of controls on page
        /// </summary>
        private void updateControlsLocation()
        {
            // calculate positions
            int yLoc = _buttonsTopLeftYLoc;

            SuspendLayout();
            foreach (
                var checkBox
                in Controls
                    .Cast<Control>()
                    .OrderBy(x => x.TabIndex)
                    .OfType<CheckBox>())
            {
                // Each checkbox is placed at the running y position before the height of its panel
                // is added.
                checkBox.Location = new Point(_xLocStart, yLoc);
                GroupBox temp = _groupBoxes[checkBox.GetHashCode()];

                // set control of hosted user control
                if (checkBox.Checked)
                {
                    // The compound assignment runs first, so the group box sits 12 pixels below
                    // its checkbox and yLoc keeps that value. For example, from 24 the box is at
                    // 36 and the next checkbox at 36 + 72 = 108.
                    temp.Location = new Point(40, yLoc += 12);
                    temp.Visible = true;
                    yLoc += _panelYDistance;
                }
                else
                {
                    // An unchecked row takes only the checkbox height, so from 24 the next
                    // checkbox goes to 48.
                    yLoc += 24;
                    temp.Visible = false;
                }
            }

            ResumeLayout();
        }
        #endregion

        #region eventHandlers
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // Only checkboxes are subscribed, so this guard ignores any other sender.
            if (!(sender is CheckBox)) return;

            updateControlsLocation();
        }
        #endregion

        #region IWizardPage Members
        /// <summary>
        /// Page control
        /// </summary>
        public UserControl Content
        {
            get { return this; }
        }

        /// <summary>
        /// Event raised when page has finished processing input.
        /// </summary>
        public event EventHandler UpdateHost;

        /// <summary>
        /// Receives notification that it's allowed to finish the wizard
        /// </summary>
        /// <returns>Always false since we want the user to continue on to next page</returns>
        public bool CanFinish()
        {
            // Returning false keeps the wizard from finishing on this page.
            return false;
        }

        /// <summary>
        /// Save variable selection by user
        /// </summary>
        public void SaveSelection()
        {
        }

        /// <summary>
        /// Get previous selections from users (if any)
        /// </summary>
        public void LoadSelection()
        {
        }

        /// <summary>
        /// Method responsible for adding optimization related items to model
        /// </summary>
        /// <param name="model"> model to add model items to </param>
        /// <param name="language"> favorite AMPL or GAMS? </param>
        public void AddModelItems(Model model, ModelingLanguage language)
        {
            addModelItems(model, language);
        }

        /// <summary>
        /// Get the correct next page
        /// </summary>
        /// <returns>Inform wizard of next page</returns>
        public Type NextPage()
        {
            // Returns null, so this page names no following page.
            return null;
        }

        /// <summary>
        /// Get (or set) the correct previous page
        /// </summary>
        public Type PreviousPage { get; set; }

        /// <summary>
        /// Title of page
        /// </summary>
        public string Title { get; }
        #endregion
    }
}
