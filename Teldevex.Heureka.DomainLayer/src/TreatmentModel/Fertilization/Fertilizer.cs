/*
 * Decides whether a treatment unit qualifies for fertilization and, when applied, makes its trees
 * grow toward fertilized target volumes. Qualification is checked per prediction unit. The site
 * must not be peat, its soil moisture code must be in the allowed list and its site index must be
 * in range. The stand must have enough mean height and a large enough coniferous share of volume.
 * Fertilize grows a clone of the unit two periods, asks FertilizationGrowth for each qualifying
 * unit's effect and stores two target volumes keyed by OriginalPredictionUnitGuid, so the targets
 * still match after cloning. It then records the treatment and registers a Fertilizer as growth
 * adjuster, whose AdjustGrowth rescales each tree's volume, basal area, diameter and height in the
 * periods between fertilization and activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Runtime.Serialization.Formatters.Soap;
using Teldevex.Heureka.BaseLayer;
using System.Windows.Forms.DataVisualization.Charting;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ClimateModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization
{
    // Considers site restrictions on site index, peat, and soil moisture
    // Considers stand restrictions on Mean height, minimum proportion of coniferous stand

    public class Fertilizer : TreatmentUnit.IGrowthAdjuster, ICloneable
    {
        /// <summary>
        /// Period in which fertilization was applied; AdjustGrowth acts only in periods strictly
        /// after it and before _activationPeriod, which Fertilize sets to this value plus 3.
        /// </summary>
        private readonly int _fertilizationPeriod;
        private readonly int _activationPeriod;
        private IList<Guid> _predictionUnitGuids;
        /// <summary>
        /// Target volume per prediction unit for the first period after fertilization, keyed by
        /// OriginalPredictionUnitGuid; the constructor replaces this initial empty dictionary with
        /// the one passed in.
        /// </summary>
        private Dictionary<Guid, double> _targetVolE5 = new Dictionary<Guid, double>();
        /// <summary>
        /// Target volume per prediction unit used for the periods after the first one that follow
        /// fertilization.
        /// </summary>
        private Dictionary<Guid, double> _targetVolE = new Dictionary<Guid, double>();
        
        private const bool _oldImplemenation = false;

        #region ctor
        /// <summary>
        /// Only addTreatments creates instances; the dictionaries and list are stored by reference,
        /// not copied.
        /// </summary>
        private Fertilizer(int fertilizationPeriod, int activationPeriod, IList<Guid> predictionUnitGuids,
            Dictionary<Guid, double> targetVolE5, Dictionary<Guid, double> targetVolE)
        {
            _fertilizationPeriod = fertilizationPeriod;
            _activationPeriod = activationPeriod;
            _predictionUnitGuids = predictionUnitGuids;
            _targetVolE5 = targetVolE5;
            _targetVolE = targetVolE;
        }
        #endregion

        #region Site constraints
        /// <summary>
        /// Checks site restrictions 
        /// Limits set in control category settings
        /// </summary>
        public static bool CheckSiteRestrictions(TreatmentUnit treatmentUnit, int period, MinMax siteIndex, List<SoilMoistureType> allowedSoilMoistCodes)
        {
            // Returns true as soon as any single prediction unit passes; a unit with no prediction
            // units gives false.
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                if (checkSiteRestrictions(predictionUnit, period, siteIndex, allowedSoilMoistCodes))
                    return true;  
            }
            return false; 
        }

        /// <summary>
        /// Checks site restrictions on peat, site index and soil moisture type
        /// </summary>
        private static bool checkSiteRestrictions(PredictionUnit predictionUnit, int period, MinMax siteIndex, List<SoilMoistureType> allowedSoilMoistCodes)
        {
            if (predictionUnit.SiteData.Peat == true)
                return false;

            // A null list rejects every site, so some moisture codes must be selected for any unit
            // to qualify.
            if (allowedSoilMoistCodes == null || !allowedSoilMoistCodes.Contains(predictionUnit.SiteData.SoilMoistCode))
                return false;

            // The site index is read from the after-treatment state of the given period, so period
            // must be a valid index into AfterArray.
            PredictionUnit.Period startPeriod = predictionUnit.AfterArray[period];
            return startPeriod.SiteIndex >= siteIndex.Min && startPeriod.SiteIndex <= siteIndex.Max;
        }

        #endregion

        #region Stand constraints

        private static bool checkStandRestrictions(PredictionUnit predictionUnit, 
            int period, double minConiferProportion, bool includeContortaInConiferProportion, double meanHeightLimit )
        {
            var treeReport = predictionUnit.Trees.GetAfter(period);

            // Rejecting zero volume here also keeps the division below from dividing by zero.
            if (treeReport.VolumeExclOverstorey <= 0 ||
                treeReport.MeanHeightExclOverstorey < meanHeightLimit)
                return false;

            SpeciesCollection speciesVolume = treeReport.SpeciesVolumeExclOverstorey;
            // Larch always counts as coniferous, Contorta only when the flag is set. For example,
            // with pine 60, spruce 20, contorta 10 and total 100, the share is 0.9 with the flag
            // and 0.8 without, so a minimum of 0.85 passes only with the flag.
            double coniferousVolume = speciesVolume[SpeciesGroupCode.Pine] + speciesVolume[SpeciesGroupCode.Spruce] + speciesVolume[SpeciesGroupCode.Larch] +
                (includeContortaInConiferProportion ? speciesVolume[SpeciesGroupCode.Contorta] : 0.0);
            double totalVolume = treeReport.VolumeExclOverstorey;
            double propConiferous = coniferousVolume / totalVolume;

            return propConiferous >= minConiferProportion;
        }
        #endregion

        #region Static methods for adding fertilization

        /// <summary>
        /// Applicability check operates on entire treatment unit (site and stand restrictions per prediction unit),
        /// summing the weights of the applicable prediction units until minPropPlots is reached.
        /// </summary>
        public static bool IsFertilizationApplicable(TreatmentUnit treatmentUnit, double meanHeightLimit, double minConiferProportion,
            bool includeContortaInConiferProportion, double minPropPlots,
            MinMax siteIndex, List<SoilMoistureType> allowedSoilMoistCodes)
        {
            return IsFertilizationApplicable(treatmentUnit, treatmentUnit.CurrentPeriod, meanHeightLimit, minConiferProportion, 
                includeContortaInConiferProportion, minPropPlots, siteIndex, allowedSoilMoistCodes); 
        }

        /// <summary>
        /// Applicability check operates on entire treatment unit (site and stand restrictions per prediction unit),
        /// summing the weights of the applicable prediction units until minPropPlots is reached.
        /// </summary>
        public static bool IsFertilizationApplicable(TreatmentUnit treatmentUnit, int period, 
            double meanHeightLimit, double minConiferProportion, bool includeContortaInConiferProportion, double minPropPlots, 
            MinMax siteIndex, List<SoilMoistureType> allowedSoilMoistCodes)
        {
            // A negative period means no valid state to check, so the unit is not applicable.
            if (period < 0) return false; 
            double propValid = 0;

            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                if (checkSiteRestrictions(predictionUnit, period, siteIndex, allowedSoilMoistCodes) &&
                    checkStandRestrictions(predictionUnit, period, minConiferProportion, includeContortaInConiferProportion, meanHeightLimit))
                {
                    // Weights of passing units accumulate until minPropPlots is reached. With
                    // weights 0.3, 0.3 and 0.4 all passing and minPropPlots 0.5, it returns true
                    // after the second unit at 0.6; at least one passing unit is needed even when
                    // minPropPlots is 0.
                    propValid += predictionUnit.Weight;
                    if (propValid >= minPropPlots)
                        return true;
                }
            }
            return false;
        }

        public static bool Fertilize(TreatmentUnit treatmentUnit, IControlCategory us, AgeSettingType ageSetting)
        {
            int currentPeriod = treatmentUnit.CurrentPeriod;

            // The engine is built from the control category and uses the climate-aware variant
            // when climate response is switched on.
            TreatmentUnitEngine tUnitEngine = copyTreatmentEngine(us);
            // When no prediction unit gets a target, nothing is recorded and the unit is left
            // unchanged.
            if (calculateGrowthEffect(tUnitEngine, treatmentUnit, us, currentPeriod, out Dictionary<Guid, double> targetVolE5, out Dictionary<Guid, double> targetVolE) == 0)
                return false;

            // Activation three periods ahead makes AdjustGrowth act in periods currentPeriod+1 and
            // currentPeriod+2.
            addTreatments(treatmentUnit, currentPeriod, targetVolE5, targetVolE, currentPeriod+3);

            return true;
        }

        #region Growth distribution

        /// <summary>
        /// Distributes volume increment to the trees so that the target volume is reached.
        /// </summary>
        private static void distributeVolumeIncreaseToTrees(TreatmentUnit treatmentUnit, int targetPeriod, Dictionary<Guid, double> targetVol, int activationPeriod)
        {
            double growthEffectFactor;

            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                Guid pUnitGuid = predictionUnit.OriginalPredictionUnitGuid;
                // Prediction units without a target, such as those that failed the checks, are
                // left as the growth model produced them.
                if (targetVol.ContainsKey(predictionUnit.OriginalPredictionUnitGuid))
                {
                    double vol = predictionUnit.Trees.GetAfter(targetPeriod).Volume;
                    if (vol <= 0)
                        continue;

                    // Factor is the target over the grown volume. A target of 110 against 100
                    // gives 1.1, so each tree's volume is multiplied by 1.1.
                    growthEffectFactor = targetVol[pUnitGuid] / vol;

                    foreach (Tree tree in predictionUnit.Trees.TreesOnly)
                    {
                        // Only trees that already had stems in the previous period are scaled,
                        // since the stem form change is derived from that period.
                        if (tree.StemsArray[targetPeriod - 1] > 0)
                        {
                            applyVolumeIncreaseToTree(tree, targetPeriod, growthEffectFactor, activationPeriod);    
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scales the period's increment rather than the whole volume: with a volume of 50, a
        /// previous volume of 40 and a factor of 0.2, the new volume is 0.2·10 + 50 = 52.
        /// </summary>
        private static void applyVolumeGrowthIncreaseToTree(Tree tree, int targetPeriod, 
            double growthIncreaseFactor, int activationPeriod)
        {
            float before = getStemForm(tree, targetPeriod-1);
            float remeasured = getStemForm(tree, targetPeriod);
            float vol = tree.VolumeArray[targetPeriod];
            float oldIncr = vol - tree.VolumeArray[targetPeriod-1];
            float stemFormDelta = (remeasured - before) / oldIncr ; // Per volume increment unit
            float newVol = (float)growthIncreaseFactor * oldIncr + vol;
            float newStemForm = remeasured + stemFormDelta * (newVol - vol);
            if (newStemForm < 0) 
                newStemForm = remeasured; 
            var currentBasalareadiv20h = tree.BasalAreaArray[targetPeriod] / tree.HeightArray[targetPeriod];
            var newBasalArea = (float)Math.Sqrt(newVol * currentBasalareadiv20h / newStemForm);
            tree.DiameterArray[targetPeriod] = (float) CommonForestModels.CommonForestModelCalculator.BasalAreaToDiameter(newBasalArea);
            tree.BasalAreaArray[targetPeriod] = newBasalArea;
            tree.HeightArray[targetPeriod] = newBasalArea / currentBasalareadiv20h;
            tree.VolumeArray[targetPeriod] = newVol;

        }


        /// <summary>
        /// Keeps V = F·B·H (stem form times basal area times height) and holds the ratio r = B/H
        /// fixed. Then H = B/r, so V = F·B²/r, which gives the new basal area as B = √(V·r/F).
        /// Height follows as B/r, and the diameter comes from the basal area.
        /// </summary>
        private static void applyVolumeIncreaseToTree(Tree tree, int targetPeriod,
            double volumeIncreaseFactor, int activationPeriod)
        {
            // A zero height would divide by zero when the basal area to height ratio is formed
            // below.
            if (tree.HeightArray[targetPeriod] <= double.Epsilon)
                return;

            float before = getStemForm(tree, targetPeriod - 1);
            float remeasured = getStemForm(tree, targetPeriod);
            float vol = tree.VolumeArray[targetPeriod];
            float oldIncr = vol - tree.VolumeArray[targetPeriod - 1];

            // Stem form change per unit of last period's volume increment, extrapolated linearly
            // to the extra volume; it is zero when there was no positive increment.
            double stemFormDelta = oldIncr > 0 ? (remeasured - before) / oldIncr : 0; // Per volume increment unit

            // The whole volume is scaled, for example factor 1.1 on 0.5 gives 0.55.
            var newVol = (float)volumeIncreaseFactor * vol;
            double newStemForm = remeasured + stemFormDelta * (newVol - vol);
            // An extrapolated negative stem form falls back to the current one so the square root
            // below stays defined.
            if (newStemForm < 0) 
                newStemForm = remeasured;

            var currentBasalareadiv20h = tree.BasalAreaArray[targetPeriod] / tree.HeightArray[targetPeriod];
            var newBasalArea = (float)Math.Sqrt(newVol * currentBasalareadiv20h / newStemForm);
            tree.DiameterArray[targetPeriod] = (float)CommonForestModels.CommonForestModelCalculator.BasalAreaToDiameter(newBasalArea);
            tree.BasalAreaArray[targetPeriod] = newBasalArea;
            tree.HeightArray[targetPeriod] = newBasalArea / currentBasalareadiv20h;
            tree.VolumeArray[targetPeriod] = newVol;
        }

        /// <summary>
        /// Stem form as volume over basal area times height; a zero in either gives an infinite or
        /// undefined value.
        /// </summary>
        private static float getStemForm(Tree tree, int currentPeriod)
        { return tree.VolumeArray[currentPeriod] / (tree.BasalAreaArray[currentPeriod] * tree.HeightArray[currentPeriod]); }

        #endregion

        private static ProductionModelControlTable getProductionConfig(IControlCategory us)
        {
            // The table is taken from a clone of the control category; ingrowth is disabled and
            // mortality forced to deterministic on that table.
            ProductionModelControlTable pmct = (ProductionModelControlTable)us.Clone().GetControlTable(typeof(ProductionModelControlTable), true);
            pmct.IngrowthModel = IngrowthModelType.None;
            pmct.MortalityModel = MortalityImplementationType.Deterministic;
            return pmct;
        }

        private static TreatmentUnitEngine copyTreatmentEngine(IControlCategory us)
        {
            if (((ClimateModelControlTable)us.GetControlTable(typeof(ClimateModelControlTable), true)).ApplyClimateResponse)
            {
                return new ClimateTreatmentUnitEngine(us);
            }
            else
            {
                return new TreatmentUnitEngine(us, null, null);
            }
        }

        private static void addTreatments(TreatmentUnit treatmentUnit, int currentPeriod, Dictionary<Guid, double> targetVolE5, Dictionary<Guid, double> targetVolE, int activationPeriod) 
        {
            // This instance is handed to each targeted prediction unit's UpdateAfter, while a
            // separate instance is recorded on the treatment unit below.
            Treatment thinning = new Treatment(TreatmentType.Fertilization, new Treatment.FertilizationTreatmentDetails(false));
            double areaTreated = 0;
            foreach (PredictionUnit pUnit in treatmentUnit.PredictionUnits)
            {
                if (targetVolE5.ContainsKey(pUnit.OriginalPredictionUnitGuid))
                {
                    pUnit.UpdateAfter(thinning);
                    // Treated area is the sum of the weights of the prediction units that got a
                    // target.
                    areaTreated += pUnit.Weight;
                }
            }


            Treatment treatment = new Treatment(TreatmentType.Fertilization, new Treatment.FertilizationTreatmentDetails(false));

            treatment.TreatedArea = areaTreated;
            treatmentUnit.Treatments.Add(treatment);
            // Runs after the per-prediction-unit updates so the unit's after state reflects them.
            treatmentUnit.UpdateAfter();

            treatmentUnit.AddGrowthAdjuster(new Fertilizer(currentPeriod, activationPeriod, new List<Guid>(targetVolE5.Keys), targetVolE5, targetVolE));
        }

        /// <summary>
        /// Grows the clone period by period until every counted unit has met both its E5 and E
        /// targets, and records the period each was met. It returns false if the period cap of
        /// max(3·MaxPeriod, 40) is hit or total volume drops after a growth step. pUnitCount must
        /// equal the number of targeted units for the loop to end before the cap.
        /// </summary>
        private static bool growToTargetVolume(TreatmentUnit treatmentUnit, TreatmentUnitEngine tUnitEngineCopy, int pUnitCount,
            int pUnitCounterE5, int pUnitCounterE, TreatmentUnit tUnitCopy, Dictionary<Guid, double> targetVolE5, 
            Dictionary<Guid, int> periodTargetMetE5, Dictionary<Guid, double> targetVolE, Dictionary<Guid, int> periodTargetMetE)
        {
            int maxPeriod = Math.Max(treatmentUnit.MaxPeriod * 3, 40);
            
            while (pUnitCounterE5 < pUnitCount || pUnitCounterE < pUnitCount)
            {
                if (tUnitCopy.CurrentPeriod >= maxPeriod)
                    return false;

                // The horizon is extended by 10 periods before the clone reaches its last period.
                if (tUnitCopy.CurrentPeriod == tUnitCopy.MaxPeriod - 1)
                    tUnitCopy.IncreaseMaxPeriod(tUnitCopy.MaxPeriod + 10);
                double volPrior = tUnitCopy.After.Volume;
                tUnitEngineCopy.Grow(tUnitCopy, true);
                if (tUnitCopy.Before.Volume < volPrior)
                    return false;

                // Check target volumes
                foreach (PredictionUnit pUnit in tUnitCopy.PredictionUnits)
                {
                    if (targetVolE5.ContainsKey(pUnit.OriginalPredictionUnitGuid))
                    {
                        // Each guid is recorded once, so a counter rises only the first time a
                        // unit's volume reaches its target.
                        if (pUnit.Trees.Before.Volume >= targetVolE5[pUnit.OriginalPredictionUnitGuid] && !periodTargetMetE5.ContainsKey(pUnit.OriginalPredictionUnitGuid))
                        {
                            periodTargetMetE5.Add(pUnit.OriginalPredictionUnitGuid, tUnitCopy.CurrentPeriod);
                            pUnitCounterE5++;
                        }
                        if (pUnit.Trees.Before.Volume >= targetVolE[pUnit.OriginalPredictionUnitGuid] && !periodTargetMetE.ContainsKey(pUnit.OriginalPredictionUnitGuid))
                        {
                            periodTargetMetE.Add(pUnit.OriginalPredictionUnitGuid, tUnitCopy.CurrentPeriod);
                            pUnitCounterE++;
                        }
                    }
                }
            }

            return true; 
        }

        private static int calculateGrowthEffect(TreatmentUnitEngine tUnitEngine, TreatmentUnit treatmentUnit, 
            IControlCategory us, int currentPeriod, out Dictionary<Guid, double> targetVolE5, out Dictionary<Guid, double> targetVolE)
        {
            // Growth is simulated on a clone, and its horizon is extended to at least
            // currentPeriod+3 so the two Grow calls below have room.
            TreatmentUnit treatmentUnitCopy = treatmentUnit.Clone();
            if (treatmentUnitCopy.CurrentPeriod >= treatmentUnitCopy.MaxPeriod - 3)
                treatmentUnitCopy.IncreaseMaxPeriod(treatmentUnitCopy.CurrentPeriod + 3);

            // Two growth steps give the clone unfertilized before-states for currentPeriod+1 and
            // currentPeriod+2, which the targets below build on.
            for (int i = 0; i < 2; i++)
                tUnitEngine.Grow(treatmentUnitCopy, true);

            int pUnitCount = 0;
            TreatmentModelControlTable cc = (TreatmentModelControlTable)us.GetControlTable(typeof(TreatmentModelControlTable), true);
            targetVolE5 = new Dictionary<Guid, double>();
            targetVolE = new Dictionary<Guid, double>();

            foreach (PredictionUnit predictionUnit in treatmentUnitCopy.PredictionUnits)
            {
                // Units with saplings or waiting saplings, or without valid trees, get no target.
                if (predictionUnit.Trees.SaplingsOnly.Count > 0 || predictionUnit.Trees.WaitingSaplingsOnly.Count > 0 || predictionUnit.Trees.Valid.Count <= 0)
                    continue;

                // Implicit selection which fertilization plots to keep
                if (checkSiteRestrictions(predictionUnit, treatmentUnitCopy.CurrentPeriod, cc.SiteIndex, cc.FertilizerSoilMoistCodes.SelectedItems) &&
                    checkStandRestrictions(predictionUnit, treatmentUnitCopy.CurrentPeriod, cc.MinConiferProportion, cc.IncludeContortaInConiferProportion, cc.MeanHeightLimitFertilization))
                {
                    pUnitCount++;

                    // Period 0 is shifted to 1 so that period-1 remains a valid index.
                    int period = currentPeriod == 0 ? currentPeriod + 1 : currentPeriod;
                    double volPre = predictionUnit.Trees.GetBefore(period).Volume - predictionUnit.Trees.GetAfter(period - 1).Volume;
                    // Increment from the after-state of the previous period to the before-state of
                    // this one, turned into a yearly rate; for example, 120 − 100 over a 5-year
                    // period gives 4.
                    volPre /= predictionUnit.TreatmentUnit.GetPeriodLength(period);

                    double e5 = 0; double e6 = 0;
                    
                    Heureka.DomainLayer.ProductionModel.FertilizationGrowth fert = new Heureka.DomainLayer.ProductionModel.FertilizationGrowth();
                    double volEffect = fert.GetTotalGrowthEffect(predictionUnit, currentPeriod, 
                        cc.FertilizerSubstance, cc.FertilizerAmount, volPre, ref e5, ref e6);
                    
                    // E5 target is the unfertilized volume one period ahead plus e5, for example
                    // 150 + 6 = 156; the E target two periods ahead adds the total effect.
                    targetVolE5.Add(predictionUnit.OriginalPredictionUnitGuid, predictionUnit.Trees.GetBefore(currentPeriod + 1).Volume + e5);
                    targetVolE.Add(predictionUnit.OriginalPredictionUnitGuid, predictionUnit.Trees.GetBefore(currentPeriod + 2).Volume + volEffect);
                    
                }
            }
            // Count of units given targets; zero makes Fertilize return without treating.
            return pUnitCount;
        }

        #endregion

        #region IGrowthAdjuster_Members

        public bool AdjustGrowth(TreatmentUnit treatmentUnit)
        {
            int index;
            // index is filled by FindTreatment for the felling-type flags and compared as a period
            // against CurrentPeriod.
            treatmentUnit.Treatments.FindTreatment(TreatmentType.Thinning | TreatmentType.FinalFelling | TreatmentType.OtherFelling | TreatmentType.Selection | TreatmentType.FinalFellingSeedTrees | TreatmentType.RemovalOfOverstorey, out index);
            int difference = treatmentUnit.CurrentPeriod - index;
            // Because the values are integers, this skips adjustment only when CurrentPeriod −
            // index equals _fertilizationPeriod + 1.
            if (difference > _fertilizationPeriod && difference - _fertilizationPeriod < 2)
                return false;

            // With _fertilizationPeriod 4 and _activationPeriod 7, adjustment happens in periods 5
            // and 6 only.
            if (treatmentUnit.CurrentPeriod > _fertilizationPeriod && treatmentUnit.CurrentPeriod < _activationPeriod)
            {
                // The first period after fertilization uses the E5 targets, and any later period
                // uses the E targets.
                Dictionary<Guid, double> targetVol = treatmentUnit.CurrentPeriod == _fertilizationPeriod + 1 ? _targetVolE5 : _targetVolE;
                distributeVolumeIncreaseToTrees(treatmentUnit, treatmentUnit.CurrentPeriod, targetVol, _activationPeriod);
                // Trees are re-sorted after their diameters and volumes were rewritten.
                foreach(PredictionUnit pUnit in treatmentUnit.PredictionUnits)
                    pUnit.Trees.Sort(TreeCollection.SortType.After, false);

                return true;
            }
            else
                return false;
        }

        public bool BeforeTreatment { get { return false; } }

        #endregion

        public object Clone()
        {
            // MemberwiseClone is shallow, so the copy shares the target dictionaries and guid list
            // with this instance.
            return this.MemberwiseClone();
        }
    }

}
