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

	public interface IThinningSimulator
	{
		bool Thin(TreatmentUnit treatmentUnit, ThinningSpecification specification, bool enforced);
	}

	public enum IngvarThinningGuideVersion
	{
		Basic,
		PlusTenPercent,
		PlusFivePercent,
		MinusFivePercent,
		MinusTenPercent
	}

	public enum ThinningDecisionType
	{
		StandLevel,
		PlotLevel
	}

	/// <summary>
	/// Flags enum where OK is zero, so a status is OK only when no failure bit is set; test with
	/// equality, not HasFlag.
	/// </summary>
	[Flags]
	public enum ThinningGuideStatus
	{
		OK = 0,
		DominantHeightTooLow = 1,
		DominantHeightTooHigh = 2,
		TooFewThinnablePlots = 4,
		ThinningGradeTooSmall = 8,
		RelativeAgeTooHigh = 16,
		/// <summary>
		/// Bits are powers of two so reasons combine, e.g. 1 | 64 = 65 means dominant height too
		/// low and basal area too small.
		/// </summary>
		DominantHeightTooHighFirstThinning = 32,
		BasalAreaTooSmall = 64,
		NotApplicable = 128,
		SpeciesVolumeTooLow = 256
	}

	public enum ThinningNumber
	{
		/// <summary>
		/// Unknown is value 0 and so is the default for an uninitialised field.
		/// </summary>
		Unknown,
		First,
		Second,
		Later
	}
}
