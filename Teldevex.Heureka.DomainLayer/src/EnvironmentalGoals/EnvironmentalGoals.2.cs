/*
 * Decides four environmental-goal flags for one treatment unit in one period, using either the
 * state before or after treatment. Old forest and mature broadleaf forest depend on mean stand
 * age, excluding overstorey, with higher age limits for the northern county group than for the
 * southern one. Mature broadleaf forest also needs a broadleaf share of basal area of at least
 * 0.25. Dead wood forest uses the volume of standing and lying dead wood in the 20-plus class, and
 * large trees forest counts weighted stems above species-group diameter limits.
 */
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;

namespace Teldevex.Heureka.DomainLayer.EnvironmentalGoals
{
    public static class EnvironmentalGoals
    {
        private const double StandAgeLimitNorthernSweden = 140;
        private const double StandAgeLimitSouthernSweden = 120;
        private const double DeadwoodForestVolumeLimit = 20;
        private const double LargeTreeConiferLimit = 45;
        private const double LargeTreeValuableBroadleafLimit = 45;
        private const double LargeTreeBroadleafLimit = 35;
        private const double DensityLargeStemsLimit = 60;
        private const double MatureAgeLimitNorthern = 80;
        private const double MatureAgeLimitSouthern = 60;
        private const double ProportionBroadleafLimit = 0.25;

        /// <summary>
        /// The ref flags are only ever set to true, never reset, so callers must start them at
        /// false; calling it repeatedly with the same variables ORs the results.
        /// </summary>
        public static void CalculateEnvironmentalGoals(TreatmentUnit treatmentUnit, int period, bool before, ref bool isOldForest, ref bool isDeadwoodForest, ref bool isMatureBroadleafForest, ref bool isLargeTreesForest)
        {
            ForestData lForestData = before ? treatmentUnit.GetBefore(period) : treatmentUnit.GetAfter(period);
            // The dead wood figures come from the period's Treatment result whether before is true
            // or false.
            DeadWoodData lDeadWoodData = (DeadWoodData)treatmentUnit.GetResults()[period].Treatment(typeof(DeadWoodData))[0];

            double lMeanAgeTotal = lForestData.MeanAgeTotalExclOverstorey;

            // A county outside both lists throws ArgumentOutOfRangeException before the dead wood
            // and large tree flags are set.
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
                    if (lMeanAgeTotal >= StandAgeLimitNorthernSweden) { isOldForest = true; }
                    // Example: age 130 and broadleaf share 0.3 gives mature broadleaf (130 >= 80,
                    // 0.3 >= 0.25) but not old forest, since 130 is below 140.
                    if (lMeanAgeTotal >= MatureAgeLimitNorthern && getProportionBroadleaf(lForestData) >= ProportionBroadleafLimit) { isMatureBroadleafForest = true; };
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
                    // The same age of 130 in a southern county does count as old forest, since the
                    // limit here is 120.
                    if (lMeanAgeTotal >= StandAgeLimitSouthernSweden) { isOldForest = true; }
                    if (lMeanAgeTotal >= MatureAgeLimitSouthern && getProportionBroadleaf(lForestData) >= ProportionBroadleafLimit) { isMatureBroadleafForest = true; };
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            double lStanding20 = lDeadWoodData.VolumeStanding20Plus;
            double lLying20 = lDeadWoodData.VolumeLying20Plus;
            // The limit is inclusive: standing 12 plus lying 8 equals 20 and sets the flag.
            if (lStanding20 + lLying20 >= DeadwoodForestVolumeLimit) { isDeadwoodForest = true; }

            // Strictly greater: a density of exactly 60 does not set the flag.
            if (getLargeStems(treatmentUnit, period, before) > DensityLargeStemsLimit) { isLargeTreesForest = true; }
        }

        /// <summary>
        /// Returns the weighted stem count of large trees, excluding overstorey, for the period,
        /// using stems before treatment or the residual stems after it.
        /// </summary>
        private static double getLargeStems(TreatmentUnit treatmentUnit, int period, bool before)
        {
            double lTotalLargeTrees = 0;
            foreach (PredictionUnit lPredictionUnit in treatmentUnit.PredictionUnits)
            {
                double lPredictionUnitWeight = lPredictionUnit.Weight;
                foreach (Tree lTree in lPredictionUnit.Trees)
                {
                    // Only categories ordered below Overstorey in the enum are counted, so
                    // overstorey trees never add stems.
                    if ((before ? lTree.TreeCategoryArray[period] : lTree.TreeCategoryResidualArray[period]) < TreeCategoryCode.Overstorey)
                    {
                        // Example: weight 0.5, expansion factor 2 and 40 stems give 40 weighted
                        // stems.
                        double stemNumber = lPredictionUnitWeight * lPredictionUnit.TreeExpansionFactor * (before ? lTree.StemsArray[period] : lTree.StemsResidualArray[period]);
                        // The diameter is read from the same array for before and after.
                        double diameter = lTree.DiameterArray[period];

                        switch (SpeciesCodeConverter.GetSpeciesGroupCode(lTree.Species))
                        {
                            case SpeciesGroupCode.Pine:
                            case SpeciesGroupCode.Spruce:
                            case SpeciesGroupCode.Contorta:
                            case SpeciesGroupCode.Larch:
                                // Limits are strict: a pine with diameter 46 is counted, one with
                                // exactly 45 is not.
                                if (diameter > LargeTreeConiferLimit) { lTotalLargeTrees += stemNumber; }
                                break;
                            case SpeciesGroupCode.Oak:
                            case SpeciesGroupCode.Beech:
                                if (diameter > LargeTreeValuableBroadleafLimit) { lTotalLargeTrees += stemNumber; };
                                break;
                            case SpeciesGroupCode.Birch:
                            case SpeciesGroupCode.Aspen:
                            case SpeciesGroupCode.SouthernBroadleaf:
                            case SpeciesGroupCode.OtherBroadleaf:
                                if (diameter > LargeTreeBroadleafLimit) { lTotalLargeTrees += stemNumber; };
                                break;
                            default:
                                // A species group not listed here throws instead of being skipped.
                                throw new System.ArgumentOutOfRangeException();
                        }
                    }
                }
            }
            return lTotalLargeTrees;
        }

        private static double getProportionBroadleaf(ForestData forestData)
        {
            double lBasalAreaTotal = forestData.BasalArea;
            // A basal area of zero or close to it returns 0, which avoids division by zero and
            // never meets the 0.25 limit.
            if (lBasalAreaTotal < double.Epsilon) { return 0; };
            double lBasalAreaBroadleaf = 0;
            foreach (SpeciesGroupCode speciesGroupCode in SpeciesCodeConverter.Deciduous)
            {
                lBasalAreaBroadleaf += forestData.SpeciesBasalArea[speciesGroupCode];
            }
            // Example: total basal area 20 with 6 from deciduous groups gives 0.3.
            return lBasalAreaBroadleaf / lBasalAreaTotal;
        }
    }

}
