/*
 * Combines the tree statistics of every prediction unit in one treatment unit into one per-hectare
 * result record. The record covers one period, in either its before or its after state, and holds
 * basal area, stems, volume, mean ages, heights, diameters, site indices, species and regeneration
 * state. The main constructor makes one weighted pass over the prediction units to sum totals and
 * weighted numerators, divides them by the summed basal area or stem counts, then makes a second
 * pass for the site indices. Later steps read values set by earlier ones, so dominant species,
 * regeneration species, minimum final felling age, dominant height and stand age must be derived
 * in the order shown. Some fallbacks read ForestData results already stored on the treatment unit
 * for earlier periods and for period 0, so those results must exist before a later period is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.BaseLayer.Utilities;


namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Results per treatment unit (CS: Avdelning). Mean tree heights, species and structure.
    /// </summary>
    [TreatmentUnitResult(false, "Forest Data", IncludeInInitialState = true)]
    [BaseLayer.Utilities.HelpPage("Forest_Data_Results", BaseLayer.Utilities.HelpPageType.Help)]
    public class ForestData : ICloneable
    {
        #region fields
        /// <summary>
        /// Remembers which state the record was built for. getRegenerationSpecies reads it because
        /// a final felling in the period only changes the regeneration species of the after state.
        /// </summary>
        private bool _before;
        #endregion

        #region construction
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="treatmentUnit">Treatment unit</param>
        /// <param name="before">Is the result calculated for data before the simulation has started (required since internal data may be changed after taking actions)</param>
        internal ForestData(TreatmentUnit treatmentUnit, bool before = false)
            : this(treatmentUnit, treatmentUnit.CurrentPeriod, before)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="treatmentUnit">Treatment unit</param>
        /// <param name="before">Is the result calculated for data before the simulation has started (required since internal data may be changed after taking actions)</param>
        public ForestData(TreatmentUnit treatmentUnit, int period, bool before)
        {
            _before = before;

            // Each per-species accumulator starts empty and receives one weighted contribution per
            // prediction unit and species group key in the loop below.
            SpeciesBasalArea = new SpeciesCollection();
            SpeciesBasalAreaExclOverstorey = new SpeciesCollection();
            SpeciesVolumeExclOverstorey = new SpeciesCollection();
            SpeciesNoOfStems = new SpeciesCollection();
            SpeciesNoOfStemsSaplings = new SpeciesCollection();
            SpeciesNoOfStemsMainSaplings = new SpeciesCollection();
            SpeciesVolume = new SpeciesCollection();

            // Every mean starts at zero and keeps that value when its divisor below turns out to
            // be zero, so a unit with no trees reports zeros instead of NaN.
            MeanHeightMainSaplings = 0.0;
            BiologicalMeanAgeTotal = 0.0;
            BiologicalMeanAgeTotalExclOverstorey = 0.0;
            MeanAgeTotal = 0.0;
            MeanAgeTotalExclOverstorey = 0.0;
          
            MeanHeightAll = 0.0;
            MeanDiameterDGVAll = 0.0;
            MeanDiameterDGVExclOverstorey = 0.0;
            MeanDiameterDGVOverstorey = 0.0;
            MeanHeightOverstorey = 0.0;
            MeanHeightExclOverstorey = 0.0;
            ArithmeticMeanHeightTotal = 0.0;
            Closure = 0.0;
            SpeciesRichness = 0.0;
            double totalAgeWeight = 0.0; // weighted for basal area calculation, so not the normal weight (i.e. per hectare)
            // These are numerators of weighted means. Each holds, summed over prediction units,
            // weight times the unit's mean times its own weighting quantity (basal area or sapling
            // count). Each is divided by the matching total after the loop.
            double totalAgeWeightExclOverstorey = 0.0;
            double totalAgeSaplingWeight = 0.0;
            double diameterDGVOverstoreyWeight = 0.0;
            double diameterDGVExclOverstoreyWeight = 0.0;
            double dgExclOverstoreyWeight = 0.0;
            double heightOverstoreyWeight = 0.0;
            double heightExclOverstoreyWeight = 0.0;
            double heightWeightTotal = 0.0;
            double diamterDgvWeight = 0.0;
            double totalHeightSaplingWeight = 0.0;
            double totalHeightAllSaplingWeight = 0.0;
            double totalDiameterSaplingWeight = 0.0;
            double mainSaplingCount = 0.0;
            double youngStandCount = 0.0;
            double overstoreyWeight = 0.0;
            double closureWeight = 0.0;

            // Collects species codes over all prediction units. A set ignores duplicates, so its
            // size becomes the species richness.
            HashSet<SpeciesCode> speciesCodes = new HashSet<SpeciesCode>();

            // A null control category leaves ct null, and every later use of ct then falls back to
            // built-in defaults instead of failing.
            IControlCategory controlCategory = treatmentUnit.GetTreatmentControlCategory(period);
            TreatmentModelControlTable ct = (controlCategory == null ? null : (TreatmentModelControlTable)controlCategory.GetControlTable(typeof(TreatmentModelControlTable)));
            // These are the plot types of the whole unit, for the before or after state. The
            // sapling means further down are only computed when this value includes Saplings.
            PlotTypes = before ? treatmentUnit.GetPlotTypes(period) : treatmentUnit.GetPlotTypesAfter(period);

            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                // Each prediction unit supplies its plot type, period attributes and aggregated
                // tree values from either the before array or the after array of the requested
                // period, following the before flag.
                PlotTypes plotType = before ? predictionUnit.BeforeArray[period].PlotType : predictionUnit.AfterArray[period].PlotType;
                var period2 = before ? predictionUnit.BeforeArray[period] : predictionUnit.AfterArray[period];
                TreeCollection.AggregatedValues aggTree = before ? predictionUnit.Trees.GetBefore(period) : predictionUnit.Trees.GetAfter(period);
                double puWeight = predictionUnit.Weight;

                // Every species group key is visited even when its value is zero, so all seven
                // collections end up holding the same set of keys.
                foreach (SpeciesGroupCode spGroupCode in SpeciesCollectionBase<double>.Keys)
                {
                    SpeciesBasalArea[spGroupCode] += aggTree.SpeciesBasalArea[spGroupCode] * puWeight;
                    SpeciesBasalAreaExclOverstorey[spGroupCode] += aggTree.SpeciesBasalAreaExclOverstorey[spGroupCode] * puWeight;
                    SpeciesNoOfStems[spGroupCode] += aggTree.SpeciesNoOfStems[spGroupCode] * puWeight;
                    SpeciesNoOfStemsSaplings[spGroupCode] += aggTree.SpeciesNoOfStemsSaplings[spGroupCode] * puWeight;
                    SpeciesNoOfStemsMainSaplings[spGroupCode] += aggTree.SpeciesNoOfStemsMainSaplings[spGroupCode] * puWeight;
                    SpeciesVolume[spGroupCode] += aggTree.SpeciesVolume[spGroupCode] * puWeight;
                    SpeciesVolumeExclOverstorey[spGroupCode] += aggTree.SpeciesVolumeExclOverstorey[spGroupCode] * puWeight;
                }

                // Prediction unit values are scaled by the unit weight and summed, so the totals
                // are weighted per-hectare values. The weighted basal area is kept in a local
                // because the dgv numerator and the closure weight reuse it.
                double basalArea = aggTree.BasalArea * puWeight;
                BasalArea += basalArea;
                BasalAreaSqr += aggTree.BasalAreaSqr * puWeight;
                BasalAreaExclOverstorey += aggTree.BasalAreaExclOverstorey * puWeight;
                NoOfStems += aggTree.NoOfStems * puWeight;
                NoOfStemsExclOverstorey += aggTree.NoOfStemsExclOverstorey * puWeight;
                NoOfStemsSaplings += aggTree.NoOfSaplings * puWeight;
                NoOfStemsMainSaplings += aggTree.NoOfMainSaplings * puWeight;

                Volume += aggTree.Volume * puWeight;
                Volume8cmDbh += aggTree.Volume8cmDbh * puWeight;
                VolumeExclOverstorey += aggTree.VolumeExclOverstorey * puWeight;
                VolumeOverstorey += aggTree.VolumeOverstorey * puWeight;
                VolumeRetention += aggTree.VolumeRetention * puWeight;

                // Species codes come from the prediction unit's whole tree collection, not from
                // the aggregates for this period.
                speciesCodes.UnionWith(predictionUnit.Trees.Select(t => t.Species));

                // Basal area weighted means count each unit with weight times basal area. Example:
                // two units of weight 0.5 with basal area 20 and 10 and mean age 60 and 30 give
                // 0.5*60*20 + 0.5*30*10 = 750. BasalArea = 15, so MeanAgeTotal = 750 / 15 = 50.
                totalAgeWeight += (puWeight * aggTree.MeanAgeTotal * aggTree.BasalArea);
                // The age excluding overstorey is weighted by total basal area minus overstorey
                // basal area. The diameter and height means in the next lines use
                // BasalAreaExclOverstorey directly.
                totalAgeWeightExclOverstorey += (puWeight * aggTree.MeanAgeTotalExclOverstorey * (aggTree.BasalArea - aggTree.BasalAreaOverstorey));
                diameterDGVOverstoreyWeight += puWeight * aggTree.MeanDiameterDGVOverstorey * aggTree.BasalAreaOverstorey;
                diameterDGVExclOverstoreyWeight += puWeight * aggTree.MeanDiameterDGVExclOverstorey * aggTree.BasalAreaExclOverstorey;
                dgExclOverstoreyWeight += puWeight * aggTree.MeanDiameterDGExclOverstorey * aggTree.BasalAreaExclOverstorey;
                heightOverstoreyWeight += puWeight * aggTree.MeanHeightOverstorey * aggTree.BasalAreaOverstorey;
                heightExclOverstoreyWeight += puWeight * aggTree.MeanHeightExclOverstorey * aggTree.BasalAreaExclOverstorey;
                heightWeightTotal += puWeight * aggTree.MeanHeightAll * aggTree.BasalArea;
                // basalArea already contains the unit weight, so this term has the same form as
                // the terms above it.
                diamterDgvWeight += aggTree.MeanDiameterDGV * basalArea;

                // Closure is only computed for units with basal area. Because it is weighted by
                // weighted basal area, units without trees neither add to the mean nor dilute it.
                if (basalArea > 0)
                {
                    closureWeight += CommonForestModels.Closure.CalculateClosure(predictionUnit, period, before, aggTree, period2) * basalArea;
                }

                // Plot types are flags. A unit flagged Saplings adds sapling means weighted by its
                // main sapling or all sapling count, and adds its weight to mainSaplingCount. Only
                // units without the Saplings flag but with Trees add to youngStandCount.
                if ((plotType & PlotTypes.Saplings) > 0)
                {
                    totalHeightSaplingWeight += (puWeight * aggTree.MeanHeightArithmeticSaplings * aggTree.NoOfMainSaplings);
                    totalAgeSaplingWeight += (puWeight * aggTree.MeanAgeMainSaplings * aggTree.NoOfMainSaplings);
                    totalHeightAllSaplingWeight += (puWeight * aggTree.MeanHeightArithmeticAllSaplings * aggTree.NoOfSaplings);
                    totalDiameterSaplingWeight += (puWeight * aggTree.MeanDiameterArithmeticAllSaplings * aggTree.NoOfSaplings);

                    mainSaplingCount += puWeight;
                }
                else if ((plotType & PlotTypes.Trees) > 0)
                {
                    youngStandCount += puWeight;
                }
            }

            // The double.Epsilon test guards the divisions. When total basal area is zero, these
            // four means keep their initial zero.
            if (BasalArea > double.Epsilon)
            {
                MeanAgeTotal = totalAgeWeight / BasalArea;
                MeanHeightAll = heightWeightTotal / BasalArea;
                MeanDiameterDGVAll = diamterDgvWeight / BasalArea;
                // Closure is rounded to one decimal, matching its NumberOfDecimals attribute.
                // Example: closureWeight 12.34 over basal area 10 gives 1.234, stored as 1.2.
                Closure = Math.Round(closureWeight / BasalArea, 1);
            }

            SpeciesRichness = speciesCodes.Count;

            // The same guard applies to the means divided by basal area excluding overstorey.
            if (BasalAreaExclOverstorey > double.Epsilon)
            {
                MeanAgeTotalExclOverstorey = totalAgeWeightExclOverstorey / BasalAreaExclOverstorey;
                MeanDiameterDGVExclOverstorey = diameterDGVExclOverstoreyWeight / BasalAreaExclOverstorey;
                MeanDiameterDgExclOverstorey = dgExclOverstoreyWeight / BasalAreaExclOverstorey;
                MeanHeightExclOverstorey = heightExclOverstoreyWeight / BasalAreaExclOverstorey;
            }

            // Main sapling means divide the weighted height and age sums by the weighted main
            // sapling stem total. This only happens when the unit has sapling plots and some main
            // saplings.
            if (PlotTypes.HasFlag(PlotTypes.Saplings) && NoOfStemsMainSaplings > 0)
            {
                MeanHeightMainSaplings = totalHeightSaplingWeight / NoOfStemsMainSaplings;
                MeanAgeMainSaplings = totalAgeSaplingWeight / NoOfStemsMainSaplings;
                MeanAgeTotalExclOverstorey = youngStandCount * MeanAgeTotalExclOverstorey + mainSaplingCount * MeanAgeMainSaplings;
            }

            // All-sapling arithmetic means use the total sapling stem count as divisor, so they
            // can have values even when there are no main saplings.
            if (PlotTypes.HasFlag(PlotTypes.Saplings) && NoOfStemsSaplings > 0)
            {
                MeanHeightArithmeticAllSaplings = totalHeightAllSaplingWeight / NoOfStemsSaplings;
                MeanDiameterArithmeticAllSaplings = totalDiameterSaplingWeight / NoOfStemsSaplings;
            }

            // The overstorey divisor is total minus non-overstorey basal area. If it is not
            // positive, overstorey height and dgv stay zero.
            overstoreyWeight += BasalArea - BasalAreaExclOverstorey;
            if (overstoreyWeight > 0)
            {
                MeanHeightOverstorey = heightOverstoreyWeight / overstoreyWeight;
                MeanDiameterDGVOverstorey = diameterDGVOverstoreyWeight / overstoreyWeight;
            }

            // Counts trees below the understorey diameter limit from the control table, using 8.0
            // when there is no control table.
            setNumberOfSmallTrees(treatmentUnit, period, ct?.MaxDiameterUnderstorey ?? 8.0);

            SiteIndexPine = 0.0;
            SiteIndexSpruce = 0.0;
            SiteIndexBreeded = 0.0;

            // In the second pass, each prediction unit's weight counts toward pine or spruce
            // according to its dominant conifer, and the three site indices are summed weighted by
            // unit weight.
            double pineCount = 0.0;
            double spruceCount = 0.0;

            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                PredictionUnit.Period predAttribute = before ? predictionUnit.BeforeArray[period] : predictionUnit.AfterArray[period];

                // Any dominant code other than Pine counts toward spruceCount.
                if (predAttribute.DominantPineOrSpruce == SpeciesGroupCode.Pine)
                {
                    pineCount += predictionUnit.Weight;
                }
                else
                {
                    spruceCount += predictionUnit.Weight;
                }

                SiteIndexPine += predictionUnit.Weight * predAttribute.SiteIndexPine;
                SiteIndexSpruce += predictionUnit.Weight * predAttribute.SiteIndexSpruce;
                SiteIndexBreeded += predictionUnit.Weight * predAttribute.SiteIndexBreeded;
            }

            // The spruce site index is used only when spruce-dominated weight strictly exceeds
            // pine-dominated weight, so a tie goes to pine. Example: weights 0.6 pine and 0.4
            // spruce select SiteIndexPine.
            SiteIndex = spruceCount > pineCount ? SiteIndexSpruce : SiteIndexPine;

            // Dominant species is derived from this object's summed species values, so it must
            // follow the first pass. 800 is the conifer criterion used when there is no control
            // table.
            DominantSpecies = CommonForestModels.DominantSpecies.GetDominantSpecies(this, ct == null ? 800 : ct.ConiferCriteria);

            // The unit is waiting when any prediction unit with sapling plots in its before state
            // for this period holds a tree whose residual category for the period has bit 16 set.
            // The before array is read whatever the before flag says.
            var deadWood = treatmentUnit.PredictionUnits.Any(p => p.BeforeArray[period].PlotType.HasFlag(PlotTypes.Saplings) && p.Trees.Any(t => ((int)t.TreeCategoryResidualArray[period] & 16) > 0));
            WaitingState = deadWood;
            // getRegenerationSpecies reads DominantSpecies and NoOfStems, both set above. If it
            // returns Unknown, the site's site index species is used instead, and that result in
            // turn fills an unknown dominant species.
            RegenerationSpecies = getRegenerationSpecies(treatmentUnit, period);
            if (RegenerationSpecies == SpeciesGroupCode.Unknown)
            {
                RegenerationSpecies = treatmentUnit.SiteData.SiteIndexSpecies;
            }
            if (DominantSpecies == SpeciesGroupCode.Unknown)
            {
                DominantSpecies = RegenerationSpecies;
            }

            SiteIndexManagement = treatmentUnit.SiteData.SiteIndexManagement;

            // The base minimum final felling age reads SiteIndexManagement, SiteIndex,
            // RegenerationSpecies, SpeciesVolume and Volume, so it must come after all of them. It
            // is null for the after state or without a control table, and MinFinalFellingAge then
            // becomes 0 instead of being adjusted.
            MinFinalFellingAgeNoAdjustment = getMinBaseFinalFellingAge(treatmentUnit, period, before, ct);
            MinFinalFellingAge = MinFinalFellingAgeNoAdjustment == null ? 0 : MinimumFinalFellingAge.CalculateAdjustedFellingAge((double)MinFinalFellingAgeNoAdjustment, ct);
            // Period 0 records its own value as the initial one. Later periods copy
            // MinFinalFellingAge from the before result stored for period 0.
            if (period == 0)
            {
                InitialMinFinalFellingAge = MinFinalFellingAge;
            }
            else
            {
                var f = treatmentUnit.GetBefore(0);
                InitialMinFinalFellingAge = f.MinFinalFellingAge;
            }

            // Dominant height and the estimated site index are only computed when there is
            // non-overstorey basal area. Otherwise they keep their defaults of 0 or null.
            if (BasalAreaExclOverstorey > double.Epsilon)
            {
                Dictionary<PredictionUnit, List<Tree>> dominantTrees = CommonForestModels.DominantHeight.GetValidTrees(DominantSpecies, treatmentUnit, period, before);
                DominantHeightFromTrees = CommonForestModels.DominantHeight.CalculateDominantHeight(DominantSpecies, this, treatmentUnit.PredictionUnits, before, period, dominantTrees);
                DominantHeightFromHgv = CommonForestModelCalculator.DominantHeightFromHgv(this);
                // The hgv-based estimate is used only when it has a value, a control table exists
                // and that table does not ask for tree-based dominant height. In every other case
                // the tree-list value is used.
                DominantHeight = DominantHeightFromHgv.HasValue && ct != null && !ct.DominantHeightTypeTrees ? DominantHeightFromHgv.Value : DominantHeightFromTrees;
                // The estimated site index is computed only for the before state and stays null
                // for the after state.
                SiteIndexH = before ? ProductionModel.SiteIndexH100.CalculateSIH(this, treatmentUnit, period, true, dominantTrees) : null;
            }

            // Without a control table, fixed default thresholds are used for first thinning.
            FirstThinningThresholds ft = ct == null ? new FirstThinningThresholds(1600, 1800, 0) : ct.FirstThinningThresholds;

            // Relative age is only computed when the mean age is positive and a base felling age
            // exists; otherwise it is 0. The out value is not used here.
            double relativeAge = MeanAgeTotalExclOverstorey > 0 && MinFinalFellingAgeNoAdjustment != null ? RelativeAge.GetRelativeAge(treatmentUnit, period, MeanAgeTotalExclOverstorey, MinFinalFellingAgeNoAdjustment, RegenerationSpecies, out double totalAgeRelationAsBasalAreaWeightedAverage) : 0.0;
            // The thinning count uses the unit's current period rather than the requested period.
            // The stand qualifies only when the count is zero.
            var yts = ThinningGuideBase.GetNumberOfThinnings(treatmentUnit, ft, treatmentUnit.CurrentPeriod, relativeAge) == 0;
            // isYoungStand returns null when there is no control category, and GetValueOrDefault
            // turns that into false.
            YoungStandNotThinned = isYoungStand(treatmentUnit, period).GetValueOrDefault() && yts;
            // Stand age depends on MeanAgeTotalExclOverstorey and NoOfStems from above and on
            // stand ages stored for the previous period.
            StandAge = getStandAge(treatmentUnit, period, before);
            Generation = treatmentUnit.Generation;

            // Negative totals or mean ages are only rejected after every value has been derived,
            // and the message includes the unit description. When this exception is thrown, the
            // constructor produces no object.
            if (this.BasalArea < 0)
            {
                throw new ArgumentException("Invalid Total Basal Area: " + treatmentUnit.Description);
            }
            if (this.NoOfStems < 0)
            {
                throw new ArgumentException("Invalid No of Stems: " + treatmentUnit.Description);
            }
            if (this.Volume < 0)
            {
                throw new ArgumentException("Invalid Volume: " + treatmentUnit.Description);
            }
            if (this.MeanAgeTotal < 0)
            {
                throw new ArgumentException("Invalid Mean Age Total: " + treatmentUnit.Description);
            }
            if (this.MeanAgeTotalExclOverstorey < 0)
            {
                throw new ArgumentException("Invalid Mean Age Total Excl Overstorey: " + treatmentUnit.Description);
            }
        }

        /// <summary>
        /// Sums stems and basal area of trees thinner than maxDiameter. Only prediction units whose
        /// before plot type includes Trees, and only their TreesOnly lists, are used. Each tree
        /// counts with its stems in the period times unit weight times tree expansion factor.
        /// Example: with an 8 cm limit, a 5 cm tree with 100 stems in a unit of weight 0.5 and
        /// factor 1 adds 50 stems, and 50 times its basal area before the unit conversion.
        /// </summary>
        void setNumberOfSmallTrees(TreatmentUnit tu, int period, double maxDiameter)
        {
            double stems = 0.0;
            double basalArea = 0.0;
            foreach (var pu in tu.PredictionUnits.Where(s => s.Before.PlotType.HasFlag(PlotTypes.Trees)))
            {
                foreach (Tree tree in pu.Trees.TreesOnly)
                {
                    if (tree.Diameter < maxDiameter)
                    {
                        double val = tree.StemsArray[period] * pu.Weight * pu.TreeExpansionFactor;
                        stems += val;
                        basalArea += val * tree.BasalArea;
                    }
                }
            }

            StemsUnderstorey = stems;
            BasalAreaUnderstorey = basalArea * 0.0001; // cm2/ha => m2/ha
        }

        /// <summary>
        /// Years since regeneration, chosen by a chain of cases. Period 0 before uses the initial
        /// age from site data, or the mean age when none is given, and no stems means 0. An after
        /// state with a regeneration treatment in this period gets the seedling age for planting (2
        /// when unset) and the mean age for other regeneration. Otherwise, the previous period's
        /// after stand age grows by the years between the periods, minus any regeneration year
        /// offset.
        /// </summary>
        private double getStandAge(TreatmentUnit treatmentUnit, int period, bool before)
        {
            if (period == 0 && before)
            {
                return treatmentUnit.SiteData == null || treatmentUnit.SiteData.InitialAgeTotal == null ? MeanAgeTotalExclOverstorey : treatmentUnit.SiteData.InitialAgeTotal.Value;
            }
            else if (NoOfStems < double.Epsilon)
            {
                return 0;
            }

            // For the before state the search starts one period earlier, because treatments of the
            // current period are not yet applied. The code below treats -1 from Find as no match.
            int planting = treatmentUnit.Treatments.Find(period - (before ? 1 : 0), TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration);
            if (!before && treatmentUnit.Treatments[period].Any(t => TreatmentCollection.IsRegeneration(t.TreatmentType)))
            {
                Treatment regTreatment = treatmentUnit.Treatments[period].First(t => TreatmentCollection.IsRegeneration(t.TreatmentType));
                if (regTreatment.TreatmentType == TreatmentType.Planting)
                {
                    return regTreatment.SeedlingAge ?? 2;
                }
                else
                {
                    return MeanAgeTotalExclOverstorey;
                }
            }

            int fikaTreatment = treatmentUnit.Treatments.Find(period - (before ? 1 : 0), TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
            // A final felling was found (index 0 or more), with either no regeneration found or a
            // regeneration index greater than the felling's, and the mean age is near zero. In
            // that case the stand counts as cleared and its age is 0.
            if (fikaTreatment >= 0 && (planting == -1 || planting > fikaTreatment) && MeanAgeTotalExclOverstorey <= double.Epsilon)
            {
                return 0;
            }

            // The after state of period 0 has no earlier period to add years to, so it reuses the
            // before value for the same period.
            if (period == 0 && !before)
            {
                return treatmentUnit.GetBefore(period).StandAge;
            }

            double regenerationOffset = 0.0;
            // The year offset of the previous period's regeneration treatment is subtracted only
            // when both searches returned 0.
            if (fikaTreatment == 0 && planting == 0)
            {
                Treatment regOperation = treatmentUnit.Treatments[period - 1].First(t => TreatmentCollection.IsRegeneration(t.TreatmentType));
                if (regOperation != null)
                {
                    regenerationOffset = regOperation.YearOffset;
                }
            }

            // Example: GetYear gives 15 for this period and 10 for the previous one, the offset is
            // 0 and the previous after stand age is 30, so the stand age is 30 + 5 = 35.
            double standAge = treatmentUnit.GetYear(period) - treatmentUnit.GetYear(period - 1) - regenerationOffset;
            double previousStandAge = treatmentUnit.GetAfter(period - 1).StandAge;
            return previousStandAge + standAge;
        }

        /// <summary>
        /// Returns the regeneration species from the first source that gives an answer. It first
        /// tries the site data sources, then a regeneration treatment found from this period on.
        /// Next, if there was no clear-fell, it tries the last stored ForestData since the previous
        /// final felling. Last comes the dominant species, searching earlier before results when it
        /// is unknown or a clear-fell occurred.
        /// </summary>
        private SpeciesGroupCode getRegenerationSpecies(TreatmentUnit treatmentUnit, int period)
        {
            bool clearfell = treatmentUnit.Treatments.FindTreatment(period, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, 1) != null;
            // The site-level sources are consulted only after a final felling in the after state,
            // or in early periods that have no stems.
            if ((clearfell && !this._before) || (period <= 2 && !(this.NoOfStems > 0)))
            {
                if (treatmentUnit.SiteData.RegenerationSpecies != SpeciesGroupCode.Unknown)
                {
                    return treatmentUnit.SiteData.RegenerationSpecies;
                }
                var regSpc = hasAnotherOriginalSiSpecies(treatmentUnit);
                if (regSpc != null)
                {
                    return regSpc.Value;
                }
            }

            // The regeneration treatment's details decide the species; a treatment without details
            // falls through to the next source.
            Treatment regenOperation = treatmentUnit.Treatments.FindTreatment(period, TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.Sowing | TreatmentType.ExtensiveRegeneration, period + 5, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
            if (regenOperation != null && regenOperation.RegenerationDetails != null)
            {
                return regenOperation.RegenerationDetails.SpeciesGroup;
            }

            if (!clearfell)
            {
                ForestData parentForest = getPreviousForestData(treatmentUnit, period);
                if (parentForest != null && parentForest.RegenerationSpecies != SpeciesGroupCode.Unknown)
                {
                    return parentForest.RegenerationSpecies;
                }
            }

            // Searching back from the previous period returns the latest stored dominant species
            // that is known, and Unknown when none is.
            if (DominantSpecies == SpeciesGroupCode.Unknown || clearfell)
            {
                for (int i = period - 1; i >= 0; i--)
                {
                    if (treatmentUnit.GetResult(i) == null)
                    {
                        continue;
                    }

                    foreach (ForestData forestData in treatmentUnit.GetResult(i).Before<ForestData>())
                    {
                        if (forestData.DominantSpecies != SpeciesGroupCode.Unknown)
                        {
                            return forestData.DominantSpecies;
                        }
                    }
                }

                return SpeciesGroupCode.Unknown;
            }

            return DominantSpecies;
        }

        /// <summary>
        /// Returns the original site index species from stand object data only when that data
        /// exists, the species is known and it differs from the site's current site index species.
        /// Otherwise it returns null so the caller moves on to its next source.
        /// </summary>
        private SpeciesGroupCode? hasAnotherOriginalSiSpecies(TreatmentUnit treatmentUnit)
        {
            if (treatmentUnit.StandObjectData != null && treatmentUnit.StandObjectData.SiteIndexSpeciesOriginal != null && treatmentUnit.StandObjectData.SiteIndexSpeciesOriginal != SpeciesGroupCode.Unknown 
                && (treatmentUnit.StandObjectData.SiteIndexSpeciesOriginal != treatmentUnit.SiteData.SiteIndexSpecies))
            {
                return treatmentUnit.StandObjectData.SiteIndexSpeciesOriginal.Value;
            }
            return null;
        }

        /// <summary>
        /// Walks back from the period before currentPeriod and returns the first stored ForestData,
        /// preferring a period's after result over its before result. The lower bound comes from
        /// the index Find returns for the last final felling. With no felling (-1) the walk
        /// continues down to period 0. Periods without a result are skipped, and null is returned
        /// when nothing is found.
        /// </summary>
        private ForestData getPreviousForestData(TreatmentUnit treatmentUnit, int currentPeriod)
        {
            int prevFikaPeriod = treatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
            // Example: CurrentPeriod 6 with Find returning 2 gives a lower bound of 4, so with
            // currentPeriod 6 only period 5 is visited.
            int lowestPeriodIndex = prevFikaPeriod == -1 ? -1 : Math.Max(-1, treatmentUnit.CurrentPeriod - prevFikaPeriod);
            for (int i = currentPeriod - 1; i > lowestPeriodIndex; i--)
            {
                if (treatmentUnit.GetResult(i) == null)
                {
                    continue;
                }

                if (treatmentUnit.GetResult(i).ContainsAfter(typeof(ForestData)))
                {
                    IEnumerable<ForestData> fikaResult = treatmentUnit.GetResult(i).After<ForestData>();
                    if (fikaResult.Any())
                    {
                        return fikaResult.First();
                    }
                }
                if (treatmentUnit.GetResult(i).ContainsBefore(typeof(ForestData)))
                {
                    IEnumerable<ForestData> fikaResult = treatmentUnit.GetResult(i).Before<ForestData>();
                    if (fikaResult.Any())
                    {
                        return fikaResult.First();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A stand is young only when all four control-table conditions hold: mean age below the
        /// maximum age, relative age below the maximum relative age, and height excluding
        /// overstorey within the minimum and maximum heights. If MinFinalFellingAge is null,
        /// relativeAge is null, the lifted comparison yields false, and the result is false.
        /// </summary>
        private bool? isYoungStand(TreatmentUnit treatmentUnit, int period)
        {
            IControlCategory controlCategory = treatmentUnit.GetTreatmentControlCategory(period);
            if (controlCategory == null)
            {
                return null;
            }

            TreatmentModelControlTable ct = (TreatmentModelControlTable)controlCategory.GetControlTable(typeof(TreatmentModelControlTable));

            double? relativeAge = MeanAgeTotalExclOverstorey / (MinFinalFellingAge * 1.1);
            bool youngStand = MeanAgeTotalExclOverstorey < ct.YoungStandMaxAge && relativeAge < ct.YoungStandMaxRelativeAge && MeanHeightExclOverstorey >= ct.YoungStandMinHeight && MeanHeightExclOverstorey <= ct.YoungStandMaxHeight;
            return youngStand;
        }

        /// <summary>
        /// Returns null for the after state or without a control table. Otherwise it adjusts the
        /// site index as ct.UseSIManagement selects and looks up the base age from the regeneration
        /// species, species volumes and total volume.
        /// </summary>
        private double? getMinBaseFinalFellingAge(TreatmentUnit treatmentUnit, int period, bool before, TreatmentModelControlTable ct)
        {
            if (!before)
            {
                return null;
            }

            if (ct == null)
            {
                return null;
            }

            var setIndex = MinimumFinalFellingAge.GetAdjustedSiteIndex(SiteIndexManagement, SiteIndex, ct.UseSIManagement);
            return MinimumFinalFellingAge.GetBaseMinimumFinalFellingAge(treatmentUnit, RegenerationSpecies, setIndex, SpeciesVolume, Volume, period, ct.MinFinalFellingAges);
        }
        /// <summary>
        /// Uses the same guards and site index adjustment as getMinBaseFinalFellingAge, but asks
        /// for the adjusted minimum age and also passes the control table.
        /// </summary>
        private double? getMinAdjustedFinalFellingAge(TreatmentUnit treatmentUnit, int period, bool before, TreatmentModelControlTable ct)
        {
            if (!before)
            {
                return null;
            }

            if (ct == null)
            {
                return null;
            }

            var setIndex = MinimumFinalFellingAge.GetAdjustedSiteIndex(SiteIndexManagement, SiteIndex, ct.UseSIManagement);
            return MinimumFinalFellingAge.GetAdjustedMinimumFinalFellingAge(treatmentUnit, ct, RegenerationSpecies, setIndex, SpeciesVolume, Volume, period, ct.MinFinalFellingAges);
        }

        #endregion

        #region public

        /// <summary>
        /// Unit-level plot types for the chosen state. IsEstablishedForest and the sapling means
        /// depend on this value.
        /// </summary>
        [DisplayName("Plot Types"), Description("Types of plots")]
        public PlotTypes PlotTypes { get; private set; }

        /// <summary>
        /// The setter is private, so only the constructor assigns the value. It comes from
        /// DominantSpecies.GetDominantSpecies, or from the regeneration species when that returns
        /// Unknown.
        /// </summary>
        [Unit("species")]
        [DisplayName("Dominant Species")]
        [DisplayNameShort("Dom species")]
        [Description("Dominant species")]
        [MandatoryProperty]
        public SpeciesGroupCode DominantSpecies
        {
            get { return _dominantSpecies; }
            private set { _dominantSpecies = value; }
        }

        private SpeciesGroupCode _dominantSpecies;

        /// <summary>
        /// Holds the pine or the spruce value, depending on which dominant conifer covers more
        /// prediction unit weight.
        /// </summary>
        [DbObjectLegacyNames("SiteIndex")]
        [DisplayName("SIS (projected)")]
        [DisplayNameShort("SIS proj")]
        [Description("Site Index determined from site index factor, and possibly projected according to climate change model")]
        [Unit("H100 m")]
        [NumberOfDecimals(2)]
        [System.ComponentModel.Browsable(true)]
        public double SiteIndex { get; private set; }

        /// <summary>
        /// A sum of weight times each unit's site index with no division by total weight, so it is
        /// a weighted mean only when the unit weights sum to one.
        /// </summary>
        [Browsable(false)]
        public double SiteIndexPine { get; private set; }

        [Browsable(false)]
        public double SiteIndexSpruce { get; private set; }

        [DisplayName("SIS (breeded)")]
        [DisplayNameShort("SIS (breeded)")]
        [Description("Site Index used for calculating growth of breeded species (includes climate effect if applied)")]
        [Unit("H100 m")]
        [NumberOfDecimals(2)]
        [Browsable(false)]
        public double SiteIndexBreeded { get; private set; }

        /// <summary>
        /// Null for after-state records and whenever there is no basal area excluding overstorey.
        /// </summary>
        [DisplayName("SIH (estimated)")]
        [DisplayNameShort("SIH (estimated)")]
        [Description("Site index calculated with site index equations for height development of dominant trees (test release). H100, for birch H50 . Requires dominant species has >= 70 % of basal area.")]
        [Unit("m")]
        [NumberOfDecimals(2)]     
        public double? SiteIndexH { get; private set; }

        [DisplayName("SI Management")]
        [DisplayNameShort("SI Management")]
        [Description("Site index for management to be used when calculating LSÅ.")]
        [Unit("m")]
        [NumberOfDecimals(2)]
        public double? SiteIndexManagement { get; private set; }

        /// <summary>
        /// In period 0 this equals MinFinalFellingAge. Later periods copy it from the before result
        /// stored for period 0.
        /// </summary>
        [DisplayName("Initial Min Final Felling Age")]
        [DisplayNameShort("Initial Min FF Age")]
        [Description("Initial Min Final Felling Age")]
        [Unit("yrs")]
        [NumberOfDecimals(1)]
        [MandatoryProperty]
        public double? InitialMinFinalFellingAge { get; private set; }

        /// <summary>
        /// Set to 0, not null, when no base age could be found, for example in after-state records.
        /// </summary>
        [DisplayName("Min Final Felling Age")]
        [DisplayNameShort("Min FF Age")]
        [Description("Min Final Felling Age")]
        [Unit("yrs")]
        [NumberOfDecimals(1)]
        [MandatoryProperty]
        public double? MinFinalFellingAge { get; private set; }

        /// <summary>
        /// Null for after-state records and when there is no control table.
        /// </summary>
        [DisplayName("Min Final Felling Age No Adjustment")]
        [DisplayNameShort("Min FF Age No Adjustment")]
        [Description("Min Final Felling Age Without Rotation Age Adjustment Factor And Final Felling Delay")]
        [Unit("yrs")]
        [NumberOfDecimals(1)]
        [MandatoryProperty]
        public double? MinFinalFellingAgeNoAdjustment { get; private set; }

        /// <summary>
        /// Holds either DominantHeightFromHgv or DominantHeightFromTrees, as chosen by the control
        /// table's DominantHeightTypeTrees setting.
        /// </summary>
        [Description("Dominant height based on 100 largest trees/ha of dominant species")]
        [Unit("m")]
        [NumberOfDecimals(2)]
        public double DominantHeight { get; private set; }

        [Description("Dominant height estimated from hgv")]
        [Unit("m")]
        [NumberOfDecimals(2)]
        public double? DominantHeightFromHgv { get; private set; }

        [Description("Dominant height calculated from tree list")]
        [Unit("m")]
        [NumberOfDecimals(2)]
        public double DominantHeightFromTrees { get; private set; }

        /// <summary>
        /// Basal area weighted across prediction units, and 0 when the basal area excluding
        /// overstorey is zero.
        /// </summary>
        [DisplayName("Mean Age (excl overstorey)")]
        [DisplayNameShort("Age")]
        [Description("Mean total age for non-overstorey trees (basal area weighted if established stand, arithmetic of main saplings if young stand")]
        [Unit("yrs")]
        [NumberOfDecimals(1)]
        [MandatoryProperty]
        public double MeanAgeTotalExclOverstorey { get; private set; }

        [DisplayName("Mean Age (all trees, always basal area weighted)")]
        [Description("Basal area weighted mean age all trees. ")]
        [Unit("yrs")]
        [NumberOfDecimals(1)]
        public double MeanAgeTotal { get; private set; }

        [Browsable(true)]
        [DisplayName("Mean Age Main Saplings")]
        [Description("Mean age of main saplings, arithmetic (m)")]
        [Unit("yrs")]
        [NumberOfDecimals(1)]
        public double MeanAgeMainSaplings { get; private set; }

        [DisplayName("Mean Age Biological (incl overstorey)")]
        [Browsable(false)]
        [Description("Mean biological age = mean age adjusted by the system to account for climate effect or fertilization (basal area weighted)")]
        [Unit("yrs")]
        [NumberOfDecimals(1)]
        public double BiologicalMeanAgeTotal { get; private set; }

        [DisplayName("Mean Age Biological (excl overstorey)")]
        [Description("Mean biological age för non-overstorey trees. Biological age = age adjusted by the system to account for climate effect or fertilization (basal area weighted)")]
        [Unit("yrs")]
        [NumberOfDecimals(1)]
        [Browsable(false)]
        public double BiologicalMeanAgeTotalExclOverstorey { get; private set; }

        [Unit("cm")]
        [Browsable(false)]
        [DbObjectLegacyNames("BasalAreaWeightedMeanDiameterAll")]
        [Description("Mean diameter for all trees (dgv)")]
        [NumberOfDecimals(1)]
        public double MeanDiameterDGVAll { get; private set; }

        [Unit("cm")]
        [DisplayName("Dgv Overstorey")]
        [DbObjectLegacyNames("BasalAreaWeightedMeanDiameterOverstorey")]
        [Description("Mean diameter for overstorey trees (dgv)")]
        [NumberOfDecimals(1)]
        public double MeanDiameterDGVOverstorey { get; private set; }

        [Unit("cm")]
        [DisplayName("Dgv")]
        [DbObjectLegacyNames("BasalAreaWeightedMeanDiameterExclOverstorey")]
        [Description("Mean diameter for non-overstorey trees (dgv)")]
        [NumberOfDecimals(1)]
        public double MeanDiameterDGVExclOverstorey { get; private set; }

        [Unit("cm")]
        [DisplayName("Dg Excl Overstorey (arithmetic)")]
        [Description("Mean diameter (dg) for all trees except overstorey trees")]
        [Browsable(false)]
        [NumberOfDecimals(1)]
        public double MeanDiameterDgExclOverstorey { get; private set; }

        [Unit("cm")]
        [DisplayName("Mean Diameter All Saplings (arithmetic)")]
        [Description("Arithmetic mean diameter for all saplings")]
        [Browsable(false)]
        [NumberOfDecimals(1)]
        public double MeanDiameterArithmeticAllSaplings { get; private set; }

        [Unit("cm")]
        [DisplayName("Mean Diameter Excl Overstorey (arithmetic)")]
        [Description("Arithmetic mean diameter for all trees except overstorey trees")]
        [Browsable(false)]
        [NumberOfDecimals(1)]
        public double MeanDiameterArithmeticExclOverstorey { get; private set; }

        [Unit("m")]
        [Description("Arithmetic mean height of trees ")]
        [NumberOfDecimals(1)]
        [Browsable(false)]
        public double ArithmeticMeanHeightTotal { get; private set; }

        [Unit("m")]
        [DisplayName("Mean Height Main Saplings (arithmetic)")]
        [Description("Arithmetic mean height for main saplings")]
        [Browsable(true)]
        [NumberOfDecimals(1)]
        public double MeanHeightMainSaplings { get; private set; }

        [Unit("m")]
        [DisplayName("Mean Height All Saplings (arithmetic)")]
        [Description("Arithmetic mean height for all saplings")]
        [Browsable(true)]
        [NumberOfDecimals(1)]
        public double MeanHeightArithmeticAllSaplings { get; private set; }

        /// <summary>
        /// Unlike its neighbours, this property has a protected setter, so a derived class can also
        /// assign it.
        /// </summary>
        [Unit("m")]
        [DisplayName("Hgv")]
        [Description("Mean height for non-overstorey trees (hgv)")]
        [NumberOfDecimals(1)]
        public double MeanHeightExclOverstorey { get; protected set; }

        [Unit("m")]
        [DisplayName("Hgv Overstorey")]
        [Description("Mean height for overstorey trees (hgv)")]
        [NumberOfDecimals(1)]
        public double MeanHeightOverstorey { get; private set; }

        [Unit("m")]
        [Browsable(false)]
        [Description("Mean height all trees (hgv)")]
        [NumberOfDecimals(1)]
        public double MeanHeightAll { get; private set; }

        [Unit("m2/ha")]
        [DisplayName("Basal area (incl overstorey)")]
        [DisplayNameShort("G incl os")]
        [DbObjectLegacyNames("TotalBasalArea")]
        [Description("Basal area (incl overstorey)")]
        [NumberOfDecimals(4)]
        public double BasalArea { get; private set; }

        [Unit("m2/ha")]
        [DisplayName("Basal area (excl overstorey)")]
        [DisplayNameShort("G excl os")]
        [DbObjectLegacyNames("TotalBasalAreaExclOverstorey")]
        [Description("Basal area (excl overstorey)")]
        [NumberOfDecimals(2)]
        [Browsable(true)]
        [MandatoryProperty]
        public double BasalAreaExclOverstorey { get; private set; }

        /// <summary>
        /// Computed on each read rather than stored, so it always matches the two stored totals.
        /// Example: 15 total and 12 excluding overstorey give 3.
        /// </summary>
        [Unit("m2/ha")]
        [DisplayName("Basal area (overstorey)")]
        [DisplayNameShort("G os")]
        [Description("Basal area (overstorey)")]
        [NumberOfDecimals(2)]
        [Browsable(true)]
        public double BasalAreaOverstorey { get { return BasalArea - BasalAreaExclOverstorey; } }

        /// <summary>
        /// Built on the previous period's after value, so it accumulates across periods.
        /// </summary>
        [Unit("yrs")]
        [DisplayName("Stand Age")]
        [DisplayNameShort("Stand Age")]
        [Description("Years since regeneration")]
        [NumberOfDecimals(1)]
        public double StandAge { get; private set; }

        [DbObjectLegacyNames("TotalVolumeMerch")]
        [DisplayName("Volume (incl overstorey)")]
        [DisplayNameShort("V (incl overst)")]
        [Description("Volume (incl overstorey)")]
        [Unit("m3sk/ha")]
        [NumberOfDecimals(2)]
        [MandatoryProperty]
        public double Volume { get; private set; }

        [DisplayName("Volume overstorey")]
        [DisplayNameShort("V overst")]
        [Description("Volume overstorey (incl retention)")]
        [Unit("m3sk/ha")]
        [NumberOfDecimals(2)]
        public double VolumeOverstorey { get; private set; }

        [DisplayName("Volume retention")]
        [DisplayNameShort("V retention")]
        [Description("Volume retention")]
        [Unit("m3sk/ha")]
        [NumberOfDecimals(2)]
        public double VolumeRetention { get; private set; }

        [DisplayName("Volume (excl overstorey)")]
        [DisplayNameShort("V (excl overst)")]
        [Description("Volume (excl overstorey)")]
        [Unit("m3sk/ha")]
        [NumberOfDecimals(2)]
        [MandatoryProperty]
        public double VolumeExclOverstorey { get; private set; }

        [DbObjectLegacyNames("TotalVolume8cmDbhMerch")]
        [DisplayName("Volume >= 8cm dbh (incl overstorey)")]
        [DisplayNameShort("V >= 8cm dbh")]
        [Description("Volume of trees >= 8 cm dbh (incl overstorey)")]
        [Unit("m3sk/ha")]
        [NumberOfDecimals(2)]
        [MandatoryProperty]
        public double Volume8cmDbh { get; private set; }

        [Browsable(false)]
        public double MeanAgeMainStemsElfving { get; private set; }

        [Browsable(false)]
        public double MeanHeightMainStemsElfving { get; private set; }

        [Browsable(false)]
        public double BasalAreaSqr { get; private set; }

        [DisplayName("Stems")]
        [DisplayNameShort("N")]
        [Description("Stem density (all trees)")]
        [Unit("Trees/ha")]
        [NumberOfDecimals(1)]
        [MandatoryProperty]
        public double NoOfStems { get; private set; }

        /// <summary>
        /// Unlike the first-pass totals, each tree here is also multiplied by the tree expansion
        /// factor, and only trees below the understorey diameter limit are counted.
        /// </summary>
        [Unit("Trees/ha")]
        [DisplayName("Understorey Stems")]
        [Browsable(true)]
        [Description("Number of understorey trees in established stands")]
        [NumberOfDecimals(1)]
        [MandatoryProperty]
        public double StemsUnderstorey { get; private set; }

        [Unit("Trees/ha")]
        [DisplayName("Understorey Basal Area")]
        [NumberOfDecimals(1)]
        [Browsable(false)]
        [Description("Basal area of understorey trees in established stands")]

        public double BasalAreaUnderstorey { get; private set; }

        [DisplayName("Stems")]
        [DisplayNameShort("N")]
        [Description("Stem density (excl overstorey trees)")]
        [Unit("Trees/ha")]
        [NumberOfDecimals(1)]
        [Browsable(false)]
        public double NoOfStemsExclOverstorey { get; private set; }

        [Description("Stem density for saplings")]
        [DisplayName("Stems Saplings")]
        [DisplayNameShort("N sapl")]
        [Browsable(false)]
        [Unit("Trees/ha")]
        [NumberOfDecimals(1)]
        public double NoOfStemsSaplings { get; private set; }

        [Description("Stem density for main saplings")]
        [DisplayName("Stems Main Saplings")]
        [Browsable(false)]
        [DisplayNameShort("N main sapl")]
        [Unit("Trees/ha")]
        [NumberOfDecimals(1)]
        public double NoOfStemsMainSaplings { get; private set; }

        /// <summary>
        /// Has a public setter and is not assigned by the constructor, so it stays null until other
        /// code sets it.
        /// </summary>
        [DisplayName("Priority Factor Thinning")]
        [Description("Priority factor for thinning (RegWise)")]
        [Browsable(false)]
        public double? PriorityThinningRegWise { get; set; }

        [DisplayName("Priority Factor Final Felling")]
        [Description("Priority factor for final felling (RegWise)")]
        [Browsable(false)]
        public double? PriorityFinalFellingRegWise { get; set; }

        /// <summary>
        /// Public and not assigned by the constructor, so it stays false until other code sets it.
        /// </summary>
        [DisplayName("Wind Throw")]
        [Browsable(false)]
        [Description("")]
        public bool WindThrow { get; set; }

        [DisplayName("Wind Throw Proportion")]
        [Browsable(false)]
        [Description("")]
        public double WindThrowProportion { get; set; }

        /// <summary>
        /// Public setter, although the constructor already assigns the rounded weighted closure.
        /// </summary>
        [DisplayName("Closure")]
        [Browsable(true)]
        [Description("Closure (sv. Slutenhet). Calculated per prediction unit and aggregated to a weighted average")]
        [NumberOfDecimals(1)]
        public double Closure { get; set; }

        /// <summary>
        /// The count of distinct species codes, stored as a double.
        /// </summary>
        [Unit("species'")]
        [DisplayName("Species Richness")]
        [Browsable(true)]
        [Description("The number of unique species' within a treatment unit. Uncommen species' are often grouped into categories, as a result, this value will often be underestimated.")]
        [NumberOfDecimals(2)]
        public double SpeciesRichness { get; private set; }

        [Unit("m2/ha")]
        [DisplayName("Species Basal Area (incl overst)")]
        [DisplayNameShort("G species")]
        [Description("Basal area per species incl overstorey")]
        [NumberOfDecimals(1)]
        [Browsable(false)]
        public SpeciesCollection SpeciesBasalArea { get; private set; }

        [Unit("m2/ha")]
        [DisplayName("Species Basal Area (excl overst)")]
        [Description("Basal area per species excl overstorey")]
        [Browsable(false)]
        public SpeciesCollection SpeciesBasalAreaExclOverstorey { get; private set; }

        [Unit("m3sk/ha")]
        [DisplayName("Species Volume")]
        [DisplayNameShort("V species incl os")]
        [Description("Volume per species including overstorey trees")]
        [Browsable(false)]
        public SpeciesCollection SpeciesVolume { get; private set; }

        [Unit("m3/ha")]
        [DisplayName("Species Basal Area (excl overst)")]
        [Description("Volume per species excl overstorey")]
        [Browsable(false)]
        public SpeciesCollection SpeciesVolumeExclOverstorey { get; private set; }

        [Unit("trees/ha")]
        [DisplayName("Species Stems")]
        [DisplayNameShort("N species")]
        [Description("Stem density per species (all trees)")]
        [Browsable(false)]
        public SpeciesCollection SpeciesNoOfStems { get; private set; }

        /// <summary>
        /// Comes from the fallback chain in getRegenerationSpecies, then the site's site index
        /// species when that chain gives Unknown.
        /// </summary>
        [Unit("species")]
        [DisplayName("Regeneration Species")]
        [DisplayNameShort("Reg species")]
        [Description("Species of the last regeneration")]
        public SpeciesGroupCode RegenerationSpecies { get; private set; }

        /// <summary>
        /// True when any sapling-plot prediction unit holds a tree with the residual category bit
        /// tested in the constructor.
        /// </summary>
        [DisplayName("Waiting State")]
        [Description("Stand currently in waiting state")]
        public bool WaitingState { get; private set; }

        /// <summary>
        /// Copied from the treatment unit when the record is built and not updated afterward.
        /// </summary>
        [DisplayName("Generation")]
        [Description("The growth cycle iteration of a stand, from planting (or regeneration) to final felling.")]
        public int Generation { get; private set; }

        [Browsable(false)]
        public SpeciesCollection SpeciesNoOfStemsSaplings { get; private set; }

        [Browsable(false)]
        public SpeciesCollection SpeciesNoOfStemsMainSaplings { get; private set; }

        /// <summary>
        /// True only when isYoungStand holds and the thinning guide counts no thinnings for the
        /// first-thinning thresholds.
        /// </summary>
        [Browsable(false)]
        public bool YoungStandNotThinned { get; private set; }

        /// <summary>
        /// Derived from PlotTypes on each read: true when the unit's plots include the Trees flag.
        /// </summary>
        [Browsable(false)]
        public bool IsEstablishedForest { get { return PlotTypes.HasFlag(PlotTypes.Trees); } }

        /// <summary>
        /// Sets a property by name through SetProperty, bypassing the private setters of the typed
        /// properties.
        /// </summary>
        public void SetPropertyValue(string propertyName, double value)
        {
            SetProperty.SetPropertyValue(this, propertyName, value);
        }
        #endregion

        #region internal

        /// <summary>
        /// MemberwiseClone copies every scalar and only the references of the collections.
        /// Reassigning each species collection from its own Clone() keeps the copy from holding the
        /// original's collection references.
        /// </summary>
        internal ForestData Clone()
        {
            ForestData b = (ForestData)this.MemberwiseClone();
            b.SpeciesBasalArea = this.SpeciesBasalArea.Clone();
            b.SpeciesBasalAreaExclOverstorey = this.SpeciesBasalAreaExclOverstorey.Clone();
            b.SpeciesNoOfStems = this.SpeciesNoOfStems.Clone();
            b.SpeciesNoOfStemsSaplings = this.SpeciesNoOfStemsSaplings.Clone();
            b.SpeciesNoOfStemsMainSaplings = this.SpeciesNoOfStemsMainSaplings.Clone();
            b.SpeciesVolume = this.SpeciesVolume.Clone();
            b.SpeciesVolumeExclOverstorey = this.SpeciesVolumeExclOverstorey.Clone();
            return b;
        }

        #endregion

        #region IClonable Members
        /// <summary>
        /// The explicit ICloneable member returns the typed internal Clone as object.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }


        #endregion
    }
}
