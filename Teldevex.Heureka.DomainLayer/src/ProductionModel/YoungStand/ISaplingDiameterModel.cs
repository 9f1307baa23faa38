/*
 * Plugin contract that assigns sapling diameters for a whole prediction unit or for one given
 * sapling, plus the enum of three diameter models, implicitly numbered from zero.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.PluginHandling;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
	public interface ISaplingDiameter : IPlugin
	{
		void AssignSaplingDiameter(PredictionUnit p);
		void AssignSaplingDiameter(PredictionUnit p, Tree sapling);
	}
}

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
	public enum SaplingDiameterModelType
	{
		[System.ComponentModel.Description("Elfving")]
		Elfving,
		[System.ComponentModel.Description("NyströmSöderberg")]
		NystromSoderberg,
		[System.ComponentModel.Description("FahlvikNyström")]
		FahlvikNystrom
	}
}
