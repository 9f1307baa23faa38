/*
 * Implements the Elfving 2009 stand-level basal area growth function and uses it as the target for
 * rescaling individual tree growth. For each layer, CommonData collects stand predictors from the
 * prediction unit's trees and site data: age, species shares, stem number, site index, soil,
 * fertilisation and thinning history. The exponential regression turns these into a basal area
 * growth value. AdjustTreeGrowth then scales trees above the minimum diameter by the ratio of that
 * value to their summed single-tree growth, capped at 2. The model applies only where at least 70%
 * of basal area is in trees over 10 cm.
 */
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System.Linq;
using System;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    public class StandGrowthElfving2009 : StandGrowthBase
    {
        /// <summary>
        /// The growth formula reads indices 0–15, 18, 19, 24 and 25; the remaining entries are
        /// zero.
        /// </summary>
        private static readonly double[] _coeff = new[] {0.366, -0.5842, 8.374, -0.0237, -0.3192, -10.8034, 0.5002, -0.00632, 1.376, 0.0627, -0.0244,
            -0.0498, -0.1807, 0.0109, 0.0542, 0.3065, 0, 0, 0.1396, 0.0567, 0, 0, 0, 0, -0.06, -0.03};

        private double _minDiameter=10;

        public StandGrowthElfving2009()
        {
        }

        public StandGrowthElfving2009(ProductionModelControlTable productionControlTable) : base(productionControlTable)
        {
                // A null table or a null setting falls back to 10 cm.
                _minDiameter=productionControlTable?.StandGrowthElfvingMinDiameter ?? 10;
        }

        public override bool IsApplicable(PredictionUnit pUnit)
        {
            // The 10 cm limit here is fixed and does not follow _minDiameter.
            return ProportionBasalAreaWithTreesLargerThan10cm(pUnit) >= 0.7;
        }


        private double getBasalAreaGrowthFromStandFunction(PredictionUnit pUnit, bool overstoreyLayer)
        {
            var cCommonData = new CommonData(pUnit, ProdModControlTable, overstoreyLayer);
            return GetBasalAreaGrowthFromStandFunction(cCommonData);
        }

        public double GetBasalAreaGrowthFromStandFunction(CommonData commonData)
        {
            // The regression predicts log growth, and Math.Exp turns it into growth. Log of zero
            // surviving basal area gives negative infinity, which the exponential turns into 0. A
            // zero mean age with zero conifer share makes barrdga 0/0, which yields NaN and ends
            // in the exception below.
            double growth = Math.Exp(_coeff[0] + _coeff[1] * commonData.lna + _coeff[2] * commonData.barrdga + _coeff[3] * commonData.tdveg + _coeff[4] * commonData.bjdel2 +
                _coeff[5] * commonData.bjdkyl + _coeff[6] * Math.Log(commonData.basalAreaSurvivedExcludingIngrowth) + _coeff[7] * commonData.basalAreaAllTrees +
                _coeff[8] * commonData.nf +
                _coeff[9] * commonData.veg + _coeff[10] * commonData.peat + _coeff[11] * commonData.moist + _coeff[12] * commonData.wet +
                _coeff[13] * commonData.siteIndex + _coeff[14] * commonData.ditch + _coeff[15] * commonData.fertRis + _coeff[18] * commonData.hu0t10 +
                _coeff[19] * commonData.hu10t30 + _coeff[24] * commonData.talldel + _coeff[25] * commonData.grandel);

            if (double.IsNaN(growth))
            {
                throw new HeurekaModelErrorException("Invalid basal area growth");
            }

            return growth;
        }

        public override void AdjustTreeGrowth(PredictionUnit pUnit)
        {
            bool hasOverstory = pUnit.Trees.TreesOnly.Exists(
                TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree, false);
            // The same minimum diameter limits both the single-tree sum and which trees get
            // scaled.
            var minDiameter = _minDiameter;
            
            foreach (bool overstoryLayer in new[] { true, false })
            {
                if (!overstoryLayer || hasOverstory)
                {
                    var cCommonData = new CommonData(pUnit, ProdModControlTable, overstoryLayer);
                    // Layers with no surviving stems are skipped, so their trees keep their growth
                    // unchanged.
                    if (cCommonData.noStemsSurvivedExcludingIngrowth > double.Epsilon)
                    {
                        // Start retrieving parameters from the function
                        double v = GetBasalAreaGrowthFromSingleTreeFunction(pUnit,
                            overstoryLayer, minDiameter);
                        // For example, a single-tree sum v of 0.4 and a stand value vb of 0.5
                        // scale each tree above the minimum diameter by 1.25 in basal area growth.
                        double vb = GetBasalAreaGrowthFromStandFunction(cCommonData);

                        AdjustTreeGrowth(pUnit, vb, v, overstoryLayer, minDiameter, pUnit.Trees.TreesOnly);
                    }
                }
            }
        }

        public override void AdjustTreeGrowth(PredictionUnit pUnit, Tree t)
        {
            bool overstoryLayer = t.IsTypeOf(
                TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree);
            var cCommonData = new CommonData(pUnit, ProdModControlTable, overstoryLayer);
            // The single-tree variant also leaves growth unchanged when the tree's layer has no
            // surviving stems.
            if (cCommonData.noStemsSurvivedExcludingIngrowth <= double.Epsilon)
            {
                return;
            }
            double v = GetBasalAreaGrowthFromSingleTreeFunction(pUnit, overstoryLayer, _minDiameter);
            double vb = GetBasalAreaGrowthFromStandFunction(cCommonData);
            AdjustTreeGrowth(pUnit, vb, v, overstoryLayer, _minDiameter, new[] { t });
        }

        public override string Name
        {
            get
            {
                return "Elfving 2009";
            }
        }
        /// <summary>
        /// Holds the regression predictors for one layer of a prediction unit. The constructor
        /// fills every field from the unit's current tree list, its After aggregates, site data and
        /// treatment history.
        /// </summary>
        public struct CommonData
        {
			public CommonData(PredictionUnit pUnit, ProductionModelControlTable configuration, bool overstoreyLayer)
            {
                TreeCollection.AggregatedValues aggregateValues = pUnit.Trees.After;

                // Site index gains up to 3 units for the Contorta share of volume, then is
                // multiplied by the configured adjustment factor. For example, 24 with 20%
                // Contorta volume becomes 24.6 before the factor is applied.
                siteIndex = pUnit.After.SiteIndex;
                if (aggregateValues.Volume > double.Epsilon)
                {
                    siteIndex += 3 * pUnit.Trees.After.SpeciesVolume[SpeciesGroupCode.Contorta] / pUnit.Trees.After.Volume;
                }
                siteIndex *= configuration.SiteIndexAdjustmentFactor;

                double barrtot = 0;
                double barrmetot = 0;
                int period = pUnit.TreatmentUnit.CurrentPeriod;

                double baskogoe = 0;
                double noStemsSurvivedExcludingIngrowth = 0;
                basalAreaAllTrees = 0;
                // basalAreaAllTrees sums every tree regardless of layer or diameter. Age,
                // surviving basal area and stem number use only trees of the layer above the
                // configured minimum diameter.
                foreach (Tree t in pUnit.Trees.TreesOnly)
                {
                    double stems = t.StemsResidual;
                    double ba = stems * t.BasalArea;
                    basalAreaAllTrees += ba;
                    double diameter = t.Diameter;
				
                    if (diameter > configuration.StandGrowthElfvingMinDiameter && overstoreyLayer ==
                            t.IsTypeOf(TreeType.Overstorey | TreeType.Retained | TreeType.SeedTree))
                    {
                        barrtot += ba;
                        // Age is weighted by basal area, so larger trees dominate the mean age.
                        barrmetot += ba * t.GetCalculationAgeTotal(period);
                        baskogoe += ba * (1 - t.Mortality);

                        if (diameter >= 4)
                        {
                            noStemsSurvivedExcludingIngrowth += stems * (1 - t.Mortality);
                        }
                    }
                }

                // Per-tree sums become per-hectare values through the expansion factor, and basal
                // areas are also scaled by 0.0001.
                basalAreaAllTrees *= pUnit.TreeExpansionFactor * 0.0001;

                baskogoe *= pUnit.TreeExpansionFactor * 0.0001;
                noStemsSurvivedExcludingIngrowth *= pUnit.TreeExpansionFactor;

                basalAreaSurvivedExcludingIngrowth = baskogoe;
                this.noStemsSurvivedExcludingIngrowth = noStemsSurvivedExcludingIngrowth;
                // With no qualifying basal area the mean age is 0, and lna then uses its floor of
                // 10 years.
                meanAgeTotal = barrtot > double.Epsilon ? barrmetot / barrtot : 0;
                lna = Math.Log(Math.Max(10, meanAgeTotal));
                // Saturating stem term. For example, 320 stems gives 320/400 = 0.8.
                nf = (noStemsSurvivedExcludingIngrowth / (noStemsSurvivedExcludingIngrowth + 80));
                // Species shares come from the unit's After aggregates including overstorey, not
                // from the layer being computed.
                talldel = SpeciesCodeConverter.Pines.Sum(sp => pUnit.Trees.After.SpeciesDistributionInclOverstorey[sp]);
                grandel = pUnit.Trees.After.SpeciesDistributionInclOverstorey[SpeciesGroupCode.Spruce];
                barrdel = talldel + grandel;
                barrdga = barrdel / meanAgeTotal;
                veg = pUnit.After.VegetationIndex;
                tdveg = talldel * veg;
                double bjdel1 = pUnit.Trees.After.SpeciesDistributionInclOverstorey[SpeciesGroupCode.Birch];
                bjdel2 = Math.Pow(bjdel1, 2);
                // Birch share damped by temperature sum. For example, a share of 0.3 at 400 gives
                // 0.3·e^−1 ≈ 0.11.
                bjdkyl = bjdel1 * Math.Exp(-0.01 * (pUnit.After.TemperatureSum - 300));
                // Only in period 0 can a field-estimated basal area stand in for the surroundings;
                // otherwise the ratio is 1 and lngrel is 0.
                bslAreaSurroundingStand = period == 0
                    ? pUnit.SiteData.FieldEstimatedBasalArea ?? basalAreaAllTrees
                    : basalAreaAllTrees;
                lngrel = Math.Log(basalAreaAllTrees / bslAreaSurroundingStand);
                moist = pUnit.SiteData.SoilMoistCode == SoilMoistureType.Moist ? 1 : 0;
                wet = pUnit.SiteData.SoilMoistCode == SoilMoistureType.Wet ? 1 : 0;
                peat = pUnit.SiteData.Peat ? 1 : 0;
                ditch = pUnit.SiteData.Ditch ? 1 : 0;
                split = pUnit.SiteData.Split ? 1 : 0;
                edge = pUnit.SiteData.IsCloseToOpenArea() ? 1 : 0;
                fertRis = 0;

                // fertRis is 1 only when a fertilisation is recorded and the number of years since
                // the last one is known and below 10.
                int fertilisazationIndex = pUnit.PreviousTreatments.Find(TreatmentType.Fertilization, true);

                if (fertilisazationIndex > -1)
                {
                    double? nYearSinceLastFertilisation = pUnit.PreviousTreatments.GetYearsSinceLastTreatment(TreatmentType.Fertilization);
                    
                    double treshold = 10;

                    if (nYearSinceLastFertilisation < treshold && nYearSinceLastFertilisation != null)
                    {
                        fertRis = 1;
                    }
                }
                
                // When the thinning effect option is on and any thinning or selection is recorded,
                // both thinning dummies are forced to 0. Otherwise they flag treatments within
                // 0–10 and 11–30 years.
                if (configuration.IncludeThinningEffect && pUnit.PreviousTreatments.Find(TreatmentType.Thinning | TreatmentType.Selection) > -1)
                {
                    
                        hu0t10 = 0;
                        hu10t30 = 0;
                }
                else
                {
                    hu0t10 = pUnit.CheckTreatment(0, 10, TreatmentType.Thinning | TreatmentType.Selection) ? 1 : 0;

                    hu10t30 = pUnit.CheckTreatment(11, 30, TreatmentType.Thinning | TreatmentType.Selection) ? 1 : 0;
                }

                // These dummies are set from the calendar year of the treatment unit's date.
                invent1983 = pUnit.TreatmentUnit.Date.Year == 1983 ? 1 : 0;
                invent1984 = pUnit.TreatmentUnit.Date.Year == 1984 ? 1 : 0;
                invent1986 = pUnit.TreatmentUnit.Date.Year == 1986 ? 1 : 0;
            }

            public double barrdel;
            public double barrdga;
            public double basalAreaAllTrees;
            public double basalAreaSurvivedExcludingIngrowth;
            public double bjdel2;
            public double bjdkyl;
            public double bslAreaSurroundingStand;
            public int ditch;
            public int edge;
            public int fertRis;
            public double grandel;
            public int hu0t10;
            public int hu10t30;
            public int invent1983;
            public int invent1984;
            public int invent1986;
            public double lna;
            public double lngrel;
            public double meanAgeTotal;
            public int moist;
            public double nf;
            public double noStemsSurvivedExcludingIngrowth;
            public int peat;
            public double siteIndex;
            public int split;
            public double talldel;
            public double tdveg;
            public double veg;
            public int wet;
        }
    }
}
