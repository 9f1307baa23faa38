/*
 * Result contract with a single method that saves the result and returns a bool.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.MonteCarlo;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	public interface IEmptyResult
	{
		bool SaveResult();
	}
}
