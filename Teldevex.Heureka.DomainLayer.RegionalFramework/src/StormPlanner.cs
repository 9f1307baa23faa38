/*
 * Handles storm damage when the wind damage model is enabled. StormLagergrenEngine runs over all
 * classes first, and the loop then reads each class's WindThrownTreatment and WindThrowProportion.
 * Damaged classes get a salvage thinning, a final felling through FinalFellingPlanner, or
 * replanting when they are completely thrown and left untreated. Each damaged unit then has its
 * wind mortality and deadwood recorded on its trees. Units that were actually thinned or felled
 * are collected into two lists, and harvest residue removal is planned for each list with its own
 * forest fuel area share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.RegionalFramework.Storm;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework {
    public class StormPlanner : PlannerBase {
        readonly double _minSpruce;
        readonly RegVisTreatmentModelControlTable _treatmentModelControlTable;
        readonly double _maxThinningVolumeProportion;
        readonly List<double> _periodLength;
        public StormPlanner(SimulationControlTable configuration, TreatmentUnitEngine treatmentUnitEngine, bool verboseOutput, Random random, List<double> periodLength) : base(configuration, treatmentUnitEngine, verboseOutput, random) {
            // A direct cast, so it throws InvalidCastException if the engine's configuration is of
            // another type.
            _treatmentModelControlTable = (RegVisTreatmentModelControlTable) treatmentUnitEngine.Configuration;
            _minSpruce = _treatmentModelControlTable.Restrictions.MinSpruce;
            _maxThinningVolumeProportion = configuration.ThinningProportion;
            _periodLength = periodLength;
        }
        public override void Execute(TreatmentClassCollection aTClassCollection) {
            Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization.IntensiveFertilizorManager iFertilizationManager;
            if (!_treatmentModelControlTable.UseWindDamageModel) {
                return;
            }

            var stormEngine = new StormLagergrenEngine(_treatmentModelControlTable, Random);
            stormEngine.Execute(aTClassCollection);
            // The manager gets the intensive fertilization area cap and thresholds and is handed
            // to each final felling below.
            iFertilizationManager = new IntensiveFertilizorManager(IntensiveFertilizationPlanner.GetMaxFertilizationArea(aTClassCollection, Configuration, _periodLength), Configuration.MinSpruceProportionIntensiveFertilization, Configuration.MeanHeightIntensiveFertilization, (double)Configuration.MinNoOfStemsIntensiveFertilization, Configuration.SiteIndexIntensiveFertilization);

            double fellingArea = 0;
            var sb = new StringBuilder();
            List<TreatmentUnit> WeedingTUList = new List<TreatmentUnit>();
            List<TreatmentUnit> FinalfellingTUList = new List<TreatmentUnit>(); 
            if (_treatmentModelControlTable.UseWindDamageModel) {
                double scalingFactor = 0.0;
                foreach (TreatmentClass tClass in aTClassCollection.Where(tc => tc.WindThrownTreatment != WindThrowTreatment.NoWindThrow)) {
                    // Takes a snapshot of residual stems per prediction unit and tree before any
                    // salvage treatment. updateTreeWindMortality compares against it to work out
                    // the stems lost.
                    var stems_before = tClass.TreatmentUnit.GetTreeValues(t => t.StemsResidualArray[tClass.CurrentPeriod]);
                    if (tClass.WindThrownTreatment == WindThrowTreatment.Thinning) {
                        // The setting is on the shared treatment model configuration. It is set to
                        // 0 for the salvage thinning and restored in finally, so the change is
                        // undone even if the thinning throws.
                        var cachedCutStemsToLeaveInForestAfterThinning = _treatmentModelControlTable.CutStemsToLeaveInForestAfterThinning;
                        try
                        {
                            _treatmentModelControlTable.CutStemsToLeaveInForestAfterThinning = 0.0;
                            // The thinning grade comes from WindThrowProportionOtherStands. A
                            // grade of 0 skips the thinning, and the unit is then not added to the
                            // weeding list.
                            tClass.ThinningGrade = _treatmentModelControlTable.WindThrowProportionOtherStands;
                            if (tClass.ThinningGrade > 0 && ThinningPlanner.ExecuteThinning(tClass, TreatmentUnitEngine, false, ref scalingFactor, VerboseOutput, sb, true)) {
                                WeedingTUList.Add(tClass.TreatmentUnit);
                            }
                        }
                        finally
                        {
                            _treatmentModelControlTable.CutStemsToLeaveInForestAfterThinning = cachedCutStemsToLeaveInForestAfterThinning;
                        }
                    }
                    else if (tClass.WindThrownTreatment == WindThrowTreatment.FinalFelling &&
                             FinalFellingPlanner.ExecuteFinalFelling(this, tClass, TreatmentUnitEngine,
                                 _treatmentModelControlTable, Configuration, ref fellingArea, iFertilizationManager,
                                 Random, VerboseOutput, sb, false, tClass.RegenerationSpecification)) {
                        // Only units whose final felling reports success get residue planning.
                        FinalfellingTUList.Add(tClass.TreatmentUnit);
                    }

                    else if (tClass.WindThrownTreatment == WindThrowTreatment.WindThrowNoTreatment && tClass.WindThrowProportion >= 0.9999) {
                        // Do regeneration operation with no old trees left
                        var regSpec = new RegenerationSpecification(0.0, 0,
                            RegenerationMethodCode.Planting, tClass.TreatmentUnit.Before.DominantSpecies,
                            SoilPreparationTreatmentCode.SoilScarification, false);
                        // Runs only when essentially the whole stand was thrown, using 0.9999 as
                        // the tolerance. The unit is replanted with its dominant species after
                        // soil scarification; a partly thrown untreated stand gets no
                        // regeneration.
                        RegenerationPlanner.ExecutePredefinedRegeneration(tClass.TreatmentUnit, TreatmentUnitEngine,
                            regSpec, _periodLength);
                    }

                    // Untreated windthrow leaves all thrown stems as deadwood. Treated stands use
                    // the configured share.
                    var deadwoodProportion = tClass.WindThrownTreatment == WindThrowTreatment.WindThrowNoTreatment ? 1.0 : _treatmentModelControlTable.DeadWoodProportionAfterStorm;
                    updateTreeWindMortality(tClass.TreatmentUnit, stems_before, deadwoodProportion, tClass.WindThrownTreatment, tClass.WindThrowProportion);
                }

                if (WeedingTUList.Count > 0)
                {
                    double forest_fuel_area_percentage = 0;
                    // Management systems other than the two listed leave the share at 0.
                    if (Configuration.ManagementSystem == TreatmentManagement.Continuous)
                    {
                        forest_fuel_area_percentage = Configuration.AreaExtentForestFuelSelection;
                    }
                    else if (Configuration.ManagementSystem == TreatmentManagement.EvenAged)
                    {
                        forest_fuel_area_percentage = Configuration.AreaExtentForestFuel;
                    }
                    PlanForHarvestResidue(WeedingTUList, TreatmentType.Thinning, _minSpruce, forest_fuel_area_percentage);
                }
                if (FinalfellingTUList.Count > 0)
                {
                    double forest_fuel_area_percentage = 0;
                    if (Configuration.ManagementSystem == TreatmentManagement.Continuous)
                    {
                        forest_fuel_area_percentage = Configuration.AreaExtentForestFuelSelection;
                    }
                    else if (Configuration.ManagementSystem == TreatmentManagement.EvenAged)
                    {
                        // Final felling reads its own even-aged setting, AreaExtentForestFuelFF,
                        // instead of AreaExtentForestFuel.
                        forest_fuel_area_percentage = Configuration.AreaExtentForestFuelFF;
                    }
                    PlanForHarvestResidue(FinalfellingTUList, TreatmentType.FinalFelling, _minSpruce, forest_fuel_area_percentage);
                }
            }
        }

        /// <summary>
        /// For untreated windthrow, lost stems are the snapshot times the thrown proportion;
        /// otherwise they are the snapshot minus the current residual. The deadwood share of the
        /// lost stems is taken off StemsHarvested, floored at 0. For example, 100 stems before, 60
        /// residual and a share of 0.3 give 40 lost and 12 deadwood, so 40 harvested becomes 28.
        /// </summary>
        private void updateTreeWindMortality(TreatmentUnit tUnit, IDictionary<Guid, IDictionary<Guid, float>> stemsBefore, double deadwoodProportion, WindThrowTreatment windThrownTreatment, double windThrownProportion) {
            foreach (var pUnit in tUnit.PredictionUnits) {
                IDictionary<Guid, float> predBefore;

                // Prediction units and trees missing from the snapshot are left as they are.
                if (!stemsBefore.TryGetValue(pUnit.PredictionUnitGuid, out predBefore)) {
                    continue;
                }

                foreach (var tree in pUnit.Trees) {
                    float stemsBeforeArray;
                    if (predBefore.TryGetValue(tree.TreeGuid, out stemsBeforeArray)) {
                        var stems = windThrownTreatment == WindThrowTreatment.WindThrowNoTreatment ? stemsBeforeArray * (float)windThrownProportion : stemsBeforeArray - tree.StemsResidual;
                        var stemsCutAndLeftInForestAsDeadwood = (float)(stems * deadwoodProportion);
                        tree.StemsHarvested = Math.Max(0.0f, tree.StemsHarvested - stemsCutAndLeftInForestAsDeadwood);
                        tree.WindMortality = stems;
                        tree.StemsCutAndLeftInForestAsDeadwood = stemsCutAndLeftInForestAsDeadwood;
                    }
                }
            }
            // Called once, after all trees in the unit have been updated.
            tUnit.UpdateAfter();
        }
    }
}
