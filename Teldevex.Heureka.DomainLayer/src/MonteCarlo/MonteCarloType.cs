/*
 * Marks a result as a regular simulation (0), a Monte Carlo header (1) or a Monte Carlo child (2).
 */
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.MonteCarlo
{
	public enum MonteCarloType
	{
		RegularSimulation = 0,
		MonteCarloHeader = 1,
		MonteCarloChild = 2
	}
}
