/*
 * Declares regeneration either for a whole treatment unit or for one prediction unit with a
 * breeding level, both driven by a specification and the years to each period start, plus a flag
 * for saving the initial regeneration treatment.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    internal interface IRegenerationSimulator
    {
        void SimulateRegeneration(TreatmentUnit treatmentUnit, RegenerationSpecification specification, IList<double> yearsToStartPeriod);
        void SimulateRegeneration(PredictionUnit predictionUnit, RegenerationSpecification specification, IList<double> yearsToStartPeriod, BreedingLevel breedingLevel);
        bool SaveInitialRegenerationTreatment { get; set; }

    }
}
