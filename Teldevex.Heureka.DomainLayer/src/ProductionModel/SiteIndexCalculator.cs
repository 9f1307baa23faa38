/*
 * Computes a pine or spruce site index from a plot's location, soil, water, slope and vegetation
 * data. Each public GetSiteIndex overload copies its source (site data, a reference-unit row, a
 * stand-object row or plain values) into protected fields, substituting defaults where values are
 * missing, and then calls CalculateSiteIndex. That method first normalizes the inputs in
 * adjustPlotData. It then picks one regression equation: peat, dry, fresh (mesic) or moist soil.
 * Each equation is a linear predictor evaluated by getSI against one row of the static coefficient
 * table. The predictor is exponentiated, scaled by reduction factors, a latitude-altitude
 * correction for pine and a Gotland factor, and divided by 10.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
/// <summary>
/// All inputs and intermediate values live in instance fields that every GetSiteIndex call
/// overwrites, so calls on one instance must not overlap.
/// </summary>
public class SiteIndexCalculator
{
    /// <summary>
    /// Multiplicative factors applied after exponentiation; adjustPlotData resets them to 1 and
    /// then lowers them for shallow or coarse soil (0.9), lichen ground layers (spruce only, 0.8)
    /// and wet soil with seldom groundwater (0.7).
    /// </summary>
    private double _reductionCoeffPine;
    private double _reductionCoeffSpruce;

    /// <summary>
    /// Linear predictors (log scale) for spruce and pine; each equation method sets only the one
    /// belonging to the requested species.
    /// </summary>
    private double _gfunk;
    private double _tfunk;

    private double _altitudeWaterRare;
    private double _altitudeWaterLonger;

    /// <summary>
    /// Latitude minus 60, plus its north-only and south-only parts, computed in CalculateSiteIndex.
    /// </summary>
    private double _lat60;
    private double _lat60n;
    private double _lat60s;
    /// <summary>
    /// Groundwater indicators (0 or 1) derived from LaterW; CalculateSiteIndex resets them on every
    /// call.
    /// </summary>
    private double _waterRare;
    private double _waterShorter;
    private double _waterLonger;

    /// <summary>
    /// Squared altitude divided by 10000, e.g. altitude 300 gives 9.
    /// </summary>
    private double _altitude2;

    /// <summary>
    /// Position in the texture index table in adjustPlotData, 0 to 9.
    /// </summary>
    private int _texture;

    private double _textureIndex;

    /// <summary>
    /// 1 when SoilDepth is Deep, else 0; set only on the non-peat path.
    /// </summary>
    private double _dmakt;

    /// <summary>
    /// Group flags that the equation methods set; CalculateSiteIndex uses them to choose the pine
    /// latitude-altitude correction, and both being positive throws.
    /// </summary>
    private double G1;
    private double G2;

    protected CommonForestModels.SoilMoistureType SoilMoistureType;
    protected CommonForestModels.GroundLayerType GroundLayerType;
    protected CommonForestModels.SpeciesGroupCode SiteIndexSpecies;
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

    /// <summary>
    /// 1 when the adjusted ground layer is LichenRich, LichenRichBogMoss, BogMoss or SwampMoss,
    /// else 0.
    /// </summary>
    protected int SumpMoss;

    protected bool Gotland;

    protected SlopeType Slope;
    protected SlopeDirection Direction;
    protected int? DistanceToCoast;

    public SiteIndexCalculator()
    {
    }

    public double GetSiteIndex(Forest.PredictionUnit predictionUnit)
    {
        // The stand object's slope is passed as a fallback for when the site data has none.
        return GetSiteIndex(predictionUnit.SiteData, predictionUnit.TreatmentUnit.StandObjectData.Slope);
    }

    public double GetSiteIndex(SiteData siteData, SlopeType? standObjectSlopeType)
    {
        Altitude = siteData.Altitude;
        Latitude = siteData.Latitude;
        Region = siteData.County.ToRegionCode2009();
        ClimateCode = siteData.Climate;
        Gotland = siteData.Gotland;
        Ditch = siteData.Ditch;
        // Missing soil depth, texture and groundwater fall back to Deep, SandMedium and Seldom.
        SoilDepth = siteData.SoilDepth ?? SoilDepth.Deep;
        TextureFromDb = siteData.Texture ?? TextureType.SandMedium;
        SoilMoistureType = siteData.SoilMoistCode;
        LaterW = siteData.GroundWater ?? SoilWaterCode.Seldom;
        // Slope comes from the site first, then the stand object, then UpToTen.
        Slope = siteData.Slope ?? standObjectSlopeType ?? SlopeType.UpToTen;
        Direction = siteData.SlopeDirection.GetValueOrDefault();
        Peat = siteData.Peat;
        VegetationTypeCode = siteData.VegetationTypeCode;
        // The lichen adjustment is applied before adjustPlotData, so its moisture and ground-layer
        // rules see the adjusted layer.
        GroundLayerType = SiteData.AdjustBottomLayerForLichenType(VegetationTypeCode, siteData.GroundLayer);
        // Set here but recomputed in adjustPlotData from Peat.
        VegetationTypeNonPeat = VegetationTypeCode;
        SiteIndexSpecies = siteData.SiteIndexSpecies;
        DistanceToCoast = siteData.DistanceToCoast;

        return this.CalculateSiteIndex();
    }

    public double GetSiteIndex(ReferenceUnitEntity referenceUnitRow, CountyCode countyCode)
    {
        // A missing latitude becomes 60, which makes _lat60 and both its parts zero, so the
        // latitude terms drop out of every equation.
        Altitude = referenceUnitRow.Altitude ?? 1;
        Latitude = referenceUnitRow.Latitude ?? 60;
        Region = countyCode.ToRegionCode2009();
        ClimateCode = referenceUnitRow.ClimateCode.ToValidEnumOrDefault(ClimateCode.Other);
        Gotland = countyCode == CountyCode.I;
        Ditch = referenceUnitRow.Ditch ?? false;
        SoilDepth = referenceUnitRow.SoilDepthCode.ToValidEnumOrDefault(SoilDepth.Deep);
        TextureFromDb = referenceUnitRow.TextureCode.ToValidEnumOrDefault(TextureType.SandMedium);
        SoilMoistureType = referenceUnitRow.SoilMoistCode.ToValidEnumOrDefault(SoilMoistureType.Mesic);
        LaterW = referenceUnitRow.GroundWaterCode.ToValidEnumOrDefault(SoilWaterCode.Seldom);
        Slope = referenceUnitRow.SlopeTypeCode.ToValidEnumOrDefault(SlopeType.UpToTen);
        Direction = referenceUnitRow.SlopeDirectionCode.ToValidEnumOrDefault(SlopeDirection.Other);
        Peat = referenceUnitRow.Peat ?? false;
        VegetationTypeCode = referenceUnitRow.VegetationTypeCode.ToValidEnumOrDefault(VegetationType.Bilberry);
        // The raw ground layer defaults to FreshMoss before the lichen adjustment is applied.
        GroundLayerType = referenceUnitRow.GroundLayerCode.ToValidEnumOrDefault(GroundLayerType.FreshMoss);
        GroundLayerType = SiteData.AdjustBottomLayerForLichenType(VegetationTypeCode, GroundLayerType);
        SiteIndexSpecies = referenceUnitRow.DominantSpeciesCode.ToValidEnumOrDefault(SpeciesGroupCode.Unknown);
        VegetationTypeNonPeat = VegetationTypeCode;
        DistanceToCoast = referenceUnitRow.DistanceToCoast;

        return this.CalculateSiteIndex();
    }

    public double GetSiteIndex(StandObjectEntity standObjectRow, CountyCode countyCode)
    {
        Altitude = standObjectRow.Altitude ?? 1;
        Latitude = standObjectRow.Latitude ?? 60;
        Region = countyCode.ToRegionCode2009();
        ClimateCode = standObjectRow.ClimateCode.ToValidEnumOrDefault(ClimateCode.Other);
        Gotland = countyCode == CountyCode.I;
        Ditch = standObjectRow.Ditch;
        SoilDepth = standObjectRow.SoilDepthCode.ToValidEnumOrDefault(SoilDepth.Deep);
        TextureFromDb = standObjectRow.TextureCode.ToValidEnumOrDefault(TextureType.SandMedium);
        SoilMoistureType = standObjectRow.SoilMoistCode.ToValidEnumOrDefault(SoilMoistureType.Mesic);
        LaterW = standObjectRow.SoilWaterCode.ToValidEnumOrDefault(SoilWaterCode.Seldom);
        Slope = standObjectRow.Slope.ToValidEnumOrDefault(SlopeType.UpToTen);
        Direction = standObjectRow.SlopeDirectionCode.ToValidEnumOrDefault(SlopeDirection.Other);
        Peat = standObjectRow.Peat;
        VegetationTypeCode = standObjectRow.VegetationTypeCode.ToValidEnumOrDefault(VegetationType.Bilberry);
        GroundLayerType = standObjectRow.GroundLayerCode.ToValidEnumOrDefault(GroundLayerType.FreshMoss);
        GroundLayerType = SiteData.AdjustBottomLayerForLichenType(VegetationTypeCode, GroundLayerType);
        SiteIndexSpecies = standObjectRow.SiteIndexSpecies.ToValidEnumOrDefault(SpeciesGroupCode.Unknown);
        VegetationTypeNonPeat = VegetationTypeCode;
        // true becomes distance 1 and false becomes 100, which falls on either side of the
        // under-50 test in the pine peat equation; when CloseToCoast is null, DistanceToCoast is
        // cleared.
        DistanceToCoast = null;
        if (standObjectRow.CloseToCoast != null)
        {
            DistanceToCoast = standObjectRow.CloseToCoast.Value ? 1 : 100;
        }          

        return this.CalculateSiteIndex();
    }

    /// <summary>
    /// Takes every input directly with no default substitution; the ground layer is used exactly as
    /// given, without the lichen adjustment the other overloads apply.
    /// </summary>
    public double GetSiteIndex(double altitude, double latitude, RegionCode2009 region, ClimateCode climate,
        CountyCode county, bool ditch, SoilDepth soilDepth, TextureType texture, SoilMoistureType soilMoist,
        SoilWaterCode laterW, SlopeType slope, SlopeDirection direction,
        bool peat, GroundLayerType bottomlayer, VegetationType vegType, SpeciesGroupCode siteIndexSpecies
        )
    {
        Altitude = altitude;
        Latitude = latitude;
        Region = region;
        ClimateCode = climate;
        Gotland = county ==CountyCode.I;
        Ditch = ditch;
        SoilDepth = soilDepth;
        TextureFromDb = texture;
        SoilMoistureType = soilMoist;
        LaterW = laterW;
        Slope = slope;
        Direction = direction;
        Peat = peat;
        VegetationTypeCode = vegType;
        GroundLayerType = bottomlayer;
        VegetationTypeNonPeat = VegetationTypeCode;
        SiteIndexSpecies = siteIndexSpecies;
        DistanceToCoast = null;

        return this.CalculateSiteIndex();
    }

    /// <summary>
    /// Normalizes the copied inputs so that each combination maps onto one of the equations. The
    /// order matters: the lichen spruce reduction is checked before wet soil rewrites the ground
    /// layer to SwampMoss, and SumpMoss is computed last so it sees that rewrite.
    /// </summary>
    private void adjustPlotData()
    {
        _reductionCoeffPine = 1;
        _reductionCoeffSpruce = 1;
        // Texture index per texture code; position 9 is used for peat when the stored code is out
        // of range.
        int[] textureIndices = new int[] {22,50,35,27,22,18,14,12,10,20};
        // An in-range code is used as is, so code 3 gives _textureIndex 27; an out-of-range code
        // gives 9 on peat, otherwise 0 (index 22).
        _texture = TextureFromDb != null && (int)TextureFromDb >= 0 && (int)TextureFromDb < textureIndices.Length ? (int)TextureFromDb : Peat ? 9 : 0;
        _textureIndex = textureIndices[_texture];

        // On slopes up to ten, direction is forced to Other, so only steeper slopes keep a
        // direction.
        if (Slope == SlopeType.UpToTen)
        {
            Direction = SlopeDirection.Other;
        }

        // On peat the non-peat vegetation becomes Unknown; the peat equation reads
        // VegetationTypeCode instead.
        VegetationTypeNonPeat = Peat ? VegetationType.Unknown : VegetationTypeCode;

        // Dry soil with a bog or swamp moss ground layer is treated as mesic.
        if (SoilMoistureType == CommonForestModels.SoilMoistureType.Dry)
        {
            if (GroundLayerType == GroundLayerType.BogMoss || GroundLayerType == GroundLayerType.LichenRichBogMoss ||
                GroundLayerType == GroundLayerType.SwampMoss)
            {
                SoilMoistureType = CommonForestModels.SoilMoistureType.Mesic;
            }
        }

        // Spruce on dry soil is also moved to mesic, although the shallow or coarse soil rule
        // below can set Dry again for either species.
        if (SoilMoistureType == CommonForestModels.SoilMoistureType.Dry && SiteIndexSpecies == SpeciesGroupCode.Spruce)
        {
            SoilMoistureType = CommonForestModels.SoilMoistureType.Mesic;
        }

        // Lichen on mesic-moist or moist soil is recast as a swamp moss layer with horsetail
        // vegetation.
        if (SoilMoistureType == CommonForestModels.SoilMoistureType.MesicMoist ||
            SoilMoistureType == CommonForestModels.SoilMoistureType.Moist)
        {
            if (GroundLayerType == GroundLayerType.Lichen)
            {
                GroundLayerType = GroundLayerType.SwampMoss;
                VegetationTypeNonPeat = VegetationType.Horsetail;
            }
        }

        // Soil depth code 3 or above, or texture position 1, counts as a dry rather-shallow soil
        // with both reductions set to 0.9, unless groundwater stands for longer periods.
        if ((int)SoilDepth >= 3 || _texture == 1)
        {
            if (LaterW != SoilWaterCode.LongerPeriods)
            {
                SoilMoistureType = CommonForestModels.SoilMoistureType.Dry;
                SoilDepth = SoilDepth.RatherShallow;
                _reductionCoeffPine = 0.9;
                _reductionCoeffSpruce = 0.9;
            }
            else
            {
                _texture = 2;
                _textureIndex = textureIndices[_texture];
            }
        }

        // Multiplies rather than assigns, so shallow soil with a lichen layer gives spruce 0.9 ×
        // 0.8 = 0.72.
        if (GroundLayerType == GroundLayerType.Lichen || GroundLayerType == GroundLayerType.LichenRich ||
            GroundLayerType == GroundLayerType.LichenRichBogMoss)
        {
            _reductionCoeffSpruce *= 0.8;
        }

        // Wet soil is evaluated with the moist equations.
        if (SoilMoistureType == CommonForestModels.SoilMoistureType.Wet)
        {
            SoilMoistureType = CommonForestModels.SoilMoistureType.Moist;

            // Seldom and LongerPeriods groundwater both become LongerPeriods with a swamp moss
            // layer; only Seldom also takes the 0.7 reductions. ShorterPeriods is left unchanged.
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

        SumpMoss = (GroundLayerType == GroundLayerType.LichenRich || GroundLayerType == GroundLayerType.LichenRichBogMoss ||
                    GroundLayerType == GroundLayerType.BogMoss || GroundLayerType == GroundLayerType.SwampMoss)
            ? 1
            : 0;
    }

    /// <summary>
    /// Runs the full calculation on the fields already set by a GetSiteIndex overload; it must be
    /// called only after those fields are filled.
    /// </summary>
    protected double CalculateSiteIndex()
    {
        adjustPlotData();

        // Resets the water flags and G1/G2, because the equation methods set only some of them and
        // values from an earlier call would otherwise remain.
        _waterRare = 0;
        _waterShorter = 0;
        _waterLonger = 0;
        G1 = 0;
        G2 = 0;

        _lat60 = Latitude - 60;
        // Adding or subtracting the absolute value doubles one side and zeroes the other: latitude
        // 64 gives _lat60n 8 and _lat60s 0, and latitude 57 gives 0 and -6.
        _lat60n = _lat60 + System.Math.Abs(_lat60);
        _lat60s = _lat60 - System.Math.Abs(_lat60);

        // ShorterPeriods sets both the rare and the shorter flag; LongerPeriods sets only the
        // longer flag.
        if (LaterW == SoilWaterCode.Seldom || LaterW == SoilWaterCode.ShorterPeriods)
        {
            _waterRare = 1;
        }
        if (LaterW == SoilWaterCode.ShorterPeriods)
        {
            _waterShorter = 1;
        }
        if (LaterW == SoilWaterCode.LongerPeriods)
        {
            _waterLonger = 1;
        }

        _altitude2 = System.Math.Pow(Altitude, 2) / 10000;
        _altitudeWaterRare = _waterRare * _altitude2;
        _altitudeWaterLonger = _waterLonger * _altitude2;

        if (Peat)
        {
            getSIPeat();
        }
        else
        {
            // Only Deep soil counts as deep; adjustPlotData may already have reduced it to
            // RatherShallow.
            _dmakt = SoilDepth == SoilDepth.Deep ? 1 : 0;
            switch (SoilMoistureType)
            {
                case CommonForestModels.SoilMoistureType.Dry:
                    getSIDrySoil();
                    break;
                case CommonForestModels.SoilMoistureType.Mesic:
                    getSIFreshSoil();
                    break;
                
                // Takes MesicMoist, Moist and wet soils, which adjustPlotData has turned into
                // Moist.
                default:
                    getSIMoistSoil();
                    break;
            }
        }

        // Exponentiating the predictor gives the value before division by 10; for example,
        // dry-soil coefficients with all variables zero give exp(5.44789) ≈ 232, which returns
        // 23.2.
        var tfunk = System.Math.Exp(_tfunk) *_reductionCoeffPine;
        var gfunk = System.Math.Exp(_gfunk) * _reductionCoeffSpruce;


        if (!Peat)
        {
            // Combined latitude-altitude term; latitude 64 at altitude 300 gives 300 + 8320 − 8900
            // = −280.
            double alt = Altitude + Latitude * 130 - 8900;

            if (G1 > 0 && G2 > 0)
            {
                throw new HeurekaModelErrorException("Both G1 and G2 can not be larger than zero");
            }
            else if (G1 > 0)
            {
                // Clamping to −60 caps the pine increase at 1 + 60/1200 = 1.05, so the −280
                // example gives a factor of 1.05.
                alt = System.Math.Max(alt, -60);
                if (alt < 0)
                {
                    tfunk = tfunk * (1 - alt / 1200);
                }
            }
            else if (G2 > 0)
            {
                alt = System.Math.Min(alt, 60);
            }
            else if (alt >= 0)
            {
                tfunk = tfunk * (1 - alt / 600);
            }   
        }
        
        // Applied to both species after all other factors.
        if (Gotland)
        {
            tfunk = 0.8 * tfunk;
            gfunk = 0.8 * gfunk;
        }

        //Output
        double siteIndex;
        // Pine reads tfunk; every other species code reads gfunk.
        if (SiteIndexSpecies == SpeciesGroupCode.Pine)
        {
            siteIndex = tfunk / 10; //Pine
        }
        else
        {
            siteIndex = gfunk / 10; //Spruce
        }

        return siteIndex;
    }

    /// <summary>
    /// Peat equation. It reads the raw VegetationTypeCode because VegetationTypeNonPeat is Unknown
    /// on peat, and it never sets G1 or G2.
    /// </summary>
    private void getSIPeat()
    {
        // Ground layer codes 2 to 5 count as bog moss here, a test separate from SumpMoss.
        double sumpmossa = ((int)GroundLayerType >= 2 && (int)GroundLayerType <= 5) ? 1 : 0;
        double nyear = (int)VegetationTypeCode <= 6 ? 1 : 0;
        double bilb = VegetationTypeCode == VegetationType.Bilberry ? 1 : 0;
        double g1 = (VegetationTypeCode == VegetationType.NoVegetation ||
                     VegetationTypeCode == VegetationType.GrassBroad ||
                     VegetationTypeCode == VegetationType.GrassThin ||
                     VegetationTypeCode == VegetationType.Lingonberry)
            ? 1
            : 0;
        double g3 = (VegetationTypeCode == VegetationType.HerbHigh ||
                     VegetationTypeCode == VegetationType.HerbLow ||
                     VegetationTypeCode == VegetationType.NoVegetation)
            ? 1
            : 0;
        double g2blb = (VegetationTypeCode == VegetationType.HerbHighBilberry ||
                        VegetationTypeCode == VegetationType.HerbHighCowberry ||
                        VegetationTypeCode == VegetationType.HerbLowBilberry ||
                        VegetationTypeCode == VegetationType.HerbLowCowberry ||
                        VegetationTypeCode == VegetationType.Bilberry ||
                        VegetationTypeCode == VegetationType.Lingonberry)
            ? 1
            : 0;
        double g2shrub = (VegetationTypeCode == VegetationType.SedgeHigh ||
                          VegetationTypeCode == VegetationType.SedgeLow ||
                          VegetationTypeCode == VegetationType.Horsetail ||
                          VegetationTypeCode == VegetationType.Crowberry ||
                          VegetationTypeCode == VegetationType.Shrub)
            ? 1
            : 0;
        double ditchs = Ditch ? 1 : 0;

        if (SiteIndexSpecies == SpeciesGroupCode.Pine)
        {
            double g2lb = 1;
            // North of latitude 60, a known coast distance under 50 drops the altitude term from
            // the pine peat equation; distance 1 from CloseToCoast = true triggers this.
            if (_lat60 > 0 && DistanceToCoast != null && DistanceToCoast < 50)
            {
                g2lb = 0;
            }

            // The 8 variables must stay in the order of coefficient row 8, whose 9th entry is the
            // intercept.
            double[] pinePeatVariables = new double[] { _lat60, _altitude2 * g2lb, _waterLonger, ditchs, sumpmossa, nyear, bilb, g1 };
            _tfunk = getSI(_coefficients[8], pinePeatVariables);
        }
        else
        {
            // The 11 variables match coefficient row 9.
            double[] sprucePeatVariables = new double[] { _lat60n, _lat60s, _altitudeWaterRare, _altitudeWaterLonger, _waterShorter, _waterLonger, ditchs, sumpmossa, g3, g2blb, g2shrub };
            _gfunk = getSI(_coefficients[9], sprucePeatVariables);
        }
    }

    /// <summary>
    /// Fresh (mesic) soil equations, split on vegetation code 10: spruce uses rows 6 or 5, and pine
    /// uses rows 2, 3 or 1. The pine branches set G1 or G2 for the latitude-altitude correction.
    /// </summary>
    private void getSIFreshSoil()
    {

        if ((int)VegetationTypeNonPeat >= 10)
        {
            double bilb = (VegetationTypeNonPeat == VegetationType.Bilberry)? 1 : 0;
            if (SiteIndexSpecies != SpeciesGroupCode.Pine)
            {
                double[] sprucesiBil11 = new double[] { _lat60n, _lat60s, _altitudeWaterRare, _altitudeWaterLonger, _waterShorter, _waterLonger, bilb, SumpMoss };
                _gfunk = getSI(_coefficients[6], sprucesiBil11);
            }
            else
            {
                // Ground layer code 4 and above uses row 2; bilberry or lingonberry sets G1, and
                // crowberry or shrub sets G2.
                if ((int)GroundLayerType >= 4)
                {
                    double lingon = (VegetationTypeNonPeat == VegetationType.Lingonberry)? 1 : 0;

                    double shrub = (VegetationTypeNonPeat == VegetationType.Shrub)? 1 : 0;

                    G1 = bilb + lingon;
                    G2 = (VegetationTypeNonPeat == VegetationType.Crowberry)? 1 : 0;
                    G2 += shrub;

                    // The texture index is squared and divided by 100, e.g. 27 gives 7.29.
                    double texindex2 = System.Math.Pow(_textureIndex, 2) / 100;

                    double[] pinesiBil3 = new double[] { _lat60n, _lat60s, _altitude2, _waterLonger, _dmakt, texindex2, bilb, lingon, shrub };
                    _tfunk = getSI(_coefficients[2], pinesiBil3);
                }
                else
                {
                    // Lower ground layer codes always set G2 to 1, so this pine result is never
                    // changed by the latitude-altitude term.
                    double lichen = (GroundLayerType == GroundLayerType.Lichen) ? 1 : 0;
                    G2 = 1;
                    double g2Seldom = 0;
                    double g2NorthEast = 0;
                    // The seldom-groundwater term applies only on slopes up to ten; the north-east
                    // term applies only on steeper slopes at altitude 350 or more.
                    if (Slope == SlopeType.UpToTen)
                    {
                        if (LaterW == SoilWaterCode.Seldom)
                        {
                            g2Seldom = 1;
                        }
                    }
                    else
                    {
                        if (Altitude >= 350 && Direction == SlopeDirection.NorthEast)
                        {
                            g2NorthEast = 1;
                        }
                    }

                    double[] pinesi = new double[] { _lat60n, _altitudeWaterRare, _altitudeWaterLonger, _dmakt, g2Seldom, g2NorthEast, lichen };
                    _tfunk = getSI(_coefficients[3], pinesi);
                }
            }
        }
        else
        {
            // 1 only for climate M2 in region 4 or 5.
            double k3 = (ClimateCode == ClimateCode.M2 && (Region == RegionCode2009.Reg4 || Region == RegionCode2009.Reg5)) ? 1 : 0;

            if (SiteIndexSpecies != SpeciesGroupCode.Pine)
            {
                double hereh = (VegetationTypeNonPeat == VegetationType.HerbHigh) ? 1 : 0;
                // 0 for herb and grass vegetation, 1 for all other vegetation codes under 10.
                double g2 = (VegetationTypeNonPeat == VegetationType.HerbHigh || VegetationTypeNonPeat == VegetationType.HerbLow || VegetationTypeNonPeat == VegetationType.GrassBroad || VegetationTypeNonPeat == VegetationType.GrassThin) ? 0 : 1;
                double gr2 = (VegetationTypeNonPeat == VegetationType.GrassBroad || VegetationTypeNonPeat == VegetationType.GrassThin) ? 1 : 0;

                double[] sprucesi = new double[] { _lat60n, _lat60s, _altitude2, _waterShorter, _waterLonger, k3, g2, gr2, hereh, SumpMoss };
                _gfunk = getSI(_coefficients[5], sprucesi);
            }
            else
            {
                double shrub = 0;
                double blb = 0;
                // Cowberry herb types and NoVegetation leave both shrub and blb at 0; high herb
                // types give blb 1; the rest give shrub 1.
                if (  (VegetationTypeNonPeat != VegetationType.HerbHighCowberry) && 
                    (VegetationTypeNonPeat != VegetationType.HerbLowCowberry) &&
                    (VegetationTypeNonPeat != VegetationType.NoVegetation))
                {
                    if ((VegetationTypeNonPeat == VegetationType.HerbHigh) ||
                        (VegetationTypeNonPeat == VegetationType.HerbHighBilberry))
                    {
                        blb = 1;
                    }

                    shrub = 1 - blb;
                }

                double[] pinesi = new double[] { _lat60n, _altitude2, _dmakt, k3, shrub, blb };
                _tfunk = getSI(_coefficients[1], pinesi);

                // Set after the predictor is computed, because G1 matters only for the correction
                // in CalculateSiteIndex.
                if ((int)VegetationTypeNonPeat >= 1 && (int)VegetationTypeNonPeat <= 9)
                {
                    G1 = 1;
                }
            }
        }
    }

    /// <summary>
    /// Dry soil equation; both species use coefficient row 0, and the result goes to _tfunk for
    /// pine and _gfunk otherwise.
    /// </summary>
    private void getSIDrySoil()
    {
        double k3 = ClimateCode == ClimateCode.K3
            ? 1 : 0;

        double lichenrich = (GroundLayerType == GroundLayerType.LichenRich ||
                             GroundLayerType == GroundLayerType.LichenRichBogMoss)
            ? 1 : 0;
        double lichen = GroundLayerType == GroundLayerType.Lichen ? 1 : 0;

        double shrub = 0;
        // The lichen and lichen-rich flags are mutually exclusive, so G2 is 0 or 1 here.
        G2 = lichenrich + lichen;
        double bilb = 0;

        // Without lichen, the vegetation decides: codes up to 9 set G1 through shrub or bilb, and
        // codes 14 and above set G2.
        if (G2 == 0)
        {
            bilb = (VegetationTypeNonPeat == VegetationType.NoVegetation ||
                    VegetationTypeNonPeat == VegetationType.GrassThin ||
                    VegetationTypeNonPeat == VegetationType.Bilberry)
                ? 1
                : 0;

            if ((int)VegetationTypeNonPeat <= 9)
            {
                shrub = 1 - bilb;
            }

            G1 = shrub + bilb;

            if ((int)VegetationTypeNonPeat >= 14)
            {
                G2 = 1;
            }
        }

        // Scaled by ten, so index 27 enters as 2.7.
        double texture = _textureIndex / 10.0;

        double[] pinesi = new double[] { _lat60n, _altitude2, _dmakt, texture, k3, lichen, lichenrich, shrub, bilb };
        if (SiteIndexSpecies == SpeciesGroupCode.Pine)
        {
            _tfunk = getSI(_coefficients[0], pinesi);
        }
        else
        {
            _gfunk = getSI(_coefficients[0], pinesi);
        }
    }

    /// <summary>
    /// Moist soil equations: pine uses row 4 and sets G1 and G2 from vegetation groups, and spruce
    /// uses row 7 and leaves both at 0.
    /// </summary>
    private void getSIMoistSoil()
    {

        // 1 for vegetation codes up to 6.
        double nyear = (int)VegetationTypeNonPeat <= 6 ? 1 : 0;
        double sedgehorstail = (VegetationTypeNonPeat == VegetationType.SedgeHigh ||
                                VegetationTypeNonPeat == VegetationType.SedgeLow ||
                                VegetationTypeNonPeat == VegetationType.Horsetail)
            ? 1
            : 0;
        double sedgehorstailcrowbeyshrub = (VegetationTypeNonPeat == VegetationType.SedgeHigh ||
                                            VegetationTypeNonPeat == VegetationType.SedgeLow ||
                                            VegetationTypeNonPeat == VegetationType.Horsetail ||
                                            VegetationTypeNonPeat == VegetationType.Crowberry ||
                                            VegetationTypeNonPeat == VegetationType.Shrub)
            ? 1
            : 0;
        double herblow = VegetationTypeNonPeat == VegetationType.HerbLow ? 1 : 0;
        double noveg = VegetationTypeNonPeat == VegetationType.NoVegetation ? 1 : 0;
        double bilblin = (VegetationTypeNonPeat == VegetationType.Bilberry ||
                          VegetationTypeNonPeat == VegetationType.Lingonberry)
            ? 1
            : 0;
        double crowberyshrub = (VegetationTypeNonPeat == VegetationType.Crowberry ||
                                VegetationTypeNonPeat == VegetationType.Shrub)
            ? 1
            : 0;
        double herbhigh = VegetationTypeNonPeat == VegetationType.HerbHigh ? 1 : 0;
        double grassbilblin = (VegetationTypeNonPeat == VegetationType.NoVegetation ||
                               VegetationTypeNonPeat == VegetationType.GrassBroad ||
                               VegetationTypeNonPeat == VegetationType.GrassThin ||
                               VegetationTypeNonPeat == VegetationType.Bilberry ||
                               VegetationTypeNonPeat == VegetationType.Lingonberry)
            ? 1
            : 0;

        double texindex2 = System.Math.Pow(_textureIndex, 2) / 100;
        double ditchs = Ditch ? 1 : 0;

        if (SiteIndexSpecies == SpeciesGroupCode.Pine)
        {
            // The 9 variables match coefficient row 4, with the intercept as its 10th entry.
            double[] pinesi = new double[] { _lat60n, _altitudeWaterRare, _altitudeWaterLonger, texindex2, nyear, sedgehorstail, grassbilblin, crowberyshrub, SumpMoss };
            _tfunk = getSI(_coefficients[4], pinesi);

            G1 = nyear + grassbilblin;
            G2 = sedgehorstail + crowberyshrub;
        }
        else
        {
            // The 13 variables match coefficient row 7.
            double[] sprucesi = new double[] { _lat60n, _lat60s, _altitudeWaterRare, _altitudeWaterLonger, _waterShorter, _waterLonger, ditchs, herbhigh, noveg, herblow, bilblin, sedgehorstailcrowbeyshrub, SumpMoss };
            _gfunk = getSI(_coefficients[7], sprucesi);
        }
    }

    /// <summary>
    /// Evaluates a linear predictor: the sum of coefficient times variable, plus the last
    /// coefficient as intercept. For example, row 1 with _lat60n 8 and the rest zero gives 5.34912
    /// − 0.16296 = 5.18616.
    /// </summary>
    private double getSI(double[] coefficients, double[] variables)
    {
        // Each row must have exactly one more entry than its variable array, or the call throws.
        if (coefficients.Length - 1 != variables.Length)
        {
            throw new HeurekaModelErrorException("Number of coefficients does not match number of variables. SiteIndexCalculator");
        }
        double result = 0;
        for (int i = 0; i < variables.Length; i++)
        {
            result += coefficients[i] * variables[i];
        }
        result += coefficients[coefficients.Length -1 ];
        return result;
    }
    /// <summary>
    /// One row per equation, indexed 0 to 9: dry soil; fresh-soil pine (rows 1 to 3); moist pine;
    /// fresh-soil spruce (rows 5 and 6); moist spruce; peat pine; and peat spruce. Entry order must
    /// match the variable arrays built by the callers, and the last entry is the intercept.
    /// </summary>
    private static double[][] _coefficients = new double[][] {
        new  double[]{-0.01566,-0.0102,0.09162,-0.0417,0.12,-0.19805,-0.1381,0.0953,0.0488,5.44789},
        new  double[]{-0.02037,-0.00481,0.11574,-0.16403,0.08376,0.12296,5.34912},
        new  double[]{-0.01716,-0.0039,-0.00678,0.0488,0.1158,-0.01243,0.09429,0.06167,-0.07775,5.30943},
        new  double[]{-0.01193,-0.00593,-0.00355,0.12454,-0.06329,-0.07189,-0.06842,5.21803},
        new  double[]{-0.02013,-0.01517,-0.00747,-0.01074,0.11585,-0.22358,0.077,-0.0726,-0.073,5.46782},
        new  double[]{-0.03423,-0.02122,-0.00691,0.03247,0.05097,-0.10806,-0.02991,-0.06787,0.039,-0.073,5.68205},
        new  double[]{-0.04342,-0.01837,-0.01095,-0.00716,0.03361,0.04605,0.07842,-0.073,5.51876},
        new  double[]{-0.03722,-0.02499,-0.01206,-0.00937,0.04766,0.05939,0.02383,0.12,0.08075,0.05342,-0.05889,-0.16425,-0.073,5.59884},
        new  double[]{-0.03627,-0.00901,0.09195,0.13622,-0.1497,0.22273,0.13997,0.13377,5.03077},
        new  double[]{-0.03958,-0.02466,-0.01174,-0.00899,0.04577,0.063,0.04428,-0.20935,0.09517,-0.04868,-0.12545,5.51735}

    };
}
}
