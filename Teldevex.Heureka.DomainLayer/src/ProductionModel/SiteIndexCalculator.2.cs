/*
 * Estimates a site index for pine or spruce from a plot's soil, water, vegetation, ground layer,
 * position and climate, and returns the value for the species set as the site index species. Each
 * public overload copies its inputs into protected fields, filling gaps with defaults, and then
 * calls CalculateSiteIndex. CalculateSiteIndex first runs adjustPlotData, which rewrites some of
 * those fields and sets reduction factors. It then picks a soil branch (dry, fresh, moist or peat)
 * that builds a variable vector and scores it against one row of the coefficient table, giving a
 * log-scale value. That value is exponentiated, scaled by the reduction, climate and Gotland
 * factors, and divided by 10. Every intermediate value lives in instance fields, so calls on one
 * instance overwrite each other's state.
 */
using System;

using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// Holds the inputs and intermediate terms of one calculation as fields, so an instance carries
    /// state from the last call until the next overload overwrites it.
    /// </summary>
    public class SiteIndexCalculator
    {
        /// <summary>
        /// Multipliers applied after exponentiation, reset to 1 on each call by adjustPlotData; for
        /// example a shallow lichen site gets 0.9 × 0.8 = 0.72 for spruce.
        /// </summary>
        private double _reductionCoeffPine;
        private double _reductionCoeffSpruce;
        /// <summary>
        /// Log-scale results of getSI for spruce (_gfunk) and pine (_tfunk); each call sets only
        /// the one for the requested species, and only that one reaches the returned value.
        /// </summary>
        private double _gfunk;
        private double _tfunk;
        private double _altitudeWaterRare;
        private double _altitudeWaterLonger;
        /// <summary>
        /// Latitude relative to 60, split into a northern part (_lat60n) and a southern part
        /// (_lat60s) that are each twice the positive or negative excess and zero on the other
        /// side.
        /// </summary>
        private double _lat60;
        private double _lat60n;
        private double _lat60s;
        private double _waterRare;
        private double _waterShorter;
        private double _waterLonger;
        private double _altitude2;
        /// <summary>
        /// Index into the texture table and the table value it selects; adjustPlotData may replace
        /// both for shallow or coarse soils.
        /// </summary>
        private int _texture;
        private double _textureIndex;
        private double _dmakt;
        /// <summary>
        /// Flags set by the non-peat soil branches that choose how the climate deviation changes
        /// the pine index; both above zero at once raises an error.
        /// </summary>
        private double G1;
        private double G2;

        /// <summary>
        /// Inputs copied in by the overloads; adjustPlotData may change SoilMoistureType,
        /// GroundLayerType, SoilDepth, LaterW, Direction and VegetationTypeNonPeat before the
        /// branches read them.
        /// </summary>
        protected SoilMoistureType SoilMoistureType;
        protected GroundLayerType GroundLayerType;
        protected SpeciesGroupCode SiteIndexSpecies;
        protected TextureType? TextureFromDb;
        protected ClimateCode ClimateCode;
        protected RegionCode2009 Region;
        protected VegetationType VegetationTypeCode;
        protected VegetationType VegetationTypeNonPeat;
        protected double Latitude;
        protected double Altitude;
        protected SoilDepth SoilDepth;
        protected SoilWaterCode LaterW;
        protected bool Peat;
        protected bool Ditch;
        protected int SumpMoss;
        protected bool Gotland;
        protected SlopeType Slope;
        protected SlopeDirection Direction;
        protected int? DistanceToCoast;

        public SiteIndexCalculator()
        {
        }

        /// <summary>
        /// Uses the stand object's slope as the fallback when the site data has no slope of its
        /// own.
        /// </summary>
        public double GetSiteIndex(PredictionUnit predictionUnit)
        {
            return GetSiteIndex(predictionUnit.SiteData, predictionUnit.TreatmentUnit.StandObjectData.Slope);
        }

        /// <summary>
        /// Missing values fall back to deep soil, medium sand texture, seldom groundwater, slopes
        /// up to ten and direction Other. Site slope takes precedence over the stand slope, and the
        /// stand slope over the default.
        /// </summary>
        public double GetSiteIndex(SiteData siteData, SlopeType? standObjectSlopeType)
        {
            Altitude = siteData.Altitude;
            Latitude = siteData.Latitude;
            Region = CountyCodeExtensions.ToRegionCode2009(siteData.County);
            ClimateCode = siteData.Climate;
            Gotland = siteData.Gotland;
            Ditch = siteData.Ditch;
            SoilDepth = siteData.SoilDepth.GetValueOrDefault(SoilDepth.Deep);
            TextureFromDb = siteData.Texture.GetValueOrDefault(TextureType.SandMedium);
            SoilMoistureType = siteData.SoilMoistCode;
            LaterW = siteData.GroundWater.GetValueOrDefault(SoilWaterCode.Seldom);
            Slope = siteData.Slope.HasValue
                ? siteData.Slope.Value
                : standObjectSlopeType.GetValueOrDefault(SlopeType.UpToTen);
            Direction = siteData.SlopeDirection.GetValueOrDefault(SlopeDirection.Other);
            Peat = siteData.Peat;
            VegetationTypeCode = siteData.VegetationTypeCode;
            // The lichen adjustment is applied to the ground layer before adjustPlotData runs its
            // own ground-layer rules.
            GroundLayerType = SiteData.AdjustBottomLayerForLichenType(VegetationTypeCode, siteData.GroundLayer);
            VegetationTypeNonPeat = VegetationTypeCode;
            SiteIndexSpecies = siteData.SiteIndexSpecies;
            DistanceToCoast = siteData.DistanceToCoast;
            return CalculateSiteIndex();
        }

        /// <summary>
        /// Null database columns fall back to fixed codes; altitude defaults to 1 and latitude to
        /// 60, which makes _lat60 zero so every latitude term drops out of the sum.
        /// </summary>
        public double GetSiteIndex(dsForest.ReferenceUnitRow referenceUnitRow, CountyCode countyCode)
        {
            Altitude = referenceUnitRow.IsAltitudeNull() ? 1d : referenceUnitRow.Altitude;
            Latitude = referenceUnitRow.IsLatitudeNull() ? 60d : referenceUnitRow.Latitude;
            Region = CountyCodeExtensions.ToRegionCode2009(countyCode);
            ClimateCode = (ClimateCode)(referenceUnitRow.IsClimateCodeNull() ? 0 : referenceUnitRow.ClimateCode);
            // Gotland is derived from the county code rather than read from the row.
            Gotland = countyCode == CountyCode.I;
            Ditch = referenceUnitRow.Ditch;
            SoilDepth = (SoilDepth)(referenceUnitRow.IsSoilDepthCodeNull() ? 1 : referenceUnitRow.SoilDepthCode);
            TextureFromDb = (TextureType)(referenceUnitRow.IsTextureCodeNull() ? 4 : referenceUnitRow.TextureCode);
            SoilMoistureType = (SoilMoistureType)(referenceUnitRow.IsSoilMoistCodeNull() ? 2 : referenceUnitRow.SoilMoistCode);
            LaterW = (SoilWaterCode)(referenceUnitRow.IsGroundWaterCodeNull() ? 1 : referenceUnitRow.GroundWaterCode);
            Slope = (SlopeType)(referenceUnitRow.IsSlopeTypeCodeNull() ? 1 : referenceUnitRow.SlopeTypeCode);
            Direction = (SlopeDirection)(referenceUnitRow.IsSlopeDirectionCodeNull() ? 0 : referenceUnitRow.SlopeDirectionCode);
            Peat = referenceUnitRow.Peat;
            VegetationTypeCode = (VegetationType)(referenceUnitRow.IsVegetationTypeCodeNull() ? 13 : referenceUnitRow.VegetationTypeCode);
            GroundLayerType = (GroundLayerType)(referenceUnitRow.IsGroundLayerCodeNull() ? 6 : referenceUnitRow.GroundLayerCode);
            GroundLayerType = SiteData.AdjustBottomLayerForLichenType(VegetationTypeCode, GroundLayerType);
            VegetationTypeNonPeat = VegetationTypeCode;
            SiteIndexSpecies = (SpeciesGroupCode)(referenceUnitRow.IsDominantSpeciesCodeNull() ? 0 : referenceUnitRow.DominantSpeciesCode);
            DistanceToCoast = referenceUnitRow.IsDistanceToCoastNull() ? (int?)null : referenceUnitRow.DistanceToCoast;
            return CalculateSiteIndex();
        }

        /// <summary>
        /// Same defaults as the reference-unit overload, but the column names differ and the
        /// coastal distance comes from a yes/no flag.
        /// </summary>
        public double GetSiteIndex(dsForest.StandObjectRow standObjectRow, CountyCode countyCode)
        {
            Altitude = standObjectRow.IsAltitudeNull() ? 1d : standObjectRow.Altitude;
            Latitude = standObjectRow.IsLatitudeNull() ? 60d : standObjectRow.Latitude;
            Region = CountyCodeExtensions.ToRegionCode2009(countyCode);
            ClimateCode = (ClimateCode)(standObjectRow.IsClimateCodeNull() ? 0 : standObjectRow.ClimateCode);
            Gotland = countyCode == CountyCode.I;
            Ditch = standObjectRow.Ditch;
            SoilDepth = (SoilDepth)(standObjectRow.IsSoilDepthCodeNull() ? 1 : standObjectRow.SoilDepthCode);
            TextureFromDb = (TextureType)(standObjectRow.IsTextureCodeNull() ? 4 : standObjectRow.TextureCode);
            SoilMoistureType = (SoilMoistureType)(standObjectRow.IsSoilMoistCodeNull() ? 2 : standObjectRow.SoilMoistCode);
            LaterW = (SoilWaterCode)(standObjectRow.IsSoilWaterCodeNull() ? 1 : standObjectRow.SoilWaterCode);
            Slope = (SlopeType)(standObjectRow.IsSlopeNull() ? 1 : standObjectRow.Slope);
            Direction = (SlopeDirection)(standObjectRow.IsSlopeDirectionCodeNull() ? 0 : standObjectRow.SlopeDirectionCode);
            Peat = standObjectRow.Peat;
            VegetationTypeCode = (VegetationType)(standObjectRow.IsVegetationTypeCodeNull() ? 13 : standObjectRow.VegetationTypeCode);
            GroundLayerType = (GroundLayerType)(standObjectRow.IsGroundLayerCodeNull() ? 6 : standObjectRow.GroundLayerCode);
            GroundLayerType = SiteData.AdjustBottomLayerForLichenType(VegetationTypeCode, GroundLayerType);
            VegetationTypeNonPeat = VegetationTypeCode;
            SiteIndexSpecies = (SpeciesGroupCode)(standObjectRow.IsSiteIndexSpeciesNull() ? 0 : standObjectRow.SiteIndexSpecies);
            // Only a coastal flag is stored here, so it is mapped to a distance below or above the
            // 50 threshold used for peat pine. When the flag is null, DistanceToCoast is left
            // without a value.
            DistanceToCoast = null;
            if (!standObjectRow.IsCloseToCoastNull())
            {
                DistanceToCoast = standObjectRow.CloseToCoast ? 1 : 100;
            }
            return CalculateSiteIndex();
        }

        /// <summary>
        /// DistanceToCoast is not an input here, so it is cleared. The ground layer is also used
        /// without the lichen adjustment that the other
        /// overloads apply.
        /// </summary>
        public double GetSiteIndex(double altitude, double latitude, RegionCode2009 region, ClimateCode climate, CountyCode county, bool ditch, SoilDepth soilDepth, TextureType texture, SoilMoistureType soilMoist, SoilWaterCode laterW, SlopeType slope, SlopeDirection direction, bool peat, GroundLayerType bottomlayer, VegetationType vegType, SpeciesGroupCode siteIndexSpecies)
        {
            Altitude = altitude;
            Latitude = latitude;
            Region = region;
            ClimateCode = climate;
            Gotland = county == CountyCode.I;
            Ditch = ditch;
            SoilDepth = soilDepth;
            TextureFromDb = texture;
            SoilMoistureType = soilMoist;
            LaterW = laterW;
            Slope = slope;
            Direction = direction;
            Peat = peat;
            VegetationTypeCode = vegType;
            // No lichen adjustment is applied to the ground layer here, unlike in the data-row
            // overloads.
            GroundLayerType = bottomlayer;
            VegetationTypeNonPeat = VegetationTypeCode;
            SiteIndexSpecies = siteIndexSpecies;
            DistanceToCoast = null;
            return CalculateSiteIndex();
        }

        /// <summary>
        /// Rewrites the plot inputs into the form the soil branches expect; later rules depend on
        /// earlier ones, so reordering the steps changes results.
        /// </summary>
        private void adjustPlotData()
        {
            _reductionCoeffPine = 1d;
            _reductionCoeffSpruce = 1d;
            // Texture scores indexed by texture code; code 1 maps to 50 and code 2 to 35.
            int[] textureIndexes = new int[] { 22, 50, 35, 27, 22, 18, 14, 12, 10, 20 };
            // Codes outside 0 to 9, or a missing texture, fall back to index 9 on peat and index 0
            // otherwise.
            _texture = TextureFromDb.HasValue && (int)TextureFromDb.Value >= 0 && (int)TextureFromDb.Value < textureIndexes.Length
                ? (int)TextureFromDb.Value
                : Peat ? 9 : 0;
            _textureIndex = textureIndexes[_texture];

            // On slopes up to ten the direction is ignored, so the north-east slope term in the
            // fresh lichen branch can only apply on steeper slopes.
            if (Slope == SlopeType.UpToTen)
            {
                Direction = SlopeDirection.Other;
            }

            // Peat plots use VegetationTypeUnknown for the non-peat branches; getSIPeat reads
            // VegetationTypeCode directly.
            VegetationTypeNonPeat = Peat ? VegetationType.Unknown : VegetationTypeCode;

            // A dry class with bog moss, lichen-rich bog moss or swamp moss is treated as mesic.
            if (SoilMoistureType == SoilMoistureType.Dry)
            {
                if (GroundLayerType == GroundLayerType.BogMoss || GroundLayerType == GroundLayerType.LichenRichBogMoss || GroundLayerType == GroundLayerType.SwampMoss)
                {
                    SoilMoistureType = SoilMoistureType.Mesic;
                }
            }

            // Dry spruce plots become mesic here, but the shallow-soil rule below can set them
            // back to dry.
            if (SoilMoistureType == SoilMoistureType.Dry && SiteIndexSpecies == SpeciesGroupCode.Spruce)
            {
                SoilMoistureType = SoilMoistureType.Mesic;
            }

            // Lichen on mesic-moist or moist soil is recast as swamp moss with horsetail
            // vegetation, which also sets SumpMoss below.
            if (SoilMoistureType == SoilMoistureType.MesicMoist || SoilMoistureType == SoilMoistureType.Moist)
            {
                if (GroundLayerType == GroundLayerType.Lichen)
                {
                    GroundLayerType = GroundLayerType.SwampMoss;
                    VegetationTypeNonPeat = VegetationType.Horsetail;
                }
            }

            // Shallow soils (depth code 3 or more) and texture index 1 become dry, rather shallow
            // and scaled by 0.9 unless groundwater stands for longer periods. This runs before the
            // wet rule, so such a plot never takes the wet path.
            if ((int)SoilDepth >= 3 || _texture == 1)
            {
                if (LaterW != SoilWaterCode.LongerPeriods)
                {
                    SoilMoistureType = SoilMoistureType.Dry;
                    SoilDepth = SoilDepth.RatherShallow;
                    _reductionCoeffPine = 0.9;
                    _reductionCoeffSpruce = 0.9;
                }
                else
                {
                    // With long-lasting groundwater, texture index 1 is replaced by index 2, so
                    // the texture score drops from 50 to 35.
                    _texture = 2;
                    _textureIndex = textureIndexes[_texture];
                }
            }

            // Spruce is reduced by a further 0.8 on any lichen ground layer, on top of the
            // shallow-soil factor.
            if (GroundLayerType == GroundLayerType.Lichen || GroundLayerType == GroundLayerType.LichenRich || GroundLayerType == GroundLayerType.LichenRichBogMoss)
            {
                _reductionCoeffSpruce *= 0.8;
            }

            // Wet soil is scored as moist. Seldom groundwater also multiplies both species by 0.7,
            // and both seldom and long-period water are then treated as long-period water with
            // swamp moss. Shorter-period water only changes the moisture class.
            if (SoilMoistureType == SoilMoistureType.Wet)
            {
                SoilMoistureType = SoilMoistureType.Moist;
                if (LaterW == SoilWaterCode.Seldom || LaterW == SoilWaterCode.LongerPeriods)
                {
                    if (LaterW == SoilWaterCode.Seldom)
                    {
                        _reductionCoeffPine *= 0.7;
                        _reductionCoeffSpruce *= 0.7;
                    }
                    LaterW = SoilWaterCode.LongerPeriods;
                    GroundLayerType = GroundLayerType.SwampMoss;
                }
            }

            // SumpMoss is 1 for lichen-rich, lichen-rich bog moss, bog moss and swamp moss ground
            // layers, read after all the ground-layer rewrites above.
            SumpMoss = GroundLayerType == GroundLayerType.LichenRich
                || GroundLayerType == GroundLayerType.LichenRichBogMoss
                || GroundLayerType == GroundLayerType.BogMoss
                || GroundLayerType == GroundLayerType.SwampMoss ? 1 : 0;
        }

        /// <summary>
        /// adjustPlotData must run first because it settles the moisture class, soil depth and
        /// groundwater that choose the branch and build the water flags.
        /// </summary>
        protected double CalculateSiteIndex()
        {
            adjustPlotData();
            // Water flags and G1/G2 are reset each call; _tfunk and _gfunk are not, but the value
            // returned comes from the one set in this call.
            _waterRare = 0d;
            _waterShorter = 0d;
            _waterLonger = 0d;
            G1 = 0d;
            G2 = 0d;
            // Example: latitude 63 gives _lat60 = 3, _lat60n = 6, _lat60s = 0; latitude 57 gives
            // _lat60 = -3, _lat60n = 0, _lat60s = -6.
            _lat60 = Latitude - 60d;
            _lat60n = _lat60 + Math.Abs(_lat60);
            _lat60s = _lat60 - Math.Abs(_lat60);

            // ShorterPeriods sets both the rare and the shorter flag, while Seldom sets only the
            // rare flag.
            if (LaterW == SoilWaterCode.Seldom || LaterW == SoilWaterCode.ShorterPeriods)
            {
                _waterRare = 1d;
            }
            if (LaterW == SoilWaterCode.ShorterPeriods)
            {
                _waterShorter = 1d;
            }
            if (LaterW == SoilWaterCode.LongerPeriods)
            {
                _waterLonger = 1d;
            }

            // Altitude squared scaled down, for example 300 gives 90000 / 10000 = 9; the water
            // variants keep it only under the matching groundwater flag.
            _altitude2 = Math.Pow(Altitude, 2d) / 10000d;
            _altitudeWaterRare = _waterRare * _altitude2;
            _altitudeWaterLonger = _waterLonger * _altitude2;

            if (!Peat)
            {
                // _dmakt is 1 only for deep soil. Moisture classes other than dry and mesic,
                // including wet after its rewrite to moist, go to the moist branch.
                _dmakt = SoilDepth == SoilDepth.Deep ? 1 : 0;
                if (SoilMoistureType == SoilMoistureType.Dry)
                {
                    getSIDrySoil();
                }
                else if (SoilMoistureType == SoilMoistureType.Mesic)
                {
                    getSIFreshSoil();
                }
                else
                {
                    getSIMoistSoil();
                }
            }
            else
            {
                getSIPeat();
            }

            // The branches return log-scale values, so exponentiating gives the index before the
            // reduction factors.
            double pineSiteIndex = Math.Exp(_tfunk) * _reductionCoeffPine;
            double spruceSiteIndex = Math.Exp(_gfunk) * _reductionCoeffSpruce;

            if (!Peat)
            {
                // Climate deviation grows 130 per degree of latitude plus altitude, for example
                // altitude 200 and latitude 67 give 200 + 8710 - 8900 = 10. It applies only to
                // pine and only off peat.
                double climateDeviation = Altitude + Latitude * 130d - 8900d;
                // G1 and G2 come from the soil branch, and a branch that flags both is treated as
                // a model error.
                if (G1 > 0d && G2 > 0d)
                {
                    throw new HeurekaModelErrorException("Both G1 and G2 can not be larger than zero");
                }
                // With G1 set, only negative deviations raise pine, floored at -60, so the largest
                // factor is 1 + 60 / 1200 = 1.05.
                if (G1 > 0d)
                {
                    climateDeviation = Math.Max(climateDeviation, -60d);
                    if (climateDeviation < 0d)
                    {
                        pineSiteIndex *= 1d - climateDeviation / 1200d;
                    }
                }
                else if (G2 > 0d)
                {
                    climateDeviation = Math.Min(climateDeviation, 60d);
                }
                else if (climateDeviation >= 0d)
                {
                    // Without either flag, a non-negative deviation lowers pine; deviation 10
                    // gives 1 - 10 / 600, about 0.983, and 240 gives 0.6.
                    pineSiteIndex *= 1d - climateDeviation / 600d;
                }
            }

            // Gotland plots lose a fifth of both indices after the climate step.
            if (Gotland)
            {
                pineSiteIndex *= 0.8;
                spruceSiteIndex *= 0.8;
            }

            // Any species other than pine receives the spruce index.
            if (SiteIndexSpecies == SpeciesGroupCode.Pine)
            {
                return pineSiteIndex / 10d;
            }
            return spruceSiteIndex / 10d;
        }

        /// <summary>
        /// Scores peat plots from the raw vegetation code. Pine uses coefficient row 8 with eight
        /// variables and spruce uses row 9 with eleven.
        /// </summary>
        private void getSIPeat()
        {
            // Ground layer codes 2 to 5 count as moss; the herb flag covers vegetation codes up to
            // 6.
            double mossGroundLayer = (int)GroundLayerType < 2 || (int)GroundLayerType > 5 ? 0 : 1;
            double herb = (int)VegetationTypeCode <= 6 ? 1 : 0;
            double bilberry = VegetationTypeCode == VegetationType.Bilberry ? 1 : 0;
            double grassOrLingonberry = VegetationTypeCode == VegetationType.NoVegetation
                || VegetationTypeCode == VegetationType.GrassBroad
                || VegetationTypeCode == VegetationType.GrassThin
                || VegetationTypeCode == VegetationType.Lingonberry ? 1 : 0;
            double herbWithoutShrubs = VegetationTypeCode == VegetationType.HerbHigh
                || VegetationTypeCode == VegetationType.HerbLow
                || VegetationTypeCode == VegetationType.NoVegetation ? 1 : 0;
            double dwarfShrubs = VegetationTypeCode == VegetationType.HerbHighBilberry
                || VegetationTypeCode == VegetationType.HerbHighCowberry
                || VegetationTypeCode == VegetationType.HerbLowBilberry
                || VegetationTypeCode == VegetationType.HerbLowCowberry
                || VegetationTypeCode == VegetationType.Bilberry
                || VegetationTypeCode == VegetationType.Lingonberry ? 1 : 0;
            double sedgeOrPoorShrubs = VegetationTypeCode == VegetationType.SedgeHigh
                || VegetationTypeCode == VegetationType.SedgeLow
                || VegetationTypeCode == VegetationType.Horsetail
                || VegetationTypeCode == VegetationType.Crowberry
                || VegetationTypeCode == VegetationType.Shrub ? 1 : 0;
            double ditched = Ditch ? 1 : 0;

            if (SiteIndexSpecies == SpeciesGroupCode.Pine)
            {
                int altitudeFactor = 1;
                // North of 60 with a known coastal distance under 50, the altitude term is
                // dropped; a close-to-coast flag mapped to 1 therefore removes it, while 100 keeps
                // it.
                if (_lat60 > 0d && DistanceToCoast.HasValue)
                {
                    altitudeFactor = DistanceToCoast.Value < 50 ? 0 : 1;
                }
                double[] pineVariables = new double[] { _lat60, _altitude2 * altitudeFactor, _waterLonger, ditched, mossGroundLayer, herb, bilberry, grassOrLingonberry };
                _tfunk = getSI(_coefficients[8], pineVariables);
                return;
            }

            // Spruce on peat splits latitude into north and south parts and uses all three
            // groundwater flags, unlike pine.
            double[] spruceVariables = new double[] { _lat60n, _lat60s, _altitudeWaterRare, _altitudeWaterLonger, _waterShorter, _waterLonger, ditched, mossGroundLayer, herbWithoutShrubs, dwarfShrubs, sedgeOrPoorShrubs };
            _gfunk = getSI(_coefficients[9], spruceVariables);
        }

        /// <summary>
        /// Scores mesic soils with vegetation codes above 9 and with codes up to 9 separately, each
        /// with its own pine and spruce rows, and sets G1 or G2 for the pine paths.
        /// </summary>
        private void getSIFreshSoil()
        {
            // Vegetation codes above 9: spruce uses row 6, pine on ground layers above 3 uses row
            // 2, and the remaining pine cases use the lichen row 3.
            if ((int)VegetationTypeNonPeat > 9)
            {
                int bilberry = VegetationTypeNonPeat == VegetationType.Bilberry ? 1 : 0;
                if (SiteIndexSpecies != SpeciesGroupCode.Pine)
                {
                    double[] spruceVariables = new double[] { _lat60n, _lat60s, _altitudeWaterRare, _altitudeWaterLonger, _waterShorter, _waterLonger, bilberry, SumpMoss };
                    _gfunk = getSI(_coefficients[6], spruceVariables);
                    return;
                }

                // Here bilberry or lingonberry set G1 and crowberry or shrub set G2; these are
                // distinct vegetation types, so at most one flag is set.
                if ((int)GroundLayerType > 3)
                {
                    int lingonberry = VegetationTypeNonPeat == VegetationType.Lingonberry ? 1 : 0;
                    int shrub = VegetationTypeNonPeat == VegetationType.Shrub ? 1 : 0;
                    G1 = bilberry + lingonberry;
                    G2 = VegetationTypeNonPeat == VegetationType.Crowberry ? 1 : 0;
                    G2 += shrub;
                    double textureSquared = Math.Pow(_textureIndex, 2d) / 100d;
                    double[] pineVariables = new double[] { _lat60n, _lat60s, _altitude2, _waterLonger, _dmakt, textureSquared, bilberry, lingonberry, shrub };
                    _tfunk = getSI(_coefficients[2], pineVariables);
                    return;
                }

                // This pine case always sets G2, so the climate deviation never lowers the index.
                double lichen = GroundLayerType == GroundLayerType.Lichen ? 1 : 0;
                G2 = 1d;
                double flatSeldomWater = 0d;
                double highNorthEastSlope = 0d;
                // The flat flag needs slopes up to ten with seldom groundwater; the slope flag
                // needs a steeper slope, altitude of at least 350 and a north-east direction.
                if (Slope == SlopeType.UpToTen)
                {
                    if (LaterW == SoilWaterCode.Seldom)
                    {
                        flatSeldomWater = 1d;
                    }
                }
                else if (Altitude >= 350d && Direction == SlopeDirection.NorthEast)
                {
                    highNorthEastSlope = 1d;
                }
                double[] lichenVariables = new double[] { _lat60n, _altitudeWaterRare, _altitudeWaterLonger, _dmakt, flatSeldomWater, highNorthEastSlope, lichen };
                _tfunk = getSI(_coefficients[3], lichenVariables);
                return;
            }

            // The M2 climate term counts only in regions 4 and 5.
            double climateM2 = ClimateCode == ClimateCode.M2 && (Region == RegionCode2009.Reg4 || Region == RegionCode2009.Reg5) ? 1 : 0;

            if (SiteIndexSpecies != SpeciesGroupCode.Pine)
            {
                double herbHigh = VegetationTypeNonPeat == VegetationType.HerbHigh ? 1 : 0;
                double notHerbOrGrass = VegetationTypeNonPeat == VegetationType.HerbHigh
                    || VegetationTypeNonPeat == VegetationType.HerbLow
                    || VegetationTypeNonPeat == VegetationType.GrassBroad
                    || VegetationTypeNonPeat == VegetationType.GrassThin ? 0 : 1;
                double grass = VegetationTypeNonPeat == VegetationType.GrassBroad
                    || VegetationTypeNonPeat == VegetationType.GrassThin ? 1 : 0;
                double[] spruceVariables = new double[] { _lat60n, _lat60s, _altitude2, _waterShorter, _waterLonger, climateM2, notHerbOrGrass, grass, herbHigh, SumpMoss };
                _gfunk = getSI(_coefficients[5], spruceVariables);
                return;
            }

            // HerbHighCowberry, HerbLowCowberry and NoVegetation leave both herb flags at 0.
            // HerbHigh and HerbHighBilberry set herbHighType, and every other type sets otherHerb.
            double otherHerb = 0d;
            double herbHighType = 0d;
            if (VegetationTypeNonPeat != VegetationType.HerbHighCowberry && VegetationTypeNonPeat != VegetationType.HerbLowCowberry && VegetationTypeNonPeat != VegetationType.NoVegetation)
            {
                if (VegetationTypeNonPeat == VegetationType.HerbHigh || VegetationTypeNonPeat == VegetationType.HerbHighBilberry)
                {
                    herbHighType = 1d;
                }
                otherHerb = 1d - herbHighType;
            }
            double[] herbVariables = new double[] { _lat60n, _altitude2, _dmakt, climateM2, otherHerb, herbHighType };
            _tfunk = getSI(_coefficients[1], herbVariables);
            // G1 is set only for vegetation codes 1 to 9, so code 0 and Unknown leave the climate
            // step on its default path.
            if ((int)VegetationTypeNonPeat >= 1 && (int)VegetationTypeNonPeat <= 9)
            {
                G1 = 1d;
            }
        }

        /// <summary>
        /// Scores dry soils with coefficient row 0 for both pine and spruce, writing to the
        /// function of the requested species.
        /// </summary>
        private void getSIDrySoil()
        {
            double climateK3 = ClimateCode == ClimateCode.K3 ? 1 : 0;
            double lichenRich = GroundLayerType == GroundLayerType.LichenRich || GroundLayerType == GroundLayerType.LichenRichBogMoss ? 1 : 0;
            double lichen = GroundLayerType == GroundLayerType.Lichen ? 1 : 0;
            double poorVegetation = 0d;
            double richVegetation = 0d;
            // LichenRich and Lichen are separate ground layers, so G2 starts at 0 or 1.
            G2 = lichenRich + lichen;
            if (G2 == 0d)
            {
                poorVegetation = VegetationTypeNonPeat == VegetationType.NoVegetation
                    || VegetationTypeNonPeat == VegetationType.GrassThin
                    || VegetationTypeNonPeat == VegetationType.Bilberry ? 1 : 0;
                // Without lichen, codes up to 9 that are not poor count as rich; poor types set G1
                // through the sum even when their code is above 9.
                if ((int)VegetationTypeNonPeat <= 9)
                {
                    richVegetation = 1d - poorVegetation;
                }
                G1 = richVegetation + poorVegetation;
                // Vegetation codes of 14 or more also set G2.
                if ((int)VegetationTypeNonPeat >= 14)
                {
                    G2 = 1d;
                }
            }
            double texture = _textureIndex / 10d;
            double[] variables = new double[] { _lat60n, _altitude2, _dmakt, texture, climateK3, lichen, lichenRich, richVegetation, poorVegetation };
            // The texture term is the table value divided by 10, for example 35 gives 3.5.
            if (SiteIndexSpecies == SpeciesGroupCode.Pine)
            {
                _tfunk = getSI(_coefficients[0], variables);
                return;
            }
            _gfunk = getSI(_coefficients[0], variables);
        }

        /// <summary>
        /// Builds indicator flags for moist soils; pine uses coefficient row 4 with nine variables
        /// and spruce row 7 with thirteen.
        /// </summary>
        private void getSIMoistSoil()
        {
            double herb = (int)VegetationTypeNonPeat <= 6 ? 1 : 0;
            double sedge = VegetationTypeNonPeat == VegetationType.SedgeHigh
                || VegetationTypeNonPeat == VegetationType.SedgeLow
                || VegetationTypeNonPeat == VegetationType.Horsetail ? 1 : 0;
            double sedgeOrPoorShrubs = VegetationTypeNonPeat == VegetationType.SedgeHigh
                || VegetationTypeNonPeat == VegetationType.SedgeLow
                || VegetationTypeNonPeat == VegetationType.Horsetail
                || VegetationTypeNonPeat == VegetationType.Crowberry
                || VegetationTypeNonPeat == VegetationType.Shrub ? 1 : 0;
            double herbLow = VegetationTypeNonPeat == VegetationType.HerbLow ? 1 : 0;
            double noVegetation = VegetationTypeNonPeat == VegetationType.NoVegetation ? 1 : 0;
            double berries = VegetationTypeNonPeat == VegetationType.Bilberry
                || VegetationTypeNonPeat == VegetationType.Lingonberry ? 1 : 0;
            double poorShrubs = VegetationTypeNonPeat == VegetationType.Crowberry
                || VegetationTypeNonPeat == VegetationType.Shrub ? 1 : 0;
            double herbHigh = VegetationTypeNonPeat == VegetationType.HerbHigh ? 1 : 0;
            double grassOrBerries = VegetationTypeNonPeat == VegetationType.NoVegetation
                || VegetationTypeNonPeat == VegetationType.GrassBroad
                || VegetationTypeNonPeat == VegetationType.GrassThin
                || VegetationTypeNonPeat == VegetationType.Bilberry
                || VegetationTypeNonPeat == VegetationType.Lingonberry ? 1 : 0;
            double textureSquared = Math.Pow(_textureIndex, 2d) / 100d;
            double ditched = Ditch ? 1 : 0;

            if (SiteIndexSpecies == SpeciesGroupCode.Pine)
            {
                double[] pineVariables = new double[] { _lat60n, _altitudeWaterRare, _altitudeWaterLonger, textureSquared, herb, sedge, grassOrBerries, poorShrubs, SumpMoss };
                _tfunk = getSI(_coefficients[4], pineVariables);
                // Herb or grass and berry types set G1 and sedge or poor shrub types set G2; these
                // type sets do not overlap.
                G1 = herb + grassOrBerries;
                G2 = sedge + poorShrubs;
                return;
            }

            double[] spruceVariables = new double[] { _lat60n, _lat60s, _altitudeWaterRare, _altitudeWaterLonger, _waterShorter, _waterLonger, ditched, herbHigh, noVegetation, herbLow, berries, sedgeOrPoorShrubs, SumpMoss };
            _gfunk = getSI(_coefficients[7], spruceVariables);
        }

        /// <summary>
        /// Linear predictor: each variable times its coefficient, plus the last coefficient as
        /// intercept.
        /// </summary>
        private double getSI(double[] coefficients, double[] variables)
        {
            // A row must hold exactly one more value than the variable vector, which catches a
            // branch paired with the wrong row.
            if (coefficients.Length - 1 != variables.Length)
            {
                throw new HeurekaModelErrorException("Number of coefficients does not match number of variables. SiteIndexCalculator");
            }
            double sum = 0d;
            for (int i = 0; i < variables.Length; i++)
            {
                sum += coefficients[i] * variables[i];
            }
            sum += coefficients[coefficients.Length - 1];
            return sum;
        }

        /// <summary>
        /// One row per soil and species branch: 0 dry, 1 fresh herb pine, 2 fresh pine, 3 fresh
        /// lichen pine, 4 moist pine, 5 fresh spruce, 6 fresh poor spruce, 7 moist spruce, 8 peat
        /// pine, 9 peat spruce; the last entry of each row is the intercept.
        /// </summary>
        private static double[][] _coefficients = new double[][]
        {
            new double[] { -0.01566, -0.0102, 0.09162, -0.0417, 0.12, -0.19805, -0.1381, 0.0953, 0.0488, 5.44789 },
            new double[] { -0.02037, -0.00481, 0.11574, -0.16403, 0.08376, 0.12296, 5.34912 },
            new double[] { -0.01716, -0.0039, -0.00678, 0.0488, 0.1158, -0.01243, 0.09429, 0.06167, -0.07775, 5.30943 },
            new double[] { -0.01193, -0.00593, -0.00355, 0.12454, -0.06329, -0.07189, -0.06842, 5.21803 },
            new double[] { -0.02013, -0.01517, -0.00747, -0.01074, 0.11585, -0.22358, 0.077, -0.0726, -0.073, 5.46782 },
            new double[] { -0.03423, -0.02122, -0.00691, 0.03247, 0.05097, -0.10806, -0.02991, -0.06787, 0.039, -0.073, 5.68205 },
            new double[] { -0.04342, -0.01837, -0.01095, -0.00716, 0.03361, 0.04605, 0.07842, -0.073, 5.51876 },
            new double[] { -0.03722, -0.02499, -0.01206, -0.00937, 0.04766, 0.05939, 0.02383, 0.12, 0.08075, 0.05342, -0.05889, -0.16425, -0.073, 5.59884 },
            new double[] { -0.03627, -0.00901, 0.09195, 0.13622, -0.1497, 0.22273, 0.13997, 0.13377, 5.03077 },
            new double[] { -0.03958, -0.02466, -0.01174, -0.00899, 0.04577, 0.063, 0.04428, -0.20935, 0.09517, -0.04868, -0.12545, 5.51735 }
        };
    }
}
