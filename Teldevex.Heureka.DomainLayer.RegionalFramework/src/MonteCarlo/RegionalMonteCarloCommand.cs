/*
 * Turns the regional simulation command into a Monte Carlo variant. The result-types dialog also
 * asks for a run count, which is kept on the analysis area. That count then chooses the
 * controller: one run gives a plain SimulationController, and any other count marks the simulation
 * MultipleInline and wraps it in MonteCarloSimulationController.
 */
#region Imports

using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.RegionalFramework.StartYearManagement;
using Teldevex.Heureka.DomainLayer.ValueModel;

#endregion

namespace Teldevex.Heureka.DomainLayer.RegionalFramework.MonteCarlo
{

    public class RegionalMonteCarloCommand : RegionalSimulationCommand

    {
        #region Constructors and destructors

        public RegionalMonteCarloCommand(SetText updateStatus)
            : base(updateStatus)
        {

        }

        #endregion

        #region Protected methods

        protected override DialogResult ShowResultTypesDialog(SelectResultTypesDialog selectResTypeDialog, Pricelist pricelist)
        {
            // The dialog is preset from the stored count, and the count is written back only on
            // OK, so cancelling leaves the analysis area unchanged.
            selectResTypeDialog.MonteCarloSimulations = AnalysisArea.NumMonteCarloSimulations;
            selectResTypeDialog.ShowMonteCarloSimulations(true);
            selectResTypeDialog.Title = @"Monte Carlo Simulation";

            var dlg = base.ShowResultTypesDialog(selectResTypeDialog, pricelist);
            if (dlg == DialogResult.OK)
            {
                AnalysisArea.NumMonteCarloSimulations = selectResTypeDialog.MonteCarloSimulations;
            }

            return dlg;
        }

        protected override ILongRunningOperation GetSimulationController()
        {
            // Simulation is assigned on the base before the null check, so a failed creation
            // leaves it null and this method returns null instead of a controller.
            Simulation = CreateSimulation();
            if (Simulation == null)
            {
                return null;
            }

            // Example: with a count of 1 the simulation keeps its MonteCarloType, while a count of
            // 0 or 5 sets it to MultipleInline before the Monte Carlo controller is built.
            if (AnalysisArea.NumMonteCarloSimulations == 1)
            {
                return new SimulationController(Project, Simulation, LogPeriods, LogSpecies, VerboseOutput, StartYearSimulation);
            }
            Simulation.MonteCarloType = MonteCarloType.MultipleInline;
            return new MonteCarloSimulationController(Project, AnalysisArea, Simulation, LogPeriods, LogSpecies, VerboseOutput, StartYearSimulation);
        }

        #endregion
    }
}
