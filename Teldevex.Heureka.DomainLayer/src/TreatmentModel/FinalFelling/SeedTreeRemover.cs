namespace Teldevex.Heureka.DomainLayer.TreatmentModel.FinalFelling
{
    using System;
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.DomainLayer.Forest;
    using static Teldevex.Heureka.DomainLayer.Forest.Treatment;
    using static Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit;

    /// <summary>
    /// Adjusts growth by removing all seed trees that are not retained, in the given period or year.
    /// </summary>
    internal class SeedTreeRemover : IGrowthAdjuster, ICloneable
    {
        private readonly int? _removalPeriod;
        private readonly double _removalYear;
        private readonly CuttingTreatmentDetails _cuttingDetails;

        // Constructor
        private SeedTreeRemover(int? removalPeriod, double removalYear, CuttingTreatmentDetails cuttingDetails)
        {
            _removalPeriod = removalPeriod;
            _removalYear = removalYear;
            _cuttingDetails = cuttingDetails;
        }

        /// <summary>
        /// Configures a SeedTreeRemover, which removes all seed trees.
        /// </summary>
        /// <param name="tUnit">The treatment unit to configure</param>
        /// <param name="removalPeriod">The period of removal. Use null for exact year</param>
        /// <param name="removalYear">The year of removal (only used if removalPeriod is null)</param>
        /// <param name="finalFellingTreatment">The final felling treatment</param>
        internal static void ConfigureRemoval(
            TreatmentUnit tUnit,
            int? removalPeriod,
            double removalYear,
            Treatment finalFellingTreatment)
        {
            tUnit.AddGrowthAdjuster(new SeedTreeRemover(removalPeriod, removalYear, finalFellingTreatment.CuttingDetails));
        }

        internal static void ConfigureRemoval(TreatmentUnit tUnit, int? removalPeriod, double removalYear)
        {
            // Without a felling treatment, all-zero and false cutting details are used for the
            // removal record.
            tUnit.AddGrowthAdjuster(new SeedTreeRemover(removalPeriod, removalYear, new CuttingTreatmentDetails(0.0, false, false, 0, false)));
        }
        
        public bool AdjustGrowth(TreatmentUnit treatmentUnit)
        {
            double year = treatmentUnit.Year;

            // A set period takes precedence over the year. Otherwise the year must fall in the
            // half-open span [Year, Year + PeriodLength); e.g. Year 2020 and PeriodLength 5 match
            // 2020 to just under 2025.
            bool adjust = _removalPeriod.HasValue
                ? _removalPeriod == treatmentUnit.CurrentPeriod
                : _removalYear >= year && _removalYear < year + treatmentUnit.PeriodLength;

            if (adjust)
            {
                // Create the removal treatment
                var removalYear = _removalPeriod.HasValue ? 0.0 : _removalYear - year;
                var removal = new Treatment(TreatmentType.RemovalOfOverstorey, removalYear, _cuttingDetails);

                // Remove all seed trees except the retained 
                foreach (var pUnit in treatmentUnit.PredictionUnits)
                {
                    bool adjusted = false;

                    foreach (Tree tree in pUnit.Trees.TreesAndIngrownTrees)
                    {
                        if (tree.IsTypeOf(TreeType.SeedTree) && !tree.IsTypeOf(TreeType.Retained))
                        {
                            tree.StemsResidual = 0.0f;
                            adjusted = true;

                            // The residual category keeps an invalid tree invalid and marks every
                            // other removed seed tree as removed.
                            tree.TreeCategoryResidual = tree.TreeCategory == TreeCategoryType.InvalidTree
                                ? TreeCategoryType.InvalidTree
                                : TreeCategoryType.RemovedTree;
                        }
                    }

                    // Only prediction units that actually lost trees are updated, so untouched
                    // units keep their state.
                    if (adjusted)
                    {
                        pUnit.UpdateAfter(removal, AgeType.EvenAged);
                    }
                }

                // Add the treatment and update the stand
                treatmentUnit.Treatments.Add(removal);
                // The stand is refreshed once, after all prediction units and the treatment list
                // have changed.
                treatmentUnit.UpdateAfter();
            }

            // Always returns false, whether or not trees were removed.
            return false;
        }

        /// <Summary>
        /// Returns false indicating that the seed trees are removed after growth
        /// </Summary>
        public bool BeforeTreatment { get { return false; } }
        public object Clone()
        {
            // A shallow copy is sufficient because the fields are readonly; the cutting details
            // object is shared with the clone.
            return MemberwiseClone();
        }
    }
}
