/*
 * Picks which treatment units get ordinary fertilization in the current period and applies it.
 * Execute passes the units that are eligible for treatments through checkConstraints, scores each
 * survivor in getPriorityFactor and sorts by that score. It then fertilizes in priority order
 * until the accumulated adjusted area reaches the cap from getMaxTreatmentArea, skipping units at
 * random with the base class's skip probability. Period gaps are converted to years by multiplying
 * by 5. PrioritizingFactor is set during prioritize and cleared at the end of Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
    public class FertilizationPlanner : PlannerBase {

        /// <summary>
        /// Period lengths indexed by period number; only the area cap reads them.
        /// </summary>
        private readonly List<double> _periodLength;
        public FertilizationPlanner(SimulationControlTable configuration, TreatmentUnitEngine treatmentUnitEngine, bool verboseOutput, Random random, List<double> periodLength) : base(configuration, treatmentUnitEngine, verboseOutput, random) {
            _periodLength = periodLength;
        }

        #region implemented abstract members of PlannerBase
        //Specific for each instance
        private double getPriorityFactor(TreatmentClass treatmentClass) {
            var period = treatmentClass.CurrentPeriod;
            var tUnit = treatmentClass.TreatmentUnit;
            var srCollection = treatmentClass.SRCollection;
            double total_growth = srCollection[period].TotalAnnualGrowth;
            double meanAge = tUnit.Before.MeanAgeTotalExclOverstorey;
            double dG = getDG(tUnit);
            return Configuration.FertilizationPriority.Alfa * total_growth + Configuration.FertilizationPriority.Beta * meanAge + Configuration.FertilizationPriority.Gamma * dG;

        }

        /// <summary>
        /// Returns false at the first rule a unit breaks and true only when every rule passes.
        /// </summary>
        private bool checkConstraints(TreatmentClass treatmentClass) {
            var period = treatmentClass.CurrentPeriod;
            var tUnit = treatmentClass.TreatmentUnit;

            if (tUnit.TreatmentUnitType == TreatmentUnitType.CommerciallyThinned) {
                return false;
            }
            if (treatmentClass.ExecutedTreatment != TreatmentType.None) {
                return false;
            }
            //Do not fertilize if intensive fertilization comming
            var iFert = tUnit.Treatments.Find(TreatmentType.FinalFelling | (TreatmentType.Planting | TreatmentType.Sowing));
            var fert = tUnit.Treatments.Find(TreatmentType.Fertilization);
            // If there has been a fertilization since the last clear cutting or regeneration
            if ((iFert > 0 && fert >= 0 && fert < iFert) || (iFert == -1 && fert >= 0)) {
                // Only an earlier intensive fertilization blocks the unit here; an ordinary one is
                // handled by the interval and total-amount rules further down.
                if (tUnit.Treatments[period - fert].Any(
                    treatment => treatment.TreatmentType == TreatmentType.Fertilization &&
                        treatment.FertilizationDetails != null && treatment.FertilizationDetails.Intensive)
                ) {
                    return false;
                }
            }

            //Do not fertilize if peat
            if (tUnit.SiteData.Peat) {
                return false;
            }
            //Check if the soil_moist_code is allowed
            List<SoilMoistureType> selectedMoistCodes = TreatmentUnitEngine.Configuration.FertilizerSoilMoistCodes.SelectedItems;
            // If no moisture codes are selected, the list is null and every unit is rejected.
            if (selectedMoistCodes == null || !selectedMoistCodes.Contains(tUnit.SiteData.SoilMoistCode)) {
                return false;
            }
            //Do not fertilize if mean height is below the limit
            if (treatmentClass.BAMeanHeight < TreatmentUnitEngine.Configuration.MeanHeightLimitFertilization) {
                return false;
            }
            //Total fertilization for treatmentunit already planned
            if (getTotalFertilization(treatmentClass) >= Configuration.MaxAmountFertilization) {
                return false;
            }

            int last_fert = treatmentClass.GetLastPeriod(TreatmentType.Fertilization);
            //Do not fertilize if last fertilization was too recent
            if (last_fert >= 0 && (period - last_fert) * 5 < Configuration.MinIntervalFertilizations) {
                return false;
            }
            //Do not fertilize if last treatment was clear cutting or artificial regeneration or harvest residue removal
            int last_thin = treatmentClass.GetLastPeriod(TreatmentType.FinalFelling | (TreatmentType.Planting | TreatmentType.Sowing) | TreatmentType.HarvestResiduesExtraction);
            if (last_thin >= 0 && (period - last_thin) * 5 < Configuration.MinIntervalTreatment) {
                return false;
            }
            //Max annual growth
            if (treatmentClass.SRCollection[period].TotalAnnualGrowth > TreatmentUnitEngine.Configuration.MaxAnnualGrowth) {
                return false;
            }
            //Max age
            if (treatmentClass.RelativeAge > Configuration.MaxRelativeAgeFertilization) {
                return false;
            }
            //Coniferous acc
            if (treatmentClass.GetConiferProportion() < TreatmentUnitEngine.Configuration.MinConiferProportion) {
                return false;
            }
            //Site index
            double siteIndex = tUnit.Before.SiteIndex;
            if (siteIndex > TreatmentUnitEngine.Configuration.SiteIndex.Max || siteIndex < TreatmentUnitEngine.Configuration.SiteIndex.Min) {
                return false;
            }
            //None found
            return true;
        }
        /// <summary>
        /// Writes one tab-separated row for the verbose report. The header is written only when
        /// addHeader is true, which Execute sets for the first row.
        /// </summary>
        private void appendTreatmentClassVariables(TreatmentClass tc, StringBuilder sb, bool addHeader) {
            if (addHeader) {
                sb.AppendLine("\t\tTreatmentUnit\tPriority factor\tRelativeAge\tConifer proportion\tSite index\tAnnual growth\tPeat");
            }
            sb.AppendFormat("\t\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", tc.TreatmentUnit.Description, tc.PrioritizingFactor, tc.RelativeAge, tc.GetConiferProportion(), tc.TreatmentUnit.Before.SiteIndex, tc.SRCollection[tc.CurrentPeriod].TotalAnnualGrowth, tc.TreatmentUnit.SiteData.Peat).AppendLine();
        }

        /// <summary>
        /// The period is read from the first class, so all classes are expected to share the
        /// current period. Execute passes the whole collection, so TotalArea covers ineligible
        /// units as well.
        /// </summary>
        private double getMaxTreatmentArea(TreatmentClassCollection treatmentClasses) {
            if (treatmentClasses.Count == 0) {
                return 0;
            }
            var period = treatmentClasses[0].CurrentPeriod;
            // If annual area constraint is specified for this period, use it.
            if (period < Configuration.FertilizationArea.MaxAnnualArea.Count && Configuration.FertilizationArea.MaxAnnualArea[period] > 0) {
                // With a yearly cap of 100 and a period length of 5, the cap is 500.
                return Configuration.FertilizationArea.MaxAnnualArea[period] * _periodLength[period];
            }
            // Without a yearly cap, a 5-year period with MaxProportion 0.02 and a total area of
            // 1000 gives 1 × 0.02 × 1000 = 20.
            return (_periodLength[period] / 5) * Configuration.FertilizationArea.MaxProportion * treatmentClasses.TotalArea;
        }
        /// <summary>
        /// Setting PrioritizingFactor here changes each accepted TreatmentClass itself. Execute
        /// clears those values when it finishes.
        /// </summary>
        private TreatmentClassCollection prioritize(IEnumerable<TreatmentClass> treatmentClasses) {
            var prioritizedTreatmentClassCollection = new TreatmentClassCollection();
            //Choose TreatmentUnit for treatment
            foreach (var treatmentClass in treatmentClasses) {
                if (checkConstraints(treatmentClass)) {
                    treatmentClass.PrioritizingFactor = getPriorityFactor(treatmentClass);
                    prioritizedTreatmentClassCollection.Add(treatmentClass);
                }
            }
            prioritizedTreatmentClassCollection.SortByPriority();

            return prioritizedTreatmentClassCollection;
        }

        /// <summary>
        /// Computes the quadratic mean diameter, weighting each valid tree by stems × unit weight ×
        /// expansion factor. For two equally weighted trees of diameters 10 and 20, the result is
        /// sqrt((100 + 400) / 2) ≈ 15.8. With no valid trees, 0/0 gives NaN.
        /// </summary>
        private double getDG(TreatmentUnit tUnit) {
            double ba = 0;
            double ba_d2 = 0;
            foreach (var predUnit in tUnit.PredictionUnits) {
                foreach (var tree in predUnit.Trees.Valid) {
                    var ba_stand = Math.Pow(tree.Diameter, 2.0);
                    ba_d2 += ba_stand * predUnit.Weight * tree.Stems * predUnit.TreeExpansionFactor;
                    ba += predUnit.Weight * tree.Stems * predUnit.TreeExpansionFactor;
                }
            }
            return Math.Sqrt((ba_d2 / ba));
        }

        /// <summary>
        /// Walks back from the current period, summing AmountFertilizer. It stops before the first
        /// period whose executed treatment includes final felling, planting or sowing, so that
        /// period is not counted.
        /// </summary>
        private int getTotalFertilization(TreatmentClass aTClass) {
            int fert = 0;
            for (int j = aTClass.CurrentPeriod; j >= 0; j--) {
                if ((aTClass.SRCollection[j].ExecutedTreatment & (TreatmentType.FinalFelling | (TreatmentType.Planting | TreatmentType.Sowing))) > 0) {
                    break;
                }
                fert += aTClass.SRCollection[j].AmountFertilizer;
            }
            return fert;
        }

        public override void Execute(TreatmentClassCollection aTClassCollection) {
            StringBuilder sb = new StringBuilder();
            StringBuilder sbData = new StringBuilder();
            double number_of_fert = 0;
            var prioritizedTreatmentClassCollection = prioritize(aTClassCollection.Where(t => t.TreatmentUnit.IsEligibleForTreatments()));
            if (prioritizedTreatmentClassCollection.Count <= 0) {
                return;
            }
            double area_fert_accumulated = 0;
            double maxTreatmentArea = getMaxTreatmentArea(aTClassCollection);
            double probability = this.GetProbabilityToSkipTreatment();
            foreach (TreatmentClass treatmentClass in prioritizedTreatmentClassCollection) {
                // The cap is tested before each unit is fertilized, so the last unit can push the
                // total past it. For example, with a cap of 20, an accumulated 19 and a unit of 5,
                // the total ends at 24.
                if (area_fert_accumulated >= maxTreatmentArea) {
                    break;
                }

                var tUnit = treatmentClass.TreatmentUnit;

                // A fresh draw is made for each unit, and a skipped unit adds nothing to the area.
                double randomNumber = Random.NextDouble();
                if (randomNumber < probability) {
                    continue;
                }
                // If the engine reports that fertilization was not applied, the unit is neither
                // counted nor marked.
                if (!TreatmentUnitEngine.Fertilize(tUnit)) {
                    continue;
                }
                area_fert_accumulated += tUnit.AdjustedAreaFactor;
                treatmentClass.ExecutedTreatment |= TreatmentType.Fertilization;
                //Set the created priority - used by priorities when ordering harvest_residues
                SetPriorityOnExecutedTreatment(TreatmentType.Fertilization, tUnit, treatmentClass.PrioritizingFactor);
                number_of_fert++;
                if (VerboseOutput) {
                    if (sbData.Length == 0) {
                        sbData.AppendLine("\t\tTreatmentUnit\tFertilized area\tFertilized area acc");
                    }
                    sbData.AppendFormat("\t\t{0}\t{1:F2}\t{2:#,##0.}", tUnit.Description, tUnit.AdjustedAreaFactor, area_fert_accumulated).AppendLine();
                }
            }
            sb.AppendLine("FERTILIZATION ------------------").AppendFormat("Number of fertilized treatmentunits : {0}", number_of_fert).AppendLine();
            if (VerboseOutput) {
                sb.AppendFormat("\tMax area : {0}", maxTreatmentArea).AppendLine().AppendLine("\tPrioritized treatmentunits (highest priority first): ");
                for (int i = 0; i < prioritizedTreatmentClassCollection.Count; i++) {
                    appendTreatmentClassVariables(prioritizedTreatmentClassCollection[i], sb, i == 0);
                }
                sb.AppendLine("\tFertilized treatmentunits : ");
                sb.AppendLine(sbData.ToString());
            }
            //Show the results
            Pane.Activate();
            Pane.OutputString(sb.ToString());
            // Clearing the factors keeps this planner's scores from staying on classes that other
            // planners later use.
            prioritizedTreatmentClassCollection.ClearPrioritizingFactors();
        }
        #endregion
        /// <summary>
        /// Fertilizes directly, with no constraint checks, priority or area cap.
        /// </summary>
        internal static void ExecutePredefinedFertilization(TreatmentUnit treatmentUnit, TreatmentUnitEngine treatmentUnitEngine) {
            treatmentUnitEngine.Fertilize(treatmentUnit);
        }
    }
}
