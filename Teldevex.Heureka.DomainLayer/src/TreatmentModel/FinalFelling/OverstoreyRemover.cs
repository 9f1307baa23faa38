using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using static Teldevex.Heureka.DomainLayer.Forest.Treatment;
using static Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit;
using System;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling
{
    /// <summary>
    /// Removes overstorey, seed and retained trees, e.g. the seed trees left by a seedtree regeneration felling
    /// </summary>
    public class OverstoreyRemover : IGrowthAdjuster, ICloneable  {
        /// <summary>
        /// Removal period index, if an absolute period/index is specified
        /// </summary>
        private readonly int? _removalPeriod;

        /// <summary>
        /// Removal year, if a specific year is to be used instead
        /// </summary>
        private readonly double _removalYear;

        public double RemovalYear => _removalYear;

        /// <summary>
        /// Cutting details added to the removal treatment
        /// </summary>
        private readonly CuttingTreatmentDetails _cuttingDetails;

        /// <summary>
        /// Remove overstorey and seed trees
        /// </summary>
        private bool _removeOverstorey;

        /// <summary>
        /// Remove retained trees
        /// </summary>
        private bool _removeRetained;

        /// <summary>
        /// Creates an adjuster for removal of overstorey/retained trees
        /// </summary>
        /// <param name="removalPeriod">if the removal should be connected to a certain period</param>
        /// <param name="removalYear">if the removal should be connected to a certain year</param>
        /// <param name="removeOverstorey">removes overstorey</param>
        /// <param name="removeRetained">removes retained</param>
        /// <param name="cuttingDetails">cutting details of the removal treatment</param>
        private OverstoreyRemover(int? removalPeriod, double removalYear, bool removeOverstorey, bool removeRetained, CuttingTreatmentDetails cuttingDetails) {
            _removalPeriod = removalPeriod;
            _removalYear = removalYear;
            _removeOverstorey = removeOverstorey;
            _removeRetained = removeRetained;
            _cuttingDetails = cuttingDetails;
        }
        
        /// <summary>
        /// Configures removal of overstorey/retained trees
        /// </summary>
        /// <param name="treatmentUnit">associated treatment unit</param>
        /// <param name="configuration">treatment model configuration</param>
        internal static void ConfigureRemoval(TreatmentUnit treatmentUnit, TreatmentModelControlTable configuration) {
            // Removal is set up only when the configuration asks for removal in the first period,
            // for the overstorey, for retention trees, or for both.
            bool removeOverStory = configuration.RemoveExistingOverstorey == RemoveExistingOverstoreyStrategy.RemoveFirstPeriod;
            bool removeRetained = configuration.RemoveExistingRetentionTrees == RemoveExistingOverstoreyStrategy.RemoveFirstPeriod;
            if (!removeOverStory && !removeRetained)
                return;
            // Only a unit still at period 0 gets this adjuster, so later calls leave the unit
            // unchanged.
            if (treatmentUnit.CurrentPeriod != 0)
                return;
            // The removal period is 0, so the year argument is never read and the removal runs in
            // the first period.
            treatmentUnit.AddInitialAdjuster(new OverstoreyRemover(0, 0, removeOverStory, removeRetained, new CuttingTreatmentDetails(0, false, false, 0, false)));
        }

        /// <summary>
        /// Removes only overstorey and seed trees, never retained trees. Without a final felling
        /// treatment, default cutting details are used.
        /// </summary>
        internal static void ConfigureRemovalSeedTrees(TreatmentUnit tUnit, int? removalPeriod, double removalYear, Treatment finalFellingTreatment = null) {
            CuttingTreatmentDetails cuttingDetails = finalFellingTreatment == null ? new CuttingTreatmentDetails(0, false, false, 0, false) : finalFellingTreatment.CuttingDetails;
            tUnit.AddGrowthAdjuster(new OverstoreyRemover(removalPeriod, removalYear, true, false, cuttingDetails));
        }            

        /// <summary>
        /// Removes overstorey/retained trees in units with a seedtree final felling, when the removal period or year is reached
        /// </summary>
        /// <param name="treatmentUnit">associated treatment unit</param>
        /// <returns>false</returns>
        public bool AdjustGrowth(TreatmentUnit treatmentUnit) {         
            var unitYear = treatmentUnit.Year;
            // A set period takes precedence over the year. Otherwise the year must fall within the
            // current period, e.g. unit year 2020 with a 5-year period matches removal years from
            // 2020 up to but not including 2025.
            bool removeNow = _removalPeriod.HasValue
                ? _removalPeriod == treatmentUnit.CurrentPeriod
                : (_removalYear >= unitYear && _removalYear < unitYear + PeriodHandler.GetPeriodRange(treatmentUnit.CurrentPeriod).Length);
            if (removeNow) {
                // Places the treatment inside the period, e.g. removal year 2023 in a period
                // starting 2020 gives offset 3. A period-based removal uses offset 0.
                double yearOffset = !_removalPeriod.HasValue ? _removalYear - unitYear : 0;
                Treatment removalTreatment = new Treatment(TreatmentType.RemovalOfOverstorey, yearOffset, _cuttingDetails);
                bool treatmentMade = false;
                foreach (var predUnit in treatmentUnit.PredictionUnits) {
                    // Only prediction units that earlier had a seed tree final felling are
                    // touched.
                    if (predUnit.PreviousTreatments.Find(TreatmentType.FinalFellingSeedTrees, false) != -1) {
                        bool removed = false;
                        foreach (var tree in predUnit.Trees.Valid) {
                            // Trees already removed are skipped so they are not counted as removed
                            // again.
                            if ((tree.TreeCategoryResidual & TreeCategoryType.RemovedTree) != 0) {
                                continue;
                            }
                            // The overstorey flag covers overstorey and seed trees but excludes
                            // retained trees. Retained trees are taken only when the retained flag
                            // is set.
                            if ((_removeRetained && tree.IsTypeOf(TreeType.Retained)) || (_removeOverstorey && tree.IsTypeOf(TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree) && !tree.IsTypeOf(TreeType.Retained))) {
                                tree.StemsResidual = 0;
                                removed = true;
                                // Invalid trees keep their category and only lose their stems.
                                if (tree.TreeCategory != TreeCategoryType.InvalidTree) {
                                    tree.TreeCategoryResidual = TreeCategoryType.RemovedTree;
                                }
                            }
                        }
                        // A prediction unit is updated only when at least one of its trees was
                        // removed.
                        if (removed) {
                            predUnit.UpdateAfter(removalTreatment, AgeType.EvenAged);
                            treatmentMade = true;
                        }
                    }
                }
                // One treatment is recorded for the whole unit, however many prediction units
                // changed. Nothing is recorded if no tree was removed.
                if (treatmentMade) {                  
                    treatmentUnit.Treatments.Add(removalTreatment);                    
                    treatmentUnit.UpdateAfter();
                }
            }
            // Always false, whether or not anything was removed.
            return false;
        }

        /// <summary>
        /// Indicates if adjustment is made before or after treatment. Execution time is set to after.
        /// </summary>
        public bool BeforeTreatment { get { return false; } }

        /// <summary>
        /// Shallow copy, so clones share the same cutting details instance.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
    }
}
