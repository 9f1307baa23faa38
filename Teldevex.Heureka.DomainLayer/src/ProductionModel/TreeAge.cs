/*
 * Estimates a tree's age from its diameter and from stand and site data, using log-linear
 * regressions whose exponentiated result is the age. SetupForPredictionUnit must run first: it
 * builds a CommonData snapshot of the prediction unit, and GetTreeAge reads that snapshot and the
 * stored unit without checking them for null. GetTreeAge then picks one regression. It uses the
 * no-stand-age model when `bald` is zero, the overstorey model for large or flagged trees, and the
 * uneven-aged model for uneven-aged stands or ingrown trees. Otherwise it uses a model chosen by
 * species group. Each model adds a bias term from the shared `bias` table before exponentiating.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Plugin that answers age queries for one prediction unit at a time; the stand-level inputs
    /// are cached per unit rather than recomputed per tree.
    /// </summary>
    public class TreeAge : ITreeAge, IPlugin
    {
        private CommonData _commonData;
        /// <summary>
        /// Prediction unit last passed to SetupForPredictionUnit; GetTreeAge reads its
        /// After.EvenAged value.
        /// </summary>
        private Forest.PredictionUnit _p;
        /// <summary>
        /// Optional control table; when null, ingrown trees get no upper age cap.
        /// </summary>
        private ProductionModelControlTable _prodModConfig;

        /// <summary>
        /// Leaves the control table null, so the MaxAgeIngrownTrees cap in GetTreeAge is never
        /// applied.
        /// </summary>
        public TreeAge()
        {
        }

        public TreeAge(ProductionModelControlTable prodModControlTable)
        {
            _prodModConfig = prodModControlTable;
        }

        #region - IPlugin Members -

        public string Name =>
            "Tree Age Varnholt";

        #endregion

        /// <summary>
        /// Must be called again whenever the unit changes, because every age model reads the cached
        /// CommonData rather than the unit itself.
        /// </summary>
        public void SetupForPredictionUnit(Forest.PredictionUnit p)
        {
            _commonData = new CommonData(p);
            _p = p;
        }

        /// <summary>
        /// Each branch returns early, so the order of the checks decides which model applies to a
        /// tree that meets several conditions. For example, a flagged overstorey tree that is also
        /// ingrown gets the overstorey model when `bald` is at most 100.
        /// </summary>
        public double GetTreeAge(ITree tree)
        {
            Tree aTree = tree as Tree;
            // Ages can only be modelled for the concrete Tree type; any other ITree implementation
            // gets 0.
            if (aTree == null)
            {
                return 0;
            }

            // CommonData sets `bald` to 0 only in period 0 when no initial total age is recorded;
            // otherwise it lies between 10 and 170. This branch therefore catches exactly the
            // no-age case, and its result is narrowed to float precision before being widened back
            // to double.
            if (_commonData.bald <= Double.Epsilon)
            {
                return (float)TreeAgeWithoutStandAge(tree);
            }

            // The diameter limit depends only on stand values, but it is recomputed on every call.
            double diameterLimitOverstoreyTrees = CommonForestModelCalculator.DiameterLimitOverstoreyTrees(_commonData.bald, _commonData.measuredBasalArea, _commonData.siteIndex);

            // A tree qualifies as overstorey either by type flags, which count only while `bald`
            // is at most 100, or by exceeding the computed diameter limit, whatever its type or
            // the stand age.
            if ((_commonData.bald <= 100 && (aTree.IsTypeOf(TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree)))
                || (aTree.Diameter > diameterLimitOverstoreyTrees))
            {
                return OverstoreyTreeAge(aTree);
            }

            if (_p.After.EvenAged == AgeType.UnevenAged
                || aTree.TreeCategory == TreeCategoryType.IngrownTree)
            {
                double age = UnevenAgedWithStandAge(aTree);
                // The cap applies only to ingrown trees and only when a control table was
                // supplied. For example, a modelled age of 40 with MaxAgeIngrownTrees of 25 yields
                // 25.
                if (aTree.TreeCategory == TreeCategoryType.IngrownTree &&
                    _prodModConfig != null)
                {
                    age = Math.Min(age, _prodModConfig.MaxAgeIngrownTrees);
                }

                return age;
            }

            // Larch shares the pine model, and any species group not listed falls through to the
            // general deciduous model.
            switch (aTree.SpeciesGroup)
            {
                case SpeciesGroupCode.Contorta:
                    return ContortaTreeAge(aTree);
                case SpeciesGroupCode.Pine:
                case SpeciesGroupCode.Larch:
                    return PineTreeAge(aTree);
                case SpeciesGroupCode.Spruce:
                    return SpruceTreeAge(aTree);
                case SpeciesGroupCode.Birch:
                    return BirchTreeAge(aTree);
                default:
                    return DeciduousTreeAge(aTree);
            }
        }

        /// <summary>
        /// Lets derived classes read or replace the cached stand data, for instance to set up
        /// values without a prediction unit.
        /// </summary>
        protected CommonData TreeAgeCommonData
        {
            get { return _commonData; }
            set { _commonData = value; }
        }

        public void AssignTreeAge(InitialSource initialAgeSource, double maxAgeIngrownTree = 0)
        {
        }

        /// <summary>
        /// Linear predictor with 18 coefficients plus bias[6]. It mixes tree diameter, diameter
        /// relative to Dm, stand age, basal area, site index, fertility and region indicators, and
        /// a quadratic in the scaled temperature sum. Diameter must be positive, because its
        /// logarithm is taken.
        /// </summary>
        protected double UnevenAgedWithStandAge(Forest.Tree aTree)
        {
            double tdiam = aTree.Diameter;
            double logTdiam = Math.Log(tdiam);
            double devOverStand = tdiam / _commonData.Dm;

            // Spruce indicator: 1 adds a spruce-specific site-index slope through coefficient 8.
            int SprfAsp = (aTree.SpeciesGroup == SpeciesGroupCode.Spruce) ? 1 : 0;
            int LpCont = BrightDeciduousIndicator(aTree);
            int oakBeech = OakBeechIndicator(aTree);

            double value =
                      CoeffFunction6[0]
                    + tdiam * CoeffFunction6[1]
                    + logTdiam * CoeffFunction6[2]
                    + devOverStand * CoeffFunction6[3]
                    + _commonData.bald * CoeffFunction6[4]
                    + _commonData.logBald * CoeffFunction6[5]
                    + _commonData.logTotalBasalArea * CoeffFunction6[6]
                    + _commonData.siteIndex * CoeffFunction6[7]
                    + _commonData.siteIndex * SprfAsp * CoeffFunction6[8]
                    + _commonData.siteIndex * tdiam * CoeffFunction6[9]
                    + _commonData.rich * CoeffFunction6[10]
                    + _commonData.poor * CoeffFunction6[11]
                    + LpCont * CoeffFunction6[12]
                    + oakBeech * CoeffFunction6[13]
                    + _commonData.temperatureSum * CoeffFunction6[14]
                    + Math.Pow(_commonData.temperatureSum, 2) * CoeffFunction6[15]
                    + _commonData.gotland * CoeffFunction6[16]
                    + _commonData.ditch * CoeffFunction6[17]
                    + bias[6];

            // The model is fitted on the log scale, so exponentiation turns the predictor into an
            // age in the same units as `bald`.
            value = Math.Exp(value);

            // Exp never yields a negative number, so in practice only a result above 1000 raises
            // the exception.
            if (value < 0 || value > 1000)
            {
                throw new HeurekaModelErrorException("Invalid tree age, must be >= 0");
            }

            return value;
        }

        /// <summary>
        /// Birch model; unlike pine, it scales diameter by the unit's DGV mean diameter (Mditot)
        /// rather than by Dm. It uses the log of measured basal area plus one, so a zero basal area
        /// still gives a finite term.
        /// </summary>
        protected double BirchTreeAge(Forest.Tree aTree)
        {
            double tdiam = aTree.Diameter;
            double logTdiam = Math.Log(tdiam);

            double devOverStand = tdiam / _commonData.Mditot;

            double value = CoefficientBirch[0]
                         + tdiam * CoefficientBirch[1]
                         + logTdiam * CoefficientBirch[2]
                         + devOverStand * CoefficientBirch[3]
                         + _commonData.logBald * CoefficientBirch[4]
                         + _commonData.logMeasuredBasalArea * CoefficientBirch[5]
                         + _commonData.siteIndex * CoefficientBirch[6]
                         + _commonData.rich * CoefficientBirch[7]
                         + bias[3];

            value = Math.Exp(value);

            if (value < 0 || value > 1000)
            {
                throw new HeurekaModelErrorException("Invalid tree age, must be >= 0");
            }

            return value;
        }

        /// <summary>
        /// General deciduous model with only six coefficients. Worked example with diameter 10, Dm
        /// 20, `bald` 50 and both indicators 0: 0.138 + 0.64693·ln10 − 0.26496·0.5 + 0.5053·ln50 +
        /// 0.034 ≈ 3.506, and exp gives about 33.
        /// </summary>
        protected double DeciduousTreeAge(Forest.Tree aTree)
        {
            double tdiam = aTree.Diameter;
            double ln_tdiam = Math.Log(tdiam);
            double dev_over_stand = tdiam / _commonData.Dm;

            // Indicator for the listed broadleaf species and broadleaf groups; it adds coefficient
            // 4 to the predictor.
            int Sp = (aTree.Species == SpeciesCode.CarpinusBetulus ||
                     aTree.Species == SpeciesCode.SorbusAucuparia ||
                     aTree.Species == SpeciesCode.OtherBroadleaf ||
                     aTree.Species == SpeciesCode.OtherBroadleafExcludingAspen ||
                     aTree.Species == SpeciesCode.OtherBroadleafIncludingAspen) ? 1 : 0;

            int LpCont = BrightDeciduousIndicator(aTree);

            double value = CoefficientDeciduous[0]
                           + ln_tdiam * CoefficientDeciduous[1]
                           + dev_over_stand * CoefficientDeciduous[2]
                           + _commonData.logBald * CoefficientDeciduous[3]
                           + Sp * CoefficientDeciduous[4]
                           + LpCont * CoefficientDeciduous[5]
                           + bias[4];

            value = Math.Exp(value);

            if (value < 0 || value > 1000)
            {
                throw new HeurekaModelErrorException("Invalid tree age, must be >= 0");
            }

            return value;
        }

        /// <summary>
        /// Pine and larch model. It uses the log of total basal area after the period, which is
        /// negative infinity if that basal area is zero.
        /// </summary>
        protected double PineTreeAge(Forest.Tree aTree)
        {
            double tdiam = aTree.Diameter;
            double logTdiam = Math.Log(tdiam);

            double devOverStand = tdiam / _commonData.Dm;

            double value = CoefficientPine[0]
                          + tdiam * CoefficientPine[1]
                          + logTdiam * CoefficientPine[2]
                          + devOverStand * CoefficientPine[3]
                          + _commonData.bald * CoefficientPine[4]
                          + _commonData.logBald * CoefficientPine[5]
                          + _commonData.logTotalBasalArea * CoefficientPine[6]
                          + bias[1];

            value = Math.Exp(value);

            if (value < 0 || value > 1000)
            {
                throw new HeurekaModelErrorException("Invalid tree age, must be >= 0");
            }

            return value;
        }

        /// <summary>
        /// Reuses the pine coefficients and pine bias, but shifts the stand inputs. Stand age is
        /// lowered by 2, and the dominant-tree mean diameter is recomputed with site index raised
        /// by 3. Example: `bald` 40 and site index 20 give 38 and 23.
        /// </summary>
        protected double ContortaTreeAge(Forest.Tree aTree)
        {
            double tdiam = aTree.Diameter;
            double logTdiam = Math.Log(tdiam);

            double bald = _commonData.bald - 2;
            double logBald;
            double meanDiameterDominantTrees;

            // When reached from GetTreeAge, `bald` is at least 10, so the shifted age is at least
            // 8 and this branch is taken. The else branch falls back to the unshifted cached
            // values.
            if (bald > Double.Epsilon)
            {
                logBald = Math.Log(bald);
                meanDiameterDominantTrees = MeanDiameterDominantTrees.Calculate(bald, _commonData.measuredBasalArea, _commonData.siteIndex + 3);
            }
            else
            {
                logBald = _commonData.logBald;
                meanDiameterDominantTrees = _commonData.Dm;
            }

            double devOverStand = tdiam / meanDiameterDominantTrees;

            double value = CoefficientPine[0]
                          + tdiam * CoefficientPine[1]
                          + logTdiam * CoefficientPine[2]
                          + devOverStand * CoefficientPine[3]
                          + bald * CoefficientPine[4]
                          + logBald * CoefficientPine[5]
                          + _commonData.logTotalBasalArea * CoefficientPine[6]
                          + bias[1];

            value = Math.Exp(value);

            if (value < 0 || value > 1000)
            {
                throw new HeurekaModelErrorException("Invalid tree age, must be >= 0");
            }

            return value;
        }

        /// <summary>
        /// Spruce model; like birch it scales diameter by Mditot, but it uses the log of total
        /// rather than measured basal area.
        /// </summary>
        protected double SpruceTreeAge(Forest.Tree aTree)
        {
            double tdiam = aTree.Diameter;
            double logTdiam = Math.Log(tdiam);
            double devOverStand = tdiam / _commonData.Mditot;

            double value = CoefficientSpruce[0]
                         + tdiam * CoefficientSpruce[1]
                         + logTdiam * CoefficientSpruce[2]
                         + devOverStand * CoefficientSpruce[3]
                         + _commonData.logBald * CoefficientSpruce[4]
                         + _commonData.logTotalBasalArea * CoefficientSpruce[5]
                         + bias[2];

            value = Math.Exp(value);

            if (value < 0 || value > 1000)
            {
                throw new HeurekaModelErrorException("Invalid tree age, must be >= 0");
            }

            return value;
        }

        /// <summary>
        /// Overstorey model that ignores relative diameter and depends on diameter, stand age, site
        /// index and a bright-deciduous indicator.
        /// </summary>
        protected double OverstoreyTreeAge(Forest.Tree aTree)
        {
            double tdiam = aTree.Diameter;
            double logTdiam = Math.Log(tdiam);

            int lb = BrightDeciduousIndicator(aTree);

            double value = CoeffFunction5[0]
                         + tdiam * CoeffFunction5[1]
                         + logTdiam * CoeffFunction5[2]
                         + _commonData.bald * CoeffFunction5[3]
                         + _commonData.siteIndex * CoeffFunction5[4]
                         + lb * CoeffFunction5[5]
                         + bias[5];

            value = Math.Exp(value);

            if (value < 0 || value > 1000)
            {
                throw new HeurekaModelErrorException("Invalid tree age, must be >= 0");
            }

            return value;
        }

        /// <summary>
        /// Used when no stand age is known, so `bald`, logBald and Dm do not appear. Diameter is
        /// scaled by Mditot instead, with a squared term and a site-index-by-squared-diameter term.
        /// </summary>
        protected double TreeAgeWithoutStandAge(ITree aTree)
        {
            double tdiam = aTree.Diameter;
            double logtdiam = Math.Log(tdiam);
            double devix = tdiam / _commonData.Mditot;
            // Example: site index 24 and diameter 20 give 24·400·0.001 = 9.6.
            double devexp = _commonData.siteIndex * Math.Pow(tdiam, 2) * 0.001;

            int lb = BrightDeciduousIndicator(aTree);
            int ob = OakBeechIndicator(aTree);

            int SprfAsp = (aTree.SpeciesGroup == SpeciesGroupCode.Spruce) ? 1 : 0;
            // Pine-or-spruce indicator; spruce trees therefore get both this term and the spruce
            // site-index slope.
            int PineSpr = (aTree.SpeciesGroup == SpeciesGroupCode.Pine || aTree.SpeciesGroup == SpeciesGroupCode.Spruce) ? 1 : 0;

            // Held at zero, so coefficients 14 and 15 contribute nothing in this method.
            const int InitialTreesAfterHarvest = 0;
            const int NewTreesIngrowth = 0;

            double value = CoeffFunction8[0]
                         + logtdiam * CoeffFunction8[1]
                         + devix * CoeffFunction8[2]
                         + Math.Pow(devix, 2) * CoeffFunction8[3]
                         + _commonData.logMeasuredBasalArea * CoeffFunction8[4]
                         + _commonData.siteIndex * CoeffFunction8[5]
                         + _commonData.siteIndex * SprfAsp * CoeffFunction8[6]
                         + devexp * CoeffFunction8[7]
                         + _commonData.rich * CoeffFunction8[8]
                         + _commonData.poor * CoeffFunction8[9]
                         + lb * CoeffFunction8[10]
                         + PineSpr * CoeffFunction8[11]
                         + ob * CoeffFunction8[12]
                         + _commonData.temperatureSum * CoeffFunction8[13]
                         + InitialTreesAfterHarvest * CoeffFunction8[14]
                         + NewTreesIngrowth * CoeffFunction8[15]
                         + _commonData.gotland * CoeffFunction8[16]
                         + _commonData.ditch * CoeffFunction8[17]
                         + _commonData.peat * CoeffFunction8[18]
                         + bias[8];

            value = Math.Exp(value);

            if (value < 0 || value > 1000)
            {
                throw new HeurekaModelErrorException("Invalid tree age, must be >= 0");
            }

            return value;
        }

        #region - Coefficients - 

        /// <summary>
        /// Array lengths match the highest index each model reads; adding a term requires growing
        /// the array and the matching formula together.
        /// </summary>
        static double[] CoefficientPine = new double[7] { -1.69566,
                    -0.00801,
                     0.29819,
                     0.07258,
                    -0.00076986,
                     1.15873,
                     0.03098
        };

        static double[] CoefficientSpruce = new double[6] { -1.38343,
                    -0.01003,
                     0.37897,
                     0.12834,
                     1.02011,
                     0.01748
        };

        static double[] CoefficientBirch = new double[8] { 0.10055,
                    -0.00793,
                     0.52067,
                    -0.08139,
                     0.67013,
                     0.03945,
                    -0.01053,
                    -0.09905
        };

        static double[] CoefficientDeciduous = new double[6] { 0.13800,
                     0.64693,
                    -0.26496,
                     0.50530,
                     0.19386,
                    -0.17874

        };


        static double[] CoeffFunction5 = new double[6] {
                     1.79933,
                    -0.01841,
                     1.14894,
                     0.00634,
                    -0.03460,
                    -0.22537
        };

        /// <summary>
        /// Read by UnevenAgedWithStandAge, indices 0 to 17.
        /// </summary>
        static double[] CoeffFunction6 = new double[18] {
                     0.41811,
                    -0.01803,
                     0.55719,
                     0.17128,
                     0.00367,
                     0.39232,
                     0.04693,
                    -0.01171,
                    -0.00135,
                     0.00028510,
                    -0.06676,
                     0.03127,
                    -0.22284,
                     0.10508,
                     0.83621,
                    -0.44686,
                     0.14490,
                    -0.03794
        };

        /// <summary>
        /// Read by TreeAgeWithoutStandAge, indices 0 to 18.
        /// </summary>
        static double[] CoeffFunction8 = new double[19] {
                     2.25519,
                     1.21082,
                    -1.51153,
                     0.39625,
                     0.19080,
                    -0.02778,
                    -0.00471,
                    -0.00304,
                    -0.20707,
                     0.03196,
                    -0.12756,
                    -0.18216,
                     0.14160,
                    -0.39207,
                     0.16211,
                     0.29504,
                     0.19944,
                    -0.09185,
                     0.14096
        };




        // bias correction
        static double[] bias = new double[] { 0.000, // concerns all!
                                              0.012, // pine
                                              0.018, // spruce
                                              0.038, // birch
                                              0.034, // deciduous 
                                              0.045, // overstorey  
                                              0.042, // even-aged w/stand
                                              0.028, // uveven-aged w/stand
                                              0.062  // no stand
                                        };

        #endregion

        #region - Local helpers - 

        /// <summary>
        /// Returns 1 for the seven listed broadleaf species and 0 for all others. The result is
        /// multiplied into a coefficient by the uneven-aged, deciduous, overstorey and no-stand
        /// models.
        /// </summary>
        private static int BrightDeciduousIndicator(ITree aTree)
        {
            switch (aTree.Species)
            {
                case SpeciesCode.PopulusTremula:
                case SpeciesCode.UlmusGlabra:
                case SpeciesCode.TiliaCordata:
                case SpeciesCode.AcerPlatanoides:
                case SpeciesCode.PrunusAvium:
                case SpeciesCode.AcerPseudoplatanus:
                case SpeciesCode.SalixCaprea:
                return 1;
                default:
                return 0;
            }
        }

        /// <summary>
        /// Returns 1 for beech and for the oak code, and 0 otherwise; it is read only by the
        /// uneven-aged and no-stand models.
        /// </summary>
        private static int OakBeechIndicator(ITree aTree)
        {
            switch (aTree.Species)
            {
                case SpeciesCode.FagusSylvatica:
                case SpeciesCode.Querqus:
                    return 1;
                default:
                    return 0;
            }
        }

        #endregion


        #region - Helper Class - 
        /// <summary>
        /// Snapshot of stand and site inputs taken once per prediction unit. Logarithms and
        /// indicators are precomputed so each tree's age model only adds weighted terms.
        /// </summary>
        protected class CommonData
        {
            /// <summary>
            /// Mean diameter of dominant trees from `bald`, measured basal area and site index; set
            /// to 1e6 when `bald` is zero, which makes diameter ratios based on it close to zero.
            /// </summary>
            public double Dm;
            public double bald;
            public double logBald;
            /// <summary>
            /// DGV mean diameter of the trees after the period; divisor for the birch, spruce and
            /// no-stand models.
            /// </summary>
            public double Mditot;
            public double totalBasalArea;
            public double logTotalBasalArea;
            public double measuredBasalArea;
            public double logMeasuredBasalArea;
            public double temperatureSum;
            public double siteIndex;
            public int poor;
            public int rich;
            public int ditch;
            public int gotland;
            public int peat;

            /// <summary>
            /// Reads the unit's trees, site data and treatment period. The order matters: measured
            /// basal area must be known before Dm, which needs it.
            /// </summary>
            public CommonData(Forest.PredictionUnit aPredictionUnit)
            {
                totalBasalArea = aPredictionUnit.Trees.After.BasalArea;
                logTotalBasalArea = Math.Log(totalBasalArea);
                // Site index is floored at 8, so a recorded value of 5 is used as 8.
                siteIndex = Math.Max(aPredictionUnit.SiteData.SiteIndex, 8);


                // The field-estimated basal area is used only in the first period and only when
                // present and positive; later periods and missing or zero estimates fall back to
                // the modelled total.
                if (aPredictionUnit.TreatmentUnit.CurrentPeriod > 0  
                    || aPredictionUnit.SiteData.FieldEstimatedBasalArea == null
                    || aPredictionUnit.SiteData.FieldEstimatedBasalArea < double.Epsilon)
                {
                    measuredBasalArea = totalBasalArea;
                }
                else
                {
                    measuredBasalArea = aPredictionUnit.SiteData.FieldEstimatedBasalArea.Value;
                }

                logMeasuredBasalArea = Math.Log(measuredBasalArea + 1);

                if (aPredictionUnit.TreatmentUnit.CurrentPeriod == 0)
                {
                    // Examples: an initial age of 6 becomes 10, 200 becomes 170 after the clamp
                    // below, and a missing age gives 0.
                    bald = aPredictionUnit.SiteData.InitialAgeTotal != null ?
                           Math.Max(10, aPredictionUnit.SiteData.InitialAgeTotal.Value) :
                           0;
                }
                else
                {
                    // Later periods take the mean total age of the trees before the period,
                    // excluding overstorey trees, floored at 10.
                    bald = Math.Max(10, aPredictionUnit.Trees.Before.MeanAgeTotalExclOverstorey);
                }

                bald = Math.Min(bald, 170);
                // Guards the logarithm and the dominant-diameter call against a zero age.
                if (bald > Double.Epsilon)
                {
                    logBald = Math.Log(bald);
                    Dm = MeanDiameterDominantTrees.Calculate(bald, measuredBasalArea, siteIndex);
                }
                else
                {
                    logBald = 0;
                    Dm = 1e6;
                }

                Mditot = aPredictionUnit.Trees.After.MeanDiameterDGV;

                // Scales the temperature sum by one thousandth, so 1200 is stored as 1.2; the
                // uneven-aged model also squares this scaled value.
                temperatureSum = 0.001 * aPredictionUnit.After.TemperatureSum;

                // Boolean site properties are stored as 0 or 1 so they can be multiplied directly
                // into coefficients.
                poor = aPredictionUnit.SiteData.IsPoor ? 1 : 0;
                rich = aPredictionUnit.SiteData.IsRich ? 1 : 0;
                gotland = aPredictionUnit.SiteData.Gotland ? 1 : 0;
                ditch = aPredictionUnit.SiteData.Ditch ? 1 : 0;
                peat = aPredictionUnit.SiteData.Peat ? 1 : 0;
            }
        }

        #endregion
    }
}
