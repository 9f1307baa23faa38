/*
 * Turns a thinning configuration into per-species ThinningSettings for a treatment unit.
 * CalculateSettingsFor picks the first-thinning or later-thinning species list and fills it with a
 * default setting if it is empty. It derives the total target basal area as the unit's basal area
 * excluding overstorey times one minus the intensity, then hands both to the base class's
 * CalculateSettings. The calculateSettings override turns the resulting per-species entries into
 * settings, filling gaps from the first entry's configuration.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public class ThinningConfigurationConverter : ThinningConfigurationConverterBase<ThinningSettings>
    {
        private readonly ThinningConfiguration _configuration;
        /// <summary>
        /// Null when no guide intensity is supplied, in which case the configured intensity is
        /// used.
        /// </summary>
        private readonly double? _thinningIntensityFromGuide;


        public ThinningConfigurationConverter(ThinningConfiguration configuration, double? intensityFromGuide)
        {
            ConverterType = ThinningConverterType.Thinning;
            // Works on a clone of the configuration, because getConfigurationToUse may add a
            // default setting to an empty species list.
            _configuration = configuration.Clone();
            _thinningIntensityFromGuide = intensityFromGuide;
        }

        public ThinningSettings CalculateSettingsFor(TreatmentUnit treatmentUnit, bool firstThinning, TreatmentType type = TreatmentType.Thinning)
        {
            var configurationToUse = getConfigurationToUse(firstThinning, type);
            var totalTargetBasalArea = totalBasalAreaAfterThinning(treatmentUnit);

            return CalculateSettings(treatmentUnit, configurationToUse, totalTargetBasalArea);
        }
        
        private ThinningPerSpeciesList getConfigurationToUse(bool firstThinning, TreatmentType type)
        {
            var configurationToUse = firstThinning
                               ? _configuration.ThinningFirst : _configuration.ThinningLater;

            // An empty list receives a default setting for the requested treatment type before
            // use.
            if (configurationToUse.IsEmpty)
            {
                configurationToUse.AddDefaultSettingToEmptyConfiguration(type);
            }
            return configurationToUse;
        }

        
        private double totalBasalAreaAfterThinning(TreatmentUnit tu)
        {
            // The guide intensity wins only when UseThinningGuide is set and a value was supplied.
            // For example, a basal area of 24 with intensity 0.3 leaves 24 × 0.7 = 16.8 as the
            // target.
            var intensity = _configuration.UseThinningGuide && _thinningIntensityFromGuide.HasValue
                            ? _thinningIntensityFromGuide.Value
                            : _configuration.ThinningIntensity;
            
            return GetTotalBasalArea(tu) * (1 - intensity);
        }

        /// <summary>
        /// Virtual so that subclasses can measure the total from a different basal-area figure.
        /// </summary>
        protected virtual double GetTotalBasalArea(TreatmentUnit tu)
        {
            return tu.After.BasalAreaExclOverstorey;
        }

        /// <summary>
        /// The first entry in the sequence becomes the fallback, and any entry with a null
        /// Configuration takes the fallback's configuration. An empty sequence yields an empty
        /// ThinningSettings.
        /// </summary>
        protected override ThinningSettings calculateSettings(IEnumerable<ConfigSetting> configSettings)
        {
            var result = emptySetting();
            ConfigSetting firstValidSetting = null;
            foreach (var cs in configSettings)
            {
                if (firstValidSetting == null)
                {
                    firstValidSetting = cs;
                }

                var speciesThinningSettings = result.SpeciesSettings(cs.CalculationData.Species);
                if (cs.Configuration == null)
                {
                    cs.Configuration = firstValidSetting.Configuration;
                }
                transferSettings(cs, speciesThinningSettings);
            }
            return result;
        }

        private void transferSettings(ConfigSetting cs, HeurekaThinningSpeciesSettings settings)
        {
            // If even the fallback configuration is null, a new ThinningPerSpecies supplies the
            // priority and diameter options.
            var configurationPerSpecies = (ThinningPerSpecies)cs.Configuration ?? new ThinningPerSpecies();
            settings.Priority = configurationPerSpecies.Priority;
            // The before and after basal areas come from the entry's calculation data, not from
            // the species configuration.
            settings.BasalAreaBeforeThinning = cs.CalculationData.ValueBefore;
            settings.BasalAreaAfterThinning = cs.CalculationData.ValueAfter;
            settings.RelativeDiameter = configurationPerSpecies.RelativeDiameter;
            settings.AboveBelow = configurationPerSpecies.AboveBelow;
            settings.LargestSecondLargest = configurationPerSpecies.LargestSecondLargest;
            settings.SecondSmallestSmallest = configurationPerSpecies.SecondSmallestSmallest;
        }

        private static ThinningSettings emptySetting()
        {
            return new ThinningSettings();
        }
    }
}
