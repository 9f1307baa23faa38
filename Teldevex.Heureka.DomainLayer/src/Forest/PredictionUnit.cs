/*
 * Holds one plot's site conditions and trees and steps them through simulated periods. The before
 * and after arrays keep one Period snapshot per period, indexed by the owning treatment unit's
 * current period. Each constructor fills the site data from one kind of source, then seeds period
 * 0 with a single instance that before and after share. During simulation Grow copies the previous
 * after state into the next before state and grows every tree, UpdateAfter records a treatment and
 * splits after from before, and UpdateBefore rebuilds before from the previous after. Trees,
 * treatments, dead trees and tree layers load lazily through the treatment unit's forest manager,
 * while back and the clone methods rewind or copy all per-period state together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProductionModel.YoungStand;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Units where predictions are generated for. At the moment these have to be equal to the inventory reference units (also called stand sampling plots).
    /// A <see cref="PredictionUnit"/> (also called cell) contains a <see cref="Forest.TreeCollection"/>, in which the trees (that were inventoried) reside.
    /// But trees are not what the PredictionUnit's purpose is, it's about the forest and therefore general conditions that are the same over such an area, like SoilMoisture or SiteIndex.
    /// <para>
    /// Each Stand object (see <see cref="DomainLayer.DomainData.Forest.Stand"/>) has multiple PredictionUnits from a possibly different inventory type.
    /// </para>
    /// <para>
    /// PredictionUnits are the context of Trees.
    /// </para>
    /// </summary>
    public sealed class PredictionUnit
    {
        /// <summary>
        /// _after[p] is the state after treatments in period p and _before[p] the state after
        /// growth, before treatments. Both arrays always have the same length. In a period with no
        /// treatment, both slots hold the same instance; UpdateAfter detects that with
        /// ReferenceEquals and splits them.
        /// </summary>
        private Period[] _after;
        private Period[] _before;
        private readonly DataType _dataType;
        private readonly DataOrigin _dataOrigin;
        private readonly SiteData _siteData;
        /// <summary>
        /// Raw plot area, written only through the PlotArea setter so that the expansion factor is
        /// recalculated on every change.
        /// </summary>
        private double _plotArea;
        /// <summary>
        /// Ten thousand divided by the productive plot area, with the area floored at 1. It is
        /// cached when PlotArea is set or UpdateTreeExpansionFactor is called, so a later change to
        /// the impediment fraction has no effect until one of those runs again.
        /// </summary>
        private double _treeExpansionFactor;
        /// <summary>
        /// Multiplier applied together with the expansion factor in Stems. It changes only through
        /// AssignWeight, and the clone methods carry it over unchanged.
        /// </summary>
        private double _weight = 1;
        /// <summary>
        /// Identity of this unit. Each clone gets a new value, while _originalCellGuid keeps the
        /// value copied from the source, so copies of copies still point at the first unit.
        /// </summary>
        private Guid _cellGuid;
        private readonly Guid _originalCellGuid;
        // Data from sampling plot (datarutor)
        private readonly Guid _referenceUnitGuid;
        /// <summary>
        /// Stays null after the database and entity constructors until PreviousTreatments or
        /// FindTreatment triggers load().
        /// </summary>
        private TreatmentCollection _treatments;
        /// <summary>
        /// Source of the current period for After, Before, Grow, back and the breeding code. All of
        /// these dereference it directly; only CurrentPeriod falls back to period 0 when it is
        /// missing.
        /// </summary>
        private TreatmentUnit _treatmentUnit;
        /// <summary>
        /// Cached display text, rebuilt by updateToString when the treatment unit changes and at
        /// the end of each constructor.
        /// </summary>
        private string _toString;
        /// <summary>
        /// One array per period, each sized to the sapling calculator's species count. back
        /// replaces the entries after the rewound period with zeroed arrays.
        /// </summary>
        private double[][] _mainSaplingFunctionMeanHeight;
        private double[][] _mainSaplingFunctionMeanAge;
        private SpeciesDict _initialMeanAgePerSpecies;

        /// <summary>
        /// The trees.
        /// </summary>
        private TreeCollection _trees;

        /// <summary>
        /// Like _trees and _treeLayers, left null by constructors that pass false to
        /// initPredictionUnit and filled by load() on first access.
        /// </summary>
        private List<DeadTree> _deadTrees;
        private List<TreeLayer> _treeLayers;

        /// <summary>
        /// Read by FixIncorrectPlotType. While it is false, the rule that turns an empty tree-data
        /// plot typed Trees into Saplings is skipped.
        /// </summary>
        public bool Initialized { get; set; }

        /// <summary>
        /// Number of stems for this Prediction unit. This is calculated on every access and accurately reflects the number of stems of this unit.
        /// </summary>
        public double Stems
        {
            get
            {
                // Recomputed on every read. Stems of trees that are valid and not removed in the
                // current period are summed, then scaled by Weight and the expansion factor.
                // Example: trees with 2 and 3 stems, Weight 1 and factor 31.83 give 5 × 1 × 31.83
                // = 159.15.
                var sum = 0.0;
                foreach (var t in Trees)
                {
                    if (t.IsValidAndNotRemoved(false, CurrentPeriod))
                    {
                        sum += t.Stems;
                    }
                }
                return sum*Weight*TreeExpansionFactor;
            }
        }

        /// <summary>
        /// Contains data from RefTreeXX
        /// </summary>
        public Period After => _after[_treatmentUnit.CurrentPeriod];

        /// <summary>
        /// Contains data from AfterTreeXX
        /// </summary>
        public Period Before => _before[_treatmentUnit.CurrentPeriod];

        /// <summary>
        /// Return the live arrays, not copies, so writing an element through them changes this
        /// unit's period state directly.
        /// </summary>
        public Period[] AfterArray => _after;

        public Period[] BeforeArray => _before;

        public DataType DataType => _dataType;

        /// <summary>
        /// Not sure what this should be used for, but a DataOrigin attribute exists.
        /// </summary>
        [Browsable(false)]
        public DataOrigin DataOrigin => _dataOrigin;

        /// <summary>
        /// Setting it internally leaves _originalCellGuid and _referenceUnitGuid unchanged.
        /// </summary>
        public Guid PredictionUnitGuid
        {
            get => _cellGuid;
            internal set => _cellGuid = value;
        }

        public Guid OriginalPredictionUnitGuid => _originalCellGuid;

        public SiteData SiteData => _siteData;

        /// <summary>
        /// Gets or sets the previous treatments.
        /// </summary>
        /// <value>The previous treatments.</value>
        public TreatmentCollection PreviousTreatments
        {
            get
            {
                // Lazy load: a null collection makes the forest manager fill this unit, which
                // requires a non-null TreatmentUnit.
                if (_treatments == null)
                {
                    load();
                }
                return _treatments;
            }
            set
            {
                _treatments = value;
            }
        }

        /// <summary>
        /// The parent treatment unit, if created
        /// from PredictionUnitRow. Required for
        /// functionality according to tests.
        /// </summary>
        public TreatmentUnit TreatmentUnit
        {
            get
            {
                return _treatmentUnit;
            }
            set
            {
                // Pushes the new unit to the treatment collection, the tree collection and every
                // tree, skipping whatever is not loaded yet, so all of them read the same current
                // period. The cached ToString text is refreshed last.
                _treatmentUnit = value;
                if (_treatments != null)
                {
                    _treatments.TreatmentUnit = value;
                }
                if (_trees != null)
                {
                    _trees.SetTreatmentUnit(value);
                    foreach (var t in _trees)
                        t.SetTreatmentUnit(value);
                }
                updateToString();
            }
        }

        /// <summary>
        /// Trees and Saplings in this unit
        /// </summary>
        public TreeCollection Trees
        {
            get
            {
                if (_trees == null)
                    load();

                return _trees;
            }
            set
            {
                // Unhooks the old collection first so that a discarded collection no longer
                // triggers FixIncorrectPlotType here. The new collection is hooked and the plot
                // type corrected at once, and again when it reports that initialization is
                // finished. The value must not be null, because the subscription dereferences it.
                if (_trees != null)
                    _trees.TreesFinishedInitialization -= TreesOnTreesFinishedInitialization;
                _trees = value;
                _trees.TreesFinishedInitialization += TreesOnTreesFinishedInitialization;
                FixIncorrectPlotType();
            }
        }

        /// <summary>
        /// Reruns the plot-type correction once the tree collection reports finished
        /// initialization, since the final tree list may only be known then.
        /// </summary>
        private void TreesOnTreesFinishedInitialization(object sender, EventArgs eventArgs)
        {
            FixIncorrectPlotType();
        }

        /// <summary>
        /// List of dead trees in this reference unit. IMPORTANT: Dead trees are not managed in Heureka besides for being kept in
        /// a list. They are merely used for import and export to allow Heureka to work with data that have dead trees in them.
        /// It is in the end up to the user to remove any dead trees before running any predictions.
        /// </summary>
        public List<DeadTree> DeadTrees { get { if (_deadTrees == null) load(); return _deadTrees; } set { _deadTrees = value; } }

        /// <summary>
        /// List of tree layers in this reference unit. IMPORTANT: Tree layers are not managed in Heureka besides for being kept in
        /// a list. They are merely used for export to allow the data to be used in other software.
        /// </summary>
        public List<TreeLayer> TreeLayers
        {
            get
            {
                if (_treeLayers == null)
                    load();
                return _treeLayers;
            }
            set
            {
                // Reruns FixIncorrectPlotType because its NFI rule converts saplings only when the
                // tree-layer list is empty.
                _treeLayers = value;
                FixIncorrectPlotType();
            }
        }

        /// <summary>
        /// Get the weight.
        /// </summary>
        /// <value>The weight.</value>
        public double Weight => _weight;

        /// <summary>
        /// Mean height of main species in sapling function.
        /// All saplings and all main trees are used for
        /// a common function, but each modeled species has their mean height,
        /// so this is an array.
        /// There is one extra sub array to keep track of how the mean height
        /// develops as we project each period.
        /// </summary>
        public double[][] MainSaplingFunctionMeanHeight
        {
            get => _mainSaplingFunctionMeanHeight;
            set => _mainSaplingFunctionMeanHeight = value;
        }

        /// <summary>
        /// Returns the mean height of each species
        /// for the specified period
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public double[] GetMainSaplingFunctionMeanHeight(int period)
        {
            // No bounds check: period must lie within the array length set by initPredictionUnit
            // or IncreaseMaxPeriod.
            return _mainSaplingFunctionMeanHeight[period];
        }

        /// <summary>
        /// Sets the mean height of each species
        /// for the specified period
        /// </summary>
        /// <param name="period"></param>
        /// <param name="speciesMeanHeight"></param>
        public void SetMainSaplingFunctionMeanHeight(int period, double[] speciesMeanHeight)
        {
            // Stores the caller's array itself, so later changes the caller makes to that array
            // show here. back replaces it with a fresh zeroed array for rewound periods.
            _mainSaplingFunctionMeanHeight[period] = speciesMeanHeight;
        }

        public SpeciesDict InitialMeanAgePerSpecies
        {
            get => _initialMeanAgePerSpecies;
            set => _initialMeanAgePerSpecies = value;
        }

        /// <summary>
        /// Mean age of main species in sapling function.
        /// All saplings and all main trees are used for
        /// a common function, but each modeled species has their mean
        /// age, so this is an array.
        /// There is one extra sub array to keep track of how the mean age
        /// develops as we project each period.
        /// </summary>
        public double[][] MainSaplingFunctionMeanAge
        {
            get => _mainSaplingFunctionMeanAge;
            set => _mainSaplingFunctionMeanAge = value;
        }

        /// <summary>
        /// Returns the mean age of each species
        /// for the specified period
        /// </summary>
        /// <param name="period"></param>
        /// <returns></returns>
        public double[] GetMainSaplingFunctionMeanAge(int period)
        {
            // Same indexing rule as the mean-height getter: one entry per period, species order as
            // in the sapling calculator.
            return _mainSaplingFunctionMeanAge[period];
        }

        /// <summary>
        /// Sets the mean age of each species
        /// for the specified period
        /// </summary>
        /// <param name="period"></param>
        /// <param name="speciesMeanAge"></param>
        public void SetMainSaplingFunctionMeanAge(int period, double[] speciesMeanAge)
        {
            // Stores the caller's array by reference, just as the mean-height setter does.
            _mainSaplingFunctionMeanAge[period] = speciesMeanAge;
        }

        /// <summary>
        /// Used by the GUI where you can add predictionunits (used mostly for debug)
        /// </summary>
        /// <param name="t">The T.</param>
        public PredictionUnit(int maxPeriods, TreatmentUnit t)
            : this(maxPeriods, t, 314.16)
        {
        }

        /// <summary>
        /// Used in the imports
        /// </summary>
        /// <param name="maxPeriods"></param>
        /// <param name="t"></param>
        /// <param name="plotArea"></param>
        public PredictionUnit(int maxPeriods, TreatmentUnit t, double plotArea, Guid guid = default)
        {
            // Passing true creates every collection empty, so this unit never lazily loads from
            // the forest manager.
            initPredictionUnit(maxPeriods, t, true);
            _dataType = DataType.TreeData;
            // This is just an arbitrary set of values
            _siteData = new SiteData(17, SpeciesGroupCode.Spruce);
            // Set after _siteData, so the expansion factor already sees that site data. A default
            // guid argument gives a fresh identity, and the same value becomes the original and
            // reference-unit guid.
            PlotArea = plotArea;
            _cellGuid = guid == Guid.Empty ? Guid.NewGuid() : guid;
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = _cellGuid;
            // Period 0 starts as one instance shared by before and after. UpdateAfter clones them
            // apart once a treatment is recorded.
            _before[0] = new Period(_siteData, PlotTypes.Trees, AgeType.EvenAged);
            _after[0] = _before[0];
            checkValidSiteIndex();
            updateToString();
        }

        /// <summary>
        /// Called by
        ///   - PredictionUnitDlg when adding a new predictionunit
        ///   - TreeForestManagerDb.AddPredictionUnitRow.  Add a new predictionunit row in tables and create a PredictionUnit from that.
        /// </summary>
        /// <param name="t">The T.</param>
        public PredictionUnit(int maxPeriods, TreatmentUnit treatmentUnit, SiteData siteData)
        {
            initPredictionUnit(maxPeriods, treatmentUnit, true);
            _dataType = DataType.TreeData;
            _siteData = siteData;
            PlotArea = 314.1592653589793;
            // Unlike the import constructor, this one gives the reference unit its own new guid
            // instead of reusing the cell guid.
            _cellGuid = Guid.NewGuid();
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = Guid.NewGuid();
            // Plot type and age type start as Unknown. FixIncorrectPlotType and later updates can
            // set the plot type.
            _before[0] = new Period(_siteData, PlotTypes.Unknown, AgeType.Unknown);
            _after[0] = _before[0];
            checkValidSiteIndex();
            updateToString();
        }

        public PredictionUnit(int maxPeriods, TreatmentUnit treatmentUnit, StandObjectData standObjectData)
        {
            initPredictionUnit(maxPeriods, treatmentUnit, true);
            // Marked as plot data rather than tree data, so FixIncorrectPlotType's empty-tree rule
            // never applies to it.
            _dataType = DataType.PlotData;
            PlotArea = 314.1592653589793;
            _cellGuid = Guid.NewGuid();
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = Guid.NewGuid();

            // The impediment fraction is derived only when an impediment area exists together with
            // a total or productive area. A missing total is rebuilt as impediment plus productive
            // area. Example: impediment 2, no total and productive 8 give a total of 10 and a
            // fraction of 0.2.
            double? impFrac = null;
            if (standObjectData.ImpedimentArea != null &&
                (standObjectData.TotalArea != null ||
                 standObjectData.ProductiveArea != null))
            {
                double totalArea = standObjectData.TotalArea ?? standObjectData.ImpedimentArea.Value + standObjectData.ProductiveArea.Value;
                impFrac = standObjectData.ImpedimentArea.Value / totalArea;
            }

            double? mainSpeciesAge = null;

            // Mean age is passed on only when the maturity class is neither the enum's zero value
            // nor K2; otherwise both age arguments stay null.
            var mc = standObjectData.MaturityClass.GetValueOrDefault(MaturityClassSKSType.Unknown);
            if (mc != 0 && mc != MaturityClassSKSType.K2)
                mainSpeciesAge = standObjectData.MeanAge;

            // Missing values fall back to defaults: vegetation Bilberry, soil moisture Mesic,
            // climate Other and county Undefined, with the region derived from that county. The
            // RIS maturity class is converted from the SKS class (E1 when none is given) together
            // with the total mean height. The same mean age fills both age slots.
            var siteData = new SiteData(
                standObjectData.SIS.GetValueOrDefault(),
                standObjectData.SiteIndexSpecies.GetValueOrDefault(SpeciesGroupCode.Unknown),
                standObjectData.RegenerationSpecies.GetValueOrDefault(SpeciesGroupCode.Unknown),
                standObjectData.CountyCode.GetValueOrDefault(CountyCode.Undefined),
                standObjectData.Latitude.GetValueOrDefault(),
                standObjectData.Altitude.GetValueOrDefault(),
                standObjectData.VegetationTypeCode.GetValueOrDefault(VegetationType.Bilberry),
                standObjectData.Ditch,
                standObjectData.CountyCode.GetValueOrDefault(CountyCode.Undefined).ToRegionCode2009(),
                standObjectData.CoordEast.GetValueOrDefault(),
                standObjectData.CoordNorth.GetValueOrDefault(),
                impFrac,
                standObjectData.Peat,
                standObjectData.SoilMoistCode.GetValueOrDefault(SoilMoistureType.Mesic),
                null,
                standObjectData.SoilWaterCode,
                standObjectData.SoilDepthCode,
                standObjectData.ClimateCode.GetValueOrDefault(ClimateCode.Other),
                "",
                standObjectData.TextureCode,
                false,
                standObjectData.GroundLayerCode,
                null,
                CoordinateType.GPS,
                MaturityClassConverter.GetMaturityClassRISType(standObjectData.MaturityClass.GetValueOrDefault(MaturityClassSKSType.E1), standObjectData.MeanHeightTotal),
                null,
                null,
                null,
                null,
                mainSpeciesAge,
                mainSpeciesAge,
                standObjectData.Slope,
                standObjectData.Surface,
                standObjectData.SoilBearingCapacity,
                null);
            _siteData = siteData;
            UpdateTreeExpansionFactor();

            // Seeds period 0 the same way as the other constructors: one Period shared by before
            // and after.
            _before[0] = new Period(_siteData, PlotTypes.Unknown, AgeType.Unknown);
            _after[0] = _before[0];
            checkValidSiteIndex();
            updateToString();
        }

        /// <summary>
        /// Constructor with data, used by ToExisting()
        /// </summary>
        /// <param name="maxPeriods"></param>
        /// <param name="treatmentUnit"></param>
        /// <param name="dataType"></param>
        /// <param name="siteIndex"></param>
        /// <param name="domSpecies"></param>
        /// <param name="evenAgeCode"></param>
        /// <param name="unitType"></param>
        /// <param name="county"></param>
        /// <param name="latitude"></param>
        /// <param name="altitude"></param>
        /// <param name="vegetationType"></param>
        /// <param name="plotArea"></param>
        /// <param name="ditch"></param>
        /// <param name="region"></param>
        /// <param name="eastCoord"></param>
        /// <param name="northCoord"></param>
        /// <param name="impedimentFraction"></param>
        /// <param name="peat"></param>
        /// <param name="soilMoist"></param>
        /// <param name="distanceToCoast"></param>
        /// <param name="groundWater"></param>
        /// <param name="climate"></param>
        /// <param name="description"></param>
        /// <param name="texture"></param>
        /// <param name="split"></param>
        /// <param name="groundLayer"></param>
        /// <param name="maturityClass"></param>
        /// <param name="siteIndexH"></param>
        /// <param name="damage"></param>
        /// <param name="humidity"></param>
        /// <param name="fieldEstBa"></param>
        /// <param name="meanAgeTotal"></param>
        /// <param name="meanAgeBH"></param>
        public PredictionUnit(
            int maxPeriods,
            TreatmentUnit treatmentUnit,
            DataType dataType,
            double? siteIndex,
            SpeciesGroupCode domSpecies,
            AgeType evenAgeCode,
            PlotTypes? unitType,
            CountyCode county,
            double latitude,
            double altitude,
            VegetationType? vegetationType,
            double plotArea,
            bool ditch,
            RegionCode2009 region,
            double? eastCoord,
            double? northCoord,
            double? impedimentFraction,
            bool peat,
            SoilMoistureType soilMoist,
            int? distanceToCoast,
            SoilWaterCode? groundWater,
            ClimateCode climate,
            string description,
            TextureType? texture,
            bool split,
            GroundLayerType? groundLayer,
            int? seedTrees,
            CoordinateType coordType,
            MaturityClassRISType maturityClass,
            double? siteIndexH,
            int? damage,
            int? humidity,
            double? fieldEstBa,
            double? meanAgeTotal,
            double? meanAgeBH,
            SlopeType? slope,
            SurfaceType? surface,
            SoilBearingCapacityType? soilBearing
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
        /// Constructor with data, used by ToExisting()
        /// </summary>
        /// <param name="maxPeriods"></param>
        /// <param name="dataType"></param>
        /// <param name="siteIndex"></param>
        /// <param name="domSpecies"></param>
        /// <param name="regSpecies"></param>
        /// <param name="evenAgeCode"></param>
        /// <param name="unitType"></param>
        /// <param name="county"></param>
        /// <param name="latitude"></param>
        /// <param name="altitude"></param>
        /// <param name="vegetationType"></param>
        /// <param name="plotArea"></param>
        /// <param name="ditch"></param>
        /// <param name="region"></param>
        /// <param name="eastCoord"></param>
        /// <param name="northCoord"></param>
        /// <param name="impedimentFraction"></param>
        /// <param name="peat"></param>
        /// <param name="soilMoist"></param>
        /// <param name="distanceToCoast"></param>
        /// <param name="groundWater"></param>
        /// <param name="climate"></param>
        /// <param name="description"></param>
        /// <param name="texture"></param>
        /// <param name="split"></param>
        /// <param name="groundLayer"></param>
        /// <param name="maturityClass"></param>
        /// <param name="siteIndexH"></param>
        /// <param name="damage"></param>
        /// <param name="humidity"></param>
        /// <param name="fieldEstBa"></param>
        /// <param name="meanAgeTotal"></param>
        /// <param name="meanAgeBH"></param>
        public PredictionUnit(
            int maxPeriods,
            TreatmentUnit treatmentUnit,
            DataType dataType,
            double? siteIndex,
            SpeciesGroupCode domSpecies,
            SpeciesGroupCode regSpecies,
            AgeType evenAgeCode,
            PlotTypes? unitType,
            CountyCode county,
            double latitude,
            double altitude,
            VegetationType? vegetationType,
            double plotArea,
            bool ditch,
            RegionCode2009 region,
            double? eastCoord,
            double? northCoord,
            double? impedimentFraction,
            bool peat,
            SoilMoistureType soilMoist,
            int? distanceToCoast,
            SoilWaterCode? groundWater,
            ClimateCode climate,
            string description,
            TextureType? texture,
            bool split,
            GroundLayerType? groundLayer,
            int? seedTrees,
            CoordinateType coordType,
            MaturityClassRISType maturityClass,
            double? siteIndexH,
            int? damage,
            int? humidity,
            double? fieldEstBa,
            double? meanAgeTotal,
            double? meanAgeBH,
            SlopeType? slope,
            SurfaceType? surface,
            SoilBearingCapacityType? soilBearing
        )
        {
            initPredictionUnit(maxPeriods, treatmentUnit, true);
            // This constructor is also reached from the overload without a regeneration species,
            // which passes the dominant species twice.
            _dataType = dataType;
            PlotArea = plotArea;
            PlotTypes plotType = unitType ?? PlotTypes.Unknown;
            // A missing plot type becomes Unknown. An impediment fraction above 0.99999 overrides
            // any given type with Impediment. Example: 1.0 gives Impediment, while 0.95 keeps the
            // given type.
            if (impedimentFraction.HasValue && impedimentFraction.Value > 0.99999f)
            {
                plotType = PlotTypes.Impediment;
            }
            _siteData = new SiteData(siteIndex, domSpecies, regSpecies, county, latitude, altitude, vegetationType,
                ditch, region, eastCoord, northCoord, impedimentFraction, peat, soilMoist, distanceToCoast,
                groundWater, null, climate, description, texture, split, groundLayer, seedTrees, coordType, maturityClass,
                siteIndexH, damage, humidity, fieldEstBa, meanAgeTotal, meanAgeBH, slope, surface, soilBearing, null);
            UpdateTreeExpansionFactor();
            _cellGuid = Guid.NewGuid();
            _originalCellGuid = _cellGuid;
            // Cell, original and reference-unit guid all start as the same new value.
            _referenceUnitGuid = _cellGuid;
            _before[0] = new Period(_siteData, plotType, evenAgeCode);
            _after[0] = _before[0];
            checkValidSiteIndex();
            updateToString();
        }

        /// <summary>
        /// Gets the productive plot area if data origin is
        /// from NFI as does so for GIS data when they are valid.
        /// In case of Skogliga Grunddata or other source, the area is equal
        /// to <see cref="PlotArea"/>.
        /// </summary>
        public double PlotArea
        {
            get => _plotArea;
            set
            {
                // Every assignment recalculates the expansion factor from whatever site data is
                // present at that moment. With no site data or no impediment fraction, the full
                // plot area counts.
                _plotArea = value;
                UpdateTreeExpansionFactor();
            }
        }

        /// <summary>
        /// Updates the tree expansion factor by dividing me with the treatment unit productive area
        /// </summary>
        public void UpdateTreeExpansionFactor()
        {
            // Worked example: plot area 314.16 with impediment fraction 0.25 gives a productive
            // area of 235.62 and a factor of 10000 / 235.62 ≈ 42.44. The Math.Max floor of 1
            // prevents a division by zero when the plot is entirely impediment (productive area
            // 0); the factor is then 10000.
            _treeExpansionFactor = 10000 / Math.Max(1, ProductivePlotArea);
        }

        /// <summary>
        /// Updates any trees that does not have an index set with the current treatment index
        /// </summary>
        public void UpdateTreesCutTreatmentIndex()
        {
            foreach (var tree in _trees)
            {
                // Marks each tree that had stems cut this period and has no index yet with the
                // index of the last treatment recorded for the current period. UpdateAfter adds
                // the treatment before calling this, so the index points at that treatment. Trees
                // already marked keep their earlier index.
                if (tree.IndexOfTreatmentThatCutStems == null && tree.GetStemsCut(CurrentPeriod) > 0)
                {
                    tree.IndexOfTreatmentThatCutStems = PreviousTreatments[CurrentPeriod].Length - 1;
                }
            }
        }

        public double ProductivePlotArea
        {
            get
            {
                // Without site data or an impediment fraction, the whole plot counts as
                // productive; otherwise the impediment share is removed. Example: an area of 400
                // with fraction 0.1 gives 360.
                if (_siteData == null || _siteData.ImpedimentFraction == null)
                    return _plotArea;

                return (1 - _siteData.ImpedimentFraction.Value) * _plotArea;
            }
        }

        public double TreeExpansionFactor => _treeExpansionFactor;

        /// <summary>
        /// Gets the current period.
        /// </summary>
        public int CurrentPeriod
        {
            get
            {
                // Falls back to period 0 when no treatment unit is set, unlike After, Before and
                // Grow, which dereference it.
                if (_treatmentUnit == null)
                {
                    return 0;
                }
                return _treatmentUnit.CurrentPeriod;
            }
        }

        public override string ToString()
        {
            // Returns the text cached by updateToString rather than building it on each call.
            return _toString;
        }

        /// <summary>
        /// Simulates one period with Trees.Grow.
        /// </summary>
        public void Grow()
        {
            // Needs CurrentPeriod to be at least 1 and the previous period's after state to exist,
            // because growth starts from that state.
            if (_trees == null)
            {
                load();
            }
            var cp = _treatmentUnit.CurrentPeriod;
            var cpm1 = cp - 1;
            
            // The new before state starts as a copy of the previous after state, so growth never
            // changes what was recorded for the previous period.
            _before[cp] = _after[cpm1].Clone();
            // Fix to increase breeded si in cases where unbreeded is 0 and
            // planting treatment has been done within this iteration (RISFeb2017).
            updateBreedingSi(_before[cp]);

            // Before and after share one instance until a treatment in this period makes
            // UpdateAfter clone them apart.
            _after[cp] = _before[cp];
            foreach (var t in _trees)
            {
                // Each tree grows from period cpm1 into cp. The collection is then sorted and its
                // before aggregates refreshed, and calculateNewOverstoreyState reads those
                // aggregates through _trees.Before.
                t.Grow(cp, cpm1);
            }

            _trees.Sort(TreeCollection.SortType.Before, true);
            _trees.UpdateBefore();

            // A change in overstorey flags can alter the sort order and the aggregates, so both
            // are redone only when at least one tree changed state.
            if (calculateNewOverstoreyState())
            {
                _trees.Sort(TreeCollection.SortType.Before, true);
                _trees.UpdateBefore();
            }
        }

        /// <summary>
        /// Calculates and updates the overstorey state for individual trees
        /// </summary>
        /// <returns>True if the overstorey state changed</returns>
        private bool calculateNewOverstoreyState()
        {
            int currentPeriod = _treatmentUnit.CurrentPeriod;
            int currentPeriodMinus1 = currentPeriod - 1;

            double currentAge;

            // In period 0 the age comes from the before aggregates, excluding overstorey trees. In
            // later periods it is the period length alone when a final felling is found in the
            // current period, and the previous after age plus the period length otherwise.
            // Example: previous age 40 and period length 10 give 10 after a final felling and 50
            // without one.
            if (currentPeriod == 0)
            {
                currentAge = _trees.Before.MeanAgeTotalExclOverstorey;
            }
            else
            {
                // Find is asked for one period of final-felling or seed-tree final-felling
                // treatments starting at the current period. It returns 0 when one is found there
                // and -1 otherwise, so isFinalFelling is true when the current period has none.
                bool isFinalFelling = _trees.TreatmentUnit.Treatments
                                          .Find(currentPeriod,
                                                TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, 1) !=
                                      0;
                currentAge = isFinalFelling ? _trees.GetAfter(currentPeriodMinus1).MeanAgeTotalExclOverstorey +
                                              _trees.PredictionUnit.TreatmentUnit.GetPeriodLength(currentPeriod) :
                    // Final fellings are not in the forest, so their age increment does not matter
                    _trees.PredictionUnit.TreatmentUnit.GetPeriodLength(currentPeriod); // Linear approximation to full 10-year period			
            }


            // The diameter limit depends on the age computed above, the before basal area and the
            // unit's site index.
            double designatedOverstoreyLimitDiameter = DomainLayer.CommonForestModels.CommonForestModelCalculator
                .DiameterLimitOverstoreyTrees(currentAge, _trees.Before.BasalArea, _trees.PredictionUnit.SiteData.SiteIndex);

            // On sapling plots the limit is lowered to the smallest diameter among trees already
            // flagged as overstorey, so none of them falls below it. Example: a limit of 12 with
            // overstorey diameters 9 and 15 becomes 9.
            if (Before.PlotType.HasFlag(PlotTypes.Saplings))
            {
                double? minCroptreeDia = null;
                foreach (var t in Trees.Where(t => t.TreeType.HasFlag(TreeType.Overstorey)))
                {
                    if (!minCroptreeDia.HasValue || t.Diameter < minCroptreeDia)
                        minCroptreeDia = t.Diameter;
                }

                if (minCroptreeDia != null)
                    designatedOverstoreyLimitDiameter = Math.Min(designatedOverstoreyLimitDiameter, minCroptreeDia.Value);
            }

            bool changed = false;
            foreach (var t in _trees)
            {
                // The |= operator evaluates every call, so each tree updates its state even after
                // a change has already been seen. The result is true if any tree changed.
                changed |= t.UpdateOverstoreyState(designatedOverstoreyLimitDiameter);
            }

            return changed;
        }

        /// <summary>
        /// Checks treatment
        /// </summary>
        /// <param name="after">The after.</param>
        /// <param name="before">The before.</param>
        /// <param name="treatment"> The treatment.</param>
        public bool CheckTreatment(int after, int before, TreatmentType treatment)
        {
            // True whenever FindTreatment returns 0 or more; -1 or any lower value means nothing
            // was found.
            if (FindTreatment(after, before, treatment) > -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Function that finds treatments issued between two periods 'before' and 'after'
        /// </summary>
        /// <param name="after">The after.</param>
        /// <param name="before">The before.</param>
        /// <param name="treatment"> The treatment types.</param>
        public int FindTreatment(int after, int before, TreatmentType treatment)
        {
            if (_treatments == null)
                load();
            // after and before are numbers of years back from the treatment unit's year, each
            // mapped to a period. The search starts at the later period and spans count periods.
            // Example: after 0 maps to period 3 and before 10 to period 2, so Find receives period
            // 3 and a count of 2.
            var periodTo = _treatmentUnit.FindPeriod(_treatmentUnit.Year - after);
            var periodFrom = _treatmentUnit.FindPeriod(_treatmentUnit.Year - before);
            var count = periodTo - periodFrom + 1;
            return _treatments.Find(periodTo, treatment, count);
        }

        /// <summary>
        /// Clones the specified t.
        /// </summary>
        /// <param name="t">The t.</param>
        /// <returns></returns>
        public PredictionUnit Clone(TreatmentUnit t)
        {
            // The copy gets a new cell guid but keeps the original guid. If the source has no
            // trees loaded, the copy starts unloaded too and loads them on first access.
            var cloned = createCloneWithoutTrees(t);
            if (_trees != null)
            {
                // The trees are cloned with the copy as their owner and then pointed at the new
                // treatment unit. Assigning the field directly skips the Trees setter, so the copy
                // is not hooked to TreesFinishedInitialization.
                cloned._trees = _trees.Clone(cloned);
                cloned._trees.SetTreatmentUnit(t);
            }
            cloned.checkValidSiteIndex();
            cloned.updateToString();
            return cloned;
        }

        public PredictionUnit CloneNoTrees()
        {
            // Keeps the source's own treatment unit.
            return CloneNoTrees(_treatmentUnit);
        }

        /// <summary>
        /// Creates a clone without trees and resets the linked objects
        /// </summary>
        /// <returns>The clone</returns>
        public PredictionUnit CloneNoTrees(TreatmentUnit cloneTreatmentUnit)
        {
            var cloned = createCloneWithoutTrees(cloneTreatmentUnit);

            // The copy keeps site data, periods, treatments, dead trees and tree layers, but gets
            // an empty tree collection with one slot per period. Its before aggregates and volumes
            // are refreshed for that empty set. The plot type check may then switch the copy's own
            // period 0 from Trees to Saplings, which leaves the source unchanged because the
            // periods were cloned.
            var trees = new TreeCollection(_after.Length, cloned);

            cloned._trees = trees;
            cloned._trees.UpdateBefore();
            cloned._trees.UpdateVolumeBefore();
            cloned.FixIncorrectPlotType();

            return cloned;
        }

        /// <summary>
        /// Re-assign Weight. To be used with caution since weights are important in calculations of optimal.
        /// Default weight is 1.
        /// Use when simulating forest predictions for a region with predictions with cells with a weight (like clusters) to assign all cells the same
        /// weight.
        /// </summary>
        /// <param name="newWeight">NewWeight for object</param>
        public void AssignWeight(double newWeight)
        {
            // Stems reads the weight on every access, so the new value applies immediately.
            _weight = newWeight;
        }

        /// <summary>
        /// A missing fraction means not impediment. Example: 0.999995 counts as impediment and
        /// 0.9999 does not.
        /// </summary>
        public bool IsImpediment => SiteData.ImpedimentFraction is not null && SiteData.ImpedimentFraction >= 0.99999;

        public PredictionUnit(
            int maxPeriods,
            TreatmentUnit treatmentUnit,
            TreatmentUnitEntity entity,
            IDictionary<int, IpakRegionEntity> ipakRegions)
        {
            // More than one cell is rejected. The single cell and its reference unit feed all the
            // values below.
            if (entity.Cells.Count > 1)
            {
                throw new ArgumentException(nameof(entity.Cells));
            }


            // Passing false leaves the collections null, so trees, treatments, dead trees and
            // layers load lazily later.
            initPredictionUnit(maxPeriods, treatmentUnit, false);

            var cell = entity.Cells.SingleOrDefault();
            var refUnit = cell?.ReferenceUnit;

            _dataType = DataType.TreeData;
            // The Ipak region is looked up by the reference unit's region key, or by -1 when the
            // key is null. The site data receives null when the dictionary has no entry.
            _siteData = new SiteData(
                treatmentUnit,
                cell,
                refUnit,
                ipakRegions.TryGetValue(refUnit?.IpakRegion ?? -1, out var ipakRegion) ? ipakRegion : null);
            var sitePositions = _siteData.GetPositions();
            foreach (var sitePosition in cell.SitePositions)
            {
                sitePositions.Add(new SitePosition(sitePosition));
            }

            PlotArea = Convert.ToDouble(refUnit.PlotArea);
            _cellGuid = cell.CellGuid;
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = refUnit.ReferenceUnitGuid;

            // Codes outside their enums fall back to NotDefined for the data origin and Unknown
            // for the age and plot types.
            _dataOrigin = refUnit.DataOrigin.ToValidEnumOrDefault(DataOrigin.NotDefined);
            var evenAgeCode = refUnit.EvenAgedCode.ToValidEnumOrDefault(AgeType.Unknown);
            var plotType = refUnit.PlotTypeCode.ToValidEnumOrDefault(PlotTypes.Unknown);

            // The cleaning proposal is decoded from its Ipak code. The regeneration proposal below
            // is cast straight to the enum.
            if (refUnit.CleaningProposal is not null)
            {
                var cleaningProposalIpakCode = refUnit.CleaningProposal.Value;
                CleaningProposal = global::Teldevex.Heureka.DomainLayer.Forest.CleaningProposal.FromIpakCode(cleaningProposalIpakCode);
            }

            if (refUnit.RegenerationProposal is not null)
            {
                var regenerationProposalIpakCode = refUnit.RegenerationProposal.Value;
                RegenerationProposal = (RegenerationType)regenerationProposalIpakCode;
            }

            // Impediment status from the site data overrides the stored plot type.
            if (IsImpediment)
            {
                plotType = PlotTypes.Impediment;
            }

            _before[0] = new Period(_siteData, plotType, evenAgeCode);
            _after[0] = _before[0];
            checkValidSiteIndex();
            updateToString();
        }

        public PredictionUnit(int maxPeriods, TreatmentUnit treatmentUnit, IDataRecord recPredictionUnit)
        {
            initPredictionUnit(maxPeriods, treatmentUnit, false);
            _dataType = DataType.TreeData;
            // Column positions come from DBCol, which mirrors the select list of
            // SqlSelectPredictionUnit, so the record must come from that query.
            _siteData = new SiteData(treatmentUnit, recPredictionUnit);
            // The plot area is narrowed to single precision before it is stored.
            PlotArea = (float)Convert.ToDouble(recPredictionUnit.GetValue((int)PredictionUnit.DBCol.PlotArea));
            _cellGuid = recPredictionUnit.GetGuid((int)PredictionUnit.DBCol.CellGuid);
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = recPredictionUnit.GetGuid((int)PredictionUnit.DBCol.ReferenceUnitGuid);
            // Only origin code 1 maps to NFI; a null or any other code leaves the field at its
            // default.
            if (!recPredictionUnit.IsDBNull((int)PredictionUnit.DBCol.DataOrigin) &&
                recPredictionUnit.GetInt32((int)PredictionUnit.DBCol.DataOrigin) == 1)
                _dataOrigin = DataOrigin.NFI;
            // Read without a null check, so the even-aged column must hold a value.
            AgeType evenAgedCode = (AgeType)recPredictionUnit.GetInt32((int)PredictionUnit.DBCol.EvenAged);

            PlotTypes plotType = PlotTypes.Unknown;
            if (!recPredictionUnit.IsDBNull((int)PredictionUnit.DBCol.PlotType))
            {
                // Codes 0 to 3 map to Unknown, Trees, Saplings and Impediment; a null or any other
                // code leaves Unknown.
                switch (recPredictionUnit.GetInt32((int)PredictionUnit.DBCol.PlotType))
                {
                    case 0: plotType = PlotTypes.Unknown; break;
                    case 1: plotType = PlotTypes.Trees; break;
                    case 2: plotType = PlotTypes.Saplings; break;
                    case 3: plotType = PlotTypes.Impediment; break;
                }
            }

            if (!recPredictionUnit.IsDBNull((int)PredictionUnit.DBCol.CleaningProposal))
            {
                int cleaningProposalDbValue;
                // The column can arrive as a 16-bit or 32-bit integer, so its field type decides
                // which getter reads it.
                if (recPredictionUnit.GetFieldType((int)PredictionUnit.DBCol.CleaningProposal) == typeof(System.Int16))
                    cleaningProposalDbValue = recPredictionUnit.GetInt16((int)PredictionUnit.DBCol.CleaningProposal);
                else
                    cleaningProposalDbValue = recPredictionUnit.GetInt32((int)PredictionUnit.DBCol.CleaningProposal);

                CleaningProposal = global::Teldevex.Heureka.DomainLayer.Forest.CleaningProposal.FromIpakCode(cleaningProposalDbValue);
            }

            if (!recPredictionUnit.IsDBNull((int)PredictionUnit.DBCol.RegenerationProposal))
            {
                int regenerationProposalDbValue;
                // Handled the same way as the cleaning proposal: the field type decides between
                // the 16-bit and 32-bit getter before the value is cast.
                if (recPredictionUnit.GetFieldType((int)PredictionUnit.DBCol.RegenerationProposal) == typeof(System.Int16))
                    regenerationProposalDbValue = recPredictionUnit.GetInt16((int)PredictionUnit.DBCol.RegenerationProposal);
                else
                    regenerationProposalDbValue = recPredictionUnit.GetInt32((int)PredictionUnit.DBCol.RegenerationProposal);

                RegenerationProposal = (RegenerationType?)regenerationProposalDbValue;
            }

            if (IsImpediment)
                plotType = PlotTypes.Impediment;

            _before[0] = new Period(_siteData, plotType, evenAgedCode);
            _after[0] = _before[0];
            checkValidSiteIndex();
            updateToString();
        }

        // Used by Inventory only
        public PredictionUnit(
            int maxPeriods,
            TreatmentUnit treatmentUnit,
            InvReferenceUnitEntity invReferenceUnit)
        {
            initPredictionUnit(maxPeriods, treatmentUnit, false);
            // First throws when the reference unit has no tree row or no plant row, so both must
            // exist; only the first of each is used.
            var invReferenceUnitTree = invReferenceUnit.InvReferenceUnitTrees.First();
            var invReferenceUnitPlant = invReferenceUnit.InvReferenceUnitPlants.First();

            _dataType = DataType.TreeData;
            _siteData = new SiteData(treatmentUnit, invReferenceUnit);

            // The plot area is π times the squared tree-plot radius, with the square computed in
            // single precision. Example: a radius of 10 gives 100 × π ≈ 314.16.
            PlotArea = MathF.Pow((float)invReferenceUnit.InventoryTreatmentUnit.PlotRadiusTree, 2) * Math.PI;
            // The cell guid is the tree row's guid, and the reference-unit guid comes from the
            // reference unit itself.
            _cellGuid = invReferenceUnitTree.ReferenceUnitTreeGuid;
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = invReferenceUnit.ReferenceUnitGuid;
            _dataOrigin = DataOrigin.NotDefined;
            AgeType evenAgedCode = (AgeType)invReferenceUnitTree.EvenAgedCode;
            // Inventory plots start as Trees unless the site data marks them as impediment.
            PlotTypes plotType = PlotTypes.Trees;
            if (invReferenceUnitPlant.CleaningProposal.HasValue)
            {
                CleaningProposal = global::Teldevex.Heureka.DomainLayer.Forest.CleaningProposal.FromIpakCode(invReferenceUnitPlant.CleaningProposal.Value);
            }

            // Regeneration codes outside the enum become null.
            RegenerationProposal = invReferenceUnitPlant.RegenerationProposal.ToValidEnumOrNull<RegenerationType>();

            if (IsImpediment)
                plotType = PlotTypes.Impediment;
            _before[0] = new Period(_siteData, plotType, evenAgedCode);
            _after[0] = _before[0];

            checkValidSiteIndex();
            updateToString();
        }

        private void checkValidSiteIndex()
        {
        }

        public void RecalculateSiteIndexBreeded(BreedingEffectCalculator calculator, Random random, bool before)
        {
            // A null calculator leaves the site index unchanged.
            if (calculator == null)
                return;

            // The unit's own breeding effect is tried first. The control table, with the supplied
            // random generator, is consulted only when that gives null.
            var incProd = calculator.GetBreedingEffect(this);
            if (incProd == null)
            {
                incProd = calculator.GetBreedingEffectFromControlTable(this, random);
            }

            // A zero or negative effect, or a calculator without a bred species, leaves the site
            // index as it is.
            if (incProd != null && incProd > 0)
            {
                if (calculator.BreededSpecies != null)
                {
                    // For the after state, UpdateAfter(null) first re-sorts the trees and
                    // refreshes the after aggregates without recording a treatment. It also clones
                    // After apart from Before if they are still shared, so the bred site index
                    // changes only After.
                    if (!before)
                    {
                        UpdateAfter(null);
                    }

                    modifyBreedingSi(before ? Before : After, calculator.BreededSpecies.Value, incProd.Value);
                }
            }
        }

        private void updateBreedingSi(PredictionUnit.Period periodData)
        {            
            // Acts only when the latest regeneration treatment uses breeding and was found at a
            // non-negative period.
            BreedingSpecification specBackAfterATreatment = getLastBreedingSpec(out var treatment, out var period);
            if(specBackAfterATreatment != null && period >= 0)
            {
                // spotAge is the number of years between the current period and the period that
                // lies period steps earlier, minus the treatment's year offset. Example: years 20
                // apart with an offset of 3 give 17.
                double spotAge = TreatmentUnit.GetYear(CurrentPeriod) - TreatmentUnit.GetYear(CurrentPeriod - period) - treatment.YearOffset;
                double incProd = specBackAfterATreatment.GetIncreasedProductionPlantation(spotAge);
                                
                // A production increase of zero leaves the period's site index untouched.
                if (incProd > 0.0)
                {
                    this.modifyBreedingSi(periodData, treatment.RegenerationDetails.SpeciesGroup, incProd);
                }
            }
        }

        private BreedingSpecification getLastBreedingSpec(out Treatment lastTreatment, out int period)
        {
            // Searches the recorded treatments from the current period over the whole collection's
            // count for sowing, planting, natural or extensive regeneration, passing the
            // final-felling types as a second type set. period receives the value the search
            // reports.
            var regtreatment = this.PreviousTreatments.FindTreatment(this.CurrentPeriod, TreatmentType.Sowing | TreatmentType.Planting | TreatmentType.NaturalRegeneration | TreatmentType.ExtensiveRegeneration, this.PreviousTreatments.Count, TreatmentType.FinalFelling | TreatmentType.FinalFellingSeedTrees, out period);

            // The specification is built only when breeding is switched on in the treatment's
            // regeneration details, using the found period's control table and the regenerated
            // species group. The treatment is returned either way.
            if (period >= 0 && regtreatment != null && regtreatment.RegenerationDetails?.BreedingSettings?.UseBreeding is true)
            {
                lastTreatment = regtreatment;
                return regtreatment.RegenerationDetails.BreedingSettings.GetBreedingSpecification(this.TreatmentUnit.GetTreatmentModelControlTable(period), regtreatment.RegenerationDetails.SpeciesGroup);
            }

            lastTreatment = regtreatment;
            return null;
        }

        private void modifyBreedingSi(PredictionUnit.Period period, SpeciesGroupCode sp, double incProd)
        {
            // Changes only the given period's site index manager. When Before and After still
            // share one instance, both see the change.
            period.SiteIndexManager.CalculateBredSiteIndex(incProd, sp, this.SiteData.County);
        }

        /// <summary>
        /// Constructor (used by Field data)
        /// </summary>
        /// <param name="maxPeriods">The max periods.</param>
        /// <param name="treatmentUnit">The treatment unit.</param>
        /// <param name="cellRow">The cell row.</param>
        /// <param name="referenceUnitRow">The reference unit row.</param>
        public PredictionUnit(int maxPeriods, TreatmentUnit treatmentUnit, CellEntity cellRow, ReferenceUnitEntity referenceUnitRow)
        {
            // Passing true creates the collections empty here, so nothing loads lazily.
            initPredictionUnit(maxPeriods, treatmentUnit, true);
            _dataType = DataType.TreeData;
            _siteData = new SiteData(treatmentUnit, cellRow, referenceUnitRow,cellRow.ReferenceUnit.IpakRegionNavigation);
            PlotArea = referenceUnitRow.PlotArea.ValidOrThrow<double>("referenceUnitRow.PlotArea");
            _cellGuid = cellRow.CellGuid;
            _originalCellGuid = _cellGuid;
            _referenceUnitGuid = referenceUnitRow.ReferenceUnitGuid;

            if (referenceUnitRow.DataOrigin != null && referenceUnitRow.DataOrigin == 1)
                _dataOrigin = DataOrigin.NFI;

            // The stored code packs the cleaning type in the tens digit and the delay in the units
            // digit. Example: 23 gives type 2 and delay 3. A zero in either digit, or a value
            // outside either enum, leaves no proposal.
            if (referenceUnitRow.CleaningProposal != null)
            {
                int? clean = referenceUnitRow.CleaningProposal / 10;
                int? del = referenceUnitRow.CleaningProposal % 10;
                if (clean != 0 && del != 0 && System.Enum.IsDefined(typeof(CleaningType), clean) && System.Enum.IsDefined(typeof(CleaningDelay), del))
                {
                    CleaningProposal = new CleaningProposal((CleaningType)clean.Value, (CleaningDelay)del.Value);
                }
            }

            RegenerationProposal = referenceUnitRow.RegenerationProposal.ToValidEnumOrNull<RegenerationType>();

            // An even-aged code outside the enum falls back to Unknown.
            AgeType evenAgedCode = referenceUnitRow.EvenAgedCode.ToValidEnumOrDefault(AgeType.Unknown);
            PlotTypes plotType = PlotTypes.Unknown;

            if (referenceUnitRow.PlotTypeCode != null)
            {
                if (referenceUnitRow.PlotTypeCode != null)
                {
                    // Uses the same 0 to 3 mapping as the record constructor; any other code
                    // leaves Unknown.
                    switch (referenceUnitRow.PlotTypeCode.Value)
                    {
                        case 0: plotType = PlotTypes.Unknown; break;
                        case 1: plotType = PlotTypes.Trees; break;
                        case 2: plotType = PlotTypes.Saplings; break;
                        case 3: plotType = PlotTypes.Impediment; break;
                    }
                }
            }


            // Impediment status from the site data wins over the stored code.
            if (IsImpediment)
                plotType = PlotTypes.Impediment;

            _before[0] = new Period(_siteData, plotType, evenAgedCode);
            _after[0] = _before[0];
            checkValidSiteIndex();
            updateToString();
        }

        public void UpdateAfter(Treatment treatment, AgeType evenAgedCodeAfterTreatment)
        {
            // The treatment is recorded first, which splits after from before, so the even-aged
            // code is written only into the after state.
            UpdateAfter(treatment);
            _after[_treatmentUnit.CurrentPeriod].EvenAged = evenAgedCodeAfterTreatment;
        }

        public void UpdateAfter(Treatment treatment, AgeType evenAgedCodeAfterTreatment, PlotTypes plotTypeAfterTreatment)
        {
            // Same order as the overload above: after is split from before before the age and plot
            // types are written into it.
            UpdateAfter(treatment);
            _after[_treatmentUnit.CurrentPeriod].EvenAged = evenAgedCodeAfterTreatment;
            _after[_treatmentUnit.CurrentPeriod].PlotType = plotTypeAfterTreatment;
        }

        /// <summary>
        /// Updates the After instances. Call each time treatments has been completed before aging etc.
        /// </summary>
        public void UpdateAfter(Treatment treatment)
        {
            // Trees are sorted and the after aggregates and volumes refreshed before the treatment
            // is stored.
            Trees.Sort(TreeCollection.SortType.After, false);
            Trees.UpdateAfter();
            Trees.UpdateVolumeAfter();

            if (treatment is not null)
            {
                // A null treatment only refreshes the after state. Otherwise the treatment is
                // appended to PreviousTreatments, which loads them first if needed.
                PreviousTreatments.Add(treatment);

                // Treatment types that cut stems
                const int cuttingTreatmentTypes = 4243790;
                // The constant is a bit mask over treatment types, and any shared bit makes this a
                // stem-cutting treatment. Trees then receive the index of the treatment just
                // added.
                if (((int)treatment.TreatmentType & cuttingTreatmentTypes) > 0)
                {
                    UpdateTreesCutTreatmentIndex();
                }
            }

            // After and before still share one instance until this first split. Cloning here lets
            // later changes to after leave before intact; a second call finds them separate and
            // keeps the existing after object.
            if (ReferenceEquals(_after[_treatmentUnit.CurrentPeriod],_before[_treatmentUnit.CurrentPeriod]))
            {
                _after[_treatmentUnit.CurrentPeriod] = _before[_treatmentUnit.CurrentPeriod].Clone();
            }
        }

        /// <summary>
        /// Updates the before instances. Call each time Grow has been called.
        /// </summary>
        public void UpdateBefore()
        {
            // Sorting and refreshing the before aggregates come first. Then, for any period past
            // 0, before is rebuilt as a copy of the previous after state with breeding applied.
            Trees.Sort(TreeCollection.SortType.Before, false);
            Trees.UpdateBefore();
            Trees.UpdateVolumeBefore();
            var i = _treatmentUnit.CurrentPeriod;
            if (i > 0)
            {
                // A plot type already set for this period survives the rebuild. Example: before[2]
                // typed Saplings stays Saplings even when after[1] says Trees.
                bool saveType = false;
                PlotTypes type = PlotTypes.Unknown;
                if (_before[i] != null)
                {
                    type = _before[i].PlotType;
                    saveType = true;
                }

                _before[i] = _after[i - 1].Clone();
                updateBreedingSi(_before[i]);
                if (saveType)
                {
                    _before[i].PlotType = type;
                }
            }
            // After is reset to the very same instance as before, which drops any earlier after
            // state for this period.
            _after[i] = _before[i];
        }

        /// <summary>
        /// Called if ForceRun is true in the run siminfo
        /// SimulationFacade.Execute Tries first to Reset and then if it fails, back (period-1) see logic in SimulationFacade
        /// If a object does not find a treatment in then next treatment period it reverts to back instead 
        /// <exception cref="ArgumentOutOfRangeException">periodIndex needs to be within 0..SimulationFacade.TreatmentUnitFactory.TreatmentUnitFinalPeriods.Count!</exception>
        /// </summary>
        internal void Reset()
        {
            // Rewinds to period 0 and reverts treatments. Because reset is true, it also
            // invalidates simulated trees and clears the sapling means of period 0 itself.
            back(0, true, true);
        }

        /// <summary>
        /// Resets an old PredictionUnit to a new TreatmentUnit
        /// </summary>
        /// This is used by productionPlanningTest. ReSetup ForestDataCache done there *Problem
        /// 
        /// //Called by TreatmentUnit.back
        /// Called by TreatmentUnit.back < SimulationFacade.Executelogic Problem
        /// Called by TreatmentUnit.ReSetup < ForestDataCache
        /// Called by PredictionUnit.Redo For Scenarios i projektet
        /// 
        /// <param name="newPeriod">The new period.</param>
        internal void Back(int newPeriod, bool backTreatments)
        {
            // Rewinds without the full-reset extras; backTreatments decides whether recorded
            // treatments are rolled back too.
            back(newPeriod, backTreatments, false);
        }

        /// <summary>
        /// Certain operations (from GUI) rely on this function clearing backtreatment too.
        /// </summary>
        /// <param name="newPeriod">The new period.</param>
        internal void Back(int newPeriod)
        {
            // Always rolls treatments back along with the period state.
            back(newPeriod, true, false);
        }

        /// <summary>
        /// Resets an old PredictionUnit to a new TreatmentUnit
        /// </summary>
        /// <param name="newPeriod">The new period.</param>
        private void back(int newPeriod, bool backTreatments, bool reset)
        {
            // Only the tree collection is loaded on demand here, so treatments must already be
            // loaded when backTreatments is true.
            if (_trees == null)
            {
                load();
            }

            // Only a full reset to period 0 marks simulated trees invalid; they are then dropped,
            // along with other invalid trees, after sorting.
            if ((newPeriod == 0) & reset)
                _trees.SetSimulatedTreesAsInvalid();

            _trees.Sort(TreeCollection.SortType.Before, true);
            _trees.RemoveInvalidTrees();

            // The rewound period's after state becomes its before state again and every later
            // period is cleared, so Grow can run forward from here.
            _after[newPeriod] = _before[newPeriod];
            for (var i = newPeriod + 1; i < _after.Length; i++)
            {
                _after[i] = null;
                _before[i] = null;
            }

            int from;
            // Sapling means are cleared from the next period onward, and also for period 0 on a
            // full reset. Example: going back to period 2 clears periods 3 and up, while Reset
            // clears 0 and up.
            if (((newPeriod == 0) && reset))
            {
                from = newPeriod;
            }
            else
            {
                from = newPeriod + 1;
            }

            for (var x = from; x < _mainSaplingFunctionMeanAge.Length; x++)
            {
                _mainSaplingFunctionMeanAge[x] = new double[SaplingGrowthCalculatorBase.MainSaplingCalculatorSpeciesCount];
                _mainSaplingFunctionMeanHeight[x] = new double[SaplingGrowthCalculatorBase.MainSaplingCalculatorSpeciesCount];
            }

            if (backTreatments)
            {
                _treatments.Back(newPeriod);
            }

            // After a rewind, damage may not exceed the previous period's level. At period 0 it
            // becomes None; otherwise a value above the previous one is lowered to it, and a lower
            // one is kept.
            void revertDamageDegree(Tree t)
            {
                var newPeriodMinus1 = newPeriod - 1;
                if (newPeriodMinus1 < 0)
                {
                    t.DamageDegreeArray[newPeriod] = SaplingDamageSimulator.DamageDegree.None;
                    return;
                }

                if (t.DamageDegreeArray[newPeriodMinus1] < t.DamageDegreeArray[newPeriod])
                {
                    t.DamageDegreeArray[newPeriod] = t.DamageDegreeArray[newPeriodMinus1];
                }
            }

            // Tree
            foreach (var t in _trees.TreesAndIngrownTrees)
            {
                // Undoes cuts in the rewound period. Residual stems equal the stems again with no
                // cut destination, the harvested and left-in-forest counts are zeroed, and the
                // residual category and type return to their untreated values.
                t.SetStemsResidual(newPeriod, t.StemsArray[newPeriod], Tree.CutStemsDestination.None);
                t.StemsHarvestedArray[newPeriod] = 0f;
                t.StemsCutAndLeftInForestAsDeadwoodArray[newPeriod] = 0;
                t.StemsCutAndLeftInForestAsLitterArray[newPeriod] = 0;
                t.TreeCategoryResidualArray[newPeriod] = TreeCategoryType.Tree;
                t.TreeTypeResidualArray[newPeriod] = t.TreeTypeArray[newPeriod];
                revertDamageDegree(t);
            }

            // Sapling
            foreach (var t in _trees.SaplingsOnly)
            {
                // Saplings are reverted the same way as trees, and their residual crop-tree
                // probability is also restored.
                t.SetStemsResidual(newPeriod, t.StemsArray[newPeriod], Tree.CutStemsDestination.None);
                t.StemsHarvestedArray[newPeriod] = 0f;
                t.StemsCutAndLeftInForestAsDeadwoodArray[newPeriod] = 0;
                t.StemsCutAndLeftInForestAsLitterArray[newPeriod] = 0;
                t.TreeCategoryResidualArray[newPeriod] = TreeCategoryType.Sapling;
                t.TreeTypeResidualArray[newPeriod] = t.TreeTypeArray[newPeriod];
                t.CropTreeProbablityResidualArray[newPeriod] = t.CropTreeProbablityArray[newPeriod];
                revertDamageDegree(t);
            }

            // WaitingSapling,
            foreach (var t in _trees.WaitingSaplingsOnly)
            {
                // Waiting saplings are reverted in every period from the last back to the rewound
                // one. A residual is restored only when recorded cuts explain its gap to the
                // stems. Example: stems 100, residual 80 and cut 20 give 20 − 20 = 0, so the
                // residual becomes 100; a residual of 70 leaves a gap of 10 and stays.
                for (int period = t.StemsResidualArray.Count - 1; period >= newPeriod; period--)
                {
                    var preCutTreeType = t.TreeCategoryResidualArray[period];
                    if (System.Math.Abs(t.StemsArray[period] - t.StemsResidualArray[period]) - t.GetStemsCut(period) <= float.Epsilon)
                    {
                        t.SetStemsResidual(period, t.StemsArray[period], Tree.CutStemsDestination.None);
                    }
                    // The category read before SetStemsResidual is written back when it was
                    // WaitingSapling or Sapling, so those two categories are kept whatever the
                    // residual update did.
                    if (preCutTreeType == TreeCategoryType.WaitingSapling || preCutTreeType == TreeCategoryType.Sapling)
                    {
                        t.TreeCategoryResidualArray[period] = preCutTreeType;
                    }
                }
                t.StemsHarvestedArray[newPeriod] = 0f;
                t.StemsCutAndLeftInForestAsDeadwoodArray[newPeriod] = 0;
                t.StemsCutAndLeftInForestAsLitterArray[newPeriod] = 0;
                t.CropTreeProbablityResidualArray[newPeriod] = t.CropTreeProbablityArray[newPeriod];
                revertDamageDegree(t);
            }

            // WaitingTrees --> Trees,
            // These last lines are a some sort of hack to fix bugs where WaitingTreeConverters could not be found,
            // related to if the treatment was suppressed/overwritten by a removal treatment in a later period.
            foreach (var t in _trees.WaitingTreesOnly)
            {
                // Waiting trees whose residual category in the rewound period is no longer
                // WaitingTree get full residual stems back, with Harvested as the destination, and
                // become Tree. The next period is recategorised too, where the arrays reach that
                // far.
                if (t.TreeCategoryResidualArray[newPeriod] != TreeCategoryType.WaitingTree)
                {
                    t.SetStemsResidual(newPeriod, t.StemsArray[newPeriod], Tree.CutStemsDestination.Harvested);
                    t.TreeCategoryResidualArray[newPeriod] = TreeCategoryType.Tree;
                    if (t.TreeCategoryArray.Length > newPeriod + 1)
                    {
                        t.TreeCategoryArray[newPeriod + 1] = TreeCategoryType.Tree;
                    }
                    if (t.TreeCategoryResidualArray.Length > newPeriod + 1)
                    {
                        t.TreeCategoryResidualArray[newPeriod + 1] = TreeCategoryType.Tree;
                    }
                }
            }

            // Finally rebuilds the before state of the rewound period and aligns after with it.
            UpdateBefore();
        }

        /// <summary>
        /// Increases the max period.
        /// </summary>
        /// <param name="maxPeriod">The max period.</param>
        public void IncreaseMaxPeriod(int maxPeriod)
        {
            // Array.Resize keeps existing entries and truncates when maxPeriod is smaller. New
            // period slots stay null until Grow or UpdateBefore fills them, while new sapling
            // slots get zeroed arrays below.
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


            // Only collections that are already loaded are resized here.
            if (_trees != null)
            {
                _trees.IncreaseMaxPeriod(maxPeriod);
                foreach (var t in _trees)
                {
                    t.IncreaseMaxPeriod(maxPeriod);
                }
            }

            if (_treatments != null)
            {
                _treatments.IncreaseMaxPeriod(maxPeriod);
            }
        }

        public Guid ReferenceUnitGuid => _referenceUnitGuid;

        public Guid CellGuid => _cellGuid;

        [Description("Regeneration proposal")]
        [DisplayName("Regeneration proposal")]
        [Browsable(false)]
        public RegenerationType? RegenerationProposal { get; private set; }

        [Description("Cleaning proposal")]
        [DisplayName("Cleaning proposal")]
        [Browsable(false)]
        public CleaningProposal CleaningProposal { get; private set; }

        /// <summary>
        /// True once trees are loaded or created; UnsubscribeEvents makes it false again.
        /// </summary>
        internal bool IsLoaded()
        {
            return _trees != null;
        }

        /// <summary>
        /// Creates a member-wise copy with its own period data, treatments, dead trees and tree layers
        /// </summary>
        private PredictionUnit createCloneWithoutTrees(TreatmentUnit cloneTreatmentUnit)
        {
            // MemberwiseClone shares the site data and copies scalars, proposals and the tree
            // collection reference; the lines below replace everything that depends on the period.
            var cloned = (PredictionUnit)MemberwiseClone();
            cloned._treatmentUnit = cloneTreatmentUnit;
            // The copy gets a new identity, while the original guid copied above stays.
            cloned._cellGuid = Guid.NewGuid();
            // Array.Clone copies only the outer arrays, so the loop below clones each non-null
            // entry as well.
            cloned._after = (Period[])_after.Clone();
            cloned._before = (Period[])_before.Clone();
            cloned._mainSaplingFunctionMeanHeight = (double[][])_mainSaplingFunctionMeanHeight.Clone();
            cloned._mainSaplingFunctionMeanAge = (double[][])_mainSaplingFunctionMeanAge.Clone();

            for (var i = 0; i < _after.Length; i++)
            {
                if (_after[i] != null)
                    cloned._after[i] = _after[i].Clone();

                if (_before[i] != null)
                {
                    // A shared before/after instance stays shared in the clone
                    cloned._before[i] = ReferenceEquals(_before[i], _after[i]) ? cloned._after[i] : _before[i].Clone();
                }

                if (_mainSaplingFunctionMeanHeight[i] != null)
                    cloned._mainSaplingFunctionMeanHeight[i] = (double[])_mainSaplingFunctionMeanHeight[i].Clone();

                if (_mainSaplingFunctionMeanAge[i] != null)
                    cloned._mainSaplingFunctionMeanAge[i] = (double[])_mainSaplingFunctionMeanAge[i].Clone();
            }

            // Treatments are bound to the new treatment unit. A null collection stays null, so the
            // copy loads it lazily.
            if (_treatments != null)
                cloned._treatments = _treatments.Clone(cloneTreatmentUnit);

            if (_deadTrees != null)
                cloned._deadTrees = _deadTrees.Select(deadTree => deadTree.Clone()).ToList();

            if (_treeLayers != null)
                cloned._treeLayers = _treeLayers.Select(treeLayer => treeLayer.Clone()).ToList();

            return cloned;
        }

        /// <summary>
        /// maxPeriods fixes the length of all four per-period arrays until IncreaseMaxPeriod is
        /// called. With createCollections false, trees, treatments, dead trees and tree layers stay
        /// null until load() fills them on first access.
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
                // Runs before _before exists. This causes no error because Initialized is false on
                // a new object and the NFI rule checks _before for null.
                FixIncorrectPlotType();
            }

            _before = new Period[maxPeriods];
            _after = new Period[maxPeriods];
            _mainSaplingFunctionMeanHeight = new double[maxPeriods][];
            _mainSaplingFunctionMeanAge = new double[maxPeriods][];
            for (var i = 0; i < maxPeriods; i++)
            {
                _mainSaplingFunctionMeanHeight[i] = new double[SaplingGrowthCalculatorBase.MainSaplingCalculatorSpeciesCount];
                _mainSaplingFunctionMeanAge[i] = new double[SaplingGrowthCalculatorBase.MainSaplingCalculatorSpeciesCount];
            }
        }

        private void load()
        {
            // Requires a treatment unit with a forest manager. The manager fills this unit's
            // collections, and the plot type check then runs on the loaded trees.
            _treatmentUnit.ForestManager.LoadPredictionUnitSingle(this);
            FixIncorrectPlotType();
        }

        /// <summary>
        /// Corrects the plot type of the first period when it does not match the trees in the unit
        /// </summary>
        public void FixIncorrectPlotType()
        {
            // First rule: an initialized tree-data unit with no trees cannot have a Trees plot
            // type, so period 0 becomes Saplings, which replaces every other flag.
            if (Initialized && _dataType == DataType.TreeData && _trees.Count == 0 && _before[0].PlotType.HasFlag(PlotTypes.Trees))
            {
                _before[0].PlotType = PlotTypes.Saplings;
                return;
            }

            // The remaining rule applies only to NFI data.
            if (_dataOrigin != DataOrigin.NFI)
                return;

            // Applies to NFI young stands (B3) whose period 0 type lacks Trees and that have trees
            // but no tree layers. Sapling trees are moved out of the tree list into the site
            // data's sapling stems per species group, and Trees is added to the plot type.
            if (_before != null && _before.Length != 0 &&
                !_before[0].PlotType.HasFlag(PlotTypes.Trees) &&
                _treeLayers != null && _treeLayers.Count == 0 &&
                _trees != null && _trees.TreesOnly.Count > 0 &&
                SiteData != null && SiteData.MaturityClass == MaturityClassRISType.B3_YoungStand)
            {
                // Iterates backwards so that RemoveAt does not shift trees still to be visited.
                for (var i = Trees.Count - 1; i >= 0; i--)
                {
                    var tree = Trees[i];
                    // HasFlag with two combined flags is true only when a tree carries both
                    // Sapling and PlantedSapling.
                    if (tree.TreeType.HasFlag(TreeType.Sapling | TreeType.PlantedSapling))
                    {
                        Trees.RemoveAt(i);
                        SiteData.Saplings[tree.SpeciesGroup] += tree.Stems;
                    }
                }

                _before[0].PlotType |= PlotTypes.Trees;
            }
        }

        private void updateToString()
        {
            // With a treatment unit the text is the unit followed by a slash and the description;
            // otherwise it is the description alone.
            if (_treatmentUnit != null)
            {
                _toString = $"{_treatmentUnit}/{_siteData.Description}";
                return;
            }

            _toString = _siteData.Description;
        }

        public void UnsubscribeEvents()
        {
            // Detaches from the tree collection and drops it, so the next Trees access loads a
            // fresh collection through the forest manager.
            if (_trees != null)
                _trees.TreesFinishedInitialization -= TreesOnTreesFinishedInitialization;

            _trees = null;
        }

        /// <summary>
        /// Site conditions for one simulated period: plot and age type, vegetation, temperature sum
        /// and a site index manager that the breeding and climate calculations act on.
        /// </summary>
        public class Period
        {
            /// <summary>
            /// Captured from the site data at construction; the site index properties below read
            /// the manager instead of these fields.
            /// </summary>
            private double _siteIndex;
            private double _siteIndexPine;
            private double _siteIndexSpruce;

            /// <summary>
            /// The site index manager object
            /// </summary>
            private SiteIndexManager _siteIndexManager;

            internal Period(
                SiteData siteData,
                PlotTypes plotType,
                AgeType evenAgedCode)
            {
                _siteIndexManager = siteData.getCopyOfSiteIndexManager();

                PlotType = plotType;
                EvenAged = evenAgedCode;

                _siteIndex = siteData.SiteIndex;
                _siteIndexPine = siteData.SiteIndexPine;
                _siteIndexSpruce = siteData.SiteIndexSpruce;

                TemperatureSum = siteData.TemperatureSum;

                VegetationType = siteData.VegetationTypeCode;
                // The vegetation index is derived once, here, from the read-only vegetation type;
                // setting it later does not affect VegetationType.
                VegetationIndex = DomainLayer.CommonForestModels.VegetationIndex.GetVegetationIndex(VegetationType);
            }

            private SpeciesGroupCode getDominantSpeciesPlaceholder()
            {
                // The bred species wins, then the regeneration species, then the original
                // site-index species. Any result other than Pine is reported as Spruce. Example:
                // no bred species and regeneration species Pine give Pine, while any other
                // regeneration species gives Spruce.
                SpeciesGroupCode dom;
                if (BreededSpecies != null)
                {
                    dom = BreededSpecies.Value;
                }
                else
                {
                    dom = RegenerationSpecies ??
                          _siteIndexManager.GetOriginalSiteIndexSpecies(); // Special condition for stands where this changes
                }
                return dom != SpeciesGroupCode.Pine ? SpeciesGroupCode.Spruce : SpeciesGroupCode.Pine;
            }

            public SpeciesGroupCode DominantPineOrSpruce => getDominantSpeciesPlaceholder();

            public bool DoCalculationsWithBreededSiteIndex { get; set; }

            internal Period Clone()
            {
                // MemberwiseClone copies the value properties; only the site index manager is
                // cloned separately, so breeding changes made on a clone stay in that clone.
                var cloned = (Period)MemberwiseClone();
                cloned._siteIndexManager = (SiteIndexManager)_siteIndexManager.Clone();
                return cloned;
            }


            public SiteIndexManager SiteIndexManager => _siteIndexManager;

            public AgeType EvenAged { get; set; }

            public PlotTypes PlotType { get; set; }

            /// <summary>
            /// Extra object created here for easy debug
            /// </summary>
            /// <value>The type of the vegetation.</value>
            public VegetationType VegetationType { get; }

            /// <summary>
            /// VegetationIndex (not represented in database) Depends on VegetationType.
            /// Valuees 1.0 to 3.2. See logic in <see cref="DomainLayer.CommonForestModels.VegetationIndex.GetVegetationIndex"/>
            /// This has to be re-calculated (even for breeding) when VegetationType changes
            /// </summary>
            /// <value>The vegetation index.</value>
            public double VegetationIndex { get; set; }

            public double TemperatureSum { get; set; }

            public double SiteIndex
            {
                // Order of precedence: the bred site index when the flag is set, then the
                // climate-modified index for SiteIndexSpecies when climate change is active, and
                // the plain index for that species otherwise.
                get
                {
                    // Dirty way to make sure normal and breeding settings are used
                    // we need a better way for this to work
                    if (DoCalculationsWithBreededSiteIndex)
                        return _siteIndexManager.GetBredSiteIndex();

                    if (!SiteIndexManager.ClimateChangeActivated)
                    {
                        return SiteIndexManager.GetSiteIndexForSpecies(SiteIndexSpecies);
                    }

                    return SiteIndexManager.GetClimateModifiedSiteIndex(SiteIndexSpecies);
                }
            }

            public SpeciesGroupCode SiteIndexSpecies
            {
                // A set regeneration species replaces the original site-index species, and
                // SiteIndex then follows it.
                get
                {
                    SpeciesGroupCode species;
                    if (RegenerationSpecies.HasValue)
                        species = RegenerationSpecies.Value;
                    else
                        species = SiteIndexManager.GetOriginalSiteIndexSpecies();

                    return species;
                }
            }

            public SpeciesGroupCode? RegenerationSpecies { get; set; }
            public SpeciesGroupCode? BreededSpecies => _siteIndexManager.GetBredSpecies();
            /// <summary>
            /// Falls back to the ordinary SiteIndex when no species is bred.
            /// </summary>
            public double SiteIndexBreeded => BreededSpecies == null ? SiteIndex : _siteIndexManager.GetBredSiteIndex();

            /// <summary>
            /// Gets site index for Pine only. Used by TraktVO only !!
            /// </summary>
            /// <value>The site index pine.</value>
            public double SiteIndexPine
            {
                get
                {
                    // Returns the pine value, climate-modified when climate change is active,
                    // regardless of the period's site-index species.
                    if (!SiteIndexManager.ClimateChangeActivated)
                    {
                        return SiteIndexManager.GetSiteIndexPine();
                    }

                    return SiteIndexManager.GetClimateModifiedSiteIndex(SpeciesGroupCode.Pine);
                }
            }

            /// <summary>
            /// Gets site index for Spruce only. Used by TraktVO only !!
            /// </summary>
            /// <value>The site index spruce.</value>
            public double SiteIndexSpruce
            {
                get
                {
                    // Returns the spruce value, with the same climate switch as SiteIndexPine.
                    if (!SiteIndexManager.ClimateChangeActivated)
                    {
                        return SiteIndexManager.GetSiteIndexSpruce();
                    }

                    return SiteIndexManager.GetClimateModifiedSiteIndex(SpeciesGroupCode.Spruce);
                }
            }

            /// <summary>
            /// Top height from our estimation. Spruce/Pine independent.
            /// </summary>
            [Browsable(false)]
            public double TopHeight { get; set; }
        }

        /// <summary>
        /// The column order here defines DBCol's values and the ordinals the record constructor
        /// reads, so inserting or moving a column means renumbering DBCol to match. Inner joins
        /// keep only cells with a treatment unit, a reference unit and a county row, while the left
        /// join keeps cells without an Ipak region, with nulls in columns 41 to 47.
        /// </summary>
        internal static readonly string SqlSelectPredictionUnit =
            "SELECT DISTINCT " +
                /* 0*/ "CellGUID, " +
                /* 1*/ "Cell.ReferenceUnitGUID, " +
                /* 2*/ "GPSEast, " +
                /* 3*/ "GpsNorth, " +
                /* 4*/ "Cell.DirectCountyCode, " +
                /* 5*/ "Latitude, " +
                /* 6*/ "Altitude, " +
                /* 7*/ "SiteIndex, " +
                /* 8*/ "DominantSpeciesCode, " +
                /* 9*/ "ImpedimentFraction, " +
                /*10*/ "MeanAgeTotal, " +
                /*11*/ "MeanAgeBreastHeight, " +
                /*12*/ "EvenAgedCode, " +
                /*13*/ "Peat, " +
                /*14*/ "SoilMoistCode, " +
                /*15 */ "VegetationTypeCode, " +
                /*16*/ "PlotTypeCode, " +
                /*17*/ "PlotArea, " +
                /*18*/ "Ditch, " +
                /*19*/ "TotalBasalArea, " +
                /*20*/ "FieldEstimatedBasalArea, " +
                /*21*/ "County.Region, " +
                /*22*/ "MeanDiameterArithmetic, " +
                /*23*/ "MeanHeightArithmetic, " +
                /*24*/ "DistanceToCoast, " +
                /*25*/ "GroundWaterCode, " +
                /*26*/ "ClimateCode, " +
                /*27*/ "Cell.Description, " +
                /*28*/ "Cell.TreatmentUnitGUID, " +
                /*29*/ "GroundLayerCode, " +
                /*30*/ "TextureCode, " +
                /*31*/ "Stems, " +
                /*32*/ "DataTypeCode, " +
                /*33*/ "Split, " +
                /*34*/ "CoordinateTypeCode, " +
                /*35*/ "MaturityClassCode, " +
                /*36*/ "SeedTrees, " +
                /*37*/ "SiteIndexH, " +
                /*38*/ "Humidity, " +
                /*39*/ "Damage, " +
                /*40*/ "ReferenceUnit.IpakRegion," +
                /*41*/ "IpakRegion.PartOfSweden, " +
                /*42*/ "IpakRegion.Maritime, " +
                /*43*/ "IpakRegion.Continental, " +
                /*44*/ "IpakRegion.Coast, " +
                /*45*/ "IpakRegion.Region5, " +
                /*46*/ "IpakRegion.Gotland, " +
                /*47*/ "IpakRegion.SouthEast, " +
                /*48*/ "DataOrigin, " +
                /*49*/ "CleaningProposal, " +
                /*50*/ "RegenerationProposal, " +
                /*51*/ "ReferenceUnit.SlopeTypeCode, " +
                /*52*/ "ReferenceUnit.SlopeDirectionCode, " +
                /*53*/ "ReferenceUnit.SoilDepthCode, " +
                /*54*/ "ReferenceUnit.SiteIndex2, " +
                /*55*/ "ReferenceUnit.SiteIndexBestMethod, " +
                /*56*/ "ReferenceUnit.Surface, " +
                /*57*/ "ReferenceUnit.SoilBearingCapacity " +
                "FROM (ReferenceUnit INNER JOIN ((TreatmentUnit INNER JOIN Cell ON TreatmentUnit.TreatmentUnitGUID=Cell.TreatmentUnitGUID) " +
                " INNER JOIN County ON County.DirectCountyCode = Cell.DirectCountyCode) ON ReferenceUnit.ReferenceUnitGUID=Cell.ReferenceUnitGUID) " +
                "LEFT JOIN IpakRegion ON ReferenceUnit.IpakRegion = IpakRegion.IpakRegion";

        /// <summary>
        /// Aliases inventory columns to the names used in SqlSelectPredictionUnit. It supplies
        /// NULL, or constants such as plot type 1, for columns the inventory tables lack, and
        /// computes plot area as radius squared times pi.
        /// </summary>
        [Obsolete]
        internal static readonly string SqlSelectInvPredictionUnit = " SELECT  InvReferenceUnitTree.[ReferenceUnitTreeGUID] AS CellGUID, InvReferenceUnit.[ReferenceUnitGUID] AS ReferenceUnitGUID, " +
                                                                    " InvReferenceUnit.[TCordEast] AS GPSEast, InvReferenceUnit.[TCordNorth] AS GpsNorth, StandObjectPlot.[County] AS DirectCountyCode, " +
                                                                    " StandObjectPlot.[Latitude] AS Latitude, StandObjectPlot.[Altitude] AS Altitude, InvReferenceUnit.[SiteIndex] AS SiteIndex, " +
                                                                    " InvReferenceUnitSiteData.[DominantSpeciesCode] AS DominantSpeciesCode, InvReferenceUnit.[ImpedimentPercentage] as ImpedimentPercentage, " +
                                                                    " NULL AS MeanAgeTotal,InvReferenceUnitTree.[MeanAgeBreastHeight] AS MeanAgeBreastHeight,InvReferenceUnitTree.[EvenAgedCode] AS " +
                                                                    " EvenAgedCode,  InvReferenceUnitSiteData.[Peat] AS Peat, InvReferenceUnitSiteData.[SoilMoistCode] AS SoilMoistCode, " +
                                                                    " InvReferenceUnitSiteData.[VegetationTypeCode] AS VegitationTypeCode, 1 AS PlotTypeCode, " +
                                                                    " InvTreatmentUnit.[PlotRadiusTree] * InvTreatmentUnit.[PlotRadiusTree] * pi() AS PlotArea, " +
                                                                    " InvReferenceUnitSiteData.[Ditch] AS Ditch, InvReferenceUnit.[TotalBasalArea] as TotalBasalArea, NULL as FieldEstimatedBasalArea, " +
                                                                    " County.[Region] AS Region, NULL AS MeanDiameterArithmetic, NULL AS MeanHeightArithmetic, StandObjectPlot.[DistanceToCoast] AS DistanceToCoast, " +
                                                                    " InvReferenceUnitSiteData.[LaterW] As GroundWaterCode, InvReferenceUnit.[ClimateCode] AS ClimateCode, InvReferenceUnit.[PlotNr] AS Description, " +
                                                                    " InvReferenceUnit.[StandObjectGUID] As TreatmentUnitGUID, InvReferenceUnitSiteData.[GroundLayerCode] AS GroundLayerCode, " +
                                                                    " InvReferenceUnitSiteData.[TextureCode] AS TextureCode, NULL AS Stems, NULL AS DataTypeCode, " +
                                                                    " InvReferenceUnitSiteData.[Split] AS Split, 2 AS CoordinateTypeCode, StandObject.[MaturityClass] AS MaturityClassCode, NULL AS SeedTrees, " +
                                                                    " NULL AS SiteIndexH, NULL AS Humidity, InvReferenceUnitSiteData.[DamagePercentage] as Damage, " +
                                                                    " NULL AS IpakRegion, NULL AS PartOfSweden, NULL AS Martime, NULL AS Continental, NULL AS Coast, NULL AS Region5, " +
                                                                    " NULL AS Gotland, NULL AS SouthEast " +
                                                                    " FROM InvTreatmentUnit " +
                                                                    " LEFT JOIN InvReferenceUnit ON " +
                                                                    " InvReferenceUnit.[StandObjectGUID] = InvTreatmentUnit.[StandObjectGUID] " +
                                                                    " LEFT JOIN InvReferenceUnitSiteData ON " +
                                                                    " InvReferenceUnitSiteData.[ReferenceUnitGUID] = InvReferenceUnit.[ReferenceUnitGUID] " +
                                                                    " LEFT JOIN InvReferenceUnitTree ON " +
                                                                    " InvReferenceUnitTree.[ReferenceUnitGUID] = InvReferenceUnit.[ReferenceUnitGUID] " +
                                                                    " LEFT JOIN StandObject ON " +
                                                                    " StandObject.[StandObjectGUID] = InvTreatmentUnit.[StandObjectGUID] " +
                                                                    " LEFT JOIN StandObjectPlot ON " +
                                                                    " StandObjectPlot.[StandObjectPlotGUID] = InvReferenceUnit.[ReferenceUnitGUID] " +
                                                                    " LEFT JOIN County ON County.[DirectCountyCode] = StandObject.[CountyCode] ";

        /// <summary>
        /// Group-by list paired with the inventory select above; its expressions repeat the grouped
        /// columns of that select.
        /// </summary>
        [Obsolete]
        internal static readonly string SqlSelectInvPredictionUnitGroupBy = " GROUP BY InvReferenceUnitTree.[ReferenceUnitTreeGUID], InvReferenceUnit.[ReferenceUnitGUID], " +
                                " InvReferenceUnit.[TCordEast], InvReferenceUnit.[TCordNorth], StandObjectPlot.[County], " +
                                " StandObjectPlot.[Latitude], StandObjectPlot.[Altitude], InvReferenceUnit.[SiteIndex], " +
                                " InvReferenceUnitSiteData.[DominantSpeciesCode], InvReferenceUnit.[ImpedimentPercentage], " +
                                " StandObject.[MeanAge],InvReferenceUnitTree.[MeanAgeBreastHeight], InvReferenceUnitTree.[EvenAgedCode] , " +
                                " InvReferenceUnitSiteData.[Peat], InvReferenceUnitSiteData.[SoilMoistCode], " +
                                " InvReferenceUnitSiteData.[VegetationTypeCode], " +
                                " InvTreatmentUnit.[PlotRadiusTree] * InvTreatmentUnit.[PlotRadiusTree] * pi(), " +
                                " InvReferenceUnitSiteData.[Ditch], InvReferenceUnit.[TotalBasalArea], " +
                                " County.[Region], StandObjectPlot.[DistanceToCoast], InvReferenceUnitSiteData.[LaterW], " +
                                " InvReferenceUnit.[ClimateCode], InvReferenceUnit.[PlotNr], InvTreatmentUnit.[Description], " +
                                " InvReferenceUnit.[StandObjectGUID], InvReferenceUnitSiteData.[GroundLayerCode], " +
                                " InvReferenceUnitSiteData.[TextureCode], " +
                                " InvReferenceUnitSiteData.[Split], StandObject.[MaturityClass], " +
                                " InvReferenceUnit.[SiteIndex], InvReferenceUnitSiteData.[DamagePercentage]";

        /// <summary>
        /// <see cref="SqlSelectPredictionUnit"/> column in referenced table (starting from 0)
        /// Maintain every time <see cref="SqlSelectPredictionUnit"/> is modified
        /// </summary>
        internal enum DBCol
        {
            /// <summary>
            /// Each value is the zero-based column position in SqlSelectPredictionUnit and is read
            /// as an ordinal by the record constructor.
            /// </summary>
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
            SoilBearingType = 57
        }
    }
}
