/*
 * The regeneration of a stand reserved for intensive fertilization (TreatmentUnitEngine.
 * SimulateRegenerationForIntensiveFertilization). Its plant lists are not in the program, so
 * this class holds only the name the engine creates: such a regeneration stops with a model error
 * that names the missing model.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    public class RegenerationSimulatorIntensiveFertilization
    {
        private readonly Production _production;

        public RegenerationSimulatorIntensiveFertilization(Production production)
        {
            _production = production;
        }

        public void SimulateRegeneration(TreatmentUnit treatmentUnit, RegenerationSpecification specification,
            double meanHeightMainSpecies, IList<double> yearsToStartPeriod)
        {
            throw new HeurekaModelErrorException(string.Format(
                "No regeneration for {0}: the regeneration of intensive fertilization is not available.", treatmentUnit));
        }
    }
}
