/*
 * Applies intensive fertilization to every treatment unit that is reserved for it and passes
 * checkConstraints. Execute does no sorting, has no area cap and skips nothing at random. The area
 * cap for intensive fertilization is computed by getMaxTreatmentArea and offered through a static
 * method, so callers without an instance can use it. The constructor turns the minimum interval
 * from years into periods, rounding up, and that value is passed to every FertilizeIntensive call
 * from Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework {
    public class IntensiveFertilizationPlanner : PlannerBase {
        private List<double> _periodLength;
        /// <summary>
        /// Ceiling of MinIntervalIntensiveFertilizations / 5. For example, 12 years gives quotient
        /// 2 with remainder 2, so 3 periods; 10 years gives exactly 2.
        /// </summary>
        private int _minIntervalEstablishedPhase;

        public IntensiveFertilizationPlanner(SimulationControlTable configuration, TreatmentUnitEngine treatmentUnitEngine, bool verboseOutput, Random random, List<double> periodLength) : base(configuration, treatmentUnitEngine, verboseOutput, random) {
            _periodLength = periodLength;
            int remainder = 0;
            _minIntervalEstablishedPhase = Math.DivRem(configuration.MinIntervalIntensiveFertilizations, 5, out remainder);
            if (remainder > 0) {
                _minIntervalEstablishedPhase++;
            }
        }

        /// <summary>
        /// A static entry point, so a caller can compute the intensive fertilization area cap
        /// without building a planner.
        /// </summary>
        public static double GetMaxFertilizationArea(TreatmentClassCollection treatmentClasses, SimulationControlTable simControlTable, List<double> periodLength)
        {
            return getMaxTreatmentArea(treatmentClasses, simControlTable, periodLength) ;
        }

        #region implemented abstract members of PlannerBase
        public override void Execute(TreatmentClassCollection aTClassCollection) {
            StringBuilder sb = new StringBuilder();
            double numberOfFertilizations = 0;
            //Check constraints for this treatmentType
            var prioritizedTreatmentClassCollection = prioritize(aTClassCollection.Where(t => t.TreatmentUnit.IsEligibleForTreatments()));
            int count = prioritizedTreatmentClassCollection.Count;
            if (prioritizedTreatmentClassCollection.Count <= 0) {
                return;
            }
            //Intensive fertilization - continue on stands already scheduled for intensive fertilization
            for (int i = 0; i < count; i++) {
                TreatmentClass treatmentClass = prioritizedTreatmentClassCollection[i];
                var treatmentUnit = treatmentClass.TreatmentUnit;
                TreatmentUnitEngine.FertilizeIntensive(treatmentUnit, _minIntervalEstablishedPhase);
                // checkConstraints still accepts a class that carries the Fertilization flag, so
                // this mark does not exclude the unit from a later pass.
                treatmentClass.ExecutedTreatment |= TreatmentType.Fertilization;
                numberOfFertilizations++;
            }
            sb.AppendLine("INTENSIVE FERTILIZATION ------------------").AppendFormat("Number of fertilized treatmentunits : {0}", numberOfFertilizations).AppendLine();
            if (VerboseOutput) {
                sb.AppendLine("\tFertilized treatmentunits: ");
                for (int i = 0; i < prioritizedTreatmentClassCollection.Count; i++) {
                    appendTreatmentClassVariables(prioritizedTreatmentClassCollection[i], sb, i == 0);
                }
            }
            //Show the results
            Pane.Activate();
            Pane.OutputString(sb.ToString());
        }
        #endregion

        private bool checkConstraints(TreatmentClass treatmentClass) {
            var tUnit = treatmentClass.TreatmentUnit;
            if (!treatmentClass.TreatmentUnit.IsReservedForIntensiveFertilization()) {
                return false;
            }

            if (tUnit.TreatmentUnitType == TreatmentUnitType.CommerciallyThinned) {
                return false;
            }
            //If some type of execution already attempted - only allow intensive fertilization
            if (treatmentClass.ExecutedTreatment != TreatmentType.None && ((treatmentClass.ExecutedTreatment & TreatmentType.Fertilization) == TreatmentType.None)) {
                return false;
            }

            //Do not fertilize if fertilization comming
            var iFert = tUnit.Treatments.Find(TreatmentType.FinalFelling);
            var fert = tUnit.Treatments.Find(TreatmentType.Fertilization);
            // If there has been a fertilization since the last final felling
            if ((iFert > 0 && fert > 0 && fert < iFert) || (iFert == -1 && fert >= 0)) {
                return false;
            }

            if (!IntensiveFertilizer.CheckSiteRestrictions(tUnit, Configuration.SiteIndexIntensiveFertilization)) {
                return false;
            }
            if (!IntensiveFertilizer.CheckStandRestrictions(tUnit, Configuration.MinSpruceProportionIntensiveFertilization, Configuration.MeanHeightIntensiveFertilization, Configuration.MinNoOfStemsIntensiveFertilization)) {
                return false;
            }

            //If this point reached - this unit is eligible for Intensive Fertilization, None found
            return true;
        }

        private void appendTreatmentClassVariables(TreatmentClass tc, StringBuilder sb, bool addHeader) {
            var forestData = tc.TreatmentUnit.Before;
            // Gives the spruce share of basal area as a percentage, for the report only.
            var spruceProportion = forestData.SpeciesBasalArea[SpeciesGroupCode.Spruce] / forestData.BasalArea * 100;

            if (addHeader) {
                sb.AppendLine("\t\tTreatmentUnit\tMeanHeight\tSpruce percentage\tSite index\tNo of stems");
            }
            sb.AppendFormat("\t\t{0}\t{1}\t{2}\t{3:0.00}\t{4}", tc.TreatmentUnit.Description, forestData.MeanHeightAll, spruceProportion, tc.TreatmentUnit.Before.SiteIndex, forestData.NoOfStems).AppendLine();
        }

        internal double GetMaxTreatmentArea(TreatmentClassCollection treatmentClasses)
        {
            return getMaxTreatmentArea(treatmentClasses, Configuration, _periodLength);
        }
        private TreatmentClassCollection prioritize(IEnumerable<TreatmentClass> treatmentClasses) {
            var prioritizedTreatmentClassCollection = new TreatmentClassCollection();
            //Choose TreatmentUnit for treatment
            foreach (var treatmentClass in treatmentClasses) {
                if (checkConstraints(treatmentClass)) {
                    prioritizedTreatmentClassCollection.Add(treatmentClass);
                }
            }
            return prioritizedTreatmentClassCollection;
        }
        /// <summary>
        /// Uses the same formula as the ordinary fertilization cap but reads the
        /// IntensiveFertilizationArea settings. For example, a yearly cap of 50 with a period
        /// length of 5 gives 250.
        /// </summary>
        private static double getMaxTreatmentArea(TreatmentClassCollection treatmentClasses, SimulationControlTable simControlTable, List<double> periodLength) {
            if (treatmentClasses.Count == 0) {
                return 0;
            }
            var period = treatmentClasses[0].CurrentPeriod;
            // If annual area constraint is specified for this period, use it.
            if (period < simControlTable.IntensiveFertilizationArea.MaxAnnualArea.Count && simControlTable.IntensiveFertilizationArea.MaxAnnualArea[period] > 0) {
                return simControlTable.IntensiveFertilizationArea.MaxAnnualArea[period] * periodLength[period];
            }
            return (periodLength[period] / 5) * simControlTable.IntensiveFertilizationArea.MaxProportion * treatmentClasses.TotalArea;
        }
    /// <summary>
    /// Fertilizes directly with a fixed interval of 1 period and runs none of the constraint
    /// checks.
    /// </summary>
    internal static void ExecutePredefinedIntensiveFertilization(TreatmentUnit treatmentUnit, TreatmentUnitEngine treatmentUnitEngine) {
            treatmentUnitEngine.FertilizeIntensive(treatmentUnit, 1);
        }
    }
}
