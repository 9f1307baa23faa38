/*
 * Decides whether a treatment unit may be fertilized and, if so, applies the fertilization by
 * simulating on copies. Fertilize clones the configuration and the unit, then grows one copy two
 * periods to choose the eligible prediction units. For each chosen unit it works out target
 * volumes one and two periods ahead. It then grows a second copy period by period until every
 * chosen unit reaches both targets. The periods found drive LinearPeriodInterpolation on the real
 * unit for the next two periods. Finally a fertilization treatment is recorded and a Fertilizer
 * instance is registered as a growth adjuster, which re-sorts trees between the fertilization and
 * activation periods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.Forest.Interpolation;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Instances are created only by addTreatments and keep the window in which AdjustGrowth acts;
    /// the static members do the eligibility checks and the simulation.
    /// </summary>
    public class Fertilizer : TreatmentUnit.IGrowthAdjuster, ICloneable
    {
        private readonly int _fertilizationPeriod;
        private readonly int _activationPeriod;
        /// <summary>
        /// Original GUIDs of the fertilized prediction units, taken from the keys of the E5 target
        /// dictionary.
        /// </summary>
        private IList<Guid> _predictionUnitGuids;

        private Fertilizer(int fertilizationPeriod, int activationPeriod, IList<Guid> predictionUnitGuids)
        {
            _fertilizationPeriod = fertilizationPeriod;
            _activationPeriod = activationPeriod;
            _predictionUnitGuids = predictionUnitGuids;
        }

        /// <summary>
        /// Returns true as soon as any one prediction unit passes the site check at the given
        /// period, and false for a unit with no prediction units.
        /// </summary>
        public static bool CheckSiteRestrictions(TreatmentUnit treatmentUnit, int period, MinMax siteIndex)
        {
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
                if (CheckSiteRestrictions(predictionUnit, period, siteIndex))
                    return true;

            return false;
        }

        /// <summary>
        /// Peat sites are always rejected. Otherwise the site index after the period must lie in
        /// the inclusive range; for example Min 20 and Max 28 accept 20 and 28 but not 29.
        /// </summary>
        private static bool CheckSiteRestrictions(PredictionUnit predictionUnit, int period, MinMax siteIndex)
        {
            if (predictionUnit.SiteData.Peat)
                return false;

            PredictionUnit.Period p = predictionUnit.AfterArray[period];
            return p.SiteIndex >= siteIndex.Min && p.SiteIndex <= siteIndex.Max;
        }

        /// <summary>
        /// Passes if any single prediction unit passes. Called separately, this check and the site
        /// check may be satisfied by different units.
        /// </summary>
        public static bool CheckStandRestrictions(TreatmentUnit treatmentUnit, int period, double minConiferProportion, double meanHeightLimit)
        {
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
                if (CheckStandRestrictions(predictionUnit, period, minConiferProportion, meanHeightLimit))
                    return true;

            return false;
        }

        /// <summary>
        /// Passes when the conifer proportion after the period reaches the minimum and the
        /// basal-area-weighted mean height of the counted trees reaches the limit.
        /// </summary>
        private static bool CheckStandRestrictions(PredictionUnit predictionUnit, int period, double minConiferProportion, double meanHeightLimit)
        {
            TreeCollection.AggregatedValues treesAfter = predictionUnit.Trees.GetAfter(period);

            double sumDomHgvWeightedBasalArea = 0;
            double sumDomHgvWeightedBasalAreaWithTrees = 0;

            foreach (Tree tree in predictionUnit.Trees)
            {
                // Counts only trees whose residual category ranks below OutsideAisle in enum order
                // and that are not overstorey trees in that period.
                if ((int)tree.TreeCategoryResidualArray[period] < (int)TreeCategoryType.OutsideAisle && !tree.IsOverstoreyTree(period))
                {
                    // The weight is residual stems times basal area, so a tree with no residual
                    // stems adds nothing to either sum.
                    double basalAreaWeighted = tree.StemsResidualArray[period] * tree.BasalAreaArray[period];
                    sumDomHgvWeightedBasalArea += basalAreaWeighted;
                    sumDomHgvWeightedBasalAreaWithTrees += tree.HeightArray[period] * basalAreaWeighted;
                }
            }

            // With no weight the mean is taken as 0, which avoids dividing by zero. For example,
            // weights 2 and 1 with heights 150 and 120 give (300 + 120) / 3 = 140.
            double meanDominantHeightWeightedBasalArea = sumDomHgvWeightedBasalArea < Double.Epsilon ? 0 : sumDomHgvWeightedBasalAreaWithTrees / sumDomHgvWeightedBasalArea;

            // Example: a limit of 12 is compared as 120, so the mean of 140 passes. With no
            // counted trees the mean is 0, which passes only for a limit of 0 or less.
            return treesAfter.ConiferProportion >= minConiferProportion && meanDominantHeightWeightedBasalArea >= meanHeightLimit * 10; // heights are dec. by 10 in treemanager
        }

        /// <summary>
        /// Checks the unit at its current period.
        /// </summary>
        public static bool IsFertilizationApplicable(TreatmentUnit treatmentUnit, double meanHeightLimit, double minConiferProportion, MinMax siteIndex)
        {
            return IsFertilizationApplicable(treatmentUnit, treatmentUnit.CurrentPeriod, meanHeightLimit, minConiferProportion, siteIndex);
        }

        /// <summary>
        /// Unlike calling the two public checks one after the other, both checks here must hold for
        /// the same prediction unit.
        /// </summary>
        public static bool IsFertilizationApplicable(TreatmentUnit treatmentUnit, int period, double meanHeightLimit, double minConiferProportion, MinMax siteIndex)
        {
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
                if (CheckSiteRestrictions(predictionUnit, period, siteIndex) && CheckStandRestrictions(predictionUnit, period, minConiferProportion, meanHeightLimit))
                    return true;

            return false;
        }

        /// <summary>
        /// Will add a fertilization treatment to units that satisfy the conditions (in {TreatmentModelControlTable}). The effect of
        /// the delayed onset of growth is estimated by extrapolating each unit to a target volume (which is the volume of the unit in
        /// period+1), four years after the period of fertilization, and by adjusting the age of the unit to fit the extrapolated volume
        /// (for the periods minus-one and minus-two, relative to the target). 
        /// </summary>
        public static bool Fertilize(TreatmentUnit treatmentUnit, IControlCategory us)
        {
            int currentPeriod = treatmentUnit.CurrentPeriod;
            // Works on a clone of the configuration, because getProductionConfig changes its
            // production table and the engine copy is built from that clone.
            IControlCategory forcedConfig = us.Clone();
            ProductionModelControlTable productionConfig = getProductionConfig(forcedConfig);
            TreatmentEngine tEngineCopy = copyTreatmentEngine(forcedConfig);

            // Grow the copy one period and determine growth effect of the fertilization
            Dictionary<Guid, double> targetVolE5, targetVolE;
            // Treatment settings are read from the original configuration. The engine grows its
            // own clone of the unit, so treatmentUnit itself is not changed here.
            int pUnitCount = calculateGrowthEffect(tEngineCopy, treatmentUnit, us, currentPeriod, out targetVolE5, out targetVolE);
            // No eligible prediction unit: nothing is applied and the unit stays untouched.
            if (pUnitCount == 0)
                return false;

            Dictionary<Guid, int> periodTargetMetE5 = new Dictionary<Guid, int>();
            Dictionary<Guid, int> periodTargetMetE = new Dictionary<Guid, int>();
            int pUnitCounterE5 = 0, pUnitCounterE = 0;
            // A second clone starts again at the current period and is grown until the targets are
            // met.
            TreatmentUnit tUnitCopy = treatmentUnit.Clone();
            // If the targets cannot be reached, returns false before treatmentUnit is changed. A
            // true result means every key of targetVolE5 has an entry in both period dictionaries,
            // so the indexer lookups below succeed.
            if (!growToTargetVolume(treatmentUnit, tEngineCopy, pUnitCount, pUnitCounterE5, pUnitCounterE, tUnitCopy, targetVolE5, periodTargetMetE5, targetVolE, periodTargetMetE))
                return false;

            // Example: fertilization in period 4 gives activation period 7, so the adjuster is
            // active in periods 5, 6 and 7.
            int activationPeriod = currentPeriod + 3; // four years after the period of fertilization

            // Only units chosen in calculateGrowthEffect are interpolated. Each of the next two
            // periods is skipped when it lies at or beyond MaxPeriod.
            foreach (PredictionUnit pUnit in treatmentUnit.PredictionUnits)
            {
                if (targetVolE5.ContainsKey(pUnit.OriginalPredictionUnitGuid))
                {
                    // Matched to the grown copy through OriginalPredictionUnitGuid, the key used
                    // in all the dictionaries.
                    PredictionUnit copy = tUnitCopy.PredictionUnits.GetByOriginalGuid(pUnit.OriginalPredictionUnitGuid);

                    // Period -1, relative to the target (E5)
                    if (currentPeriod + 1 < treatmentUnit.MaxPeriod)
                        LinearPeriodInterpolation.Interpolate(pUnit, copy, periodTargetMetE5[pUnit.OriginalPredictionUnitGuid], currentPeriod + 1, targetVolE5[pUnit.OriginalPredictionUnitGuid], activationPeriod, productionConfig.AgeSetting);

                    // Period -2, relative to the target
                    if (currentPeriod + 2 < treatmentUnit.MaxPeriod)
                        LinearPeriodInterpolation.Interpolate(pUnit, copy, periodTargetMetE[pUnit.OriginalPredictionUnitGuid], currentPeriod + 2, targetVolE[pUnit.OriginalPredictionUnitGuid], activationPeriod, productionConfig.AgeSetting);
                }
            }

            // The treatment is recorded only after interpolation has adjusted the units.
            addTreatments(treatmentUnit, currentPeriod, targetVolE5, activationPeriod);
            return true;
        }

        /// <summary>
        /// Returns the same table it modified; Fertilize reads AgeSetting from it for the
        /// interpolation.
        /// </summary>
        private static ProductionModelControlTable getProductionConfig(IControlCategory us)
        {
            // The caller passes a cloned config, so forcing ingrowth off and deterministic mortality
            // does not alter the caller's settings.
            IControlCategory config = us;
            ProductionModelControlTable productionConfig = (ProductionModelControlTable)config.GetControlTable(typeof(ProductionModelControlTable));
            productionConfig.IngrowthModel = IngrowthModelType.None; // Just in case, otherwise we could add new and it would calculate on that in the growth
            productionConfig.MortalityModel = MortalityModelType.Deterministic;
            return productionConfig;
        }

        /// <summary>
        /// Builds a plain TreatmentEngine, or a ClimateTreatmentEngine when the configuration
        /// applies a climate response, so the copies grow under the configuration's climate
        /// setting.
        /// </summary>
        private static TreatmentEngine copyTreatmentEngine(IControlCategory us)
        {
            ClimateModelControlTable climateConfig = (ClimateModelControlTable)us.GetControlTable(typeof(ClimateModelControlTable));
            if (!climateConfig.ApplyClimateResponse)
                return new TreatmentEngine(us, null, null);
            else
                return new ClimateTreatmentEngine(us);
        }

        /// <summary>
        /// Applies the adjustment treatment to each fertilized prediction unit and sums their
        /// weights as treated area. It then records one treatment on the unit and registers the
        /// growth adjuster.
        /// </summary>
        private static void addTreatments(TreatmentUnit treatmentUnit, int currentPeriod, Dictionary<Guid, double> targetVolE5, int activationPeriod)
        {
            Treatment trForAdjustments = new Treatment(TreatmentType.Fertilization, new Treatment.FertilizationTreatmentDetails(false));

            double fertilizedArea = 0;
            foreach (PredictionUnit pUnit in treatmentUnit.PredictionUnits)
            {
                if (targetVolE5.ContainsKey(pUnit.OriginalPredictionUnitGuid))
                {
                    pUnit.UpdateAfter(trForAdjustments);
                    // Only fertilized units add to the area; for example, weights 0.6 and 0.3 out
                    // of three units give 0.9.
                    fertilizedArea += pUnit.Weight;
                }
            }

            Treatment tr = new Treatment(TreatmentType.Fertilization, new Treatment.FertilizationTreatmentDetails(false));
            // The treated area is set on the treatment added to the list, not on the per-unit
            // adjustment treatment.
            tr.TreatedArea = fertilizedArea;
            treatmentUnit.Treatments.Add(tr);
            treatmentUnit.UpdateAfter();

            // The adjuster keeps the fertilization and activation periods that AdjustGrowth uses
            // as its window.
            treatmentUnit.AddGrowthAdjuster(new Fertilizer(currentPeriod, activationPeriod, new List<Guid>(targetVolE5.Keys)));
        }

        /// <summary>
        /// Grows tUnitCopy one period at a time. For each eligible unit it records the first period
        /// in which the unit's volume before treatment reaches each target. The counters arrive at
        /// zero and count the units whose target is met.
        /// </summary>
        private static bool growToTargetVolume(TreatmentUnit treatmentUnit, TreatmentEngine tEngineCopy, int pUnitCount, int pUnitCounterE5, int pUnitCounterE, TreatmentUnit tUnitCopy, Dictionary<Guid, double> targetVolE5, Dictionary<Guid, int> periodTargetMetE5, Dictionary<Guid, double> targetVolE, Dictionary<Guid, int> periodTargetMetE)
        {
            // Hard stop for the copy: three times MaxPeriod but at least 40, e.g. 60 for MaxPeriod
            // 20 and 40 for MaxPeriod 10.
            int maxPeriodLimit = Math.Max(treatmentUnit.MaxPeriod * 3, 40);
            while (pUnitCounterE5 < pUnitCount || pUnitCounterE < pUnitCount) // when everyone is satisfied
            {
                if (tUnitCopy.CurrentPeriod >= maxPeriodLimit)
                    return false;

                // When the copy reaches its last period, MaxPeriod is raised by 10 so growth can
                // go on up to the hard stop.
                if (tUnitCopy.CurrentPeriod == tUnitCopy.MaxPeriod - 1)
                    tUnitCopy.IncreaseMaxPeriod(tUnitCopy.MaxPeriod + 10); // this can go on for as long as it wants until it hits the limit

                double volBefore = tUnitCopy.After.Volume;
                tEngineCopy.Grow(tUnitCopy);
                // Gives up as soon as the new period starts with less volume than the previous
                // period ended with.
                if (tUnitCopy.Before.Volume < volBefore) // growth has stopped
                    return false;

                foreach (PredictionUnit pUnit2 in tUnitCopy.PredictionUnits)
                {
                    if (targetVolE5.ContainsKey(pUnit2.OriginalPredictionUnitGuid))
                    {
                        // The ContainsKey guards keep only the first period in which a target is
                        // met and stop a unit from being counted twice.
                        if (pUnit2.Trees.Before.Volume >= targetVolE5[pUnit2.OriginalPredictionUnitGuid] && !periodTargetMetE5.ContainsKey(pUnit2.OriginalPredictionUnitGuid))
                        {
                            periodTargetMetE5.Add(pUnit2.OriginalPredictionUnitGuid, tUnitCopy.CurrentPeriod);
                            pUnitCounterE5++;
                        }
                        if (pUnit2.Trees.Before.Volume >= targetVolE[pUnit2.OriginalPredictionUnitGuid] && !periodTargetMetE.ContainsKey(pUnit2.OriginalPredictionUnitGuid))
                        {
                            periodTargetMetE.Add(pUnit2.OriginalPredictionUnitGuid, tUnitCopy.CurrentPeriod);
                            pUnitCounterE++;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Grows a clone of the unit two periods, selects the prediction units eligible at that
        /// point and returns their number. For each selected unit it stores a target volume for
        /// period current + 1 (E5) and for period current + 2 (E).
        /// </summary>
        private static int calculateGrowthEffect(TreatmentEngine tEngine, TreatmentUnit treatmentUnit, IControlCategory us, int currentPeriod, out Dictionary<Guid, double> targetVolE5, out Dictionary<Guid, double> targetVolE)
        {
            TreatmentUnit tUnitCopy = treatmentUnit.Clone();
            // Example: current period 8 with MaxPeriod 10 raises MaxPeriod to 11, leaving three
            // periods after the current one.
            if (tUnitCopy.CurrentPeriod >= tUnitCopy.MaxPeriod - 3) // We want a few more periods in this unit to see if estimation is satisfied
                tUnitCopy.IncreaseMaxPeriod(tUnitCopy.CurrentPeriod + 3);

            for (int i = 0; i < 2; i++) // Grow two periods
                tEngine.Grow(tUnitCopy);

            TreatmentModelControlTable treatmentConfig = (TreatmentModelControlTable)us.GetControlTable(typeof(TreatmentModelControlTable));
            targetVolE5 = new Dictionary<Guid, double>();
            targetVolE = new Dictionary<Guid, double>();

            int pUnitCount = 0;
            foreach (PredictionUnit unit in tUnitCopy.PredictionUnits)
            {
                // Unit must have valid trees, nobody treated during this period, exclude saplings that will turn to trees next period (maybe not necessary in this version) and must be eligable for fertilization
                if (unit.Trees.SaplingsOnly.Count <= 0 && unit.Trees.WaitingSaplingsOnly.Count <= 0 && unit.Trees.Valid.Count > 0 &&
                    CheckSiteRestrictions(unit, tUnitCopy.CurrentPeriod, treatmentConfig.SiteIndex) && CheckStandRestrictions(unit, tUnitCopy.CurrentPeriod, treatmentConfig.MinConiferProportion, treatmentConfig.MeanHeightLimitFertilization))
                {
                    pUnitCount++;
                    // Period 0 has no earlier period, so the increment is taken over period 1
                    // instead, which keeps prev - 1 at 0.
                    int prev = currentPeriod == 0 ? currentPeriod + 1 : currentPeriod;
                    double annualVolIncrement = unit.Trees.GetBefore(prev).Volume - unit.Trees.GetAfter(prev - 1).Volume;
                    // Example: 150 before period 1, less 120 after period 0, over a five-year
                    // period gives 6 m3/ha per year.
                    annualVolIncrement /= unit.TreatmentUnit.GetPeriodLength(prev); // Counted as annual m3/ha increment
                    double growthEffect = 0, growthEffect1Period = 0;
                    FertilizationGrowth fertGrowth = new FertilizationGrowth();
                    // Returns the total effect over two periods and sets growthEffect through ref.
                    // Both values depend on the substance and amount from the treatment table.
                    double growthEffect2Periods = fertGrowth.GetTotalGrowthEffect(unit, currentPeriod, treatmentConfig.FertilizerSubstance, treatmentConfig.FertilizerAmount, annualVolIncrement, ref growthEffect, ref growthEffect1Period); // Trees after currentPeriod + 1
                    // E5 target: volume before period current + 1 plus growthEffect; for example
                    // 180 + 8 = 188.
                    targetVolE5.Add(unit.OriginalPredictionUnitGuid, unit.Trees.GetBefore(currentPeriod + 1).Volume + growthEffect);
                    // E target: volume before period current + 2 plus the two-period effect.
                    targetVolE.Add(unit.OriginalPredictionUnitGuid, unit.Trees.GetBefore(currentPeriod + 2).Volume + growthEffect2Periods);
                }
            }
            return pUnitCount;
        }

        /// <summary>
        /// Acts only in periods after the fertilization period, up to and including the activation
        /// period. There it re-sorts each unit's trees and returns true; otherwise it returns false
        /// and changes nothing.
        /// </summary>
        public bool AdjustGrowth(TreatmentUnit treatmentUnit)
        {
            if (treatmentUnit.CurrentPeriod > _fertilizationPeriod && treatmentUnit.CurrentPeriod <= _activationPeriod)
            {
                foreach (PredictionUnit pUnit in treatmentUnit.PredictionUnits)
                    pUnit.Trees.Sort(TreeCollection.SortType.After, false);

                return true;
            }
            return false;
        }

        public bool BeforeTreatment
        {
            get { return false; }
        }

        /// <summary>
        /// Shallow copy, so the GUID list is shared with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

}
