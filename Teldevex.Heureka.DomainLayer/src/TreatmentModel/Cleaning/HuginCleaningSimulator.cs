/*
 * Hugin's cleaning model, the treatment model control table's CleaningModelType.HuginCleaning: it
 * cleans a young stand down to the recommended number of stems, deterministically or with the
 * project's random draws. The model's rules and coefficients are not in the program, so this
 * class holds only the name the engine creates: a cleaning that needs it stops with a model error
 * that names the missing model, instead of removing stems by an invented rule.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
    public class HuginCleaningSimulator : CleaningSimulator
    {
        private readonly bool _deterministic;

        public HuginCleaningSimulator(bool deterministic)
        {
            _deterministic = deterministic;
        }

        public override bool Clean(TreatmentUnit treatmentUnit, double recStem, double yearOffset = 0.0)
        {
            throw new HeurekaModelErrorException(string.Format(
                "No cleaning for {0}: the Hugin cleaning model is not available; choose the Heureka cleaning model.", treatmentUnit));
        }
    }
}
