/*
 * Models one sample plot through a simulation: its site data, a before-treatment and
 * after-treatment Period per simulation period, its trees, dead trees, tree layers, treatment
 * history and per-period sapling-model arrays, all sized to a maximum period count. Every
 * constructor calls initPredictionUnit first, builds SiteData, and then points Before[0] and
 * After[0] at one shared Period. Grow and UpdateBefore build _before[p] from a clone of
 * _after[p-1], and UpdateAfter splits After from Before once the current period changes. back and
 * Reset roll the Period arrays, sapling arrays, treatments and tree residual arrays back to an
 * earlier period. Trees, treatments, dead trees and tree layers load lazily through the
 * TreatmentUnit's ForestManager when their field is null, and the current period is always read
 * from the owning TreatmentUnit.
 */
using Microsoft.Office.Interop.Excel;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// No field is marked NonSerialized, so serializing a unit takes in every field shown,
    /// including the TreatmentUnit reference, the tree collection and the Period arrays.
    /// </summary>
    [Serializable()]
    public sealed class PredictionUnit 
    {
        /// <summary>
        /// Column ordinals that the IDataRecord constructor uses to index its record. They follow
        /// the select order of SqlSelectPredictionUnit one for one (CellGUID is 0,
        /// SoilBearingCapacity is 57), so adding, removing or reordering a selected column means
        /// renumbering these values to match.
        /// </summary>
        internal enum DBCol
        {
            CellGuid = 0,
            ReferenceUnitGuid = 1,
            EastCoordinate = 2,
            NorthCoordinate = 3,
            County = 4,
            Latitude = 5,
            Altitude = 6,
            SiteIndex = 7,
            DominantSpecies = 8,
            FractionImpediment = 9,
            MeanAgeTotal = 10,
            MeanAgeBreastHeight = 11,
            EvenAged = 12,
            Peat = 13,
            SoilMoisture = 14,
            VegetationType = 15,
            PlotType = 16,
            PlotArea = 17,
            Ditch = 18,
            TotalBasalArea = 19,
            FieldEstimatedBasalArea = 20,
            Region = 21,
            MeanDiameterArithmetic = 22,
            MeanHeightArithmetic = 23,
            DistanceToCoast = 24,
            GroundWater = 25,
            Climate = 26,
            Description = 27,
            TreatmentUnitGuid = 28,
            GroundLayer = 29,
            Texture = 30,
            Stems = 31,
            DataType = 32,
            Split = 33,
            CoordinateTypeCode = 34,
            MaturityClassCode = 35,
            SeedTrees = 36,
            SiteIndexH = 37,
            Humidity = 38,
            Damage = 39,
            IpakRegion = 40,
            PartOfSwedenFromIpak = 41,
            MaritimeFromIpak = 42,
            ContinentalFromIpak = 43,
            CoastFromIpak = 44,
            Region5FromIpak = 45,
            GotlandFromIpak = 46,
            SouthEastFromIpak = 47,
            DataOrigin = 48,
            CleaningProposal = 49,
            RegenerationProposal = 50,
            SlopeTypeCode = 51,
            SlopeDirectionCode = 52,
            SoilDepthCode = 53,
            SiteIndex2 = 54,
            SiteIndexBestMethod = 55,
            Surface = 56,
            SoilBearingType = 57,
        }

        /// <summary>
        /// _after[p] and _before[p] hold the state of period p after and before that period's
        /// treatment. Slots for periods not yet reached are null. While nothing has changed the
        /// period, both arrays hold the same Period object at that index, and UpdateAfter and
        /// createCloneWithoutTrees both rely on that reference equality.
        /// </summary>
        private Period[] _after;
        private Period[] _before;
        /// <summary>
        /// TreeData for most constructors, PlotData for the StandObjectData one, and the caller's
        /// value for the long parameter lists. FixIncorrectPlotType only switches an empty plot to
        /// saplings when this is TreeData.
        /// </summary>
        private readonly CommonForestModels.DataType _dataType;
        /// <summary>
        /// Left at its default value unless the record or row carries DataOrigin 1, which sets NFI.
        /// FixIncorrectPlotType applies its young-stand rule only to NFI units.
        /// </summary>
        private readonly CommonForestModels.DataOrigin _dataOrigin;
        private readonly SiteData _siteData;
        /// <summary>
        /// _plotArea is in square metres. _treeExpansionFactor is derived from it and from the
        /// impediment fraction, and is recomputed only by UpdateTreeExpansionFactor, which the
        /// PlotArea setter calls.
        /// </summary>
        private double _plotArea;
        private double _treeExpansionFactor;
        /// <summary>
        /// Multiplier applied in Stems, and copied to clones by MemberwiseClone in
        /// createCloneWithoutTrees.
        /// </summary>
        private double _weight = 1;
        /// <summary>
        /// _cellGuid is replaced with a new Guid for every clone, while _originalCellGuid is
        /// carried over unchanged by MemberwiseClone. A clone therefore still points back to the
        /// unit it was first built from.
        /// </summary>
        private Guid _cellGuid;
        private readonly Guid _originalCellGuid;
        /// <summary>
        /// Comes from the record or row when loaded from a database. It equals _cellGuid in the
        /// default and long-parameter constructors, and is an independent new Guid in the SiteData
        /// and StandObjectData constructors.
        /// </summary>
        private readonly Guid _referenceUnitGuid;
        /// <summary>
        /// Null until load() fills it, unless initPredictionUnit was asked to create collections.
        /// The PreviousTreatments getter and FindTreatment both trigger load() when it is null.
        /// </summary>
        private TreatmentCollection _treatments;
        private TreatmentUnit _treatmentUnit;
        /// <summary>
        /// Cached text returned by ToString. It is rebuilt only by updateToString (constructors,
        /// Clone and the TreatmentUnit setter), so later edits to the site description do not show
        /// until one of those runs.
        /// </summary>
        private string _toString;
        /// <summary>
        /// Jagged arrays indexed [period][species]. Each inner array is
        /// MainSaplingCalculatorSpeciesCount long and starts at zeros. back and IncreaseMaxPeriod
        /// refill rows with new zeroed arrays.
        /// </summary>
        private double[][] _mainSaplingFunctionMeanHeight;
        private double[][] _mainSaplingFunctionMeanAge;
        private CommonForestModels.SpeciesDict _initialMeanAgePerSpecies;
        /// <summary>
        /// The three lists below stay null for units built from an IDataRecord and are filled on
        /// first access through load(). IsLoaded tests only _trees.
        /// </summary>
        private TreeCollection _trees;
        private List<DeadTree> _deadTrees;
        private List<TreeLayer> _treeLayers;

        /// <summary>
        /// Read by the first rule in FixIncorrectPlotType: only once this is true can a TreeData
        /// plot with no trees be switched from Trees to Saplings. Nothing in this class sets it.
        /// </summary>
        [Browsable(false)]
        public bool Initialized { get; set; }

        /// <summary>
        /// Worked example: 3 counted stems on a 314.16 sqm plot with no impediment and weight 1
        /// give 3 × 10000 / 314.16 ≈ 95.5.
        /// </summary>
        public double Stems
        {
            get
            {
                var stems = 0.0;
                foreach (var tree in Trees)
                {
                    if (tree.IsValidAndNotRemoved(false, CurrentPeriod))
                        stems += tree.Stems;
                }
                // Only trees that are valid and not removed in the current period are counted,
                // then scaled to per hectare and by Weight. _weight is 1 until AssignWeight
                // changes it.
                return stems * Weight * TreeExpansionFactor;
            }
        }

        /// <summary>
        /// Both index the arrays with _treatmentUnit.CurrentPeriod directly, so unlike the
        /// CurrentPeriod property they need a TreatmentUnit. They return null for a period that has
        /// not been built yet, or that back has cleared.
        /// </summary>
        public Period After => _after[_treatmentUnit.CurrentPeriod];

        public Period Before => _before[_treatmentUnit.CurrentPeriod];

        /// <summary>
        /// Returns the live arrays, not copies, so writes through them change this unit's history.
        /// </summary>
        public Period[] AfterArray => _after;

        public Period[] BeforeArray => _before;

         public CommonForestModels.DataType DataType => _dataType;

        [Browsable(false)]
        public CommonForestModels.DataOrigin DataOrigin => _dataOrigin;

        /// <summary>
        /// The setter is internal; clones receive a fresh value from createCloneWithoutTrees
        /// instead.
        /// </summary>
        public Guid PredictionUnitGuid
        {
            get => _cellGuid;
            internal set => _cellGuid = value;
        }

        public Guid OriginalPredictionUnitGuid => _originalCellGuid;

        public SiteData SiteData => _siteData;

        /// <summary>
        /// A null field triggers load(), which is expected to set _treatments. The setter stores
        /// the collection as given and does not rebind it to this unit's TreatmentUnit.
        /// </summary>
        public TreatmentCollection PreviousTreatments
        {
            get
            {
                if (_treatments == null)
                {
                    load();
                }
                return _treatments;
            }
            set => _treatments = value;
        }

        public TreatmentUnit TreatmentUnit
        {
            get => _treatmentUnit;
            // Propagates the new unit to the treatment collection, to the tree collection and to
            // each tree, then refreshes the cached ToString text. It reads the fields directly, so
            // it never triggers a lazy load; collections that are not loaded yet are skipped.
            set
            {
                _treatmentUnit = value;
                if (_treatments != null)
                {
                    _treatments.TreatmentUnit = value;
                }
                if (_trees != null)
                {
                    _trees.SetTreatmentUnit(value);
                    foreach (var tree in _trees)
                    {
                        tree.SetTreatmentUnit(value);
                    }
                }
                updateToString();
            }
        }

        public TreeCollection Trees
        {
            get
            {
                if (_trees == null)
                {
                    load();
                }
                return _trees;
            }
            // Detaches this unit's handler from the old collection before swapping, so the old
            // collection no longer calls back into this unit. The new value must not be null,
            // because the handler is attached to it at once; after that, the plot type is checked
            // against the new tree count.
            set
            {
                if(_trees != null)
                    _trees.TreesFinishedInitialization -= TreesOnTreesFinishedInitialization;
                _trees = value;
                _trees.TreesFinishedInitialization += TreesOnTreesFinishedInitialization;
                
                FixIncorrectPlotType();
            }
        }

        /// <summary>
        /// Re-runs the plot-type check once the collection signals that it has finished
        /// initializing, because the tree count it depends on may only be final at that point.
        /// </summary>
        private void TreesOnTreesFinishedInitialization(object sender, EventArgs eventArgs)
        {
            FixIncorrectPlotType();
        }

        public List<DeadTree> DeadTrees
        {
            get
            {
                if (_deadTrees == null)
                {
                    load();
                }
                return _deadTrees;
            }
            set => _deadTrees = value;
        }

        /// <summary>
        /// The setter re-runs FixIncorrectPlotType because its NFI young-stand rule depends on
        /// whether the layer list is empty.
        /// </summary>
        public List<TreeLayer> TreeLayers
        {
            get
            {
                if (_treeLayers == null)
                {
                    load();
                }
                return _treeLayers;
            }
            set { 
                _treeLayers = value;
                FixIncorrectPlotType();                
            }
        }

        public double Weight => _weight;

        /// <summary>
        /// The setter stores the caller's array itself, so its outer length should cover every
        /// period index later passed to the Get and Set methods below; an index beyond it throws.
        /// </summary>
        public double[][] MainSaplingFunctionMeanHeight
        {
            get => _mainSaplingFunctionMeanHeight;
            set
            {
                _mainSaplingFunctionMeanHeight = value;
            }
        }

        public double[] GetMainSaplingFunctionMeanHeight(int period)
        {
            return _mainSaplingFunctionMeanHeight[period];
        }

        /// <summary>
        /// Replaces the whole species row for one period with the caller's array, not a copy of it.
        /// </summary>
        public void SetMainSaplingFunctionMeanHeight(int period, double[] speciesMeanHeight)
        {
            _mainSaplingFunctionMeanHeight[period] = speciesMeanHeight;
        }

        public CommonForestModels.SpeciesDict InitialMeanAgePerSpecies
        {
            get => _initialMeanAgePerSpecies;
            set
            {
                _initialMeanAgePerSpecies = value;
            }
        }

        public double[][] MainSaplingFunctionMeanAge
        {
            get => _mainSaplingFunctionMeanAge;
            set
            {
                _mainSaplingFunctionMeanAge = value;
            }
        }

        public double[] GetMainSaplingFunctionMeanAge(int period)
        {
            return _mainSaplingFunctionMeanAge[period];
        }

        public void SetMainSaplingFunctionMeanAge(int period, double[] speciesMeanAge)
        {
            _mainSaplingFunctionMeanAge[period] = speciesMeanAge;
        }

        /// <summary>
        /// Uses 314.16 as the plot area. The default Guid argument is Guid.Empty, so the next
        /// constructor generates a new Guid.
        /// </summary>
        public PredictionUnit(int maxPeriods, TreatmentUnit t) : this(maxPeriods, t, 314.16) { }
        /// <summary>
        /// Builds a tree-data unit on fixed site data (17, Spruce), with period 0 of type Trees and
        /// EvenAged. A caller-supplied non-empty Guid becomes the cell Guid, and the reference-unit
        /// Guid is set to the same value.
        /// </summary>
        public PredictionUnit(int maxPeriods, TreatmentUnit t, double plotArea, Guid guid = new Guid())
        {
            // Must run first: it allocates the _before and _after arrays written below. With
            // collections created, it also calls FixIncorrectPlotType while Initialized is still
            // false and _before is still null, so that call returns without changes.
            initPredictionUnit(maxPeriods, t, true);
            _dataType = CommonForestModels.DataType.TreeData;

            _siteData = new SiteData(17,CommonForestModels.SpeciesGroupCode.Spruce);

            // _siteData is already set here, so UpdateTreeExpansionFactor, called through the
            // setter, sees any impediment fraction it holds.
            PlotArea = plotArea;
            _cellGuid = guid == Guid.Empty ? Guid.NewGuid() : guid;
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = _cellGuid;
            
          
            _before[0] = new Period(_siteData, CommonForestModels.PlotTypes.Trees, CommonForestModels.AgeType.EvenAged); //use trees as default type.
            // Both slots share one object, so UpdateAfter's reference check will clone it before
            // the after state diverges.
            _after[0] = _before[0];    

            checkValidSiteIndex();
            updateToString();
        }

        /// <summary>
        /// Keeps the caller's SiteData object by reference, so later changes to it are visible
        /// through SiteData. Period 0 starts with Unknown plot and age types.
        /// </summary>
        public PredictionUnit(int maxPeriods, TreatmentUnit treatmentUnit, SiteData siteData)
        {
            initPredictionUnit(maxPeriods, treatmentUnit, true);
            _dataType = CommonForestModels.DataType.TreeData;

            _siteData = siteData;
            // 10 × 10 × π ≈ 314.159 sqm. With no impediment, the expansion factor is 10000 /
            // 314.159 ≈ 31.83.
            PlotArea = 10d * 10d * Math.PI;
            _cellGuid = Guid.NewGuid();
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = Guid.NewGuid();
           
           
            _before[0] = new Period(_siteData, CommonForestModels.PlotTypes.Unknown, CommonForestModels.AgeType.Unknown);
            _after[0] = _before[0];

            checkValidSiteIndex();
            updateToString();
        }

        /// <summary>
        /// Builds a PlotData unit from stand-level data, filling missing values with fixed defaults
        /// before constructing SiteData.
        /// </summary>
        public PredictionUnit(int maxPeriods, TreatmentUnit treatmentUnit, StandObjectData standObjectData)
        {
            initPredictionUnit(maxPeriods, treatmentUnit, true);
            _dataType = CommonForestModels.DataType.PlotData;

            // _siteData is still null here, so the setter's expansion factor ignores impediment.
            // It is recomputed at the end of the constructor, once SiteData exists.
            PlotArea = 10d * 10d * Math.PI;

            _cellGuid = Guid.NewGuid();
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = Guid.NewGuid();

            double? fractionImpediment = null;
            // The fraction needs the impediment area plus either the total area or the productive
            // area. The total is preferred; otherwise it is impediment plus productive. Example:
            // impediment 2 and productive 8 with no total give 2 / 10 = 0.2. When the inputs are
            // missing, the fraction stays null.
            if (standObjectData.ImpedimentArea != null && (standObjectData.TotalArea != null || standObjectData.ProductiveArea != null))
            {
                var totalArea = standObjectData.TotalArea ?? standObjectData.ImpedimentArea.Value + standObjectData.ProductiveArea.Value;
                fractionImpediment = standObjectData.ImpedimentArea.Value / totalArea;
            }


            double? meanAge = null;
            
            // For maturity classes K1 and K2 the stand's mean age is discarded. The value chosen
            // here feeds both the total and the breast-height mean-age arguments below.
            if (standObjectData.MaturityClass == MaturityClassSKSType.K1 || standObjectData.MaturityClass == MaturityClassSKSType.K2)
                meanAge = null;
            else
                meanAge = standObjectData.MeanAge;

            // A missing site index becomes 0. The other nullable inputs fall back to their type
            // defaults, except vegetation (Bilberry), soil moisture (Mesic), climate (Other) and
            // maturity class (E1), which have explicit fallbacks.
            var siteIndex = standObjectData.SIS ?? 0;
            var domSpecies = standObjectData.SiteIndexSpecies.GetValueOrDefault();
            var regSpecies = standObjectData.RegenerationSpecies.GetValueOrDefault();
            var countyCode = standObjectData.CountyCode.GetValueOrDefault();
            var lat = standObjectData.Latitude.GetValueOrDefault();
            var alt = standObjectData.Altitude.GetValueOrDefault();
            var veg = standObjectData.VegetationTypeCode.GetValueOrDefault(VegetationType.Bilberry);
            var ditch = standObjectData.Ditch;
            // The region is derived from the county code, so a missing county yields the region of
            // the default county value.
            var region = standObjectData.CountyCode.GetValueOrDefault().ToRegionCode2009();
            var eastCoord = standObjectData.CoordEast.GetValueOrDefault();
            var northCoord = standObjectData.CoordNorth.GetValueOrDefault();
            var impFrac = fractionImpediment;
            var peat = standObjectData.Peat;
            var soilMoist = standObjectData.SoilMoistCode.GetValueOrDefault(SoilMoistureType.Mesic);
            // Values the stand data does not carry are fixed here: no distance to coast, seed
            // trees, site index H, damage or humidity, an empty description, split false, and
            // coordinates treated as SWEREF.
            int? distCoast = null;
            var groundWater = standObjectData.SoilWaterCode;
            var soilDepth = standObjectData.SoilDepthCode;
            var climate = standObjectData.ClimateCode.GetValueOrDefault(ClimateCode.Other);
            var descr = "";
            var texture = standObjectData.TextureCode;
            var split = false;
            var groundLayer = standObjectData.GroundLayerCode;
            int? seedTrees = null;
            var coordType = CoordinateType.Coord_SWEREF;
            // The maturity class is converted to the RIS classification using the stand's mean
            // total height as well as its class.
            var maturityClass = MaturityClassConverter.GetMaturityClassRISType(standObjectData.MaturityClass.GetValueOrDefault(MaturityClassSKSType.E1), standObjectData.MeanHeightTotal);
            double? siteIndexH = null;
            int? damage = null;
            int? humidity = null;
            
            // Arguments are positional, so their order must match the SiteData constructor
            // exactly; the trailing inline comments mark which slots the nulls and mean-age values
            // fill.
            this._siteData = new SiteData(
                siteIndex,
                domSpecies,
                regSpecies,
                countyCode,
                lat,
                alt,
                veg,
                ditch,
                region,
                eastCoord,
                northCoord,
                impFrac,
                peat,
                soilMoist,
                distCoast,
                groundWater,
                soilDepth,
                climate,
                descr,
                texture,
                split,
                groundLayer,
                seedTrees,
                coordType,
                maturityClass,
                siteIndexH,
                damage,
                humidity,
                null, //field est. BA
                meanAge, //mean age total
                meanAge, //mean age breast height
                standObjectData.Slope, //slope
                standObjectData.Surface,
                standObjectData.SoilBearingCapacity,
                null
                );
            // Redone now that _siteData carries the impediment fraction. Example: a fraction of
            // 0.2 on 314.159 sqm gives a productive area of 251.33 and a factor of 10000 / 251.33
            // ≈ 39.79, instead of 31.83.
            UpdateTreeExpansionFactor();

            int period = 0;
            _before[period] = new Period(_siteData, CommonForestModels.PlotTypes.Unknown, CommonForestModels.AgeType.Unknown);
            _after[period] = _before[period];

            checkValidSiteIndex();
            updateToString();
        }

        /// <summary>
        /// Forwards domSpecies as both the dominant and the regeneration species to the full
        /// constructor below.
        /// </summary>
        public PredictionUnit(
            int maxPeriods,
            TreatmentUnit treatmentUnit, 
            CommonForestModels.DataType dataType, 
            double? siteIndex,
            CommonForestModels.SpeciesGroupCode domSpecies, 
            CommonForestModels.AgeType evenAgeCode, 
            CommonForestModels.PlotTypes? unitType, 
            CommonForestModels.CountyCode county, 
            double latitude, 
            double altitude, 
            CommonForestModels.VegetationType? vegetationType, 
            double plotArea, 
            bool ditch, 
            CommonForestModels.RegionCode2009 region,             
            double? eastCoord,
            double? northCoord,
            double? impedimentFraction, 
            bool peat, 
            CommonForestModels.SoilMoistureType soilMoist, 
            int? distanceToCoast, 
            CommonForestModels.SoilWaterCode? groundWater, 
            CommonForestModels.ClimateCode climate, 
            string description, 
            CommonForestModels.TextureType? texture, 
            bool split, 
            CommonForestModels.GroundLayerType? groundLayer, 
            int? seedTrees, 
            CommonForestModels.CoordinateType coordType,  
            CommonForestModels.MaturityClassRISType maturityClass,
            double? siteIndexH,
            int? damage,
            int? humidity,
            double? fieldEstBa,
            double? meanAgeTotal,
            double? meanAgeBH,
            CommonForestModels.SlopeType? slope,
            CommonForestModels.SurfaceType? surface,
            CommonForestModels.SoilBearingCapacityType? soilBearing
            ) 
            : this(
                  maxPeriods, 
                  treatmentUnit, 
                  dataType, 
                  siteIndex, 
                  domSpecies, 
                  domSpecies, 
                  evenAgeCode, 
                  unitType,
                  county,
                  latitude,
                  altitude,
                  vegetationType,
                  plotArea,
                  ditch,
                  region,
                  eastCoord,
                  northCoord,
                  impedimentFraction,
                  peat,
                  soilMoist,
                  distanceToCoast,
                  groundWater,
                  climate,
                  description,
                  texture,
                  split,
                  groundLayer,
                  seedTrees,
                  coordType,
                  maturityClass,
                  siteIndexH,
                  damage,
                  humidity,
                  fieldEstBa,
                  meanAgeTotal,
                  meanAgeBH,
                  slope,
                  surface,
                  soilBearing)
        {            
        }

        /// <summary>
        /// Full constructor for callers that already hold every site attribute. The SiteData is
        /// built from these values, and period 0 uses the given plot type and age code.
        /// </summary>
        public PredictionUnit(
            int maxPeriods, 
            TreatmentUnit treatmentUnit,
            CommonForestModels.DataType dataType,
            double? siteIndex,
            CommonForestModels.SpeciesGroupCode domSpecies,
            CommonForestModels.SpeciesGroupCode regSpecies,
            CommonForestModels.AgeType evenAgeCode,
            CommonForestModels.PlotTypes? unitType,
            CommonForestModels.CountyCode county,
            double latitude,
            double altitude,
            CommonForestModels.VegetationType? vegetationType,
            double plotArea,
            bool ditch,
            CommonForestModels.RegionCode2009 region,
            double? eastCoord,
            double? northCoord,
            double? impedimentFraction,
            bool peat,
            CommonForestModels.SoilMoistureType soilMoist,
            int? distanceToCoast,
            CommonForestModels.SoilWaterCode? groundWater,
            CommonForestModels.ClimateCode climate,
            string description,
            CommonForestModels.TextureType? texture,
            bool split,
            CommonForestModels.GroundLayerType? groundLayer,
            int? seedTrees,
            CommonForestModels.CoordinateType coordType,
            CommonForestModels.MaturityClassRISType maturityClass,
            double? siteIndexH,
            int? damage,
            int? humidity,
            double? fieldEstBa,
            double? meanAgeTotal,
            double? meanAgeBH,
            CommonForestModels.SlopeType? slope,
            CommonForestModels.SurfaceType? surface,
            CommonForestModels.SoilBearingCapacityType? soilBearing
            )
        {
            initPredictionUnit(maxPeriods, treatmentUnit, true);
            _dataType = dataType;
            // Set before _siteData exists, so the factor computed here ignores impediment until
            // the recomputation after SiteData is built.
            PlotArea = plotArea;
            // A null plot type becomes Unknown.
            var plotType = unitType ?? CommonForestModels.PlotTypes.Unknown;

            // A fraction above 0.99999 forces the Impediment plot type whatever unitType says.
            // Example: 1.0 becomes Impediment, while 0.95 keeps the given type.
            if (impedimentFraction.HasValue && impedimentFraction.Value > 0.99999f)
            {
                plotType = CommonForestModels.PlotTypes.Impediment;
            }


            // This SiteData call has no soil-depth parameter, so that argument is passed as null.
            this._siteData = new SiteData(
                siteIndex,
                domSpecies,
                regSpecies,
                county,
                latitude,
                altitude,
                vegetationType,
                ditch,
                region,
                eastCoord,
                northCoord,
                impedimentFraction,
                peat,
                soilMoist,
                distanceToCoast,
                groundWater,
                null,
                climate,
                description,
                texture,
                split,
                groundLayer,
                seedTrees,
                coordType,
                maturityClass,
                siteIndexH,
                damage,
                humidity,
                fieldEstBa,
                meanAgeTotal,
                meanAgeBH,
                slope,
                surface,
                soilBearing);
            UpdateTreeExpansionFactor();

            // The cell and reference-unit Guids are the same newly generated value in this
            // constructor.
            _cellGuid = Guid.NewGuid();
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = _cellGuid;
            
            _before[0] = new Period(_siteData, plotType, evenAgeCode);
            _after[0] = _before[0];            

            checkValidSiteIndex();
            updateToString();
        }

        /// <summary>
        ///    Plot area in sqm.
        /// </summary>
        public double PlotArea
        {
            get => _plotArea;
            // Each assignment recomputes the expansion factor, so changing the plot area later
            // also changes Stems and anything else that uses TreeExpansionFactor.
            set
            {
                _plotArea = value;
                UpdateTreeExpansionFactor();
            }
        }

        /// <summary>
        /// Divides one hectare by the productive area, clamped to at least 1 sqm. Example: a 100
        /// sqm plot with fraction 0.5 gives 50 sqm and a factor of 200. A fully impeded plot has 0
        /// productive sqm, which is clamped to 1 and gives 10000.
        /// </summary>
        public void UpdateTreeExpansionFactor()
        {
            _treeExpansionFactor = 10000d / Math.Max(1, ProductivePlotArea);
        }

        /// <summary>
        /// Walks _trees without a lazy load, so trees must already be loaded. A tree that has cut
        /// stems in the current period and no recorded index gets the index of the last treatment
        /// in this period's list. UpdateAfter calls it right after adding the treatment, so that
        /// index points at the treatment just added. Trees that already hold an index keep it.
        /// </summary>
        public void UpdateTreesCutTreatmentIndex()
        {
            foreach (var tree in _trees)
            {
                if (!tree.IndexOfTreatmentThatCutStems.HasValue && tree.GetStemsCut(CurrentPeriod) > 0)
                {
                    tree.IndexOfTreatmentThatCutStems = PreviousTreatments[CurrentPeriod].Length - 1;
                }
            }
        }

        /// <summary>
        /// Equals the plot area when there is no site data or no impediment fraction. Otherwise it
        /// is the non-impeded share: 314.16 × (1 − 0.25) = 235.62 sqm.
        /// </summary>
        public double ProductivePlotArea
        {
            get
            {
                if (_siteData == null || !_siteData.ImpedimentFraction.HasValue)
                    return _plotArea;

                return (1d - _siteData.ImpedimentFraction.Value) * _plotArea;
            }
        }
         

        public double TreeExpansionFactor => _treeExpansionFactor;

        /// <summary>
        /// Falls back to 0 when no TreatmentUnit is attached, unlike Before and After, which need
        /// one.
        /// </summary>
        public int CurrentPeriod
        {
            get
            {
                if (_treatmentUnit == null)
                {
                    return 0;
                }
                return _treatmentUnit.CurrentPeriod;
            }
        }

        public override string ToString() => _toString;

        /// <summary>
        /// The TreatmentUnit must already have advanced to the new period, which must be 1 or more,
        /// because index newPeriod − 1 is read. The new Before is a clone of the previous After
        /// with any breeding site-index effect applied, and After then shares it until a treatment
        /// splits them.
        /// </summary>
        public void Grow()
        {
            if (_trees == null)
            {
                load();
            }

            var newPeriod = _treatmentUnit.CurrentPeriod;
            var prevPeriod = newPeriod - 1;

            // Cloned rather than shared, so that changes made in the new period do not alter the
            // stored after-state of the previous one.
            _before[newPeriod] = _after[prevPeriod].Clone();
            updateBreedingSi(_before[newPeriod]);
            _after[newPeriod] = _before[newPeriod];

            // Each tree grows from prevPeriod into newPeriod before the collection re-sorts and
            // re-aggregates.
            foreach (var tree in _trees)
            {
                tree.Grow(newPeriod, prevPeriod);
            }

            // Sorting and refreshing the before aggregates must come first, because
            // calculateNewOverstoreyState reads Trees.Before mean age and basal area.
            _trees.Sort(TreeCollection.SortType.Before, true);
            _trees.UpdateBefore();

            // A second sort and update runs only if some tree changed its overstorey state,
            // because that reclassification changes the aggregates that exclude overstorey trees.
            if (calculateNewOverstoreyState())
            {
                _trees.Sort(TreeCollection.SortType.Before, true);
                _trees.UpdateBefore();
            }
        }

        /// <summary>
        /// Derives a diameter limit from an estimated mean age, the before-state basal area and the
        /// site index, and asks every tree to update its overstorey state against that limit.
        /// Returns true if any tree reported a change.
        /// </summary>
        private bool calculateNewOverstoreyState()
        {
            var newPeriod = TreatmentUnit.CurrentPeriod;
            var prevPeriod = newPeriod - 1;

            // In period 0, the age is the current before-state mean age excluding overstorey.
            // Otherwise, when Find for the final-felling types in newPeriod with count 1 returns
            // 0, the age is just the period length. In any other case it is the previous
            // after-state age plus the period length; example: age 40 with a 5-year period gives
            // 45.
            var meanAgeIfNoFelling = newPeriod == 0 ?
                Trees.Before.MeanAgeTotalExclOverstorey :
                    Trees.TreatmentUnit.Treatments.Find(newPeriod,
                                    CommonForestModels.TreatmentType.FinalFelling | CommonForestModels.TreatmentType.FinalFellingSeedTrees,
                                    1) == 0 ?
                        Trees.PredictionUnit.TreatmentUnit.GetPeriodLength(newPeriod) :
                        Trees.GetAfter(prevPeriod).MeanAgeTotalExclOverstorey + Trees.PredictionUnit.TreatmentUnit.GetPeriodLength(newPeriod);

            var dlim = CommonForestModels.CommonForestModelCalculator.DiameterLimitOverstoreyTrees(meanAgeIfNoFelling, Trees.Before.BasalArea, Trees.PredictionUnit.SiteData.SiteIndex);

            // The existing comments refer to saved sample trees. The loop keeps the smallest
            // diameter among trees flagged Overstorey, and the limit is lowered to it when that is
            // smaller. Example: diameters 30 and 24 with a limit of 28 give a limit of 24.
            if (Before.PlotType.HasFlag(CommonForestModels.PlotTypes.Saplings))
            {
                /* Finns sparade provyteträd så har vi nåt gammalt ungskog-ställe. */
                double? maxDiaSavedTrees = null;
                foreach (var tree in Trees.Where(t => t.TreeType.HasFlag(CommonForestModels.TreeType.Overstorey)))
                {
                    if (!maxDiaSavedTrees.HasValue || tree.Diameter < maxDiaSavedTrees.Value)
                    {
                        maxDiaSavedTrees = tree.Diameter;
                    }
                }

                /* Använd kantträdsreglering med sparade provyteträdens max dia */
                if (maxDiaSavedTrees.HasValue)
                    dlim = Math.Min(dlim, maxDiaSavedTrees.Value);

            }

            bool stateChanged = false;
            /* Konvertera till överståndare (Träd i aktuellt beståndslager med dia > dia-gräns), konverteras det inte till överståndare skall de vara Träd istället! */
            foreach (var tree in _trees)
            {
                // The compound |= still calls UpdateOverstoreyState for every tree after the first
                // change, so the whole collection is reclassified, not just the trees up to the
                // first change.
                stateChanged |= tree.UpdateOverstoreyState(dlim);
            }

            return stateChanged;
        }
        /**
         * Retrieves the most current type of a specific treatment.
         */
        public bool CheckTreatment(int after, int before, CommonForestModels.TreatmentType treatment)
        {
            return FindTreatment(after, before, treatment) > -1;
        }

        /**
         * Retrieves the most current type of a specific treatment.
         */
        public int FindTreatment(int after, int before, CommonForestModels.TreatmentType treatment)
        {
            if (_treatments == null)
            {
                load(); // _treatments are now set
            }

            int afterIdx = _treatmentUnit.FindPeriod(_treatmentUnit.Year - after);
            int beforeIdx = _treatmentUnit.FindPeriod(_treatmentUnit.Year - before);

            return _treatments.Find(afterIdx, treatment, afterIdx - beforeIdx + 1);
        }

        /// <summary>
        /// The copy carries new Guids and cloned periods, treatments and lists, and its trees are
        /// cloned against the copy and rebound to t. If this unit's trees were never loaded, the
        /// copy also has none and loads them lazily later.
        /// </summary>
        public PredictionUnit Clone(TreatmentUnit t)
        {
            var clone = createCloneWithoutTrees(t);
           
            //clone trees                
            if (_trees != null)
            {
                clone._trees = _trees.Clone(clone);
                clone._trees.SetTreatmentUnit(t);
            }

            clone.checkValidSiteIndex();
            clone.updateToString();

            return clone;
        }

        public PredictionUnit CloneNoTrees()
        {
            return CloneNoTrees(_treatmentUnit);
        }

        /// <summary>
        /// Gives the copy an empty tree collection sized to the period count and refreshes its
        /// aggregates. The plot-type check then runs; for an initialized TreeData unit whose
        /// period-0 type has the Trees flag, it turns that type into Saplings on the copy's own
        /// cloned Period.
        /// </summary>
        public PredictionUnit CloneNoTrees(TreatmentUnit cloneTreatmentUnit)
        {
            var clone = createCloneWithoutTrees(cloneTreatmentUnit);
            clone._trees = new TreeCollection(_after.Length, clone);
            clone._trees.UpdateBefore();
            clone._trees.UpdateVolumeBefore();
            clone.FixIncorrectPlotType();

            return clone;
        }

        /// <summary>
        /// Stores the value as given; Stems is the only place in this class that reads it.
        /// </summary>
        public void AssignWeight(double newWeight)
        {
            _weight = newWeight;
        }

        /// <summary>
        /// Uses &gt;= 0.99999, while the long-parameter constructor tests &gt; 0.99999f.
        /// </summary>
        public bool IsImpediment => SiteData.ImpedimentFraction != null && SiteData.ImpedimentFraction >= 0.99999;

        /// <summary>
        /// Builds a unit from one database record. Collections are not created here, so trees,
        /// treatments, dead trees and tree layers load on first access.
        /// </summary>
        public PredictionUnit(int maxPeriods, TreatmentUnit treatmentUnit, IDataRecord recPredictionUnit)
        {
            initPredictionUnit(maxPeriods, treatmentUnit, false);
            _dataType = CommonForestModels.DataType.TreeData;
            _siteData = new SiteData(treatmentUnit, recPredictionUnit);

            // The value passes through float, so the stored plot area keeps only single precision.
            // SiteData is built just before this, so the expansion factor includes the impediment
            // fraction.
            PlotArea = (float)Convert.ToDouble(recPredictionUnit.GetValue((int)DBCol.PlotArea));
            _cellGuid = recPredictionUnit.GetGuid((int)DBCol.CellGuid);
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = recPredictionUnit.GetGuid((int)DBCol.ReferenceUnitGuid);

            // Only the value 1 maps to NFI; null and every other value keep the default origin.
            if (!recPredictionUnit.IsDBNull((int)DBCol.DataOrigin))
            {
                if (recPredictionUnit.GetInt32((int)DBCol.DataOrigin) == 1)
                {
                    _dataOrigin = CommonForestModels.DataOrigin.NFI;
                }
            }

            // GetInt32 is called without a null check, so the EvenAged column must hold a value.
            CommonForestModels.AgeType evenAgeCode = (CommonForestModels.AgeType)recPredictionUnit.GetInt32((int)DBCol.EvenAged);
            CommonForestModels.PlotTypes unitType = CommonForestModels.PlotTypes.Unknown;
            // Codes 1, 2 and 3 map to Trees, Saplings and Impediment. A null or any other code
            // leaves the type Unknown.
            if (!recPredictionUnit.IsDBNull((int)DBCol.PlotType))
            {
                switch (recPredictionUnit.GetInt32((int)DBCol.PlotType))
                {
                    case 1:
                        unitType = CommonForestModels.PlotTypes.Trees;
                        break;
                    case 2:
                        unitType = CommonForestModels.PlotTypes.Saplings;
                        break;
                    case 3:
                        unitType = CommonForestModels.PlotTypes.Impediment;
                        break;
                }
            }
            
            if (recPredictionUnit.IsDBNull((int)DBCol.CleaningProposal) == false)
            {
                int ipakCleaningCode;
                // The column may come back as Int16 or as Int32 depending on the data source, so
                // the type is checked before reading; either way the code goes to FromIpakCode.
                if (recPredictionUnit.GetFieldType((int)DBCol.CleaningProposal) == typeof(Int16))
                    ipakCleaningCode = recPredictionUnit.GetInt16((int)DBCol.CleaningProposal);
                else
                    ipakCleaningCode = recPredictionUnit.GetInt32((int)DBCol.CleaningProposal);
                CleaningProposal = CleaningProposal.FromIpakCode(ipakCleaningCode);
            }

            if (recPredictionUnit.IsDBNull((int)DBCol.RegenerationProposal) == false)
            {
                int propCode;
                if (recPredictionUnit.GetFieldType((int)DBCol.RegenerationProposal) == typeof(Int16))
                    propCode = recPredictionUnit.GetInt16((int)DBCol.RegenerationProposal);
                else
                    propCode = recPredictionUnit.GetInt32((int)DBCol.RegenerationProposal);
                // Cast directly, so any integer in the column becomes a RegenerationType value.
                RegenerationProposal = (RegenerationType?)propCode;
            }

            // An impediment fraction of at least 0.99999 in SiteData overrides whatever plot type
            // the record gave.
            if (IsImpediment)
                unitType = CommonForestModels.PlotTypes.Impediment;
            
            _before[0] = new Period(_siteData, unitType, evenAgeCode);
            _after[0] = _before[0];
            
            checkValidSiteIndex();
            updateToString();
        }

        private void checkValidSiteIndex()
        {
        }

        /// <summary>
        /// Does nothing without a calculator. The effect comes from the calculator first and from
        /// its control table, drawn with random, when that yields null. Only a positive effect with
        /// a known bred species changes anything. For the after-state, UpdateAfter(null) runs first
        /// so that After is split from Before, and the change then applies to After alone.
        /// </summary>
        public void RecalculateSiteIndexBreeded(BreedingEffectCalculator calculator, Random random, bool before)
        {
            if (calculator == null)
                return;

            var bE = calculator.GetBreedingEffect(this);
            if (bE == null)
            {
                bE = calculator.GetBreedingEffectFromControlTable(this, random);
            }
            if (bE != null && bE > 0 && calculator.BreededSpecies != null)
            {
                if (!before)
                {
                    UpdateAfter(null);
                }
                modifyBreedingSi(before ? Before : After, calculator.BreededSpecies.Value, bE.Value);                
            }            
        }


        /// <summary>
        /// Finds the latest regeneration treatment that uses breeding and turns the years since it,
        /// less its year offset, into a production increase. Example: 20 years between the two
        /// period years and an offset of 5 give 15 years. A positive increase is then applied to
        /// periodData's site index.
        /// </summary>
        private void updateBreedingSi(Period periodData)
        {
            BreedingSpecification breedingSpec;
            Treatment treatmentThatBreeded;
            int periodThatBreeded;

            breedingSpec = getLastBreedingSpec(out treatmentThatBreeded, out periodThatBreeded);
            if (breedingSpec != null && periodThatBreeded >= 0)
            {
                //Planningyears = this year - the year of planting - offsetyear 5 = 5
                double planningYears = _treatmentUnit.GetYear(CurrentPeriod) - _treatmentUnit.GetYear(CurrentPeriod - periodThatBreeded) - treatmentThatBreeded.YearOffset;
                double newProduction = breedingSpec.GetIncreasedProductionPlantation(planningYears);
                
                if (newProduction > 0)
                {
                    modifyBreedingSi(periodData, treatmentThatBreeded.RegenerationDetails.SpeciesGroup, newProduction);
                }
            }            
        }

        private BreedingSpecification getLastBreedingSpec(out Treatment lastTreatment, out int period)
        {
            Treatment treatmentThatBreeded;
         
            // Searches PreviousTreatments for the latest planting, natural regeneration, sowing or
            // extensive regeneration, passing the final-felling types as a further argument. The
            // period found comes back through the out parameter.
            treatmentThatBreeded = PreviousTreatments.FindTreatment(CurrentPeriod, CommonForestModels.TreatmentType.Planting | CommonForestModels.TreatmentType.NaturalRegeneration | CommonForestModels.TreatmentType.Sowing | CommonForestModels.TreatmentType.ExtensiveRegeneration, PreviousTreatments.Count, CommonForestModels.TreatmentType.FinalFelling | CommonForestModels.TreatmentType.FinalFellingSeedTrees, out period);
            // A specification is returned only when breeding is switched on in that treatment's
            // regeneration settings. lastTreatment is set in both branches, even when null is
            // returned.
            if (period >= 0 && treatmentThatBreeded != null && treatmentThatBreeded.RegenerationDetails?.BreedingSettings?.UseBreeding == true)
            {
                lastTreatment = treatmentThatBreeded;

                return treatmentThatBreeded.RegenerationDetails.BreedingSettings.GetBreedingSpecification(
                    _treatmentUnit.GetTreatmentModelControlTable(period), treatmentThatBreeded.RegenerationDetails.SpeciesGroup);
            }

            lastTreatment = treatmentThatBreeded;
            return null;
        }

        /// <summary>
        /// Changes the SiteIndexManager of the given Period in place. Any other slot that holds the
        /// same Period object sees the change too.
        /// </summary>
        private void modifyBreedingSi(Period period, CommonForestModels.SpeciesGroupCode sp, double incProd)
        {
            period.SiteIndexManager.CalculateBredSiteIndex(incProd, sp, SiteData.County);
        }

        /// <summary>
        /// Builds a unit from typed dataset rows: the cell row and the reference-unit row supply
        /// SiteData. Collections are created up front, so no lazy load is needed for trees or
        /// treatments.
        /// </summary>
        public PredictionUnit(int maxPeriods, TreatmentUnit treatmentUnit, dsForest.CellRow cellRow, dsForest.ReferenceUnitRow referenceUnitRow)
        {
            initPredictionUnit(maxPeriods, treatmentUnit, true);
            _dataType = CommonForestModels.DataType.TreeData;

            this._siteData = new SiteData(treatmentUnit, cellRow, referenceUnitRow);

            PlotArea = referenceUnitRow.PlotArea;
            _cellGuid = cellRow.CellGUID;
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = referenceUnitRow.ReferenceUnitGUID;

            if (!referenceUnitRow.IsDataOriginNull() && referenceUnitRow.DataOrigin == 1)
            {
                _dataOrigin = CommonForestModels.DataOrigin.NFI;
            }

            if (!referenceUnitRow.IsCleaningProposalNull())
            {
                // The code's tens digit is the cleaning type and its units digit is the delay.
                // Example: 23 gives type 2 and delay 3. It is stored only if both are non-zero and
                // defined in their enums; otherwise CleaningProposal stays null.
                int ipakCleaningCode = referenceUnitRow.CleaningProposal;
                int cleaningType = ipakCleaningCode / 10;
                int cleaningDelay = ipakCleaningCode % 10;
                if (cleaningType != 0 && cleaningDelay != 0 && Enum.IsDefined(typeof(CleaningType), cleaningType) && Enum.IsDefined(typeof(CleaningDelay), cleaningDelay))
                {
                    CleaningProposal = new CleaningProposal((CleaningType)cleaningType, (CleaningDelay)cleaningDelay);
                }     
            }
            if (!referenceUnitRow.IsRegenerationProposalNull())
            {
                var regenerationProposal = referenceUnitRow.RegenerationProposal;
                // Unlike the IDataRecord constructor, values not defined in RegenerationType are
                // dropped here.
                if (Enum.IsDefined(typeof(CommonForestModels.RegenerationType), regenerationProposal))
                {
                    RegenerationProposal = (RegenerationType)regenerationProposal;
                }
            }

            // Codes 1, 2 and 3 map to Trees, Saplings and Impediment as in the record constructor,
            // and an impediment fraction of at least 0.99999 overrides them.
            CommonForestModels.AgeType evenAgeCode = (CommonForestModels.AgeType)referenceUnitRow.EvenAgedCode;
            CommonForestModels.PlotTypes unitType = CommonForestModels.PlotTypes.Unknown;
            if (!referenceUnitRow.IsPlotTypeCodeNull())
            {
                switch (referenceUnitRow.PlotTypeCode)
                {
                    case 1:
                        unitType = CommonForestModels.PlotTypes.Trees;
                        break;
                    case 2:
                        unitType = CommonForestModels.PlotTypes.Saplings;
                        break;
                    case 3:
                        unitType = CommonForestModels.PlotTypes.Impediment;
                        break;
                }
            }

            if (IsImpediment)
                unitType = CommonForestModels.PlotTypes.Impediment;

            _before[0] = new Period(_siteData, unitType, evenAgeCode);
            _after[0] = _before[0];

            checkValidSiteIndex();
            updateToString();
        }

        /// <summary>
        /// Both overloads run the basic UpdateAfter first, so After is already a separate object
        /// before its age code, and in the second overload its plot type, is overwritten.
        /// </summary>
        public void UpdateAfter(Treatment treatment, CommonForestModels.AgeType evenAgedCodeAfterTreatment)
        {
            UpdateAfter(treatment);
            _after[_treatmentUnit.CurrentPeriod].EvenAged = evenAgedCodeAfterTreatment;
        }

        public void UpdateAfter(Treatment treatment, CommonForestModels.AgeType evenAgedCodeAfterTreatment, CommonForestModels.PlotTypes plotTypeAfterTreatment)
        {
            UpdateAfter(treatment);
            _after[_treatmentUnit.CurrentPeriod].EvenAged = evenAgedCodeAfterTreatment;
            _after[_treatmentUnit.CurrentPeriod].PlotType = plotTypeAfterTreatment;
        }

        /// <summary>
        /// Sorts and re-aggregates the after state of the trees, records the treatment, and makes
        /// sure the current After is its own object. Passing null skips the recording but still
        /// refreshes and splits the state.
        /// </summary>
        public void UpdateAfter(Treatment treatment)
        {
            Trees.Sort(TreeCollection.SortType.After, false);
            Trees.UpdateAfter();
            Trees.UpdateVolumeAfter();

            if (treatment != null)
            {
                PreviousTreatments.Add(treatment);
                // The bitmask test is true when the treatment type shares any bit with cut-down,
                // final felling, crown thinning, conversion felling or final felling with seed
                // trees; only such treatments tag trees with their cutting index.
                if (((int)treatment.TreatmentType & ((int)CommonForestModels.TreatmentType.CutDown | (int)CommonForestModels.TreatmentType.FinalFelling | (int)CommonForestModels.TreatmentType.CrownThinning | (int)CommonForestModels.TreatmentType.ConversionFelling | (int)CommonForestModels.TreatmentType.FinalFellingSeedTrees)) > 0)
                {
                    UpdateTreesCutTreatmentIndex();
                }
            }

            /* Kopiera ”före” om ingen behandling skett */
            if (_after[_treatmentUnit.CurrentPeriod] == _before[_treatmentUnit.CurrentPeriod]) // If "after" period is the same as "before", copy before for the "after" period.
            {
                // Without this clone, setting EvenAged or PlotType on After in the overloads above
                // would also change Before, because the two slots would still hold the same
                // object.
                _after[_treatmentUnit.CurrentPeriod] = _before[_treatmentUnit.CurrentPeriod].Clone();
            }
        }

        /// <summary>
        /// Sorts and re-aggregates the before state of the trees. For period 1 or later, it
        /// rebuilds Before from a clone of the previous After, with breeding applied. In every
        /// period, After is then pointed at Before, which drops any separate after state the period
        /// had.
        /// </summary>
        public void UpdateBefore()
        {
            Trees.Sort(TreeCollection.SortType.Before, false);
            Trees.UpdateBefore();
            Trees.UpdateVolumeBefore();

            int period = _treatmentUnit.CurrentPeriod;
            if (period > 0)
            {
                bool hadPrevPeriod = false;
                CommonForestModels.PlotTypes prevPlotType = CommonForestModels.PlotTypes.Unknown;
                // A plot type already set on this period's Before, for example by an earlier pass,
                // survives the rebuild instead of being inherited from the previous After.
                if (_before[period] != null)
                {
                    prevPlotType = _before[period].PlotType;
                    hadPrevPeriod = true;
                }
                
                _before[period] = _after[period - 1].Clone();
                updateBreedingSi(_before[period]);

                if (hadPrevPeriod)
                {
                    _before[period].PlotType = prevPlotType;
                }
            }
            _after[period] = _before[period];
        }

        /// <summary>
        /// Rolls back to period 0 with treatments reverted and the reset flag set, so simulated
        /// trees are invalidated and period-0 sapling rows are cleared too.
        /// </summary>
        internal void Reset()
        {
            back(0, true, true);
        }

        internal void Back(int newPeriod, bool backTreatments)
        {
            back(newPeriod, backTreatments, false);
        }

        internal void Back(int newPeriod)
        {
            back(newPeriod, true, false);
        }

        /// <summary>
        /// Returns the unit to the state at the start of newPeriod's treatment: later periods are
        /// cleared, residual and harvest arrays are reset for newPeriod, and Before is rebuilt.
        /// Trees are loaded first if needed.
        /// </summary>
        private void back(int newPeriod, bool backTreatments, bool reset)
        {
            if (_trees == null)
            {
                load();
            }

            // The non-short-circuit & evaluates both operands, but the outcome is the same as with
            // &&: simulated trees are marked invalid only on a reset to period 0.
            if (newPeriod == 0 & reset)
            {
                _trees.SetSimulatedTreesAsInvalid();
            }
            _trees.Sort(TreeCollection.SortType.Before, true);
            // Sorting comes before removing invalid trees, so the removal works on a collection
            // already ordered by the before state.
            _trees.RemoveInvalidTrees();

            // After for newPeriod goes back to sharing Before, and every later Period slot is
            // nulled, so After and Before return null for those periods until they are rebuilt.
            _after[newPeriod] = _before[newPeriod];
            for (int i = newPeriod + 1; i < _after.Length; i++)
            {
                _after[i] = null;
                _before[i] = null;
            }

            // Sapling rows are cleared from newPeriod + 1 on, or from index 0 on a reset to period
            // 0. Example: Back(3) clears rows 4 and up; Reset clears every row.
            for (int i = newPeriod + (reset && newPeriod == 0 ? 0 : 1); i < _mainSaplingFunctionMeanAge.Length; i++)
            {
                _mainSaplingFunctionMeanAge[i] = new double[SaplingGrowthCalculatorBase.MainSaplingCalculatorSpeciesCount];
                _mainSaplingFunctionMeanHeight[i] = new double[SaplingGrowthCalculatorBase.MainSaplingCalculatorSpeciesCount];
            }

            // With backTreatments false, the treatment history is kept while the tree state is
            // rolled back.
            if (backTreatments)
            {
                _treatments.Back(newPeriod);
            }

            // In period 0 the damage degree is cleared to None. Otherwise, a degree that is
            // numerically higher than the previous period's is lowered to that previous value, and
            // a lower one is left alone.
            void revertDamageDegree(Tree t)
            {
                var prevPeriod = newPeriod - 1;
                if(prevPeriod < 0)
                {
                    t.DamageDegreeArray[newPeriod] = SaplingDamageSimulator.DamageDegree.None;
                    return;
                }

                if ((int)t.DamageDegreeArray[prevPeriod] < (int)t.DamageDegreeArray[newPeriod])
                {
                    t.DamageDegreeArray[newPeriod] = t.DamageDegreeArray[prevPeriod];
                }
            }

            // For trees and ingrown trees, undoes newPeriod's treatment: residual stems equal
            // current stems with no cut destination, harvest and left-in-forest counts are zero,
            // the category is Tree, and the residual tree type copies the current type.
            foreach (var tree in _trees.TreesAndIngrownTrees)
            {
                tree.SetStemsResidual(newPeriod, tree.StemsArray[newPeriod], Tree.CutStemsDestination.None);
                tree.StemsHarvestedArray[newPeriod] = 0;
                tree.StemsCutAndLeftInForestAsDeadwoodArray[newPeriod] = 0;
                tree.StemsCutAndLeftInForestAsLitterArray[newPeriod] = 0;
                tree.TreeCategoryResidualArray[newPeriod] = CommonForestModels.TreeCategoryType.Tree;
                tree.TreeTypeResidualArray[newPeriod] = tree.TreeTypeArray[newPeriod];
                revertDamageDegree(tree);
            }

            // The same reset for saplings, except the category becomes Sapling and the crop-tree
            // probability residual is also restored.
            foreach (var tree in _trees.SaplingsOnly)
            {
                tree.SetStemsResidual(newPeriod, tree.StemsArray[newPeriod], Tree.CutStemsDestination.None);
                tree.StemsHarvestedArray[newPeriod] = 0;
                tree.StemsCutAndLeftInForestAsDeadwoodArray[newPeriod] = 0;
                tree.StemsCutAndLeftInForestAsLitterArray[newPeriod] = 0;
                tree.TreeCategoryResidualArray[newPeriod] = CommonForestModels.TreeCategoryType.Sapling;
                tree.TreeTypeResidualArray[newPeriod] = tree.TreeTypeArray[newPeriod];
                tree.CropTreeProbablityResidualArray[newPeriod] = tree.CropTreeProbablityArray[newPeriod];
                revertDamageDegree(tree);
            }

            foreach (var tree in _trees.WaitingSaplingsOnly) 
            {
                
                // Walks every period from the last one down to newPeriod. Where current stems
                // minus residual stems, less the stems cut, is within float.Epsilon, residual
                // stems are set back to current stems. A residual category of WaitingSapling or
                // Sapling is written back unchanged.
                for (int period = tree.StemsResidualArray.Count - 1; period >= newPeriod; period--)
                {
                    var treeCategoryBefore = tree.TreeCategoryResidualArray[period];
                    if (Math.Abs(tree.StemsArray[period] - tree.StemsResidualArray[period]) - tree.GetStemsCut(period) <= float.Epsilon) //if stems and stemsresidual are very close, stems would equal stemsresidual.
                    { 
                        tree.SetStemsResidual(period, tree.StemsArray[period], Tree.CutStemsDestination.None);
                    }

                    if (treeCategoryBefore == CommonForestModels.TreeCategoryType.WaitingSapling || treeCategoryBefore == CommonForestModels.TreeCategoryType.Sapling)
                        tree.TreeCategoryResidualArray[period] = treeCategoryBefore;
                }
                tree.StemsHarvestedArray[newPeriod] = 0;
                tree.StemsCutAndLeftInForestAsDeadwoodArray[newPeriod] = 0;
                tree.StemsCutAndLeftInForestAsLitterArray[newPeriod] = 0;
                tree.CropTreeProbablityResidualArray[newPeriod] = tree.CropTreeProbablityArray[newPeriod];
                revertDamageDegree(tree);
            }

            foreach (var tree in _trees.WaitingTreesOnly)
            {
                // Waiting trees whose residual category is no longer WaitingTree in newPeriod get
                // their residual stems reset with the Harvested destination and become Tree again,
                // in this period and, where the arrays are long enough, in the next one.
                if (tree.TreeCategoryResidualArray[newPeriod] != CommonForestModels.TreeCategoryType.WaitingTree)
                {
                    tree.SetStemsResidual(newPeriod, tree.StemsArray[newPeriod], Tree.CutStemsDestination.Harvested);
                    tree.TreeCategoryResidualArray[newPeriod] = CommonForestModels.TreeCategoryType.Tree;

                    //To correct the state of the next period after treatment change. Currently only needed for NONE, because all other treatments back are set to none.
                    //A future improvement could be to set the NONE treatment correctly according to the existing treatments AC_Calc stand.
                    if (tree.TreeCategoryArray.Length > newPeriod + 1)
                        tree.TreeCategoryArray[newPeriod + 1] = CommonForestModels.TreeCategoryType.Tree;
                    if (tree.TreeCategoryResidualArray.Length > newPeriod + 1)
                        tree.TreeCategoryResidualArray[newPeriod + 1] = CommonForestModels.TreeCategoryType.Tree;
                }                
            }
            // Re-aggregates the before state and, when newPeriod is 1 or more, rebuilds Before
            // from the previous After, so the rolled-back period starts from consistent data.
            UpdateBefore();
        }

        /// <summary>
        /// Array.Resize also shrinks when maxPeriod is smaller, which drops later periods. New
        /// Period slots stay null, while missing sapling rows are filled with zeroed arrays. Trees
        /// and treatments are resized only if they are already loaded.
        /// </summary>
        public void IncreaseMaxPeriod(int maxPeriod)
        {
            Array.Resize(ref _before, maxPeriod);
            Array.Resize(ref _after, maxPeriod);
            Array.Resize(ref _mainSaplingFunctionMeanHeight, maxPeriod);
            Array.Resize(ref _mainSaplingFunctionMeanAge, maxPeriod);

            for (int i = 0; i < maxPeriod; i++)
            {
                if (_mainSaplingFunctionMeanHeight[i] == null)
                {
                    _mainSaplingFunctionMeanHeight[i] = new double[SaplingGrowthCalculatorBase.MainSaplingCalculatorSpeciesCount];
                }
                if (_mainSaplingFunctionMeanAge[i] == null)
                {
                    _mainSaplingFunctionMeanAge[i] = new double[SaplingGrowthCalculatorBase.MainSaplingCalculatorSpeciesCount];
                }
            }

            if (_trees != null)
            {
                _trees.IncreaseMaxPeriod(maxPeriod);
                foreach (var tree in _trees)
                {
                    tree.IncreaseMaxPeriod(maxPeriod);
                }
            }

            if (_treatments != null)
            {
                _treatments.IncreaseMaxPeriod(maxPeriod);
            }
        }

        public Guid ReferenceUnitGuid
        {
            get => _referenceUnitGuid;
        }

        /// <summary>
        /// Returns the same field as PredictionUnitGuid, which changes for each clone, unlike
        /// ReferenceUnitGuid.
        /// </summary>
        public Guid CellGuid
        {
            get => _cellGuid;
        }

        /// <summary>
        /// Set only by the IDataRecord and dataset constructors; other constructors leave it null.
        /// Clones share the value through MemberwiseClone.
        /// </summary>
        [Description("Regeneration proposal")]
        [DisplayName("Regeneration proposal")]
        [Browsable(false)]
        public RegenerationType? RegenerationProposal { get; private set; }

        [Description("Cleaning proposal")]
        [DisplayName("Cleaning proposal")]
        [Browsable(false)]
        public CleaningProposal CleaningProposal { get; private set; }

        /// <summary>
        /// Units built with collections created count as loaded at once; units built from an
        /// IDataRecord count as loaded only after load() fills _trees.
        /// </summary>
        internal bool IsLoaded() => _trees != null;

        /// <summary>
        /// The shallow MemberwiseClone shares SiteData, the tree collection reference and
        /// InitialMeanAgePerSpecies with the source. Both callers therefore replace _trees right
        /// after. Period arrays, sapling rows, treatments, dead trees and tree layers are copied,
        /// so edits to the clone's history do not reach the source.
        /// </summary>
        private PredictionUnit createCloneWithoutTrees(TreatmentUnit cloneTreatmentUnit)
        {
            PredictionUnit pu = (PredictionUnit)MemberwiseClone();
            pu._treatmentUnit = cloneTreatmentUnit;
            pu._cellGuid = Guid.NewGuid();

            pu._after = (Period[])_after.Clone();
            pu._before = (Period[])_before.Clone();
            pu._mainSaplingFunctionMeanHeight = (double[][])_mainSaplingFunctionMeanHeight.Clone();
            pu._mainSaplingFunctionMeanAge = (double[][])_mainSaplingFunctionMeanAge.Clone();

            for (int i = 0; i < _after.Length; i++)
            {

                if (_after[i] != null)
                {
                    pu._after[i] = _after[i].Clone();
                }
                if (_before[i] != null)
                {
                    // Keeps the Before/After sharing of each period intact in the copy, so
                    // UpdateAfter's reference test still recognises a period that has not been
                    // split yet.
                    if (_before[i] == _after[i])
                    {
                        pu._before[i] = pu._after[i];
                    }
                    else
                    {
                        pu._before[i] = _before[i].Clone();
                    }
                }
                if (_mainSaplingFunctionMeanHeight[i] != null)
                {
                    pu._mainSaplingFunctionMeanHeight[i] = (double[])_mainSaplingFunctionMeanHeight[i].Clone();
                }
                if (_mainSaplingFunctionMeanAge[i] != null)
                {
                    pu._mainSaplingFunctionMeanAge[i] = (double[])_mainSaplingFunctionMeanAge[i].Clone();
                }
            }

            // Treatments are cloned against the new TreatmentUnit; null lists stay null in the
            // copy and load lazily there.
            if (_treatments != null)
            {
                pu._treatments = _treatments.Clone(cloneTreatmentUnit);
            }
            if (_deadTrees != null)                                                
           {                                                                      
                pu._deadTrees = new List<DeadTree>();                             
                foreach (DeadTree td in _deadTrees)                               
                {                                                                 
                    pu._deadTrees.Add(td.Clone());                                
                }                                                                 
            }

            if (_treeLayers != null)
            {
                pu._treeLayers = new List<TreeLayer>();
                foreach (TreeLayer tl in _treeLayers)
                {
                    pu._treeLayers.Add(tl.Clone());
                }
            }

            return pu;
        }

        /// <summary>
        /// With createCollections true, trees, treatments, dead trees and tree layers start empty.
        /// With false they stay null, and the property getters load them. Every Period slot starts
        /// null, and every sapling row starts as zeros.
        /// </summary>
        private void initPredictionUnit(int maxPeriods, TreatmentUnit treatmentUnit, bool createCollections)
        {
            _treatmentUnit = treatmentUnit;

            if (createCollections)
            {
                _trees = new TreeCollection(maxPeriods, this);
                
                _treatments = new TreatmentCollection(treatmentUnit, maxPeriods);

                _deadTrees = new List<DeadTree>();
                _treeLayers = new List<TreeLayer>();

                FixIncorrectPlotType();
            }

            _before = new Period[maxPeriods];
            _after = new Period[maxPeriods];
            _mainSaplingFunctionMeanHeight = new double[maxPeriods][];
            for (int i = 0; i < maxPeriods; i++)
            {
                _mainSaplingFunctionMeanHeight[i] = new double[SaplingGrowthCalculatorBase.MainSaplingCalculatorSpeciesCount];
            }

            _mainSaplingFunctionMeanAge = new double[maxPeriods][];
            for (int i = 0; i < maxPeriods; i++)
            {
                _mainSaplingFunctionMeanAge[i] = new double[SaplingGrowthCalculatorBase.MainSaplingCalculatorSpeciesCount];
            }
        }

        /// <summary>
        /// Needs a TreatmentUnit, whose ForestManager is expected to fill this unit's collections.
        /// The plot-type check runs afterwards, because it depends on the trees and layers just
        /// loaded.
        /// </summary>
        private void load()
        {
            _treatmentUnit.ForestManager.LoadPredictionUnitSingle(this);

            FixIncorrectPlotType();
        }

        /// <summary>
        /// If we have not created any stands, we need to make change save mode from Trees to Sapling since we have no trees in the stand.
        /// If this case is not defined we will not be able to create new saplings in the stand. 
        /// The Save mode is normally changed in the Calculate method of PricessHandler. However, the method is call later.
        /// </summary>
        public void FixIncorrectPlotType()
        {
            // First rule: an initialized TreeData plot with no trees whose period-0 type has the
            // Trees flag gets its type replaced outright with Saplings; no other rule runs then.
            if (Initialized && _dataType == CommonForestModels.DataType.TreeData && _trees.Count == 0 && _before[0].PlotType.HasFlag(CommonForestModels.PlotTypes.Trees))
            {
                _before[0].PlotType = CommonForestModels.PlotTypes.Saplings;
                return;
            }

            // The remaining rule applies only to NFI units. Each guard below returns early, so it
            // proceeds only when period 0 lacks the Trees flag, tree layers are loaded and empty,
            // some trees are not saplings, and the maturity class is B3 young stand.
            if (_dataOrigin != CommonForestModels.DataOrigin.NFI)
                return;

            if (_before == null || _before.Length == 0 || _before[0].PlotType.HasFlag(CommonForestModels.PlotTypes.Trees))
                return;

            if (_treeLayers == null || _treeLayers.Count > 0)
                return;

            if (_trees == null || _trees.TreesOnly.Count == 0)
                return;

            if (SiteData == null || SiteData.MaturityClass != MaturityClassRISType.B3_YoungStand)
                return;

            // Walks backwards so that RemoveAt does not shift unvisited entries. HasFlag with the
            // combined value is true only for trees that carry both the Sapling and the
            // PlantedSapling bits.
            for (int i = Trees.Count - 1; i >= 0; i--)
            {
                var tree = Trees[i];
                if (tree.TreeType.HasFlag(CommonForestModels.TreeType.Sapling | CommonForestModels.TreeType.PlantedSapling))
                {
                    Trees.RemoveAt(i);
                    // The removed tree's stems are added to SiteData's sapling count for its
                    // species group, so they are kept as sapling data rather than lost.
                    SiteData.Saplings[tree.SpeciesGroup] += tree.Stems;
                }
            }

            // The OR keeps the existing flags, for example Saplings, and adds Trees.
            _before[0].PlotType |= CommonForestModels.PlotTypes.Trees;
        }

        private void updateToString()
        {
            if (_treatmentUnit != null)
            {
                // Produces "<treatment unit text>/<site description>", or the description alone
                // when no TreatmentUnit is attached.
                _toString = _treatmentUnit?.ToString() + "/" + _siteData.Description;
            }
            else
            {
                _toString = _siteData.Description;
            }
        }

        /// <summary>
        /// After this call, the next Trees access reloads the trees through load(), which needs a
        /// TreatmentUnit.
        /// </summary>
        public void UnsubscribeEvents()
        {
            if(_trees != null)
                _trees.TreesFinishedInitialization -= TreesOnTreesFinishedInitialization;
            _trees = null;
        }

        /// <summary>
        /// Selects the columns in the exact order of DBCol. Cell, TreatmentUnit, County and
        /// ReferenceUnit are inner-joined, so a cell lacking any of them is not returned.
        /// IpakRegion is left-joined, so its columns are null when no match exists.
        /// </summary>
        internal static readonly string SqlSelectPredictionUnit = " SELECT DISTINCT CellGUID" +
                                   ", Cell.ReferenceUnitGUID" +
                                   ", GPSEast" +
                                   ", GpsNorth" +
                                   ", Cell.DirectCountyCode" +
                                   ", Latitude" +
                                   ", Altitude" +
                                   ", SiteIndex" +
                                   ", DominantSpeciesCode" +
                                   ", ImpedimentFraction" +
                                   ", MeanAgeTotal" +
                                   ", MeanAgeBreastHeight" +
                                   ", EvenAgedCode" +
                                   ", Peat" +
                                   ", SoilMoistCode" +
                                   ", VegetationTypeCode" +
                                   ", PlotTypeCode" +
                                   ", PlotArea" +
                                   ", Ditch" +
                                   ", TotalBasalArea" +
                                   ", FieldEstimatedBasalArea" +
                                   ", County.Region" +
                                   ", MeanDiameterArithmetic" +
                                   ", MeanHeightArithmetic" +
                                   ", DistanceToCoast" +
                                   ", GroundWaterCode" +
                                   ", ClimateCode" +
                                   ", Cell.Description" +
                                   ", Cell.TreatmentUnitGUID" +
                                   ", GroundLayerCode" +
                                   ", TextureCode" +
                                   ", Stems" +
                                   ", DataTypeCode" +
                                   ", Split" +
                                   ", CoordinateTypeCode" +
                                   ", MaturityClassCode" +
                                   ", SeedTrees" +
                                   ", SiteIndexH" +
                                   ", Humidity" +
                                   ", Damage" +
                                   ", ReferenceUnit.IpakRegion" +
                                   ", IpakRegion.PartOfSweden" +
                                   ", IpakRegion.Maritime" +
                                   ", IpakRegion.Continental" +
                                   ", IpakRegion.Coast" +
                                   ", IpakRegion.Region5" +
                                   ", IpakRegion.Gotland" +
                                   ", IpakRegion.SouthEast" +
                                   ", DataOrigin" +
                                   ", CleaningProposal" +
                                   ", RegenerationProposal" +
                                   ", ReferenceUnit.SlopeTypeCode" +
                                   ", ReferenceUnit.SlopeDirectionCode" +
                                   ", ReferenceUnit.SoilDepthCode" +
                                   ", ReferenceUnit.SiteIndex2" +
                                   ", ReferenceUnit.SiteIndexBestMethod" +
                                   ", ReferenceUnit.Surface" +
                                   ", ReferenceUnit.SoilBearingCapacity" +
                                   " FROM (ReferenceUnit INNER JOIN " +
                                   " ((TreatmentUnit INNER JOIN Cell " +
                                   " ON TreatmentUnit.TreatmentUnitGUID=Cell.TreatmentUnitGUID)  " +
                                   "  INNER JOIN County ON County.DirectCountyCode = Cell.DirectCountyCode) " +
                                   " ON ReferenceUnit.ReferenceUnitGUID=Cell.ReferenceUnitGUID) " +
                                   " LEFT JOIN IpakRegion ON ReferenceUnit.IpakRegion = IpakRegion.IpakRegion";

        /// <summary>
        /// Maps inventory tables onto the same column names, with plot type fixed at 1, coordinate
        /// type fixed at 2 and plot area computed as radius × radius × pi(). Its column list ends
        /// at SouthEast, ordinal 47 in DBCol.
        /// </summary>
        [Obsolete]
        internal static readonly string SqlSelectInvPredictionUnit =
                                " SELECT  InvReferenceUnitTree.[ReferenceUnitTreeGUID] AS CellGUID," +
                                " InvReferenceUnit.[ReferenceUnitGUID] AS ReferenceUnitGUID, " +
                                " InvReferenceUnit.[TCordEast] AS GPSEast," +
                                " InvReferenceUnit.[TCordNorth] AS GpsNorth," +
                                " StandObjectPlot.[County] AS DirectCountyCode, " +
                                " StandObjectPlot.[Latitude] AS Latitude," +
                                " StandObjectPlot.[Altitude] AS Altitude," +
                                " InvReferenceUnit.[SiteIndex] AS SiteIndex, " +
                                " InvReferenceUnitSiteData.[DominantSpeciesCode] AS DominantSpeciesCode," +
                                " InvReferenceUnit.[ImpedimentPercentage] as ImpedimentPercentage, " +                                
                                " NULL AS MeanAgeTotal,InvReferenceUnitTree.[MeanAgeBreastHeight] AS MeanAgeBreastHeight," +
                                "InvReferenceUnitTree.[EvenAgedCode] AS  EvenAgedCode, " +
                                " InvReferenceUnitSiteData.[Peat] AS Peat," +
                                " InvReferenceUnitSiteData.[SoilMoistCode] AS SoilMoistCode, " +
                                " InvReferenceUnitSiteData.[VegetationTypeCode] AS VegitationTypeCode," +
                                " 1 AS PlotTypeCode, " +
                                " InvTreatmentUnit.[PlotRadiusTree] * InvTreatmentUnit.[PlotRadiusTree] * pi() AS PlotArea," +
                                " InvReferenceUnitSiteData.[Ditch] AS Ditch," +
                                " InvReferenceUnit.[TotalBasalArea] as TotalBasalArea," +
                                " NULL as FieldEstimatedBasalArea, " +
                                " County.[Region] AS Region," +
                                " NULL AS MeanDiameterArithmetic," +
                                " NULL AS MeanHeightArithmetic," +
                                " StandObjectPlot.[DistanceToCoast] AS DistanceToCoast," +
                                " InvReferenceUnitSiteData.[LaterW] As GroundWaterCode," +
                                " InvReferenceUnit.[ClimateCode] AS ClimateCode," +
                                " InvReferenceUnit.[PlotNr] AS Description," +
                                " InvReferenceUnit.[StandObjectGUID] As TreatmentUnitGUID," +
                                " InvReferenceUnitSiteData.[GroundLayerCode] AS GroundLayerCode," +
                                " InvReferenceUnitSiteData.[TextureCode] AS TextureCode," +
                                " NULL AS Stems," +
                                " NULL AS DataTypeCode," +
                                " InvReferenceUnitSiteData.[Split] AS Split," +
                                " 2 AS CoordinateTypeCode," + 
                                " StandObject.[MaturityClass] AS MaturityClassCode," +
                                " NULL AS SeedTrees," +
                                " NULL AS SiteIndexH," +
                                " NULL AS Humidity, " +
                                " InvReferenceUnitSiteData.[DamagePercentage] as Damage," +
                                " NULL AS IpakRegion," +
                                " NULL AS PartOfSweden," +
                                " NULL AS Martime," +
                                " NULL AS Continental," +
                                " NULL AS Coast," +
                                " NULL AS Region5," +
                                " NULL AS Gotland," +
                                " NULL AS SouthEast " +
                                " FROM InvTreatmentUnit" +
                                " LEFT JOIN InvReferenceUnit ON " +
                                "    InvReferenceUnit.[StandObjectGUID] = InvTreatmentUnit.[StandObjectGUID]" +
                                " LEFT JOIN InvReferenceUnitSiteData ON " +
                                "    InvReferenceUnitSiteData.[ReferenceUnitGUID] = InvReferenceUnit.[ReferenceUnitGUID]" +
                                " LEFT JOIN InvReferenceUnitTree ON" +
                                "    InvReferenceUnitTree.[ReferenceUnitGUID] = InvReferenceUnit.[ReferenceUnitGUID]" +
                                " LEFT JOIN StandObject ON "+ 
                                "    StandObject.[StandObjectGUID] = InvTreatmentUnit.[StandObjectGUID]" +
                                " LEFT JOIN StandObjectPlot ON " +
                                "     StandObjectPlot.[StandObjectPlotGUID] = InvReferenceUnit.[ReferenceUnitGUID]"+
                                " LEFT JOIN County ON County.[DirectCountyCode] = StandObject.[CountyCode] ";

        /// <summary>
        /// GROUP BY clause meant to be appended to SqlSelectInvPredictionUnit; it lists the grouped
        /// expressions, including the same radius × radius × pi() area expression.
        /// </summary>
        [Obsolete]
        internal static readonly string SqlSelectInvPredictionUnitGroupBy =
                                " GROUP BY InvReferenceUnitTree.[ReferenceUnitTreeGUID]," +
                                " InvReferenceUnit.[ReferenceUnitGUID], " +
                                " InvReferenceUnit.[TCordEast],"+
                                " InvReferenceUnit.[TCordNorth]," +
                                " StandObjectPlot.[County], " +
                                " StandObjectPlot.[Latitude],"+
                                " StandObjectPlot.[Altitude]," +
                                " InvReferenceUnit.[SiteIndex], "+
                                " InvReferenceUnitSiteData.[DominantSpeciesCode],"+
                                " InvReferenceUnit.[ImpedimentPercentage], "+
                                " StandObject.[MeanAge],InvReferenceUnitTree.[MeanAgeBreastHeight]," +
                                " InvReferenceUnitTree.[EvenAgedCode] , "+
                                " InvReferenceUnitSiteData.[Peat],"+
                                " InvReferenceUnitSiteData.[SoilMoistCode], "+
                                " InvReferenceUnitSiteData.[VegetationTypeCode], "+
                                " InvTreatmentUnit.[PlotRadiusTree] * InvTreatmentUnit.[PlotRadiusTree] * pi(),"+
                                " InvReferenceUnitSiteData.[Ditch]," +
                                " InvReferenceUnit.[TotalBasalArea], "+
                                " County.[Region], " +
                                " StandObjectPlot.[DistanceToCoast], " +
                                " InvReferenceUnitSiteData.[LaterW]," +
                                " InvReferenceUnit.[ClimateCode], "+
                                " InvReferenceUnit.[PlotNr], "+
                                " InvTreatmentUnit.[Description],"+
                                " InvReferenceUnit.[StandObjectGUID], " +
                                " InvReferenceUnitSiteData.[GroundLayerCode]," +
                                " InvReferenceUnitSiteData.[TextureCode], "+
                                " InvReferenceUnitSiteData.[Split], " +
                                " StandObject.[MaturityClass],"+
                                " InvReferenceUnit.[SiteIndex], "+
                                " InvReferenceUnitSiteData.[DamagePercentage]";
        
        /// <summary>
        /// Snapshot of the site state for one side, before or after, of one period. Its site-index
        /// values are read through its own SiteIndexManager copy, so breeding or climate changes in
        /// one period do not reach SiteData or other periods.
        /// </summary>
        public class Period
        {
            private double _siteIndex;
            private double _siteIndexPine;
            private double _siteIndexSpruce;
            private SiteIndexManager _siteIndexManager;

            private CommonForestModels.SpeciesGroupCode getDominantPineOrSpruce()
            {
                // Prefers the bred species, then the regeneration species, then the original
                // site-index species. Anything other than Pine maps to Spruce; Birch, for example,
                // becomes Spruce.
                var species = BreededSpecies ?? RegenerationSpecies ?? _siteIndexManager.GetOriginalSiteIndexSpecies();
                return species == CommonForestModels.SpeciesGroupCode.Pine ?
                    CommonForestModels.SpeciesGroupCode.Pine :
                    CommonForestModels.SpeciesGroupCode.Spruce;
            }

            public CommonForestModels.SpeciesGroupCode DominantPineOrSpruce => getDominantPineOrSpruce();
            public bool DoCalculationsWithBreededSiteIndex { get; set; }

            internal Period(SiteData siteData, CommonForestModels.PlotTypes plotType, CommonForestModels.AgeType evenAgedCode)
            {
                // Takes a copy of the site's SiteIndexManager so that per-period changes stay out
                // of SiteData. VegetationType cannot change later, but VegetationIndex is only
                // derived from it once, here.
                _siteIndexManager = siteData.getCopyOfSiteIndexManager();
                PlotType = plotType;
                EvenAged = evenAgedCode;
                _siteIndex = siteData.SiteIndex;
                _siteIndexPine = siteData.SiteIndexPine;
                _siteIndexSpruce = siteData.SiteIndexSpruce;
                TemperatureSum = siteData.TemperatureSum;
                VegetationType = siteData.VegetationTypeCode;
                VegetationIndex = CommonForestModels.VegetationIndex.GetVegetationIndex(VegetationType);
            }

            /// <summary>
            /// Shallow copy except for the SiteIndexManager, which is cloned, so modifyBreedingSi
            /// on the clone leaves the source period's site index unchanged.
            /// </summary>
            internal Period Clone()
            {
                var p = (Period)MemberwiseClone();
                p._siteIndexManager = (SiteIndexManager)_siteIndexManager.Clone();
                return p;
            }

            public SiteIndexManager SiteIndexManager => _siteIndexManager;

            public CommonForestModels.AgeType EvenAged { get; set; }

            public CommonForestModels.PlotTypes PlotType { get; set; }

            public CommonForestModels.VegetationType VegetationType { get; }

            public double VegetationIndex { get; set; }

            public double TemperatureSum { get; set; }

            /// <summary>
            /// The bred site index takes priority when DoCalculationsWithBreededSiteIndex is set.
            /// Otherwise the climate-modified value is used when climate change is activated, and
            /// the plain value otherwise, each for SiteIndexSpecies.
            /// </summary>
            public double SiteIndex
            {
                get
                {
                    if (DoCalculationsWithBreededSiteIndex)
                        return _siteIndexManager.GetBredSiteIndex();
                    return SiteIndexManager.ClimateChangeActivated ? SiteIndexManager.GetClimateModifiedSiteIndex(SiteIndexSpecies) : SiteIndexManager.GetSiteIndexForSpecies(SiteIndexSpecies);
                }
            }

            /// <summary>
            /// A set RegenerationSpecies replaces the original site-index species in SiteIndex and
            /// in the species choice above.
            /// </summary>
            public CommonForestModels.SpeciesGroupCode SiteIndexSpecies => RegenerationSpecies ?? _siteIndexManager.GetOriginalSiteIndexSpecies();

            public CommonForestModels.SpeciesGroupCode? RegenerationSpecies { get; set; }

            public CommonForestModels.SpeciesGroupCode? BreededSpecies => _siteIndexManager.GetBredSpecies();

            /// <summary>
            /// Falls back to the normal SiteIndex when no bred species is recorded, regardless of
            /// DoCalculationsWithBreededSiteIndex.
            /// </summary>
            public double SiteIndexBreeded => BreededSpecies == null ? SiteIndex : _siteIndexManager.GetBredSiteIndex();

            /// <summary>
            /// The pine and spruce values switch to their climate-modified versions whenever
            /// climate change is activated in the manager.
            /// </summary>
            public double SiteIndexPine => SiteIndexManager.ClimateChangeActivated ? SiteIndexManager.GetClimateModifiedSiteIndex(CommonForestModels.SpeciesGroupCode.Pine) : SiteIndexManager.GetSiteIndexPine();

            public double SiteIndexSpruce => SiteIndexManager.ClimateChangeActivated ? SiteIndexManager.GetClimateModifiedSiteIndex(CommonForestModels.SpeciesGroupCode.Spruce) : SiteIndexManager.GetSiteIndexSpruce();

            [Browsable(false)]
            public double TopHeight { get; set; }
        }

    }
}
