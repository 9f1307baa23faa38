/*
 * The cleaning of a prediction unit per group of species (HeurekaCleaningSpeciesSettings), as
 * HeurekaCleaningParameterCalculator fills in what the settings leave open from the unit's
 * saplings.
 */
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
    public class HeurekaCleaningSettings
    {
        private readonly Dictionary<KeySet<SpeciesGroupCode>, HeurekaCleaningSpeciesSettings> _settings =
            new Dictionary<KeySet<SpeciesGroupCode>, HeurekaCleaningSpeciesSettings>();

        public HeurekaCleaningSettings(IEnumerable<HeurekaCleaningSpeciesSettings> speciesSettings)
        {
            foreach (HeurekaCleaningSpeciesSettings settings in speciesSettings)
            {
                _settings[settings.Species] = settings;
            }
        }

        public IDictionary<KeySet<SpeciesGroupCode>, HeurekaCleaningSpeciesSettings> AllSpeciesSettings => _settings;
    }
}
