/*
 * Simulates nature conservation understorey cleaning on a treatment unit and decides whether such
 * a cleaning applies to it. DoUnderstoreyCleaning cuts a fraction of the residual stems of
 * matching trees in tree-plot prediction units. It totals the cut stems and the area, and when
 * anything was cut it adds one treatment and updates the prediction units and then the unit. The
 * static applicability check screens out unit type and recent cleanings, then counts matching
 * current stems against a threshold. Both methods share isCorrectSpecies and the inclusive
 * diameter range.
 */
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.Treatment;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning
{
    public class UnderstoreyCleaningSimulator
    {
        /// <summary>
        /// A fraction of 0 or less returns false before any tree is touched. Both diameter limits
        /// are inclusive.
        /// </summary>
        public bool DoUnderstoreyCleaning(TreatmentUnit treatmentUnit, SpeciesGroupCode? speciesToClean, double minDiameter, double maxDiameter, double fraction)
        {
            double totalStemsToBeCleaned = 0;
            double totalAreaToBeCleaned = 0;

            if (fraction <= 0)
                return false;

            // Only prediction units whose Before plot type has the Trees flag are cleaned.
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits.Where(s => s.Before.PlotType.HasFlag(PlotTypes.Trees)))
            {
                bool anyStemsCleaned = false;
                // ef scales per-tree stems to the unit's total. For example, with Weight 0.5 and
                // TreeExpansionFactor 20, ef is 10, and a tree with 10 residual stems at fraction
                // 0.4 loses 4 stems, adding 40 to the total while keeping 6.
                double ef = predictionUnit.Weight*predictionUnit.TreeExpansionFactor;
                foreach (Tree tree in predictionUnit.Trees.TreesOnly)
                {
                    if ((tree.StemsResidual > 0) && isCorrectSpecies(tree.SpeciesGroup, speciesToClean) && (tree.Diameter >= minDiameter) &&
                        (tree.Diameter <= maxDiameter))
                    {
                        double cutStems = tree.StemsResidual*fraction;
                        totalStemsToBeCleaned += cutStems*ef;
                        float stemsLeft = tree.StemsResidual*(1f - (float) fraction);
                        tree.SetStemsResidual(stemsLeft, Tree.CutStemsDestination.LeftAsLitter);
                        // A full cut additionally marks the residual tree as removed and adds the
                        // Dead flag.
                        if (fraction >= 1.0)
                        {
                            tree.TreeCategoryResidual = TreeCategoryType.RemovedTree;
                            tree.TreeTypeResidual |= TreeType.Dead;
                        }
                        anyStemsCleaned = true;
                    }
                }

                // Area is added once per unit as Weight * fraction, however many trees were cut in
                // it.
                if (anyStemsCleaned)
                    totalAreaToBeCleaned += (predictionUnit.Weight * fraction);
            }

            // A treatment is recorded only when stems were actually cut. The cut stem total and
            // minDiameter go into the cutting details.
            if (totalStemsToBeCleaned > 0)
            {
                CuttingTreatmentDetails details = new CuttingTreatmentDetails(minDiameter, false, ThinningSystem.NotSpecified,
                        TreatmentModel.Thinning.ThinningNumber.Unknown, 0, false, totalStemsToBeCleaned, false);
                Treatment understoreyTreatment = new Treatment(TreatmentType.NatureConservationUnderstoreyCleaning, 0, details);
                understoreyTreatment.TreatedArea = totalAreaToBeCleaned; // treated area makes much more sense when understorey treatment intensity is handled
                // Every prediction unit, including those without tree plots, is updated with the
                // treatment before it is added to the unit's list and before
                // treatmentUnit.UpdateAfter runs.
                foreach (PredictionUnit puToThin in treatmentUnit.PredictionUnits)
                    puToThin.UpdateAfter(understoreyTreatment);

                treatmentUnit.Treatments.Add(understoreyTreatment);
                treatmentUnit.UpdateAfter();
            }

            return totalStemsToBeCleaned > 0;
        }


        public static CleaningGuideStatus CheckUnderstoreyCleaningApplicabilityStatus(TreatmentUnit treatmentUnit, double stemsThreshold, SpeciesGroupCode? speciesToClean, 
            double minDiameter, double maxDiameter, int periodsToWait)
        {
            // Nature conservation units are rejected before any other test.
            if (treatmentUnit.TreatmentUnitType == TreatmentUnitType.NatureConservation)
                return CleaningGuideStatus.IsNatureConservationArea;

            // A negative result skips the waiting rule. For example, with periodsToWait 4, results
            // from 0 to 3 block the cleaning and 4 allows it.
            int lastNatureConservationUnderstoreyCleaning = treatmentUnit.Treatments.Find(TreatmentType.NatureConservationUnderstoreyCleaning,
                TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees);

            if (lastNatureConservationUnderstoreyCleaning >= 0 && lastNatureConservationUnderstoreyCleaning < periodsToWait)
                return CleaningGuideStatus.AnotherTreatmentAlreadyApplied;

            double totalStems = 0;
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits.Where(s => s.Before.PlotType.HasFlag(PlotTypes.Trees)))
            {
                double ef = predictionUnit.Weight * predictionUnit.TreeExpansionFactor;
                foreach (Tree tree in predictionUnit.Trees.TreesOnly)
                {
                    if ((tree.Diameter >= minDiameter) &&
                        (tree.Diameter <= maxDiameter) &&
                        isCorrectSpecies(tree.SpeciesGroup, speciesToClean))
                    {
                        // Counts current Stems, not StemsResidual as DoUnderstoreyCleaning does.
                        // For example, with an ef of 10, 8 matching stems give 80, which is
                        // NotEnoughStems against a threshold of 100.
                        totalStems += tree.Stems * ef;
                    }
                }
            }
            if (totalStems < stemsThreshold)
                return CleaningGuideStatus.NotEnoughStems;

            return CleaningGuideStatus.OK;
        }

        private static bool isCorrectSpecies(SpeciesGroupCode sp, SpeciesGroupCode? speciesToClean)
        {
            // A null value or Unknown matches every species; otherwise the species group must be
            // equal.
            return (!speciesToClean.HasValue || speciesToClean.Value == SpeciesGroupCode.Unknown || speciesToClean.Value == sp);
        }


    }
}
