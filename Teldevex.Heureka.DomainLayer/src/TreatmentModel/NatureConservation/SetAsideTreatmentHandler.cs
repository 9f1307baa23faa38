/*
 * Decides and applies treatments for a set-aside treatment unit linked to a parent unit, using the
 * parent's per-period record of performed treatments and the nature conservation settings.
 * TreatAsParent tells whether the current period should copy the parent, which it allows only in
 * the first generation. PerformSameTreatmentsAsParent replays the parent's matching treatments of
 * the current period on this unit, while CheckAndPerformSetAsideTreatments applies one configured
 * treatment type when the parent did a matching treatment. All three public methods return false
 * or do nothing when there is no parent program or parent id, or the set-aside type is NoRelation.
 * Each action runs only when its thinning, selection or cleaning guide reports it applicable.
 */
using System;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Cleaning;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation
{
    public static class SetAsideTreatmentHandler
    {
        /// <summary>
        /// Returns true only when the generation is 1 and the within-stand or edge-zone flag for
        /// the first generation is set in the table; any other set-aside type or later generation
        /// gives false.
        /// </summary>
        public static bool TreatAsParent(TreatmentUnit tUnit, FellingYears parentProgram)
        {
            if (parentProgram == null || tUnit.ParentTreatmentUnitGuid == null || tUnit.ParentTreatmentUnitGuid == Guid.Empty ||
                tUnit.SetAsideType == SetAsideType.NoRelation)
                return false;

            var natureConservationTable = tUnit.ForestDomain.DomainSettingsCategory.GetControlTable<
                NatureConservationControlTable>();

            //at the moment we only support two methods of "treating as the parent" production run.
            //the set-aside treatment can be performed as only the same treatments as performed on the parent (not adjusted
            //to fit the current treatment unit if only a smaller thinning would be applicable for instance), and this should
            //be used for the first generation of the set-aside run.
            //all other set-aside runs and generations will have to be done with the straightforward set-aside logic.
            //(not all combinations of the options in the natureConservationTable are valid though, see code below).
            int currentGeneration = getGeneration(tUnit.CurrentPeriod, parentProgram);
            // Example: the parent had a final felling in period 0 and the current period is 4, so
            // the count reaches 2 and the result is false.
            if (currentGeneration == 1)
            {
                if (tUnit.SetAsideType == SetAsideType.WithinStand)
                    return natureConservationTable.InnerStandTreatAsParentFirstGeneration;
                if (tUnit.SetAsideType == SetAsideType.EdgeZone)
                    return natureConservationTable.EdgeZoneTreatAsParentFirstGeneration;
            }

            return false;
        }

        /// <summary>
        /// Returns 1 plus the number of parent periods, from 0 through the given period and
        /// including it, that hold at least one final felling. The upper bound is capped at the
        /// last array index, so an empty record gives 1 and a period past the end reads no further.
        /// </summary>
        private static int getGeneration(int period, FellingYears parentProgram)
        {
            int generation = 1;
            //count every timber fellling before the period we observe.
            for (int i = 0; i <= Math.Min(parentProgram.PerformedTreatments.Length - 1, period); i++)
            {
                // Any makes a period with several final fellings count once.
                if (parentProgram.PerformedTreatments[i].Any(t => TreatmentCollection.IsFinalFelling(t)))
                    generation++;
            }

            return generation;
        }

        /// <summary>
        /// Copies the parent's treatments of the current period onto this unit, each one checked
        /// against this unit's own guides before it is carried out.
        /// </summary>
        public static void PerformSameTreatmentsAsParent(TreatmentUnitEngine tEngine, TreatmentUnit tUnit, FellingYears parentProgram, IControlCategory cc, IThinningGuide thinGuide, SelectionGuide sfGuide)
        {
            // The length test keeps the later index into PerformedTreatments inside the array.
            if (parentProgram == null || tUnit.ParentTreatmentUnitGuid == null || tUnit.ParentTreatmentUnitGuid == Guid.Empty ||
                tUnit.SetAsideType == SetAsideType.NoRelation || parentProgram.PerformedTreatments.Length <= tUnit.CurrentPeriod)
                return;
            var natureConservationTable = tUnit.ForestDomain.DomainSettingsCategory.GetControlTable<
                NatureConservationControlTable>();
            TreatmentModelControlTable tmcTable = cc.GetControlTable<TreatmentModelControlTable>();

            // Flags are tested one by one, so a single value carrying several flags can lead to
            // thinning, selection and cleaning in that order.
            void performTreatment(TreatmentType treatment)
            {
                if (treatment.HasFlag(TreatmentType.Thinning))
                {
                    // The thinning grade is set on the unit before the applicability check.
                    thinGuide.SetThinningGrade(tUnit);
                    if (thinGuide.IsThinningApplicable(true) == ThinningGuideStatus.OK)
                        tEngine.Thin(tUnit);
                }
                if (treatment.HasFlag(TreatmentType.Selection))
                    if (sfGuide.IsSelectionApplicable())
                        tEngine.SelectionFelling(tUnit, new ThinningSpecification(1, false, 0, 0), sfGuide, true);
                if (treatment.HasFlag(TreatmentType.Cleaning))
                {
                    // The same recommended stem number is used for the check and for the cleaning
                    // itself.
                    double recStem = tEngine.GetRecStem(tUnit);
                    if (CleaningSimulator.GetCleaningApplicabilityStatus(tUnit, recStem, tmcTable.MinStemsCleaned,
                        tmcTable.MeanHeightCleaning, tmcTable.MinPropThinnablePlots) == CleaningGuideStatus.OK)
                        tEngine.Clean(tUnit, recStem, 0);
                }
            }

            //get all treatments performed by the parent treatment unit in the given year.
            var treatments = parentProgram.PerformedTreatments[tUnit.CurrentPeriod].Where(t =>
                ((int)t & 262) > 0).ToList();

            // Only values whose integer form shares a bit with mask 262 are kept, and each one is
            // applied in the order of the parent's list.
            foreach (var treatment in treatments)
            {
                performTreatment(treatment);
            }
            
        }

        /// <summary>
        /// Applies the treatment type configured for the set-aside type, at most once per call,
        /// when the parent did a matching treatment in the current period.
        /// </summary>
        public static void CheckAndPerformSetAsideTreatments(TreatmentUnitEngine tEngine, TreatmentUnit tUnit, FellingYears parentProgram, IThinningGuide thinGuide, SelectionGuide sfGuide)
        {
            if (parentProgram == null || tUnit.ParentTreatmentUnitGuid == null || tUnit.ParentTreatmentUnitGuid == Guid.Empty ||
                tUnit.SetAsideType == SetAsideType.NoRelation || parentProgram.PerformedTreatments.Length <= tUnit.CurrentPeriod)
                return;
            var natureConservationTable = tUnit.ForestDomain.DomainSettingsCategory.GetControlTable<
                NatureConservationControlTable>();

            // WithinStand uses the inner-stand settings; every other type, EdgeZone included, uses
            // the edge-zone settings.
            double treatmentMinArea = tUnit.SetAsideType == SetAsideType.WithinStand ? natureConservationTable.InnerStandMinArea : natureConservationTable.EdgeZoneMinArea;
            TreatmentType treatmentType = tUnit.SetAsideType == SetAsideType.WithinStand ? natureConservationTable.InnerStandTreatmentType : natureConservationTable.EdgeZoneTreatmentType;

            if (treatmentType == TreatmentType.None)
                return;
            // A minimum area of zero or less turns the area limit off.
            if (treatmentMinArea > 0 && tUnit.Area < treatmentMinArea)
                return;

            // The parent's current period has to hold some treatment sharing a bit with mask
            // 16652.
            if (parentProgram.PerformedTreatments[tUnit.CurrentPeriod].Any(t => ((int)t & 16652) > 0))
            {
                // The grade is set even when the configured type is selection.
                thinGuide.SetThinningGrade(tUnit);
                // Types are compared by equality, so a combined flag value matches neither branch
                // and nothing is done.
                if (treatmentType == TreatmentType.Thinning)
                    if (thinGuide.IsThinningApplicable(true) == ThinningGuideStatus.OK)
                        tEngine.Thin(tUnit);
                if (treatmentType == TreatmentType.Selection)
                    if (sfGuide.IsSelectionApplicable())
                        tEngine.SelectionFelling(tUnit, new ThinningSpecification(1, false, 0, 0), sfGuide, true);

            }
        }
    }
}
