/*
 * Splits or shortens growth periods of a treatment unit by linear interpolation. The first
 * Interpolate spreads the period ending at CurrentPeriod over one index per year. It moves the
 * period-end values to a later index, fills the years between per tree and per sapling species,
 * and then hands that index to the unit for volume and biomass. The other overloads move the end
 * of the current period back to a given number of years. They rewrite only CurrentPeriod for each
 * prediction unit and then move the unit's Year back. In both cases trees are handled by their
 * category at the period before.
 */
using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest.Interpolation;

public static class LinearYearInterpolation
{
    /// <summary>
    /// Needs a CurrentPeriod above zero and a rounded period length above one; otherwise nothing
    /// changes.
    /// </summary>
    public static void Interpolate(TreatmentUnit treatmentUnit, Action<TreatmentUnit> assignVolume, Action<TreatmentUnit> biomassAction, bool interpolateWaitingSaplings = true)
    {
        if (treatmentUnit.CurrentPeriod == 0)
        {
            return;
        }
        var periodLength = Convert.ToInt32(Math.Round(treatmentUnit.PeriodLength, 0));
        if (periodLength == 1)
        {
            return;
        }
        var sourcePeriod = treatmentUnit.CurrentPeriod;
        // E.g. CurrentPeriod 3 and a 5-year period give oldPeriod 2 and newPeriod 7. The end
        // values at 3 are copied to 7, then indices 3 to 6 are refilled as single years, so the
        // arrays must reach newPeriod; hence MaxPeriod grows below.
        var newPeriod = sourcePeriod + periodLength - 1;
        var oldPeriod = sourcePeriod - 1;
        if ((treatmentUnit.CurrentPeriod + periodLength) > treatmentUnit.MaxPeriod)
        {
            treatmentUnit.IncreaseMaxPeriod(treatmentUnit.MaxPeriod + periodLength);
        }

        foreach (var pUnit in treatmentUnit.PredictionUnits)
        {
            // interpolate trees
            foreach (var tree in pUnit.Trees)
            {
                if (!interpolateWaitingSaplings &&
                    (tree.TreeCategoryResidualArray[oldPeriod] & TreeCategoryType.WaitingSapling) > 0)
                {
                    continue;
                }
                var cat = tree.TreeCategoryResidualArray[oldPeriod]; // Use oldPeroid instead of targetPeriod
                // The switch compares whole values, so a residual category carrying several flags
                // matches no case and reaches the default branch unchanged.
                switch (cat)
                {
                    case TreeCategoryType.RemovedTree:
                    case TreeCategoryType.InvalidTree:
                        // Walks one index at a time up to newPeriod, so each index is filled from
                        // the one just written.
                        for (var i = oldPeriod; i < newPeriod; i++)
                        {
                            // for removed/invalid trees, just copy the values from 
                            // before - there is really nothing we can do...
                            tree.Grow(i + 1, i);
                        }
                        break;
                    case TreeCategoryType.IngrownTree:
                        // Ingrown trees keep their period-end size, category and ages in every
                        // single year; only their stem counts change.
                        tree.TreeCategoryArray[newPeriod] = tree.TreeCategoryArray[sourcePeriod];
                        tree.TreeCategoryResidualArray[newPeriod] = tree.TreeCategoryResidualArray[sourcePeriod];
                        tree.DiameterArray[newPeriod] = tree.DiameterArray[sourcePeriod];
                        tree.SetStems(newPeriod, tree.StemsArray[sourcePeriod]);
                        tree.CalculationAgeBHArray[newPeriod] = tree.CalculationAgeBHArray[sourcePeriod];
                        tree.AgeBHArray[newPeriod] = tree.AgeBHArray[sourcePeriod];
                        tree.AgeTotalArray[newPeriod] = tree.AgeTotalArray[sourcePeriod];
                        tree.HeightArray[newPeriod] = tree.HeightArray[sourcePeriod];
                        // BASAL-AREA
                        tree.GrowthArray[newPeriod] = tree.GrowthArray[sourcePeriod];
                        tree.UpdateBasalArea(newPeriod);
                        // The loop reads the values just written at newPeriod, so that copy must
                        // come first. With i = 1 it overwrites sourcePeriod, whose original end
                        // values now survive only at newPeriod.
                        for (var i = 1; i < periodLength; i++)
                        {
                            tree.TreeCategoryArray[oldPeriod + i] = TreeCategoryType.IngrownTree;

                            tree.TreeCategoryResidualArray[oldPeriod + i] = TreeCategoryType.IngrownTree;
                            tree.DiameterArray[oldPeriod + i] = tree.DiameterArray[newPeriod];
                            // Residual stems are interpolated between zero and the period-end
                            // residual count at step i of periodLength, and the stem count of each
                            // year is then set to that residual value.
                            tree.SetStemsResidual(oldPeriod + i,
                                HMath.InterpolateLinear(0.0f, tree.StemsResidualArray[newPeriod], periodLength, i), Tree.CutStemsDestination.Harvested);
                            tree.HeightArray[oldPeriod + i] = tree.HeightArray[newPeriod];
                            tree.SetStems(oldPeriod + i, tree.StemsResidualArray[oldPeriod + i]);
                            tree.CalculationAgeBHArray[oldPeriod + i] = tree.CalculationAgeBHArray[newPeriod];
                            tree.AgeBHArray[oldPeriod + i] = tree.AgeBHArray[newPeriod];
                            tree.AgeTotalArray[oldPeriod + i] = tree.AgeTotalArray[newPeriod];
                            // BASAL-AREA
                            tree.GrowthArray[oldPeriod + i] = tree.GrowthArray[newPeriod];
                            tree.UpdateBasalArea(oldPeriod + i);
                        }
                        break;
                    case TreeCategoryType.Tree:
                    case TreeCategoryType.Sapling:
                    case TreeCategoryType.WaitingTree:
                    case TreeCategoryType.WaitingSapling:
                        tree.TreeCategoryArray[newPeriod] = tree.TreeCategoryArray[sourcePeriod];
                        tree.TreeCategoryResidualArray[newPeriod] = tree.TreeCategoryResidualArray[sourcePeriod];
                        tree.TreeTypeArray[newPeriod] = tree.TreeTypeArray[sourcePeriod];
                        tree.DiameterArray[newPeriod] = tree.DiameterArray[sourcePeriod];
                        // Whole-period mortality is divided per year, e.g. 0.2 over 5 years gives
                        // 0.04, which is then copied to every filled year.
                        tree.MortalityArray[newPeriod] = tree.MortalityArray[sourcePeriod] / periodLength;
                        tree.SetStems(newPeriod, tree.StemsArray[sourcePeriod]);
                        tree.CalculationAgeBHArray[newPeriod] = tree.CalculationAgeBHArray[sourcePeriod];
                        tree.AgeBHArray[newPeriod] = tree.AgeBHArray[sourcePeriod];
                        tree.AgeTotalArray[newPeriod] = tree.AgeTotalArray[sourcePeriod];
                        tree.HeightArray[newPeriod] = tree.HeightArray[sourcePeriod];
                        // BASAL-AREA
                        tree.GrowthArray[newPeriod] = tree.GrowthArray[oldPeriod];
                        tree.UpdateBasalArea(newPeriod);
                        // A stem count at or below double.Epsilon at the period end leaves nothing
                        // to interpolate from, so the else branch zeroes the years in between.
                        if (tree.StemsArray[sourcePeriod] > double.Epsilon) // stems before > 0
                        {
                            for (var i = 1; i < periodLength; i++)
                            {
                                tree.TreeCategoryArray[oldPeriod + i] = tree.TreeCategoryArray[newPeriod];
                                tree.TreeCategoryResidualArray[oldPeriod + i] = tree.TreeCategoryResidualArray[newPeriod];
                                tree.TreeTypeArray[oldPeriod + i] = tree.TreeTypeArray[newPeriod];
                                // Diameter, residual stems and height are interpolated between
                                // oldPeriod and newPeriod at step i of periodLength. newPeriod
                                // already holds the period-end values, so e.g. step 1 of 5 lies
                                // next to the old value.
                                tree.DiameterArray[oldPeriod + i] = (float)
                                    HMath.InterpolateLinear(tree.DiameterArray, oldPeriod, newPeriod, periodLength, i);
                                tree.MortalityArray[oldPeriod + i] = tree.MortalityArray[newPeriod];
                                tree.SetStemsResidual(oldPeriod + i,
                                    HMath.InterpolateLinear(tree.StemsResidualArray, oldPeriod, newPeriod, periodLength, i), Tree.CutStemsDestination.Harvested);
                                tree.HeightArray[oldPeriod + i] = HMath.InterpolateLinear(tree.HeightArray, oldPeriod, newPeriod, periodLength, i);
                                // Stems copy the residual count of the same year rather than being
                                // interpolated separately.
                                tree.SetStems(oldPeriod + i, tree.StemsResidualArray[oldPeriod + i]);
                                // should this really be different for before/after age-setting?
                                tree.CalculationAgeBHArray[oldPeriod + i] = tree.CalculationAgeBHArray[oldPeriod] + i;
                                // Ages count up by one per year from oldPeriod, e.g. age 40 at
                                // oldPeriod gives 41 to 44 at the four filled indices of a 5-year
                                // period.
                                tree.AgeBHArray[oldPeriod + i] = tree.AgeBHArray[oldPeriod] + i;
                                tree.AgeTotalArray[oldPeriod + i] = tree.AgeTotalArray[oldPeriod] + i;
                                // BASAL-AREA
                                tree.UpdateBasalArea(oldPeriod + i);
                            }
                        }
                        else // only if tree was newly regenerated from stump/stool/rootfragment/seed
                        {
                            // Covers the same indices as the other branch, from sourcePeriod to
                            // newPeriod - 1. Size, stems, ages, growth and basal area become zero,
                            // while category and tree type follow the period end.
                            for (var i = sourcePeriod; i < newPeriod; i++)
                            {
                                tree.TreeCategoryArray[i] = tree.TreeCategoryArray[newPeriod];
                                tree.TreeCategoryResidualArray[i] = tree.TreeCategoryResidualArray[newPeriod];
                                tree.TreeTypeArray[i] = tree.TreeTypeArray[newPeriod];
                                tree.DiameterArray[i] = 0.0f;
                                tree.SetStemsResidual(i, 0.0f, Tree.CutStemsDestination.None);
                                tree.HeightArray[i] = 0.0f;
                                tree.SetStems(i, 0.0f);
                                tree.CalculationAgeBHArray[i] = 0.0f;
                                tree.AgeBHArray[i] = 0.0f;
                                tree.AgeTotalArray[i] = 0.0f;
                                //BASAL-AREA
                                tree.BasalAreaArray[i] = 0.0f;
                                tree.GrowthArray[i] = 0.0f;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            // interpolate Main sapling function WHOLE TREAT_UNIT ONLY
            {
                // Mean height and age of the main sapling function follow the same scheme as the
                // trees, species by species: copy the period end to newPeriod, then fill the years
                // between or zero them.
                var speciesCount2 = pUnit.MainSaplingFunctionMeanHeight[oldPeriod].Length;
                for (var species2 = 0; species2 < speciesCount2; species2++)
                {
                    pUnit.MainSaplingFunctionMeanHeight[newPeriod][species2] = pUnit.MainSaplingFunctionMeanHeight[sourcePeriod][species2];
                    pUnit.MainSaplingFunctionMeanAge[newPeriod][species2] = pUnit.MainSaplingFunctionMeanAge[sourcePeriod][species2];
                    // A species with mean height at oldPeriod not above double.Epsilon gets zero
                    // height and age in the filled years. Otherwise both values are interpolated
                    // with linearInAge false.
                    if (pUnit.MainSaplingFunctionMeanHeight[oldPeriod][species2] > double.Epsilon) // stems before > 0
                    {
                        for (var i = 1; i < periodLength; i++)
                        {
                            pUnit.MainSaplingFunctionMeanHeight[oldPeriod + i][species2] = HMath.InterpolateLinear(
                                pUnit.MainSaplingFunctionMeanHeight[oldPeriod][species2],
                                pUnit.MainSaplingFunctionMeanHeight[newPeriod][species2], periodLength, i, false);
                            pUnit.MainSaplingFunctionMeanAge[oldPeriod + i][species2] = HMath.InterpolateLinear(
                                pUnit.MainSaplingFunctionMeanAge[oldPeriod][species2],
                                pUnit.MainSaplingFunctionMeanAge[newPeriod][species2],
                                periodLength, i, false);
                        }
                    }
                    else // this species was non-existent
                    {
                        for (var i = sourcePeriod; i < newPeriod; i++)
                        {
                            pUnit.MainSaplingFunctionMeanHeight[i][species2] = 0.0;
                            pUnit.MainSaplingFunctionMeanAge[i][species2] = 0.0;
                        }
                    }
                }
            }
        }

        // Called once, after every tree and sapling function holds its yearly values, with
        // newPeriod as the last filled index.
        treatmentUnit.UpdateInterpolated(newPeriod, assignVolume, biomassAction);
    }

    /// <summary>
    /// Interpolates waiting saplings and, through the next overload, removed trees as well.
    /// </summary>
    public static void Interpolate(TreatmentUnit treatmentUnit, float years)
    {
        Interpolate(treatmentUnit, years, true);
    }

    public static void Interpolate(TreatmentUnit treatmentUnit, float years, bool interpolateWaitingSaplings)
    {
        Interpolate(treatmentUnit, years, interpolateWaitingSaplings, true);
    }

    /// <summary>
    /// Moves the end of the current period back so that it lies the given years after the start.
    /// Every prediction unit is interpolated first, then the unit's Year drops by the years removed
    /// and its before-values are updated for that year.
    /// </summary>
    public static void Interpolate(TreatmentUnit treatmentUnit, float years, bool interpolateWaitingSaplings, bool interpolateRemovedTrees, bool continuousHeightFunction = false)
    {
        if (treatmentUnit.CurrentPeriod == 0)
        {
            return;
        }
        float periodLength = (float)treatmentUnit.PeriodLength;
        // E.g. a 5-year period shortened to 3 years gives yearsChanged 2.
        var yearsChanged = periodLength - years;

        foreach (var pUnit in treatmentUnit.PredictionUnits)
        {
            // Passing null for trees makes each prediction unit use all of its own trees.
            Interpolate(pUnit, years, null, interpolateWaitingSaplings, interpolateRemovedTrees, continuousHeightFunction);
        }

        treatmentUnit.Year -= yearsChanged;
        treatmentUnit.UpdateBeforeInterpolated(treatmentUnit.Year);
    }

    /// <summary>
    /// Rewrites only targetPeriod, using its current values and those of startPeriod, so calling it
    /// again for the same period starts from the already shortened values.
    /// </summary>
    public static void Interpolate(PredictionUnit pUnit, float years, IEnumerable<Tree> trees = null, bool interpolateWaitingSaplings = true, bool interpolateRemovedTrees = true, bool continuousHeightFunction = false)
    {
        TreatmentUnit tu = pUnit.TreatmentUnit;
        if (tu.CurrentPeriod == 0)
        {
            return;
        }
        var periodLength = (float)tu.PeriodLength;
        int targetPeriod = tu.CurrentPeriod;
        int startPeriod = targetPeriod - 1;
        var yearsChanged = periodLength - years;
        bool interpolateMainHeightFunction = true;

        // Given a tree list, only those trees change, but the sapling function and UpdateBefore
        // still run for the whole unit.
        foreach (var tree in trees ?? pUnit.Trees)
        {
            // One skipped waiting sapling is enough to turn off the main sapling function update
            // below.
            if (!interpolateWaitingSaplings && tree.TreeCategoryResidualArray[startPeriod] == TreeCategoryType.WaitingSapling)
            {
                interpolateMainHeightFunction = false;
                continue;
            }
            if (!interpolateRemovedTrees && tree.TreeCategoryArray[targetPeriod] == TreeCategoryType.RemovedTree)
            {
                continue;
            }

            bool interpolateHeight = false;
            bool isSapling = false;
            // Category is read at startPeriod. Ingrown trees only get a new stem count, and
            // removed or invalid trees are left as they are.
            switch (tree.TreeCategoryResidualArray[startPeriod]) // Use oldPeriod instead of targetPeriod
            {
                case TreeCategoryType.IngrownTree:
                    // Stems are interpolated between zero and the residual count at targetPeriod,
                    // at years of periodLength.
                    tree.SetStems(targetPeriod, HMath.InterpolateLinear(0.0f, tree.StemsResidualArray[targetPeriod], (double)periodLength, years));
                    break;
                case TreeCategoryType.Tree:
                case TreeCategoryType.WaitingTree:
                    interpolateHeight = true;
                    // With a continuous height function, the height of trees and waiting trees is
                    // kept. Only their diameter, ages, mortality and stems change, while saplings
                    // always get interpolated height.
                    if (!continuousHeightFunction)
                    {
                        isSapling = true;
                    }
                    break;
                case TreeCategoryType.Sapling:
                case TreeCategoryType.WaitingSapling:
                    interpolateHeight = true;
                    isSapling = true;
                    break;
                case TreeCategoryType.RemovedTree:
                    break;
                case TreeCategoryType.InvalidTree:
                    break;
            }

            if (interpolateHeight)
            {
                if (isSapling)
                {
                    tree.HeightArray[targetPeriod] = HMath.InterpolateLinear(tree.HeightArray, startPeriod, targetPeriod, periodLength, years);
                }
                tree.DiameterArray[targetPeriod] = HMath.InterpolateLinear(tree.DiameterArray, startPeriod, targetPeriod, periodLength, years);
                // Ages drop by the years removed rather than being interpolated, e.g. 45 at the
                // period end becomes 43 when a 5-year period is cut to 3.
                tree.CalculationAgeBHArray[targetPeriod] -= yearsChanged;
                tree.AgeBHArray[targetPeriod] -= yearsChanged;
                tree.AgeTotalArray[targetPeriod] -= yearsChanged;
                // Mortality of the period is scaled in place to the shorter span, e.g. 0.10 over 5
                // years cut to 3 becomes 0.06.
                tree.MortalityArray[startPeriod] *= years / periodLength;
                // Stems come from residual stems interpolated between startPeriod and targetPeriod
                // at years of periodLength.
                tree.SetStems(targetPeriod, HMath.InterpolateLinear(tree.StemsResidualArray, startPeriod, targetPeriod, periodLength, years));

                // BASAL-AREA
                tree.UpdateBasalArea(targetPeriod);
            }
        }

        // interpolate Main sapling function
        if (interpolateMainHeightFunction && pUnit.After.PlotType.HasFlag(PlotTypes.Saplings))
        {
            // Runs only when no waiting sapling was skipped and the unit after the period has a
            // sapling plot type. Species whose mean age is not above double.Epsilon keep their
            // values.
            var speciesCount2 = pUnit.MainSaplingFunctionMeanHeight[targetPeriod].Length;
            for (var species2 = 0; species2 < speciesCount2; species2++)
            {
                if (pUnit.MainSaplingFunctionMeanAge[targetPeriod][species2] > double.Epsilon)
                {
                    pUnit.MainSaplingFunctionMeanHeight[targetPeriod][species2] = HMath.InterpolateLinear(
                        oldValue: pUnit.MainSaplingFunctionMeanHeight[startPeriod][species2],
                        newValue: pUnit.MainSaplingFunctionMeanHeight[targetPeriod][species2], size: periodLength, dev: years, linearInAge: false);
                    // Mean age is moved back by the years removed, matching the tree ages above.
                    pUnit.MainSaplingFunctionMeanAge[targetPeriod][species2] -= yearsChanged;
                }
            }
        }

        // Called once, after all trees and species have been rewritten.
        pUnit.UpdateBefore();
    }

    /// <summary>
    /// Narrows years to float for the float overload.
    /// </summary>
    public static void Interpolate(TreatmentUnit treatmentUnit, double years, bool interpolateWaitingSaplings)
    {
        Interpolate(treatmentUnit, (float)years, interpolateWaitingSaplings);
    }
}
