/*
 * The thinning of a treatment unit per group of species, filled by the configuration converter
 * and read by the thinning specification.
 */
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public class ThinningSettings
    {
        private readonly Dictionary<KeySet<SpeciesGroupCode>, HeurekaThinningSpeciesSettings> _settings =
            new Dictionary<KeySet<SpeciesGroupCode>, HeurekaThinningSpeciesSettings>();

        /// <summary>
        /// The settings of the group, created empty the first time the group is asked for.
        /// </summary>
        public HeurekaThinningSpeciesSettings SpeciesSettings(IEnumerable<SpeciesGroupCode> species)
        {
            var key = new KeySet<SpeciesGroupCode>(species);
            if (!_settings.TryGetValue(key, out var settings))
            {
                settings = new HeurekaThinningSpeciesSettings();
                _settings.Add(key, settings);
            }
            return settings;
        }

        public IDictionary<KeySet<SpeciesGroupCode>, HeurekaThinningSpeciesSettings> AllSpeciesSettings => _settings;
    }
}
