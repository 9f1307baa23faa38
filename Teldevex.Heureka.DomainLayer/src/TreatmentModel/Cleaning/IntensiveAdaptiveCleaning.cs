/*
 * The cleaning of a stand reserved for intensive fertilization (TreatmentUnitEngine.
 * CleanForIntensiveFertilization). Its rules are not in the program, so this class holds only
 * the name the engine creates: such a cleaning stops with a model error that names the missing
 * model.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
    public class IntensiveAdaptiveCleaning : CleaningSimulator
    {
        public override bool Clean(TreatmentUnit treatmentUnit, double recStem, double yearOffset = 0.0)
        {
            throw new HeurekaModelErrorException(string.Format(
                "No cleaning for {0}: the adaptive cleaning of intensive fertilization is not available.", treatmentUnit));
        }
    }
}
