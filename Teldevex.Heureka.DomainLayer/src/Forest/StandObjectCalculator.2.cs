using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;
using Teldevex.Heureka.DomainLayer.TreeListSimulation;
using System;
using System.Collections.Generic;
using System.Linq;
using static Teldevex.Heureka.DomainLayer.Forest.DB.dsForest;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public static class StandObjectCalculator
    {
        /// <summary>
        /// Hämtar föryngringsträdslag utifrån givet objekt. Tanken är att använda klassvariabeln om den är känd,
        /// i övrigt antingen om det finns något annat signifikant träslag eller om det finns mer än 500 stammar per hektar med barr.
        /// Tillägg 150206: Om det träslag som klassvariabeln innehåller inte finn i subsenen eller ett ytobjekt har 0 i andel för detta träslag choosas istället det med störst andel som finns i subsenen.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="coniferCriteria">Antalet barr i en trädslagsfördelning för att tall, gran eller contorta ska väljas som föryngringsträdslag</param>
        /// <returns></returns>
        public static SpeciesGroupCode GetRegenerationSpecies(StandObjectData data, int coniferCriteria)
        {
            // The collection is null unless the object has an explicit stem count above zero.
            // Estimated stem counts are never used for choosing the species.
            SpeciesCollection stemsCollection = getStemsFromStandObjectData(data);

            // Om föryngringsträdslag är känt, kan den överskuggas beroende på trädslagsblandning.
            SpeciesGroupCode species = SpeciesGroupCode.Unknown;

            // Avläs eventuellt råa stamdata.
            var total = stemsCollection == null ? 0 : stemsCollection.GetTotal();
            // The mix only overrides the given regeneration species when the stand has more than
            // 500 stems per hectare. At 500 or fewer stems, or when no stem data is present, the
            // code falls through to the stored species.
            if (total > 500)
            {
                // Proportions are shares of the total stem count, so they sum to 1. With 600 stems
                // of which 360 are of one conifer group, that conifer gets 0.6.
                SpeciesCollection proportions = stemsCollection / total;
                var conifers = SpeciesCodeConverter.Conifers;
                double sumConifersAbs = 0;
                double sumConifersProp = 0;
                foreach (var conifer in conifers)
                {
                    // stemsCollection is never null here, because total > 500 can only hold when
                    // it was built. The null guard has no effect on the result.
                    if (stemsCollection != null) sumConifersAbs += stemsCollection[conifer];
                    sumConifersProp += proportions[conifer];
                }
                double proportion = 0;

                // Finns 'tillräcklig' med barr, välj bland någon sort av dessa.
                // Finns under 500 st./ha med trädslag som anges som barrträdslag, kan ändå en av
                // 'barr'-klasserna väljas om det finns 'tillräckligt' med barr i blandningen.
                ISet<SpeciesGroupCode> candidatesToSearch = (sumConifersAbs >= coniferCriteria
                                                            || sumConifersProp >= 0.5)
                                                            ? conifers
                                                            : new HashSet<SpeciesGroupCode>(SpeciesCollectionBase<double>.Keys);
                // Candidates are limited to conifers when they reach coniferCriteria stems or at
                // least half of all stems. Otherwise every species group competes. The comparison
                // is strict, so on a tie the first group in set order wins.
                foreach (var conifer in candidatesToSearch)
                {
                    // Ta den som är störst.
                    if (proportions[conifer] > proportion)
                    {
                        species = conifer;
                        proportion = proportions[conifer];
                    }
                }

                // Hoppa ur om trädslaget förändrats.
                if (species != SpeciesGroupCode.Unknown)
                {
                    // Unknown is returned only when no candidate has a proportion above zero. That
                    // case continues to the fallbacks below.
                    return species;
                }
            }

            // Ingen behövd överstyrning av klassvariabeln som valdes som foryngringstradslag - zick else.
            var speciesRegenDefault = data.RegenerationSpecies.GetValueOrDefault(SpeciesGroupCode.Unknown);
            // Men om indata trots allt innehåller forynging ska vi matcha den i de fall som satts som Unknown.
            if (speciesRegenDefault != SpeciesGroupCode.Unknown)
            {
                // Ty eventuella SIS har versatilts till förynglingsträdlaget.
                if (total <= 0 || stemsCollection[speciesRegenDefault] != 0)
                {
                    // The stored regeneration species is kept when there is no stem data, or when
                    // that species actually has stems. A stored species with zero stems in a dense
                    // stand falls through to the site index species instead.
                    return speciesRegenDefault;
                }
            }

            // Last fallback is the site index species, and Pine when that is also unset. The
            // method therefore never returns Unknown from this line.
            return data.SiteIndexSpecies.GetValueOrDefault(SpeciesGroupCode.Pine);
        }

        /// <summary>
        /// Hämtar föryngringsträdslag utifrån givet objekt. Tanken är att använda klassvariabeln om den är känd,
        /// i övrigt antingen om det finns något annat signifikant träslag eller om det finns mer än 500 stammar per hektar med barr.
        /// </summary>
        /// <param name="data">Drivdata ytbeskrivning</param>
        /// <param name="coniferCriteria">Antalet barr i en trädslagsfördelning för att tall, gran eller contorta ska väljas som föryngringsträdslag</param>
        /// <param name="stemsPerSpecies">Stamantal per trädslag</param>
        /// <returns></returns>
        public static SpeciesGroupCode GetRegenerationSpeciesFromSpeciesCode(StandObjectData data, int coniferCriteria, SpeciesDict stemsPerSpecies = null)
        {
            // Om föryngringsträdslag är känt, kan den överskuggas beroende på trädslagsblandning.
            SpeciesGroupCode species = SpeciesGroupCode.Unknown;

            // Avläs eventuellt råa stamdata.
            var total = stemsPerSpecies == null ? 0 : stemsPerSpecies.GetTotal();
            if (total > 500)
            {
                // This method works like GetRegenerationSpecies but on detailed species codes.
                // Each code is mapped to its species group before any conifer test or comparison.
                SpeciesDict proportions = stemsPerSpecies / total;
                var conifers = SpeciesCodeConverter.Conifers;
                double sumConifersAbs = 0;
                double sumConifersProp = 0;
                if (stemsPerSpecies != null)
                {
                    foreach (var specie in stemsPerSpecies.Keys)
                    {
                        var groupSpecie = SpeciesCodeConverter.GetSpeciesGroupCode(specie);
                        if (conifers.Contains(groupSpecie))
                        {
                            sumConifersAbs += stemsPerSpecies[specie];
                            sumConifersProp += proportions[specie];
                        }
                    }
                }

                double proportion = 0;

                // Finns 'tillräcklig' med barr, välj bland någon sort av dessa.
                // Finns under 500 st./ha med trädslag som anges som barrträdslag, kan ändå en av
                // 'barr'-klasserna väljas om det finns 'tillräckligt' med barr i blandningen.
                ISet<SpeciesGroupCode> candidatesToSearch = (sumConifersAbs >= coniferCriteria
                                                            || sumConifersProp >= 0.5)
                                                            ? conifers
                                                            : new HashSet<SpeciesGroupCode>(SpeciesCollectionBase<double>.Keys);

                // The winner is the single detailed code with the largest share. Two codes in the
                // same group are not summed, so a group split across codes can lose to a smaller
                // single code.
                foreach (var specie in proportions.Keys)
                {
                    var groupSpecie = SpeciesCodeConverter.GetSpeciesGroupCode(specie);
                    if (candidatesToSearch.Contains(groupSpecie) && proportions[specie] > proportion)
                    {
                        // Ta den som är störst.
                        species = groupSpecie;
                        proportion = proportions[specie];
                    }
                }

                // Hoppa ur om trädslaget förändrats.
                if (species != SpeciesGroupCode.Unknown)
                {
                    return species;
                }
            }

            // Ingen behövd överstyrning av klassvariabeln som valdes som foryngringstradslag - zick else.
            var speciesRegenDefault = data.RegenerationSpecies.GetValueOrDefault(SpeciesGroupCode.Unknown);
            // Men om indata trots allt innehåller forynging ska vi matcha den i de fall som satts som Unknown.
            if (speciesRegenDefault != SpeciesGroupCode.Unknown)
            {
                // Ty eventuella SIS har versatilts till förynglingsträdlaget.
                if (stemsPerSpecies != null)
                {
                    foreach (var specie in stemsPerSpecies.Keys)
                    {
                        // The stored species is kept only if some code mapping to it has stems
                        // above zero. A null stems dictionary skips this check, unlike the total
                        // <= 0 rule in GetRegenerationSpecies.
                        if ((SpeciesCodeConverter.GetSpeciesGroupCode(specie) == speciesRegenDefault) && stemsPerSpecies[specie] > 0)
                        {
                            return speciesRegenDefault;
                        }
                    }
                }
            }

            return data.SiteIndexSpecies.GetValueOrDefault(SpeciesGroupCode.Pine);
        }

        /// <summary>
        /// Tar fram medelhöjden givet ett objekts data. Algoritmen använder en specifik modell så länge objektet är angivet som
        /// "ungt" och både föryngringsart och medelålder är angiven. Övriga antaganden kan göras i ett sent skede.
        /// </summary>
        /// <param name="data">Ett standobjekt</param>
        /// <param name="coniferCriteria">Antal barr för att saplings-modellen används</param>
        /// <param name="ignoreImportedHeightsForYoungStands"></param>
        /// <returns>Medelhöjd. -1 om medelhöjden ej kunde bestämmas.</returns>
        public static double CalculateMeanHeight(StandObjectData data, int coniferCriteria, bool ignoreImportedHeightsForYoungStands = false)
        {
            SpeciesGroupCode mainSpecies; // Ej intressant för denna metod.
            return CalculateMeanHeight(data, coniferCriteria, out mainSpecies, ignoreImportedHeightsForYoungStands);
        }

        /// <summary>
        /// Tar fram medelhöjden givet ett objekts data. Algoritmen använder en specifik modell så länge objektet är angivet som
        /// "ungt" och både föryngringsart och medelålder är angiven. Övriga antaganden kan göras i ett sent skede.
        /// </summary>
        /// <param name="data">Ett standobjekt</param>
        /// <param name="coniferCriteria">Antal barr för att saplings-modellen används</param>
        /// <param name="mainSpecies">Vilket träslag som anses vara huvudträslag.</param>
        /// <returns>Medelhöjd. -1 om medelhöjden ej kunde bestämmas.</returns>
        public static double CalculateMeanHeight(StandObjectData data, int coniferCriteria, out SpeciesGroupCode mainSpecies, bool ignoreImportedHeightsForYoungStands = false)
        {
            // The regeneration species also decides which species' mean height is read and which
            // species the sapling model uses.
            mainSpecies = GetRegenerationSpecies(data, coniferCriteria);

            // When imported heights are ignored, an Unknown main species no longer returns -1
            // early. It still reaches the sapling model.
            if (!ignoreImportedHeightsForYoungStands)
            {
                // Inget prövat förynglingsträdslag.
                if (mainSpecies == SpeciesGroupCode.Unknown)
                {
                    return -1;
                }

                // Sök efter standardiserad table med förväntad höjd per trädslag.
                if (data.MeanHeight[mainSpecies] > 0)
                {
                    // A per-species height wins over the total mean height. A height of zero
                    // counts as missing.
                    return data.MeanHeight[mainSpecies];
                }

                // Finns medelhöjd i totalinformation, returnera denna.
                if (data.MeanHeightTotal.HasValue && data.MeanHeightTotal.Value > 0)
                {
                    return data.MeanHeightTotal.Value;
                }
            }

            // Saplings-modell.
            if (data.MeanAge.HasValue && data.MeanAge.Value > 0 && data.SIS.HasValue && data.SIS.Value > 0)
            {
                double age = data.MeanAge.Value;
 
                // GetSiteIndexes returns null when SiteIndexSpecies is unset. SIS being set does
                // not imply a site index species.
                SiteIndexManager sManager = GetSiteIndexes(data, mainSpecies);
                if (sManager == null) return -1;
                return CalculateMeanHeight(mainSpecies, age, sManager.GetSiteIndexPine(), sManager.GetSiteIndexSpruce());
            }

            return -1;
        }

        public static double CalculateMeanHeight(SpeciesGroupCode species, double meanAge, double siteIndexPine, double siteIndexSpruce)
        {
            SaplingGrowthSpeciesCalculator speciesCalc
                        = new SaplingGrowthSpeciesCalculator(species, siteIndexPine, siteIndexSpruce, species);
            return speciesCalc.CalculateMeanHeight(meanAge);
        }

        public static double CalculateSISFromAgeAndHeight(SpeciesGroupCode species, double meanAge, double meanHeight)
        {
            SaplingGrowthSpeciesCalculator speciesCalc
                        = new SaplingGrowthSpeciesCalculator(species, 0, 0, species);
            return speciesCalc.CalculateSiteIndexFromAgeAndHeight(species, meanAge, meanHeight);
        }

        /// <summary>
        /// Tar fram antalet stammar per trädslag.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static SpeciesDict GetStemsPerSpecies(StandObjectData data)
        {
            SpeciesDict dict = new SpeciesDict();
            // Tree layer rows take precedence over the stand-level proportions. Rows sharing a
            // species code are summed.
            if (data.HasTreeLayers)
            {
                foreach (dsForest.StandObjectLayerRow row in data.TreeLayers)
                {
                    SpeciesCode specie = getSpecies(row);
                    dict[specie] += row.Stems;
                }
                return dict;
            }
            else
            {
                double stems = getStems(data);
                foreach (SpeciesGroupCode specie in SpeciesCollectionBase<double>.Keys)
                {
                    // Without layers, the total stems are split by the group proportions. The
                    // result is keyed by each group's representative species code.
                    dict[SpeciesCodeConverter.GetSpeciesCode(specie)] = stems * data.Proportion[specie];
                }
            }
            return dict;
        }

        public static double GetStemsUserSpecies(StandObjectData data)
        {
            return getStems(data) * data.Proportion_Species_User.GetValueOrDefault(0.0);
        }

        /// <summary>
        /// Hämtar antalet stammar i ett objekt
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static double getStems(StandObjectData data)
        {
            double stems;
            // A positive stem count is used directly. Otherwise the count is estimated from basal
            // area and the mean diameter. If both are missing the estimate is 0.
            if (isLargerThanZero(data.Stems))
            {
                stems = data.Stems.Value;
            }
            else
            {
                double basalArea = isLargerThanZero(data.BasalArea) ? data.BasalArea.Value : estimateTotalBasalArea(data);
                stems = estimatedNumberOfStems(data, basalArea);
            }
            return stems;
        }

        private static SpeciesCollection getStemsFromStandObjectData(StandObjectData data)
        {
            SpeciesCollection collection = null;
            double stems = getStems(data);
            if (data.Stems.GetValueOrDefault() > 0)
            {
                collection = data.Proportion * stems;
            }
            return collection;
        }

        /// <summary>
        /// Returnerar först trädslagskoden i trädslagsspecifikationen varefteronsett trädslagsgruppskoden i samma 
        /// spec om trädslagskoden ej är satt.
        /// </summary>
        /// <param name="row">Specen med relevant info om träa</param>
        /// <returns></returns>
        private static SpeciesCode getSpecies(StandObjectLayerRow row)
        {
            if (!row.IsSpeciesCodeNull()) return (SpeciesCode)row.SpeciesCode;
            return SpeciesCodeConverter.GetSpeciesCode((SpeciesGroupCode)row.SpeciesGroupCode);
        }

        /// <summary>
        /// Returnerar först trädslagsgruppen i trädslagsspecifikationen varefteronsett trädslagskoden i samma 
        /// spec om trädslagsgruppskoden ej är satt.
        /// </summary>
        /// <param name="row">Specen med relevant info om trädet</param>
        /// <returns></returns>
        private static SpeciesGroupCode getSpeciesGroup(StandObjectLayerRow row)
        {
            if (!row.IsSpeciesGroupCodeNull()) return (SpeciesGroupCode)row.SpeciesGroupCode;
            return SpeciesCodeConverter.GetSpeciesGroupCode((SpeciesCode)row.SpeciesCode);
        }

        /// <summary>
        /// Tar fram Dg (medeldiameter med grundyta som vikt) per specie i ett standobjekt.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="basalAreaPerSpecies"></param>
        /// <returns></returns>
        public static SpeciesDict GetDGPerSpecies(StandObjectData data, SpeciesDict basalAreaPerSpecies)
        {
            SpeciesDict diameter = new SpeciesDict();
            bool ok = false;
            if (data.HasTreeLayers)
            {
                // Trädslagsinformation finns, läs ur denna.
                SpeciesDict stems = new SpeciesDict();
                foreach (dsForest.StandObjectLayerRow row in data.TreeLayers)
                {
                    SpeciesCode specie = getSpecies(row);
                    // Only rows whose diameter is DG (DiameterType false) are averaged. Rows with
                    // other diameter types leave ok false, unless another row is valid.
                    if (row.MeanDiameter > 0 && !row.DiameterType && stems[specie] + row.Stems > 0)    // false == DG.
                    {
                        // Viktas med stamantal som vikt.
                        double tmpStems = stems[specie] + row.Stems;
                        // This is a running stem-weighted mean. Rows of 100 stems at 20 cm and 300
                        // stems at 24 cm give 23 cm. A row with 0 stems while the running total is
                        // 0 is skipped.
                        diameter[specie] = row.MeanDiameter * row.Stems / tmpStems + diameter[specie] * stems[specie] / tmpStems;
                        stems[specie] = tmpStems;
                        ok = true;
                    }
                }
            }
            else
            {
                if (data.DiameterType.GetValueOrDefault(StandObjectDiameterType.DG) == StandObjectDiameterType.DG)
                {
                    ok = true;
                    foreach (SpeciesGroupCode specie in SpeciesCollectionBase<double>.Keys)
                    {
                        SpeciesCode speciec = SpeciesCodeConverter.GetSpeciesCode(specie);
                        if (data.MeanDiameter[specie] > 0)
                        {
                            diameter[speciec] = data.MeanDiameter[specie];
                        }
                        else if (data.Proportion[specie] > 0 && data.MeanDiameter[specie] <= 0)
                        {
                            // Trädslagets andel är större än 0 men Dg saknas. OK = false krävs därför att meandiameter ska uppskattas.
                            ok = false;
                        }
                    }
                }
            }
            if (!ok)
            {
                // Diameter saknas för något träslag eller är helt enkelt skattad. Omvandla från grundyta
                SpeciesDict estimatedStems = getEstimatedStemsPerSpecies(data, basalAreaPerSpecies);

                // Testar om estimatedStems tillhandahåller uppskattningsbart antalet stammar för varje träslag
                // om inte beräknas stammarna från AntalStammar, den enda datakällan som skall leda till detta.
                bool tmpEstimatedStemsOk = false;
                foreach (System.Collections.Generic.KeyValuePair<SpeciesCode, double> data_stem in estimatedStems)
                {
                    // Stems count as usable if any species has a value above double.Epsilon.
                    // Otherwise the fallback is the stem counts, which may themselves be
                    // estimated.
                    if (data_stem.Value > double.Epsilon)
                    {
                        tmpEstimatedStemsOk = true;
                        break;
                    }
                }
                if (tmpEstimatedStemsOk == false)
                {
                    estimatedStems = GetStemsPerSpecies(data);
                }

                foreach (SpeciesCode specie in basalAreaPerSpecies.Keys)
                {
                    // Dg is derived from basal area and stems for each key in basalAreaPerSpecies.
                    // This overwrites any averaged layer values.
                    diameter[specie] = MeanDiameterConverter.CalculateMeanDiameterDg(basalAreaPerSpecies[specie], estimatedStems[specie]);
                }
            }
            return diameter;
        }

        public static double GetDGUserSpecies(StandObjectData data)
        {
            double diameter;
            if (data.DiameterType.GetValueOrDefault(StandObjectDiameterType.DG) == StandObjectDiameterType.DG && isLargerThanZero(data.MeanDiameter_Species_User))
            {
                diameter = data.MeanDiameter_Species_User.Value;
            }
            else
            {
                double basalArea = GetBasalAreaUserSpecies(data);
                double stems = getEstimatedStemsUserSpecies(data, basalArea);
                // When the DGV-based stem estimate is zero, the user species' share of the total
                // stems is used instead.
                diameter = MeanDiameterConverter.CalculateMeanDiameterDg(basalArea, stems > double.Epsilon ? stems : GetStemsUserSpecies(data));
            }
            return diameter;
        }

        /// <summary>
        /// Hämtar grundytan per trädslag. Om trädslagsdata saknas används trädslagsfördelningen till att beräkna detta.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static SpeciesDict GetBasalAreaPerSpecies(StandObjectData data)
        {
            SpeciesDict dict = new SpeciesDict();
            double basalArea = getBasalArea(data);
            if (data.HasTreeLayers)
            {
                foreach (dsForest.StandObjectLayerRow row in data.TreeLayers)
                {
                    SpeciesCode specie = getSpecies(row);
                    dict[specie] += row.BasalArea;
                }
            }
            else
            {
                foreach (SpeciesGroupCode specie in SpeciesCollectionBase<double>.Keys)
                {
                    dict[SpeciesCodeConverter.GetSpeciesCode(specie)] = basalArea * data.Proportion[specie];
                }
            }
            return dict;
        }

        public static double GetBasalAreaUserSpecies(StandObjectData data)
        {
            return getBasalArea(data) * data.Proportion_Species_User.GetValueOrDefault(0.0);
        }

        /// <summary>
        /// Tar fram grundytan
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static double getBasalArea(StandObjectData data)
        {
            double basalArea = 0.0;

            if (isLargerThanZero(data.BasalArea))
            {
                basalArea = data.BasalArea.Value;
            }
            else if (isLargerThanZero(data.Volume) && isLargerThanZero(data.MeanHeightTotal))
            {
                // Grundytan beräknas baserat på volym och medelhöjd
                basalArea = data.Volume.Value / (data.MeanHeightTotal.Value * 0.65);
            }
            return basalArea;
        }

        public static PlotTypes GetPlotType(SimulationType simulationType, StandObjectData data, double meanHeightTotal, bool checkMaturityClass = true)
        {
            if (simulationType == SimulationType.Saplings)
                return PlotTypes.Saplings;

            if (simulationType == SimulationType.Trees)
                return PlotTypes.Trees;

            if (simulationType == SimulationType.Adaptive)
            {
                // *** Check if impediment ***
                if (data.ImpedimentArea != null && data.ImpedimentArea.Value == data.TotalArea)
                    return PlotTypes.Impediment;

                // *** Check growths ***
                if (data.QuadraticMeanDiameterTotal != null && data.QuadraticMeanDiameterTotal.Value >= 8)
                    return PlotTypes.Trees;

                if (data.MaturityClass != null && checkMaturityClass)
                {
                    var mClass = data.MaturityClass.Value;
                    if (mClass == MaturityClassSKSType.IMMATURE || mClass == MaturityClassSKSType.IMMATURE20
                            || mClass == MaturityClassSKSType.MATURE || mClass == MaturityClassSKSType.MATURE20
                            || mClass == MaturityClassSKSType.OVERMATURE || mClass == MaturityClassSKSType.OVER)
                        return PlotTypes.Trees;
                }

                if (meanHeightTotal >= 7)
                    return PlotTypes.Trees;

                if (data.MeanAge != null && data.MeanAge.Value >= 40)
                    return PlotTypes.Trees;

                // *** If neither growth nor decids ***
                return PlotTypes.Saplings;
            }

            // Simulation types other than the three handled here give Unknown.
            return PlotTypes.Unknown;
        }

        /// <summary>
        /// Hämta medelhöjd/specie för givet objekt.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static SpeciesCollection GetMeanHeightPerSpecies(StandObjectData data)
        {
            SpeciesCollection dict = new SpeciesCollection();
            if (data.HasTreeLayers)
            {
                SpeciesCollection dictStems = new SpeciesCollection();
                foreach (dsForest.StandObjectLayerRow row in data.TreeLayers)
                {
                    SpeciesGroupCode specie = getSpeciesGroup(row);

                    double tmpStem = row.Stems + dictStems[specie];
                    // The height is stem-weighted per species group, like the Dg average. A group
                    // whose first row has 0 stems skips that row.
                    if (tmpStem <= 0) continue;
                    dict[specie] = row.MeanHeight * row.Stems / tmpStem + dict[specie] * dictStems[specie] / tmpStem;
                    dictStems[specie] = tmpStem;
                }
                return dict;
            }
            else
            {
                // A clone is returned so the caller can change it without touching
                // data.MeanHeight.
                return data.MeanHeight.Clone();
            }
        }

        /// <summary>
        /// Ta fram ett estimat av antalet stammar per specie. Används i till exempel fallet med trädslagsspecifika data
        /// saknas men det finns klavvariabler Medeldiameter och Totala Stamantalet i <paramref name="data"/>.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="basalArea">Grundyta per specie</param>
        /// <returns>Skattat stamantal.</returns>
        private static SpeciesDict getEstimatedStemsPerSpecies(StandObjectData data, SpeciesDict basalArea)
        {
            SpeciesDict stems = new SpeciesDict();
            if (data.HasTreeLayers)
            {
                foreach (dsForest.StandObjectLayerRow row in data.TreeLayers)
                {
                    SpeciesCode specie = getSpecies(row);
                    if (basalArea.ContainsKey(specie))
                    {
                        stems[specie] += MeanDiameterConverter.CalculateStemsFromDg(basalArea[specie], row.MeanDiameter);
                    }
                }
            }
            else if (data.DiameterType.GetValueOrDefault(StandObjectDiameterType.DG) == StandObjectDiameterType.DGV)
            {
                foreach (SpeciesGroupCode specie in SpeciesCollectionBase<double>.Keys)
                {
                    SpeciesCode specieCode = SpeciesCodeConverter.GetSpeciesCode(specie);
                    // Först ta värdet givet trädslaget. Om det inte finns bedöms det baserad på medeldiametern för hela beståndet
                    double? value = basalArea[specieCode] > 0 && data.MeanDiameter[specie] > double.Epsilon ? data.MeanDiameter[specie] : data.MeanDiameterTotal;
                    if (value > 0)
                    {
                        // When both diameters are missing, value is null and the comparison is
                        // false, so the species gets no stems.
                        stems[specieCode] += MeanDiameterConverter.CalculateStemsFromDg(basalArea[specieCode], value.Value / 1.1);
                    }
                }
            }
            return stems;
        }

        private static double getEstimatedStemsUserSpecies(StandObjectData data, double basalArea)
        {
            if ((data.DiameterType.GetValueOrDefault(StandObjectDiameterType.DG) == StandObjectDiameterType.DGV) && (data.Species_User.HasValue))
            {
                SpeciesGroupCode specieCode = SpeciesCodeConverter.GetSpeciesGroupCode(data.Species_User.Value);
                return MeanDiameterConverter.CalculateStemsFromDg(basalArea, data.MeanDiameter[specieCode] / 1.1);
            }
            return 0.0;
        }

        /// <summary>
        /// Returnerar med automatik korrekt site-indexstruktur med avseende på ytans ståndortsegenskaper som <paramref name="data"/> innehåller.
        /// </summary>
        /// <param name="data">Objektets data med trädslag och dess markförhållanden.</param>
        /// <param name="mainSpecies">Vilket träslag som ska betraktas som huvudträslaget.</param>
        /// <returns>Med automatik korrekt site-indexstruktur med avseende på ytans ståndortsegenskaper.</returns>
        public static SiteIndexManager GetSiteIndexes(StandObjectData data, SpeciesGroupCode mainSpecies)
        {
            if (!data.SiteIndexSpecies.HasValue)
            {
                // A null result means there is no SIS species. Callers must handle null.
                return null; // En SIS-struktur utan SIS-trädslag är meningslös.
            }

            double latitude = data.Latitude ?? 0;
            double altitude = data.Altitude ?? 0;
            // Missing site data defaults to latitude 0, altitude 0, mesic soil, non-continental
            // climate and non-herb vegetation.
            SoilMoistureType soilMoistCode = data.SoilMoistCode ?? SoilMoistureType.Mesic;
            bool isContinental = data.ClimateCode != null ? SiteSettingsConverter.IsContinentalClimate(data.ClimateCode.Value) : false;
            bool isHerb = data.VegetationTypeCode != null ? SiteSettingsConverter.IsHerb(data.VegetationTypeCode.Value) : false;
            double sis = data.SIS ?? 0;
            double? sih = data.SIH;
            return new SiteIndexManager(data.SiteIndexSpecies.Value, sis, sih, altitude, latitude, isContinental, isHerb, soilMoistCode);
        }

        /// <summary>
        /// Skattar antalet stammar. Tillämpas om inte <paramref name="data"/> innehåller giltigt antalet stammar per hektar och
        /// totala form- (eller grund-) ytan.
        /// </summary>
        /// <param name="data">Medelålder och medeldiameter som kan tillämpas i beräkningen.</param>
        /// <param name="basalArea">Totala grundytan per hektar använd för beräkning av skattning av stamantal.</param>
        /// <returns>Skattning av stamantal med utgångspunkt från medeldiametern.</returns>
        private static double estimatedNumberOfStems(StandObjectData data, double basalArea)
        {
            if (isLargerThanZero(data.QuadraticMeanDiameterTotal))
            {
                return MeanDiameterConverter.CalculateStemsFromDg(basalArea, data.QuadraticMeanDiameterTotal.Value);
            }
            else if (isLargerThanZero(data.MeanDiameterTotal))
            {
                // A total mean diameter is taken as DGV and divided by 1.1 to approximate Dg. The
                // quadratic mean is used as is.
                return MeanDiameterConverter.CalculateStemsFromDg(basalArea, data.MeanDiameterTotal.Value / 1.1);
            }
            return 0;
        }

        /// <summary>
        /// Tar fram skattningen av den totala grundytan.
        /// </summary>
        /// <param name="data">Medelhöjd och volym som tillämpas i beräkningen.</param>
        /// <returns>Skattningen av den totala grundytan.</returns>
        private static double estimateTotalBasalArea(StandObjectData data)
        {
            if (isLargerThanZero(data.Volume) && isLargerThanZero(data.MeanHeightTotal))
            {
                // Grundytan beräknas baserat på volym och medelhöjd
                return data.Volume.Value / (data.MeanHeightTotal.Value * 0.65);
            }
            return 0;
        }

        /// <summary>
        /// Anropsspecifik logisk funktion med avseende på <paramref name="val"/> som kommer från dsForest.StandObjectRow.NullableType.
        /// Returnerar sant om det finns ett värde som är större än noll.
        /// </summary>
        /// <param name="val">Variabel från DomainLayer.Forest.dsForest.StandObjectRow som kan vara null.</param>
        /// <returns>Sant om variabeln finns och är större än noll, annars falskt.</returns>
        private static bool isLargerThanZero(double? val)
        {
            if (val != null && val.Value > 0)
            {
                return true;
            }
            return false;
        }
    }
}
