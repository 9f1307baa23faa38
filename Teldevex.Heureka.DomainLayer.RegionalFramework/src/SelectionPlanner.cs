/*
 * Plans selection fellings for one period against a harvest volume target. Execute first counts
 * the volume already committed by windthrow handling and sanitation cuts, then filters and ranks
 * the treatment classes through prioritize and checkConstraints. It then fells units in priority
 * order until the running cut volume reaches TotalHarvestVolumeTarget. Forest fuel extraction is
 * planned for the felled units, and a summary goes to the output pane. ExecutePredefinedSelection
 * reuses the same specification builder for a single unit, without any target, constraints or
 * ranking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    /// <summary>
    /// The selection treatment planner
    /// </summary>
    public class SelectionPlanner : PlannerBase
    {
        /// <summary>
        /// Gets or set if forest fuel is extracted
        /// </summary>
        private readonly bool _extractForestFuel;

        /// <summary>
        /// Gets or set minimum acceptable spruce
        /// </summary>
        private readonly double _minSpruce;

        /// <summary>
        /// Gets or set the allowed min diameter after selection cutting
        /// </summary>
        private readonly double _minDiameter;


        /// <summary>
        /// Cast from the engine configuration in the constructor and read by checkConstraints for
        /// the species proportion threshold; the cast throws if the engine holds another table
        /// type.
        /// </summary>
        private RegVisTreatmentModelControlTable _treatmentConfiguration;


        /// <summary>
        /// Gets or set the total amount of harvest volume to schedule
        /// </summary>
        public double TotalHarvestVolumeTarget { get; set; }


        public SelectionPlanner(SimulationControlTable configuration, TreatmentUnitEngine treatmentUnitEngine, 
            bool verboseOutput, Random random, double minSpruce, double minDiameter) :
            base(configuration, treatmentUnitEngine, verboseOutput, random)
        {
            // The forest fuel flag comes from the simulation table's Selection setting, and
            // ExecutePredefinedSelection reads that same setting.
            _extractForestFuel = configuration.Selection;
            _minSpruce = minSpruce;
            _minDiameter = minDiameter;
            _treatmentConfiguration = (RegVisTreatmentModelControlTable)TreatmentUnitEngine.Configuration;
        }


        /// <summary>
        /// Sets the harvest volume target.
        /// </summary>
        /// <param name="totalGrowth">The total growth.</param>
        /// <param name="userDefinedHarvestVolumeTarget">User defined harvest volume target.</param>
        public void SetHarvestVolumeTarget(double totalGrowth, double? userDefinedHarvestVolumeTarget)
        {
            // A null or negative user value falls back to total growth, so -5 with growth 800
            // gives a target of 800. Zero is accepted and makes Execute fell nothing, because 0 >=
            // 0 stops its loop at once. If this is never called, the property keeps 0 and gives
            // the same result.
            TotalHarvestVolumeTarget = userDefinedHarvestVolumeTarget.HasValue && !(userDefinedHarvestVolumeTarget < 0)
                ? userDefinedHarvestVolumeTarget.Value
                : totalGrowth;
        }


        public double GetPriority(TreatmentClass aTClass)
        {
            return PriorityFunctionRelativeGrowth(aTClass);
        }


        /// <summary>
        /// Only classes that pass checkConstraints get a prioritizing factor and are kept. The
        /// factor is written onto the class objects themselves, and Execute clears it again at its
        /// end.
        /// </summary>
        public TreatmentClassCollection prioritize(IEnumerable<TreatmentClass> aTClassCollection)
        {
            TreatmentClassCollection sorted = new TreatmentClassCollection();

            foreach (TreatmentClass t in aTClassCollection)
            {
                if (checkConstraints(t))
                {
                    t.PrioritizingFactor = GetPriority(t);
                    sorted.Add(t);
                }
            }

            sorted.SortByPriority();

            return sorted;
        }

        private bool checkConstraints(TreatmentClass aTClass)
        {
            if (aTClass.TreatmentUnit.TreatmentUnitType == TreatmentUnitType.ReservedTreatment)
                return false;

            if (aTClass.ExecutedTreatment != TreatmentType.None)
                return false;

            if (aTClass.WindThrownTreatment != WindThrowTreatment.NoWindThrow)
                return false;

            // A result above -1 is taken as the number of years since a selection or final-harvest
            // treatment, so -1 means there was none. For example, 15 years with
            // MinIntervalSelections of 20 rejects the class.
            int yearsSincePreviousHarvestCut = aTClass.TreatmentUnit.Treatments.
                Find(TreatmentType.Selection, Config.FinalHarvestTreatFlags);
            if (yearsSincePreviousHarvestCut > -1 && yearsSincePreviousHarvestCut < Configuration.MinIntervalSelections)
                return false;

            // Null means no earlier treatment matching the thinning flags, so this interval check
            // is skipped.
            double? yearsSinceLastTreatment = aTClass.TreatmentUnit.Treatments.GetYearsSinceLastTreatment(Config.ThinningTreatFlags);
            if (yearsSinceLastTreatment.HasValue && yearsSinceLastTreatment < Configuration.MinIntervalTreatment)
                return false;

            if (_treatmentConfiguration.ThinningSpeciesProportionThreshold.EnableThreshold == true )
            {
                var prePeriodStatistics = aTClass.TreatmentUnit.GetBefore(aTClass.TreatmentUnit.CurrentPeriod);
                // The Volume > 0 guard avoids dividing by zero, so units with no volume pass this
                // check. For example, 30 m3 of the species group out of 100 m3 gives 0.3, which is
                // rejected when MinProportion is 0.4.
                if (   prePeriodStatistics.Volume > 0 
                    && (prePeriodStatistics.SpeciesVolume[_treatmentConfiguration.ThinningSpeciesProportionThreshold.SpeciesGroup]
                        / prePeriodStatistics.Volume) < _treatmentConfiguration.ThinningSpeciesProportionThreshold.MinProportion )
                {
                    return false;
                }
            }


            return true;
        }


        /// <summary>
        /// Gets the thinning specification
        /// </summary>
        private static ThinningSpecification getSelectionSpecification(TreatmentUnit tUnit, TreatmentUnitEngine treatmentUnitEngine, 
            bool extractForestFuel, double minDiameter)
        {
            // Read from the settings on each call because the method is static and is also used by
            // ExecutePredefinedSelection, which has no planner instance.
            RegVisTreatmentModelControlTable c = (RegVisTreatmentModelControlTable)
                treatmentUnitEngine.ISetting.GetControlTable(typeof(RegVisTreatmentModelControlTable), true);

            SelectionGuide guide = treatmentUnitEngine.GetSelectionGuide(tUnit);
            // Null is the "not applicable" result: Execute skips the unit, while
            // ExecutePredefinedSelection passes it straight on to SelectionFelling.
            if (!guide.IsSelectionApplicable())
                return null;

            ThinningSpecification spec = new ThinningSpecification(1.0,
                extractForestFuel, minDiameter, 0);

            // The specification is completed from the control table, the selection guide and the
            // unit's state before it is returned.
            spec.Update(c, guide, tUnit, true, null);

            return spec;
        }

        /// <summary>
        /// Execute the selection treatment
        /// </summary>
        public override void Execute(TreatmentClassCollection aTClassCollection)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sb2 = new StringBuilder();
            List<TreatmentUnit> exec = new List<TreatmentUnit>();
           
            double totalCutVolume = 0;
            var c = TreatmentModelControlTable;

            // Volume from scheduled windthrow treatments and from sanitation cuts counts toward
            // the target before any selection, which reduces the room left for selection. With
            // DeadWoodProportionAfterStorm 0.3, 70% of a unit's thinning volume is counted.
            foreach (TreatmentClass t in aTClassCollection)
            {
                if (c.UseWindDamageModel && c.DeadWoodProportionAfterStorm < 1)
                {
                    double deadWoodProportion = Math.Max(0, 1 - c.DeadWoodProportionAfterStorm);
                    if (t.WindThrownTreatment == WindThrowTreatment.ScheduledFordampning)
                    {
                        totalCutVolume += GetHarvestVolume(t.TreatmentUnit, TreatmentType.Thinning) * deadWoodProportion;
                    }
                    else if (t.WindThrownTreatment == WindThrowTreatment.ScheduledBorttransport)
                    {
                        totalCutVolume += GetHarvestVolume(t.TreatmentUnit, TreatmentType.Thinning) * deadWoodProportion;
                    }
                }

                totalCutVolume += GetHarvestVolume(t.TreatmentUnit, TreatmentType.SanitationCut);
            }

            // Units must be eligible for treatments before prioritize applies the remaining
            // constraints and the ordering.
            var sortedAndPrioritized = prioritize(
                    aTClassCollection.Where(t => t.TreatmentUnit.IsEligibleForTreatments()));
           
            foreach (TreatmentClass t in sortedAndPrioritized)
            {
                // The target is tested before each felling, so the last felling can overshoot it.
                // For example, a target of 1000 with 950 already cut still fells a unit cutting
                // 200, ending at 1150.
                if (totalCutVolume >= TotalHarvestVolumeTarget)
                    break;

                TreatmentUnit tUnit = t.TreatmentUnit;
                var spec = getSelectionSpecification(tUnit, TreatmentUnitEngine, _extractForestFuel, _minDiameter);
                if (spec != null && TreatmentUnitEngine.SelectionFelling(tUnit, spec, false))
                {
                    // The per-area volume removed is scaled by the adjusted area factor, e.g. 2.5
                    // × (180 − 120) = 150.
                    double grossCutVolume = tUnit.AdjustedAreaFactor * (tUnit.Before.Volume - tUnit.After.Volume);
                    totalCutVolume += grossCutVolume;

                    t.ExecutedTreatment = TreatmentType.Selection;
                    if (VerboseOutput)
                        sb2.AppendFormat("\t\t{0}\t{1:F1}\t{2:F1}", tUnit.Description, grossCutVolume, totalCutVolume).AppendLine();

                    exec.Add(t.TreatmentUnit);

                    // The class's priority is recorded against the executed selection for this
                    // unit.
                    SetPriorityOnExecutedTreatment(TreatmentType.Selection, tUnit, t.PrioritizingFactor);
                }
            }

            // Fuel extraction is planned only for units that were actually felled in this run.
            if (exec.Count > 0 && _extractForestFuel)
            {
                PlanForHarvestResidue(exec, TreatmentType.Selection, _minSpruce, Configuration.AreaExtentForestFuelSelection);
            }

            // The report is written whenever the input collection is non-empty, even if no unit
            // was cut.
            if (aTClassCollection.Count > 0)
            {
                sb.AppendLine("SELECTION ------------------");
                sb.AppendLine(String.Format("Number of selection treatmentunits : {0}", exec.Count));
                sb.AppendLine(String.Format("Total cut volume (m3sk) : {0:#,##0.}", totalCutVolume));
                
                if (VerboseOutput)
                {
                    sb.AppendLine("\tSelection treatmentunits : ");
                    if (sb2.Length > 0)
                    {
                        sb.AppendLine("\t\tTreatmentUnit\tCut volume\tCut volume acc");
                        sb.AppendLine(sb2.ToString());
                    }
                }

                Pane.Activate();
                Pane.OutputString(sb.ToString());
            }
            // Resets the factors set in prioritize; classes rejected by the constraints never
            // received one.
            sortedAndPrioritized.ClearPrioritizingFactors();
        }

        /// <summary>
        /// Execute the given selection.
        /// </summary>
        internal static void ExecutePredefinedSelection(TreatmentUnit treatmentUnit, TreatmentUnitEngine treatmentUnitEngine)
        {
            var simulationConfig = (SimulationControlTable) treatmentUnitEngine.ISetting.GetControlTable(typeof(SimulationControlTable), true);
            var regVisConfig = (RegVisTreatmentModelControlTable)treatmentUnitEngine.ISetting.GetControlTable(typeof(RegVisTreatmentModelControlTable), true);
            // The minimum diameter comes from the control table's MinDiameterThinning, not from
            // the planner's own minimum. No forest fuel planning follows this felling.
            var spec = getSelectionSpecification(treatmentUnit, treatmentUnitEngine,
                simulationConfig.Selection, regVisConfig.MinDiameterThinning);
            treatmentUnitEngine.SelectionFelling(treatmentUnit, spec, false);
        }
    }
}
