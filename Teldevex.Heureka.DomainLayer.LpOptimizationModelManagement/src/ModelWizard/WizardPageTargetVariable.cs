using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.ValueModel;
using System;
using System.Windows.Forms;
using Range = Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Range;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelWizard
{

    public partial class WizardPageTargetVariable : UserControl, IWizardPage
    {
        public WizardPageTargetVariable()
        {
            // The designer checks the net present value button, so one objective is always
            // selected when the page opens.
            InitializeComponent();
            Title = Properties.Resources.WizardPageTargetVariable_Title;
        }
        /// <summary>
        /// Method responsible for adding optimization related items to model
        /// </summary>
        /// <param name="model"> model to add model items to </param>
        /// <param name="language"> favorite AMPL or GAMS? </param>
        private void addModelItems(Model model, ModelingLanguage language)
        {
            // which radiobutton has been selected?
            // reacts on all fundamental changes
            if (_netPresentValueRadioButton.Checked)
            {
                // This objective adds no parameter. The definition key "sumnpv" and the variable
                // name "SumNPV" are separate strings and are not interchangeable.
                Variable var = new Variable { Name = "SumNPV", Description = "Total net present value", Objective = true, RangeType = Range.All, Definition = { Definition = WizardModelItemDefinitions.GetDefinition("sumnpv", language) } };
                model.AddOrReplaceItem(var);
            }
            else if (_netRevenueRadioButton.Checked)
            {
                // Unlike the even flow page, this branch creates "net" without first checking
                // whether it exists.
                ResultProperty resultProperty = new ResultProperty( typeof( ValueData ).GetProperty( "Net" ), TreatmentUnitResultType.Treatment, new SpeciesGroupCode[] { } );

                // Creates "net" over i, j, p and k. The even flow page looks for this same name
                // before it adds "net" again.
                new HeurekaParameter( model, resultProperty, "net", "", "Net value, in SEK/ha", true, 0, false, 0, new string[] { "i", "j", "p", "k" } );

                Variable var = new Variable { Name = "valueTot", Description = "Total value", Objective = true, RangeType = Range.All, Definition = { Definition = WizardModelItemDefinitions.GetDefinition("valueTot", language) } };
                model.AddOrReplaceItem(var);
            }
            else if (_netGrowthRadioButton.Checked)
            {
                // Net growth and standing volume are indexed over i, j and p only, without k.
                ResultProperty resultProperty = new ResultProperty( typeof( GrowthData ).GetProperty( "AnnualIncrementNetTotal" ), TreatmentUnitResultType.Treatment, new SpeciesGroupCode[] { } );

                new HeurekaParameter( model, resultProperty, "netGrowth", "", "Net CAI = Current annual increment (net average for last period), m3sk/ha,yr", true, 0, false, 0, new string[] { "i", "j", "p" } );

                Variable var = new Variable { Name = "netGrowthTot", Description = "Total net CAI summed over all treatment units and periods", Objective = true, RangeType = Range.All, Definition = { Definition = WizardModelItemDefinitions.GetDefinition("netGrowthTot", language) } };
                model.AddOrReplaceItem(var);
            }
            else if (_standingVolumeRadioButton.Checked)
            {
                // Standing volume uses the Standing result type, whereas the other objectives sum
                // over actions.
                ResultProperty resultProperty = new ResultProperty( typeof( ForestData ).GetProperty( "Volume" ), TreatmentUnitResultType.Before, new SpeciesGroupCode[] { } );

                new HeurekaParameter( model, resultProperty, "volume", "", "Volume (incl overstorey)", true, 0, false, 0, new string[] { "i", "j", "p" } );

                // This is the only objective that keeps Range.Default. The other objective
                // variables use Range.All.
                Variable var = new Variable { Name = "SumVolTot", Description = "Total standing volume over all periods", Objective = true, RangeType = Range.Default, Definition = { Definition = WizardModelItemDefinitions.GetDefinition("SumVolTot", language) } };
                model.AddOrReplaceItem(var);
            }
        }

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
            // The constraint variables page always follows this page, whichever objective is
            // chosen.
            return typeof(WizardPageConstraintVariables);
        }

        /// <summary>
        /// Get (or set) the correct previous page
        /// </summary>
        public Type PreviousPage { get; set; }

        /// <summary>
        /// Title of page
        /// </summary>
        public string Title { get; set; }
        #endregion
    }
}
