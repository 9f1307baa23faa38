/*
 * Stand growth model choice; None is zero, so an unset value reads as None.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
	public enum StandGrowthModelType
	{
		[Description("None")]
		None = 0,

		[Description("Elfving 2009")]
		Elfving2009 = 1
	}
}
