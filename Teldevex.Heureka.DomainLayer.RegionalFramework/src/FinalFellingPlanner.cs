/*
 * Plans and executes the final fellings of one period against a volume target. Execute first
 * counts the volume already harvested this period. It then may force fellings through
 * EnforcedFinalFelling, ranks the eligible classes with prioritize, fills the rest of the target
 * in that order with allocateFinalFellings and fells the chosen list in applyFinalFellings. This
 * sequence runs twice from one seed. The first run uses clones to measure actual harvest against
 * standing volume and derive a correction factor. The second run works on the real classes with
 * that factor and writes to the output pane.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.LandUse;
using Teldevex.Heureka.DomainLayer.ProductionModel.Storm;
using Teldevex.Heureka.DomainLayer.RegionalFramework.LandUse;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class FinalFellingPlanner : PlannerBase
    {
        private readonly bool _enforceFinalFelling;
        private readonly double _minSpruce;
        private readonly List<double> _periodLength;
        /// <summary>
        /// Regenerated area per soil moisture class, keyed 0 to 2 by the constructor.
        /// allocateFinalFellings resets and refills it, and
        /// RegenerationPlanner.CalculateRegenerationAreas receives it.
        /// </summary>
        private IDictionary<int, double> _regenerationAreaPerSoilMoistureClass = new Dictionary<int, double>();

        public double TotalFinalFellingVolumeTarget { get; set; }

        public FinalFellingPlanner(SimulationControlTable configuration, TreatmentUnitEngine treatmentUnitEngine, bool verboseOutput, Random random, List<double> periodLength, double minSpruce)
            : base(configuration, treatmentUnitEngine, verboseOutput, random)
        {
            _enforceFinalFelling = configuration.EnforceFinalFelling;
            _minSpruce = minSpruce;
            _periodLength = periodLength;
            for (int i = 0; i < 3; i++)
            {
                _regenerationAreaPerSoilMoistureClass.Add(i, 0.0);
            }
        }

        /// <summary>
        /// Chooses the priority function by Configuration.ClearcutPriority; any value other than
        /// the two named cases falls back to relative growth.
        /// </summary>
        public double GetPriority(TreatmentClass treatmentClass)
        {
            switch (Configuration.ClearcutPriority)
            {
                case ClearcutPriorityFunction.GrowthDifferenceToNormalProduction:
                    return PriorityFunctionGrowthDifference(treatmentClass);

                case ClearcutPriorityFunction.WindthrowRisk:
                    return StormLagergren.PriorityFunctionWindThrowRisk(treatmentClass.TreatmentUnit);

                default:
                    return PriorityFunctionRelativeGrowth(treatmentClass);
            }
        }

        /// <summary>
        /// A null or negative user value means no user target. The target then becomes total
        /// production minus thinning volume, taking the actual thinning volume when known and its
        /// target otherwise, e.g. 1 000 minus a thinning target of 300 gives 700. A null value
        /// compares false against 0.0, so only the HasValue test catches it.
        /// </summary>
        public void SetHarvestVolumeTarget(double? userDefinedHarvestVolumeTarget, double totalProductionVolume, ThinningPlanner tp)
        {
            TotalFinalFellingVolumeTarget = userDefinedHarvestVolumeTarget < 0.0 || !userDefinedHarvestVolumeTarget.HasValue
                ? totalProductionVolume - (tp.TotalThinningVolumeActual ?? tp.TotalThinningVolumeTarget)
                : userDefinedHarvestVolumeTarget.Value;
        }

        /// <summary>
        /// Eligibility for priority-based felling. It rejects checkerboard units, classes already
        /// treated or wind thrown this period, units final felled fewer than three periods ago,
        /// stands below the minimum relative age and stands thinned fewer than MinIntervalTreatment
        /// years ago.
        /// </summary>
        private bool checkConstraints(TreatmentClass aTClass)
        {
            TreatmentUnit aTUnit = aTClass.TreatmentUnit;
            if (aTUnit.TreatmentUnitType == TreatmentUnitType.Checkerboard)
            {
                return false;
            }
            if (aTClass.ExecutedTreatment != TreatmentType.None)
            {
                return false;
            }
            if (aTClass.WindThrownTreatment != WindThrowTreatment.NoWindThrow)
            {
                return false;
            }
            int clearcutPeriod = aTClass.GetLastPeriod(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
            // A non-negative period means an earlier felling was found; felled in period 3 and now
            // in period 5 gives 2, which is too recent.
            if (clearcutPeriod >= 0 && aTUnit.CurrentPeriod - clearcutPeriod < 3)
            {
                return false;
            }
            if (aTClass.RelativeAge < Configuration.MinRelativeAgeFinalFelling)
            {
                return false;
            }
            // With no recorded thinning the value is null and the check passes.
            double? treatmentInterval = aTClass.TreatmentUnit.Treatments.GetYearsSinceLastTreatment(TreatmentType.Thinning, null);
            if (treatmentInterval != null && treatmentInterval.Value < Configuration.MinIntervalTreatment)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a new collection of the eligible classes with PrioritizingFactor set, ordered by
        /// SortByPriority; allocateFinalFellings takes them in this order.
        /// </summary>
        public TreatmentClassCollection prioritize(TreatmentClassCollection treatmentClassCollection)
        {
            TreatmentClassCollection priorizedTClasses = new TreatmentClassCollection();

            foreach (TreatmentClass aTClass in treatmentClassCollection)
            {
                if (checkConstraints(aTClass) && aTClass.WindThrownTreatment == WindThrowTreatment.NoWindThrow)
                {
                    // During the first PriorityFunctionPeriods periods the precalculated final
                    // felling priority is used instead of evaluating GetPriority.
                    aTClass.PrioritizingFactor = aTClass.CurrentPeriod < Configuration.PriorityFunctionPeriods ? aTClass.PrecalculatedPriorities.FinalFelling : GetPriority(aTClass);

                    priorizedTClasses.Add(aTClass);
                }
            }

            priorizedTClasses.SortByPriority();
            return priorizedTClasses;
        }

        public override void Execute(TreatmentClassCollection aTClassCollection)
        {
            TreatmentClassCollection allTreatmentClasses = new TreatmentClassCollection();
            // Checkerboard children and units not eligible for treatments are left out of
            // planning, but their volume still counts in getTotalEnforcedFellingVolumeThisPeriod,
            // which gets the full collection.
            allTreatmentClasses.AddRange(aTClassCollection.Where(t => !t.TreatmentUnit.CheckerboardChild && t.TreatmentUnit.IsEligibleForTreatments()));

            // Nothing to plan when no unit qualifies; the priority-period test below reads the
            // first element, so it needs at least one.
            if (allTreatmentClasses.Count == 0)
            {
                return;
            }

            StringBuilder sbTreated = new StringBuilder();
            // Volume already committed this period seeds each pass's running total, so the target
            // covers only what remains.
            double totalEnforcedFellingVolumeThisPeriod = getTotalEnforcedFellingVolumeThisPeriod(aTClassCollection);
            double maxArea = IntensiveFertilizationPlanner.GetMaxFertilizationArea(aTClassCollection, Configuration, _periodLength);
            // One fertilization manager, capped at the maximum fertilization area, serves both
            // passes and every felling in them.
            IntensiveFertilizorManager fertManager = new IntensiveFertilizorManager(maxArea, Configuration.MinSpruceProportionIntensiveFertilization,
                                                                Configuration.MeanHeightIntensiveFertilization,
                                                                Configuration.MinNoOfStemsIntensiveFertilization,
                                                                Configuration.SiteIndexIntensiveFertilization);
            // The period is read from the first class; enforced felling is not used during
            // priority-function periods.
            bool priorityPeriod = allTreatmentClasses[0].CurrentPeriod < Configuration.PriorityFunctionPeriods;

            // Ratio of actual harvest to the standing-volume estimate, starting at 1 and updated
            // once after the clone pass.
            double estimatedCutVolumeFactor = 1.0;

            int treatmentModelSeed = Random.Next();

            // The first pass works on cloned objects and adjusts the estimated cut volume factor, the second on the original ones.
            // Both passes use the same seed to keep the same randomisation scheme.
            for (int i = 0; i < 2; i++)
            {
                Random random = new Random(treatmentModelSeed);
                // Pass 0 is the clone pass.
                bool workOnClones = i < 1;

                List<TreatmentClass> enforcedFinalFellings = new List<TreatmentClass>();
                // Running total for this pass: ApplyFinalFelling adds the enforced harvest by ref,
                // while allocateFinalFellings takes it by value and leaves it unchanged.
                double totalFinalFelledVolume = totalEnforcedFellingVolumeThisPeriod;
                // Count of enforced fellings; entries after this index are the ones
                // allocateFinalFellings appends.
                int enforcedFinalFellingsExecutions = 0;
                if (_enforceFinalFelling && !priorityPeriod)
                {

                    EnforcedFinalFelling enforcedFelling = new EnforcedFinalFelling(Configuration, TreatmentUnitEngine, TreatmentModelControlTable, random, fertManager);

                    enforcedFinalFellings = enforcedFelling.ApplyFinalFelling(allTreatmentClasses, TotalFinalFellingVolumeTarget, ref totalFinalFelledVolume, VerboseOutput, sbTreated, workOnClones);
                    enforcedFinalFellingsExecutions += enforcedFinalFellings.Count;
                }
                TreatmentClassCollection prioritizedCollection = prioritize(allTreatmentClasses);

                foreach (TreatmentClass aTClass in prioritizedCollection)
                {
                    TreatmentUnit aTUnit = aTClass.TreatmentUnit;
                    // Stores each ranked class's priority on its unit before allocation.
                    SetCalculatedPriority(TreatmentType.FinalFelling, aTUnit, aTClass.PrioritizingFactor);
                }

                // Appends the chosen classes to enforcedFinalFellings, so afterwards the list
                // holds the enforced fellings first and the allocated ones after them.
                allocateFinalFellings(totalFinalFelledVolume, prioritizedCollection, enforcedFinalFellings, estimatedCutVolumeFactor, random);

                if (workOnClones)
                {
                    // In the clone pass the enforced entries are clones already and only the
                    // allocated ones still reference the real classes, so those are cloned here
                    // before felling.
                    for (int j = enforcedFinalFellingsExecutions; j < enforcedFinalFellings.Count; j++)
                    {
                        enforcedFinalFellings[j] = enforcedFinalFellings[j].Clone();
                    }
                }

                // Felling is skipped only when no felling is listed and the pre-counted volume
                // plus the target is not positive, e.g. when both are zero.
                if (totalFinalFelledVolume + TotalFinalFellingVolumeTarget >= double.Epsilon || enforcedFinalFellings.Count != 0)
                {
                    RegenerationPlanner.CalculateRegenerationAreas(enforcedFinalFellings, random, TreatmentModelControlTable, Configuration, _regenerationAreaPerSoilMoistureClass);
                    applyFinalFellings(enforcedFinalFellings, maxArea, totalFinalFelledVolume, fertManager, prioritizedCollection, random, !workOnClones);
                    allTreatmentClasses.ClearPrioritizingFactors();
                    if (workOnClones)
                    {
                        // Compares the estimated volume of the allocated fellings, at the current
                        // factor, with what the clones actually yielded.
                        double sumVolBefore = 0;
                        double sumVol = 0;

                        for (int j = enforcedFinalFellingsExecutions; j < enforcedFinalFellings.Count; j++)
                        {
                            TreatmentUnit aTUnit = enforcedFinalFellings[j].TreatmentUnit;
                            sumVolBefore += aTUnit.AdjustedAreaFactor * aTUnit.Before.Volume * estimatedCutVolumeFactor;
                            sumVol += GetHarvestVolume(aTUnit, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
                        }

                        if (sumVolBefore > 0)
                        {
                            // An estimate of 1 000 m3 against an actual 800 gives a factor of 0.8,
                            // so the second pass expects less per unit and may select more units
                            // to reach the target. A zero estimate leaves the factor unchanged.
                            estimatedCutVolumeFactor *= sumVol / sumVolBefore;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums the harvest volume already fixed for this period before planning. It counts the
        /// salvaged share of wind-thrown final fellings when the wind damage model is on, final
        /// felling on checkerboard children and cleaning after final felling for every class. For
        /// land-use transitions begun this period, deforestation harvest is added and afforested
        /// standing volume is subtracted, each when the land-use settings include it. The result
        /// can be negative.
        /// </summary>
        private double getTotalEnforcedFellingVolumeThisPeriod(TreatmentClassCollection tCollection)
        {
            double totalVolumeFinalFelled = 0;
            LandUseControlTable landUseConfiguration = (LandUseControlTable)TreatmentUnitEngine.DomainSetting.GetControlTable(typeof(LandUseControlTable), true);
            RegVisTreatmentModelControlTable configuration = TreatmentModelControlTable;
            
            foreach (TreatmentClass tc in tCollection)
            {
                if (configuration.UseWindDamageModel && configuration.DeadWoodProportionAfterStorm < 1.0 && tc.WindThrownTreatment == WindThrowTreatment.FinalFelling)
                {
                    // Only the share not left as dead wood counts, e.g. 200 m3 with a dead wood
                    // proportion of 0.3 adds 140.
                    totalVolumeFinalFelled += GetHarvestVolume(tc.TreatmentUnit, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees) * Math.Max(0.0, 1.0 - configuration.DeadWoodProportionAfterStorm);
                }
                else if (tc.TreatmentUnit.CheckerboardChild)
                {
                    totalVolumeFinalFelled += GetHarvestVolume(tc.TreatmentUnit, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
                }

                totalVolumeFinalFelled += GetHarvestVolume(tc.TreatmentUnit, TreatmentType.CleaningAfterFinalFelling);

                int period = tc.TreatmentUnit.CurrentPeriod;
                LandUsePeriod lup = tc.TreatmentUnit.LandUseArray[period];
                if (lup.StartedTransition)
                {
                    // Deforestation volume counts only when Find returns 0 for the final felling
                    // types and the class is not in the wind-thrown felling case counted above.
                    if (landUseConfiguration.IncludeDeforestationInFellingVolume && lup.LandUse != 0 && tc.TreatmentUnit.Treatments.Find(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees) == 0 && tc.WindThrownTreatment != WindThrowTreatment.FinalFelling)
                    {
                        totalVolumeFinalFelled += GetHarvestVolume(tc.TreatmentUnit, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
                    }

                    if (landUseConfiguration.IncludeAfforestationInFellingVolume && lup.LandUse == 0)
                    {
                        // Afforested land lowers the total by the unit's current volume.
                        totalVolumeFinalFelled -= GetCurrentVolume(tc.TreatmentUnit);
                    }
                }
            }
                
            return totalVolumeFinalFelled;
        }

        /// <summary>
        /// Fells each listed class unless it already carries a final felling this period, then
        /// plans harvest residue and builds the report. totalFinalFelledVolume is a local copy, so
        /// its increments reach only the report.
        /// </summary>
        private void applyFinalFellings(IList<TreatmentClass> finalFellingTClasses, double maxFertilizatinMaxArea, double totalFinalFelledVolume, IntensiveFertilizorManager fertManager, TreatmentClassCollection prioritizedCollection, Random random, bool writeToOutputPane)
        {
            StringBuilder sbAll = new StringBuilder();
            StringBuilder sbTreated = new StringBuilder();

            string ffStr = string.Empty;

            foreach (TreatmentClass aTClass in finalFellingTClasses)
            {
                // Note that the treatment is checked for here. If a final felling has already been made this period, the rest of the line is skipped (since ||)
                if ((aTClass.ExecutedTreatment & (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees)) > 0 || 
                    ExecuteFinalFelling(this, aTClass, TreatmentUnitEngine, TreatmentModelControlTable, Configuration, ref totalFinalFelledVolume, fertManager, random, VerboseOutput, sbTreated, false, aTClass.RegenerationSpecification))
                {
                    // The executed priority is recorded for classes felled earlier in the period
                    // as well, such as the enforced ones.
                    SetPriorityOnExecutedTreatment(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, aTClass.TreatmentUnit, aTClass.PrioritizingFactor);
                }
            }

            List<TreatmentUnit> treatmentUnits = finalFellingTClasses.Select(s => s.TreatmentUnit).ToList();
            // Harvest residue is planned only when Configuration.FinalFelling is set and the list
            // is not empty.
            if (finalFellingTClasses.Count > 0 && Configuration.FinalFelling)
            {
                PlanForHarvestResidue(treatmentUnits, TreatmentType.FinalFelling, _minSpruce, Configuration.AreaExtentForestFuelFF);
            }

            if (finalFellingTClasses.Count > 0)
            {
                StringBuilder sbReserved = new StringBuilder();
                foreach (TreatmentClass aTClass in finalFellingTClasses)
                {
                    // Lists the units reserved for intensive fertilization, with a header before
                    // the first one.
                    if (aTClass.TreatmentUnit.IsReservedForIntensiveFertilization())
                    {
                        if (sbReserved.Length == 0)
                        {
                            sbReserved.AppendLine().AppendLine("TreatmentUnit");
                        }

                        sbReserved.AppendLine(aTClass.TreatmentUnit.Description);
                    }
                }
                // Reports the area cap next to the area the manager currently holds as reserved.
                ffStr = string.Format("Intensive fertilization (area).\tMax: {0:F1}\tReserved:{1:F1}", maxFertilizatinMaxArea, fertManager.ReservedArea);
                ffStr += sbReserved.ToString();
            }

            // Only the real pass writes to the pane, and only when something was ranked.
            if (writeToOutputPane && prioritizedCollection.Count > 0)
            {
                sbAll.AppendLine("CUTTING ------------------")
                    .AppendFormat("Number of clearcut treatmentunits : {0}", finalFellingTClasses.Count)
                    .AppendLine();

                sbAll.AppendLine($"Final felling volume (m3sk) : {totalFinalFelledVolume:#,##0.}");
                if (VerboseOutput)
                {
                    sbAll.AppendFormat("\tMax clearcut volume : {0:#,##0.}", TotalFinalFellingVolumeTarget)
                        .AppendLine()
                        .AppendLine("\tPrioritized treatmentunits (highest priority first): ");

                    for (int i = 0; i < prioritizedCollection.Count; i++)
                    {
                        if (i == 0)
                        {
                            sbAll.AppendLine("\t\t" + "TreatmentUnit" + "\tPriority factor\tExpected cut volume\tRelative age");
                        }
                        TreatmentClass aTClass = prioritizedCollection[i];
                        // The listed expected cut volume is standing volume before treatment,
                        // without the correction factor.
                        double cutVolume = aTClass.TreatmentUnit.AdjustedAreaFactor * aTClass.TreatmentUnit.Before.Volume;

                        sbAll.AppendFormat("\t\t{0}\t{1:F4}\t{2:F0}\t{3:F3}",
                            aTClass.TreatmentUnit.Description,
                            aTClass.PrioritizingFactor,
                            cutVolume,
                            aTClass.RelativeAge)
                            .AppendLine();
                        
                    }

                    sbAll.AppendLine("\tCut treatmentunits : ");
                    if (sbTreated.Length > 0)
                    {
                        sbAll.AppendLine("\t\t" + "TreatmentUnit" + "\tClearcut volume\tClearcut volume acc\tEnforced");
                        sbAll.AppendLine(sbTreated.ToString());
                    }

                    sbAll.AppendLine(ffStr);
                }

                Pane.Activate();
                Pane.OutputString(sbAll.ToString());
            }
        }
        
        /// <summary>
        /// Resets the per-soil-moisture areas and counts the area of classes already final felled.
        /// It then walks the ranked classes and appends them to finalFellingTClasses until the
        /// estimated volume reaches the target. Only the list and the area dictionary carry results
        /// out of the call.
        /// </summary>
        private void allocateFinalFellings(double totalFinalFelledVolume, TreatmentClassCollection prioritizedCollection, List<TreatmentClass> finalFellingTClasses, double estimatedCutVolumeFactor, Random random)
        {
            for (int i = 0; i < 3; i++)
            {
                _regenerationAreaPerSoilMoistureClass[i] = 0.0;
            }
            foreach (TreatmentClass aTClass in finalFellingTClasses.Where(s => (s.ExecutedTreatment & (TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees)) > 0))
            {
                // The mapped index has to be one of the keys 0 to 2 created in the constructor.
                _regenerationAreaPerSoilMoistureClass[RegenerationPlanner.SoilMoistMapping()[
                    aTClass.TreatmentUnit.SiteData.SoilMoistCode
                    ]] += aTClass.TreatmentUnit.AdjustedAreaFactor;
            }

            // A target of zero or below allocates nothing, though the area already felled has been
            // counted by then.
            if (TotalFinalFellingVolumeTarget < double.Epsilon)
            {
                return;
            }
            // Each otherwise acceptable class is skipped at random with this probability.
            double probabilityToSkipTreatment = GetProbabilityToSkipTreatment();
            // Gives fast lookup of the classes already chosen and is kept in step with the list.
            HashSet<TreatmentClass> collectionHashSet = new HashSet<TreatmentClass>(finalFellingTClasses);
            foreach (TreatmentClass aTClass in prioritizedCollection)
            {
                if (collectionHashSet.Contains(aTClass))
                {
                    continue;
                }
                // Stops as soon as the estimated total reaches the target, so classes later in the
                // order are not considered.
                if (totalFinalFelledVolume >= TotalFinalFellingVolumeTarget)
                {
                    break;
                }
                TreatmentUnit aTUnit = aTClass.TreatmentUnit;
                // Only land-use code 0 qualifies.
                if (aTUnit.CurrentLandUseCode != 0)
                {
                    continue;
                }
                int ffPrio = -10;
                if (!TreatmentUnitEngine.IsFinalFellingApplicable(aTUnit, ffPrio, false))
                {
                    continue;
                }
                int minInterval = Configuration.MinIntervalTreatment;
                double? lastThinning = aTUnit.Treatments.GetYearsSinceLastTreatment(TreatmentType.Thinning, null);
                if (lastThinning != null && lastThinning.Value < minInterval)
                {
                    continue;
                }
                if (random.NextDouble() < probabilityToSkipTreatment)
                {
                    continue;
                }
                // Standing volume scaled by the correction factor from the clone pass.
                double cutVolume = aTUnit.AdjustedAreaFactor * aTUnit.Before.Volume * estimatedCutVolumeFactor;
                // A unit that would overshoot is accepted with a probability equal to the share of
                // it that still fits, and otherwise allocation ends. With target 1 000, total 900
                // and cut 250 the probability is 0.4, so a draw of 0.3 accepts the unit and the
                // total becomes 1 150.
                if (cutVolume + totalFinalFelledVolume > TotalFinalFellingVolumeTarget)
                {
                    double probability = cutVolume > 0 ? (TotalFinalFellingVolumeTarget - totalFinalFelledVolume) / cutVolume : -1;

                    if (random.NextDouble() > probability)
                    {
                        break;
                    }
                }
                totalFinalFelledVolume += cutVolume;
                _regenerationAreaPerSoilMoistureClass[RegenerationPlanner.SoilMoistMapping()[
                    aTClass.TreatmentUnit.SiteData.SoilMoistCode
                    ]] += aTClass.TreatmentUnit.AdjustedAreaFactor;
                // Appending here extends the caller's list.
                finalFellingTClasses.Add(aTClass);
                collectionHashSet.Add(aTClass);
            }
        }

        /// <summary>
        /// Reserves the unit for intensive fertilization when a manager is given, picks a
        /// regeneration specification if none is passed, and fells with seed trees or by clearcut.
        /// On success it adds the harvest to the ref total, records it in the period's SR entry,
        /// marks FinalFelling as executed and logs when verbose. On failure it drops any
        /// fertilization reservation for this period. Returns whether the felling succeeded.
        /// </summary>
        internal static bool ExecuteFinalFelling(object sender, TreatmentClass aTClass,
            TreatmentUnitEngine treatmentUnitEngine, RegVisTreatmentModelControlTable treatmentConfiguration, SimulationControlTable simConfiguration, ref double totalFinalFelledVolume,
            IntensiveFertilizorManager fertManager, Random random, bool verboseOutput, StringBuilder sbTreated, bool enforced, RegenerationSpecification regenerationSpec = null)
        {
            TreatmentUnit aTUnit = aTClass.TreatmentUnit;

            if (fertManager != null)
            {
                fertManager.ReserveForIntensiveFertilization(aTUnit, false, false);
            }

            if (regenerationSpec == null)
            {
                regenerationSpec = RegenerationPlanner.GetRegenerationSpecification(aTUnit, treatmentConfiguration, simConfiguration, random);
            }
            int period = aTClass.CurrentPeriod;

            bool ok;

            FinalFellingSpecification ffSpec = new FinalFellingSpecification(false, false);
            // Wind-thrown classes are clearcut even when their specification asks for seed trees.
            if (regenerationSpec.RegenerationMethod == RegenerationMethodCode.SeedTrees && aTClass.WindThrownTreatment == WindThrowTreatment.NoWindThrow)
            {
                ok = treatmentUnitEngine.DoFinalFellingSeedTree(aTUnit, ffSpec, enforced);
            }
            else
            {
                ok = treatmentUnitEngine.DoFinalFelling(aTUnit, ffSpec, enforced);
            }

            if (!ok && aTUnit.ReservedForIntensiveFertilizationAtPeriod(period))
            {
                aTUnit.RemoveReservationsForIntensiveFertilization(period);
            }
            if (ok)
            {
                aTClass.RegenerationSpecification = regenerationSpec;
                double harvestVolume = GetHarvestVolume(aTUnit, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);
                totalFinalFelledVolume += harvestVolume;
                aTClass.SRCollection[period].FinalFellingVolume = harvestVolume;
                // FinalFelling is marked for seed-tree fellings too.
                aTClass.ExecutedTreatment |= TreatmentType.FinalFelling;
                if (verboseOutput)
                {
                    sbTreated.AppendFormat("\t\t{0}\t{1}\t{2}\t{3}", aTUnit.Description, harvestVolume, totalFinalFelledVolume, enforced).AppendLine();
                }
            }

            return ok;
        }

        /// <summary>
        /// Fells a unit with the given treatment, with no planning or volume accounting; any type
        /// other than FinalFellingSeedTrees is clearcut. The specification comes from the
        /// simulation's FinalFelling flag and from whether stump utilization is above zero, and the
        /// engine's result is not used.
        /// </summary>
        internal static void ExecutePredefinedFinalFelling(TreatmentUnit treatmentUnit, TreatmentUnitEngine treatmentUnitEngine, TreatmentType treatment, bool enforced)
        {
            SimulationControlTable simConfiguration = (SimulationControlTable)treatmentUnitEngine.ISetting.GetControlTable(typeof(SimulationControlTable), true);
            TreatmentModelControlTable treatmentConfiguration = (TreatmentModelControlTable)treatmentUnitEngine.ISetting.GetControlTable(typeof(TreatmentModelControlTable), true);
            FinalFellingSpecification ffSpec = new FinalFellingSpecification(simConfiguration.FinalFelling, treatmentConfiguration.Utilization.Stump > 0);
            if (treatment == TreatmentType.FinalFellingSeedTrees)
            {
                treatmentUnitEngine.DoFinalFellingSeedTree(treatmentUnit, ffSpec, enforced);
            }
            else
            {
                treatmentUnitEngine.DoFinalFelling(treatmentUnit, ffSpec, enforced);

            }
        }
    }
}
