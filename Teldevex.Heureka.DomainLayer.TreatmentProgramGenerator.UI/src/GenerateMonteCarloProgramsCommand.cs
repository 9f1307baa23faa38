/*
 * Builds the Monte Carlo variant of treatment program generation: the result-selection dialog is
 * preloaded from the analysis area and also shows the random seed and simulation-count options.
 * After the dialog is built, the manager override picks how the run is done. When the analysis
 * area asks for exactly one Monte Carlo simulation, the ordinary base manager is used. Otherwise
 * the simulation is marked as a Monte Carlo header and a MonteCarloTreatmentProgramManager runs it
 * for the project.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator.UI
{
    public class GenerateMonteCarloProgramsCommand : GenerateTreatmentProgramsCommand
    {
        #region Constructors

        public GenerateMonteCarloProgramsCommand(SetText updateStatus,
            System.EventHandler showOutputWindow)
            : base(updateStatus, showOutputWindow)
        {
        }

        #endregion

        #region Methods

        protected override SelectResultTypesDialog getSelectResultTypesDialog(bool pricelistCalculated)
        {
            var dialog = new SelectResultTypesDialog("MonteCarloTPG");
            dialog.ResultControl.Mode = ResultControl.SelectionMode.MultipleProperties;
            dialog.ResultControl.Properties = ResultCollection.AllowedProperties.NumericOnly;
            dialog.ResultControl.Types = ResultCollection.AllowedTypes.TreatmentResults;
            dialog.MaxPeriods = AnalysisArea.PlanningHorizon;
            dialog.MaxNumPrograms = AnalysisArea.MaxNumPrograms;
            dialog.DiscountRate = AnalysisArea.DiscountRate;
            dialog.PeriodMidth = AnalysisArea.PeriodMidth;
            dialog.UseTreatmentProposals = AnalysisArea.UseTreatmentProposals;
            dialog.RandomSeed = AnalysisArea.RandomSeedPickedByUser;

            dialog.MonteCarloSimulations = AnalysisArea.NumMonteCarloSimulations;
            // The mandatory flag and the statistics filter are set before Populate and BuildTree,
            // so both are in place when the variable tree is built.
            dialog.ResultControl.AbideMandatoryProperty = true;
            dialog.ResultControl.AddPropertyFilter(typeof(Statistics.StatisticsData));
            dialog.ResultControl.ResultVariables.Populate();
            dialog.ResultControl.BuildTree();

            dialog.ShowSimulationNameOption(true);
            dialog.ShowDiscountRateOption(true);
            dialog.ShowPeriodMidthOptions(true);
            dialog.ShowRandomSeed(true);
            dialog.ShowMonteCarloSimulations(true);

            dialog.LogToFile = AnalysisArea.LogToFile;
            dialog.LogPeriods = AnalysisArea.LogPeriods;
            dialog.LogSpecies = AnalysisArea.LogSpecies;
            dialog.MonteCarloSimulations = AnalysisArea.NumMonteCarloSimulations;

            dialog.Title = Properties.Resources.MonteCarloTPG_Dialog_Title;

            // Mandatory result types are passed true and value results false, so the two are
            // disabled in different ways as DisableType defines.
            foreach (var t in TreatmentProgramGenerator.MandatoryResultTypes)
            {
                dialog.ResultControl.DisableType(t, true);
            }

            // Value results need a calculated pricelist, so they are offered only once one exists.
            if (!pricelistCalculated)
            {
                dialog.ResultControl.DisableType(typeof(ValueModel.ValueData), false);
            }

            return dialog;
        }

        protected override ILongRunningOperation getTreatmentProgramManager(Simulation simulation)
        {
            // A null simulation yields a null operation, so nothing is started.
            if (simulation == null)
                return null;

            // Only a count of exactly 1 falls back to ordinary generation; every other count,
            // including 0, takes the Monte Carlo path.
            if (AnalysisArea.NumMonteCarloSimulations == 1)
            {
                return base.getTreatmentProgramManager(simulation);
            }

            // The header type is set on the simulation before the manager is built from it.
            simulation.MonteCarloType = MonteCarlo.MonteCarloType.MonteCarloHeader;
            return new MonteCarloTreatmentProgramManager(SimulationManager.Project, AnalysisArea, simulation);
        }

        #endregion
    }
}
