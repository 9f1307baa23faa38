/*
 * Turns a thinning or cleaning configuration into per-species target values for one treatment
 * unit, then hands them to a subclass to build its settings of type T. CalculateSettings runs a
 * fixed sequence: build one CalculationData per species configuration, give each species group to
 * the setting with the smallest Priority value, collect every remaining unconfigured species into
 * one extra entry, and then adjust the values left so that they add up to the target total. The
 * CalculationData objects are mutated in place, so the abstract calculateSettings sees every
 * adjustment. ConverterType decides whether values are stem counts or basal area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Arrays;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning
{
    public abstract class ThinningConfigurationConverterBase<T>
    {
        /// <summary>
        /// Enum values include SpeciesGroupCode.Unknown, which
        /// createStartDataForSpeciesNotConfigured filters out again.
        /// </summary>
        private static readonly List<SpeciesGroupCode> AllSpeciesGroupCodes =
            Enum.GetValues(typeof(SpeciesGroupCode)).Cast<SpeciesGroupCode>().ToList();

        /// <summary>
        /// Must be set before CalculateSettings. Left at its default, it is the first enum member,
        /// Cleaning, so stem counts are used.
        /// </summary>
        protected internal ThinningConverterType ConverterType;

        protected abstract T calculateSettings(IEnumerable<ConfigSetting> configSettings);

        /// <summary>
        /// Each configured entry is capped at its own before-value. The extra entry gets whatever
        /// part of targetTotal is still unassigned, never below zero, and calculateValuesToLeave
        /// then closes any remaining gap.
        /// </summary>
        protected T CalculateSettings(TreatmentUnit treatmentUnit, IThinningConfiguration config,
                                      double targetTotal)
        {
            IList<ConfigSetting> startData = createStartData(config, treatmentUnit, targetTotal);

            startData = removeLowerPrioritySettingsForSameSpecies(startData);

            KeySet<SpeciesGroupCode> speciesGroup = new KeySet<SpeciesGroupCode>();

            foreach (ConfigSetting setting in startData)
            {
                speciesGroup.UnionWith(setting.CalculationData.Species);
            }

            double restTarget = Math.Max(0, targetTotal - startData.Sum(cs => cs.CalculationData.ValueAfter));

            ConfigSetting missingSpeciesConfig = new ConfigSetting
                                                 {
                                                     CalculationData = createStartDataForSpeciesNotConfigured(restTarget,
                                                                                                              speciesGroup,
                                                                                                              treatmentUnit)
                                                 };

            if (missingSpeciesConfig.CalculationData != null)
            {
                startData.Add(missingSpeciesConfig);
            }

            // Select passes the same CalculationData references, so the values set here are the
            // ones in startData when calculateSettings runs.
            calculateValuesToLeave(startData.Select(cs => cs.CalculationData).ToList(), targetTotal);

            return calculateSettings(startData);
        }

        /// <summary>
        /// Resolves each configured species selector to a concrete species group for this unit.
        /// Duplicates collapse in the KeySet, and an unrecognised selector throws.
        /// </summary>
        private static KeySet<SpeciesGroupCode> getSpeciesGroupCode(
            IEnumerable<SpeciesEnumContainer> enumContainers, TreatmentUnit tu)
        {
            KeySet<SpeciesGroupCode> sp = new KeySet<SpeciesGroupCode>();

            foreach (SpeciesEnumContainer container in enumContainers)
            {
                SpeciesGroupCode c;

                switch (container.ConfigurationSpecies)
                {
                    case HeurekaCleaningConfigurationSpecies.RegenerationSpecies:
                        // The regeneration species falls back to the dominant species before
                        // treatment when no regeneration treatment gives a known group.
                        if (!getRegenerationDetailsSpeciesGroupCode(tu, out c))
                        {
                            c = tu.Before.DominantSpecies;
                        }
                        break;
                    case HeurekaCleaningConfigurationSpecies.DominantSpecies:
                        c = tu.Before.DominantSpecies;
                        break;
                    case HeurekaCleaningConfigurationSpecies.SiteIndexSpecies:
                        c = tu.SiteData.SiteIndexSpecies;
                        break;
                    case HeurekaCleaningConfigurationSpecies.SpeciesGroupCode:
                        c = container.SpeciesGroupCode;
                        break;
                    case HeurekaCleaningConfigurationSpecies.SpeciesCode:
                        c = SpeciesCodeConverter.GetSpeciesGroupCode(container.SpeciesCode);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                sp.Add(c);
            }
            return sp;
        }

        /// <summary>
        /// Returns true only when a planting, natural regeneration, sowing or extensive
        /// regeneration treatment has RegenerationDetails whose group is not Unknown. In every
        /// other case the out value is Unknown.
        /// </summary>
        protected static bool getRegenerationDetailsSpeciesGroupCode(TreatmentUnit tu, out SpeciesGroupCode speciesGroupCode)
        {
            Treatment regenerationTreatment = tu.Treatments.FindTreatment(TreatmentType.Planting |
                                                                          TreatmentType.NaturalRegeneration |
                                                                          TreatmentType.Sowing |
                                                                          TreatmentType.ExtensiveRegeneration);

            if (regenerationTreatment != null && regenerationTreatment.RegenerationDetails != null)
            {
                speciesGroupCode = regenerationTreatment.RegenerationDetails.SpeciesGroup;

                if (speciesGroupCode != SpeciesGroupCode.Unknown)
                {
                    return true;
                }
            }

            speciesGroupCode = SpeciesGroupCode.Unknown;
            return false;
        }

        /// <summary>
        /// Settings are visited in ascending Priority, so a smaller Priority value claims a species
        /// first. Later settings lose any species already claimed, and a setting left with no
        /// species is dropped entirely. ValueAfter and ValueBefore are not recomputed after species
        /// are removed.
        /// </summary>
        private IList<ConfigSetting> removeLowerPrioritySettingsForSameSpecies(IList<ConfigSetting> startData)
        {
            Dictionary<KeySet<SpeciesGroupCode>, ConfigSetting> speciesSettingsPair = new Dictionary<KeySet<SpeciesGroupCode>, ConfigSetting>(startData.Count());

            foreach (ConfigSetting setting in startData.OrderBy(s => s.Configuration.Priority))
            {
                // ToList takes a copy, because Species is modified inside the loop.
                foreach (SpeciesGroupCode sp in setting.CalculationData.Species.ToList())
                {
                    if (speciesSettingsPair.Any(kv => kv.Key.Contains(sp)))
                    {
                        setting.CalculationData.Species.Remove(sp);
                    }
                }

                if (setting.CalculationData.Species.Any())
                {
                    speciesSettingsPair.Add(setting.CalculationData.Species, setting);
                }
            }

            return speciesSettingsPair.Values.ToList();
        }

        private IList<ConfigSetting> createStartData(IThinningConfiguration configuration, TreatmentUnit tu,
                                                     double totalBasalAreaTarget)
        {
            return configuration.SpeciesConfigurations.Select(c => new ConfigSetting
                                                                   {
                                                                       Configuration = c,
                                                                       CalculationData = createStartData(totalBasalAreaTarget, c, tu)
                                                                   })
                                .Where(cs => cs.HasCalculationData).ToList();
        }

        /// <summary>
        /// The target is a percentage of the total. For example, GetTargetValue 40 with a total
        /// target of 20 gives 8, but if the selected species hold only 6 before treatment,
        /// ValueAfter becomes 6.
        /// </summary>
        private CalculationData createStartData(double totalValueTarget, IThinningConfigurationSpecies configuration,
                                                TreatmentUnit tu)
        {
            KeySet<SpeciesGroupCode> speciesGroup = getSpeciesGroupCode(configuration.SpeciesSet, tu);

            SpeciesCollection speciesValueBefore = getSpeciesValueFor(tu);

            double totalValueBefore = speciesGroup.Sum(sp => speciesValueBefore[sp]);

            return new CalculationData
                   {
                       Species = speciesGroup,
                       ValueAfter = Math.Min(configuration.GetTargetValue * 0.01 * totalValueTarget, totalValueBefore),
                       ValueBefore = totalValueBefore
                   };
        }

        /// <summary>
        /// Covers every real species group not used by any configuration. It returns null when
        /// those species have no value at all, and CalculateSettings then adds no extra entry.
        /// </summary>
        private CalculationData createStartDataForSpeciesNotConfigured(
            double restTarget, IEnumerable<SpeciesGroupCode> inUse, TreatmentUnit tu)
        {
            SpeciesCollection speciesValues = getSpeciesValueFor(tu);

            List<SpeciesGroupCode> notConfiguredSpecies = AllSpeciesGroupCodes.Where(c => !inUse.Contains(c) &&
                                                                                          c !=
                                                                                          SpeciesGroupCode.Unknown)
                                                                              .ToList();

            KeySet<SpeciesGroupCode> restSps = new KeySet<SpeciesGroupCode>(notConfiguredSpecies);

            double restSum = notConfiguredSpecies.Sum(c => speciesValues[c]);

            // Since double.Epsilon is the smallest positive double, this is effectively a test for
            // a sum of exactly zero.
            if (Math.Abs(restSum) < double.Epsilon)
            {
                return null;
            }

            return new CalculationData
                   {
                       Species = restSps,
                       ValueAfter = Math.Min(restTarget, restSum),
                       ValueBefore = restSum
                   };
        }

        /// <summary>
        /// Walks the entries from last to first, so the unconfigured-species entry added last is
        /// adjusted first. Each step recomputes the total, because the previous step changed it,
        /// and pushes the whole remaining difference into one entry, bounded by 0 and its
        /// ValueBefore via HMath.MinMax. It stops once the difference is under 0.01. Example:
        /// target 20, entries 8 (before 10) and 10 (before 15). The sum is 18 and delta is 2, so
        /// the last entry becomes 12, and on the next pass delta is 0, so it returns.
        /// </summary>
        protected static void calculateValuesToLeave(ICollection<CalculationData> valueStructs,
                                                     double totalValueToLeave)
        {
            foreach (CalculationData vs in valueStructs.Reverse())
            {
                double valueAfter = valueStructs.Sum(s => s.ValueAfter);

                double delta = totalValueToLeave - valueAfter;

                if (Math.Abs(delta) < 0.01)
                {
                    return;
                }

                vs.ValueAfter = HMath.MinMax(0, vs.ValueAfter + delta, vs.ValueBefore);
            }
        }

        /// <summary>
        /// Both sources are read from the unit's After state: stem counts per species for cleaning,
        /// and basal area excluding overstorey for thinning.
        /// </summary>
        private SpeciesCollection getSpeciesValueFor(TreatmentUnit tu)
        {
            switch (ConverterType)
            {
                case ThinningConverterType.Cleaning:
                    return tu.After.SpeciesNoOfStems;
                case ThinningConverterType.Thinning:
                    return tu.After.SpeciesBasalAreaExclOverstorey;
                default:
                    throw new ArgumentOutOfRangeException("Unexpected converterType");
            }
        }

        protected internal enum ThinningConverterType
        {
            Cleaning,
            Thinning
        }

        /// <summary>
        /// Pairs a species configuration with its computed values. HasCalculationData is used to
        /// filter entries in createStartData.
        /// </summary>
        protected internal class ConfigSetting
        {
            public IThinningConfigurationSpecies Configuration;
            public CalculationData CalculationData { get; set; }

            public bool HasCalculationData
            {
                get { return CalculationData != null; }
            }
        }

        /// <summary>
        /// ValueBefore is the species' current value and ValueAfter the amount to leave after
        /// treatment, in stems or basal area depending on ConverterType.
        /// </summary>
        protected internal class CalculationData
        {
            public KeySet<SpeciesGroupCode> Species;
            public double ValueBefore;
            public double ValueAfter;
        }
    }
}
