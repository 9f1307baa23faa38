/*
 * Gives the Monte Carlo runner the label "Max NPV - Monte Carlo". Whenever the base runner asks
 * for a simulation runner, it builds a new TreatmentProgramManager for that simulation over the
 * same project and analysis area.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.MonteCarlo;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  public class MonteCarloTreatmentProgramManager: MonteCarloRunner
  {
    public MonteCarloTreatmentProgramManager(IProject project, AnalysisArea analysisArea, Simulation simulation)
      : base(project, analysisArea, simulation, "Max NPV - Monte Carlo")
    { }

    protected override ILongRunningOperation MakeSimulationRunner(Simulation simulation)
    {
      return new TreatmentProgramManager(Project, AnalysisArea, simulation);
    }
  }
}
