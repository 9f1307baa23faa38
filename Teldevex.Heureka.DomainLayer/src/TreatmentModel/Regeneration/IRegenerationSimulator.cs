/*
 * Declares an internal contract for simulating regeneration on a treatment unit given a
 * main-species mean height, or on a prediction unit with optional mean height and age, plus two
 * initial-regeneration flags.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
	internal interface IRegenerationSimulator
	{
		void SimulateRegeneration(TreatmentUnit treatmentUnit, RegenerationSpecification specification,
			double meanHeightMainSpecies, IList<double> yearsToStartPeriod);

		void SimulateRegeneration(PredictionUnit predictionUnit, RegenerationSpecification specification,
			IList<double> yearsToStartPeriod, double? meanHeight = null, double? meanAge = null);

		bool SaveInitialRegenerationTreatment { get; set; }

		bool IsInitialRegeneration { get; set; }
	}
}
