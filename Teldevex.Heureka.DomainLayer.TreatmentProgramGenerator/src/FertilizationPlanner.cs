/*
 * Re-simulates a treatment unit's history so that fertilizations chosen by a policy are inserted
 * into it. ApplyFertilization asks FertilizationPolicyPlanner for candidate periods, drops those
 * before the start period and hands the rest to doApplyFertilization. That method rewinds the unit
 * to the first such period and replays each later period: the treatments already recorded for it,
 * a fertilization where planned, then growth over the original interval. applyTreatment
 * re-executes one period's recorded treatments by type, using the thinning and selection
 * specifications held by the TreatmentProgramGenerator. The unit's control categories are copied
 * before the replay and written back afterwards.
 */
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Thinning;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// Plans fertilization operations
    /// 
    /// </summary>
    class FertilizationPlanner
    {
        private readonly PlanVisTreatmentControlTable _planWiseTreatmentControlTable;
        private readonly TpgControlTable _tpgControlTable;
        private readonly TreatmentProgramGenerator _treatmentProgramGenerator; 
        private readonly TreatmentUnitEngine _treatmentUnitEngine;

        public FertilizationPlanner(
            TreatmentProgramGenerator treatmentProgramGenerator, 
            TpgControlTable tpgControlTable,
            PlanVisTreatmentControlTable planWiseTreatmentControlTable, 
            TreatmentUnitEngine treatmentUnitEngine)
        {
            _treatmentProgramGenerator = treatmentProgramGenerator;
            _tpgControlTable = tpgControlTable;
            _planWiseTreatmentControlTable = planWiseTreatmentControlTable;
            _treatmentUnitEngine = treatmentUnitEngine;
        }

        /// <summary>
        /// Returns the first fertilization period when fertilization was applied, otherwise the
        /// unit's current period unchanged; for example, planned periods 1, 3 and 5 with
        /// startPeriod 3 replay from period 3 and return 3.
        /// </summary>
        public int ApplyFertilization(TreatmentUnit tUnit, int finalFellingPeriod, int startPeriod)
        {
            // Both NONE and INTENSIVE skip planning here, so the unit is left untouched.
            if ((_tpgControlTable.FertilizationPolicy == FertilizationPolicyType.FP_NONE)
                ||(_tpgControlTable.FertilizationPolicy == FertilizationPolicyType.INTENSIVE))
            {
                return tUnit.CurrentPeriod;
            }

            var fp = new FertilizationPolicyPlanner(_planWiseTreatmentControlTable);
            var fertilizationPeriods =
                fp.Plan(tUnit, _tpgControlTable.FertilizationPolicy, finalFellingPeriod,
                        _treatmentProgramGenerator.PeriodMidth).Where(p => p >= startPeriod).ToList();
            if (!fertilizationPeriods.Any())
                return tUnit.CurrentPeriod;

            doApplyFertilization(tUnit, fertilizationPeriods);
            return fertilizationPeriods[0];
        }

        private void doApplyFertilization(TreatmentUnit tUnit, IList<int> fertilizationPeriods)
        {
            // Snapshots are taken before the rewind because GoToPeriod and the replay change the
            // unit; the category array is a shallow array copy and is restored element by element
            // at the end.
            var originalTarfCategories = (IControlCategory[]) tUnit.TreatmentControlCategoryArray.Clone();
            // Years are indexed by period from 0 through the current period, so growth steps in
            // the replay follow the original calendar rather than any years rewritten during it.
            var originalYears = new double[tUnit.CurrentPeriod + 1];
            for (int p = 0; p <= tUnit.CurrentPeriod; p++)
            {
                originalYears[p] = tUnit.GetYear(p);
            }

            int firstFertilizationPeriod = fertilizationPeriods[0];
            int finalPeriod = tUnit.CurrentPeriod;
            // Recorded treatments are cloned so the replay reads the original schedule while the
            // re-executed treatments alter the unit.
            var existingTreatments = tUnit.Treatments.Clone(tUnit);

            _treatmentProgramGenerator.GoToPeriod(tUnit, firstFertilizationPeriod, tUnit.GetPeriodLength(2));

            // GoToPeriod overwrites year for first visit
            if ((firstFertilizationPeriod == 0) && (tUnit.CurrentPeriod == 1))
                firstFertilizationPeriod = 1;

            // Each period runs its treatments, then fertilization, then growth, so fertilization
            // acts on the stand left by that period's cutting.
            for (int p = firstFertilizationPeriod; p <= finalPeriod; p++)
            {
                applyTreatment(tUnit,p,existingTreatments);

                if (fertilizationPeriods.Contains(p))
                {
                    _treatmentUnitEngine.Fertilize(tUnit);
                }
                // The last period is not grown, since originalYears has no entry beyond it.
                if (p < finalPeriod)
                {
                    // For example, original years 10 and 15 for periods p and p+1 give a growth
                    // step of 5 years.
                    var length = originalYears[p + 1] - originalYears[p];
                    _treatmentUnitEngine.Grow(tUnit, length, true, true);
                }
            }

            for (int i = 0; i < originalTarfCategories.Length; i++)
            {
                tUnit.TreatmentControlCategoryArray[i] = originalTarfCategories[i];
            }
        }

        private void applyTreatment(TreatmentUnit tUnit,int fertilizationPeriod, TreatmentCollection existingTreatments)
        {
            // Indexing by period yields that period's recorded treatments, which are applied in
            // collection order.
            foreach (var t in existingTreatments[fertilizationPeriod]) 
            {
                // A treatment of database origin, or a period of zero or below, returns from the
                // method, so any later treatments in the same period are not replayed either.
                if ((t.DataBaseOrigin)||(fertilizationPeriod<=0))
                    return;
                
                switch (t.TreatmentType)
                {
                    case TreatmentType.Cleaning:
                        double minBarkedStemDiameter = _treatmentUnitEngine.GetRecStem(tUnit);
                        _treatmentUnitEngine.Clean(tUnit, minBarkedStemDiameter, 0);
                        break;
                    case TreatmentType.Thinning:
                        var thinningGuide = _treatmentUnitEngine.GetThinningGuide(tUnit);
                        // UseThinningGuide is turned off only while the specification is updated
                        // and is then set back, so the shared configuration keeps its value after
                        // the call.
                        var useGuide = _planWiseTreatmentControlTable.ThinningConfigurationManager.ThinningConfiguration.UseThinningGuide;
                        _planWiseTreatmentControlTable.ThinningConfigurationManager.ThinningConfiguration.UseThinningGuide = false;
                        _treatmentProgramGenerator.ThinningSpecification.Update(_planWiseTreatmentControlTable, thinningGuide, tUnit, TreatmentType.Thinning);
                        _treatmentProgramGenerator.ThinningSpecification.ExtractHarvestResidues = _tpgControlTable.ForestFuelExtractionThinning;
                        // A recorded intensity replaces the one computed by Update.
                        if (t.CuttingDetails.ThinningIntensity != null)
                            _treatmentProgramGenerator.ThinningSpecification.Intensity =
                                (double)t.CuttingDetails.ThinningIntensity;
                        _planWiseTreatmentControlTable.ThinningConfigurationManager.ThinningConfiguration.UseThinningGuide = useGuide;
                        _treatmentUnitEngine.Thin(
                                tUnit, 
                                _treatmentProgramGenerator.ThinningSpecification,
                                enforced: t.Enforced);
                        break;
                    case TreatmentType.FinalFelling:
                    // Stump extraction is requested only when final-felling fuel extraction is on
                    // and stump utilization is positive; seed-tree felling below uses the same
                    // rule.
                    _treatmentUnitEngine.DoFinalFelling(
                            tUnit,
                            new FinalFellingSpecification(
                                _tpgControlTable.ForestFuelExtractionFinalFelling,
                                _tpgControlTable.ForestFuelExtractionFinalFelling &&
                                (_planWiseTreatmentControlTable.Utilization.Stump > 0)));
                    break;
                    case TreatmentType.Selection:
                        var selectionGuide = _treatmentUnitEngine.GetSelectionGuide(tUnit);
                        // Selection felling runs only if the guide reports it applicable;
                        // otherwise the period's selection is skipped without error.
                        if (selectionGuide.IsSelectionApplicable())
                        {
                            _treatmentUnitEngine.SelectionFelling(
                                tUnit,
                                _treatmentProgramGenerator.SelectionSpecification,
                                selectionGuide,
                                true);
                        }
                        break;
                    case TreatmentType.FinalFellingSeedTrees:
                        _treatmentUnitEngine.DoFinalFellingSeedTree(
                            tUnit, 
                            new FinalFellingSpecification(
                                _tpgControlTable.ForestFuelExtractionFinalFelling, 
                                _tpgControlTable.ForestFuelExtractionFinalFelling && (_planWiseTreatmentControlTable.Utilization.Stump > 0)), 
                            false);
                        break;
                    default:
                        // Any other treatment type stops the replay with an exception.
                        throw new HeurekaModelErrorException("Unsupported treatment type " + t.TreatmentType +
                                                             " found when applying fertilization policy");
                }
            }
        }
    }
}
