using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using DbTreeLayerCode = Teldevex.Heureka.DomainLayer.Forest.DB.dsForest.StandObjectLayerRow;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest.DB;

namespace Teldevex.Heureka.DomainLayer.Forest {
    /// <summary>
    /// Data object holding essential attributes of StandObject.
    /// </summary>
    [Description("Stand Register Data")]
    [HelpPage("Stand_Register_Data", HelpPageType.HeurekaReference)]
    public class StandObjectData {
        /// <summary>
        /// Initialised to string.Empty so it stays non-null when the column or the whole row is
        /// null.
        /// </summary>
        private readonly string _areaLevel2 = string.Empty;
        private readonly string _areaLevel3 = string.Empty;
        /// <summary>
        /// The empty-string initialiser only takes effect for a null row, because the constructor
        /// always assigns row.StandId otherwise.
        /// </summary>
        private readonly string _standId = string.Empty;
        private readonly Guid _guid;
        private readonly int _standRegisterId;
        private readonly DateTime? _date;
        private readonly double? _meanAge;
        private readonly double? _meanDiameterTotal;
        private readonly double? _quadraticMeanDiameterTotal;
        private readonly double? _meanHeightTotal;
        private readonly double? _SIS;
        private readonly double? _calculatedSIS;
        private readonly double? _SIH;
        private readonly double? _siteIndexManagement;
        private readonly double? _productiveArea;
        private readonly double? _impedimentArea;
        private readonly double? _natureConservationArea;
        private readonly double? _totalArea;
        private readonly double? _areaFactor;
        private readonly double? _volume;
        private readonly double? _volumeStandardTree;
        private readonly double? _currentAnnualIncrement;
        private readonly double? _stems;
        private readonly double? _basalArea;
        private readonly double? _latitude;
        private readonly double? _altitude;
        private readonly double? _coordEast;
        private readonly double? _coordNorth;
        private readonly double? _deadWoodTotal;
        private readonly double? _deadWoodDecayClass1;
        private readonly double? _deadWoodDecayClass2;
        private readonly double? _deadWoodDecayClass3;
        private readonly double? _deadWoodDecayClass4;
        private readonly double? _deadWoodDecayClass5;
        private readonly int? _terrainTransportDistance;
        private readonly int? _lastFinalFellingYear;
        private readonly int? _lastThinningYear;
        private readonly int? _lastFertilizationYear;
        private readonly int? _lastRegenerationYear;
        private readonly int? _register;
        private readonly int? _userDefined1;
        private readonly int? _userDefined2;
        private readonly int? _userDefined3;
        private readonly int? _userDefined4;
        private readonly int? _userDefined5;
        private readonly double? _userDefined6;
        private readonly double? _userDefined7;
        private readonly double? _userDefined8;
        private readonly double? _userDefined9;
        private readonly double? _userDefined10;
        private readonly bool? _closeToCoast;
        /// <summary>
        /// No initialiser, and the constructor never assigns it, so TreatmentDescription is always
        /// null.
        /// </summary>
        private readonly string _treatmentDescription;
        /// <summary>
        /// Stays null when the Note column is DBNull.
        /// </summary>
        private readonly string _note;
        private readonly bool _ditch;
        private readonly bool _peat;
        private readonly int? _roadId1;
        private readonly int? _roadId2;
        private readonly TreeLayerTypeCode? _layer;
        private readonly SlopeType? _slope;
        private readonly SlopeType? _terrainRoadSlope;
        private readonly SlopeDirection? _slopeDirection;
        private readonly SurfaceType? _surface;
        private readonly SpeciesGroupCode? _siteIndexSpecies;
        private readonly OwnerType? _ownerType;
        private readonly ManagementClassType? _managementClass;
        private readonly BlueTargetClassType? _blueTargetClass;
        /// <summary>
        /// Not readonly, because MaturityClass has a public setter.
        /// </summary>
        private MaturityClassSKSType? _maturityClass;
        private readonly AgeType? _evenAgedCode;
        private readonly TreatmentType? _treatmentProposal;
        private readonly TreatmentPriority? _treatmentPriority;
        private readonly CountyCode _countyCode;
        private readonly ClimateCode _climateCode;
        private readonly SoilBearingCapacityType _soilBearingCapacity;
        private readonly SoilMoistureType _soilMoistCode;
        private readonly TextureType? _texture;
        private readonly GroundLayerType? _groundLayerCode;
        private readonly SoilWaterCode? _soilWaterCode;
        private readonly SoilDepth? _soilDepthCode;
        private readonly VegetationType _vegetationType;
        private readonly RegenerationMethodCode? _regenerationMethod;
        private readonly SpeciesGroupCode? _regenerationSpecies;
        private readonly bool _regenerationBreeded;
        private readonly StandObjectDiameterType? _diameterType;
        private readonly SpeciesCode? _species_user;
        private readonly double? _proportion_species_user;
        private readonly double? _meanDiameter_species_user;
        private readonly double? _meanHeight_species_user;
        private readonly Guid? _setAsideWithinParentStandObjectGuid;
        private StandObjectData _overstoreyStandObjectData;
        private StandObjectData _retentionStandObjectData;
        private readonly SpeciesCollection _speciesDistribution = new SpeciesCollection();
        private readonly SpeciesCollection _meanDiameter = new SpeciesCollection();
        private readonly SpeciesCollection _meanHeight = new SpeciesCollection();
        /// <summary>
        /// Set only from the constructor argument and may be null; see HasTreeLayers.
        /// </summary>
        private ICollection<DbTreeLayerCode> _layers;
        private SpeciesGroupCode? _siteIndexSpeciesOriginal;
        private double? _sisOriginal;
        private LandUseForestand _landUse;
        private bool _isNcUnitCreatedDuringImport;
        private bool _ncAreaSplitDuringImport;

        /// <summary>
        /// The guid identifying stand with in scenario.
        /// </summary>
        [Browsable(false)]
        public Guid Guid {
            get { return _guid; }
        }

        /// <summary>
        /// Stand Register Id
        /// </summary>
        [Browsable(false)]
        public int StandRegisterId {
            get { return _standRegisterId; }
        }
        /// <summary>
        /// Id of Stand
        /// </summary>
        public string StandId {
            get { return _standId; }
        }

        /// <summary>
        /// Gets the land use, see LandUseForestand.
        /// </summary>
        public LandUseForestand? LandUse {
            // Never null when a row was given: a DBNull land use becomes ProductiveUnSpecified in
            // the constructor. With a null row it is the enum's zero value.
            get { return _landUse; }
        }

        /// <summary>
        /// Date of measurement.
        /// </summary>
        public DateTime? Date {
            get { return _date; }
        }

        /// <summary>
        /// Mean age in years, this is the initial stand age.
        /// </summary>
        public double? MeanAge {
            get { return _meanAge; }
        }

        /// <summary>
        /// Mean diameter at breast height (centimeter).
        /// </summary>
        [Unit("cm")]
        public double? MeanDiameterTotal {
            get { return _meanDiameterTotal; }
        }

        /// <summary>
        /// Mean quadratic diameter (cm).
        /// </summary>
        [Unit("cm")]
        public double? QuadraticMeanDiameterTotal {
            get { return _quadraticMeanDiameterTotal; }
        }

        /// <summary>
        /// Mean height.
        /// </summary>
        [Unit("m")]
        public double? MeanHeightTotal {
            get { return _meanHeightTotal; }
        }

        /// <summary>
        /// Site index, original site index from HKS.
        /// </summary>
        [Unit("m")]
        [DbObjectLegacyNames("SiteIndex")]
        public double? SIS {
            get { return _SIS; }
        }

        /// <summary>
        /// Calculated sis
        /// </summary>
        [Unit("m")]
        public double? CalculatedSIS {
            get { return _calculatedSIS; }
        }

        /// <summary>
        /// Site index, height, (metres).
        /// </summary>
        [Unit("m")]
        public double? SIH {
            get { return _SIH; }
        }

        /// <summary>
        /// Site index for management purposes (metres).
        /// </summary>
        [Unit("m")]
        [DisplayName("SI Management")]
        public double? SiteIndexManagement {
            get { return _siteIndexManagement; }
        }

        /// <summary>
        /// Productive area (ha).
        /// </summary>
        [Unit("ha")]
        public double? ProductiveArea {
            get { return _productiveArea; }
        }

        /// <summary>
        /// Impediment area (ha).
        /// </summary>
        [Unit("ha")]
        public double? ImpedimentArea {
            get { return _impedimentArea; }
        }

        /// <summary>
        /// Nature Conservation area (ha).
        /// </summary>
        [Unit("ha")]
        public double? NatureConservationArea {
            get { return _natureConservationArea; }
        }

        /// <summary>
        /// Total area (ha).
        /// </summary>
        [Unit("ha")]
        public double? TotalArea {
            get { return _totalArea; }
        }

        /// <summary>
        /// Area factor (ha).
        /// </summary>
        [Unit("ha")]
        [Browsable(false)]
        [Obsolete]
        public double? AreaFactor {
            // Still read from the row even though it is marked obsolete and hidden from browsing.
            get { return _areaFactor; }
        }

        /// <summary>
        /// Stand volume, m3sk/ha.
        /// </summary>
        [Unit("m3sk/ha")]
        public double? Volume {
            get { return _volume; }
        }

        /// <summary>
        /// Volume in a 4cm class that approximately represnts the standard tree of the stand (based on a weighed mean) , m3sk/ha.
        /// </summary>
        [Unit("m3sk/ha")]
        public double? VolumeStandardTree {
            get { return _volumeStandardTree; }
        }

        /// <summary>
        /// Current annual increment (CAI), m3sk/ha,yr.
        /// </summary>
        [Unit("m3sk/ha,yr")]
        public double? CurrentAnnualIncrement {
            get { return _currentAnnualIncrement; }
        }

        /// <summary>
        /// The stand density (trees per ha) [pcs/ha].
        /// </summary>
        [Unit("no of trees/ha")]
        public double? Stems {
            get { return _stems; }
        }

        /// <summary>
        /// The basal area (m2/hektare) for trees including those below a lower dbh boundary.
        /// </summary>
        [Unit("m2/ha")]
        public double? BasalArea {
            get { return _basalArea; }
        }

        /// <summary>
        /// Latitude of stand.
        /// </summary>
        [Unit("degrees")]
        public double? Latitude {
            get { return _latitude; }
        }

        /// <summary>
        /// Altitude/elevation of stand.
        /// </summary>
        [Unit("m")]
        public double? Altitude {
            get { return _altitude; }
        }

        /// <summary>
        /// Coordinate east
        /// </summary>
        public double? CoordEast {
            get { return _coordEast; }
        }

        /// <summary>
        /// Coordinate north
        /// </summary>
        public double? CoordNorth {
            get { return _coordNorth; }
        }

        /// <summary>
        /// Dead wood volume [m3sk/ha]. This is total volume of lying and up-standing dead wood (standing stumps excluded).
        /// </summary>
        public double? DeadWoodTotal {
            get { return _deadWoodTotal; }
        }

        /// <summary>
        /// Returns true if the decay class distributions has valid data.
        /// </summary>
        [Browsable(false)]
        public bool DeadWoodDecayClassDistributionHasData {
            get {
                // Counts a decay class as data only if it is strictly greater than double.Epsilon.
                // Null, zero and negative values all count as "no data". Example: classes {0, 0,
                // null, 0, 0} give false, while {0, 0.5, null, 0, 0} give true.
                return DeadWoodDecayClass1.HasValue && DeadWoodDecayClass1.Value > double.Epsilon ||
                    DeadWoodDecayClass2.HasValue && DeadWoodDecayClass2.Value > double.Epsilon ||
                    DeadWoodDecayClass3.HasValue && DeadWoodDecayClass3.Value > double.Epsilon ||
                    DeadWoodDecayClass4.HasValue && DeadWoodDecayClass4.Value > double.Epsilon ||
                    DeadWoodDecayClass5.HasValue && DeadWoodDecayClass5.Value > double.Epsilon;
            }
        }

        /// <summary>
        /// Dead wood class distribution [m3sk/ha].
        /// </summary>
        [Browsable(false)]
        public double[] DeadWoodDecayClassDistribution {
            get {
                // Returns a new array on every call, so callers may change it without affecting
                // this record. Index 0 to 4 hold decay classes 1 to 5, and a null class becomes 0.
                // Example: classes {null, 2.5, null, 1, null} give {0, 2.5, 0, 1, 0}. Use
                // DeadWoodDecayClassDistributionHasData to tell an all-zero array from missing
                // data.
                return new double[] {
                    DeadWoodDecayClass1 ?? 0,
                    DeadWoodDecayClass2 ?? 0,
                    DeadWoodDecayClass3 ?? 0,
                    DeadWoodDecayClass4 ?? 0,
                    DeadWoodDecayClass5 ?? 0
                };
            }
        }

        /// <summary>
        /// Dead wood volume decay class 1 (recently killed) [m3sk/ha].
        /// </summary>
        public double? DeadWoodDecayClass1 {
            get { return _deadWoodDecayClass1; }
        }

        /// <summary>
        /// Dead wood volume decay class 2 (incipient decay) [m3sk/ha].
        /// </summary>
        public double? DeadWoodDecayClass2 {
            get { return _deadWoodDecayClass2; }
        }

        /// <summary>
        /// Dead wood volume decay class 3 (intermediate decay) [m3sk/ha].
        /// </summary>
        public double? DeadWoodDecayClass3 {
            get { return _deadWoodDecayClass3; }
        }

        /// <summary>
        /// Dead wood volume decay class 4 (advanced decay) [m3sk/ha].
        /// </summary>
        public double? DeadWoodDecayClass4 {
            get { return _deadWoodDecayClass4; }
        }

        /// <summary>
        /// Dead wood volume decay class 5 (no visible sign of wood) [m3sk/ha].
        /// </summary>
        public double? DeadWoodDecayClass5 {
            get { return _deadWoodDecayClass5; }
        }

        /// <summary>
        /// Average terrain slope of the stand.
        /// </summary>
        public SlopeType? Slope {
            get { return _slope; }
        }

        /// <summary>
        /// Slope used for terrain transport to the road. The constructor gives it the stand Slope
        /// when its own column is null.
        /// </summary>
        public SlopeType? TerrainRoadSlope {
            get { return _terrainRoadSlope; }
        }
        /// <summary>
        /// Direction in which the slope is directed [Axis/direction code].
        /// </summary>
        public SlopeDirection? SlopeDirectionCode {
            get { return _slopeDirection; }
        }
        /// <summary>
        /// Surface coverage/inhomogenity of the site. E.g. parts of site is 
        /// covered by a rock, lake, water etc. The areas can be used for calculation of
        /// the extraction potential [Percentage covered code]. 
        /// </summary>
        public SurfaceType? Surface {
            get { return _surface; }
        }

        /// <summary>
        /// The layer of the vegetation in general or a specific species. This refers to the existance of only one, or several, 
        /// cohorts of trees in the stand. 
        /// </summary>
        public TreeLayerTypeCode? Layer {
            get { return _layer; }
        }

        /// <summary>
        /// Terrain transport distance the mean length in meter between
        /// measurements points in the stands and roads or landing places.
        /// </summary>
        [Unit("m")]
        public int? TerrainTransportDistance {
            get { return _terrainTransportDistance; }
        }

        /// <summary>
        /// Current scenario information:
        /// Last silvicultural treatment taken in forest work case e.g. last age/year for final felling .
        /// </summary>
        public int? LastFinalFellingYear {
            get { return _lastFinalFellingYear; }
        }

        /// <summary>
        /// Current scenario information:
        /// Last silvicultural treatment taken in forest work case e.g. last year for thinning.
        /// </summary>
        public int? LastThinningYear {
            get { return _lastThinningYear; }
        }

        /// <summary>
        /// Current scenario information:
        /// Last silvicultural treatment taken in forest work case e.g. last year for phosphorous gift (P).
        /// </summary>
        public int? LastFertilizationYear {
            get { return _lastFertilizationYear; }
        }

        /// <summary>
        /// Current scenario information:
        /// Last silvicultural treatment taken in forest work case e.g. last year for regeneration operations.
        /// </summary>
        public int? LastRegenerationYear {
            get { return _lastRegenerationYear; }
        }

        /// <summary>
        /// Určená definíciou používateľa.
        /// </summary>
        [StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias1)]
        [ConditionMatchable]
        public int? UserDefined1 {
            get { return _userDefined1; }
        }

        /// <summary>
        /// Určená definíciou používateľa.
        /// </summary>
        [StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias2)]
        [ConditionMatchable]
        public int? UserDefined2 {
            get { return _userDefined2; }
        }

        /// <summary>
        /// Určená definíciou používateľa.
        /// </summary>
        [StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias3)]
        [ConditionMatchable]
        public int? UserDefined3 {
            get { return _userDefined3; }
        }

        /// <summary>
        /// Určená definíciou používateľa.
        /// </summary>
        [StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias4)]
        [ConditionMatchable]
        public int? UserDefined4 {
            get { return _userDefined4; }
        }

        /// <summary>
        /// Určená definíciou používateľa.
        /// </summary>
        [StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias5)]
        [ConditionMatchable]
        public int? UserDefined5 {
            get { return _userDefined5; }
        }

        /// <summary>
        /// Určená definíciou používateľa.
        /// </summary>
        [StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias6)]
        public double? UserDefined6 {
            get { return _userDefined6; }
        }

        /// <summary>
        /// Určená definíciou používateľa.
        /// </summary>
        [StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias7)]
        public double? UserDefined7 {
            get { return _userDefined7; }
        }

        /// <summary>
        /// Určená definíciou používateľa.
        /// </summary>
        [StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias8)]
        public double? UserDefined8 {
            get { return _userDefined8; }
        }

        /// <summary>
        /// Určená definíciou používateľa.
        /// </summary>
        [StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias9)]
        public double? UserDefined9 {
            get { return _userDefined9; }
        }

        /// <summary>
        /// Určená definíciou používateľa.
        /// </summary>
        [StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias10)]
        public double? UserDefined10 {
            get { return _userDefined10; }
        }

        /// <summary>
        /// Hidden from browsing. It may be null when no layers were supplied.
        /// </summary>
        [Browsable(false)]
        public ICollection<DbTreeLayerCode> TreeLayers {
            get { return _layers; }
        }

        /// <summary>
        /// Gets if the stand object has tree layers.
        /// </summary>
        [Browsable(false)]
        public bool HasTreeLayers {
            // False both when no layer collection was passed in and when the collection is empty.
            get { return TreeLayers != null && TreeLayers.Any(); }
        }

        /// <summary>
        /// Kollar om en skog ligger nära kusten.
        /// </summary>
        public bool? CloseToCoast {
            get { return _closeToCoast; }
        }

        /// <summary>
        /// Removal of dead wood. Dead wood taken away by the
        /// harvester in thinning operations is not modelled.
        /// </summary>
        [Browsable(false)]
        public string TreatmentDescription {
            // Always null, because the constructor never sets the backing field.
            get { return _treatmentDescription; }
        }

        /// <summary>
        /// Note , e.g about damages in the forest stand or GIS Area_ha null etc.
        /// </summary>
        [Browsable(false)]
        public string Note {
            get { return _note; }
        }

        /// <summary>
        /// Owner classification e.g Bolag,SP,SA.
        /// </summary>
        [ConditionMatchable]
        public string AreaLevel2 {
            get { return _areaLevel2; }
        }

        /// <summary>
        /// Over Owner classification, NF.
        /// </summary>
        [ConditionMatchable]
        public string AreaLevel3 {
            get { return _areaLevel3; }
        }

        /// <summary>
        /// User Specified classification.
        /// </summary>
        [ConditionMatchable]
        public int? Register {
            get { return _register; }
        }

        /// <summary>
        /// Is stand ditched.
        /// </summary>
        public bool Ditch {
            get { return _ditch; }
        }

        /// <summary>
        /// Is stand peatland.
        /// </summary>
        public bool Peat {
            get { return _peat; }
        }
        /// <summary>
        /// Site Index Species.
        /// </summary>
        [DisplayName("Site Index Species")]
        public SpeciesGroupCode? SiteIndexSpecies {
            get { return _siteIndexSpecies; }
        }

        public StandObjectDiameterType? DiameterType {
            get { return _diameterType; }
        }

        /// <summary>
        /// Owner of the land.
        /// </summary>
        public OwnerType? OwnerType {
            get { return _ownerType; }
        }

        public ManagementClassType? ManagementClass {
            get { return _managementClass; }
        }
        /// <summary>
        /// BLUETARGET (BLUETARGETCLASSCODE)
        /// </summary> 
        public BlueTargetClassType? BlueTargetClass {
            get { return _blueTargetClass; }
        }
        /// <summary>
        /// MATURITYCLASS
        /// </summary>   
        public MaturityClassSKSType? MaturityClass {
            // One of the few settable members: a value assigned here replaces the one read from
            // the database.
            get { return _maturityClass; }
            set {
                _maturityClass = value;
            }
        }

        /// <summary>
        /// Distibution of AgeClasses. E.g Old part of the forest or young part of the forest.
        /// This is really a description of if the stand is 2 or 1 or 3 aged or more and if an age class is dominating the stand.
        /// </summary>
        public AgeType? EvenAgedCode {
            get { return _evenAgedCode; }
        }

        /// <summary>
        /// (PROPOSAL) Title PROPOSAL Silvicultural treatment that has been proposed and agreed
        /// upon regarding to the forest work case.
        /// </summary>
        [Browsable(false)]
        public TreatmentType? TreatmentProposal {
            get { return _treatmentProposal; }
        }

        [Browsable(false)]
        public TreatmentPriority? TreatmentPriority {
            get { return _treatmentPriority; }
        }

        /// <summary>
        /// County code. Different counties, län, is noticed as having different silvicultural and natural conditions.
        /// </summary>
        public CountyCode? CountyCode {
            // The backing field is not nullable, so this never returns null. When the column is
            // DBNull it returns the enum's zero value, which cannot be told apart from a stored
            // zero.
            get { return _countyCode; }
        }

        /// <summary>
        /// Different climates, sub-zones, (different terrain types into explaining difference in growth type)
        /// are noticed as having different silvicultural and natural conditions.
        /// </summary>
        public ClimateCode? ClimateCode {
            // Never null, because the backing field is not nullable. A DBNull column gives the
            // enum's zero value.
            get { return _climateCode; }
        }

        /// <summary>
        /// Soil bearing capacity is divided into 6 different groups (from poor to good) and gives the possibility
        /// of recording silvicultural conditions (distribution of growth classes).
        /// </summary>
        public SoilBearingCapacityType? SoilBearingCapacity {
            // Never null, because the backing field is not nullable. A DBNull column gives the
            // enum's zero value.
            get { return _soilBearingCapacity; }
        }

        /// <summary>
        /// Moisture code 
        /// </summary>
        public SoilMoistureType? SoilMoistCode {
            // Never null, because the backing field is not nullable. A DBNull column gives the
            // enum's zero value.
            get { return _soilMoistCode; }
        }

        /// <summary>
        /// Vegetation Type is divided into a number of different vegetative groups. Used to identify type and
        /// needs of forestry like regeneration.
        /// </summary>
        public VegetationType? VegetationTypeCode {
            // Never null, because the backing field is not nullable. A DBNull column gives the
            // enum's zero value.
            get { return _vegetationType; }
        }

        public TextureType? TextureCode {
            get { return _texture; }
        }

        public GroundLayerType? GroundLayerCode {
            get { return _groundLayerCode; }
        }

        public SoilWaterCode? SoilWaterCode {
            get { return _soilWaterCode; }
        }

        public SoilDepth? SoilDepthCode {
            get { return _soilDepthCode; }
        }

        /// <summary>
        /// Gets the regeneration method.
        /// </summary>
        public RegenerationMethodCode? RegenerationMethod {
            get { return _regenerationMethod; }
        }

        /// <summary>
        /// Gets the species that will be planted after regeneration harvest has been performed.
        /// </summary>
        public SpeciesGroupCode? RegenerationSpecies {
            get { return _regenerationSpecies; }
        }

        /// <summary>
        /// Gets the if the mother tree bearings are preserved after regeneration harvest. This could be done in combination
        /// with sown.
        /// </summary>
        public bool RegenerationBreeded {
            get { return _regenerationBreeded; }
        }

        /// <summary>
        /// Proportions per species.
        /// </summary>
        public SpeciesCollection Proportion {
            get { return _speciesDistribution; }
        }

        /// <summary>
        /// Mean diameters per species.
        /// </summary>
        [Unit("cm")]
        public SpeciesCollection MeanDiameter {
            get { return _meanDiameter; }
        }

        /// <summary>
        /// Mean heights per species.
        /// </summary>
        [Unit("m")]
        public SpeciesCollection MeanHeight {
            get { return _meanHeight; }
        }

        public int? RoadId1 {
            get { return _roadId1; }
        }

        public int? RoadId2 {
            get { return _roadId2; }
        }

        public SpeciesCode? Species_User {
            get { return _species_user; }
        }

        public double? MeanDiameter_Species_User {
            get { return _meanDiameter_species_user; }
        }

        public double? MeanHeight_Species_User {
            get { return _meanHeight_species_user; }
        }

        public double? Proportion_Species_User {
            get { return _proportion_species_user; }
        }

        /// <summary>
        /// Gets a parent pointer if this StandObject is a detaining StandObject (e.g. Overstorey or Retention)
        /// </summary>
        public Guid? SetAsideWithinParentStandObjectGuid {
            get { return _setAsideWithinParentStandObjectGuid; }
        }

        [DisplayName("Site Index Species Original")]
        public SpeciesGroupCode? SiteIndexSpeciesOriginal {
            get { return _siteIndexSpeciesOriginal; }
        }

        [Unit("m")]
        [DisplayName("SIS Original")]
        public double? SISOriginal {
            get { return _sisOriginal; }
        }

        /// <summary>
        /// Assigned only in the constructor, and only when the column is not DBNull.
        /// </summary>
        public SetAsideType? SetAsideType { get; private set; }

        /// <summary>
        /// Internal link to the overstorey record. It is null unless an overstorey row or object
        /// was supplied.
        /// </summary>
        [Browsable(false)]
        internal StandObjectData OverstoreyStandObjectData {
            get { return _overstoreyStandObjectData; }
        }

        /// <summary>
        /// Internal link to the retention record. It is null unless a retention row or object was
        /// supplied.
        /// </summary>
        [Browsable(false)]
        internal StandObjectData RetentionStandObjectData {
            get { return _retentionStandObjectData; }
        }

        [DisplayName("Created from NC Area during import")]
        public bool IsNcUnitCreatedDuringImport {
            // Settable after construction; it starts from the row's import flag.
            get { return _isNcUnitCreatedDuringImport; }
            set { _isNcUnitCreatedDuringImport = value; }
        }

        [DisplayName("NC Area split during import")]
        public bool NcAreaSplitDuringImport {
            // Settable after construction; it starts from the row's import flag.
            get { return _ncAreaSplitDuringImport; }
            set { _ncAreaSplitDuringImport = value; }
        }




        /// <summary>
        /// Builds a record with no overstorey, no retention and no tree layers, so HasTreeLayers is
        /// false.
        /// </summary>
        public StandObjectData(Teldevex.Heureka.DomainLayer.Forest.DB.dsForest.StandObjectRow row) : this(row, (StandObjectData)null, (StandObjectData)null, (ICollection<DbTreeLayerCode>)null) {
        }

        /// <summary>
        /// Runs the main constructor first with null layer data, then builds the overstorey and
        /// retention records from their own rows. Those nested records get no tree layers and no
        /// overstorey or retention of their own, so the linking is only one level deep. A null
        /// layer row leaves that link null.
        /// </summary>
        public StandObjectData(Teldevex.Heureka.DomainLayer.Forest.DB.dsForest.StandObjectRow row, Teldevex.Heureka.DomainLayer.Forest.DB.dsForest.StandObjectRow overstoreyLayerRow, Teldevex.Heureka.DomainLayer.Forest.DB.dsForest.StandObjectRow retentionLayerRow, ICollection<DbTreeLayerCode> standObjectLayers = null) : this(row, (StandObjectData)null, (StandObjectData)null, standObjectLayers) {
            if (overstoreyLayerRow != null)
                _overstoreyStandObjectData = new StandObjectData(overstoreyLayerRow, (StandObjectData)null, (StandObjectData)null);

            if (retentionLayerRow != null)
                _retentionStandObjectData = new StandObjectData(retentionLayerRow, (StandObjectData)null, (StandObjectData)null);
        }

        /// <summary>
        /// Fills every field from one stand register row. If row is null the constructor returns at
        /// once and leaves every field at its default. In that case StandId, AreaLevel2 and
        /// AreaLevel3 stay string.Empty, Guid is Guid.Empty and StandRegisterId is 0, not the -1
        /// used for a null database value. The overstorey, retention and layer arguments are also
        /// ignored when row is null. Nullable fields stay null when their column is DBNull, so
        /// callers must tell "not recorded" apart from zero.
        /// </summary>
        public StandObjectData(Teldevex.Heureka.DomainLayer.Forest.DB.dsForest.StandObjectRow row, StandObjectData overstoreyLayerData, StandObjectData retentionLayerData, ICollection<DbTreeLayerCode> standObjectLayers = null) {
            if (row == null)
                return;

            _guid = row.StandObjectGuid;
            // A null register id is stored as -1, so -1 means "not set". This differs from the 0
            // left by a null row.
            _standRegisterId = row.IsStandRegisterIdNull() ? -1 : row.StandRegisterId;
            // The layer collection is stored as the same reference the caller passed, so later
            // changes to it show up through TreeLayers.
            _layers = standObjectLayers;
            // In the three-argument path these are null here; the chained constructor fills them
            // in afterwards from the layer rows.
            _overstoreyStandObjectData = overstoreyLayerData;
            _retentionStandObjectData = retentionLayerData;
            _standId = row.StandId;

            // Each optional column is copied only when not DBNull. Reading a DBNull column
            // directly would throw on the typed row, so these checks must stay.
            if (!row.IsDateNull())
                _date = row.Date;

            if (!row.IsMeanAgeNull())
                _meanAge = row.MeanAge;

            if (!row.IsMeanDiameterTotalNull())
                _meanDiameterTotal = row.MeanDiameterTotal;

            if (!row.IsQuadraticMeanDiameterTotalNull())
                _quadraticMeanDiameterTotal = row.QuadraticMeanDiameterTotal;

            if (!row.IsMeanHeightTotalNull())
                _meanHeightTotal = row.MeanHeightTotal;

            // The decimal casts here and below convert the stored values to double, which may lose
            // precision.
            if (!row.IsSISNull())
                _SIS = (double)row.SIS;

            if (!row.IsCalculatedSISNull())
                _calculatedSIS = (double)row.CalculatedSIS;

            if (!row.IsSIHNull())
                _SIH = (double)row.SIH;

            if (!row.IsSiteIndexManagementNull())
                _siteIndexManagement = row.SiteIndexManagement;

            if (!row.IsProductiveAreaNull())
                _productiveArea = (double)row.ProductiveArea;

            if (!row.IsImpedimentAreaNull())
                _impedimentArea = (double)row.ImpedimentArea;

            if (!row.IsNatureConservationAreaNull())
                _natureConservationArea = (double)row.NatureConservationArea;

            if (!row.IsTotalAreaNull())
                _totalArea = (double)row.TotalArea;

            if (!row.IsAreaFactorNull())
                _areaFactor = (double)row.AreaFactor;

            if (!row.IsVolumeNull())
                _volume = row.Volume;

            if (!row.IsVolumeStandardTreeNull())
                _volumeStandardTree = row.VolumeStandardTree;

            if (!row.IsCurrentAnnualIncrementNull())
                _currentAnnualIncrement = row.CurrentAnnualIncrement;

            if (!row.IsStemsNull())
                _stems = row.Stems;

            if (!row.IsBasalAreaNull())
                _basalArea = (double)row.BasalArea;

            if (!row.IsDeadWoodTotalNull())
                _deadWoodTotal = row.DeadWoodTotal;

            if (!row.IsDeadWoodDecayClass1Null())
                _deadWoodDecayClass1 = row.DeadWoodDecayClass1;

            if (!row.IsDeadWoodDecayClass2Null())
                _deadWoodDecayClass2 = row.DeadWoodDecayClass2;

            if (!row.IsDeadWoodDecayClass3Null())
                _deadWoodDecayClass3 = row.DeadWoodDecayClass3;

            if (!row.IsDeadWoodDecayClass4Null())
                _deadWoodDecayClass4 = row.DeadWoodDecayClass4;

            if (!row.IsDeadWoodDecayClass5Null())
                _deadWoodDecayClass5 = row.DeadWoodDecayClass5;

            if (!row.IsLatitudeNull())
                _latitude = (double)row.Latitude;

            if (!row.IsAltitudeNull())
                _altitude = (double)row.Altitude;

            if (!row.IsCoordEastNull())
                _coordEast = row.CoordEast;

            if (!row.IsCoordNorthNull())
                _coordNorth = row.CoordNorth;

            if (!row.IsTerrainTransportDistanceNull())
                _terrainTransportDistance = row.TerrainTransportDistance;

            if (!row.IsLastFinalFellingYearNull())
                _lastFinalFellingYear = row.LastFinalFellingYear;

            if (!row.IsLastThinningYearNull())
                _lastThinningYear = row.LastThinningYear;

            if (!row.IsLastFertilizationYearNull())
                _lastFertilizationYear = row.LastFertilizationYear;

            if (!row.IsLastRegenerationYearNull())
                _lastRegenerationYear = row.LastRegenerationYear;
            if (!row.IsCloseToCoastNull())
                _closeToCoast = row.CloseToCoast;
            if (!row.IsNoteNull())
                _note = row.Note;
            if (!row.IsAreaLevel2Null())
                _areaLevel2 = row.AreaLevel2;
            if (!row.IsAreaLevel3Null())
                _areaLevel3 = row.AreaLevel3;
            if (!row.IsRegisterNull())
                _register = row.Register;
            // Read without a null check, unlike the nullable columns around it.
            _ditch = row.Ditch;

            if (!row.IsRoadId1Null())
                _roadId1 = row.RoadId1;

            if (!row.IsRoadId2Null())
                _roadId2 = row.RoadId2;

            // The user-species values are kept apart from the per-species collections and are not
            // merged into them.
            if (!row.IsProportion_Species_UserNull())
                _proportion_species_user = (double)row.Proportion_Species_User;

            if (!row.IsMeanDiameter_Species_UserNull())
                _meanDiameter_species_user = row.MeanDiameter_Species_User;

            if (!row.IsMeanHeight_Species_UserNull())
                _meanHeight_species_user = row.MeanHeight_Species_User;

            // UserDefined1 to UserDefined5 are integers and can be used in conditions
            // (ConditionMatchable). UserDefined6 to UserDefined10 are doubles and cannot.
            if (!row.IsUserDefined1Null())
                _userDefined1 = row.UserDefined1;

            if (!row.IsUserDefined2Null())
                _userDefined2 = row.UserDefined2;

            if (!row.IsUserDefined3Null())
                _userDefined3 = row.UserDefined3;

            if (!row.IsUserDefined4Null())
                _userDefined4 = row.UserDefined4;

            if (!row.IsUserDefined5Null())
                _userDefined5 = row.UserDefined5;

            if (!row.IsUserDefined6Null())
                _userDefined6 = (double)row.UserDefined6;

            if (!row.IsUserDefined7Null())
                _userDefined7 = (double)row.UserDefined7;

            if (!row.IsUserDefined8Null())
                _userDefined8 = (double)row.UserDefined8;

            if (!row.IsUserDefined9Null())
                _userDefined9 = (double)row.UserDefined9;

            if (!row.IsUserDefined10Null())
                _userDefined10 = (double)row.UserDefined10;

            // Codes are cast straight to their enums with no range check. A stored number outside
            // the enum gives an unnamed enum value, not an error.
            if (!row.IsLayerNull())
                _layer = (TreeLayerTypeCode)row.Layer;

            if (!row.IsSlopeNull()) {
                _slope = (SlopeType)row.Slope;
            }

            // TerrainRoadSlope falls back to the stand Slope when its own column is null. This
            // only works because _slope is read in the step above, so keep that order. If both
            // columns are null, both values stay null.
            if (!row.IsTerrainRoadSlopeNull()) {
                _terrainRoadSlope = (SlopeType)row.TerrainRoadSlope;
            } else if (_slope.HasValue) {
                _terrainRoadSlope = _slope;
            }

            if (!row.IsSlopeDirectionCodeNull())
                _slopeDirection = (SlopeDirection)row.SlopeDirectionCode;

            if (!row.IsSurfaceNull())
                _surface = (SurfaceType)row.Surface;

            if (!row.IsSiteIndexSpeciesNull())
                _siteIndexSpecies = (SpeciesGroupCode)row.SiteIndexSpecies;

            // The original site index and species are kept beside the current ones, so both can be
            // shown together.
            if (!row.IsSISOriginalNull())
                _sisOriginal = (double)row.SISOriginal;

            if (!row.IsSiteIndexSpeciesOriginalNull())
                _siteIndexSpeciesOriginal = (SpeciesGroupCode)row.SiteIndexSpeciesOriginal;

            if (!row.IsOwnerTypeNull())
                _ownerType = (OwnerType)row.OwnerType;

            if (!row.IsManagementClassNull())
                _managementClass = (ManagementClassType)row.ManagementClass;

            if (!row.IsBlueTargetClassNull())
                _blueTargetClass = (BlueTargetClassType)row.BlueTargetClass;

            if (!row.IsMaturityClassNull())
                _maturityClass = (MaturityClassSKSType)row.MaturityClass;

            if (!row.IsEvenAgedCodeNull())
                _evenAgedCode = (AgeType)row.EvenAgedCode;

            if (!row.IsCountyCodeNull())
                _countyCode = (CountyCode)row.CountyCode;

            if (!row.IsClimateCodeNull())
                _climateCode = (ClimateCode)row.ClimateCode;

            if (!row.IsSoilBearingCapacityNull())
                _soilBearingCapacity = (SoilBearingCapacityType)row.SoilBearingCapacity;

            if (!row.IsSoilMoistCodeNull())
                _soilMoistCode = (SoilMoistureType)row.SoilMoistCode;

            if (!row.IsSoilWaterCodeNull())
                _soilWaterCode = (SoilWaterCode)row.SoilWaterCode;

            // Peat and texture are resolved together, and the order of the next steps matters.
            // First, a set Peat flag forces the texture to Peat and the TextureCode column is
            // ignored. Then Peat is recomputed from the texture, so a row with Peat false but
            // TextureCode Peat ends up with Peat true. Example: Peat = true with TextureCode =
            // sand gives texture Peat and Peat true. Peat = false with TextureCode = Peat also
            // gives Peat true. Moving the recompute above the texture step would break this
            // two-way agreement.
            _peat = row.Peat;

            if (_peat)
                _texture = TextureType.Peat;
            else if (!row.IsTextureCodeNull())
                _texture = (TextureType)row.TextureCode;

            _peat = _texture == TextureType.Peat;

            if (!row.IsGroundLayerCodeNull())
                _groundLayerCode = (GroundLayerType)row.GroundLayerCode;

            if (!row.IsSoilDepthCodeNull())
                _soilDepthCode = (SoilDepth)row.SoilDepthCode;

            if (!row.IsVegetationTypeCodeNull())
                _vegetationType = (VegetationType)row.VegetationTypeCode;

            if (!row.IsRegenerationMethodNull())
                _regenerationMethod = (RegenerationMethodCode)row.RegenerationMethod;

            if (!row.IsRegenerationSpeciesNull())
                _regenerationSpecies = (SpeciesGroupCode)row.RegenerationSpecies;

            // Read without a null check, like Ditch and Peat.
            _regenerationBreeded = (bool)row.RegenerationBreeded;

            if (!row.IsSpecies_UserNull()) {
                _species_user = (SpeciesCode)row.Species_User;
            }

            if (!row.IsDiameterTypeNull()) {
                _diameterType = (StandObjectDiameterType)row.DiameterType;
            }

            // Species Distribution Pine 
            if (!row.IsProportion_PineNull())
                _speciesDistribution[SpeciesGroupCode.Pine] = (double)row.Proportion_Pine;

            // Species Distribution Spruce 
            if (!row.IsProportion_SpruceNull())
                _speciesDistribution[SpeciesGroupCode.Spruce] = (double)row.Proportion_Spruce;

            // Species Distribution Birch
            if (!row.IsProportion_BirchNull())
                _speciesDistribution[SpeciesGroupCode.Birch] = (double)row.Proportion_Birch;

            // Species Distribution Aspen
            if (!row.IsProportion_AspenNull())
                _speciesDistribution[SpeciesGroupCode.Aspen] = (double)row.Proportion_Aspen;

            // Species Distribution Oak 
            if (!row.IsProportion_OakNull())
                _speciesDistribution[SpeciesGroupCode.Oak] = (double)row.Proportion_Oak;

            // Species Distribution Beech
            if (!row.IsProportion_BeechNull())
                _speciesDistribution[SpeciesGroupCode.Beech] = (double)row.Proportion_Beech;

            // Species Distribution SouthernBroadleaf 
            if (!row.IsProportion_SouthernBroadleafNull())
                _speciesDistribution[SpeciesGroupCode.SouthernBroadleaf] = (double)row.Proportion_SouthernBroadleaf;

            // Species Distribution Contorta 
            if (!row.IsProportion_ContortaNull())
                _speciesDistribution[SpeciesGroupCode.Contorta] = (double)row.Proportion_Contorta;

            // Species Distribution OtherBroadleaf 
            if (!row.IsProportion_OtherBroadleafNull())
                _speciesDistribution[SpeciesGroupCode.OtherBroadleaf] = (double)row.Proportion_OtherBroadleaf;

            // Species Distribution Larch 
            if (!row.IsProportion_LarchNull())
                _speciesDistribution[SpeciesGroupCode.Larch] = (double)row.Proportion_Larch;

            // Mean Diameter Pine
            if (!row.IsMeanDiameter_PineNull())
                _meanDiameter[SpeciesGroupCode.Pine] = row.MeanDiameter_Pine;

            // Mean Diameter Spruce 
            if (!row.IsMeanDiameter_SpruceNull())
                _meanDiameter[SpeciesGroupCode.Spruce] = row.MeanDiameter_Spruce;

            // Mean Diameter Birch
            if (!row.IsMeanDiameter_BirchNull())
                _meanDiameter[SpeciesGroupCode.Birch] = row.MeanDiameter_Birch;

            // Mean Diameter Aspen
            if (!row.IsMeanDiameter_AspenNull())
                _meanDiameter[SpeciesGroupCode.Aspen] = row.MeanDiameter_Aspen;
            // Mean Diameter OAK 
            if (!row.IsMeanDiameter_OakNull())
                _meanDiameter[SpeciesGroupCode.Oak] = row.MeanDiameter_Oak;

            // Mean Diameter Beech
            if (!row.IsMeanDiameter_BeechNull())
                _meanDiameter[SpeciesGroupCode.Beech] = row.MeanDiameter_Beech;

            // Mean Diameter SouthernBroadleaf 
            if (!row.IsMeanDiameter_SouthernBroadleafNull())
                _meanDiameter[SpeciesGroupCode.SouthernBroadleaf] = row.MeanDiameter_SouthernBroadleaf;

            // Mean Diameter Contorta 
            if (!row.IsMeanDiameter_ContortaNull())
                _meanDiameter[SpeciesGroupCode.Contorta] = row.MeanDiameter_Contorta;

            // Mean Diameter OtherBroadleaf 
            if (!row.IsMeanDiameter_OtherBroadleafNull())
                _meanDiameter[SpeciesGroupCode.OtherBroadleaf] = row.MeanDiameter_OtherBroadleaf;

            // Mean Diameter Larch 
            if (!row.IsMeanDiameter_LarchNull())
                _meanDiameter[SpeciesGroupCode.Larch] = row.MeanDiameter_Larch;

            // Mean Height pine
            if (!row.IsMeanHeight_PineNull())
                _meanHeight[SpeciesGroupCode.Pine] = row.MeanHeight_Pine;

            // Mean Height Spruce 
            if (!row.IsMeanHeight_SpruceNull())
                _meanHeight[SpeciesGroupCode.Spruce] = row.MeanHeight_Spruce;

            // Mean Height Birch
            if (!row.IsMeanHeight_BirchNull())
                _meanHeight[SpeciesGroupCode.Birch] = row.MeanHeight_Birch;

            // Mean Height Aspen
            if (!row.IsMeanHeight_AspenNull())
                _meanHeight[SpeciesGroupCode.Aspen] = row.MeanHeight_Aspen;
            // Mean Height OAK 
            if (!row.IsMeanHeight_OakNull())
                _meanHeight[SpeciesGroupCode.Oak] = row.MeanHeight_Oak;

            // Mean Height Beech
            if (!row.IsMeanHeight_BeechNull())
                _meanHeight[SpeciesGroupCode.Beech] = row.MeanHeight_Beech;

            // Mean Height SouthernBroadleaf 
            if (!row.IsMeanHeight_SouthernBroadleafNull())
                _meanHeight[SpeciesGroupCode.SouthernBroadleaf] = row.MeanHeight_SouthernBroadleaf;

            // Mean Height Contorta 
            if (!row.IsMeanHeight_ContortaNull())
                _meanHeight[SpeciesGroupCode.Contorta] = row.MeanHeight_Contorta;

            // Mean Height OtherBroadleaf 
            if (!row.IsMeanHeight_OtherBroadleafNull())
                _meanHeight[SpeciesGroupCode.OtherBroadleaf] = row.MeanHeight_OtherBroadleaf;

            // Mean Height Larch 
            if (!row.IsMeanHeight_LarchNull())
                _meanHeight[SpeciesGroupCode.Larch] = row.MeanHeight_Larch;

            // Set only for stands that are set aside inside a parent stand object, as overstorey
            // or retention are.
            if (!row.IsSetAsideWithinParentStandObjectGuidNull())
                _setAsideWithinParentStandObjectGuid = row.SetAsideWithinParentStandObjectGuid;

            // Stays null when the column is DBNull.
            if (!row.IsSetAsideTypeNull())
                SetAsideType = (SetAsideType)row.SetAsideType;

            // Missing land use defaults to ProductiveUnSpecified rather than staying unset, so
            // LandUse always has a value after construction.
            _landUse = row.IsLandUseNull() ? LandUseForestand.ProductiveUnSpecified : (LandUseForestand)row.LandUse;
            // The import flags are read without a null check, unlike most other columns.
            _isNcUnitCreatedDuringImport = row.IsNcUnitCreatedDuringImport;
            _ncAreaSplitDuringImport = row.NcAreaSplitDuringImport;
        }

        /// <summary>
        /// Returns only the stand id, so two records with the same StandId look the same in lists.
        /// It is empty for a record built from a null row.
        /// </summary>
        public override string ToString() {
            return _standId;
        }
    }
}
