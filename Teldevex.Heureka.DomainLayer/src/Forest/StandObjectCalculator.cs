/*
 * Derives stand-level figures from one StandObjectData record: stems, basal area, mean diameter
 * (DG) and mean height per species, the dominant regeneration species, the plot type and the site
 * index settings. Each public method first checks whether the record has tree layers and, if so,
 * sums or stem-weights the layer values; otherwise it spreads a stand total over species by the
 * record's Proportion shares. When a total is missing, a fallback chain fills it in: stems come
 * from basal area and diameter, and basal area comes from volume and mean height. The class is
 * static and keeps no state, but GetMeanHeightPerSpecies writes zeros back into tree layers whose
 * stems or height are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;
using Teldevex.Heureka.DomainLayer.TreeListSimulation;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Calculator class for stand object properties
    /// </summary>
    public static class StandObjectCalculator
    {
        /// <summary>
        /// Picks the dominant species group when the record holds more than 500 stems, otherwise
        /// falls back to RegenerationSpecies and then SiteIndexSpecies, with Pine as the last
        /// default. Example with coniferCriteria 600 and 1000 stems (pine 400, spruce 300, birch
        /// 300): conifer stems total 700, which is at least 600, so only conifers compete and pine
        /// wins with a share of 0.4.
        /// </summary>
        public static SpeciesGroupCode GetRegenerationSpecies(StandObjectData data, int coniferCriteria)
        {
            // This is null unless data.Stems is positive, so a stem total estimated from basal
            // area never reaches the share test and totalStems stays 0.
            var stems = getStemsFromStandObjectData(data);
            var regSpec = SpeciesGroupCode.Unknown;
            var totalStems = stems?.GetTotal() ?? 0;
            if (totalStems > 500)
            {
                // Divides every species by the total, giving shares that sum to 1 when the
                // proportions do.
                var proportions = stems / totalStems;

                var conifers = SpeciesCodeConverter.Conifers;
                var coniferStems = 0.0;
                var coniferShareOfWood = 0.0;
                foreach (var conifer in conifers)
                {
                    if (stems != null)
                    {
                        coniferStems += stems[conifer];
                    }

                    coniferShareOfWood += proportions[conifer];
                }

                double highestShareOfAllWood = 0;
                // Either test is enough to limit the search to conifers, even when a broadleaf has
                // the single largest share. Example: pine 200 and birch 800 with a criterion of
                // 600 give 200 conifer stems and a 0.2 share, so every species competes and birch
                // wins with 0.8.
                ISet<SpeciesGroupCode> keysToIterate = coniferStems >= coniferCriteria || coniferShareOfWood >= 0.5
                    ? conifers
                    : new HashSet<SpeciesGroupCode>(SpeciesCollectionBase<double>.Keys);

                // The comparison is strict, so on a tie the key met first keeps the result, and a
                // zero share never replaces Unknown.
                foreach (var key in keysToIterate)
                {
                    if (proportions[key] > highestShareOfAllWood)
                    {
                        regSpec = key;
                        highestShareOfAllWood = proportions[key];
                    }
                }

                if (regSpec != SpeciesGroupCode.Unknown)
                {
                    return regSpec;
                }
            }

            var regenerationSpecies = data.RegenerationSpecies ?? SpeciesGroupCode.Unknown;
            if (regenerationSpecies != SpeciesGroupCode.Unknown)
            {
                // The stored regeneration species is accepted only when there are no stems at all
                // or when that species has a non-zero stem count. This keeps it from naming a
                // species absent from a stand that has stems.
                if (totalStems <= 0 || stems[regenerationSpecies] != 0)
                {
                    return regenerationSpecies;
                }
            }

            return data.SiteIndexSpecies ?? SpeciesGroupCode.Pine;
        }

        /// <summary>
        /// Follows the same rules as GetRegenerationSpecies but works on stems keyed by individual
        /// species codes, as from GetStemsPerSpecies. Each code is mapped to its group before the
        /// conifer and share tests, and the result is always a group code.
        /// </summary>
        public static SpeciesGroupCode GetRegenerationSpeciesFromSpeciesCode(StandObjectData data,
            int coniferCriteria, SpeciesDict stemsPerSpecies = null)
        {
            var regSpec = SpeciesGroupCode.Unknown;
            var totalStems = stemsPerSpecies?.GetTotal() ?? 0;
            if (totalStems > 500)
            {
                var proportions = stemsPerSpecies / totalStems;

                var conifers = SpeciesCodeConverter.Conifers;
                var coniferStems = 0.0;
                var coniferShareOfWood = 0.0;
                if (stemsPerSpecies != null)
                {
                    // Conifer stems and shares are summed over every species code that maps to a
                    // conifer group, so several codes within one group add together.
                    foreach (var species in stemsPerSpecies.Keys)
                    {
                        var speciesGroup = SpeciesCodeConverter.GetSpeciesGroupCode(species);
                        if (!conifers.Contains(speciesGroup)) continue;
                        coniferStems += stemsPerSpecies[species];
                        coniferShareOfWood += proportions[species];
                    }
                }

                double highestShareOfAllWood = 0;
                ISet<SpeciesGroupCode> keysToIterate = coniferStems >= coniferCriteria || coniferShareOfWood >= 0.5
                    ? conifers
                    : new HashSet<SpeciesGroupCode>(SpeciesCollectionBase<double>.Keys);

                // The maximum is taken per species code, not per group, so two codes of the same
                // group compete separately rather than being pooled.
                foreach (var species in proportions.Keys)
                {
                    var speciesGroup = SpeciesCodeConverter.GetSpeciesGroupCode(species);
                    if (!keysToIterate.Contains(speciesGroup))
                    {
                        continue;
                    }

                    if (proportions[species] <= highestShareOfAllWood)
                    {
                        continue;
                    }

                    regSpec = speciesGroup;
                    highestShareOfAllWood = proportions[species];
                }

                if (regSpec != SpeciesGroupCode.Unknown)
                {
                    return regSpec;
                }
            }

            var regenerationSpecies = data.RegenerationSpecies ?? SpeciesGroupCode.Unknown;
            // With no stem dictionary the stored regeneration species is skipped entirely, unlike
            // in GetRegenerationSpecies, and the site index species decides.
            if (regenerationSpecies != SpeciesGroupCode.Unknown && stemsPerSpecies != null)
            {
                foreach (var key in stemsPerSpecies.Keys)
                {
                    if (SpeciesCodeConverter.GetSpeciesGroupCode(key) != regenerationSpecies)
                    {
                        continue;
                    }

                    if (stemsPerSpecies[key] > 0)
                    {
                        return regenerationSpecies;
                    }
                }
            }

            return data.SiteIndexSpecies ?? SpeciesGroupCode.Pine;
        }

        /// <summary>
        /// Convenience overload that drops the chosen main species.
        /// </summary>
        public static double CalculateMeanHeight(StandObjectData data, int coniferCriteria, bool ignoreImportedHeightsForYoungStands = false)
        {
            return CalculateMeanHeight(data, coniferCriteria, out _, ignoreImportedHeightsForYoungStands);
        }

        /// <summary>
        /// Returns an imported height for the main species, or else the stand total, unless these
        /// are to be ignored. It then models a height from mean age and site index, and returns -1
        /// when no height can be found.
        /// </summary>
        public static double CalculateMeanHeight(StandObjectData data, int coniferCriteria, out SpeciesGroupCode mainSpecies, bool ignoreImportedHeightsForYoungStands = false)
        {
            mainSpecies = GetRegenerationSpecies(data, coniferCriteria);
            if (!ignoreImportedHeightsForYoungStands)
            {
                if (mainSpecies == SpeciesGroupCode.Unknown)
                {
                    return -1;
                }

                if (data.MeanHeight[mainSpecies] > 0)
                {
                    return data.MeanHeight[mainSpecies];
                }

                // Used only when the main species has no height of its own.
                if (data.MeanHeightTotal is > 0)
                {
                    return data.MeanHeightTotal.Value;
                }
            }

            // Modelling needs a positive mean age and a positive SIS, which GetSiteIndexes passes
            // on as the site index age.
            if (data.MeanAge.HasValue && data.MeanAge > 0)
            {
                if (data.SIS.HasValue && data.SIS > 0)
                {
                    var age = data.MeanAge.Value;
                    var siteIndexes = GetSiteIndexes(data, mainSpecies);
                    if (siteIndexes != null)
                    {
                        return CalculateMeanHeight(
                            mainSpecies, age, siteIndexes.GetSiteIndexPine(), siteIndexes.GetSiteIndexSpruce());
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Builds a sapling growth calculator for the species, with both site indices, and asks it
        /// for the height reached at the given age.
        /// </summary>
        public static double CalculateMeanHeight(SpeciesGroupCode species, double meanAge, double siteIndexPine, double siteIndexSpruce)
        {
            var calc = new SaplingGrowthSpeciesCalculator(species, siteIndexPine, siteIndexSpruce, species);
            var meanHeight = calc.CalculateMeanHeight(meanAge);
            return meanHeight;
        }

        /// <summary>
        /// Inverts the growth model: both site indices are passed as 0 and the calculator solves
        /// for the site index that gives this height at this age.
        /// </summary>
        public static double CalculateSISFromAgeAndHeight(SpeciesGroupCode species, double meanAge, double meanHeight)
        {
            var calc = new SaplingGrowthSpeciesCalculator(species, 0,
                0, species);
            var si = calc.CalculateSiteIndexFromAgeAndHeight(species, meanAge, meanHeight);
            return si;
        }

        /// <summary>
        /// Layer stems are summed per species code, so two layers of the same species add together
        /// and a null stem count adds 0. Without layers, the stand stem total is split by each
        /// group's proportion and stored under that group's species code.
        /// </summary>
        public static SpeciesDict GetStemsPerSpecies(StandObjectData data)
        {
            var stemsPerSpecies = new SpeciesDict();
            if (data.HasTreeLayers)
            {
                foreach (StandObjectLayerEntity layer in data.TreeLayers)
                {
                    var species = getSpecies(layer);
                    stemsPerSpecies[species] += layer.Stems ?? 0;
                }
            }
            else
            {
                var totalStems = getStems(data);
                foreach (SpeciesGroupCode species in SpeciesCollectionBase<double>.Keys)
                {
                    var speciesCode = SpeciesCodeConverter.GetSpeciesCode(species);
                    stemsPerSpecies[speciesCode] = totalStems * (data.Proportion[species]);
                }
            }

            return stemsPerSpecies;
        }

        /// <summary>
        /// Stem count for the user-specified species: the total times its proportion, or 0 when no
        /// proportion is set.
        /// </summary>
        public static double GetStemsUserSpecies(StandObjectData data)
        {
            return getStems(data) * (data.Proportion_Species_User ?? 0);
        }

        /// <summary>
        /// Takes recorded stems when positive; otherwise it estimates them from recorded or derived
        /// basal area and a diameter, and the result can be 0.
        /// </summary>
        private static double getStems(StandObjectData data)
        {
            double stems;
            if (isLargerThanZero(data.Stems))
            {
                stems = data.Stems.Value;
            }
            else
            {
                var totalBasalArea = isLargerThanZero(data.BasalArea) ? data.BasalArea.Value : estimateTotalBasalArea(data);
                stems = estimatedNumberOfStems(data, totalBasalArea);
            }

            return stems;
        }

        private static SpeciesCollection getStemsFromStandObjectData(StandObjectData data)
        {
            SpeciesCollection stems=null;
            var totalStems = getStems(data);
            if (data.Stems.GetValueOrDefault() > 0)
            {
                stems = data.Proportion * totalStems;
            }

            return stems;
        }

        /// <summary>
        /// Reads the layer's code as a species code first. If that fails, it reads the same field
        /// as a group code and maps it to a species code. Default enum values are returned when
        /// both fail.
        /// </summary>
        private static SpeciesCode getSpecies(StandObjectLayerEntity layer)
        {
            SpeciesCode? speciesCode = layer.SpeciesCode.ToValidEnumOrNull<SpeciesCode>();
            if (!speciesCode.HasValue)
            {
                var speciesGroup = layer.SpeciesCode.ToValidEnumOrDefault<SpeciesGroupCode>();
                speciesCode = SpeciesCodeConverter.GetSpeciesCode(speciesGroup);
            }

            return speciesCode.GetValueOrDefault();
        }

        /// <summary>
        /// Mirror of getSpecies: the group code field is tried first, and the species code field
        /// mapped to its group is the fallback.
        /// </summary>
        private static SpeciesGroupCode getSpeciesGroup(StandObjectLayerEntity layer)
        {
            SpeciesGroupCode? speciesGrpCode = layer.SpeciesGroupCode.ToValidEnumOrNull<SpeciesGroupCode>();
            if (!speciesGrpCode.HasValue)
            {
                var code = layer.SpeciesCode.ToValidEnumOrDefault<SpeciesCode>();
                speciesGrpCode = SpeciesCodeConverter.GetSpeciesGroupCode(code);
            }

            return speciesGrpCode.GetValueOrDefault();
        }

        #region DG

        /// <summary>
        /// DG per species code. Measured layer diameters are stem-weighted, or else stand DG values
        /// are used; when these are missing or incomplete, DG is derived from basal area and stems.
        /// </summary>
        public static SpeciesDict GetDGPerSpecies(StandObjectData data, SpeciesDict basalAreaPerSpecies)
        {
            var dgValues = new SpeciesDict();

            var dgSetBasedOnStandData = false;
            if (data.HasTreeLayers)
            {
                SpeciesDict stemsSum = new();
                foreach (StandObjectLayerEntity layer in data.TreeLayers)
                {
                    var species = getSpecies(layer);
                    // Only layers with a positive diameter, a false DiameterType flag and stems to
                    // weigh by contribute, and any one of them marks the result as based on stand
                    // data.
                    if (layer.MeanDiameter > 0 && layer.MeanDiameter != null && !layer.DiameterType && stemsSum[species] + (layer.Stems ?? 0) > 0)
                    {
                        var stemsCountLastSpec = stemsSum[species];
                        var stemsCountIncLastSpec = stemsCountLastSpec + layer.Stems ?? 0;
                        // Running stem-weighted mean: a first layer of 100 stems at 20 cm and a
                        // second of 300 stems at 24 cm give 20*100/400 + 24*300/400 = 23 cm.
                        dgValues[species] = (layer.MeanDiameter * layer.Stems ?? 0) / stemsCountIncLastSpec
                                            + dgValues[species] * stemsSum[species] / stemsCountIncLastSpec;
                        stemsSum[species] = stemsCountIncLastSpec;

                        dgSetBasedOnStandData = true;
                    }
                }
            }
            else
            {
                // A missing diameter type is treated as DG here.
                if (data.DiameterType.GetValueOrDefault(StandObjectDiameterType.DG) == StandObjectDiameterType.DG)
                {
                    dgSetBasedOnStandData = true;

                    foreach (SpeciesGroupCode species in SpeciesCollectionBase<double>.Keys)
                    {
                        var speciesCode = SpeciesCodeConverter.GetSpeciesCode(species);
                        if (data.MeanDiameter[species] > 0)
                        {
                            dgValues[speciesCode] = data.MeanDiameter[species];
                        }
                        else if (data.Proportion[species] > 0 && data.MeanDiameter[species] <= 0)
                        {
                            dgSetBasedOnStandData = false;
                        }
                    }
                }
            }

            if (!dgSetBasedOnStandData)
            {
                // Stems are estimated from basal area and diameter first; only when none come out
                // above zero are the plain stem figures used instead.
                var estimatedStemsPerSpecies = getEstimatedStemsPerSpecies(data, basalAreaPerSpecies);

                var isEstimatedStems = false;
                foreach (var pair in estimatedStemsPerSpecies)
                {
                    if(!(pair.Value > double.Epsilon)) continue;
                    isEstimatedStems = true;
                    break;
                }

                if (!isEstimatedStems)
                {
                    estimatedStemsPerSpecies = GetStemsPerSpecies(data);
                }

                // Only species present in the basal area dictionary get a value here.
                foreach (var species in basalAreaPerSpecies.Keys)
                {
                    dgValues[species] = MeanDiameterConverter.CalculateMeanDiameterDg(basalAreaPerSpecies[species], estimatedStemsPerSpecies[species]);
                }
            }

            return dgValues;
        }

        /// <summary>
        /// Uses the user species' DG when the diameter type is DG or unset and the value is
        /// positive; otherwise DG is derived from that species' basal area and stems.
        /// </summary>
        public static double GetDGUserSpecies(StandObjectData data)
        {
            if (data.DiameterType.GetValueOrDefault(StandObjectDiameterType.DG) == StandObjectDiameterType.DG &&
                isLargerThanZero(data.MeanDiameter_Species_User))
            {
                return data.MeanDiameter_Species_User.Value;
            }

            var basalArea = GetBasalAreaUserSpecies(data);

            var estimatedStems = getEstimatedStemsUserSpecies(data, basalArea);

            var dg = MeanDiameterConverter.CalculateMeanDiameterDg(basalArea,
                estimatedStems > double.Epsilon ? estimatedStems : GetStemsUserSpecies(data));

            return dg;
        }

        #endregion DG
        /// <summary>
        /// Layer basal areas are summed per species code, with null counted as 0. Without layers,
        /// the stand total is split by each group's proportion.
        /// </summary>
        public static SpeciesDict GetBasalAreaPerSpecies(StandObjectData data)
        {
            var basalArea = new SpeciesDict();

            // The total is computed even when layers are present, though only the proportion split
            // uses it.
            var totalBasalArea = getBasalArea(data);
            if (data.HasTreeLayers)
            {
                foreach (StandObjectLayerEntity layer in data.TreeLayers)
                {
                    var species = getSpecies(layer);
                    basalArea[species] += layer.BasalArea.GetValueOrDefault();
                }
            }
            else
            {
                foreach (SpeciesGroupCode species in SpeciesCollectionBase<double>.Keys)
                {
                    var speciesCode = SpeciesCodeConverter.GetSpeciesCode(species);
                    basalArea[speciesCode] = totalBasalArea * data.Proportion[species];
                }
            }
            return basalArea;
        }

        public static double GetBasalAreaUserSpecies(StandObjectData data)
        {
            return getBasalArea(data) * (data.Proportion_Species_User ?? 0);
        }

        /// <summary>
        /// Recorded basal area wins; otherwise it is volume / (height * 0.65), so a volume of 130
        /// and a height of 20 give 10. It returns 0 when neither source is positive.
        /// </summary>
        private static double getBasalArea(StandObjectData data)
        {
            double basalArea = 0;
            if (isLargerThanZero(data.BasalArea))
            {
                basalArea = data.BasalArea.Value;
            }
            else if (isLargerThanZero(data.Volume) && isLargerThanZero(data.MeanHeightTotal))
            {
                basalArea = (data.Volume.Value / (data.MeanHeightTotal.Value * 0.65));
            }

            return basalArea;
        }

        /// <summary>
        /// Explicit Saplings or Trees simulation types are returned unchanged. None applies the
        /// checks in order, and the first match decides: land that is wholly impediment, quadratic
        /// mean diameter of at least 8, one of the listed maturity classes, mean height of at least
        /// 7, then mean age of at least 40; anything else becomes Saplings.
        /// </summary>
        public static PlotTypes GetPlotType(SimulationType simulationType, StandObjectData data, double meanHeightTotal, bool checkMaturityClass = true)
        {
            switch (simulationType)
            {
                case SimulationType.Saplings:
                    return PlotTypes.Saplings;
                case SimulationType.Trees:
                    return PlotTypes.Trees; 
                case SimulationType.None:
                    // Needs an exact match with TotalArea, so land that is only partly impediment
                    // goes on to the later checks.
                    if (data.ImpedimentArea is {} && data.ImpedimentArea.Value == data.TotalArea)
                    {
                        return PlotTypes.Impediment;
                    }
                    
                    if (data.QuadraticMeanDiameterTotal is >= 8.0)
                    {
                        return PlotTypes.Trees;
                    }

                    // Callers can pass false to classify by diameter, height and age alone.
                    if (data.MaturityClass.HasValue && checkMaturityClass)
                    {
                        switch (data.MaturityClass.Value)
                        {
                            case MaturityClassSKSType.G1:
                            case MaturityClassSKSType.G2:
                            case MaturityClassSKSType.S1:
                            case MaturityClassSKSType.S2:
                            case MaturityClassSKSType.S3:
                            case MaturityClassSKSType.E1:
                            case MaturityClassSKSType.E2:
                            case MaturityClassSKSType.E3:
                                return PlotTypes.Trees;
                        }
                    }
                    
                    if (meanHeightTotal >= 7.0)
                    {
                        return PlotTypes.Trees;
                    }

                    if (data.MeanAge is >= 40.0)
                    {
                        return PlotTypes.Trees;
                    }
                    return PlotTypes.Saplings;
            }

            // Reached for any other simulation type value.
            return PlotTypes.Unknown;
        }

        /// <summary>
        /// Keyed by species group, unlike the stem and basal area dictionaries. Layer heights are
        /// stem-weighted per group; without layers, a clone of the record's heights is returned, so
        /// callers can change it freely.
        /// </summary>
        public static SpeciesCollection GetMeanHeightPerSpecies(StandObjectData data)
        {
            var meanHeight = new SpeciesCollection();

            if (data.HasTreeLayers)
            {
                SpeciesCollection stemsSum = new();
                foreach (StandObjectLayerEntity layer in data.TreeLayers)
                {
                    var species = getSpeciesGroup(layer);

                    // These assignments write into the layer entity itself, so null stems and
                    // heights stay 0 after the call.
                    layer.Stems ??= 0;
                    layer.MeanHeight ??= 0;
                    var stemsCountLastSpec = layer.Stems + stemsSum[species] ?? 0;
                    // Same running weighted mean as for DG: layers of 200 stems at 10 m and 300
                    // stems at 15 m give 15*300/500 + 10*200/500 = 13 m.
                    if (stemsCountLastSpec > 0)
                    {
                        meanHeight[species] = layer.MeanHeight.Value * layer.Stems.Value / stemsCountLastSpec
                                              + meanHeight[species] * stemsSum[species] / stemsCountLastSpec;
                    }
                    stemsSum[species] = stemsCountLastSpec;
                }

                return meanHeight;
            }

            return data.MeanHeight.Clone();
        }

        /// <summary>
        /// With layers, the species' whole basal area is converted once for every layer of that
        /// species, using that layer's diameter, and the results are summed. Without layers, stems
        /// are estimated only when the diameter type is DGV. Each species' diameter, or else the
        /// stand total, is divided by 1.1 before conversion.
        /// </summary>
        private static SpeciesDict getEstimatedStemsPerSpecies(StandObjectData data, SpeciesDict basalArea)
        {
            var stems = new SpeciesDict();
            if (data.HasTreeLayers)
            {
                foreach (StandObjectLayerEntity layer in data.TreeLayers)
                {
                    var speciesCode = getSpecies(layer);
                    // Species missing from the basal area dictionary get no stems.
                    if (basalArea.TryGetValue(speciesCode, out var speciesBasalArea))
                    {
                        stems[speciesCode] = stems[speciesCode] + MeanDiameterConverter.CalculateStemsFromDg(speciesBasalArea, layer.MeanDiameter.GetValueOrDefault());
                    }
                }
            }
            else
            {
                if (data.DiameterType.GetValueOrDefault(StandObjectDiameterType.DG) == StandObjectDiameterType.DGV)
                {
                    foreach (SpeciesGroupCode species in SpeciesCollectionBase<double>.Keys)
                    {
                        var speciesCode = SpeciesCodeConverter.GetSpeciesCode(species);
                        var dg = basalArea[speciesCode] > 0 && data.MeanDiameter[species] > double.Epsilon
                            ? data.MeanDiameter[species]
                            : data.MeanDiameterTotal;
                        if (dg > 0)
                        {
                            stems[speciesCode] += MeanDiameterConverter.CalculateStemsFromDg(basalArea[speciesCode], dg.Value / 1.1);
                        }
                    }
                }
            }

            return stems;
        }

        /// <summary>
        /// Returns 0 unless the diameter type is DGV and a user species is set. The caller then
        /// falls back to GetStemsUserSpecies.
        /// </summary>
        private static double getEstimatedStemsUserSpecies(StandObjectData data, double basalArea)
        {
            if (data.DiameterType.GetValueOrDefault(StandObjectDiameterType.DG) == StandObjectDiameterType.DGV)
            {
                if (data.Species_User.HasValue)
                {
                    var speciesGroup = SpeciesCodeConverter.GetSpeciesGroupCode(data.Species_User.Value);
                    return MeanDiameterConverter.CalculateStemsFromDg(basalArea, data.MeanDiameter[speciesGroup] / 1.1);
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns null when no site index species is recorded. Missing latitude and altitude
        /// become 0, a missing soil moisture becomes Mesic, and a missing climate or vegetation
        /// code counts as neither continental nor herb.
        /// </summary>
        public static SiteIndexManager GetSiteIndexes(StandObjectData data, SpeciesGroupCode mainSpecies)
        {
            if (!data.SiteIndexSpecies.HasValue)
            {
                return null;
            }

            var latitude = data.Latitude ?? 0;
            var altitude = data.Altitude ?? 0;
            var soilMoist = data.SoilMoistCode ?? SoilMoistureType.Mesic;
            var continental = data.ClimateCode.HasValue &&
                              SiteSettingsConverter.IsContinentalClimate(data.ClimateCode.Value);
            var herb = data.VegetationTypeCode.HasValue &&
                       SiteSettingsConverter.IsHerb(data.VegetationTypeCode.Value);
            // SIS is passed to the manager as the age and SIH as the breast-height age, which may
            // be null.
            double age = data.SIS ?? 0;
            double? ageBH = data.SIH;
            var siteIndexSpecies = data.SiteIndexSpecies.Value;

            var siteIndexManager = new SiteIndexManager(siteIndexSpecies, age, ageBH,
                altitude, latitude, continental, herb, soilMoist);
            return siteIndexManager;
        }

        /// <summary>
        /// Quadratic mean diameter is preferred; otherwise the total mean diameter is divided by
        /// 1.1 first. Without either, it returns 0 stems.
        /// </summary>
        private static double estimatedNumberOfStems(StandObjectData data, double basalArea)
        {
            if (isLargerThanZero(data.QuadraticMeanDiameterTotal))
            {
                return MeanDiameterConverter.CalculateStemsFromDg(basalArea, data.QuadraticMeanDiameterTotal.Value);
            }

            if (isLargerThanZero(data.MeanDiameterTotal))
            {
                return MeanDiameterConverter.CalculateStemsFromDg(basalArea, data.MeanDiameterTotal.Value / 1.1);
            }

            return 0;
        }

        private static double estimateTotalBasalArea(StandObjectData data)
        {
            if (isLargerThanZero(data.Volume) && isLargerThanZero(data.MeanHeightTotal))
            {
                return (data.Volume.Value / (data.MeanHeightTotal.Value * 0.65));
            }

            return 0;
        }

        /// <summary>
        /// Null, zero and negative values all count as missing.
        /// </summary>
        private static bool isLargerThanZero(double? val)
        {
            if (val.HasValue && val.Value > 0)
            {
                return true;
            }

            return false;
        }
    }
}
