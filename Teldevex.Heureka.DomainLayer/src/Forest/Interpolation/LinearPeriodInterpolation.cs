/*
 * Places one interpolated period, ipolPeriod, on a line between two simulated periods so that the
 * stand reaches a target volume. The public entry computes one fraction from the copy unit's
 * volumes at the two bounds. For each tree that still has residual stems, it finds the matching
 * tree in the copy unit and chooses its categories. interpolateTreeValues then writes ages,
 * diameter, height, stems, mortality and volume into the original tree. The copy unit may be the
 * same object, as the shorter overload passes.
 */
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest.Interpolation;

public static class LinearPeriodInterpolation
{
    public static void Interpolate(PredictionUnit pUnitOrg, PredictionUnit pUnitCopy, int periodAfter, int ipolPeriod,
        double targetVolume, int activationPeriod, AgeSettingType ageSetting)
    {
        var periodBefore = periodAfter - 1;
        var volumeBefore = pUnitCopy.Trees.GetBefore(periodBefore).Volume;
        double volumeAfter = pUnitCopy.Trees.GetBefore(periodAfter).Volume;
        // Fraction of the way from the earlier volume to the later one at which the target lies.
        // E.g. volumes 100 and 150 with target 120 give (120 - 100) / 50 = 0.4, and that same
        // fraction is applied to every tree's diameter, height, stems and volume.
        var factor = (float)((targetVolume - volumeBefore) / (volumeAfter - volumeBefore));

        foreach (var tree in pUnitOrg.Trees)
        {
            if (tree.StemsResidualArray[ipolPeriod - 1] <= 0)
            {
                // no trees available for interpolation
                continue;
            }

            Tree treeCopy;
            // When both units are one object the tree is its own source; otherwise its counterpart
            // is matched by OriginalTreeGuid, and a missing match aborts the whole pass with an
            // exception.
            if (ReferenceEquals(pUnitCopy, pUnitOrg))
            {
                treeCopy = tree;
            }
            else
            {
                treeCopy = pUnitCopy.Trees.GetByOriginalGuid(tree.OriginalTreeGuid);
            }

            if (treeCopy == null)
            {
                throw new HeurekaModelErrorException("An error occurred while interpolating trees. Tree to get values from was not found.");
            }

            TreeCategoryType waitingCat;
            TreeCategoryType resCat;
            var catCopyBefore = treeCopy.TreeCategoryResidualArray[ipolPeriod - 1];
            // A tree already flagged as removed keeps that category for both the interpolated
            // period and its residual, so its removal is kept.
            if ((catCopyBefore & TreeCategoryType.RemovedTree) > 0)
            {
                waitingCat = resCat = catCopyBefore;
            }
            else
            {
                waitingCat = TreeCategoryType.WaitingTree;

                // Before activationPeriod - 1 the tree also stays waiting after the interpolated
                // period; from then on its residual category comes from the copy's category at
                // periodAfter.
                if (ipolPeriod < activationPeriod - 1)
                {
                    resCat = waitingCat;
                }
                else
                {
                    resCat = treeCopy.TreeCategoryArray[periodAfter];
                }
            }

            interpolateTreeValues(pUnitCopy, tree, treeCopy, periodBefore, periodAfter, ipolPeriod, waitingCat, ageSetting, factor, resCat);
        }
    }

    public static void Interpolate(PredictionUnit predictionUnit, int periodAfter, int ipolPeriod,
        double targetVolume, int activationPeriod, AgeSettingType ageSetting)
    {
        Interpolate(predictionUnit, predictionUnit, periodAfter, ipolPeriod, targetVolume, activationPeriod, ageSetting);
    }

    /// <summary>
    /// Reads bounds only from the copy's arrays and writes only the original tree. Ages are not
    /// interpolated: they advance from the previous period by the length of ipolPeriod.
    /// </summary>
    private static void interpolateTreeValues(PredictionUnit pUnitCopy, Tree tree, Tree treeCopy, int periodBefore, int periodAfter,
        int ipolPeriod, TreeCategoryType waitingCat, AgeSettingType ageSetting, float factor, TreeCategoryType resCat)
    {
        var periodLength = (float)pUnitCopy.TreatmentUnit.GetPeriodLength(ipolPeriod);
        tree.AgeBHArray[ipolPeriod] = tree.AgeBHArray[ipolPeriod - 1] + periodLength;
        tree.AgeTotalArray[ipolPeriod] = tree.AgeTotalArray[ipolPeriod - 1] + periodLength;
        tree.CalculationAgeBHArray[ipolPeriod] = tree.CalculationAgeBHArray[ipolPeriod - 1] + periodLength;

        tree.DiameterArray[ipolPeriod] = HMath.InterpolateLinear(treeCopy.DiameterArray, periodBefore, periodAfter, factor);
        // Growth at ipolPeriod - 1 is the diameter step into the new period, so diameter must be
        // written first.
        tree.GrowthArray[ipolPeriod - 1] = tree.DiameterArray[ipolPeriod] - tree.DiameterArray[ipolPeriod - 1];
        tree.HeightArray[ipolPeriod] = HMath.InterpolateLinear(treeCopy.HeightArray, periodBefore, periodAfter, factor);
        tree.TreeCategoryResidualArray[ipolPeriod - 1] = waitingCat;
        tree.TreeCategoryArray[ipolPeriod] = waitingCat;
        tree.TreeCategoryResidualArray[ipolPeriod] = resCat;
        tree.TreeTypeArray[ipolPeriod] = treeCopy.TreeTypeArray[periodAfter];
        if ((int)waitingCat < 32) // if this is a WaitingTree, not a removed tree
        {
            tree.SetStems(ipolPeriod, HMath.InterpolateLinear(treeCopy.StemsArray, periodBefore, periodAfter, factor));
        }
        // Mortality is the share of the previous residual stems that did not reach the new count,
        // e.g. 500 residual and 480 stems give 1 - 480/500 = 0.04. The guard avoids a division by
        // zero.
        if (tree.StemsResidualArray[ipolPeriod - 1] > 0)
        {
            tree.MortalityArray[ipolPeriod - 1] = 1 - (tree.StemsArray[ipolPeriod] / tree.StemsResidualArray[ipolPeriod - 1]);
        }
        tree.VolumeArray[ipolPeriod] = HMath.InterpolateLinear(treeCopy.VolumeArray, periodBefore, periodAfter, factor);
        tree.UpdateBasalArea(ipolPeriod);
    }
}
