/*
 * Describes the growing site of one sample plot or a whole stand and derives the flags,
 * temperature sum, projected coordinates and site index that growth forecasts read. Each
 * constructor fills the raw site values from its own source: explicit arguments, reference-unit
 * and cell entity rows, an ADO.NET data record, an inventory plot, or a weighted merge of a
 * treatment unit's prediction units. Most constructors then run the same tail. That tail derives
 * the vegetation flags, computes the temperature sum from latitude and altitude, fixes the
 * coordinates, builds the SiteIndexManager and computes Bonitet from its species and index. The
 * tail must keep that order, because each step reads values the earlier steps set. After
 * construction, one of the UpdateInitialAgeTotal methods fills the initial stand age, and every
 * site-index property reads through the shared SiteIndexManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.BaseLayer.Utilities;
using static Teldevex.Heureka.BaseLayer.Utilities.Extensions.EnumExtensions;
using static Teldevex.Heureka.BaseLayer.Utilities.Extensions.ValidationExtensions;
using static Teldevex.Heureka.BaseLayer.Utilities.Extensions.ValueConversionExtensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.GIS;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Class that represents site data. Used by the forest object classes.
    /// </summary>
    [Description("Site Data"), HelpPage("Site_Data", HelpPageType.Help)]
    public class SiteData
    {
        /// <summary>
        /// These readonly flags can only be set inside a constructor. Most constructors fill them
        /// through out parameters of initDerivedVariables and setClimateCodes; the weighted
        /// constructor assigns them directly from majority shares.
        /// </summary>
        private readonly bool _isContinentalClimate;
        private readonly bool _isHerb;
        private readonly bool _isMaritimeClimate;
        /// <summary>
        /// True when DistanceToCoast is below 50. It stays false when the distance is missing,
        /// unless the ipak region row or a weighted majority sets it.
        /// </summary>
        private bool _isNearCoast;
        private readonly bool _isPoor;
        private readonly bool _isRich;
        /// <summary>
        /// The constructors set these from the county and the region, from a precomputed region
        /// row, or, when merging plots, from the weighted majority.
        /// </summary>
        private bool _isSouthEast, _isReg5;
        /// <summary>
        /// Read by IsCloseToOpenArea before it scans the positions; while it has no value, the scan
        /// runs on every call.
        /// </summary>
        private bool? _isCloseToOpenArea;
        /// <summary>
        /// Backs the Humidity property; the weighted constructor averages it by weight and rounds
        /// it to an integer.
        /// </summary>
        private int? _humidity;
        private SitePositionCollection? _positions;

        /// <summary>
        /// Manually given mean total age. UpdateInitialAgeTotalOnPredictionUnit uses it in
        /// preference to the age derived from breast-height age.
        /// </summary>
        private double? _meanAgeTotal;
        /// <summary>
        /// Mean age at breast height. UpdateInitialAgeTotalOnPredictionUnit adds a per-tree
        /// age-to-breast-height correction to it when no total age is known.
        /// </summary>
        private double? _meanAgeBH;
        /// <summary>
        /// Cache behind Region. It is filled lazily from County the first time Region is read while
        /// it is empty.
        /// </summary>
        private RegionCode2009? _region;
        /// <summary>
        /// Holds only null or a value in [0, 1]; the ImpedimentFraction setter enforces this.
        /// </summary>
        private double? _impedimentFraction;

        /// <summary>
        /// Runtime data container for site index calculations.
        /// </summary>
        private readonly SiteIndexManager _siteIndexManager;

        /// <summary>
        /// Species data that was used to determine site index.
        /// </summary>
        [Description("Species that was used to define site index on majority of the plots"), DisplayName("Site Index Species"), DisplayNameShort("SI species")]
        public SpeciesGroupCode SiteIndexSpecies => _siteIndexManager.GetOriginalSiteIndexSpecies();

        /// <summary>
        /// Species that is main regeneration species
        /// </summary>
        [Description("Species that was defined as Regeneration species in StandObject"), DisplayName("Regeneration Species"), DisplayNameShort("Reg. species"), Browsable(false)]
        public SpeciesGroupCode RegenerationSpecies { get; private set; }

        /// <summary>
        /// Site index according to data in hand.
        /// </summary>
        [Description("Site Index As Determined From Site Variables (SIS)"), DisplayName("SIS"), Unit("H100 m"), DisplayNameShort("SIS"), NumberOfDecimals(2)]
        public double SiteIndex => _siteIndexManager.GetOriginalSiteIndexSis();

        /// <summary>
        /// Gets the site index determined by site index equation.
        /// </summary>
        [Description("Site index according to observed height growth or site index equations (SIH)"), DisplayName("SIH"), Unit("H100 m"), DisplayNameShort("SIH"), Browsable(false)]
        public double? SiteIndexH => _siteIndexManager.GetOriginalSiteIndexSih();

        /// <summary>
        /// Gets the site index according to our site index model
        /// </summary>
        [Description("Site index for pine (SIS)"), DisplayName("Site Index Pine (SIS)"), Unit("H100 m"), DisplayNameShort("SI pine (SIS)"), Browsable(false)]
        public double SiteIndexPine => _siteIndexManager.GetSiteIndexPine();

        /// <summary>
        /// Gets the site index according to our site index model
        /// </summary>
        [Description("Site index for spruce (SIS)"), DisplayName("Site Index Spruce (SIS)"), Unit("H100 m"), DisplayNameShort("SI spruce (SIS)"), Browsable(false)]
        public double SiteIndexSpruce => _siteIndexManager.GetSiteIndexSpruce();

        /// <summary>
        /// Used to set min final felling age, if activated
        /// </summary>
        [Description("Site index to determine min final felling age, if supplied and activated."), DisplayName("SI Management"), Unit("H100 m"), DisplayNameShort("SI management"), Browsable(false)]
        public double? SiteIndexManagement { get; private set; }

        /// <summary>
        /// Gets the height above sea level.
        /// </summary>
        [Description("Altitude, height above sea level"), DisplayName("Altitude"), Unit("m"), DisplayNameShort("Alt")]
        public double Altitude { get; private set; }

        /// <summary>
        /// Gets the climate type.
        /// </summary>
        [Description("Climate code"), DisplayName("Climate Code")]
        public ClimateCode Climate { get; private set; }

        /// <summary>
        /// Gets the coordinate type, that is the accuracy of position
        /// </summary>
        [Browsable(false)]
        public CoordinateType CoordinateType { get; private set; }

        /// <summary>
        /// Gets the NFI county code. According to NFIs "direct" codes
        /// </summary>
        [Description("County code (according to NFI 'direct' codes)"), DisplayName("County Code"), DisplayNameShort("County")]
        public CountyCode County { get; private set; }

        /// <summary>
        /// Gets the damage level. Only valid at first period.
        /// </summary>
        [Description("Proportion of stems with injuries. Only valid for first period, not updated in prognosis"), DisplayName("Damage Level"), Unit("%")]
        public int? Damage { get; private set; }

        /// <summary>
        /// Description, free text.
        /// </summary>
        [Browsable(false)]
        public string? Description { get; private set; }

        /// <summary>
        /// Gets the distance in meters to the coast.
        /// </summary>
        [Browsable(false)]
        public int? DistanceToCoast { get; private set; }

        /// <summary>
        /// Used to indicate if ditches are present at the stand.
        /// </summary>
        public bool Ditch { get; private set; }

        /// <summary>
        /// Gets the SWEREF99 TM east coordinate in meters.
        /// </summary>
        [Browsable(true)]
        public double? EastCoordinate { get; private set; }

        /// <summary>
        /// Gets the coordinates in rt90 system
        /// </summary>
        [Browsable(false)]
        public PointF CoordinatesRT90 { get; private set; }

        /// <summary>
        /// Gets the coordinates in Sweref99 system
        /// </summary>
        [Browsable(false)]
        public PointF CoordinatesSweref99 { get; private set; }
        /// <summary>
        /// Gets the field estimated basal area, if not is available basal area is used.
        /// </summary>
        [Description("Field estimated basal area, or Basal Area if field estimated basal area not is available"), DisplayName("Basal Area (Field Estimated)"), Unit("m2/ha"), Browsable(false)]
        public double? FieldEstimatedBasalArea { get; private set; }

        /// <summary>
        /// Used to indicate if object is located on Gotland.
        /// </summary>
        [Browsable(false)]
        public bool Gotland { get; private set; }

        /// <summary>
        /// Gets the ground layer type
        /// </summary>
        [Browsable(true)]
        public GroundLayerType? GroundLayer { get; private set; }

        /// <summary>
        /// Gets the ground water type
        /// </summary>
        [Browsable(false)]
        public SoilWaterCode? GroundWater { get; private set; }

        /// <summary>
        /// Gets the surface type
        /// </summary>
        [Browsable(false)]
        public SurfaceType? Surface { get; private set; }

        /// <summary>
        /// Gets the soil bearning capacity type.
        /// </summary>
        [Browsable(false)]
        public SoilBearingCapacityType? SoilBearingCapacity { get; private set; }

        /// <summary>
        /// Used to get hectares at stand.
        /// </summary>
        public int? Humidity => _humidity;

        /// <summary>
        /// Gets the impediment fraction i.e. the proportion of forestland on the land that is used for forestry.
        /// </summary>
        /// <remarks>Valid impediment fraction [0.0-1.0]</remarks>
        [Browsable(false)]
        public double? ImpedimentFraction
        {
            get => _impedimentFraction;

            private set {
                // Accepts null or any value from 0 to 1 inclusive; 1.2 or -0.1 throws, and so does
                // a constructor or UpdateImpedimentFraction that passes such a value.
                if (value is null or (>= 0 and <= 1.0))
                {
                    _impedimentFraction = value;
                    return;
                }
                throw new Exception("Invalid impediment fraction");
            }
        }

        /// <summary>
        /// Gets the initial Age according to calculations done in SiteData.
        /// </summary>
        [Browsable(false)]
        public double? InitialAgeTotal { get; private set; }

        /// <summary>
        /// Sets the public initial age and the stored mean age together, so that a later
        /// UpdateInitialAgeTotalOnPredictionUnit keeps this age instead of deriving one from
        /// breast-height age.
        /// </summary>
        public void SetInitialAgeManually(double? age)
        {
            InitialAgeTotal = age;
            _meanAgeTotal = age;
        }

        /// <summary>
        /// Changes only RegenerationSpecies; the site index species held by the SiteIndexManager is
        /// unaffected.
        /// </summary>
        public void SetRegenerationSpecies(SpeciesGroupCode regSpecies)
        {
            RegenerationSpecies = regSpecies;
        }

        /// <summary>
        /// Gets initial b3 age according to calculations done in SiteData
        /// </summary>
        [Browsable(false)]
        public double? InitialB3MeanAgeTotal { get; set; }

        /// <summary>
        /// Gets mean height based on arithmetic mean
        /// </summary>
        [Browsable(false)]
        public double? InitialMeanHeightArithmetic { get; private set; }

        /// <summary>
        /// Gets the latitude in degrees
        /// </summary>
        [Description("Latitude"), DisplayName("Latitude"), Unit("degrees (°)")]
        public double Latitude { get; set; }

        /// <summary>
        /// Gets the coordinates in the GIS format
        /// </summary>
        [Description("Longitude"), DisplayName("Longitude"), Unit("degrees (°)"), Browsable(false)]
        public double? Longitude { get; set; }

        /// <summary>
        /// Gets the maturity class (huggningsklass)
        /// </summary>
        [Description("Cutting class or maturity class (huggningsklass) according to NFI-definition"), DisplayName("Maturity Class NFI")]
        public MaturityClassRISType MaturityClass { get; set; }

        /// <summary>
        /// Gets the SWEREF99 TM north coordinate in meters.
        /// </summary>
        [Browsable(true)]
        public double? NorthCoordinate { get; private set; }

        /// <summary>
        /// Gets the part of sweden. Used to calculate the theoretical maximum MAI
        /// </summary>
        public PartOfSweden PartOfSweden { get; private set; }

        /// <summary>
        /// Gets if peat land is present
        /// </summary>
        public bool Peat { get; private set; }

        /// <summary>
        /// Gets a collection with species and growth in years since reaching of breast height.
        /// </summary>
        [Browsable(false)]
        public SpeciesCollection AgeToBH { get; private set; }

        /// <summary>
        /// Gets a collection of information related to saplings
        /// </summary>
        /// <remarks>Currently not used in prediction functions</remarks>
        public SpeciesCollection Saplings { get; private set; }

        /// <summary>
        /// Returns the live collection rather than a copy; the weighted constructor enumerates it
        /// to merge the positions of each plot.
        /// </summary>
        public SitePositionCollection GetPositions()
        {
            return this._positions;
        }

        /// <summary>
        /// Gets whether the site is close to an open area.
        /// </summary>
        [Browsable(false)]
        public bool IsCloseToOpenArea()
        {
            // A stored answer wins; otherwise the answer comes from scanning the current positions
            // for open-area types.
            if (_isCloseToOpenArea.HasValue)
            {
                return _isCloseToOpenArea.Value;
            }
            return CheckIfCloseToOpenArea(_positions);
        }

        /// <summary>
        /// Gets the region code. Derived from the county when not set.
        /// </summary>
        public RegionCode2009? Region
        {
            get
            {
                // Derives and caches the region only when none is stored and County sits above
                // Undefined in enum order. Setting Region to null therefore does not keep it null
                // once County is known: the next read fills it again.
                if (!_region.HasValue && County > CountyCode.Undefined)
                {
                    _region = County.ToRegionCode2009();
                }
                return _region;
            }
            private set => _region = value;
        }

        /// <summary>
        /// Gets the number of seed trees per hectare.
        /// </summary>
        [Browsable(false)]
        public int? SeedTrees { get; private set; }

        /// <summary>
        /// Gets the soil moisture.
        /// </summary>
        [Description("Soil moisture"), DisplayName("Soil Moisture"), DisplayNameShort("SoilMoist")]
        public SoilMoistureType SoilMoistCode { get; private set; }

        /// <summary>
        /// Gets the slope type.
        /// </summary>
        [Description("Slope type"), DisplayName("Slope"), DisplayNameShort("Slope"), Browsable(true)]
        public SlopeType? Slope { get; private set; }

        /// <summary>
        /// Gets the slope direction.
        /// </summary>
        [Description("Slope direction"), DisplayName("Slope direction"), DisplayNameShort("SlopeDir")]
        public SlopeDirection? SlopeDirection { get; private set; }

        /// <summary>
        /// Gets the soil depth.
        /// </summary>
        [Description("Soil depth"), DisplayName("Soil depth"), DisplayNameShort("SoilDepth"), Browsable(false)]
        public SoilDepth? SoilDepth { get; private set; }

        /// <summary>
        /// Gets or sets whether the stand is split.
        /// </summary>
        [Browsable(false)]
        public bool Split { get; set; }

        /// <summary>
        /// Gets the temperature sum.
        /// </summary>
        [Description("Temperature sum"), DisplayName("Temperature Sum"), Unit("°"), DisplayNameShort("TempSum")]
        public double TemperatureSum { get; private set; }

        /// <summary>
        /// Gets the soil texture.
        /// </summary>
        [Description("Soil texture, 1=Blockig 2=Grusig morän/grus 3=Sandig morän/grovsand 4=Sa-mo morän/mellansa 5=Moig morän/finmo 6=Mjälig morän/mjäla 7=Lerig morän/lera"), DisplayName("Soil Texture"), DisplayNameShort("SoilText"), Browsable(true)]
        public TextureType? Texture { get; private set; }

        /// <summary>
        /// Gets the vegetation type.
        /// </summary>
        [Description("Vegetation type"), DisplayName("Vegetation Type"), DisplayNameShort("VegType")]
        public VegetationType VegetationTypeCode { get; private set; }

        /// <summary>
        /// Gets the site productivity (bonitet).
        /// </summary>
        [Description("Bonitet"), DisplayName("Bonitet")]
        public double? Bonitet { get; private set; }

        /// <summary>
        /// Initializes new instance of SiteData with bare minimum info.
        /// Can be used to test diameter/height/age functions.
        /// </summary>
        /// <param name="siteIndex"></param>
        /// <param name="domSpecies"></param>
        public SiteData(double siteIndex, SpeciesGroupCode domSpecies)
            : this(siteIndex, domSpecies, domSpecies, CountyCode.ACKust, 64.4, 260.00, VegetationType.Bilberry, false,
                RegionCode2009.Reg21, 1680351, 7151344, 0,
                false, SoilMoistureType.MesicMoist, 73, SoilWaterCode.LongerPeriods, CommonForestModels.SoilDepth.Deep,
                ClimateCode.Other, "Test", TextureType.SandFine, false, GroundLayerType.SwampMoss, 0, CoordinateType.GPS,
                MaturityClassRISType.D2_FinalFellingAllowed, 0, 0, 31
                , 15.00, 145.00, 0, null, null, null)
        { }


        /// <summary>
        /// Initializes new instance of SiteData based on inparameters.
        /// </summary>
        /// <param name="siteIndex">Site index. Must be integer in interval 10-39.</param>
        /// <param name="siteIndexSpecies">Site index species.</param>
        /// <param name="regSpecies"></param>
        /// <param name="county">County code /NFI code</param>
        /// <param name="latitude">Latitude in degrees.</param>
        /// <param name="altitude">Altitude in meters.</param>
        /// <param name="vegetationType">Vegetation type.</param>
        /// <param name="ditch">True treatment unit is ditched.</param>
        /// <param name="region">Region code, used for site parameterizations.</param>
        /// <param name="eastCoord">Eastings.</param>
        /// <param name="northCoord">Northings.</param>
        /// <param name="impedimentFraction">Impediment fraction i.e. how large fraction of area is covered by permanent impediments.</param>
        /// <param name="peat">True if peat land are present.</param>
        /// <param name="soilMoist">soilMoist middle group</param>
        /// <param name="distanceToCoast">Distance to coast in meters.</param>
        /// <param name="groundWater">Ground water code middle group</param>
        /// <param name="soilDepth">Soil depth</param>
        /// <param name="climate">Climate middle group</param>
        /// <param name="description">Description free text</param>
        /// <param name="texture">Texture middle group</param>
        /// <param name="split">True if stand are split</param>
        /// <param name="groundLayer">Bottom layer middle group</param>
        /// <param name="seedTrees">Gives number of seed trees per ha</param>
        /// <param name="coordType">Gives coordinate type</param>
        /// <param name="maturityClass">Gives maturity class</param>
        /// <param name="siteIndexH">Gives the site index according to height measure</param>
        /// <param name="damage">Gives damage level in percentage</param>
        /// <param name="humidity">Gives number of hectares</param>
        /// <param name="fieldEstBa">field-estimated basal area</param>
        /// <param name="meanAgeTotal">Manually decided mean age in stand.</param>
        /// <param name="meanAgeBH">Manually decided mean age at breast-height.</param>
        /// <param name="slope">Slope at stand.</param>
        /// <param name="surface">Surface at stand.</param>
        /// <param name="soilBearingCapacityType">Ground strength at stand.</param>
        /// <param name="ageToBhFunc">Function used to convert age at breast height before prediction unit forest land use code determination.</param>
        public SiteData(double? siteIndex, SpeciesGroupCode siteIndexSpecies, SpeciesGroupCode regSpecies, CountyCode county, double latitude, double altitude,
            VegetationType? vegetationType, bool ditch, RegionCode2009 region, double? eastCoord, double? northCoord, double? impedimentFraction, bool peat,
            SoilMoistureType? soilMoist, int? distanceToCoast, SoilWaterCode? groundWater, SoilDepth? soilDepth,
            ClimateCode? climate, string description, TextureType? texture, bool split, GroundLayerType? groundLayer, int? seedTrees, CoordinateType coordType,
            MaturityClassRISType maturityClass, double? siteIndexH, int? damage, int? humidity, double? fieldEstBa,
            double? meanAgeTotal, double? meanAgeBH, SlopeType? slope, SurfaceType? surface, SoilBearingCapacityType? soilBearingCapacityType, IAgeToBreastHeight ageToBhFunc = null)
        {
            #region InitializeInstanceVariables

            // Every constructor creates these collections first so that later steps, and age or
            // position code, never meet null collections.
            Saplings = new SpeciesCollection();
            AgeToBH = new SpeciesCollection();

            CoordinatesSweref99 = new();
            CoordinatesRT90 = new();
            RegenerationSpecies = regSpecies;

            _positions = new SitePositionCollection();
            #endregion
            #region InitializeInstanceProperties
            County = county;
            Latitude = latitude;
            Altitude = altitude;

            // Missing optional codes fall back to fixed defaults: Bilberry vegetation, Mesic
            // moisture, Seldom ground water, Other climate, SandMedium texture and FreshMoss
            // ground layer.
            VegetationTypeCode = vegetationType ?? VegetationType.Bilberry;

            Ditch = ditch;
            _region = region;

            EastCoordinate = eastCoord;
            NorthCoordinate = northCoord;
            // Assigning through the validating setter makes construction throw when the fraction
            // lies outside [0, 1].
            ImpedimentFraction = impedimentFraction;
            Peat = peat;
            SoilMoistCode = soilMoist ?? SoilMoistureType.Mesic;
            DistanceToCoast = distanceToCoast;
            GroundWater = groundWater ?? SoilWaterCode.Seldom;
            Climate = climate ?? ClimateCode.Other;
            Description = description;
            Texture = texture ?? TextureType.SandMedium;
            Split = split;
            GroundLayer = groundLayer ?? GroundLayerType.FreshMoss;
            SeedTrees = seedTrees;
            CoordinateType = coordType;
            MaturityClass = maturityClass;
            Damage = damage;
            _humidity = humidity;
            FieldEstimatedBasalArea = fieldEstBa;
            SoilDepth = soilDepth;
            Surface = surface;
            SoilBearingCapacity = soilBearingCapacityType;
            // Slope is written only when a value is given, so a null argument leaves it null.
            if (slope.HasValue)
            {
                Slope = slope;
            }

            _meanAgeTotal = meanAgeTotal;
            _meanAgeBH = meanAgeBH;


            // Must follow the assignment of VegetationTypeCode, because the herb, rich and poor
            // flags are read from it.
            initDerivedVariables(out _isHerb, out _isRich, out _isPoor);

            // Uses the Latitude and Altitude already assigned above. For example, latitude 64.4
            // and altitude 260 give 4835 − 57.6·64.4 − 0.9·260 ≈ 891.
            TemperatureSum = temperatureSum();
            // Reads Climate, so it must come after the climate default is applied. The continental
            // flag it sets is then passed to the site index set-up.
            setClimateCodes(out _isContinentalClimate, out _isMaritimeClimate);
            // This constructor passes no land use code, so initSiteIndex uses its ForestProductive
            // default and the non-productive override to 8 never applies here.
            _siteIndexManager = initSiteIndex(siteIndexSpecies, siteIndex, siteIndexH, altitude, latitude, _isContinentalClimate, _isHerb, SoilMoistCode, county, null);
            // The age-to-breast-height function is optional here. It receives the finished
            // instance, so it runs after the site index manager exists.
            if (ageToBhFunc != null)
            {
                initAgeToBH(ageToBhFunc);
            }
            // With no treatment unit, the only choices are the given east and north coordinates or
            // the fallback computed from longitude and latitude.
            setCoordinates(null);
            // The region argument is non-nullable and was stored in _region, so Region always has
            // a value at this point.
            PartOfSweden = RegionConverter.ConvertRegionToPartOfSweden(Region!.Value);
            // Only the county drives the south-east flag in this constructor; see
            // getSouthEastFromCounty for the counties that count.
            _isSouthEast = getSouthEastFromCounty(County);
            _isReg5 = Region == RegionCode2009.Reg5;

            if (DistanceToCoast.HasValue)
            {
                // A missing distance leaves _isNearCoast false.
                _isNearCoast = DistanceToCoast.Value < 50;
            }

            Gotland = County == CountyCode.I;

            // Needs SiteIndexSpecies and SiteIndex from the manager and PartOfSweden, so it must
            // follow both initSiteIndex and the region conversion.
            Bonitet = CommonForestModels.Bonitet.GetSiteIndexM3SK(SiteIndexSpecies, SiteIndex, PartOfSweden, Altitude, VegetationTypeCode);
            // Uses the raw groundLayer argument, but the adjustment applies the same FreshMoss
            // default, so the result matches the defaulted value. Lichen vegetation still
            // overrides any ground layer.
            GroundLayer = AdjustBottomLayerForLichenType(VegetationTypeCode, groundLayer);
            // A null or non-positive mean age leaves InitialAgeTotal unset until one of the update
            // methods runs.
            if (meanAgeTotal > 0)
            {
                this.SetInitialAgeManually(meanAgeTotal);
            }
        }
        #endregion

        private void setClimateCodes(out bool isContinentalClimate, out bool isMaritimeClimate)
        {
            // Maps climate codes to two exclusive flags. The maritime codes M1 to M3 count as
            // maritime; the continental codes K1 to K3 count as continental; Other leaves both
            // flags false.
            switch (Climate)
            {
                case ClimateCode.M1:
                case ClimateCode.M2:
                case ClimateCode.M3:
                    isContinentalClimate = false;
                    isMaritimeClimate = true;
                    break;
                case ClimateCode.K1:
                case ClimateCode.K2:
                case ClimateCode.K3:
                    isContinentalClimate = true;
                    isMaritimeClimate = false;
                    break;
                default:
                    isContinentalClimate = false;
                    isMaritimeClimate = false;
                    break;
            }

        }

        internal static GroundLayerType AdjustBottomLayerForLichenType(VegetationType vegetationType, GroundLayerType? groundLayerType)
        {
            // Vegetation type wins for the two lichen types, so Lichen vegetation always yields a
            // Lichen ground layer. Any other vegetation keeps the given layer, or FreshMoss when
            // none is given.
            return vegetationType == VegetationType.Lichen
                ? GroundLayerType.Lichen
                : vegetationType == VegetationType.LichenRich
                    ? GroundLayerType.LichenRich
                    : groundLayerType ?? GroundLayerType.FreshMoss;
        }

        internal static VegetationType AdjustVegetationTypeForLichenType(GroundLayerType bottomLayer, VegetationType? vegetationType)
        {
            // This is the reverse mapping. Both LichenRich and LichenRichBogMoss ground layers give
            // LichenRich vegetation; otherwise the given vegetation type is kept, or Bilberry when
            // none is given.
            return bottomLayer switch
            {
                GroundLayerType.Lichen => VegetationType.Lichen,
                GroundLayerType.LichenRich or GroundLayerType.LichenRichBogMoss => VegetationType.LichenRich,
                _ => vegetationType ?? VegetationType.Bilberry
            };
        }

        /// <summary>
        /// Note, make sure that Trees is set.
        /// </summary>
        /// <param name="predictionUnit"></param>
        public void UpdateInitialAgeTotalOnPredictionUnit(PredictionUnit predictionUnit)
        {
            // Each tree receives the years to breast height stored for its species group. The
            // collection therefore has to be filled beforehand, for example by the
            // IAgeToBreastHeight passed to a constructor.
            foreach (Tree t in predictionUnit.Trees)
            {
                t.AgeToBH = (float)AgeToBH[t.SpeciesGroup];
            }
            // A known total age is used as it stands and overrides any breast-height age.
            if (_meanAgeTotal != null)
            {
                InitialAgeTotal = new double?(_meanAgeTotal.Value);
            }
            else if (_meanAgeBH > 1e-06)
            {
                // The correction is a basal-area × stems weighted mean of the trees' AgeToBH. For
                // example, trees of 0.02 m² × 100 stems at 10 years and 0.01 m² × 200 stems at 16
                // years have equal weights of 2, so the correction is 13.
                double numerator = 0;
                double denominator = 0;
                foreach (Tree t in predictionUnit.Trees)
                {
                    numerator += t.BasalArea * t.Stems * t.AgeToBH;
                    denominator += t.BasalArea * t.Stems;
                }
                // With no trees, or no basal area, the correction falls back to the AgeToBH entry
                // for the site index species.
                double meanAgeCorrection = (denominator > 0) ? numerator / denominator : AgeToBH[(int)SiteIndexSpecies];
                // For example, a breast-height age of 40 plus a correction of 13 gives an initial
                // total age of 53. A null or near-zero _meanAgeBH fails the comparison above and
                // leads to the null branch instead.
                InitialAgeTotal = new double?(_meanAgeBH.Value + meanAgeCorrection);
            }
            else
            {
                // Neither a total age nor a usable breast-height age is known, so any earlier
                // initial age is cleared.
                InitialAgeTotal = null;
            }
        }

        internal void UpdateInitialAgeTotalOnTreatmentUnit(TreatmentUnit tUnit, IAgeToBreastHeight ageToBhFunc)
        {
            // InitialAgeTotal starts at 0 and collects the weighted sum directly. someAgeNull
            // becomes false as soon as any unit contributes an age.
            double weightSum = 0;
            InitialAgeTotal = 0;

            bool someAgeNull = true;
            foreach (PredictionUnit pu in tUnit.PredictionUnits)
            {
                // Units without an age are left out of both the sum and the weight. For example,
                // weights 0.6 at age 40 and 0.4 without an age give 24 / 0.6 = 40.
                if (pu.SiteData.InitialAgeTotal != null)
                {
                    weightSum += pu.Weight;
                    someAgeNull = false;
                    InitialAgeTotal += pu.SiteData.InitialAgeTotal * pu.Weight;
                }
            }
            // Keeps the final division finite when every contributing weight is zero.
            if (weightSum < double.Epsilon)
            {
                weightSum = 1;
            }
            // The function is always called here, so a null ageToBhFunc would fail at this point;
            // unlike the main constructor, this method has no guard.
            initAgeToBH(ageToBhFunc);
            // The result becomes null only when no prediction unit had an initial age at all.
            if (someAgeNull)
            {
                InitialAgeTotal = null;
            }
            else
            {
                InitialAgeTotal /= weightSum;
            }
        }



        #region IncrementFactors

        [Browsable(false)]
        public bool IsRich => _isRich;

        [Browsable(false)]
        public bool IsPoor => _isPoor;

        [Browsable(false)]
        public bool IsHerb => _isHerb;

        [Browsable(false)]
        public bool IsContinentalClimate => _isContinentalClimate;

        [Browsable(false)]
        public bool IsNearCoast => _isNearCoast;

        [Browsable(false)]
        public bool IsMaritimeClimate => _isMaritimeClimate;

        [Browsable(false)]
        public bool IsSouthEast => _isSouthEast;

        [Browsable(false)]
        public bool IsRegion5 => _isReg5;

        #endregion

        /// <summary>
        /// Merges the site data of several prediction units into one stand-level description.
        /// Numbers and code values are averaged by unit weight, yes/no values are decided by
        /// weighted majority, and some values come from the first unit. When a list is given, only
        /// those units are merged, but the emptiness check and first-unit values use
        /// tUnit.PredictionUnits.
        /// </summary>
        public SiteData(TreatmentUnit tUnit, IEnumerable<PredictionUnit>? predictionUnits = null)
        {
            #region InitializeInstanceVariables
            Saplings = new SpeciesCollection();
            AgeToBH = new SpeciesCollection();

            CoordinatesSweref99 = new();
            CoordinatesRT90 = new();

            // These sums collect weight × value for every merged unit; each one is later divided
            // by the total weight.
            double vegetationTypeSum = 0;
            double soilMoistSum = 0;
            double groundLayerSum = 0;
            double ditchSum = 0;
            double peatSum = 0;
            double splitSum = 0;
            double southEastSum = 0;
            double region5Sum = 0;
            double nearCoastSum = 0;
            double continentalSum = 0;
            double maritimeSum = 0;
            double herbSum = 0;
            double richSum = 0;
            double poorSum = 0;
            double groundWaterSum = 0;
            double textureSum = 0;
            double maturityClassSum = 0;
            double damageSum = 0;
            double seedTreesSum = 0;
            double humiditySum = 0;
            double soilDepthSum = 0;
            double surfaceSum = 0;
            double soilBearingCapacitySum = 0;
            // Stays null unless at least one unit has a height-based site index, so a stand of
            // units without one keeps SiteIndexH null.
            double? siteIndexHSum = null;
            double siteIndexHWeight = 0;
            double weightSum = 0;
            double pineSiteIndexSum = 0;
            double spruceSiteIndexSum = 0;
            Bonitet = 0;
            _positions = new SitePositionCollection();
            #endregion

            Description = tUnit.Description;

            // Returns with the whole area counted as impediment. Everything else keeps its
            // default, and the site index manager holds a spruce site index of 0.
            if (tUnit.PredictionUnits.Count == 0)
            {
                ImpedimentFraction = 1;
                _siteIndexManager = new SiteIndexManager(SpeciesGroupCode.Spruce, 0, null, Altitude, Latitude, false, false, SoilMoistCode);
                return;
            }

            int iPuCounter = 0;
            double spCounterPine = 0;
            double spCounterSpruce = 0;
            // Latitude, Altitude, Bonitet and the nullable sums build up directly in the
            // properties, which start at their defaults, and are divided by the total weight after
            // the loop.
            foreach (PredictionUnit pu in predictionUnits ?? tUnit.PredictionUnits)
            {
                iPuCounter++;
                weightSum += pu.Weight;
                // Both the pine and the spruce site index of every unit are summed, so either can
                // become the stand value once the dominant species is known.
                pineSiteIndexSum += pu.SiteData.SiteIndexPine * pu.Weight;
                spruceSiteIndexSum += pu.SiteData.SiteIndexSpruce * pu.Weight;
                // Any species other than pine counts toward spruce when the site index species is
                // chosen.
                if (pu.SiteData.SiteIndexSpecies == SpeciesGroupCode.Pine)
                {
                    spCounterPine += pu.Weight;
                }
                else
                {
                    spCounterSpruce += pu.Weight;
                }

                // Weighted sums; for example, weights 0.7 and 0.3 at latitudes 60 and 62 give 42 +
                // 18.6 = 60.6 after dividing by 1.
                Latitude += pu.SiteData.Latitude * pu.Weight;
                Altitude += pu.SiteData.Altitude * pu.Weight;
                // Each unit's Bonitet is recomputed from the unit itself rather than copied from
                // its Bonitet property.
                Bonitet += CommonForestModels.Bonitet.GetSiteIndexM3SK(pu) * pu.Weight;
                // Enum codes are averaged as integers and rounded back into the enum after the
                // loop.
                vegetationTypeSum += (int)pu.SiteData.VegetationTypeCode * pu.Weight;
                soilMoistSum += (int)pu.SiteData.SoilMoistCode * pu.Weight;
                maturityClassSum += (int)pu.SiteData.MaturityClass * pu.Weight;
                // Each yes/no value adds its unit's weight when true; the share of the total
                // weight later decides the stand value.
                ditchSum += pu.SiteData.Ditch ? 1.00 * pu.Weight : 0;
                peatSum += pu.SiteData.Peat ? 1.00 * pu.Weight : 0;
                splitSum += pu.SiteData.Split ? 1.00 * pu.Weight : 0;
                southEastSum += pu.SiteData.IsSouthEast ? 1.00 * pu.Weight : 0;
                region5Sum += pu.SiteData.IsRegion5 ? 1.00 * pu.Weight : 0;
                nearCoastSum += pu.SiteData.IsNearCoast ? 1.00 * pu.Weight : 0;
                continentalSum += pu.SiteData.IsContinentalClimate ? 1.00 * pu.Weight : 0;
                maritimeSum += pu.SiteData.IsMaritimeClimate ? 1.00 * pu.Weight : 0;
                herbSum += pu.SiteData.IsHerb ? 1.00 * pu.Weight : 0;
                richSum += pu.SiteData.IsRich ? 1.00 * pu.Weight : 0;
                poorSum += pu.SiteData.IsPoor ? 1.00 * pu.Weight : 0;


                // The stand keeps the largest east coordinate found among the units and ignores
                // units without one.
                if (pu.SiteData.EastCoordinate != null)
                {
                    if (EastCoordinate == null)
                    {
                        EastCoordinate = pu.SiteData.EastCoordinate.Value;
                    }
                    else
                    {
                        EastCoordinate = pu.SiteData.EastCoordinate > EastCoordinate ? pu.SiteData.EastCoordinate : EastCoordinate;
                    }
                }

                // The stand keeps the largest north coordinate in the same way.
                if (pu.SiteData.NorthCoordinate != null)
                {
                    if (NorthCoordinate == null)
                    {
                        NorthCoordinate = pu.SiteData.NorthCoordinate.Value;
                    }
                    else
                    {
                        NorthCoordinate = pu.SiteData.NorthCoordinate > NorthCoordinate ? pu.SiteData.NorthCoordinate : NorthCoordinate;
                    }
                }

                // Starts from 0 on the first unit that has a fraction; the sum is divided by the
                // total weight, including units without a fraction.
                if (pu.SiteData.ImpedimentFraction != null)
                {
                    ImpedimentFraction ??= 0;
                    ImpedimentFraction += (pu.SiteData.ImpedimentFraction*pu.Weight);
                }

                // Optional codes add only when present, but the divisor after the loop is the
                // total weight of all units. For example, texture 4 on weight 0.5 beside a unit
                // without texture gives 2 / 1 = 2.
                if (pu.SiteData.GroundWater != null)
                {
                    groundWaterSum += (int)pu.SiteData.GroundWater * pu.Weight;
                }

                if (pu.SiteData.Texture != null)
                {
                    textureSum += (int)pu.SiteData.Texture * pu.Weight;
                }

                if (pu.SiteData.GroundLayer != null)
                {
                    groundLayerSum += (int)pu.SiteData.GroundLayer * pu.Weight;
                }

                if (pu.SiteData.SoilDepth != null)
                {
                    soilDepthSum += (int)pu.SiteData.SoilDepth * pu.Weight;
                }
                // The stand keeps the smallest distance to the coast among the units that report
                // one.
                if (pu.SiteData.DistanceToCoast != null)
                {
                    if (DistanceToCoast == null || DistanceToCoast.Value > pu.SiteData.DistanceToCoast.Value)
                    {
                        DistanceToCoast = pu.SiteData.DistanceToCoast.Value;
                    }
                }

                if (pu.SiteData.SeedTrees != null)
                {
                    seedTreesSum += (pu.SiteData.SeedTrees.Value * pu.Weight);
                }

                // Summed only over units that have a height-based site index, then divided by the
                // weight of those units.
                if (pu.SiteData.SiteIndexH != null)
                {
                    siteIndexHWeight += pu.Weight;
                    siteIndexHSum ??= 0;
                    siteIndexHSum += (pu.SiteData.SiteIndexH * pu.Weight);
                }

                // A weighted sum that the stand object's own management site index later replaces
                // when one is present.
                if (pu.SiteData.SiteIndexManagement != null)
                {
                    SiteIndexManagement ??= 0;
                    SiteIndexManagement += pu.SiteData.SiteIndexManagement * pu.Weight;
                }

                if (pu.SiteData.Damage != null)
                {
                    damageSum += (pu.SiteData.Damage.Value * pu.Weight);
                }

                if (pu.SiteData.Humidity != null)
                {
                    humiditySum += (pu.SiteData.Humidity.Value * pu.Weight);
                }

                if (pu.SiteData.FieldEstimatedBasalArea != null)
                {
                    FieldEstimatedBasalArea ??= 0;
                    FieldEstimatedBasalArea += pu.SiteData.FieldEstimatedBasalArea * pu.Weight;
                }
                if (pu.SiteData.Surface != null)
                {
                    surfaceSum += (int)pu.SiteData.Surface * pu.Weight;
                }
                if (pu.SiteData.SoilBearingCapacity != null)
                {
                    soilBearingCapacitySum += (int)pu.SiteData.SoilBearingCapacity * pu.Weight;
                }
                // Merges position records so that the stand holds at most one entry for each match
                // found by type and distance.
                foreach (SitePosition sp in pu.SiteData.GetPositions())
                {
                    // make sure that positions are not duplicated
                    int? distance = null;
                    if (!sp.IsDistanceNull())
                    {
                        distance = sp.Distance;
                    }

                    // When the type is already present, the new position replaces the entry that
                    // Find matches for this type and distance. If Find reports no match (index
                    // −1), this position is not added at all.
                    if (_positions.Contains(sp.PositionType))
                    {
                        int idx = _positions.Find(sp.PositionType, distance);
                        if (idx > -1)
                        {
                            _positions.RemoveAt(idx);
                            _positions.Add(sp);
                        }
                    }
                    else
                    {
                        _positions.Add(sp);
                    }
                }
            }

            {
                // The regeneration species comes from the stand object, or Unknown when there is
                // none; the prediction units play no part.
                RegenerationSpecies = tUnit.StandObjectData?.RegenerationSpecies ?? SpeciesGroupCode.Unknown;

                // The species with the larger summed weight wins; a tie goes to pine. For example,
                // pine weight 0.7 against spruce 0.3 gives pine.
                SpeciesGroupCode originalSpecies = (spCounterSpruce > spCounterPine) ? SpeciesGroupCode.Spruce : SpeciesGroupCode.Pine;
                double meanSiteIndex = 0.00;
                if (weightSum > double.Epsilon)
                {
                    // Uses the dominant species' index from every unit. For example, pine indices
                    // 24 on weight 0.7 and 22 on weight 0.3 give 16.8 + 6.6 = 23.4.
                    meanSiteIndex = (spCounterSpruce > spCounterPine) ? spruceSiteIndexSum / weightSum : pineSiteIndexSum / weightSum;
                    if (siteIndexHWeight > double.Epsilon)
                    {
                        siteIndexHSum /= siteIndexHWeight;
                    }
                    Bonitet /= weightSum;

                }
                // A management site index set on the stand object overrides the weighted mean of
                // the units.
                if (tUnit.StandObjectData is { SiteIndexManagement: not null })
                {
                    this.SiteIndexManagement = tUnit.StandObjectData.SiteIndexManagement;
                }
                else
                {
                    this.SiteIndexManagement /= weightSum;
                }

                // County, region, climate, coordinate type and slope are not averaged. They are
                // copied from the first unit of the treatment unit.
                if (tUnit.PredictionUnits.Count > 0)
                {
                    PredictionUnit risPU = tUnit.PredictionUnits[0];
                    {
                        SiteData firstSiteData = risPU.SiteData;
                        County = firstSiteData.County;
                        Gotland = firstSiteData.Gotland;
                        // A region stored on the first unit wins; otherwise the region is derived
                        // from the copied county.
                        if (firstSiteData.Region != null)
                        {
                            Region = firstSiteData.Region;
                        }
                        else if (County != CountyCode.Undefined)
                        {
                            Region = County.ToRegionCode2009();
                        }

                        Climate = firstSiteData.Climate;
                        CoordinateType = firstSiteData.CoordinateType;
                        Slope = firstSiteData.Slope;
                        SlopeDirection = firstSiteData.SlopeDirection;
                        // Used only when no unit had a coordinate, in which case the first unit
                        // has none either.
                        if (EastCoordinate == null)
                        {
                            if (firstSiteData.EastCoordinate != null)
                            {
                                EastCoordinate = firstSiteData.EastCoordinate;
                            }
                        }

                        if (NorthCoordinate == null)
                        {
                            if (firstSiteData.NorthCoordinate != null)
                            {
                                NorthCoordinate = firstSiteData.NorthCoordinate;
                            }
                        }
                    }
                }

                // Averages of the weighted sums. Enum codes are cast back after Convert.ToInt32,
                // which rounds halves to even: codes 4 and 7 at equal weight give 5.5, which
                // becomes 6.
                Latitude /= weightSum;
                Altitude /= weightSum;
                VegetationTypeCode = (VegetationType)Convert.ToInt32(vegetationTypeSum / weightSum);
                SoilMoistCode = (SoilMoistureType)Convert.ToInt32(soilMoistSum / weightSum);
                MaturityClass = (MaturityClassRISType)Convert.ToInt32(maturityClassSum / weightSum);

                // A zero sum leaves Texture null; a zero code also counts as absent.
                if (textureSum > 0)
                {
                    Texture = (TextureType)Convert.ToInt32(textureSum / weightSum);
                }

                if (groundLayerSum > 0)
                {
                    GroundLayer = (GroundLayerType)Convert.ToInt32(groundLayerSum / weightSum);
                }

                // Strict majority of weight: a split of exactly 0.5 against 0.5 gives false.
                Ditch = (ditchSum / weightSum) > 0.5;
                Peat = (peatSum / weightSum) > 0.5;
                Split = (splitSum / weightSum) > 0.5;
                _isHerb = (herbSum / weightSum) > 0.5;
                _isRich = (richSum / weightSum) > 0.5;
                _isPoor = (poorSum / weightSum) > 0.5;
                _isReg5 = (region5Sum / weightSum) > 0.5;
                _isSouthEast = (southEastSum / weightSum) > 0.5;
                _isNearCoast = (nearCoastSum / weightSum) > 0.5;
                _isContinentalClimate = (continentalSum / weightSum) > 0.5;
                _isMaritimeClimate = (maritimeSum / weightSum) > 0.5;
                // Nullable arithmetic: a null sum stays null after the division.
                ImpedimentFraction /= weightSum;
                FieldEstimatedBasalArea /= weightSum;

                // As with texture, these codes and counts are set only when their weighted sum is
                // positive, and are otherwise left unset.
                if (groundWaterSum > 0)
                {
                    GroundWater = (SoilWaterCode)Convert.ToInt32(groundWaterSum / weightSum);
                }

                if (soilDepthSum > 0)
                {
                    SoilDepth = (SoilDepth)Convert.ToInt32(soilDepthSum / weightSum);
                }

                if (seedTreesSum > 0)
                {
                    SeedTrees = (int)Convert.ToInt32(seedTreesSum / weightSum);
                }

                if (damageSum > 0)
                {
                    Damage = (int)Convert.ToInt32(damageSum / weightSum);
                }

                if (humiditySum > 0)
                {
                    _humidity = (int)Convert.ToInt32(humiditySum / weightSum);
                }

                // The averaged stand values feed the site index manager. No secondary site index
                // is carried over, and the treatment unit's current land use decides whether the
                // non-productive override applies.
                SpeciesGroupCode siteIndexSpecies = originalSpecies;
                double siteIndex = meanSiteIndex;
                double? siteIndexH = siteIndexHSum;
                double altitude = Altitude;
                double latitude = Latitude;
                bool isContinentalClimate = _isContinentalClimate;
                bool isHerb = _isHerb;
                SoilMoistureType soilMoist = SoilMoistCode;
                CountyCode county = County;
                double? siteIndex2 = null;
                {
                    LandUseCode landUseCode = tUnit.CurrentLandUseCode;
                    _siteIndexManager = initSiteIndex(siteIndexSpecies, siteIndex, siteIndexH,
                        altitude, latitude, isContinentalClimate, isHerb, soilMoist, county, siteIndex2, landUseCode);
                }
                // Surface and bearing capacity are averaged and rounded like the other codes, but
                // only after the site index set-up.
                if (surfaceSum > 0)
                {
                    Surface = (SurfaceType)Convert.ToInt32(surfaceSum / weightSum);
                }
                if (soilBearingCapacitySum > 0)
                {
                    SoilBearingCapacity = (SoilBearingCapacityType)Convert.ToInt32(soilBearingCapacitySum / weightSum);
                }
            }

            // Recomputed from the averaged latitude and altitude.
            TemperatureSum = temperatureSum();
            // The first unit's coordinates are a fallback in case the merge left the stand without
            // east or north values.
            if (EastCoordinate == null)
            {
                if (tUnit.PredictionUnits.Count > 0)
                {
                    if (tUnit.PredictionUnits[0].SiteData.EastCoordinate != null)
                    {
                        EastCoordinate = tUnit.PredictionUnits[0].SiteData.EastCoordinate;
                    }
                }
            }


            if (NorthCoordinate == null)
            {
                if (tUnit.PredictionUnits.Count > 0)
                {
                    if (tUnit.PredictionUnits[0].SiteData.NorthCoordinate != null)
                    {
                        NorthCoordinate = tUnit.PredictionUnits[0].SiteData.NorthCoordinate;
                    }
                }
            }


            // Uses the treatment unit's polygon centre when coordinates are still missing, so
            // projected coordinates exist before the GIS lookup below.
            setCoordinates(tUnit);
            // County and climate are looked up from the SWEREF99 position only when a position was
            // set and a forest manager with a database is available.
            if (CoordinatesSweref99 != new PointF() && tUnit.ForestManager != null)
            {
                var gisHelper = new CoordinateConverter(tUnit.ForestManager.Database);
                if (County == CountyCode.Undefined)
                {
                    // Runs only for an undefined county; a failed lookup keeps the county
                    // Undefined.
                    County = gisHelper.GetCountyCode(CoordinatesSweref99.X, CoordinatesSweref99.Y) ?? CountyCode.Undefined;
                    if (Region == null && County != CountyCode.Undefined)
                    {
                        // Reading Region runs its getter, which may already have filled it from
                        // the new County. ToRegionCode2009 fills it only when the getter
                        // leaves it null.
                        Region = County.ToRegionCode2009();
                    }
                }

                // The default climate Other is replaced by the map value, and stays Other when the
                // lookup fails.
                if (Climate == ClimateCode.Other)
                {
                    Climate = gisHelper.GetClimateCode(CoordinatesSweref99.X, CoordinatesSweref99.Y) ?? ClimateCode.Other;
                }
            }

            // PartOfSweden stays at its default when no region can be found.
            if (Region != null)
            {
                PartOfSweden = RegionConverter.ConvertRegionToPartOfSweden(Region.Value);
            }
        }

        public bool CheckIfCloseToOpenArea(SitePositionCollection positions)
        {
            // True when any position is a railroad, a wide road, agriculture or pasture; an empty
            // collection gives false.
            return positions.Cast<SitePosition>().Any(position => position.PositionType == PositionType.Railroad || position.PositionType == PositionType.RoadWide || position.PositionType == PositionType.Agriculture || position.PositionType == PositionType.Pasture);
        }

        private double temperatureSum()
        {
            // A linear function of latitude and altitude. For example, latitude 60 and altitude
            // 200 give 4835 − 3456 − 180 = 1199, and a plot with both values at 0 gets 4835.
            return 4835.0 - (57.6f * this.Latitude) - (0.9f * this.Altitude);
        }

        #region DbQuery
        /// <summary>
        /// Builds plot site data from a reference-unit entity and its cell. The cell may be null,
        /// and region-derived flags come from the ipak region row whenever one is given.
        /// </summary>
        internal SiteData(TreatmentUnit treatmentUnit, CellEntity cellEntity, ReferenceUnitEntity refUnit, IpakRegionEntity? ipakRegion)
        {
            #region InitializeInstanceProperties
            Saplings = new SpeciesCollection();
            AgeToBH = new SpeciesCollection();
            CoordinatesSweref99 = new();
            CoordinatesRT90 = new();
            _positions = new SitePositionCollection();
            double? siteIndex = null;
            double? siteIndexH = null;
            double? siteIndex2 = null;

            // Codes that fail validation fall back to Unknown or Undefined defaults instead of
            // throwing; only PartOfSweden from the ipak row throws.
            siteIndex = refUnit.SiteIndex.ToNullableDouble();
            SpeciesGroupCode siteIndexSpecies = refUnit.DominantSpeciesCode.ToValidEnumOrDefault(SpeciesGroupCode.Unknown);

            // A management site index on the stand object takes precedence over the reference
            // unit's best-method value.
            if (treatmentUnit.StandObjectData?.SiteIndexManagement == null)
            {
                SiteIndexManagement = refUnit.SiteIndexBestMethod.ToNullableDouble();
            }
            else
            {
                SiteIndexManagement = treatmentUnit.StandObjectData.SiteIndexManagement.Value;
            }
            County = cellEntity?.DirectCountyCode.ToValidEnumOrDefault(CountyCode.Undefined) ?? CountyCode.Undefined;
            Latitude = Convert.ToDouble(refUnit.Latitude);
            Altitude = Convert.ToDouble(refUnit.Altitude);
            VegetationTypeCode = refUnit.VegetationTypeCode.ToValidEnumOrDefault(VegetationType.Unknown);
            GroundLayer = refUnit.GroundLayerCode.ToValidEnumOrNull<GroundLayerType>();
            // Lichen vegetation overrides any stored ground layer; a missing layer becomes
            // FreshMoss.
            GroundLayer = AdjustBottomLayerForLichenType(VegetationTypeCode, GroundLayer);
            Ditch = refUnit.Ditch ?? false;

            EastCoordinate = cellEntity?.GPSEast;
            NorthCoordinate = cellEntity?.GpsNorth;


            float? impedimentFraction = refUnit.ImpedimentFraction;
            ImpedimentFraction = impedimentFraction.HasValue ? (double)impedimentFraction.Value : null;
            // A plot without a positive site index and without a stored fraction counts as all
            // impediment.
            if (refUnit.SiteIndex <= 0.0f && !ImpedimentFraction.HasValue)
            {
                ImpedimentFraction = 1.0f;
            }

            SoilMoistCode = refUnit.SoilMoistCode.ToValidEnumOrDefault(SoilMoistureType.Unknown);
            DistanceToCoast = refUnit.DistanceToCoast;
            GroundWater = refUnit.GroundWaterCode.ToValidEnumOrNull<SoilWaterCode>();
            Climate = refUnit.ClimateCode.ToValidEnumOrDefault(ClimateCode.Other);
            Description = cellEntity?.Description;
            Peat = refUnit.Peat ?? false;
            // The peat flag forces a Peat texture. Peat is then recomputed from the texture, so a
            // stored Peat texture code also makes Peat true.
            Texture = Peat ? TextureType.Peat : refUnit.TextureCode.ToValidEnumOrNull<TextureType>();
            Peat = Texture == TextureType.Peat;
            Split = refUnit.Split ?? false;
            SeedTrees = refUnit.SeedTrees;
            CoordinateType = cellEntity?.CoordinateTypeCode.ToValidEnumOrDefault(CoordinateType.Other) ?? CoordinateType.Other;
            MaturityClass = refUnit.MaturityClassCode.ToValidEnumOrDefault(MaturityClassRISType.Unknown);

            siteIndexH = refUnit.SiteIndexH;

            Damage = refUnit.Damage;
            _humidity = refUnit.Humidity;

            float? fieldEstBa = refUnit.FieldEstimatedBasalArea;
            FieldEstimatedBasalArea = fieldEstBa.HasValue ? (double)fieldEstBa.Value : null;

            _meanAgeTotal = refUnit.MeanAgeTotal.ToNullableDouble();
            _meanAgeBH = refUnit.MeanAgeBreastHeight.ToNullableDouble();
            InitialMeanHeightArithmetic = refUnit.MeanHeightArithmetic.ToNullableDouble();

            Slope = refUnit.SlopeTypeCode.ToValidEnumOrNull<SlopeType>();
            SlopeDirection = refUnit.SlopeDirectionCode.ToValidEnumOrNull<SlopeDirection>();
            SoilDepth = refUnit.SoilDepthCode.ToValidEnumOrNull<SoilDepth>();
            Surface = refUnit.Surface.ToValidEnumOrNull<SurfaceType>();
            SoilBearingCapacity = refUnit.SoilBearingCapacity.ToValidEnumOrNull<SoilBearingCapacityType>();
            siteIndex2 = refUnit.SiteIndex2.ToNullableDouble();

            #endregion
            // An ipak region row supplies the part of Sweden and every region flag ready-made, so
            // nothing is derived from county or climate.
            if (ipakRegion != null)
            {
                // The stored region is cleared, but the Region getter derives it again from County
                // on the next read when County is defined.
                Region = null;
                // Throws when the stored part of Sweden is not a valid enum value.
                PartOfSweden = ipakRegion.PartOfSweden.ToValidEnumOrThrow<PartOfSweden>("ipakRegion.PartOfSweden");
                _isSouthEast = ipakRegion.SouthEast;
                _isReg5 = ipakRegion.Region5;
                _isNearCoast = ipakRegion.Coast;
                Gotland = ipakRegion.Gotland;
                _isContinentalClimate = ipakRegion.Continental;
                _isMaritimeClimate = ipakRegion.Maritime;
            }
            else
            {
                // Without a region row, the flags are derived from the cell's county region, the
                // county and the climate code. PartOfSweden keeps its default when no region is
                // found.
                Region = cellEntity?.DirectCountyCodeNavigation?.Region.ToValidEnumOrNull<RegionCode2009>();
                if (Region != null)
                {
                    PartOfSweden = RegionConverter.ConvertRegionToPartOfSweden(Region.Value);
                }
                _isSouthEast = getSouthEastFromCounty(County);
                _isReg5 = Region == RegionCode2009.Reg5;
                if (DistanceToCoast != null)
                {
                    _isNearCoast = DistanceToCoast.Value < 50;
                }

                Gotland = County == CountyCode.I;
                _isContinentalClimate = Climate.IsContinentalClimate();
                _isMaritimeClimate = Climate.IsMaritime();
            }

            // Must run after VegetationTypeCode is set; the herb flag it sets is passed to
            // initSiteIndex.
            initDerivedVariables(out _isHerb, out _isRich, out _isPoor);

            TemperatureSum = temperatureSum();
            setCoordinates(treatmentUnit);
            // Gets the secondary site index and the current land use, so a non-productive unit
            // ends up with site index 8.
            _siteIndexManager = initSiteIndex(siteIndexSpecies, siteIndex, siteIndexH, Altitude, Latitude,
                _isContinentalClimate, _isHerb, SoilMoistCode, County, siteIndex2, treatmentUnit.CurrentLandUseCode);
            // Computed from the manager's possibly substituted species and index, not from the raw
            // row values.
            Bonitet = CommonForestModels.Bonitet.GetSiteIndexM3SK(
                SiteIndexSpecies, SiteIndex, PartOfSweden, Altitude, VegetationTypeCode);
        }

        /// <summary>
        /// Reads plot site data from a data record by column position. Every column is checked for
        /// DBNull before it is read, except the precomputed region columns.
        /// </summary>
        internal SiteData(TreatmentUnit treatmentUnit, IDataRecord recSiteData)
        {
            #region InitializeInstanceProperties
            Saplings = new SpeciesCollection();
            AgeToBH = new SpeciesCollection();
            CoordinatesSweref99 = new();
            CoordinatesRT90 = new();
            _positions = new SitePositionCollection();
            double? siteIndex = null;
            double? siteIndexH = null;
            double? siteIndex2 = null;
            SpeciesGroupCode siteIndexSpecies = SpeciesGroupCode.Unknown;


            // Column 7 is the site index and column 8 its species; a missing species stays
            // Unknown, which initSiteIndex turns into spruce.
            if (!recSiteData.IsDBNull(7))
            {
                siteIndex = recSiteData.GetFloat(7);
            }

            if (!recSiteData.IsDBNull(8))
            {
                siteIndexSpecies = (SpeciesGroupCode)recSiteData.GetInt32(8);
            }

            // The stand object's management site index wins; column 55 is used only without it.
            if (treatmentUnit.StandObjectData is { SiteIndexManagement: not null })
            {
                SiteIndexManagement = treatmentUnit.StandObjectData.SiteIndexManagement.Value;
            }
            else if (!recSiteData.IsDBNull(55))
            {
                SiteIndexManagement = recSiteData.GetFloat(55);
            }

            if (!recSiteData.IsDBNull(4))
            {
                County = (CountyCode)recSiteData.GetInt32(4);
            }
            if (!recSiteData.IsDBNull(5))
            {
                Latitude = recSiteData.GetFloat(5);
            }

            if (!recSiteData.IsDBNull(6))
            {
                Altitude = recSiteData.GetFloat(6);
            }

            if (!recSiteData.IsDBNull(15))
            {
                VegetationTypeCode = (VegetationType)recSiteData.GetInt32(15);
            }

            if (!recSiteData.IsDBNull(29))
            {
                GroundLayer = (GroundLayerType)recSiteData.GetInt32(29);
            }

            // Applied even when column 29 is null, so the ground layer always ends up non-null.
            GroundLayer = AdjustBottomLayerForLichenType(VegetationTypeCode, GroundLayer);

            if (!recSiteData.IsDBNull(18))
            {
                Ditch = recSiteData.GetBoolean(18);
            }

            if (!recSiteData.IsDBNull(2))
            {
                EastCoordinate = Convert.ToDouble(recSiteData.GetValue(2));
            }

            if (!recSiteData.IsDBNull(3))
            {
                NorthCoordinate = Convert.ToDouble(recSiteData.GetValue(3));
            }

            if (!recSiteData.IsDBNull(9))
            {
                ImpedimentFraction = recSiteData.GetFloat(9);
            }

            // A zero or negative site index in column 7 with no impediment fraction in column 9
            // marks the plot as all impediment.
            if (!recSiteData.IsDBNull(7) && recSiteData.GetFloat(7) <= 0f)
            {
                if (ImpedimentFraction.HasValue == false)
                {
                    ImpedimentFraction = 1.0;
                }
            }

            if (!recSiteData.IsDBNull(14))
            {
                SoilMoistCode = (SoilMoistureType)recSiteData.GetInt32(14);
            }

            if (!recSiteData.IsDBNull(24))
            {
                DistanceToCoast = recSiteData.GetInt32(24);
            }

            if (!recSiteData.IsDBNull(25))
            {
                GroundWater = (SoilWaterCode)recSiteData.GetInt32(25);
            }

            if (!recSiteData.IsDBNull(26))
            {
                Climate = (ClimateCode)recSiteData.GetInt32(26);
            }

            if (!recSiteData.IsDBNull(27))
            {
                Description = recSiteData.GetValue(27).ToString();
            }

            if (!recSiteData.IsDBNull(13))
            {
                Peat = recSiteData.GetBoolean(13);
            }

            // Peat overrides the texture column. Peat is then recomputed from the texture, so a
            // stored Peat texture also sets the flag.
            if (Peat)
            {
                Texture = TextureType.Peat;
            }
            else if (!recSiteData.IsDBNull(30))
            {
                Texture = (TextureType)recSiteData.GetInt32(30);
            }

            Peat = Texture == TextureType.Peat;

            if (!recSiteData.IsDBNull(33))
            {
                Split = recSiteData.GetBoolean(33);
            }

            if (!recSiteData.IsDBNull(36))
            {
                SeedTrees = recSiteData.GetInt32(36);
            }

            // A null coordinate type becomes Other and a null maturity class becomes Unknown; the
            // other nullable columns simply stay unset.
            if (recSiteData.IsDBNull(34))
            {
                CoordinateType = CoordinateType.Other;
            }
            else
            {
                CoordinateType = (CoordinateType)recSiteData.GetInt32(34);
            }

            if (recSiteData.IsDBNull(35))
            {
                MaturityClass = MaturityClassRISType.Unknown;
            }
            else
            {
                MaturityClass = (MaturityClassRISType)recSiteData.GetInt32(35);
            }

            if (!recSiteData.IsDBNull(37))
            {
                siteIndexH = Convert.ToDouble(recSiteData.GetValue(37));
            }

            // Damage and humidity pass through Convert.ToInt16, so values outside the Int16 range
            // throw.
            if (!recSiteData.IsDBNull(39))
            {
                Damage = Convert.ToInt16(recSiteData.GetValue(39));
            }

            if (!recSiteData.IsDBNull(38))
            {
                _humidity = Convert.ToInt16(recSiteData.GetValue(38));
            }

            if (!recSiteData.IsDBNull(20))
            {
                FieldEstimatedBasalArea = recSiteData.GetFloat(20);
            }

            if (!recSiteData.IsDBNull(10))
            {
                _meanAgeTotal = Convert.ToDouble(recSiteData.GetValue(10));
            }

            if (!recSiteData.IsDBNull(11))
            {
                _meanAgeBH = Convert.ToDouble(recSiteData.GetValue(11));
            }

            if (!recSiteData.IsDBNull(23))
            {
                InitialMeanHeightArithmetic = Convert.ToDouble(recSiteData.GetValue(23));
            }

            if (!recSiteData.IsDBNull(51))
            {
                Slope = (SlopeType)recSiteData.GetInt32(51);
            }

            if (!recSiteData.IsDBNull(52))
            {
                SlopeDirection = (SlopeDirection)recSiteData.GetInt32(52);
            }

            if (!recSiteData.IsDBNull(53))
            {
                SoilDepth = (SoilDepth)recSiteData.GetInt32(53);
            }

            if (!recSiteData.IsDBNull(56))
            {
                Surface = (SurfaceType)recSiteData.GetInt32(56);
            }

            if (!recSiteData.IsDBNull(57))
            {
                SoilBearingCapacity = (SoilBearingCapacityType)recSiteData.GetInt32(57);
            }

            if (!recSiteData.IsDBNull(54))
            {
                siteIndex2 = Convert.ToDouble(recSiteData.GetValue(54));
            }
            #endregion
            // A non-null column 40 means the region flags were precomputed. Columns 41 to 47 are
            // then read without null checks, so they must all be filled whenever column 40 is.
            if (!recSiteData.IsDBNull(40))
            {
                Region = null;
                // Region is cleared as in the entity constructor; reading Region later can still
                // derive it from County.
                PartOfSweden = (PartOfSweden)recSiteData.GetInt32(41);
                _isSouthEast = recSiteData.GetBoolean(47);
                _isReg5 = recSiteData.GetBoolean(45);
                _isNearCoast = recSiteData.GetBoolean(44);
                Gotland = recSiteData.GetBoolean(46);
                _isContinentalClimate = recSiteData.GetBoolean(43);
                _isMaritimeClimate = recSiteData.GetBoolean(42);
            }
            else
            {
                // Without precomputed flags, the region comes from column 21 and the flags are
                // derived from the county, the distance to the coast and the climate code.
                if (!recSiteData.IsDBNull(21))
                {
                    Region = (RegionCode2009)recSiteData.GetInt32(21);
                    PartOfSweden = RegionConverter.ConvertRegionToPartOfSweden(Region.Value);
                }

                _isSouthEast = getSouthEastFromCounty(County);
                _isReg5 = Region == RegionCode2009.Reg5;
                if (DistanceToCoast != null)
                {
                    _isNearCoast = DistanceToCoast.Value < 50;
                }

                Gotland = County == CountyCode.I;
                _isContinentalClimate = Climate.IsContinentalClimate();
                _isMaritimeClimate = Climate.IsMaritime();
            }

            // The same ordered tail as the other database constructors: vegetation flags,
            // temperature sum, coordinates, site index manager, then Bonitet.
            initDerivedVariables(out _isHerb, out _isRich, out _isPoor);

            TemperatureSum = temperatureSum();
            setCoordinates(treatmentUnit);
            _siteIndexManager = initSiteIndex(siteIndexSpecies, siteIndex, siteIndexH, Altitude, Latitude,
                _isContinentalClimate, _isHerb, SoilMoistCode, County, siteIndex2, treatmentUnit.CurrentLandUseCode);
            Bonitet = CommonForestModels.Bonitet.GetSiteIndexM3SK(
                SiteIndexSpecies, SiteIndex, PartOfSweden, Altitude, VegetationTypeCode);

        }
        /// <summary>
        /// Builds plot site data from an inventory reference unit. Only the first site data record,
        /// the first inventory plot of the stand object and the first reference tree are used.
        /// </summary>
        internal SiteData(TreatmentUnit treatmentUnit, InvReferenceUnitEntity invReferenceUnit)
        {
            // First throws when any of the three collections is empty, so each must hold at least
            // one element.
            var p = invReferenceUnit.InvReferenceUnitSiteData.First();
            var plot = invReferenceUnit.InventoryTreatmentUnit.InvStandObject.InventoryPlots.First();
            var tree = invReferenceUnit.InvReferenceUnitTrees.First();

            #region InitializeInstanceProperties
            Saplings = new SpeciesCollection();
            AgeToBH = new SpeciesCollection();
            CoordinatesSweref99 = new();
            CoordinatesRT90 = new();
            _positions = new SitePositionCollection();
            double? siteIndex = null;
            SpeciesGroupCode siteIndexSpecies;

            // A missing site index stays null, and initSiteIndex later replaces it with the county
            // default.
            siteIndex = invReferenceUnit.SiteIndex ?? (double?)null;
            siteIndexSpecies = p.DominantSpeciesCode.ToValidEnumOrDefault(SpeciesGroupCode.Unknown);

            {
                // Only a stand object value sets SiteIndexManagement here; otherwise it stays
                // null.
                if (treatmentUnit.StandObjectData is { SiteIndexManagement: { } })
                {
                    SiteIndexManagement =
                        treatmentUnit.StandObjectData.SiteIndexManagement.Value;
                }
            }

            County = invReferenceUnit.InventoryTreatmentUnit.InvStandObject.StandObject.CountyCode.ToValidEnumOrDefault(CountyCode.Undefined);
            // A plot without latitude or altitude gets 0, which then enters the temperature sum
            // and the site index set-up.
            Latitude = plot.Latitude ?? 0;
            Altitude = plot.Altitude ?? 0;
            VegetationTypeCode = p.VegetationTypeCode.ToValidEnumOrDefault(VegetationType.Unknown);
            GroundLayer = p.GroundLayerCode.ToValidEnumOrNull<GroundLayerType>();
            GroundLayer = AdjustBottomLayerForLichenType(VegetationTypeCode, GroundLayer);
            Ditch = p.Ditch ?? false;

            EastCoordinate = invReferenceUnit.GPSCordEast is { } gpsCordEast ? (double)gpsCordEast : (double?)null;
            NorthCoordinate = invReferenceUnit.GPSCordNorth is { } gpsCordNorth ? (double)gpsCordNorth : (double?)null;

            // The stored value is a percentage; for example, 25 gives a fraction of 0.25.
            ImpedimentFraction = invReferenceUnit.ImpedimentPercentage is { } impedimentPercentage
                ? impedimentPercentage * 0.01
                : (double?)null;

            // With no stored percentage, the fraction becomes 1.0 only for a known site index of
            // zero or below; otherwise it stays null.
            ImpedimentFraction ??= (siteIndex == null || !(siteIndex <= 0.0)) ? (double?)null : 1.0;

            DistanceToCoast = plot.DistancetoCoast;
            SoilMoistCode = p.SoilMoistCode.ToValidEnumOrDefault(SoilMoistureType.Unknown);
            GroundWater = p.LaterW.ToValidEnumOrNull<SoilWaterCode>();
            Climate = invReferenceUnit.ClimateCode.ToValidEnumOrDefault(ClimateCode.Other);
            // The plot number stands in the free-text description.
            Description = invReferenceUnit.PlotNr.ToString();
            Peat = p.Peat ?? false;
            Texture = Peat ? TextureType.Peat : p.TextureCode.ToValidEnumOrNull<TextureType>();
            Peat = Texture == TextureType.Peat;
            Split = p.Split ?? false;
            SeedTrees = null;

            // Inventory plots always count as GPS positioned, whatever the source of their
            // coordinates.
            CoordinateType = CoordinateType.GPS;

            MaturityClass = invReferenceUnit.InventoryTreatmentUnit.InvStandObject.StandObject.MaturityClass.ToValidEnumOrDefault(MaturityClassRISType.Unknown);

            // Inventory data never carries a height-based or secondary site index, total age,
            // humidity or field basal area, so these stay null.
            double? siteIndexH = null;

            Damage = p.DamagePercentage;
            _humidity = null;
            FieldEstimatedBasalArea = null;

            _meanAgeTotal = null;
            _meanAgeBH = tree.MeanAgeBreastHeight is { } meanAgeBreastHeight ? (double)meanAgeBreastHeight : (double?)null;
            InitialMeanHeightArithmetic = null;

            // A missing or invalid slope becomes UpToTen instead of null.
            Slope = p.Slope.ToValidEnumOrDefault(SlopeType.UpToTen);
            SlopeDirection = p.Direction.ToValidEnumOrNull<SlopeDirection>();
            SoilDepth = p.SoilDepth.ToValidEnumOrNull<SoilDepth>();
            Surface = null;
            SoilBearingCapacity = null;
            double? siteIndex2 = null;

            #endregion

            // The region comes from the stand object's county; without one, Region falls back to
            // deriving it from County on read.
            var regionCode = invReferenceUnit.InventoryTreatmentUnit.InvStandObject.StandObject.County?.Region;
            if (regionCode is {} regionCodeValue)
            {
                Region = (RegionCode2009)regionCodeValue;
                PartOfSweden = RegionConverter.ConvertRegionToPartOfSweden(Region.Value);
            }
            _isSouthEast = getSouthEastFromCounty(County);
            _isReg5 = Region == RegionCode2009.Reg5;
            if (DistanceToCoast is {} dtc)
            {
                _isNearCoast = dtc < 50;
            }

            Gotland = County == CountyCode.I;
            _isContinentalClimate = Climate.IsContinentalClimate();
            _isMaritimeClimate = Climate.IsMaritime();

            initDerivedVariables(out _isHerb, out _isRich, out _isPoor);

            // The same ordered tail as the other constructors, so Bonitet reflects the site index
            // after any county-default substitution.
            TemperatureSum = temperatureSum();
            setCoordinates(treatmentUnit);
            _siteIndexManager = initSiteIndex(siteIndexSpecies, siteIndex, siteIndexH, Altitude, Latitude,
                _isContinentalClimate, _isHerb, SoilMoistCode, County, siteIndex2, treatmentUnit.CurrentLandUseCode);
            Bonitet = CommonForestModels.Bonitet.GetSiteIndexM3SK(
                SiteIndexSpecies, SiteIndex, PartOfSweden, Altitude, VegetationTypeCode);
        }

        /// <summary>
        /// Initializes new instance of site data based on input from query.
        /// </summary>
        /// <param name="treatmentUnit"></param>
        /// <param name="cellRow"></param>
        /// <param name="referenceUnitRow"></param>
        public SiteData(TreatmentUnit treatmentUnit, CellEntity cellRow, ReferenceUnitEntity referenceUnitRow)
        {
            #region InitializeInstanceProperties
            Saplings = new SpeciesCollection();
            AgeToBH = new SpeciesCollection();
            CoordinatesSweref99 = new();
            CoordinatesRT90 = new();
            _positions = new SitePositionCollection();

            // Site index, latitude, altitude and climate must be valid: ValidOrThrow and
            // ToValidEnumOrThrow throw instead of substituting a default.
            double siteIndex = referenceUnitRow.SiteIndex.ValidOrThrow<double>("referenceUnitRow.SiteIndex");
            double? siteIndexH = null;
            double? siteIndex2 = null;
            SpeciesGroupCode siteIndexSpecies = referenceUnitRow.DominantSpeciesCode.ToValidEnumOrDefault(SpeciesGroupCode.Unknown);

            // A null county code leaves County at its enum default.
            if (cellRow.DirectCountyCode != null)
            {
                County = (CountyCode)cellRow.DirectCountyCode.Value;
            }
            Latitude = referenceUnitRow.Latitude.ValidOrThrow<double>("referenceUnitRow.Latitude");
            Altitude = referenceUnitRow.Altitude.ValidOrThrow<double>("referenceUnitRow.Altitude");
            VegetationTypeCode = referenceUnitRow.VegetationTypeCode.ToValidEnumOrDefault(VegetationType.Unknown);
            GroundLayer = referenceUnitRow.GroundLayerCode.ToValidEnumOrNull<GroundLayerType>();
            GroundLayer = AdjustBottomLayerForLichenType(VegetationTypeCode, GroundLayer);
            Ditch = referenceUnitRow.Ditch ?? false;
            if (cellRow.GPSEast != null)
            {
                EastCoordinate = cellRow.GPSEast;
            }

            if (cellRow.GpsNorth != null)
            {
                NorthCoordinate = cellRow.GpsNorth;
            }

            // Unlike the other database constructors, no impediment fallback to 1.0 applies here,
            // and Peat is not recomputed from the texture.
            float? impedimentFraction = referenceUnitRow.ImpedimentFraction;
            ImpedimentFraction = impedimentFraction != null ? (double)impedimentFraction.Value : null;
            Peat = referenceUnitRow.Peat ?? false;
            SoilMoistCode = referenceUnitRow.SoilMoistCode.ToValidEnumOrDefault(SoilMoistureType.Unknown);
            DistanceToCoast = referenceUnitRow.DistanceToCoast;
            GroundWater = referenceUnitRow.GroundWaterCode.ToValidEnumOrNull<SoilWaterCode>();
            Climate = referenceUnitRow.ClimateCode.ToValidEnumOrThrow<ClimateCode>("referenceUnitRow.ClimateCode");
            Description = cellRow.Description ?? string.Empty;
            Texture = Peat ? TextureType.Peat : referenceUnitRow.TextureCode.ToValidEnumOrNull<TextureType>();
            Split = referenceUnitRow.Split ?? false;
            SeedTrees = referenceUnitRow.SeedTrees;
            CoordinateType = cellRow.CoordinateTypeCode.ToValidEnumOrDefault(CoordinateType.Other);
            MaturityClass = referenceUnitRow.MaturityClassCode.ToValidEnumOrDefault(MaturityClassRISType.Unknown);
            Damage = referenceUnitRow.Damage;
            _humidity = referenceUnitRow.Humidity;

            float? fieldEstBa = referenceUnitRow.FieldEstimatedBasalArea;
            FieldEstimatedBasalArea = fieldEstBa != null ? (double)fieldEstBa.Value : null;
            _meanAgeTotal = referenceUnitRow.MeanAgeTotal is { } meanAgeTotal ? (double)meanAgeTotal : (double?)null;
            _meanAgeBH = referenceUnitRow.MeanAgeBreastHeight is { } meanAgeBreastHeight ? (double)meanAgeBreastHeight : (double?)null;
            InitialMeanHeightArithmetic = referenceUnitRow.MeanHeightArithmetic is { } meanHeightArithmetic ? (double)meanHeightArithmetic : (double?)null;
            this.Slope = referenceUnitRow.SlopeTypeCode.ToValidEnumOrNull<SlopeType>();

            SlopeDirection = referenceUnitRow.SlopeDirectionCode.ToValidEnumOrNull<SlopeDirection>();
            SoilDepth = referenceUnitRow.SoilDepthCode.ToValidEnumOrNull<SoilDepth>();
            Surface = referenceUnitRow.Surface.ToValidEnumOrNull<SurfaceType>();
            SoilBearingCapacity = referenceUnitRow.SoilBearingCapacity.ToValidEnumOrNull<SoilBearingCapacityType>();

            siteIndexH = referenceUnitRow.SiteIndexH;
            siteIndex2 = referenceUnitRow.SiteIndex2 is { } siteIndex2Value ? (double)siteIndex2Value : (double?)null;
            #endregion

            {
                {
                    {
                        // Region is always derived from the county here; no stored region is
                        // consulted.
                        Region = County.ToRegionCode2009();
                        PartOfSweden = RegionConverter.ConvertRegionToPartOfSweden(Region.Value);
                        _isSouthEast = getSouthEastFromCounty(County);
                        _isReg5 = Region == RegionCode2009.Reg5;
                        if (DistanceToCoast != null)
                        {
                            _isNearCoast = DistanceToCoast.Value < 50;
                        }

                        Gotland = County == CountyCode.I;
                        _isContinentalClimate = Climate.IsContinentalClimate();
                        _isMaritimeClimate = Climate.IsMaritime();
                    }
                }

                // Must follow the vegetation and climate assignments, because initSiteIndex reads
                // the herb and continental flags.
                initDerivedVariables(out _isHerb, out _isRich, out _isPoor);

                TemperatureSum = temperatureSum();
                setCoordinates(treatmentUnit);
                _siteIndexManager = initSiteIndex(siteIndexSpecies, siteIndex, siteIndexH, Altitude, Latitude, _isContinentalClimate, _isHerb, SoilMoistCode, County, siteIndex2, treatmentUnit.CurrentLandUseCode);
                Bonitet = CommonForestModels.Bonitet.GetSiteIndexM3SK(
                    SiteIndexSpecies, SiteIndex, PartOfSweden, Altitude, VegetationTypeCode);
            }
        }

        #endregion

        /// <summary>
        /// Goes through the validating setter, so a value outside [0, 1] throws and leaves the old
        /// fraction in place.
        /// </summary>
        public void UpdateImpedimentFraction(double? impedimentFraction)
        {
            ImpedimentFraction = impedimentFraction;
        }

        /// <summary>
        /// Passes this instance to the given function's AssignYears; nothing here checks for null.
        /// </summary>
        private void initAgeToBH(IAgeToBreastHeight ageToBhFunc)
        {
            ageToBhFunc.AssignYears(this);
        }

        private bool getSouthEastFromCounty(CountyCode county)
        {
            // True for county O, county H and the counties K, L, M and N (the letters J to N).
            return county == CountyCode.O || county == CountyCode.K || county == CountyCode.L || county == CountyCode.M || county == CountyCode.N || county == CountyCode.H;
        }

        /// <summary>
        /// Gets a copy of the site index manager.
        /// </summary>
        /// <returns></returns>
        internal SiteIndexManager getCopyOfSiteIndexManager()
        {
            // Returns what Clone yields instead of the field itself.
            return (SiteIndexManager)_siteIndexManager.Clone();
        }

        private void initDerivedVariables(out bool isHerb, out bool isRich, out bool isPoor)
        {
            // All three flags come from the vegetation type alone.
            isHerb = VegetationTypeCode.IsHerb();
            isRich = VegetationTypeCode.IsRich();
            isPoor = VegetationTypeCode.IsPoor();
        }

        private void setCoordinates(TreatmentUnit? treatmentUnit)
        {
            // Given coordinates take precedence, then the treatment unit's polygon centre, then a
            // position computed from longitude and latitude.
            if (EastCoordinate.HasValue && NorthCoordinate.HasValue)
            {
                initializeCoordinates((float)EastCoordinate.Value, (float)NorthCoordinate.Value);
            }
            else if (treatmentUnit is { PolygonCenter: { } })
            {
                // The polygon centre is written back into EastCoordinate and NorthCoordinate, so
                // the stand reports it as its own position.
                EastCoordinate = treatmentUnit.PolygonCenter.Value.X;
                NorthCoordinate = treatmentUnit.PolygonCenter.Value.Y;
                initializeCoordinates((float)EastCoordinate.Value, (float)NorthCoordinate.Value);
            }
            else
            {
                // Without a known longitude, a fixed value of 16.525 is used and stored. Both
                // projections are then computed from it and the current Latitude.
                Longitude ??= 16.525;
                CoordinatesRT90 = GISHelpers.Rt9025gonVFromFromLongLat(Longitude.Value, Latitude);
                CoordinatesSweref99 = GISHelpers.Sweref99TMFromFromLongLat(Longitude.Value, Latitude);
            }
        }

        /// <summary>
        /// The float parameters keep a resolution of 0.5 for values between 4,194,304 and
        /// 8,388,608, such as a northing of 7,151,344.
        /// </summary>
        private void initializeCoordinates(float eastCoordinate, float northCoordinate)
        {
            PointF p = new PointF(eastCoordinate, northCoordinate);
            CoordinatesRT90 = CoordinateTransformer.ToRt90(p);
            CoordinatesSweref99 = CoordinateTransformer.ToSweref99(p);
            // Only the longitude is refreshed from the SWEREF99 point; Latitude keeps the value
            // set by the constructor.
            double longitude2 = GISHelpers.LatLongFromSweref99TM(CoordinatesSweref99).X;
            Longitude = longitude2;
        }

        /// <summary>
        /// Normalises the site index inputs before building the manager, so the manager always
        /// receives a species and a numeric index.
        /// </summary>
        private static SiteIndexManager initSiteIndex(SpeciesGroupCode siteIndexSpecies, double? siteIndex, double? siteIndexH, double altitude, double latitude, bool isContinentalClimate, bool isHerb, SoilMoistureType soilMoisture, CountyCode county, double? siteIndex2 = null, LandUseCode landUseCode = LandUseCode.ForestProductive)
        {
            // An Unknown species is treated as spruce.
            if (siteIndexSpecies == SpeciesGroupCode.Unknown)
            {
                siteIndexSpecies = SpeciesGroupCode.Spruce;
            }

            // A missing index becomes 0, which triggers the county default below.
            siteIndex ??= 0;
            // A species other than pine or spruce has its index converted; the ref call can change
            // the species too.
            if (siteIndexSpecies != SpeciesGroupCode.Spruce && siteIndexSpecies != SpeciesGroupCode.Pine)
            {
                siteIndex = SiteIndexConversion.ConvertToPineOrSpruceFromOther(ref siteIndexSpecies, siteIndex.Value, true);
            }

            // A zero or missing index takes the county's default index. The county's species is
            // used only when the species is still Unknown at this point.
            if (siteIndex < double.Epsilon)
            {
                CountyData county2 = CountyData.GetDefaultCountyData(county);
                siteIndexSpecies = ((siteIndexSpecies == SpeciesGroupCode.Unknown) ? county2.SiteIndexSpecies : siteIndexSpecies);
                siteIndex = county2.SiteIndex;
            }
            
            // A non-productive land use always gets site index 8, whatever was given or derived.
            if (landUseCode == LandUseCode.ForestNonProductive)
            {
                siteIndex = 8;
            }
            // The height-based and secondary indices pass through unchanged, even when the main
            // index was substituted.
            SiteIndexManager siteIndexManager = new SiteIndexManager(siteIndexSpecies, siteIndex.Value, siteIndexH, altitude, latitude, isContinentalClimate, isHerb, soilMoisture, siteIndex2);
            return siteIndexManager;
        }
    }
}
