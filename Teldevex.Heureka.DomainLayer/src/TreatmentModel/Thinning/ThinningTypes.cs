/*
 * Declares thinning configuration contracts: a criterion choosing basal area or stem count, and a
 * configuration exposing per-species entries, each with a species key set, an integer priority and
 * a read-only integer target value.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
	public enum EnforcedThinningCriteria
	{
		BasalArea,
		Stems
	}

	public interface IThinningConfiguration
	{
		IEnumerable<IThinningConfigurationSpecies> SpeciesConfigurations { get; }
	}

	public interface IThinningConfigurationSpecies
	{
		KeySet<SpeciesEnumContainer> SpeciesSet { get; set; }

		int Priority { get; set; }

		int GetTargetValue { get; }
	}
}
