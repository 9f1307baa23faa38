/*
 * Heureka's cleaning model: per species it leaves the configured number of stems, with the mean
 * height and height variation after cleaning that HeurekaCleaningParameterCalculator gives. How the
 * saplings to remove are picked to reach those targets is not in the first commit, so this class
 * holds only the name the engine creates: a cleaning stops with a model error that names the missing
 * model, instead of removing stems by an invented rule.
 */
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
    public class HeurekaCleaningSimulator : CleaningSimulator
    {
        private readonly HeurekaCleaningConfigurationDictionary _configurations;
        private readonly CleaningRecommendedStem _recommendedStem;
        private readonly bool _deterministic;

        public HeurekaCleaningSimulator(HeurekaCleaningConfigurationDictionary configurations,
            CleaningRecommendedStem recommendedStem, bool deterministic)
        {
            _configurations = configurations;
            _recommendedStem = recommendedStem;
            _deterministic = deterministic;
        }

        public override bool Clean(TreatmentUnit treatmentUnit, double recStem, double yearOffset = 0.0)
        {
            throw new HeurekaModelErrorException(string.Format(
                "No cleaning for {0}: the Heureka cleaning selection of saplings is not available.", treatmentUnit));
        }
    }
}
