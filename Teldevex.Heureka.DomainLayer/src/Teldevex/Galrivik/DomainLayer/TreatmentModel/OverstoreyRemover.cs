/*
 * Removes the remaining overstorey from cleaned regeneration plots through a growth adjuster
 * attached to a treatment unit. ConfigureRemoval attaches one only when removal is configured and
 * the unit is in period 0. Later, AdjustGrowth acts in the matching period: it zeroes the residual
 * stems of qualifying overstorey trees, updates each changed prediction unit, and then records a
 * seed-tree removal treatment on the treatment unit.
 */
using Teldevex.Galrivik.DomainLayer.CommonForestModels;
using Teldevex.Galrivik.DomainLayer.Forest;
using System;

namespace Teldevex.Galrivik.DomainLayer.TreatmentModel
{
    public class OverstoreyRemover: TreatmentUnit.IGrowthAdjuster, ICloneable
    {
        private double _removalPeriod;

        /// <summary>
        /// Private, so instances are created only through ConfigureRemoval.
        /// </summary>
        private OverstoreyRemover(double removalPeriod)
        {
            _removalPeriod = removalPeriod;
        }

        internal static void ConfigureRemoval(TreatmentUnit treatmentUnit, TreatmentModelControlTable configuration) 
        {
            if (configuration.RemoveExistingOverstorey == RemovalTreatmentChoice.NoRemoval)
            {
                return;
            }
            if (treatmentUnit.CurrentPeriod != 0)
            {
                return;
            }
            // CurrentPeriod is 0 at this point, so the adjuster always fires in period 0.
            treatmentUnit.AddGrowthAdjuster(new OverstoreyRemover(treatmentUnit.CurrentPeriod));
        }

        public bool AdjustGrowth(TreatmentUnit treatmentUnit)
        {
            if (_removalPeriod == treatmentUnit.CurrentPeriod)
            {
                const double cStems = 0;
                // One treatment object with zero stems is shared by every updated prediction unit
                // and added to the treatment unit at most once.
                Treatment t = new Treatment(TreatmentType.RemovalOfSeedTrees, cStems, new Treatment.CuttingTreatmentDetails(0.0, true));
                //if there are no existing seedtrees the TU does not have to be updated
                bool updated = false;
                foreach (PredictionUnit p in treatmentUnit.PredictionUnits)
                {
                    // A prediction unit qualifies only if it carries the cleaned regeneration plot
                    // flag, its arithmetic sapling mean height is below 9, and Find returns -1 or
                    // less for a final felling of seed trees.
                    if ((p.After.PlotType & PlotType.CleanedRegenerationPlot) > 0 && p.Trees.After.MeanHeightArithmeticSaplings < 9 && p.Treatments.Find(TreatmentType.FinalFellingSeedTrees, false) <= -1)
                    {
                        bool treeRemoved = false;
                        foreach (Tree tree in p.Trees.Valid)
                        {
                            // Retained overstorey trees are kept, and trees already marked as
                            // removed are skipped so they are not processed twice.
                            if (tree.IsTypeOf(TreeType.Overstorey) && !tree.IsTypeOf(TreeType.Retained) && (tree.TreeCategoryResidual & TreeCategoryType.RemovedTree) == 0)
                            {
                                // Remove the tree here!
                                tree.StemsResidual = 0;
                                treeRemoved = true;
                                // Assignment replaces any other residual category flags on the
                                // tree with RemovedTree alone.
                                tree.TreeCategoryResidual = TreeCategoryType.RemovedTree;
                            }
                        }
                        if (treeRemoved)
                        {
                            p.UpdateAfter(t, AgeType.EvenAged);
                            updated = true;
                        }
                    }
                }
                // The treatment unit is touched only if at least one tree was removed somewhere,
                // so a unit without seed trees stays unchanged.
                if (updated)
                {
                    treatmentUnit.Treatments.Add(t);
                    treatmentUnit.UpdateAfter();
                }

            }
            // do not adjust growth
            return false;
        }

        public bool BeforeTreatment => false;

        #region ICloneable Members

        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion



    }
}
