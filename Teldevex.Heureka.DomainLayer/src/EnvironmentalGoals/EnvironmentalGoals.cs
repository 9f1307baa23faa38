/*
 * Judges whether the stand counts as old forest, deadwood forest, mature broadleaf forest or
 * large-tree forest, for one treatment unit in one period, either before or after treatment. The
 * age thresholds depend on whether the site's county is in the northern or the southern group. The
 * broadleaf check uses the deciduous share of basal area, and the large-tree check sums weighted
 * stems above species-group diameter limits. Results come back through ref flags that are only
 * ever set to true, so callers must initialise them and can accumulate results across calls.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.Forest;

// ReSharper disable InconsistentNaming

namespace Teldevex.Heureka.DomainLayer.EnvironmentalGoals
{
    public static class EnvironmentalGoals
    {
        /// <summary>
        /// The defined stand age limit in northern Sweden for an 'old forest'
        /// </summary>
        private const double StandAgeLimitNorthernSweden = 140d;

        /// <summary>
        /// The defined stand age limit in southern Sweden for an 'old forest'
        /// </summary>
        private const double StandAgeLimitSouthernSweden = 120d;

        /// <summary>
        /// The defined deadwood volume to fulfill the 'deadwood forest' environmental goal
        /// </summary>
        private const double DeadwoodForestVolumeLimit = 20d;

        /// <summary>
        /// Limit for large conifer trees
        /// </summary>
        private const double LargeTreeConiferLimit = 45d;

        /// <summary>
        /// Limit for large valuable broadleaf trees
        /// </summary>
        private const double LargeTreeValuableBroadleafLimit = 45d;

        /// <summary>
        /// Limit for large broadleaf trees
        /// </summary>
        private const double LargeTreeBroadleafLimit = 35d;

        /// <summary>
        /// Limit for the density of large stems to exceed in order to fulfill the 'large tree' goal
        /// </summary>
        private const double DensityLargeStemsLimit = 60d;

        /// <summary>
        /// The defined age limit for mature forest in northern sweden
        /// </summary>
        private const double MatureAgeLimitNorthern = 80d;

        /// <summary>
        /// The defined age limit for mature forest in southern sweden
        /// </summary>
        private const double MatureAgeLimitSouthern = 60d;

        /// <summary>
        /// The defined limit for deciduous trees above which the stand is considered broadleaf
        /// </summary>
        private const double ProportionBroadleafLimit = 0.25d;

        /// <summary>
        /// Flags that are already true stay true. For example, a southern stand with mean age 65
        /// and a broadleaf share of 0.3 sets isMatureBroadleafForest but not isOldForest.
        /// </summary>
        public static void CalculateEnvironmentalGoals(TreatmentUnit treatmentUnit,
                                                     int period,
                                                     bool before,
                                                     ref bool isOldForest,
                                                     ref bool isDeadwoodForest,
                                                     ref bool isMatureBroadleafForest,
                                                     ref bool isLargeTreesForest)
        {
            // before picks the state ahead of treatment in the period; otherwise the state left
            // after treatment is used.
            ForestData forestData = before
                                        ? treatmentUnit.GetBefore(period)
                                        : treatmentUnit.GetAfter(period);

            // Dead wood is read from the first DeadWoodData entry of the period's treatment
            // results, whatever before says.
            DeadWoodData deadWoodData = (DeadWoodData)treatmentUnit.GetResults()[period].Treatment(typeof(DeadWoodData))[0];

            // The stand age used for both age checks excludes the overstorey.
            double meanTotalAgeCoveringStand = forestData.MeanAgeTotalExclOverstorey;

            // The northern group of counties uses limits of 140 and 80 and the southern group 120
            // and 60. An undefined or unlisted county throws before any flag for dead wood or
            // large trees is set.
            switch (treatmentUnit.SiteData.County)
            {
                case CountyCode.BDLappmark:
                case CountyCode.BDKust:
                case CountyCode.ACLappmark:
                case CountyCode.ACKust:
                case CountyCode.ZJamtland:
                case CountyCode.ZHarjedalen:
                case CountyCode.YAngermanland:
                case CountyCode.YMedelpad:
                case CountyCode.XHalsingland:
                case CountyCode.XGavleborg:
                case CountyCode.WSalenIdre:
                case CountyCode.W:
                case CountyCode.S:
                case CountyCode.T:
                    if (meanTotalAgeCoveringStand >= StandAgeLimitNorthernSweden)
                    {
                        isOldForest = true;
                    }
                    if (meanTotalAgeCoveringStand >= MatureAgeLimitNorthern &&
                        getProportionBroadleaf(forestData) >= ProportionBroadleafLimit)
                    {
                        isMatureBroadleafForest = true;
                    }
                    break;
                case CountyCode.U:
                case CountyCode.C:
                case CountyCode.AB:
                case CountyCode.D:
                case CountyCode.E:
                case CountyCode.R:
                case CountyCode.PDalsland:
                case CountyCode.PVastergotland:
                case CountyCode.F:
                case CountyCode.G:
                case CountyCode.H:
                case CountyCode.O:
                case CountyCode.N:
                case CountyCode.L:
                case CountyCode.M:
                case CountyCode.K:
                case CountyCode.I:
                    if (meanTotalAgeCoveringStand >= StandAgeLimitSouthernSweden)
                    {
                        isOldForest = true;
                    }
                    if (meanTotalAgeCoveringStand >= MatureAgeLimitSouthern &&
                        getProportionBroadleaf(forestData) >= ProportionBroadleafLimit)
                    {
                        isMatureBroadleafForest = true;
                    }
                    break;
                case CountyCode.Undefined:
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Standing and lying volumes are summed; for example 12 standing plus 9 lying gives
            // 21, which meets the limit of 20.
            double volumeStanding = deadWoodData.VolumeStanding20Plus;
            double volumeLying = deadWoodData.VolumeLying20Plus;
            if ((volumeStanding + volumeLying) >= DeadwoodForestVolumeLimit)
            {
                isDeadwoodForest = true;
            }

            // The weighted count of large stems must exceed 60, not merely equal it.
            if (getLargeStems(treatmentUnit, period, before) > DensityLargeStemsLimit)
            {
                isLargeTreesForest = true;
            }
        }

        /// <summary>
        /// Sums, over all prediction units and their trees, the weighted stem count of trees above
        /// their species group's diameter limit. before selects the tree category and stem arrays,
        /// and after selects the residual ones. The diameter array is the same in both cases.
        /// </summary>
        private static double getLargeStems(TreatmentUnit treatmentUnit, int period, bool before)
        {
            double largeStems = 0;
            foreach (PredictionUnit predictionUnit in treatmentUnit.PredictionUnits)
            {
                double weight = predictionUnit.Weight;
                foreach (Tree tree in predictionUnit.Trees)
                {
                    // Only trees whose category value is below 32 are counted.
                    if ((int) (before ? tree.TreeCategoryArray[period] : tree.TreeCategoryResidualArray[period]) < 32)
                    {
                        // Weight times the unit's expansion factor times stems; for example weight
                        // 0.5, factor 10 and 2 stems add 10 if the tree is large.
                        double expansionFactor =
                            weight * predictionUnit.TreeExpansionFactor *
                            (before ? tree.StemsArray[period] : tree.StemsResidualArray[period]);
                        double dbh = tree.DiameterArray[period];
                        switch (SpeciesCodeConverter.GetSpeciesGroupCode(tree.Species))
                        {
                            case SpeciesGroupCode.Pine:
                            case SpeciesGroupCode.Spruce:
                            case SpeciesGroupCode.Contorta:
                            case SpeciesGroupCode.Larch:
                                if (dbh > LargeTreeConiferLimit)
                                {
                                    largeStems += expansionFactor;
                                }
                                break;
                            case SpeciesGroupCode.Oak:
                            case SpeciesGroupCode.Beech:
                                // Oak and beech use the same cutoff of 45 as conifers.
                                if (dbh > LargeTreeConiferLimit)
                                {
                                    largeStems += expansionFactor;
                                }
                                break;
                            case SpeciesGroupCode.Birch:
                            case SpeciesGroupCode.Aspen:
                            case SpeciesGroupCode.SouthernBroadleaf:
                            case SpeciesGroupCode.OtherBroadleaf:
                                // The other broadleaf groups use the lower cutoff of 35.
                                if (dbh > LargeTreeBroadleafLimit)
                                {
                                    largeStems += expansionFactor;
                                }
                                break;
                            case SpeciesGroupCode.Unknown:
                            default:
                                // A species that maps to Unknown or to an unlisted group aborts
                                // the whole calculation.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
            }
            return largeStems;
        }

        /// <summary>
        /// Returns the deciduous share of basal area by summing the groups listed in
        /// SpeciesCodeConverter.Deciduous; for example 6 of 20 gives 0.3, which meets the 0.25
        /// limit.
        /// </summary>
        private static double getProportionBroadleaf(ForestData forestData)
        {
            double basalArea = forestData.BasalArea;
            // A stand with no basal area returns 0 instead of dividing by zero.
            if (basalArea < Double.Epsilon) return 0d;
            double deciduous = 0d;
            foreach (SpeciesGroupCode speciesGroupCode in SpeciesCodeConverter.Deciduous)
            {
                deciduous += forestData.SpeciesBasalArea[speciesGroupCode];
            }
            return deciduous/basalArea;
        }
    }
}
