/*
 * Plans final fellings on checkerboard child units so that each follows the final felling already
 * held by its checkerboard sibling, up to a harvest volume target per call. Execute returns at
 * once unless the management system is Checkerboard. It orders the child classes with prioritize
 * and, for each child, performs through performTreatment the first applicable sibling treatment in
 * the periods after the child's last checkerboard treatment. SetHarvestVolumeTarget must be called
 * first, because a target left at 0 makes the check 0 >= 0 true at once and delays every
 * applicable child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.RegionalFramework;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Checkerboard;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class CheckerboardPlanner : PlannerBase
    {
        private readonly List<double> _periodLength;
        private TreatmentModelControlTable _treatmentModelControlTable;
        /// <summary>
        /// Area-weighted harvest volume, in the units summed in Execute, beyond which further
        /// applicable children are delayed instead of felled.
        /// </summary>
        private double _targetVolume;

        public CheckerboardPlanner(SimulationControlTable configuration, TreatmentUnitEngine treatmentUnitEngine,
            bool verboseOutput,
            Random random, List<double> periodLength)
            : base(configuration, treatmentUnitEngine, verboseOutput, random)
        {
            _periodLength = periodLength;
            _treatmentModelControlTable = treatmentUnitEngine.Configuration;
        }

        public void SetHarvestVolumeTarget(double volTarget)
        {
            _targetVolume = volTarget;
        }

        public override void Execute(TreatmentClassCollection aTClassCollection)
        {
            if (Configuration.ManagementSystem != TreatmentManagement.Checkerboard)
                return;

            // Built from all classes, not only the children, so a sibling's regeneration
            // specification can be looked up by its unit guid; ToDictionary throws if two classes
            // share a guid.
            var regMap = aTClassCollection.ToDictionary(tc => tc.TreatmentUnit.TreatmentUnitGuid,
                tc => tc.RegenerationSpecification);
            var checkerboardChildClasses =
                new TreatmentClassCollection(aTClassCollection.Where(tc => tc.TreatmentUnit.CheckerboardChild));
            prioritize(checkerboardChildClasses);

            double executedTreatmentVolume = 0;

            foreach (var tClass in checkerboardChildClasses)
            {
                var tu = tClass.TreatmentUnit;
                int currentPeriod = tu.CurrentPeriod;

                int i;
                // Only siblings that hold a final felling or seed-tree felling not taken from the
                // database are followed.
                var treat = tu.CheckerboardSibling.Treatments.FindTreatment(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, out i);
                if (treat != null && !treat.DataBaseOrigin)
                {
                    bool handled = false;
                    // Scans only periods after the last one followed, so a sibling felling is
                    // copied at most once; the first applicable treatment sets handled and ends
                    // both loops, and if none applies the unit is left as it was, with no delay
                    // added.
                    for (int p = tu.LastCheckerboardTreatmentPeriod + 1; p <= currentPeriod && !handled; p++)
                    {
                        foreach (var pTreatment in tu.CheckerboardSibling.Treatments[p])
                        {
                            double meanHeight = tu.CheckerboardSibling.GetBefore(tu.CurrentPeriod).MeanHeightExclOverstorey;
                            if (CheckerboardAllocator.CheckerboardFellingApplicable(pTreatment.TreatmentType, p,
                                meanHeight, tu, (TreatmentModelControlTable)TreatmentModelControlTable, TreatmentUnitEngine))
                            {
                                // The target is checked before felling, so the unit that crosses
                                // it is still felled in full: with a target of 1000 and 950
                                // already harvested, a unit removing 200 brings the total to 1150,
                                // and the next applicable unit is delayed.
                                if (executedTreatmentVolume >= _targetVolume)
                                {
                                    // Counts how often the unit was held back; prioritize adds
                                    // this count to the unit's factor in later calls.
                                    tu.CheckerboardPeriodDelay++;
                                    handled = true;
                                    break;
                                }

                                double beforVolume = tu.After.Volume;
                                // When the sibling's class is not in the map, the child keeps its
                                // own regeneration specification.
                                if (regMap.TryGetValue(tu.CheckerboardSibling.TreatmentUnitGuid, out RegenerationSpecification regSpec))
                                {
                                    tClass.RegenerationSpecification = regSpec;
                                }
                                performTreatment(pTreatment, tClass);
                                // Area-weighted volume removed, from After.Volume read before and
                                // after the felling: 200 before, 20 after and an area factor of
                                // 2.5 give 2.5 × 180 = 450.
                                double volHa = tu.AdjustedAreaFactor * (beforVolume - tu.After.Volume);
                                executedTreatmentVolume += volHa;

                                tu.LastCheckerboardTreatmentPeriod = p;
                                tu.CheckerboardPeriodDelay = 0;
                                handled = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void prioritize(TreatmentClassCollection tCollection)
        {
            // A separate generator seeded from the shared one, so each call draws one value from
            // the shared stream.
            var tempRandom = new Random(Random.Next());
            foreach (var aTClass in tCollection)
            {
                // Before PriorityFunctionPeriods the precalculated final-felling priority is used,
                // later a random number in [0, 1); the delay count is then added, so a unit
                // delayed twice gains 2.
                if (aTClass.CurrentPeriod < Configuration.PriorityFunctionPeriods)
                    aTClass.PrioritizingFactor = aTClass.PrecalculatedPriorities.FinalFelling;
                else
                    aTClass.PrioritizingFactor = tempRandom.NextDouble();

                aTClass.PrioritizingFactor += aTClass.TreatmentUnit.CheckerboardPeriodDelay;
            }

            tCollection.SortByPriority();
        }

        private void performTreatment(Treatment treatment, TreatmentClass tc)
        {
            var tu = tc.TreatmentUnit;
            // Only the two final-felling types do anything here, and ExecutedTreatment gains a
            // flag only when the engine reports success.
            switch (treatment.TreatmentType)
            {
                case TreatmentType.FinalFelling:
                {
                    var fellingSpec = new FinalFellingSpecification(Configuration.FinalFelling,
                        _treatmentModelControlTable.Utilization.Stump > 0);
                    if (TreatmentUnitEngine.DoFinalFelling(tu, fellingSpec))
                        tc.ExecutedTreatment |= TreatmentType.FinalFelling;
                    break;
                }
                case TreatmentType.FinalFellingSeedTrees:
                {
                    var fellingSpec = new FinalFellingSpecification(Configuration.FinalFelling,
                        _treatmentModelControlTable.Utilization.Stump > 0);
                    if (TreatmentUnitEngine.DoFinalFellingSeedTree(tu, fellingSpec, false))
                        tc.ExecutedTreatment |= TreatmentType.FinalFellingSeedTrees;
                    break;
                }
            }
        }
    }
}
