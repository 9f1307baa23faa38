/*
 * A growth adjuster that removes the retained trees (TreeType.Retained) of a treatment unit after
 * growth in the period that holds its removal year, recording the removal as a removal of
 * overstorey, as SeedTreeRemover does for seed trees. TreatmentUnit.AdjustGrowth runs only the
 * remover with the latest RemovalYear.
 */
namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using Teldevex.Heureka.DomainLayer.Forest;
    using static Teldevex.Heureka.DomainLayer.Forest.Treatment;

    public class RetainedTreeRemover : TreatmentUnit.IGrowthAdjuster
    {
        public RetainedTreeRemover(double removalYear)
        {
            RemovalYear = removalYear;
        }

        public double RemovalYear { get; }

        public bool BeforeTreatment => false;

        public bool AdjustGrowth(TreatmentUnit treatmentUnit)
        {
            double year = treatmentUnit.Year;
            if (RemovalYear < year || RemovalYear >= year + treatmentUnit.PeriodLength)
                return false;

            var removal = new Treatment(TreatmentType.RemovalOfOverstorey, RemovalYear - year,
                new CuttingTreatmentDetails(0.0, false, false, 0, false));
            bool removed = false;
            foreach (var pUnit in treatmentUnit.PredictionUnits)
            {
                bool adjusted = false;
                foreach (Tree tree in pUnit.Trees.TreesAndIngrownTrees)
                {
                    if (tree.IsTypeOf(TreeType.Retained) && tree.StemsResidual > 0)
                    {
                        tree.StemsResidual = 0.0f;
                        tree.TreeCategoryResidual = tree.TreeCategory == TreeCategoryType.InvalidTree
                            ? TreeCategoryType.InvalidTree
                            : TreeCategoryType.RemovedTree;
                        adjusted = true;
                    }
                }
                if (adjusted)
                    pUnit.UpdateAfter(removal);
                removed |= adjusted;
            }
            if (removed)
            {
                treatmentUnit.Treatments.Add(removal);
                treatmentUnit.UpdateAfter();
            }
            return false;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
