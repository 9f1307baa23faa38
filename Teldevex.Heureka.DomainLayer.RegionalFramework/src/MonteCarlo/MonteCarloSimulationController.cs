/*
 * Runs a Monte Carlo simulation by giving the base MonteCarloRunner a way to build single
 * simulation runs. Each run is a SimulationController made from the project, the simulation handed
 * in, and the logging and start-year settings captured at construction. The simulation's
 * description goes to the base constructor along with the project, analysis area and simulation.
 */
#region Imports

using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.UICommands;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.RegionalFramework.StartYearManagement;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ValueModel;

#endregion

namespace Teldevex.Heureka.DomainLayer.RegionalFramework.MonteCarlo
{
    #region SimulationController class

    /// <summary>
    /// Summary description for MonteCarloSimulationController.
    /// </summary>
    public class MonteCarloSimulationController :
            MonteCarloRunner
    {
        #region Private member variables and properties

        /// <summary>
        /// These four are stored only so that every runner built below receives them unchanged.
        /// </summary>
        private readonly IList<int> _logPeriods;
        private readonly ISet<SpeciesGroupCode> _logSpecies;
        private readonly bool _verbose;
        private readonly StartYearSimulation _startYearSimulation;

        #endregion

        #region Constructors and destructors

        public MonteCarloSimulationController(IProject project, AnalysisArea analysisArea, Simulation simulation, IList<int> logPeriods, ISet<SpeciesGroupCode> logSpecies, bool verboseOutput, StartYearSimulation startYearSimulation)
            : base(project, analysisArea, simulation, simulation.Description)
        {
            _logPeriods = logPeriods;
            _logSpecies = logSpecies;
            _verbose = verboseOutput;
            _startYearSimulation = startYearSimulation;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Builds one runner for the given simulation. All runners share the same log period list,
        /// species set and start-year simulation instances, not copies of them.
        /// </summary>
        protected override ILongRunningOperation MakeSimulationRunner(Simulation simulation)
        {
            return new SimulationController(Project, simulation, _logPeriods, _logSpecies, _verbose, _startYearSimulation);
        }

        #endregion

    }

    #endregion
}
