/*
 * Shortens the next-to-last period of a treatment unit to a given number of years. The values at
 * the period before and the period after act as bounds, so height, basal area and bark thickness
 * bend through three points instead of running on a line. New values are written into the middle
 * period, then the unit steps back to that period and moves Year back by the years removed. When
 * the plot type changes over these periods, it steps back first and hands the work to
 * LinearYearInterpolation instead.
 */
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;

namespace Teldevex.Heureka.DomainLayer.Forest.Interpolation;

public static class NonLinearYearInterpolation
{
    public static void Interpolate(TreatmentUnit tu, float years, bool interpolateWaitingSaplings,
        bool interpolateRemovedTrees, bool plotTypeChangesOverInterpolationPeriods, bool continuousHeightFunction)
    {
        // Three periods are read, CurrentPeriod - 2 to CurrentPeriod, so at least two must exist.
        // E.g. CurrentPeriod 4 uses 2 as start, 3 as the period to shorten and 4 as the upper
        // bound.
        if (tu.CurrentPeriod < 2)
        {
            return;
        }
        var endPeriod = tu.CurrentPeriod;
        var startPeriod = endPeriod - 2;
        var targetPeriod = endPeriod - 1;
        var periodLength = (float)tu.GetPeriodLength(targetPeriod);
        var yearsChanged = periodLength - years;

        // Stepping back first makes targetPeriod the current period, and that is the period the
        // linear routine shortens from its predecessor.
        if (plotTypeChangesOverInterpolationPeriods)
        {
            tu.BackWithoutRemovingTreatments(targetPeriod);
            LinearYearInterpolation.Interpolate(tu, years, interpolateWaitingSaplings, interpolateRemovedTrees, continuousHeightFunction);
            return;
        }

        // Trees are rewritten while the unit still stands at endPeriod; stepping back and moving
        // Year follow only afterwards.
        interpolatePredictionUnits(tu, years, interpolateWaitingSaplings, interpolateRemovedTrees, endPeriod, periodLength, yearsChanged, startPeriod, targetPeriod);

        // Update all variables
        tu.BackWithoutRemovingTreatments(targetPeriod);
        tu.Year -= yearsChanged;
        tu.UpdateBeforeInterpolated(tu.Year);
    }

    private static void interpolatePredictionUnits(TreatmentUnit tu, float years, bool interpolateWaitingSaplings, bool interpolateRemovedTrees, int endPeriod, float periodLength, float yearsChanged, int startPeriod, int targetPeriod)
    {
        foreach (PredictionUnit predictionUnit in tu.PredictionUnits)
        {
            foreach (Tree tree in predictionUnit.Trees)
            {
                if (!interpolateWaitingSaplings && tree.TreeCategoryResidualArray[startPeriod] == TreeCategoryType.WaitingSapling)
                {
                    continue;
                }
                if (!interpolateRemovedTrees && tree.TreeCategoryArray[targetPeriod] == TreeCategoryType.RemovedTree)
                {
                    continue;
                }
                // The category is read from targetPeriod here, not from the residual category at
                // startPeriod.
                TreeCategoryType category = (TreeCategoryType)tree.TreeCategoryArray[targetPeriod];
                switch (category)
                {
                    case TreeCategoryType.RemovedTree:
                    case TreeCategoryType.InvalidTree:
                        break;
                    case TreeCategoryType.IngrownTree:
                        tree.SetStems(targetPeriod, HMath.InterpolateLinear(0.0f, tree.StemsResidualArray[targetPeriod], (double)periodLength, years));
                        break;
                    case TreeCategoryType.Tree:
                    case TreeCategoryType.Sapling:
                    case TreeCategoryType.WaitingTree:
                    // Basal area is interpolated and diameter derived from it, so BasalAreaArray
                    // must be set before BasalAreaToDiameter reads it. Height and bark thickness
                    // use the same three-point bounds.
                    case TreeCategoryType.WaitingSapling:

                        // Make height linear with years, instead of using diameter increment for interpolation
                        // Interpolating height within bounds between periods startPeriod & endPeriod rather than between startPeriod and targetPeriod
                        tree.HeightArray[targetPeriod] = HMath.InterpolateNonLinearWithinBounds(tree.HeightArray[startPeriod], tree.HeightArray[targetPeriod],
                            tree.HeightArray[endPeriod], periodLength, years);

                        // Update Basal Area accordignly 
                        tree.BasalAreaArray[targetPeriod] = HMath.InterpolateNonLinearWithinBounds(tree.BasalAreaArray[startPeriod], tree.BasalAreaArray[targetPeriod],
                            tree.BasalAreaArray[endPeriod], periodLength, years);

                        // calculate diamter for Basal Area
                        tree.DiameterArray[targetPeriod] = tree.BasalAreaToDiameter(targetPeriod);

                        // We also need to update the Bark thickness accordingly
                        tree.BarkThicknessArray[targetPeriod] = HMath.InterpolateNonLinearWithinBounds(tree.BarkThicknessArray[startPeriod],
                            tree.BarkThicknessArray[targetPeriod], tree.BarkThicknessArray[endPeriod], periodLength, years);

                        // Ages are rebuilt from startPeriod plus the kept years, e.g. 40 at
                        // startPeriod and 3 years give 43.
                        tree.CalculationAgeBHArray[targetPeriod] = tree.CalculationAgeBHArray[startPeriod] + years;
                        tree.AgeBHArray[targetPeriod] = tree.AgeBHArray[startPeriod] + years;
                        // Total age has a floor of 0.5, so a tree starting near zero never gets a
                        // smaller value.
                        tree.AgeTotalArray[targetPeriod] = Math.Max(0.5f, tree.AgeTotalArray[startPeriod] + years);
                        // Mortality is scaled to the shortened span before stems use it. E.g.
                        // residual 1000, mortality 0.10 and a 5-year period cut to 3 give 0.06 and
                        // 1000 × 0.94 = 940 stems.
                        tree.MortalityArray[startPeriod] *= years / periodLength;
                        tree.SetStems(targetPeriod, tree.StemsResidualArray[startPeriod] * (1 - tree.MortalityArray[startPeriod]));

                        break;
                }
            }
        }
    }

    public static void Interpolate(TreatmentUnit tu, double years, bool interpolateWaitingSaplings)
    {
        Interpolate(tu, (float)years, interpolateWaitingSaplings, false, false, false);
    }
}
