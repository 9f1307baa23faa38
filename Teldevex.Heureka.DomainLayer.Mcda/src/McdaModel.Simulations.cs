using System.Linq;
using Teldevex.Heureka.DomainLayer.ResultHandling;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	public partial class McdaModel
	{
		/// <summary>
		/// The result project's simulation with this number; null without a result project or such a simulation.
		/// </summary>
		public Simulation GetSimulation(int simulationNo)
		{
			if (_resultProject == null)
				return null;
			return ResultConfiguration.GetResultConfiguration(_resultProject).SimulationManager.Simulations.FirstOrDefault(s => s.SimulationNo == simulationNo);
		}
	}
}
