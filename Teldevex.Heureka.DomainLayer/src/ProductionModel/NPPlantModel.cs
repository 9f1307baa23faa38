/*
 * Selects the plant model source, database (0) or simulation (1), and the survival model. With
 * implicit numbering, NoModel is 0 and FixedSurvivalRates is 1.
 */
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
	public enum PlantModelType
	{
		[Description("Hugin young forest database")]
		Database = 0,
		[Description("Stand simulation using Height distribution for simulating saplings")]
		Simulation = 1
	}

	public enum PlantSurvivalModelType
	{
		NoModel,
		FixedSurvivalRates
	}
}
