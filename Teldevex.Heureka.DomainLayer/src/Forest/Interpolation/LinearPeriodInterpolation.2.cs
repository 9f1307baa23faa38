using System.Linq;
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProductionModel;

namespace Teldevex.Heureka.DomainLayer.Forest.Interpolation
{
    /// <summary>
    /// Interpolates a prediction unit.
    /// </summary>
    public static class LinearPeriodInterpolation
    {
        /// <summary>
        /// Interpolates a prediction unit.
        /// </summary>
        /// <param name="pUnitOrg">Original prediction unit to expand.</param>
        /// <param name="pUnitCopy">Prediction unit to edit.</param>
        /// <param name="periodAfter">The period to return towards and after how much should be available in result.</param>
        /// <param name="ipolPeriod">The entire PU, with regards to period and period length, is expanded to include this period.</param>
        /// <param name="targetVolume">The dH target to reach.</param>
        /// <param name="activationPeriod">The last period that the PU is active after.</param>
        /// <param name="ageSetting">How the age is measured.</param>
        public static void Interpolate(PredictionUnit pUnitOrg, PredictionUnit pUnitCopy,
            int periodAfter, int ipolPeriod, double targetVolume, int activationPeriod, AgeSettingType ageSetting)
        {
            // The interpolated values lie between periodBefore and periodAfter, so periodAfter
            // must be at least 1.
            int periodBefore = periodAfter - 1;
            double volumeBefore = pUnitCopy.Trees.GetBefore(periodBefore).Volume;
            double volumeAfter = pUnitCopy.Trees.GetBefore(periodAfter).Volume;
            //Räknar ut faktor för hur stor andel av tillväxten som ska läggas till VolumeBefore.
            //Formel: (TargetVolume - VolumeBefore) / (VolumeAfter - VolumeBefore)
            float factor = (float)((targetVolume - volumeBefore) / (volumeAfter - volumeBefore));

            // Iterates the original unit, but values are read from the matching tree in the copy.
            foreach (Tree tree in pUnitOrg.Trees)
            {
                //Skip trees with no stems in their residual.
                if (tree.StemsResidualArray[ipolPeriod - 1] <= 0)
                    continue;

                // When the units differ, trees are matched by their original guid, and a missing
                // match throws below.
                Tree treeCopy = pUnitCopy == pUnitOrg ? tree : pUnitCopy.Trees.GetByOriginalGuid(tree.OriginalTreeGuid);

                if (treeCopy == null)
                    throw new HeurekaModelErrorException("An error occurred while interpolating trees. Tree to get values from was not found.");


                TreeCategoryType waitingCat;
                TreeCategoryType resCat;

                // Any cut flag in the residual category keeps that category for both the waiting
                // and the residual value of the new period.
                if ((TreeCategoryType.Cut & treeCopy.TreeCategoryResidualArray[ipolPeriod - 1]) > 0)
                {
                    //The treeCopy is cut
                    waitingCat = treeCopy.TreeCategoryResidualArray[ipolPeriod - 1];
                    resCat = treeCopy.TreeCategoryResidualArray[ipolPeriod - 1];
                }
                else
                {
                    //We start assuming that it belongs to the crop, as we move
                    //backwards and it is part of a thinning, we move it to the
                    //cut category instead.
                    waitingCat = TreeCategoryType.WaitingTree;
                    // Before the activation period the tree stays waiting after the interpolated
                    // period, otherwise it takes the category that periodAfter already holds.
                    resCat = ipolPeriod < activationPeriod - 1 ? waitingCat : treeCopy.TreeCategoryArray[periodAfter];
                }
                interpolateTreeValues(pUnitCopy, tree, treeCopy, periodBefore, periodAfter, ipolPeriod,
                    waitingCat, ageSetting, factor, resCat);
            }
        }

        /// <summary>
        /// Interpolates a prediction unit.
        /// </summary>
        /// <param name="predictionUnit">Prediction unit to edit.</param>
        /// <param name="periodAfter">The period to return towards and after how much should be available in result.</param>
        /// <param name="ipolPeriod">The entire PU, with regards to period and period length, is expanded to include this period.</param>
        /// <param name="targetVolume">The dH target to reach.</param>
        /// <param name="activationPeriod">The last period that the PU is active after.</param>
        /// <param name="ageSetting">How the age is measured.</param>
        public static void Interpolate(PredictionUnit predictionUnit, int periodAfter,
            int ipolPeriod, double targetVolume, int activationPeriod, AgeSettingType ageSetting)
        {
            // Same unit as both source and target, so each tree is read from and written to
            // itself.
            Interpolate(predictionUnit, predictionUnit, periodAfter, ipolPeriod, targetVolume, activationPeriod, ageSetting);
        }

        private static void interpolateTreeValues(PredictionUnit pUnitCopy, Tree tree, Tree treeCopy,
            int periodBefore, int periodAfter, int ipolPeriod,
            TreeCategoryType waitingCat, AgeSettingType ageSetting, float factor, TreeCategoryType resCat)
        {
            float length = (float)pUnitCopy.TreatmentUnit.GetPeriodLength(ipolPeriod);

            // Ages grow by the new period's length and are not interpolated.
            tree.AgeBHArray[ipolPeriod] = tree.AgeBHArray[ipolPeriod - 1] + length;
            tree.AgeTotalArray[ipolPeriod] = tree.AgeTotalArray[ipolPeriod - 1] + length;

            tree.CalculationAgeBHArray[ipolPeriod] = tree.CalculationAgeBHArray[ipolPeriod - 1] + length;
            tree.DiameterArray[ipolPeriod] = HMath.InterpolateLinear(treeCopy.DiameterArray, periodBefore, periodAfter, factor);
            // Growth of the previous period is the diameter step into the interpolated period, so
            // the diameter must be set first.
            tree.GrowthArray[ipolPeriod - 1] = tree.DiameterArray[ipolPeriod] - tree.DiameterArray[ipolPeriod - 1];

            tree.HeightArray[ipolPeriod] = HMath.InterpolateLinear(treeCopy.HeightArray, periodBefore, periodAfter, factor);
            // The tree stands uncut going into the interpolated period, whatever it had before.
            tree.TreeCategoryResidualArray[ipolPeriod - 1] = waitingCat;
            tree.TreeCategoryArray[ipolPeriod] = waitingCat;
            tree.TreeCategoryResidualArray[ipolPeriod] = resCat;
            tree.TreeTypeArray[ipolPeriod] = treeCopy.TreeTypeArray[periodAfter];
            // Stems are only interpolated for categories ordered below Cut; cut trees keep their
            // stem values for this period.
            if ((int)waitingCat < (int)TreeCategoryType.Cut)
            {
                tree.SetStems(ipolPeriod,
                    HMath.InterpolateLinear(treeCopy.StemsArray, periodBefore, periodAfter, factor), true,
                    Tree.CutStemsDestination.None);
            }
            // Guards the division; mortality is the share of residual stems lost before the
            // interpolated period, e.g. 500 residual and 480 stems give 0.04.
            if (tree.StemsResidualArray[ipolPeriod - 1] > 0)
            {
                tree.MortalityArray[ipolPeriod - 1] = 1 - tree.StemsArray[ipolPeriod] / tree.StemsResidualArray[ipolPeriod - 1];
            }
            tree.VolumeArray[ipolPeriod] = HMath.InterpolateLinear(treeCopy.VolumeArray, periodBefore, periodAfter, factor);
            // Basal area is derived from the values written above, so it has to come last.
            tree.UpdateBasalArea(ipolPeriod);
        }
    }
}
