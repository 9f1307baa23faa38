using Teldevex.Heureka.BaseLayer.HeurekaMath;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static Teldevex.Heureka.BaseLayer.HeurekaMath.HMath;
namespace Teldevex.Heureka.DomainLayer.ProductionModel.Storm
{
    public static class StormLagergren
    {
        #region Constants

        /// <summary>
        /// Root stability parameters
        /// First dimension: Thining intensity category: 0 = about 0.20, 1= about 0.30, 2 >= 0.35 
        /// Second dimension: Parameters
        /// Values denotes Bs, Bm, and c, see table 12 and 13, p. 26
        /// </summary>
        private static readonly double[,] rootStabilityParameters = {{ 0.2978, 0.4573, -0.2465, 0.74 },
                                                                       { 0.2001, 0.7559, -0.1242, 0.79 },
                                                                       { 0.1538, 0.9959, -0.0932, 0.82 }};

        /// <summary>
        /// parameters for calculation of risk of being broken
        /// </summary>
        private static readonly double[] sensivityParameters = { 0.85, 1.7, 0.17 };
        #endregion

        #region Main methods
        /// <summary>
        /// Calculate total sensivity index for each tree in the stand, on treatment unit level 
        /// </summary>
        /// <param name="tUnit"></param>
        /// <param name="period"></param>
        /// <param name="before">True if we are calling this before any treatment to the treatment unit have been performed and false if we calling it after treatments have been made.
        /// This parameter is used to decide if so_residual or so_before, see documentation, should be used. </param>
        /// <returns>A dictionary indexed with stand key and total sensitivity index indexed by tree guid </returns>
        public static IDictionary<Guid, IDictionary<Guid, double>> CalculateTotalSensitivityIndex(TreatmentUnit tUnit, int period, bool before)
        {
            TreatmentModelControlTable control = tUnit.TreatmentControlCategory?.GetControlTable<TreatmentModelControlTable>();
            IDictionary<int, IDictionary<CountyCode, StormPeriodData>> periodDataDict = StormConfigurationHandler.GetPeriodData(control);
            // If the configuration has no entry for this period, an empty result is returned
            // rather than an exception.
            if (!periodDataDict.ContainsKey(period))
            {
                return new Dictionary<Guid, IDictionary<Guid, double>>();
            }
            IDictionary<CountyCode, double> exposureData = StormConfigurationHandler.GetExposureData(control);
            var h_GV = calcHgvPredictionUnits(tUnit, period, before);
            var hi_PU = calcHeightIndexForPredictionUnits(tUnit, h_GV, periodDataDict[period]);
            var rsi = calcRootStabilityIndex(tUnit, period, before);
            var hiTrees = calcHeightIndexTrees(tUnit, h_GV, period);
            // The exposure product in calcTotalSensivityIndex indexes each of these dictionaries
            // by prediction unit and tree. They must all be built with the same treesToInclude
            // filter and the same period, or the lookups will throw.
            var sensivityIndex = calcSensivityIndex(tUnit, period);
            return calcTotalSensivityIndex(tUnit, period, hi_PU, hiTrees, sensivityIndex, rsi, exposureData);
        }

        /// <summary>
        /// Wind throw risk priority for the current period of the treatment unit.
        /// </summary>
        /// <param name="tu"></param>
        /// <returns></returns>
        public static double PriorityFunctionWindThrowRisk(TreatmentUnit tu)
        {
            return PriorityFunctionWindThrowRisk(tu, tu.CurrentPeriod);
        }

        /// <summary>
        /// Wind throw risk priority, a logistic function of the spruce share of basal area, the mean height and the deciduous share of basal area.
        /// Returns 0 for stands with a basal area below 5.
        /// From Lagergrens thesis, p.. appendix 2, table 20.
        /// </summary>
        /// <param name="tu"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        public static double PriorityFunctionWindThrowRisk(TreatmentUnit tu, int period)
        {
            const double myPenaltyBasaArea = 5;
            ForestData forestData = tu.GetBefore(period);
            double totBa = forestData.BasalArea;
            // Stands below this basal area return priority 0. This also means the share divisions
            // that follow never divide by zero.
            if (totBa < myPenaltyBasaArea)
                return 0;
            double pctSpruce = forestData.SpeciesBasalArea[SpeciesGroupCode.Spruce] / totBa;
            double pctDecidious = SpeciesCodeConverter.Deciduous.Sum(sp => forestData.SpeciesBasalArea[sp]) / totBa;
            // This is a logistic function, so the result always lies strictly between 0 and 1. A
            // higher spruce share or a greater mean height raises the priority, and a higher
            // deciduous share lowers it.
            return 1 - 1 / (1 + Math.Exp(-6.3456 + 1.2510 * pctSpruce + 0.172 * forestData.MeanHeightAll - 7 * pctDecidious));
        }
        #endregion

        #region Main public methods
        /// <summary>
        /// Calculates the total sensivity index, but without exposure data
        /// </summary>
        /// <param name="tUnit"></param>
        /// <param name="period"></param>
        /// <param name="before"></param>
        /// <returns></returns>
        public static IDictionary<Guid, IDictionary<Guid, double>> CalculateTotalSensitivityIndexWithoutExposure(TreatmentUnit tUnit, int period, bool before)
        {
            TreatmentModelControlTable control = tUnit.TreatmentControlCategory?.GetControlTable<TreatmentModelControlTable>();
            var h_GV = calcHgvPredictionUnits(tUnit, period, before);
            var rsi = calcRootStabilityIndex(tUnit, period, before);
            var hiTrees = calcHeightIndexTrees(tUnit, h_GV, period);
            var sensivityIndex = calcSensivityIndex(tUnit, period);
            return calcTotalSensivityIndexWithoutExposure(tUnit, period, hiTrees, sensivityIndex, rsi);
        }
        #endregion

        #region Main help methods

        /// <summary>
        /// Calculates the hgv for the tUnit and all prediction units stored in the tUnit.
        /// </summary>
        /// <groupname>Storm model</groupname>
        /// <title>Height dominance</title>
        /// <description>
        /// Denote with H_(gv_(i,j)) the squared diameter weighted mean height (in meters) of the included trees of the prediction unit, 
        /// weighted with the number of stems. The height of deciduous trees is multiplied with 0.5.
        ///</description>
        /// <param name="tUnit"></param>
        /// <param name="period"></param>
        /// <param name="before"></param>
        /// <returns></returns>
        private static Dictionary<Guid, double> calcHgvPredictionUnits(TreatmentUnit tUnit, int period, bool before)
        {
            Dictionary<Guid, double> result = new Dictionary<Guid, double>();
            foreach (PredictionUnit pUnit in tUnit.PredictionUnits)
            {
                double hgv = calcHgvPredictionUnit(pUnit, period, before);
                result.Add(pUnit.PredictionUnitGuid, hgv);
            }
            return result;
        }

        private static double calcHgvPredictionUnit(PredictionUnit pUnit, int period, bool before)
        {
            double sum1 = 0;
            double sum2 = 0;
            var trees = treesToInclude(pUnit, period);
            foreach (Tree tree in trees)
            {
                // Before treatment this uses the standing stems; after treatment it uses the stems
                // left after cutting. Trees with no stems are skipped.
                float s_stem = before ? tree.StemsArray[period] : tree.StemsResidualArray[period];
                if (s_stem > Double.Epsilon)
                {
                    // HeightArray holds decimetres. Deciduous trees are counted at half their
                    // height, which lowers the unit's hgv.
                    float h_tree_in_m = tree.HeightArray[period] / 10.0f;

                    if (!SpeciesCodeConverter.IsConiferous(tree.SpeciesGroup))
                    {
                        h_tree_in_m *= 0.5f;
                    }

                    // Each tree is weighted by its stem count times its squared diameter. Example:
                    // two equal-stem trees of 10 cm at 10 m and 20 cm at 20 m give (100*10 +
                    // 400*20)/500 = 18 m.
                    double diameter_sq = Math.Pow(tree.DiameterArray[period], 2);
                    sum1 += s_stem * (h_tree_in_m * diameter_sq);
                    sum2 += s_stem * diameter_sq;
                }
            }
            // A unit with no included stems gets an hgv of 0 rather than a division by zero.
            if (Math.Abs(sum2 - 0) < Double.Epsilon)
                return 0;
            return sum1 / sum2;
        }

        private static IDictionary<Guid, double> calcHeightIndexForPredictionUnits(TreatmentUnit tu, Dictionary<Guid, double> hgvPredictionUnits, IDictionary<CountyCode, StormPeriodData> periodData)
        {
            Dictionary<Guid, double> result = new Dictionary<Guid, double>();
            CountyCode county = tu.SiteData.County;
            // If the county has no period data, this result stays empty. calcTotalSensivityIndex
            // then skips every prediction unit, so the final result holds no trees.
            if (periodData.ContainsKey(county))
            {
                double hgv_county = periodData[county].HCounty;
                foreach (var pUnit in tu.PredictionUnits)
                {
                    Guid key = pUnit.PredictionUnitGuid;
                    var hgv_pUnit = hgvPredictionUnits[key];
                    // Shifts the prediction unit's hgv relative to the county reference height, so
                    // a unit exactly at the county height gets 0.5. Every 30 m above the county
                    // height adds 1. Example: hgv 24 m against a county height of 18 m gives
                    // (24-18)/30+0.5 = 0.7.
                    double hi_PU = (hgv_pUnit - hgv_county) / 30 + 0.5;
                    result.Add(key, hi_PU);
                }
            }
            return result;
        }

        private static IDictionary<Guid, double> calcRootStabilityIndex(TreatmentUnit tUnit, int period, bool before)
        {
            Dictionary<Guid, double> result = new Dictionary<Guid, double>();
            // This default applies when there is no thinning, or when a final felling came after
            // the last thinning. The same single value is then given to every prediction unit.
            double rsi = 0.1;
            // With before set, the current period's treatments have not yet happened, so the
            // previous period is the latest one to inspect.
            int checkPeriod = before ? period - 1 : period;
            double? yrThinning = tUnit.Treatments.GetYearsSinceLastTreatment(TreatmentType.Thinning | TreatmentType.Selection, null, checkPeriod);
            if (yrThinning != null)
            {
                double? yrFinalFelling = tUnit.Treatments.GetYearsSinceLastTreatment(TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, null, checkPeriod);
                // A final felling more recent than the last thinning resets the stand. In that
                // case the default index of 0.1 is kept instead of a thinning response.
                if (yrFinalFelling == null || yrFinalFelling > yrThinning)
                {
                    // There have been some thinning at least once in the period
                    // We will calculate the root stability index based on the most recent thinning
                    Treatment thinnnigTreatment = tUnit.Treatments.FindTreatment(checkPeriod, TreatmentType.Thinning | TreatmentType.Selection, checkPeriod + 6, TreatmentType.None);

                    // A thinning with no recorded intensity falls into the middle category (0.3).
                    double thinningIntensity = 0.3;
                    if (thinnnigTreatment?.CuttingDetails != null &&
                        thinnnigTreatment.CuttingDetails.ThinningIntensity != null)
                    {
                        thinningIntensity = thinnnigTreatment.CuttingDetails.ThinningIntensity.Value;
                    }

                    // The boundaries sit at 0.25 and 0.35, between the nominal intensities of the
                    // parameter rows. Values below 0.25 use row 0, values from 0.25 up to but not
                    // including 0.35 use row 1, and anything from 0.35 up uses row 2.
                    int cat = thinningIntensity < 0.25 ? 0 : thinningIntensity < 0.35 ? 1 : 2;
                    double Bs = rootStabilityParameters[cat, 0];
                    double Bm = rootStabilityParameters[cat, 1];
                    double c = rootStabilityParameters[cat, 2];

                    double nrYears = 0;
                    // Before treatment, the thinning state is read at the previous period. The
                    // length of that previous period is therefore added so the time since thinning
                    // is counted up to the start of the current period.
                    if (before)
                    {
                        double yearAtStartOfPeriod = tUnit.GetYear(period);
                        double yearAtStartOfPrevPeriod = tUnit.GetYear((period - 1));
                        nrYears = (yearAtStartOfPeriod - yearAtStartOfPrevPeriod);
                    }

                    // The constant c is negative in every row, so the Bm term decays towards Bs as
                    // the years since thinning grow. Example: row 1 with 2 years gives 0.2001 +
                    // 0.7559*exp(-0.2484), roughly 0.79.
                    double exp = c * (yrThinning.Value + nrYears);
                    rsi = Bs + Bm * Math.Exp(exp);
                }
            }
            // Storm report appendix 4
            foreach (PredictionUnit pUnit in tUnit.PredictionUnits)
            {
                result.Add(pUnit.PredictionUnitGuid, rsi);
            }
            return result;
        }

        /// <summary>
        /// Calculates the height index of each tree.
        /// Formula denoted SI_tree_i in the documentation, see p. 19.
        /// </summary>
        /// <param name="tUnit"></param>
        /// <param name="hgvPredictionUnits"></param>
        /// <returns></returns>
        private static IDictionary<Guid, IDictionary<Guid, double>> calcHeightIndexTrees(TreatmentUnit tUnit, IDictionary<Guid, double> hgvPredictionUnits, int period)
        {
            var result = new Dictionary<Guid, IDictionary<Guid, double>>();
            foreach (PredictionUnit pUnit in tUnit.PredictionUnits)
            {
                var hiTrees = new Dictionary<Guid, double>();
                result.Add(pUnit.PredictionUnitGuid, hiTrees);
                var h_Gv = hgvPredictionUnits[pUnit.PredictionUnitGuid];
                var trees = treesToInclude(pUnit, period);
                foreach (var tree in trees)
                {
                    // HeightArray is stored in decimetres, hence the division by 10. A tree
                    // exactly at its unit's hgv scores 1.0, and each 30 m above or below shifts
                    // the score by 1. Example: 210 dm in a unit with hgv 18 m gives (21-18)/30+1 =
                    // 1.1. Unlike the hgv, deciduous heights are not halved here.
                    double hi = (tree.HeightArray[period] / 10.0 - h_Gv) / 30.0 + 1.0;
                    hiTrees.Add(tree.TreeGuid, hi);
                }
            }
            return result;
        }

        /// <summary>
        ///  Lagergren p. 40
        ///  See documentation for further details on how this value is calculated in Heureka.
        /// To be able to compare it with the text in Lagergren this method is directly dependent 
        /// upon the height of the tree, which is not the case in Heureka.
        /// </summary>
        /// <param name="tUnit"></param>
        /// <returns></returns>
        private static IDictionary<Guid, IDictionary<Guid, double>> calcSensivityIndex(TreatmentUnit tUnit, int period)
        {
            var result = new Dictionary<Guid, IDictionary<Guid, double>>();
            foreach (PredictionUnit pUnit in tUnit.PredictionUnits)
            {
                var treeResult = new Dictionary<Guid, double>();
                result.Add(pUnit.PredictionUnitGuid, treeResult);
                var trees = treesToInclude(pUnit, period);
                foreach (Tree tree in trees)
                {
                    double v = 0;
                    float diameterInCm = tree.DiameterArray[period];
                    double heightInM = tree.HeightArray[period] / 10.0; // The index i is ignored here!

                    if (heightInM > 5) // Without these trees we will have no wind loss
                    {
                        double param = 0;
                        switch (tree.SpeciesGroup)
                        {
                            case SpeciesGroupCode.Pine:
                            case SpeciesGroupCode.Contorta:
                            case SpeciesGroupCode.Larch:
                                param = sensivityParameters[0];
                                break;

                            case SpeciesGroupCode.Spruce:
                                param = sensivityParameters[1];
                                break;
                            default:
                                param = sensivityParameters[2];
                                break;
                        }
                        // Only the height above 5 m counts, divided by the diameter in cm plus 12
                        // and scaled by the species parameter. Example: a spruce of 20 m and 18 cm
                        // gives (20-5)/(18+12)*1.7 = 0.85.
                        v = (heightInM - 5) / (diameterInCm + 12) * param;
                    }
                    treeResult.Add(tree.TreeGuid, v);
                }
            }
            return result;
        }

        private static IDictionary<Guid, IDictionary<Guid, double>> calcTotalSensivityIndex(
            TreatmentUnit tUnit, int period,
            IDictionary<Guid, double> heightIndexPredictionUnits,
            IDictionary<Guid, IDictionary<Guid, double>> hiTrees,
            IDictionary<Guid, IDictionary<Guid, double>> sensivityIndex,
            IDictionary<Guid, double> rootStabilityIndex, IDictionary<CountyCode, double> exposureData)
        {
            var result = new Dictionary<Guid, IDictionary<Guid, double>>();
            CountyCode countyCode = tUnit.SiteData.County;
            foreach (PredictionUnit pUnit in tUnit.PredictionUnits)
            {
                Guid key = pUnit.PredictionUnitGuid;
                // Units that have no height index, because their county is missing from the period
                // data, are left out of the result entirely.
                if (heightIndexPredictionUnits.ContainsKey(key))
                {
                    var treeResult = new Dictionary<Guid, double>();
                    result.Add(key, treeResult);
                    var hiTreesPred = hiTrees[key];
                    var sensivityIndexPredUnit = sensivityIndex[key];
                    var trees = treesToInclude(pUnit, period);
                    foreach (Tree tree in trees)
                    {
                        // The value is the product of county exposure, the unit height index, the
                        // root stability, the tree height index and the tree sensitivity. It is
                        // clamped to the range [0,1] below, and a tree at or below 5 m always ends
                        // up at 0.
                        double totalSensivity = exposureData[countyCode] * heightIndexPredictionUnits[key] *
                               rootStabilityIndex[key] * hiTreesPred[tree.TreeGuid] * sensivityIndexPredUnit[tree.TreeGuid];
                        totalSensivity = HMath.MinMax(0, totalSensivity, 1);
                        treeResult.Add(tree.TreeGuid, totalSensivity);
                    }
                }
            }
            return result;
        }

        private static IDictionary<Guid, IDictionary<Guid, double>> calcTotalSensivityIndexWithoutExposure(
            TreatmentUnit tUnit, int period,
            IDictionary<Guid, IDictionary<Guid, double>> hiTrees,
            IDictionary<Guid, IDictionary<Guid, double>> sensivityIndex,
            IDictionary<Guid, double> rootStabilityIndex)
        {
            var result = new Dictionary<Guid, IDictionary<Guid, double>>();
            CountyCode countyCode = tUnit.SiteData.County;

            foreach (PredictionUnit pUnit in tUnit.PredictionUnits)
            {
                Guid key = pUnit.PredictionUnitGuid;
                var treeResult = new Dictionary<Guid, double>();
                result.Add(key, treeResult);
                var hiTreesPred = hiTrees[key];
                var sensivityIndexPredUnit = sensivityIndex[key];
                var trees = treesToInclude(pUnit, period);
                foreach (Tree tree in trees)
                {
                    // This is the same product as the exposed version, without the county exposure
                    // and unit height index factors. Every prediction unit appears in the result,
                    // even when the county has no period data.
                    double totalSensivity = rootStabilityIndex[key] *
                           hiTreesPred[tree.TreeGuid] * sensivityIndexPredUnit[tree.TreeGuid];
                    totalSensivity = HMath.MinMax(0, totalSensivity, 1);
                    treeResult.Add(tree.TreeGuid, totalSensivity);
                }
            }
            return result;
        }

        /// <summary>
        /// Storm report appendix 4 att trees are counted
        /// </summary>
        /// <param name="pUnit"></param>
        /// <param name="period"></param>
        /// <returns></returns>
        private static IEnumerable<Tree> treesToInclude(PredictionUnit pUnit, int period)
        {
            // Only trees whose category code at this period is below 8 take part. Every step
            // filters with the same rule so that the per-tree dictionaries share the same keys.
            IEnumerable<Tree> trees = pUnit.Trees.Where(t => (int)t.TreeCategoryArray[period] < 8);
            return trees;
        }
        #endregion
    }

    public class StormPeriodData
    {
        public StormPeriodData(double windload, double hcounty, double harvestshare)
        {
            Windload = windload;
            HCounty = hcounty;
            HarvestShare = harvestshare;
        }

        public double Windload { get; private set; }
        public double HCounty { get; private set; }
        public double HarvestShare { get; private set; }

    }
}
