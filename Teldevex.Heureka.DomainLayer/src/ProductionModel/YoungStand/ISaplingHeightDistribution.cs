/*
 * Sapling height distribution per species group: the list of included groups, and scale, shape and
 * mean height dictionaries keyed by group. A count method takes a group and an area.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand
{
	public interface ISaplingHeightDistribution
	{
		System.Collections.Generic.List<SpeciesGroupCode> SpeciesIncluded { get; set; }
		/// <summary>
		/// These dictionaries are get-only, yet any caller can still change their entries.
		/// </summary>
		System.Collections.Generic.Dictionary<SpeciesGroupCode, double> ScaleParameters { get; }
		System.Collections.Generic.Dictionary<SpeciesGroupCode, double> ShapeParameters { get; }
		System.Collections.Generic.Dictionary<SpeciesGroupCode, double> MeanHeights { get; }

		double GetNrOfCurrentTreeSpecies(SpeciesGroupCode speciesGroupCode, double area);

		double MeanAgeMainSpecies { get; set; }

		ActivationYoungStand Activation { get; }
	}
}
