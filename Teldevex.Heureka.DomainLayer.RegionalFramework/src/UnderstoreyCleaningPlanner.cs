/*
 * Plans and applies understorey cleaning to a set of treatment units within an area budget.
 * Execute keeps the eligible units and passes them to Prioritize, which keeps only those the
 * simulator reports as applicable, gives each a priority factor and sorts them. Execute then walks
 * that order, cleaning units until the credited area reaches the target from getMaxCleaningArea.
 * It writes a summary to the output pane and, last, clears the priority factors that Prioritize
 * set.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class UnderstoreyCleaningPlanner : PlannerBase
    {
        /// <summary>
        /// Used as the lower diameter bound both in the applicability check and in the cleaning
        /// itself.
        /// </summary>
        private const double MinDiameter = 4; // < 4 is already a part of understorey vegetation

        public double TotalThinningVolumeTarget { get; private set; }

        #region constructors
        public UnderstoreyCleaningPlanner(
            SimulationControlTable configuration,
            TreatmentUnitEngine treatmentUnitEngine,
            bool verboseOutput,
            Random random)
            : base(configuration, treatmentUnitEngine, verboseOutput, random)
        {
        }

        #endregion

        /// <summary>
        /// Builds a new collection, so units that fail the applicability check are absent from both
        /// the cleaning loop and the verbose report.
        /// </summary>
        public TreatmentClassCollection Prioritize(IEnumerable<TreatmentClass> aTClassCollection)
        {
            TreatmentClassCollection importantTUComparerCollection = new TreatmentClassCollection();
            var settings = TreatmentUnitEngine.Configuration.UnderstoreyCleaningSettings;
            // An Unknown species setting becomes a null filter for the applicability check, while
            // Execute passes settings.SpeciesToClean unchanged to DoUnderstoreyCleaning.
            SpeciesGroupCode? speciesFilter = settings.SpeciesToClean != SpeciesGroupCode.Unknown
                ? settings.SpeciesToClean
                : (SpeciesGroupCode?)null;

            foreach (TreatmentClass treatmentUnitClass in aTClassCollection)
            {
                // We just do not consider treatmentunits that are already cleaned and hence did not meet the cleaning conditions
                if (UnderstoreyCleaningSimulator.CheckUnderstoreyCleaningApplicabilityStatus(
                        treatmentUnitClass.TreatmentUnit,
                        settings.StemsThreshold,
                        speciesFilter,
                        MinDiameter,
                        settings.MaxDiameter,
                        TreatmentUnitEngine.Configuration.UnderstoreyCleaningSettings.PeriodsToExclude).HasFlag(ApplicabilityStatus.Applicable))
                {
                    // Units reserved for intensive fertilization get double.MaxValue, and every
                    // other unit gets a random factor.
                    treatmentUnitClass.PrioritizingFactor = treatmentUnitClass.TreatmentUnit.IsReservedForIntensiveFertilization() ? double.MaxValue : GetPriority();
                    importantTUComparerCollection.Add(treatmentUnitClass);
                }
            }

            importantTUComparerCollection.SortByPriority();
            return importantTUComparerCollection;
        }

        /// <summary>
        /// Draws from the shared Random, so the order among units that are not reserved changes
        /// with the random sequence.
        /// </summary>
        public double GetPriority()
        {
            return Random.NextDouble();
        }

        public override void Execute(TreatmentClassCollection aTClassCollection)
        {
            StringBuilder report = new StringBuilder("");
            StringBuilder cleaningReport = new StringBuilder("");
            double numberOfCleaning = 0;

            TreatmentClassCollection prioritizedUnitsClassCollection =
                Prioritize(aTClassCollection.Where(t => t.TreatmentUnit.IsEligibleForTreatments()));

            double currentCleaningArea = 0.0;
            // Computed from the prioritized collection, so a percentage budget is based on the
            // area of the applicable units only.
            double totalCleaningTargetArea = getMaxCleaningArea(prioritizedUnitsClassCollection);

            var settings = TreatmentUnitEngine.Configuration.UnderstoreyCleaningSettings;

            // With a fraction of zero or less the target becomes 0, the loop never runs, and the
            // report shows zero units.
            if (settings.FractionToClean <= 0) totalCleaningTargetArea = 0;

            int i = 0;
            UnderstoreyCleaningSimulator understoreyCleaningSimulator = new UnderstoreyCleaningSimulator();
            // Reduce area/volume until limit is reached or no more units left
            while (i < prioritizedUnitsClassCollection.Count && currentCleaningArea < totalCleaningTargetArea)
            {
                double remainingArea = totalCleaningTargetArea - currentCleaningArea;
                TreatmentClass unit = prioritizedUnitsClassCollection[i++];
                // The last unit is only partly charged. With a target of 10 ha, 7 ha already
                // credited and a 6 ha unit, min(1, 3/6) = 0.5, and with FractionToClean 0.8 the
                // fraction removed is 0.4.
                double fractionToRemove = Math.Min(1.0, remainingArea / unit.TreatmentUnit.AdjustedAreaFactor) * settings.FractionToClean;
                if (understoreyCleaningSimulator.DoUnderstoreyCleaning(
                                    unit.TreatmentUnit,
                                    settings.SpeciesToClean,
                                    MinDiameter,
                                    settings.MaxDiameter,
                                    fractionToRemove))
                {
                    // Credits at most the remaining area, so currentCleaningArea never goes past
                    // the target. In the example above it adds 3 ha. When the simulator returns
                    // false nothing is credited and the loop moves to the next unit.
                    currentCleaningArea += Math.Min(remainingArea, unit.TreatmentUnit.AdjustedAreaFactor);
                    unit.ExecutedTreatment |= TreatmentType.NatureConservationUnderstoreyCleaning;
                    numberOfCleaning++;

                    if (VerboseOutput)
                    {
                        cleaningReport.AppendFormat("\t\t{0}", unit.TreatmentUnit.Description).AppendLine();
                    }
                }
            }

            report.AppendLine("UNDERSTOREY CLEANING ------------------")
                .AppendFormat("Number of understorey cleaned treatment units : {0}", numberOfCleaning).AppendLine();
            // The format rounds the area to whole hectares and adds thousand separators.
            report.AppendLine(string.Format("Understorey cleaned area (ha) : {0:#,##0.}", currentCleaningArea));

            if (VerboseOutput)
            {
                report.AppendLine("\tPrioritized treatmentunits (highest priority first): ");
                report.AppendLine("\t\tTreatmentUnit\tPriority factor\tArithmetic mean height\tCleaning Applicable?");
                foreach (TreatmentClass unit in prioritizedUnitsClassCollection)
                {
                    report.AppendFormat("\t\t{0}\t{1}\t{2}\t{3}", unit.TreatmentUnit.Description, unit.PrioritizingFactor, unit.ArithmeticMeanHeight, unit.CleaningApplicabilityStatus).AppendLine();
                }
                report.AppendLine("\tCleaned treatmentunits : ");
                report.AppendLine(cleaningReport.ToString());
            }

            Pane.Activate();
            Pane.OutputString(report.ToString());
            // Runs after the verbose report, which prints these factors.
            prioritizedUnitsClassCollection.ClearPrioritizingFactors();
        }

        private double getMaxCleaningArea(TreatmentClassCollection aTClassCollection)
        {
            var settings = TreatmentUnitEngine.Configuration.UnderstoreyCleaningSettings;

            // An absolute budget ignores the collection and returns MaxAreaHa as it is.
            if (settings.AreaValueType == AreaValueTypeEnum.Absolute)
            {
                return settings.MaxAreaHa;
            }

            // For example, a TotalArea of 500 ha with MaxAreaPercent 0.2 gives a 100 ha target.
            return (aTClassCollection.TotalArea * settings.MaxAreaPercent); //Settings are in decimals i.e.  20 % => MaxAreaPercent = 0.2
        }
    }
}
