/*
 * Holds the site description of one forest unit (location, climate, soil, vegetation, coordinates
 * and site index) and builds it in four ways: from explicit values, by weight-averaging the site
 * data of a treatment unit's prediction units, from a data record read by column position, and
 * from a pair of typed dataset rows. The constructors first fill the raw fields and then derive
 * dependent values in a set order: vegetation and climate flags, temperature sum, the
 * SiteIndexManager behind the site-index properties other than SiteIndexManagement, projected
 * coordinates, and Bonitet. Initial total age is normally filled afterwards by
 * UpdateInitialAgeTotalOnPredictionUnit or UpdateInitialAgeTotalOnTreatmentUnit, once per-species
 * ages to breast height have been assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.GIS;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Site description shared by prediction units and treatment units. Most properties have
    /// private setters and are fixed once a constructor finishes. Latitude, Longitude,
    /// MaturityClass, Split and InitialB3MeanAgeTotal stay publicly settable, but changing Latitude
    /// afterwards does not recompute TemperatureSum, the coordinates or the site index, which were
    /// all derived from it during construction.
    /// </summary>
    [Description("Site Data")]
    [HelpPage("Site_Data", HelpPageType.Html)]
    public class SiteData
    {
        /// <summary>
        /// Species that was used to define site index on majority of the plots
        /// </summary>
        [Description("Species that was used to define site index on majority of the plots")]
        [DisplayName("Site Index Species")]
        [DisplayNameShort("SI species")]
        public SpeciesGroupCode SiteIndexSpecies => _siteIndexManager.GetOriginalSiteIndexSpecies();

        /// <summary>
        /// Species that was defined as Regeneration species in StandObject
        /// </summary>
        [Description("Species that was defined as Regeneration species in StandObject")]
        [DisplayName("Regeneration Species")]
        [DisplayNameShort("Reg. species")]
        [Browsable(false)]
        public SpeciesGroupCode RegenerationSpecies { get; private set; }

        /// <summary>
        /// Site Index As Determined From Site Variables (SIS)
        /// </summary>
        [Description("Site Index As Determined From Site Variables (SIS)")]
        [Unit("H100 m")]
        [DisplayName("SIS")]
        [DisplayNameShort("SIS")]
        [NumberOfDecimals(2)]
        public double SiteIndex => _siteIndexManager.GetOriginalSiteIndexSis();

        /// <summary>
        /// Site index according to observed height growth or site index equations (SIH)
        /// </summary>
        [Browsable(false)]
        [Description("Site index according to observed height growth or site index equations (SIH)")]
        [Unit("H100 m")]
        [DisplayName("SIH")]
        [DisplayNameShort("SIH")]
        public double? SiteIndexH => _siteIndexManager.GetOriginalSiteIndexSih();

        /// <summary>
        /// Site index for pine (SIS)
        /// </summary>
        [Description("Site index for pine (SIS)")]
        [Unit("H100 m")]
        [DisplayName("Site Index Pine (SIS)")]
        [DisplayNameShort("SI pine (SIS)")]
        [Browsable(false)]
        public double SiteIndexPine => _siteIndexManager.GetSiteIndexPine();

        /// <summary>
        /// Site index for spruce (SIS)
        /// </summary>
        [Description("Site index for spruce (SIS)")]
        [Unit("H100 m")]
        [DisplayName("Site Index Spruce (SIS)")]
        [DisplayNameShort("SI spruce (SIS)")]
        [Browsable(false)]
        public double SiteIndexSpruce => _siteIndexManager.GetSiteIndexSpruce();

        /// <summary>
        /// Site index to determine min final felling age, if supplied and activated.
        /// </summary>
        [Description("Site index to determine min final felling age, if supplied and activated.")]
        [Unit("H100 m")]
        [DisplayName("SI Management")]
        [DisplayNameShort("SI management")]
        [Browsable(false)]
        public double? SiteIndexManagement { get; private set; }

        /// <summary>
        /// Vegetation and climate flags set once per constructor: through the out parameters of
        /// initDerivedVariables and setClimateCodes, read from a data record, or taken as weighted
        /// majorities in the averaging constructor. Being readonly, they cannot change after
        /// construction.
        /// </summary>
        readonly bool _isContinentalClimate;
        readonly bool _isHerb;
        readonly bool _isMaritimeClimate;
        /// <summary>
        /// These three are not readonly but are only assigned in constructors. Outside the
        /// averaging constructor, _isNearCoast stays false whenever DistanceToCoast is null,
        /// because the distance test only runs when a value exists.
        /// </summary>
        private bool _isNearCoast;
        readonly bool _isPoor;
        readonly bool _isRich;
        private bool _isSouthEast;
        private bool _isReg5;
        
        /// <summary>
        /// Altitude, height above sea level
        /// </summary>
        [Description("Altitude, height above sea level")]
        [Unit("m")]
        [DisplayName("Altitude")]
        [DisplayNameShort("Alt")]
        public double Altitude { get; private set; }

        /// <summary>
        /// Climate code
        /// </summary>
        [Description("Climate code")]
        [DisplayName("Climate Code")]
        public ClimateCode Climate { get; private set; }

        /// <summary>
        /// Set from the coordType argument, from the record or cell row with CoordinateType.Other
        /// when that value is null, or copied from the first prediction unit when averaging.
        /// </summary>
        [Browsable(false)]
        public CoordinateType CoordinateType { get; private set; }

        /// <summary>
        /// County code (according to NFI 'direct' codes)
        /// </summary>
        [Description("County code (according to NFI 'direct' codes)")]
        [DisplayName("County Code")]
        [DisplayNameShort("County")]
        public CountyCode County { get; private set; }

        /// <summary>
        /// Proportion of stems with injuries. Only valid for first period, not updated in prognosis
        /// </summary>
        [Description("Proportion of stems with injuries. Only valid for first period, not updated in prognosis")]
        [Unit("%")]
        [DisplayName("Damage Level")]
        public int? Damage { get; private set; }

        /// <summary>
        /// Free text taken from the description argument, from the record column via ToString, from
        /// the cell row, or from the treatment unit in the averaging constructor; the short
        /// constructor passes "Test".
        /// </summary>
        [Browsable(false)]
        public string Description { get; private set; }

        /// <summary>
        /// Drives IsNearCoast: values below 50 make it true, so 49 is near and 50 is not. When
        /// averaging, the smallest distance among the prediction units is kept instead of a mean.
        /// </summary>
        [Browsable(false)]
        public int? DistanceToCoast { get; private set; }

        /// <summary>
        /// When averaging, true only if ditched units hold more than half the total weight; an
        /// exact half gives false.
        /// </summary>
        public bool Ditch { get; private set; }

        /// <summary>
        /// Paired with NorthCoordinate; setCoordinates projects them only when both are present,
        /// otherwise it falls back to the treatment unit's polygon centre or to longitude and
        /// latitude. In the averaging constructor each of the two is the largest value over the
        /// prediction units, taken independently of the other.
        /// </summary>
        [Browsable(true)]
        public double? EastCoordinate { get; private set; }

        /// <summary>
        /// Both projected points start empty and are filled by setCoordinates at the end of
        /// construction, except in the empty-unit branch of the averaging constructor, which
        /// returns before that call.
        /// </summary>
        [Browsable(false)]
        public PointF CoordinatesRT90 { get; private set; }

        /// <summary>
        /// If this point is still empty after setCoordinates, the averaging constructor skips its
        /// county and climate lookups.
        /// </summary>
        [Browsable(false)]
        public PointF CoordinatesSweref99 { get; private set; }

        /// <summary>
        /// Field estimated basal area, or Basal Area if field estimated basal area not is available
        /// </summary>
        [Description("Field estimated basal area, or Basal Area if field estimated basal area not is available")]
        [Unit("m2/ha")]
        [DisplayName("Basal Area (Field Estimated)")]
        [Browsable(false)]
        public double? FieldEstimatedBasalArea { get; private set; }

        /// <summary>
        /// Gotland (true/false)
        /// </summary>
        [Browsable(false)]
        public bool Gotland { get; private set; }

        /// <summary>
        /// Bottom layer code
        /// </summary>
        [Browsable(true)]
        public GroundLayerType? GroundLayer { get; private set; }

        /// <summary>
        /// Ground water code
        /// </summary>
        [Browsable(false)]
        public SoilWaterCode? GroundWater { get; private set; }

        /// <summary>
        /// Surface and SoilBearingCapacity are averaged as integer codes, and only when the
        /// weighted sum is positive, so they stay null when every unit lacks them or has code 0.
        /// </summary>
        [Browsable(false)]
        public SurfaceType? Surface { get; private set; }

        [Browsable(false)]
        public SoilBearingCapacityType? SoilBearingCapacity { get; private set; }

        /// <summary>
        /// Humidity (ranges from 0-100, where 0 is wet, 100 is dry)
        /// </summary>
        public int? Humidity => _humidity;

        /// <summary>
        /// Impediment fraction (ranges from 0-1, where 1 is 100% of the site)
        /// </summary>
        [Browsable(false)]
        public double? ImpedimentFraction
        {
            get => _impedimentFraction;
            private set
            {
                // Null clears the value. A value outside 0..1 inclusive, for example 1.2, throws a
                // plain Exception and leaves the previous value in place.
                if (!value.HasValue || (value.Value >= 0.0 && value.Value <= 1.0))
                    _impedimentFraction = value;
                else
                    throw new Exception("Invalid impediment fraction");
            }
        }

        /// <summary>
        /// Initial age, total age, unmodified
        /// </summary>
        [Browsable(false)]
        public double? InitialAgeTotal
        {
            // Written by SetInitialAgeManually and by the two UpdateInitialAgeTotal methods. It
            // stays null until one of them runs, unless the explicit-value constructor received a
            // positive meanAgeTotal.
            get; 
            private set;
        }

        /// <summary>
        /// Manually sets the age Total and Age to Breast height (these can be recalculated to each other based on species)
        /// This is used for example in Field Inventory, so the computer won't have to compute the age to breast height. Only for first period.
        /// </summary>
        /// <param name="age">The age to be set</param>
        public void SetInitialAgeManually(double? age)
        {
            // Also overwriting _meanAgeTotal makes a later UpdateInitialAgeTotalOnPredictionUnit
            // keep this age instead of deriving one from breast-height age. Passing null clears
            // both, so that method then falls back to _meanAgeBH.
            InitialAgeTotal = age;
            this._meanAgeTotal = age;
        }

        /// <summary>
        /// Replaces the regeneration species chosen at construction. The averaging constructor
        /// takes that species from the stand object data, or uses Unknown when none is given.
        /// </summary>
        public void SetRegenerationSpecies(SpeciesGroupCode regSpecies)
        {
            RegenerationSpecies = regSpecies;
        }

        /// <summary>
        /// Pre treatment backcasted mean age calculated
        /// from B3 PSP from TELDEVEX stands
        /// </summary>
        [Browsable(false)]
        public double? InitialB3MeanAgeTotal { get; set; }

        /// <summary>
        /// B3-germplasm height, arithmetic mean on felled tree heights
        /// </summary>
        [Browsable(false)]
        public double? InitialMeanHeightArithmetic { get; private set; }

        /// <summary>
        /// Latitude
        /// </summary>
        [Description("Latitude")]
        [Unit("degrees (°)")]
        [DisplayName("Latitude")]
        public double Latitude { get; set; }

        /// <summary>
        /// Longitude
        /// </summary>
        [Description("Longitude")]
        [Unit("degrees (°)")]
        [DisplayName("Longitude")]
        [Browsable(false)]
        public double? Longitude { get; set; }

        /// <summary>
        /// Cutting class or maturity class (huggningsklass) according to NFI-definition
        /// </summary>
        [Description("Cutting class or maturity class (huggningsklass) according to NFI-definition")]
        [DisplayName("Maturity Class NFI")]
        public MaturityClassRISType MaturityClass { get; set; }

        [Browsable(true)]
        public double? NorthCoordinate { get; private set; }

        /// <summary>
        /// Part of Sweden (based on latitude)
        /// </summary>
        public PartOfSweden PartOfSweden { get; private set; }

        /// <summary>
        /// True when the source says so. The record constructor also sets it when the texture code
        /// read is Peat.
        /// </summary>
        public bool Peat { get; private set; }

        /// <summary>
        /// Per-species years to breast height, indexed by species group. It is created empty and
        /// filled only when an IAgeToBreastHeight is applied through initAgeToBH.
        /// UpdateInitialAgeTotalOnPredictionUnit reads it as it stands for every tree.
        /// </summary>
        [Browsable(false)]
        public SpeciesCollection AgeToBH { get; private set; }

        /// <summary>
        /// Created empty by each constructor.
        /// </summary>
        public SpeciesCollection Saplings { get; private set; }

        /// <summary>
        /// Get a list of location-related variables close to plot centre
        /// </summary>
        /// <returns></returns>
        public SitePositionCollection GetPositions()
        {
            // Returns the field itself, not a copy, so changes the caller makes show up in
            // IsCloseToOpenArea and in any later averaging that reads this unit.
            return _positions;
        }

        /// <summary>
        /// Cached answer for IsCloseToOpenArea. While it holds no value, the answer is recomputed
        /// from _positions on every call.
        /// </summary>
        readonly bool? _isCloseToOpenArea;

        /// <summary>
        /// Check if treatment unit is considered being close to an open area.
        /// Positions are evaluated and calculation is done on the fly.
        /// </summary>
        /// <returns>True or False</returns>
        [Browsable(false)]
        public bool IsCloseToOpenArea()
        {
            return _isCloseToOpenArea ?? CheckIfCloseToOpenArea(_positions);
        }

        /// <summary>
        /// Region (defined per NFI reporting)
        /// </summary>
        public RegionCode2009? Region
        {
            get
            {
                // Lazily derives the region from County on the first read when none is set and
                // County is a positive code, then caches it in _region. With County at zero or
                // below, it stays null.
                if (!_region.HasValue && County > 0)
                    _region = County.ToRegionCode2009();

                return _region;
            }
            // Writing null lets the getter derive the region from County again on its next read.
            // The record constructor does this when precomputed flags are present.
            private set => _region = value;
        }

        RegionCode2009? _region;

        /// <summary>
        /// When averaging, it is the weighted mean rounded to an integer, and it is set only if the
        /// weighted sum is positive.
        /// </summary>
        [Browsable(false)]
        public int? SeedTrees { get; private set; }

        /// <summary>
        /// Soil moisture
        /// </summary>
        [Description("Soil moisture")]
        [DisplayName("Soil Moisture")]
        [DisplayNameShort("SoilMoist")]
        public SoilMoistureType SoilMoistCode { get; private set; }

        /// <summary>
        /// Slope type
        /// </summary>
        [Description("Slope type")]
        [DisplayName("Slope")]
        [DisplayNameShort("Slope")]
        [Browsable(true)]
        public SlopeType? Slope { get; private set; }

        /// <summary>
        /// Slope direction
        /// </summary>
        [Description("Slope direction")]
        [DisplayName("Slope direction")]
        [DisplayNameShort("SlopeDir")]
        public SlopeDirection? SlopeDirection { get; private set; }

        /// <summary>
        /// Soil depth
        /// </summary>
        [Description("Soil depth")]
        [DisplayName("Soil depth")]
        [DisplayNameShort("SoilDepth")]
        [Browsable(false)]
        public SoilDepth? SoilDepth { get; private set; }

        /// <summary>
        /// When averaging, true only if units with Split set hold more than half the total weight.
        /// </summary>
        [Browsable(false)]
        public bool Split { get; set; }

        /// <summary>
        /// Temperature sum
        /// </summary>
        [Description("Temperature sum")]
        [Unit("°")]
        [DisplayName("Temperature Sum")]
        [DisplayNameShort("TempSum")]
        public double TemperatureSum { get; private set; }

        int? _humidity;
        /// <summary>
        /// Nearby location records. Each constructor creates a new collection, and the averaging
        /// constructor merges the positions of all its prediction units into it.
        /// </summary>
        SitePositionCollection _positions;
        /// <summary>
        /// Ages captured at construction and consumed by UpdateInitialAgeTotalOnPredictionUnit,
        /// which prefers total age over breast-height age.
        /// </summary>
        double? _meanAgeTotal;
        double? _meanAgeBH;
        double? _impedimentFraction;
        /// <summary>
        /// Assigned in every constructor. SiteIndexSpecies, SiteIndex, SiteIndexH, SiteIndexPine
        /// and SiteIndexSpruce read through it, so they throw a NullReferenceException if read
        /// before initSiteIndex has run.
        /// </summary>
        readonly SiteIndexManager _siteIndexManager;

        /// <summary>
        /// Soil texture, 1=Blockig 2=Grusig morän/grus 3=Sandig morän/grovsand 4=Sa-mo morän/mellansa 5=Moig morän/finmo 6=Mjälig morän/mjäla 7=Lerig morän/lera
        /// </summary>
        [Description("Soil texture, 1=Blockig 2=Grusig morän/grus 3=Sandig morän/grovsand 4=Sa-mo morän/mellansa 5=Moig morän/finmo 6=Mjälig morän/mjäla 7=Lerig morän/lera")]
        [DisplayName("Soil Texture")]
        [DisplayNameShort("SoilText")]
        [Browsable(true)]
        public TextureType? Texture { get; private set; }

        /// <summary>
        /// Vegetation type
        /// </summary>
        [Description("Vegetation type")]
        [DisplayName("Vegetation Type")]
        [DisplayNameShort("VegType")]
        public VegetationType VegetationTypeCode { get; private set; }

        /// <summary>
        /// Bonitet
        /// </summary>
        [Description("Bonitet")]
        [DisplayName("Bonitet")]
        public double? Bonitet{ get; private set; }

        /// <summary>
        /// Initalizes a new instance of the SiteData class
        /// </summary>
        /// <param name="siteIndex">Site index</param>
        /// <param name="domSpecies">SpeciesGroupCode code for dominant species (same as site index species, since site index is the only variable used)</param>
        public SiteData(double siteIndex, SpeciesGroupCode domSpecies) : 
            this(siteIndex, domSpecies, domSpecies, CountyCode.ACKust, 64.4, 260, VegetationType.Bilberry, false, RegionCode2009.Reg21, 1680351, 
                 7151344, 0, false, SoilMoistureType.MesicMoist, 73, SoilWaterCode.LongerPeriods, CommonForestModels.SoilDepth.Deep, ClimateCode.Other,
                 "Test", TextureType.SandFine, false, GroundLayerType.SwampMoss, 0, CoordinateType.GPS, MaturityClassRISType.D2_FinalFellingAllowed,
                 0,0,31,15,145,0, null, null, null)
        {}

        /// <summary>
        /// Initalizes a new instance of the SiteData class
        /// </summary>
        /// <param name="siteIndex">Site index</param>
        /// <param name="siteIndexSpecies">SpeciesGroupCode code for dominant species</param>
        /// <param name="regSpecies">Species group code for regeneration species. Can differ from SiteIndexSpecies</param>
        /// <param name="county">County code</param>
        /// <param name="latitude">Latitude</param>
        /// <param name="altitude">Altitude</param>
        /// <param name="vegetationType">Vegetation type code</param>
        /// <param name="ditch">Ditched plot or not</param>
        /// <param name="region">Region code</param>
        /// <param name="eastCoord">East coordinate</param>
        /// <param name="northCoord">North coordinate</param>
        /// <param name="impedimentFraction">Impediment fraction</param>
        /// <param name="peat">Peat</param>
        /// <param name="soilMoist">Soil moist code</param>
        /// <param name="distanceToCoast">Distance to coast</param>
        /// <param name="groundWater">Surface water code</param>
        /// <param name="soilDepth">Soil depth code</param>
        /// <param name="climate">Climate code</param>
        /// <param name="description">Description</param>
        /// <param name="texture">Texture code</param>
        /// <param name="split">Deprecated</param>
        /// <param name="groundLayer">Ground layer code</param>
        /// <param name="seedTrees">Seed trees</param>
        /// <param name="coordType">Coordinate type code</param>
        /// <param name="maturityClass">Maturity class</param>
        /// <param name="siteIndexH">Height-derived site index</param>
        /// <param name="damage">Damage level (percentage of damaged stems)</param>
        /// <param name="humidity">Humidity</param>
        /// <param name="fieldEstBa">Field estimated basal area</param>
        /// <param name="meanAgeTotal">Mean age total</param>
        /// <param name="meanAgeBH">Mean age at breast height</param>
        /// <param name="slope">Slope type</param>
        /// <param name="surface">Surface type</param>
        /// <param name="soilBearingCapacityType">Soil bearing capacity</param>
        /// <param name="ageToBhFunc"></param>
        public SiteData(double? siteIndex, SpeciesGroupCode siteIndexSpecies, SpeciesGroupCode regSpecies, CountyCode county,
            double latitude, double altitude, VegetationType? vegetationType, bool ditch, RegionCode2009 region, double? eastCoord, 
            double? northCoord, double? impedimentFraction, bool peat, SoilMoistureType? soilMoist, int? distanceToCoast,
            SoilWaterCode? groundWater, SoilDepth? soilDepth, ClimateCode? climate, string description, TextureType? texture, 
            bool split, GroundLayerType? groundLayer, int? seedTrees, CoordinateType coordType, MaturityClassRISType maturityClass,
            double? siteIndexH, int? damage, int? humidity, double? fieldEstBa, double? meanAgeTotal, double? meanAgeBH, SlopeType? slope,
            SurfaceType? surface, SoilBearingCapacityType? soilBearingCapacityType, IAgeToBreastHeight ageToBhFunc = null
            )
        {
            Saplings     = new SpeciesCollection();
            AgeToBH      = new SpeciesCollection();
            CoordinatesSweref99  = new PointF();
            CoordinatesRT90  = new PointF();
            this.RegenerationSpecies = regSpecies;
            _positions    = new SitePositionCollection();
            County       = county;
            Latitude     = latitude;
            Altitude     = altitude;
            // Null enum arguments fall back to fixed defaults: Bilberry vegetation, Mesic soil
            // moisture, Seldom ground water, Other climate, SandMedium texture and FreshMoss
            // ground layer. SoilDepth, Surface and SoilBearingCapacity are stored as given, null
            // included.
            VegetationTypeCode    = vegetationType ?? VegetationType.Bilberry;
            Ditch        = ditch;
            // Written straight to the field, bypassing the lazy getter. Because the region
            // argument is not nullable, Region.Value always has a value at the PartOfSweden step
            // below.
            _region       = region;
            EastCoordinate  = eastCoord;
            NorthCoordinate = northCoord;
            // Goes through the validating setter, so an impedimentFraction outside 0..1 throws
            // here and construction stops.
            ImpedimentFraction  = impedimentFraction;
            Peat         = peat;
            SoilMoistCode     = soilMoist ?? SoilMoistureType.Mesic;
            DistanceToCoast  = distanceToCoast;
            GroundWater        = groundWater ?? SoilWaterCode.Seldom;
            Climate            = climate ?? ClimateCode.Other;
            Description  = description;
            Texture      = texture ?? TextureType.SandMedium;
            Split        = split;
            GroundLayer        = groundLayer ?? GroundLayerType.FreshMoss;
            SeedTrees        = seedTrees;
            CoordinateType = coordType;
            MaturityClass = maturityClass;
            Damage        = damage;
            _humidity      = humidity;
            FieldEstimatedBasalArea = fieldEstBa;
            SoilDepth = soilDepth;
            Surface = surface;
            SoilBearingCapacity = soilBearingCapacityType;

            // A null slope leaves Slope null.
            if (slope != null)
                Slope = slope;

            _meanAgeTotal = meanAgeTotal;
            _meanAgeBH = meanAgeBH;

            // Runs after VegetationTypeCode is set, because the herb, rich and poor flags are read
            // from it.
            initDerivedVariables(out _isHerb, out _isRich, out _isPoor);

            // Uses the Latitude and Altitude set above. For the short constructor's 64.4 and 260,
            // this gives about 4835 − 3709.44 − 234 = 891.56.
            TemperatureSum = temperatureSum();
            // Reads Climate, so it must follow the Climate assignment. Both flags it produces feed
            // initSiteIndex below.
            setClimateCodes(out _isContinentalClimate, out _isMaritimeClimate);

            // Needs _isContinentalClimate and _isHerb, so it must run after setClimateCodes and
            // initDerivedVariables. The later Bonitet line depends on it because SiteIndexSpecies
            // and SiteIndex read through _siteIndexManager.
            _siteIndexManager = initSiteIndex(siteIndexSpecies, siteIndex, siteIndexH, altitude, latitude, _isContinentalClimate,
                _isHerb, SoilMoistCode, county);

            //AgeToBH is not known until UpdateInitialAgeTotalOnPredictionUnit() is called. 
            //If for some reason the AgeToBH is not calculated prior to SiteData being used,
            //this will be called already here, with correct values hopefully :-)
            //Should only happen when creating pytest instances.
            if (ageToBhFunc != null)
                initAgeToBH(ageToBhFunc);
            
            // With no treatment unit passed, the projected coordinates can only come from the
            // given east/north pair or from longitude and latitude.
            setCoordinates(null);
            PartOfSweden = RegionConverter.ConvertRegionToPartOfSweden(Region.Value);

            _isSouthEast = getSouthEastFromCounty(County);
            _isReg5 = Region == RegionCode2009.Reg5;
            // With DistanceToCoast null, _isNearCoast keeps its default false. The short
            // constructor's 73 also gives false.
            if (DistanceToCoast.HasValue)
                _isNearCoast = DistanceToCoast.Value < 50;

            Gotland = County == CountyCode.I;
            Bonitet = Teldevex.Heureka.DomainLayer.CommonForestModels.Bonitet.GetSiteIndexM3SK(SiteIndexSpecies, SiteIndex, PartOfSweden, Altitude, VegetationTypeCode);

            // Overwrites the GroundLayer set above. Lichen vegetation forces a lichen ground
            // layer; otherwise the original groundLayer argument is kept, with FreshMoss when it
            // is null. For the short constructor, Bilberry leaves SwampMoss in place.
            GroundLayer = AdjustBottomLayerForLichenType(VegetationTypeCode, groundLayer);

            // A null or zero meanAgeTotal skips this, so InitialAgeTotal stays null until an
            // update method runs. The short constructor's 145 sets it to 145.
            if (meanAgeTotal > 0) //Used when importing StandObjectData with age values preset
                SetInitialAgeManually(meanAgeTotal);
        }

        /// <summary>
        /// The three maritime codes give maritime only, the three continental codes give
        /// continental only, and every other code, Other included, leaves both false. This method
        /// never sets both flags true.
        /// </summary>
        private void setClimateCodes(out bool isContinentalClimate, out bool isMaritimeClimate)
        {
            switch (Climate)
            {
                case ClimateCode.SouthernMaritime:
                case ClimateCode.MiddleMaritime:
                case ClimateCode.SubarcticMaritime:
                    isContinentalClimate = false;
                    isMaritimeClimate = true;
                    break;
                case ClimateCode.SouthernContinental:
                case ClimateCode.MiddleContinental:
                case ClimateCode.NortheasternContinental:
                    isContinentalClimate = true;
                    isMaritimeClimate = false;
                    break;
                default:
                    isContinentalClimate = false;
                    isMaritimeClimate = false;
                    break;
            }
        }

        /// <summary>
        /// Vegetation overrides the ground layer only for the two lichen vegetation types. For
        /// example, Lichen vegetation with SwampMoss yields Lichen, while Bilberry with SwampMoss
        /// keeps SwampMoss and Bilberry with no layer gives FreshMoss.
        /// </summary>
        internal static GroundLayerType AdjustBottomLayerForLichenType(VegetationType vegetationType, GroundLayerType? groundLayerType)
        {
            if (vegetationType == VegetationType.Lichen)
                return GroundLayerType.Lichen;

            if (vegetationType == VegetationType.LichenRich)
                return GroundLayerType.LichenRich;

            return groundLayerType ?? GroundLayerType.FreshMoss; // Moraine or Undefined as bottom layer is compatible with all other vegetation types
        }

        /// <summary>
        /// Works in the opposite direction: the ground layer decides the vegetation only for the
        /// three lichen layers. Any other layer keeps the supplied vegetation, with Bilberry when
        /// it is null.
        /// </summary>
        internal static VegetationType AdjustVegetationTypeForLichenType(GroundLayerType bottomLayer, VegetationType? vegetationType)
        {
            switch (bottomLayer)
            {
                case GroundLayerType.Lichen:
                    return VegetationType.Lichen;

                // Lichen-rich with bog moss also maps to lichen-rich vegetation.
                case GroundLayerType.LichenRich:
                case GroundLayerType.LichenRichBogMoss:
                    return VegetationType.LichenRich;

                default:  // Moraine or Undefined as vegetation type is compatible with all other bottom layers
                    return vegetationType ?? VegetationType.Bilberry;
            }
        }

        /// <summary>
        /// First copies each tree's age to breast height from AgeToBH by species group. A known
        /// mean total age is then used as is. Failing that, a mean breast-height age above 1E-6 is
        /// raised by the basal-area-and-stem weighted mean of the trees' ages to breast height.
        /// Otherwise InitialAgeTotal becomes null; a null _meanAgeBH fails the comparison and also
        /// ends there.
        /// </summary>
        public void UpdateInitialAgeTotalOnPredictionUnit(PredictionUnit predictionUnit)
        {
            foreach (var tree in predictionUnit.Trees)
            {
                tree.AgeToBH = (float)AgeToBH[tree.SpeciesGroup];
            }
            
            if (_meanAgeTotal != null)
            {
                InitialAgeTotal = _meanAgeTotal.Value;
                return;
            }

            if (_meanAgeBH > 1E-6)
            {
                // Example: a tree with basal area 0.02 and 100 stems at 10 years and one with 0.01
                // and 200 stems at 16 years both weigh 2, so deltaAge is 13 and a breast-height
                // age of 40 gives 53. With zero total basal area, the site-index species' AgeToBH
                // is used instead.
                var deltaAge = 0.0;
                var basalAreaSum = 0.0;
                foreach (var tree in predictionUnit.Trees)
                {
                        deltaAge += tree.BasalArea*tree.Stems*tree.AgeToBH;
                        basalAreaSum += tree.BasalArea*tree.Stems;
                }
                deltaAge = basalAreaSum > 0 ? deltaAge / basalAreaSum : AgeToBH[(int)SiteIndexSpecies]; // Mean age at BH relative basal area weights
                InitialAgeTotal = _meanAgeBH.Value + deltaAge;
                return;
            }

            InitialAgeTotal = null;
        }

        /// <summary>
        /// Weight-averages InitialAgeTotal over the prediction units that have one and skips the
        /// rest, so the units are expected to be updated first. With weights 0.6 at 50 years and
        /// 0.4 at 70 years the result is 58; with no ages at all it is null. A weight total below
        /// Double.Epsilon divides by 1, leaving the plain weighted sum.
        /// </summary>
        internal void UpdateInitialAgeTotalOnTreatmentUnit(TreatmentUnit tUnit, IAgeToBreastHeight ageToBhFunc)
        {
            double totWeight = 0.0;
            // Starts at 0.0 so the nullable += accumulation produces a number; it is reset to null
            // below when no unit had an age.
            InitialAgeTotal = 0.0;
            bool noAge = true;
            foreach (PredictionUnit pu in tUnit.PredictionUnits)
            {
                if (pu.SiteData.InitialAgeTotal == null)
                    continue;

                totWeight += pu.Weight;
                noAge = false;
                InitialAgeTotal += pu.SiteData.InitialAgeTotal * pu.Weight;
            }
            if (totWeight < Double.Epsilon)
                totWeight = 1.0;

            // Passes this object to the supplied AssignYears between the summing and the division.
            // A null ageToBhFunc throws here.
            initAgeToBH(ageToBhFunc);

            if (noAge)
                InitialAgeTotal = null;
            else
                InitialAgeTotal /= totWeight;
        }

        /// <summary>
        /// Read-only views of the flags. The averaging constructor reads them from each prediction
        /// unit to form weighted majorities.
        /// </summary>
        [Browsable(false)]
        public bool IsRich
        {
            get { return _isRich; }
        }

        [Browsable(false)]
        public bool IsPoor
        {
            get { return _isPoor; }
        }

        [Browsable(false)]
        public bool IsHerb
        {
            get { return _isHerb; }
        }

        [Browsable(false)]
        public bool IsContinentalClimate
        {
            get { return _isContinentalClimate; }
        }

        [Browsable(false)]
        public bool IsNearCoast
        {
            get { return _isNearCoast; }
        }

        [Browsable(false)]
        public bool IsMaritimeClimate
        {
            get { return _isMaritimeClimate; }
        }

        [Browsable(false)]
        public bool IsSouthEast
        {
            get { return _isSouthEast; }
        }

        [Browsable(false)]
        public bool IsRegion5
        {
            get { return _isReg5; }
        }

        /// <summary>
        /// Create an average SiteData over a TreatmentUnit
        /// </summary>
        /// <param name="tUnit">The TreatmentUnit over which the average should be taken</param>
        /// <param name="predictionUnits">Alternative set of Prediction Units to be used.</param>
        public SiteData(TreatmentUnit tUnit, IEnumerable<PredictionUnit> predictionUnits = null)
        {
            Saplings = new SpeciesCollection();
            AgeToBH = new SpeciesCollection();
            CoordinatesSweref99 = new PointF();
            CoordinatesRT90 = new PointF();
            // Weighted sums. Enum codes and booleans are summed as numbers and turned back into
            // codes or majority flags after the loop, once the total weight is known.
            double totWeight = 0;
            double siteIndexPine = 0;
            double siteIndexSpruce = 0;
            double? siteIndexH = null;
            double siteIndexHWeight = 0;
            Bonitet = 0;
            double vegetation = 0;
            double soilMoist = 0;
            double groundWater = 0;
            double texture = 0;
            double maturityClass = 0;
            double groundLayer = 0;
            double ditch = 0;
            double peat = 0;
            double split = 0;
            double seedTrees = 0;
            double damage = 0, humidity = 0;
            double surface = 0, soilBearingCapacity = 0;
            double isReg5 = 0;
            double isSouthEast = 0;
            double isNearCoast = 0;
            double isContinentalClimate = 0;
            double isMaritime = 0;
            double isHerb = 0;
            double isRich = 0;
            double isPoor = 0;
            double soilDepth = 0;
            _positions = new SitePositionCollection();
            Description = tUnit.Description;

            // An empty unit is treated as entirely impediment and gets a spruce site index of 0.
            if (tUnit.PredictionUnits.Count == 0)
            {
                ImpedimentFraction = 1.0;
                // Latitude, Altitude and SoilMoistCode still hold their type defaults here.
                // Bonitet stays 0, and the method returns before coordinates, climate,
                // TemperatureSum and PartOfSweden are set.
                _siteIndexManager = new SiteIndexManager(SpeciesGroupCode.Spruce, 0, null, Altitude, Latitude, false, false, SoilMoistCode);
                return;
            }

            int numPU = 0;
            double numOfPineSiteIndexSpecies = 0.0;
            double numOfSpruceSiteIndexSpecies = 0.0;
            // When the alternative predictionUnits set is given, it replaces the treatment unit's
            // list for all sums. The empty check above and the first-unit values below still read
            // tUnit.PredictionUnits.
            foreach (PredictionUnit pu in predictionUnits ?? tUnit.PredictionUnits) //used for thinning area optimization
            {
                numPU++;
                totWeight += pu.Weight;
                siteIndexPine += pu.SiteData.SiteIndexPine * pu.Weight;
                siteIndexSpruce += pu.SiteData.SiteIndexSpruce * pu.Weight;
                // Every species other than Pine counts toward spruce, so the later choice compares
                // pine weight with all other weight; a tie picks pine.
                if (pu.SiteData.SiteIndexSpecies == SpeciesGroupCode.Pine)
                    numOfPineSiteIndexSpecies += pu.Weight;
                else
                    numOfSpruceSiteIndexSpecies += pu.Weight;
                // Latitude and Altitude accumulate directly in the properties, starting from 0,
                // and are divided by totWeight after the loop.
                Latitude += pu.SiteData.Latitude * pu.Weight;
                Altitude += pu.SiteData.Altitude * pu.Weight;
                Bonitet += Teldevex.Heureka.DomainLayer.CommonForestModels.Bonitet.GetSiteIndexM3SK(pu) * pu.Weight;

                vegetation += (int)pu.SiteData.VegetationTypeCode * pu.Weight;
                soilMoist += (int)pu.SiteData.SoilMoistCode * pu.Weight;
                maturityClass += (int)pu.SiteData.MaturityClass * pu.Weight;
                ditch += (pu.SiteData.Ditch ? 1.0 : 0) * pu.Weight;
                peat += (pu.SiteData.Peat ? 1.0 : 0) * pu.Weight;
                split += (pu.SiteData.Split ? 1.0 : 0) * pu.Weight;
                isSouthEast += (pu.SiteData.IsSouthEast ? 1.0 : 0) * pu.Weight;
                isReg5 += (pu.SiteData.IsRegion5 ? 1.0 : 0) * pu.Weight;
                isNearCoast += (pu.SiteData.IsNearCoast ? 1.0 : 0) * pu.Weight;
                isContinentalClimate += (pu.SiteData.IsContinentalClimate ? 1.0 : 0) * pu.Weight;
                isMaritime += (pu.SiteData.IsMaritimeClimate ? 1.0 : 0) * pu.Weight;
                isHerb += (pu.SiteData.IsHerb ? 1.0 : 0) * pu.Weight;
                isRich += (pu.SiteData.IsRich ? 1.0 : 0) * pu.Weight;
                isPoor += (pu.SiteData.IsPoor ? 1.0 : 0) * pu.Weight;
                if (pu.SiteData.EastCoordinate != null)
                {
                    // The first non-null value seeds the running maximum; later values replace it
                    // only when larger.
                    if (EastCoordinate == null)
                        EastCoordinate = pu.SiteData.EastCoordinate.Value;
                    else
                        EastCoordinate = pu.SiteData.EastCoordinate > EastCoordinate ? pu.SiteData.EastCoordinate : EastCoordinate;
                }
                if (pu.SiteData.NorthCoordinate != null)
                {
                    if (NorthCoordinate == null)
                        NorthCoordinate = pu.SiteData.NorthCoordinate.Value;
                    else
                        NorthCoordinate = pu.SiteData.NorthCoordinate > NorthCoordinate ? pu.SiteData.NorthCoordinate : NorthCoordinate;
                }

                if (pu.SiteData.ImpedimentFraction != null)
                {
                    // ImpedimentFraction, FieldEstimatedBasalArea and SiteIndexManagement stay
                    // null unless at least one unit has a value, because the first such value
                    // turns the null into 0.0 before adding.
                    if (ImpedimentFraction == null)
                        ImpedimentFraction = 0.0;

                    ImpedimentFraction += pu.SiteData.ImpedimentFraction * pu.Weight;
                }
                if (pu.SiteData.GroundWater != null)
                    groundWater += (int)pu.SiteData.GroundWater.Value * pu.Weight;
                if (pu.SiteData.Texture != null)
                    texture += (int)pu.SiteData.Texture.Value * pu.Weight;
                if (pu.SiteData.GroundLayer != null)
                    groundLayer += (int)pu.SiteData.GroundLayer.Value * pu.Weight;
                if (pu.SiteData.SoilDepth != null)
                    soilDepth += (int)pu.SiteData.SoilDepth.Value * pu.Weight;
                if (pu.SiteData.DistanceToCoast != null)
                {
                    // Keeps the smallest distance; a null on one unit neither resets nor lowers
                    // it.
                    if (DistanceToCoast == null || DistanceToCoast.Value > pu.SiteData.DistanceToCoast.Value)
                        DistanceToCoast = pu.SiteData.DistanceToCoast.Value;
                }
                if (pu.SiteData.SeedTrees != null)
                    seedTrees += (double)pu.SiteData.SeedTrees.Value * pu.Weight;
                // Averaged only over units that have a height-derived site index, using its own
                // weight sum. Weights 1 at 20 and 3 at 24, plus a third unit without one, give (20
                // + 72) / 4 = 23.
                if (pu.SiteData.SiteIndexH != null)
                {
                    if (siteIndexH == null)
                        siteIndexH = 0.0;
                    siteIndexH += pu.SiteData.SiteIndexH * pu.Weight;
                    siteIndexHWeight += pu.Weight;
                }
                if (pu.SiteData.SiteIndexManagement != null)
                {
                    if (SiteIndexManagement == null)
                        SiteIndexManagement = 0.0;

                    SiteIndexManagement += pu.SiteData.SiteIndexManagement * pu.Weight;
                }
                if (pu.SiteData.Damage != null)
                    damage += (double)pu.SiteData.Damage.Value * pu.Weight;
                if (pu.SiteData.Humidity != null)
                    humidity += (double)pu.SiteData.Humidity.Value * pu.Weight;

                if (pu.SiteData.FieldEstimatedBasalArea != null)
                {
                    if (FieldEstimatedBasalArea == null)
                        FieldEstimatedBasalArea = 0.0;

                    FieldEstimatedBasalArea += pu.SiteData.FieldEstimatedBasalArea * pu.Weight;
                }

                if (pu.SiteData.Surface != null)
                    surface += (int)pu.SiteData.Surface.Value * pu.Weight;
                if (pu.SiteData.SoilBearingCapacity != null)
                    soilBearingCapacity += (int)pu.SiteData.SoilBearingCapacity.Value * pu.Weight;

                // Merges nearby positions. A type not yet present is added. For a type already
                // present, the entry that Find locates by type and distance is replaced with this
                // unit's position; when Find returns -1, the new position is dropped.
                var positions = pu.SiteData.GetPositions();
                foreach (SitePosition sitePos in positions)
                {
                    int? dist = null;
                    if (!sitePos.IsDistanceNull())
                        dist = sitePos.Distance;
                    if (_positions.Contains(sitePos.PositionType))
                    {
                        var inx = _positions.Find(sitePos.PositionType, dist);
                        if (inx > -1)
                        {
                            _positions.RemoveAt(inx);
                            _positions.Add(sitePos);
                        }
                    }
                    else
                        _positions.Add(sitePos);
                }
            }

            if (tUnit.StandObjectData != null)
            {
                // The regeneration species comes from the stand object data only when it is set
                // and not Unknown; every other path gives Unknown.
                if (tUnit.StandObjectData.RegenerationSpecies != null && tUnit.StandObjectData.RegenerationSpecies != SpeciesGroupCode.Unknown)
                {
                    RegenerationSpecies = tUnit.StandObjectData.RegenerationSpecies.Value;
                }
                else
                {
                    RegenerationSpecies = SpeciesGroupCode.Unknown;
                }
            }
            else
            {
                RegenerationSpecies = SpeciesGroupCode.Unknown;
            }

            var siteIndex = 0.0;

            // Site index, SIH and Bonitet are divided only when the weight exceeds Double.Epsilon.
            // Otherwise siteIndex stays 0, and initSiteIndex replaces it with the county default,
            // or with 8 on non-productive land.
            if (totWeight > Double.Epsilon)
            {
                //Average value over prediction units
                siteIndex = numOfSpruceSiteIndexSpecies > numOfPineSiteIndexSpecies ? siteIndexSpruce : siteIndexPine;
                siteIndex = siteIndex / totWeight;
                if (siteIndexHWeight > Double.Epsilon)
                    siteIndexH = siteIndexH / siteIndexHWeight;
                Bonitet = Bonitet / totWeight;
            }


            // A stand-level SiteIndexManagement overrides the averaged one. Otherwise the weighted
            // sum is divided by totWeight, and a null sum stays null.
            if (tUnit.StandObjectData != null && tUnit.StandObjectData.SiteIndexManagement != null)
                SiteIndexManagement = tUnit.StandObjectData.SiteIndexManagement.Value;
            else            
                SiteIndexManagement = SiteIndexManagement / totWeight;
                
            // County, Gotland, Region, Climate, CoordinateType, Slope and SlopeDirection come from
            // the first prediction unit of the treatment unit instead of being averaged.
            if (tUnit.PredictionUnits.Count > 0)
            {
                var pu0 = tUnit.PredictionUnits[0].SiteData;
                County = pu0.County;
                Gotland = pu0.Gotland;
                if (pu0.Region.HasValue)
                    Region = pu0.Region;
                else if (County > 0)
                    Region = County.ToRegionCode2009();
                Climate = pu0.Climate;
                CoordinateType = pu0.CoordinateType;
                Slope = pu0.Slope;
                SlopeDirection = pu0.SlopeDirection;
                if (EastCoordinate == null && pu0.EastCoordinate != null)
                {
                    EastCoordinate = pu0.EastCoordinate;
                }
                if (NorthCoordinate == null && pu0.NorthCoordinate != null)
                {
                    NorthCoordinate = pu0.NorthCoordinate;
                }
            }
            Latitude = Latitude / totWeight;
            Altitude = Altitude / totWeight;
            // Code averages are rounded with Convert.ToInt32, which rounds halves to even: codes 3
            // and 6 at equal weight give 4.5 and then 4.
            VegetationTypeCode = (VegetationType)(Convert.ToInt32(vegetation / totWeight));
            SoilMoistCode = (SoilMoistureType)(Convert.ToInt32(soilMoist / totWeight));
            MaturityClass = (MaturityClassRISType)(Convert.ToInt32(maturityClass / totWeight));
            // Texture, GroundLayer, GroundWater, SoilDepth, SeedTrees, Damage and humidity are set
            // only when their weighted sum is positive, so they stay null when every unit lacks
            // them or has code 0.
            if (texture > 0) Texture = (TextureType)Convert.ToInt32(texture / totWeight);
            if (groundLayer > 0) GroundLayer = (GroundLayerType)Convert.ToInt32(groundLayer / totWeight);
            // Majority rule: true only when the weighted share exceeds one half, so an even split
            // gives false. The vegetation flags are averaged here too, because
            // initDerivedVariables is not called in this constructor.
            Ditch = ditch / totWeight > 0.5;
            Peat = peat / totWeight > 0.5;
            Split = split / totWeight > 0.5;
            _isHerb = isHerb / totWeight > 0.5;
            _isRich = isRich / totWeight > 0.5;
            _isPoor = isPoor / totWeight > 0.5;
            _isReg5 = isReg5 / totWeight > 0.5;
            _isSouthEast = isSouthEast / totWeight > 0.5;
            _isNearCoast = isNearCoast / totWeight > 0.5;
            _isContinentalClimate = isContinentalClimate / totWeight > 0.5;
            _isMaritimeClimate = (isMaritime / totWeight) > 0.5;
            ImpedimentFraction = ImpedimentFraction / totWeight;
            FieldEstimatedBasalArea = FieldEstimatedBasalArea / totWeight;
            if (groundWater > 0) GroundWater = (SoilWaterCode)Convert.ToInt32(groundWater / totWeight);
            if (soilDepth > 0) SoilDepth = (SoilDepth)Convert.ToInt32(soilDepth / totWeight);
            if (seedTrees > 0) SeedTrees = Convert.ToInt32(seedTrees / totWeight);
            if (damage > 0) Damage = Convert.ToInt32(damage / totWeight);
            if (humidity > 0) _humidity = Convert.ToInt32(humidity / totWeight);
            
            // Uses the same weight comparison that picked siteIndex above, so the manager gets the
            // species whose averaged index was chosen. The treatment unit's land-use code is
            // passed so that non-productive land gets the fixed index in initSiteIndex.
            var siteIndexSpecies = numOfSpruceSiteIndexSpecies > numOfPineSiteIndexSpecies ? SpeciesGroupCode.Spruce : SpeciesGroupCode.Pine;
            _siteIndexManager = initSiteIndex(siteIndexSpecies, siteIndex, siteIndexH, Altitude, Latitude, _isContinentalClimate,
                _isHerb, SoilMoistCode, County, null, tUnit.CurrentLandUseCode);

            if (surface > 0) Surface = (SurfaceType)Convert.ToInt32(surface / totWeight);
            if (soilBearingCapacity > 0) SoilBearingCapacity = (SoilBearingCapacityType)Convert.ToInt32(soilBearingCapacity / totWeight);

            // Computed from the averaged Latitude and Altitude.
            TemperatureSum = temperatureSum();

            if (EastCoordinate == null && tUnit.PredictionUnits.Count > 0)
            {
                if (tUnit.PredictionUnits[0].SiteData.EastCoordinate != null)
                {
                    EastCoordinate = tUnit.PredictionUnits[0].SiteData.EastCoordinate;
                }
            }

            if (NorthCoordinate == null && tUnit.PredictionUnits.Count > 0)
            {
                if (tUnit.PredictionUnits[0].SiteData.NorthCoordinate != null)
                {
                    NorthCoordinate = tUnit.PredictionUnits[0].SiteData.NorthCoordinate;
                }
            }
            // Runs once the east and north values are settled. When neither exists, tUnit's
            // polygon centre is used, or else the longitude fallback with the averaged latitude.
            setCoordinates(tUnit);

            // County and climate are looked up from the SWEREF 99 point in the forest manager's
            // database only while they are still Undefined or Other, and only when a point and a
            // forest manager exist.
            if (!CoordinatesSweref99.IsEmpty && tUnit.ForestManager != null)
            {
                var coordConv = new CoordinateConverter(tUnit.ForestManager.Database);
                if (County == CountyCode.Undefined)
                {
                    County = coordConv.GetCountyCode(CoordinatesSweref99.X, CoordinatesSweref99.Y) ?? CountyCode.Undefined;
                    if (!Region.HasValue && County > 0)
                        Region = RegionConverter.ConvertCountyCodeToRegion(County);
                }
                if(Climate == ClimateCode.Other)
                {
                    Climate = coordConv.GetClimateCode(CoordinatesSweref99.X, CoordinatesSweref99.Y) ?? ClimateCode.Other;
                }
            }
                

            // When no region could be found, PartOfSweden keeps its default.
            if(Region != null)
                PartOfSweden = RegionConverter.ConvertRegionToPartOfSweden(Region.Value);
        }

        /// <summary>
        /// Check if TreatmentUnit is considered being close to an open area.
        /// </summary>
        /// <param name="positions"></param>
        /// <returns></returns>
        public bool CheckIfCloseToOpenArea(SitePositionCollection positions)
        {
            // True as soon as any position is a railroad, wide road, agriculture or pasture; an
            // empty collection gives false. Only the position types are checked, not their
            // distances.
            return (
                from SitePosition position in positions 
                where position.PositionType == PositionType.Railroad || position.PositionType == PositionType.RoadWide 
                || position.PositionType == PositionType.Agriculture || position.PositionType == PositionType.Pasture 
                select position).Any();
        }

        private double temperatureSum()
        {
            // Linear in Latitude and Altitude. The f-suffixed factors are float constants widened
            // to double, so results differ slightly from exact decimal arithmetic.
            return 4835.0 - 57.6f * Latitude - 0.9f * Altitude;
        }

        /// <summary>
        /// Reads a site record by fixed column ordinals and skips each null column, leaving the
        /// property at its type default. A SiteIndexManagement on the treatment unit's stand object
        /// data takes precedence over column 55.
        /// </summary>
        internal SiteData(TreatmentUnit treatmentUnit, IDataRecord recSiteData)
        {
            Saplings = new SpeciesCollection();
            AgeToBH = new SpeciesCollection();
            CoordinatesSweref99 = new PointF();
            CoordinatesRT90 = new PointF();
            _positions = new SitePositionCollection();

            // SI info...
            double? siteIndex = null, siteIndexH = null, siteIndex2 = null;
            var siteIndexSpecies = SpeciesGroupCode.Unknown;
            if (!recSiteData.IsDBNull(7)) siteIndex = recSiteData.GetFloat(7);
            if (!recSiteData.IsDBNull(8)) siteIndexSpecies = (SpeciesGroupCode)recSiteData.GetInt32(8);

            if (treatmentUnit.StandObjectData != null && treatmentUnit.StandObjectData.SiteIndexManagement != null)
            {
                SiteIndexManagement = treatmentUnit.StandObjectData.SiteIndexManagement.Value;
            }
            else if (!recSiteData.IsDBNull(55))
            {
                SiteIndexManagement = recSiteData.GetFloat(55);
            }

            if (!recSiteData.IsDBNull(4)) County = (CountyCode)recSiteData.GetInt32(4);
            if (!recSiteData.IsDBNull(5)) Latitude = recSiteData.GetFloat(5);
            if (!recSiteData.IsDBNull(6)) Altitude = recSiteData.GetFloat(6);
            if (!recSiteData.IsDBNull(15)) VegetationTypeCode = (VegetationType)recSiteData.GetInt32(15);
            if (!recSiteData.IsDBNull(29)) GroundLayer = (GroundLayerType)recSiteData.GetInt32(29);
            // Must follow the vegetation read, because lichen vegetation overrides whatever ground
            // layer column 29 supplied.
            GroundLayer = AdjustBottomLayerForLichenType(VegetationTypeCode, GroundLayer);
            if (!recSiteData.IsDBNull(18)) Ditch = recSiteData.GetBoolean(18);
            if (!recSiteData.IsDBNull(2)) EastCoordinate = Convert.ToDouble(recSiteData.GetValue(2));
            if (!recSiteData.IsDBNull(3)) NorthCoordinate = Convert.ToDouble(recSiteData.GetValue(3));
            if (!recSiteData.IsDBNull(9)) ImpedimentFraction = recSiteData.GetFloat(9);

            // A non-positive site index with no impediment value marks the unit as fully
            // impediment. An explicit impediment fraction is kept even then.
            if (!recSiteData.IsDBNull(7) && recSiteData.GetFloat(7) <= 0)
            {
                if (ImpedimentFraction == null)
                    ImpedimentFraction = 1.0;
            }
            
            if (!recSiteData.IsDBNull(14)) SoilMoistCode = (SoilMoistureType)recSiteData.GetInt32(14);
            if (!recSiteData.IsDBNull(24)) DistanceToCoast = recSiteData.GetInt32(24);
            if (!recSiteData.IsDBNull(25)) GroundWater = (SoilWaterCode)recSiteData.GetInt32(25);
            if (!recSiteData.IsDBNull(26)) Climate = (ClimateCode)recSiteData.GetInt32(26);
            if (!recSiteData.IsDBNull(27)) Description = recSiteData.GetValue(27).ToString();
            if (!recSiteData.IsDBNull(13)) Peat = recSiteData.GetBoolean(13);
            // A true Peat flag forces Texture to Peat; otherwise column 30 decides. Peat is then
            // recomputed from Texture, so a Peat texture code also makes Peat true.
            if (Peat) 
                Texture = TextureType.Peat;
            else if (!recSiteData.IsDBNull(30))
                Texture = (TextureType)recSiteData.GetInt32(30);
            Peat = Texture == TextureType.Peat;
            if (!recSiteData.IsDBNull(33)) Split = recSiteData.GetBoolean(33);
            if (!recSiteData.IsDBNull(36)) SeedTrees = recSiteData.GetInt32(36);
            if (recSiteData.IsDBNull(34))
                CoordinateType = CoordinateType.Other;
            else
                CoordinateType = (CoordinateType)recSiteData.GetInt32(34);
            if (recSiteData.IsDBNull(35))
                MaturityClass = MaturityClassRISType.Unknown;
            else
                MaturityClass = (MaturityClassRISType)recSiteData.GetInt32(35);

            if (!recSiteData.IsDBNull(37)) siteIndexH = Convert.ToDouble(recSiteData.GetValue(37));
            if (!recSiteData.IsDBNull(39)) Damage = Convert.ToInt16(recSiteData.GetValue(39));
            if (!recSiteData.IsDBNull(38)) _humidity = Convert.ToInt16(recSiteData.GetValue(38));
            if (!recSiteData.IsDBNull(20)) FieldEstimatedBasalArea = recSiteData.GetFloat(20);
            if (!recSiteData.IsDBNull(10)) _meanAgeTotal = Convert.ToDouble(recSiteData.GetValue(10));
            if (!recSiteData.IsDBNull(11)) _meanAgeBH = Convert.ToDouble(recSiteData.GetValue(11));
            if (!recSiteData.IsDBNull(23)) InitialMeanHeightArithmetic = Convert.ToDouble(recSiteData.GetValue(23));
            if (!recSiteData.IsDBNull(51)) Slope = (SlopeType)recSiteData.GetInt32(51);
            if (!recSiteData.IsDBNull(52)) SlopeDirection = (SlopeDirection)recSiteData.GetInt32(52);
            if (!recSiteData.IsDBNull(53)) SoilDepth = (SoilDepth)recSiteData.GetInt32(53);
            if (!recSiteData.IsDBNull(56)) Surface = (SurfaceType)recSiteData.GetInt32(56);
            if (!recSiteData.IsDBNull(57)) SoilBearingCapacity = (SoilBearingCapacityType)recSiteData.GetInt32(57);
            if (!recSiteData.IsDBNull(54)) siteIndex2 = Convert.ToDouble(recSiteData.GetValue(54));
            // When column 40 holds a value, precomputed flags are read from columns 41 to 47 and
            // Region is cleared, so the getter derives it from County on first read. Otherwise the
            // flags are derived from County, Region, DistanceToCoast and Climate, with
            // SiteSettingsConverter deciding the climate flags.
            if (!recSiteData.IsDBNull(40))
            {
                Region = null;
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
                // Without column 21, PartOfSweden keeps its default. Region is then derived from
                // County by the getter when _isReg5 reads it just below.
                if (!recSiteData.IsDBNull(21))
                {
                    Region = (RegionCode2009)recSiteData.GetInt32(21);
                    PartOfSweden = RegionConverter.ConvertRegionToPartOfSweden(Region.Value);
                }

                _isSouthEast = getSouthEastFromCounty(County);
                _isReg5 = Region == RegionCode2009.Reg5;
                if (DistanceToCoast.HasValue)
                    _isNearCoast = DistanceToCoast.Value < 50;

                Gotland = County == CountyCode.I;
                _isContinentalClimate = SiteSettingsConverter.IsContinentalClimate(Climate);
                _isMaritimeClimate = SiteSettingsConverter.IsMaritime(Climate);
            }

            // Derived values run after all columns are read. initSiteIndex also receives
            // siteIndex2 from column 54 and the treatment unit's land-use code, and Bonitet comes
            // last because it reads SiteIndexSpecies and SiteIndex through the manager.
            initDerivedVariables(out _isHerb, out _isRich, out _isPoor);
            TemperatureSum = temperatureSum();
            setCoordinates(treatmentUnit);
            _siteIndexManager = initSiteIndex(siteIndexSpecies, siteIndex, siteIndexH, Altitude, Latitude, _isContinentalClimate,
                _isHerb, SoilMoistCode, County, siteIndex2, treatmentUnit.CurrentLandUseCode);
            Bonitet = Teldevex.Heureka.DomainLayer.CommonForestModels.Bonitet.GetSiteIndexM3SK(SiteIndexSpecies, SiteIndex, PartOfSweden, Altitude, VegetationTypeCode);
        }

        /// <summary>
        /// Creates a new instance of SiteData using a DB-row.
        /// </summary>
        /// <param name="treatmentUnit"></param>
        /// <param name="cellRow"></param>
        /// <param name="referenceUnitRow"></param>
        public SiteData(TreatmentUnit treatmentUnit, dsForest.CellRow cellRow, dsForest.ReferenceUnitRow referenceUnitRow)
        {
            Saplings = new SpeciesCollection();
            AgeToBH = new SpeciesCollection();
            CoordinatesSweref99 = new PointF();
            CoordinatesRT90 = new PointF();
            _positions = new SitePositionCollection();

            // SI info...
            var siteIndex = referenceUnitRow.SiteIndex;
            double? siteIndexH = null, siteIndex2 = null;

            var siteIndexSpecies = (SpeciesGroupCode)referenceUnitRow.DominantSpeciesCode;

            // County is set only when the cell has a direct county code; otherwise its default
            // value feeds Region, the south-east flag and Gotland below.
            if(!cellRow.IsDirectCountyCodeNull())
    		    County = (CountyCode)cellRow.DirectCountyCode;
    	    Latitude = referenceUnitRow.Latitude;
    	    Altitude = referenceUnitRow.Altitude;
    	    VegetationTypeCode = (VegetationType)referenceUnitRow.VegetationTypeCode;
    	    if(!referenceUnitRow.IsGroundLayerCodeNull())
    		    GroundLayer = (GroundLayerType)referenceUnitRow.GroundLayerCode;
            GroundLayer = AdjustBottomLayerForLichenType(VegetationTypeCode, GroundLayer);

            Ditch = referenceUnitRow.Ditch;
    	    if(!cellRow.IsGPSEastNull())
    		    EastCoordinate = cellRow.GPSEast;
    	    if(!cellRow.IsGpsNorthNull())
    		    NorthCoordinate = cellRow.GpsNorth;
    	    if(!referenceUnitRow.IsImpedimentFractionNull())
    		    ImpedimentFraction = referenceUnitRow.ImpedimentFraction;
    	    Peat = referenceUnitRow.Peat;
    		SoilMoistCode = (SoilMoistureType)referenceUnitRow.SoilMoistCode;
            if(!referenceUnitRow.IsDistanceToCoastNull())
    		    DistanceToCoast = referenceUnitRow.DistanceToCoast;
    	    if(!referenceUnitRow.IsGroundWaterCodeNull())
    		    GroundWater = (SoilWaterCode)referenceUnitRow.GroundWaterCode;
    	    Climate = (ClimateCode)referenceUnitRow.ClimateCode;
    	    Description = cellRow.Description;

            // Peat forces Texture to Peat. Unlike the record constructor, a Peat texture code does
            // not set Peat here.
            if (Peat)
                Texture = TextureType.Peat;
            else if (!referenceUnitRow.IsTextureCodeNull())
                Texture = (TextureType)referenceUnitRow.TextureCode;

    	    if(!referenceUnitRow.IsSplitNull())
    		    Split = referenceUnitRow.Split;
    	    if(! referenceUnitRow.IsSeedTreesNull())
    		    SeedTrees = referenceUnitRow.SeedTrees;
    	    if(cellRow.IsCoordinateTypeCodeNull())
    		    CoordinateType = CoordinateType.Other;
    	    else
    		    CoordinateType = (CoordinateType)cellRow.CoordinateTypeCode;
    	    if(referenceUnitRow.IsMaturityClassCodeNull())
    		    MaturityClass = MaturityClassRISType.Unknown;
    	    else
    		    MaturityClass = (MaturityClassRISType)referenceUnitRow.MaturityClassCode;
    	    if(!referenceUnitRow.IsDamageNull())
    		    Damage = referenceUnitRow.Damage;
    	    if(!referenceUnitRow.IsHumidityNull())
    		    _humidity = referenceUnitRow.Humidity;
    	    if(!referenceUnitRow.IsFieldEstimatedBasalAreaNull())
    		    FieldEstimatedBasalArea = referenceUnitRow.FieldEstimatedBasalArea;
    	    if(!referenceUnitRow.IsMeanAgeTotalNull())
    		    _meanAgeTotal = referenceUnitRow.MeanAgeTotal;
    	    if(!referenceUnitRow.IsMeanAgeBreastHeightNull())
    		    _meanAgeBH = referenceUnitRow.MeanAgeBreastHeight;
    	    if(!referenceUnitRow.IsMeanHeightArithmeticNull())
    		    InitialMeanHeightArithmetic = referenceUnitRow.MeanHeightArithmetic;
    	    if(!referenceUnitRow.IsSlopeTypeCodeNull())
    		    Slope = (SlopeType)referenceUnitRow.SlopeTypeCode;

    	    if(!referenceUnitRow.IsSlopeDirectionCodeNull())
    		    SlopeDirection = (SlopeDirection)referenceUnitRow.SlopeDirectionCode;
    	    if(!referenceUnitRow.IsSoilDepthCodeNull())
    		    SoilDepth = (SoilDepth)referenceUnitRow.SoilDepthCode;
    	    if(!referenceUnitRow.IsSurfaceNull())
    		    Surface = (SurfaceType)referenceUnitRow.Surface;
    	    if(!referenceUnitRow.IsSoilBearingCapacityNull())
    		    SoilBearingCapacity = (SoilBearingCapacityType)referenceUnitRow.SoilBearingCapacity;

    	    if(!referenceUnitRow.IsSiteIndexHNull())
    		  siteIndexH = referenceUnitRow.SiteIndexH;
    	    if(!referenceUnitRow.IsSiteIndex2Null())
    		    siteIndex2 = referenceUnitRow.SiteIndex2;
            referenceUnitRow.IsIpakRegionNull();

            // Region is always derived from County here; no region column of the reference row is
            // used.
            Region = County.ToRegionCode2009();
            PartOfSweden = RegionConverter.ConvertRegionToPartOfSweden(Region.Value);

            _isSouthEast = getSouthEastFromCounty(County);
            _isReg5 = Region == RegionCode2009.Reg5;
            if (DistanceToCoast.HasValue)
                _isNearCoast = DistanceToCoast.Value < 50;

            Gotland = County == CountyCode.I;
            _isContinentalClimate = SiteSettingsConverter.IsContinentalClimate(Climate);
            _isMaritimeClimate = SiteSettingsConverter.IsMaritime(Climate);

            initDerivedVariables(out _isHerb, out _isRich, out _isPoor);
            TemperatureSum = temperatureSum();
            setCoordinates(treatmentUnit);
            _siteIndexManager = initSiteIndex(siteIndexSpecies, siteIndex, siteIndexH, Altitude, Latitude, _isContinentalClimate,
                _isHerb, SoilMoistCode, County, siteIndex2, treatmentUnit.CurrentLandUseCode);
            Bonitet = Teldevex.Heureka.DomainLayer.CommonForestModels.Bonitet.GetSiteIndexM3SK(SiteIndexSpecies, SiteIndex, PartOfSweden, Altitude, VegetationTypeCode);
        }

        /// <summary>
        /// Public route to the validating setter. Out-of-range values throw, and values derived at
        /// construction are not recomputed.
        /// </summary>
        public void UpdateImpedimentFraction(double? impedimentFraction)
        {
            ImpedimentFraction = impedimentFraction;
        }

        /// <summary>
        /// Passes this object to the supplied AssignYears; a null argument throws a
        /// NullReferenceException.
        /// </summary>
        private void initAgeToBH(IAgeToBreastHeight ageToBhFunc)
        {
            ageToBhFunc.AssignYears(this);
        }

        private bool getSouthEastFromCounty(CountyCode county)
        {
            // True for six county codes and false for every other code, Undefined included.
            if (county == CountyCode.AB || //Stockholm
                county == CountyCode.C || //Uppsala
                county == CountyCode.D || //Sodermanland
                county == CountyCode.E || //Östergötland
                county == CountyCode.F || //Jönköping
                county == CountyCode.H)
            {
                return true;
            }
            else
                return false;
        }

        internal SiteIndexManager getCopyOfSiteIndexManager()
        {
            return (SiteIndexManager)_siteIndexManager.Clone();
        }

        /// <summary>
        /// The flags come from SiteSettingsConverter based on VegetationTypeCode alone, so this
        /// must run after that property has its final value.
        /// </summary>
        private void initDerivedVariables(out bool isHerb, out bool isRich, out bool isPoor)
        {
            isHerb = SiteSettingsConverter.IsHerb(VegetationTypeCode);
            isRich = SiteSettingsConverter.IsRich(VegetationTypeCode);
            isPoor = SiteSettingsConverter.IsPoor(VegetationTypeCode);
        }

        /// <summary>
        /// Tries three sources in order: the unit's own east/north pair; then the treatment unit's
        /// polygon centre, which overwrites both coordinates; and finally Latitude with the stored
        /// or fallback Longitude, converted through GISHelpers. Only the first two update Longitude
        /// from the projection.
        /// </summary>
        private void setCoordinates(TreatmentUnit treatmentUnit)
        {
            //init coordinates
            if (EastCoordinate != null && NorthCoordinate != null)
            {
                initializeCoordinates((float)EastCoordinate.Value, (float)NorthCoordinate.Value);
                return;
            }
            if (treatmentUnit != null && treatmentUnit.PolygonCenter != null)
            {
                EastCoordinate = treatmentUnit.PolygonCenter.Value.X;
                NorthCoordinate = treatmentUnit.PolygonCenter.Value.Y;
                initializeCoordinates((float)EastCoordinate.Value, (float)NorthCoordinate.Value);
                return;
            }
            else
                if (Longitude == null)//if no valid coordinates are available, Skogaby's location is used
                    Longitude = 16.525;
            CoordinatesRT90 = Teldevex.Heureka.BaseLayer.GIS.GISHelpers.Rt9025gonVFromFromLongLat(Longitude.Value, Latitude);
            CoordinatesSweref99 = Teldevex.Heureka.BaseLayer.GIS.GISHelpers.Sweref99TMFromFromLongLat(Longitude.Value, Latitude);
        }

        /// <summary>
        /// Builds both projected forms from one point through CoordinateTransformer, then takes
        /// Longitude from the SWEREF 99 result. Latitude is left unchanged, so it still holds the
        /// input value.
        /// </summary>
        private void initializeCoordinates(float eastCoordinate, float northCoordinate)
        {
            var projectionCoords = new PointF(eastCoordinate, northCoordinate);
            CoordinatesRT90 = CoordinateTransformer.ToRt90(projectionCoords);
            CoordinatesSweref99 = CoordinateTransformer.ToSweref99(projectionCoords);
            var longLat = Teldevex.Heureka.BaseLayer.GIS.GISHelpers.LatLongFromSweref99TM(CoordinatesSweref99);
            Longitude = longLat.X;
        }

        /// <summary>
        /// Normalises the inputs before building the manager: Unknown species becomes Spruce, a
        /// null index becomes 0, and any other species is converted to a pine or spruce equivalent.
        /// A result below Double.Epsilon is replaced by the county default, and non-productive
        /// forest land always gets 8 regardless of the earlier steps.
        /// </summary>
        private static SiteIndexManager initSiteIndex(SpeciesGroupCode siteIndexSpecies, double? siteIndex, double? siteIndexH,
            double altitude, double latitude, bool isContinentalClimate, bool isHerb, SoilMoistureType soilMoisture, CountyCode county,
            double? siteIndex2 = null, LandUseCode landUseCode = LandUseCode.ForestProductive)
        {
            if(siteIndexSpecies == SpeciesGroupCode.Unknown)
                siteIndexSpecies = SpeciesGroupCode.Spruce;
            
            if (siteIndex == null)
                siteIndex = 0.0;

            if (siteIndexSpecies != SpeciesGroupCode.Spruce && siteIndexSpecies != SpeciesGroupCode.Pine)
            {
                siteIndex = SiteIndexConversion.ConvertToPineOrSpruceFromOther(ref siteIndexSpecies, siteIndex.Value, true);
            }
            if (siteIndex < Double.Epsilon)
            {
                var countyData = CountyData.GetDefaultCountyData(county);
                // The county's species is used only if the species is still Unknown at this point.
                // Since Unknown was already mapped to Spruce above, the caller's or the
                // conversion's species is kept unless the conversion set it to Unknown.
                siteIndexSpecies = siteIndexSpecies == SpeciesGroupCode.Unknown ? countyData.SiteIndexSpecies : siteIndexSpecies;

                 siteIndex = countyData.SiteIndex;
            }
            if (landUseCode == LandUseCode.ForestNonProductive)
                siteIndex = 8;

            return new SiteIndexManager(siteIndexSpecies, siteIndex.Value, siteIndexH, altitude, latitude, isContinentalClimate, 
                isHerb, soilMoisture, siteIndex2);
        }
    }
}
