using System;

namespace Teldevex.Heureka.DomainLayer.HabitatModel.Models
{
	/// <summary>
	/// The interior-edge rule of a habitat model: cells of a stand within Distance metres of its
	/// border with an affecting stand (or, when HandleMissingDataAsOpenLand is set, of cells with no
	/// data) get Factor as their value. Serializable with the model, as NeighborhoodCriteria.
	/// </summary>
	[Serializable]
	public class ReductionFactorInteriorEdge
	{
		public double Factor { get; set; }

		public int Distance { get; set; }

		public Boolean HandleMissingDataAsOpenLand { get; set; }
	}
}
