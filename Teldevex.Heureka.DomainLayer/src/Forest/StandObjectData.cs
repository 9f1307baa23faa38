/*
 * Holds a read-only snapshot of one stand record, filled by one of two construction paths: a typed
 * data-set row, or a database entity object. The row constructors test each column for null before
 * reading it and cast enum codes directly. The entity constructor copies values that are already
 * nullable and converts enum codes through validating extensions with fixed fallbacks. Both paths
 * make the terrain road slope fall back to the general slope. Linked overstorey and retention
 * layers are built as further instances of this class. After construction only MaturityClass and
 * the two import flags can change, so callers can share an instance freely.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest
{
	/// <summary>
	/// Nearly every field is readonly and written once by a constructor. When a constructor gets a
	/// null source it returns at once, so the instance keeps field defaults: Guid.Empty, register
	/// id 0, empty StandId, AreaLevel2 and AreaLevel3, empty species collections, and nulls
	/// elsewhere.
	/// </summary>
	[Description("Stand Register Data")]
	[HelpPage("Stand_Register_Data", HelpPageType.Help)]
	public class StandObjectData
	{
		/// <summary>
		/// Copied from StandObjectGuid on both paths and exposed for identity rather than display.
		/// </summary>
		readonly Guid _guid;
		/// <summary>
		/// The row path stores -1 when the column is null, while the entity path copies the value
		/// as given. A null source leaves it at 0, so 0 and -1 mean different things.
		/// </summary>
		readonly int _standRegisterId;

		/// <summary>
		/// Browsable(false) keeps this identifier out of WinForms property grids, which reflect
		/// over the public properties.
		/// </summary>
		[Browsable(false)]
		public Guid Guid { get { return _guid; } }
		[Browsable(false)]
		public int StandRegisterId { get { return _standRegisterId; } }

		/// <summary>
		/// Starts as an empty string so ToString never returns null for an instance built from a
		/// null source.
		/// </summary>
		readonly string _standId = string.Empty;
		public string StandId { get { return _standId; } }

		/// <summary>
		/// The field is not nullable, so LandUse never returns null. A missing value becomes
		/// Undefined on the row path and E1 on the entity path, and a null source leaves the enum's
		/// zero value.
		/// </summary>
		readonly LandUseForestand _landUse;
		public LandUseForestand? LandUse { get { return _landUse; } }
		/// <summary>
		/// Only set when the row's Date column is non-null; the entity path converts through
		/// ToNullableDateTime.
		/// </summary>
		readonly DateTime? _date;
		public DateTime? Date { get { return _date; } }

		readonly double? _meanAge;
		public double? MeanAge { get { return _meanAge; } }

		/// <summary>
		/// Arithmetic mean diameter over all species, stored separately from
		/// QuadraticMeanDiameterTotal; neither is derived from the other or from the per-species
		/// MeanDiameter collection.
		/// </summary>
		readonly double? _meanDiameterTotal;
		/// <summary>
		/// Given in cm.
		/// </summary>
		[Unit("cm")]
		public double? MeanDiameterTotal { get { return _meanDiameterTotal; } }

		readonly double? _quadraticMeanDiameterTotal;
		/// <summary>
		/// Given in cm.
		/// </summary>
		[Unit("cm")]
		public double? QuadraticMeanDiameterTotal { get { return _quadraticMeanDiameterTotal; } }

		readonly double? _meanHeightTotal;
		/// <summary>
		/// Given in m.
		/// </summary>
		[Unit("m")]
		public double? MeanHeightTotal { get { return _meanHeightTotal; } }

		/// <summary>
		/// The legacy-name attribute records SiteIndex as another name under which this value may
		/// appear.
		/// </summary>
		readonly double? _SIS;
		/// <summary>
		/// Given in m.
		/// </summary>
		[Unit("m")]
		[DbObjectLegacyNames("SiteIndex")]
		public double? SIS { get { return _SIS; } }

		/// <summary>
		/// Held beside SIS and SISOriginal as a separate value; no constructor computes it, both
		/// simply copy the stored column.
		/// </summary>
		readonly double? _calculatedSIS;
		/// <summary>
		/// SIS is given in m.
		/// </summary>
		[Unit("m")]
		public double? CalculatedSIS { get { return _calculatedSIS; } }

		readonly double? _SIH;
		/// <summary>
		/// SIH is given in m.
		/// </summary>
		[Unit("m")]
		public double? SIH { get { return _SIH; } }

		readonly double? _siteIndexManagement;
		/// <summary>
		/// Given in m.
		/// </summary>
		[Unit("m")]
		[DisplayName("SI Management")]
		public double? SiteIndexManagement { get { return _siteIndexManagement; } }

		readonly double? _productiveArea;
		/// <summary>
		/// Given in ha.
		/// </summary>
		[Unit("ha")]
		public double? ProductiveArea { get { return _productiveArea; } }

		readonly double? _impedimentArea;
		/// <summary>
		/// Given in ha.
		/// </summary>
		[Unit("ha")]
		public double? ImpedimentArea { get { return _impedimentArea; } }

		readonly double? _natureConservationArea;
		/// <summary>
		/// Given in ha.
		/// </summary>
		[Unit("ha")]
		public double? NatureConservationArea { get { return _natureConservationArea; } }

		readonly double? _totalArea;
		/// <summary>
		/// Given in ha.
		/// </summary>
		[Unit("ha")]
		public double? TotalArea { get { return _totalArea; } }

		/// <summary>
		/// Both constructors still copy this value from the source even though the property is
		/// marked obsolete.
		/// </summary>
		readonly double? _areaFactor;
		/// <summary>
		/// Conversion factor needed when reproducing stand with another area size
		/// Multiply hectare-relative measurements of stand with this factor to get conversion to
		/// desired area size
		/// </summary>
		[Unit("ha")]
		[Browsable(false)]
		[Obsolete]
		public double? AreaFactor { get { return _areaFactor; } }

		/// <summary>
		/// Per-hectare value; multiply by an area such as ProductiveArea to get a stand total, e.g.
		/// 250 m3sk/ha on 4 ha gives 1000 m3sk.
		/// </summary>
		readonly double? _volume;
		/// <summary>
		/// Given in m3sk/ha.
		/// </summary>
		[Unit("m3sk/ha")]
		public double? Volume { get { return _volume; } }

		readonly double? _volumeStandardTree;
		/// <summary>
		/// Given in m3sk/ha.
		/// </summary>
		[Unit("m3sk/ha")]
		public double? VolumeStandardTree { get { return _volumeStandardTree; } }

		readonly double? _currentAnnualIncrement;
		/// <summary>
		/// Given in m3sk/ha,yr
		/// </summary>
		[Unit("m3sk/ha,yr")]
		public double? CurrentAnnualIncrement { get { return _currentAnnualIncrement; } }

		readonly double? _stems;
		/// <summary>
		/// Given in no of trees per hectare.
		/// </summary>
		[Unit("no of trees/ha")]
		public double? Stems { get { return _stems; } }

		readonly double? _basalArea;
		/// <summary>
		/// Given in m2/ha.
		/// </summary>
		[Unit("m2/ha")]
		public double? BasalArea { get { return _basalArea; } }

		readonly double? _latitude;
		/// <summary>
		/// Given in degrees.
		/// </summary>
		[Unit("degrees")]
		public double? Latitude { get { return _latitude; } }

		readonly double? _altitude;
		/// <summary>
		/// Given in m.
		/// </summary>
		[Unit("m")]
		public double? Altitude { get { return _altitude; } }

		/// <summary>
		/// No unit or reference system is attached here, unlike Latitude; the values are passed
		/// through unchanged from the source.
		/// </summary>
		readonly double? _coordEast;
		public double? CoordEast { get { return _coordEast; } }

		readonly double? _coordNorth;
		public double? CoordNorth { get { return _coordNorth; } }

		/// <summary>
		/// Stored independently of the five decay classes; nothing checks that the classes add up
		/// to this total.
		/// </summary>
		readonly double? _deadWoodTotal;
		public double? DeadWoodTotal { get { return _deadWoodTotal; } }

		/// <summary>
		/// True when at least one decay class is non-null and strictly greater than double.Epsilon,
		/// so null, zero and negative classes all count as no data. For example, classes (null, 0,
		/// 0, null, 2.5) give true because class 5 is 2.5, and (0, null, 0, 0, null) give false.
		/// </summary>
		[Browsable(false)]
		public bool DeadWoodDecayClassDistributionHasData
		{
			get
			{
				return (DeadWoodDecayClass1.HasValue && DeadWoodDecayClass1.Value > double.Epsilon) ||
							(DeadWoodDecayClass2.HasValue && DeadWoodDecayClass2.Value > double.Epsilon) ||
							(DeadWoodDecayClass3.HasValue && DeadWoodDecayClass3.Value > double.Epsilon) ||
							(DeadWoodDecayClass4.HasValue && DeadWoodDecayClass4.Value > double.Epsilon) ||
							(DeadWoodDecayClass5.HasValue && DeadWoodDecayClass5.Value > double.Epsilon);
			}
		}

		/// <summary>
		/// Builds a new five-element array on each call, with index 0 for class 1 through index 4
		/// for class 5, and replaces nulls by 0. For example, (1.2, null, 3, null, null) becomes
		/// [1.2, 0, 3, 0, 0]. Writing to the array does not change this object. Negative values
		/// pass through even though DeadWoodDecayClassDistributionHasData ignores them.
		/// </summary>
		[Browsable(false)]
		public double[] DeadWoodDecayClassDistribution
		{
			get
			{
				return new[]{
					DeadWoodDecayClass1.HasValue ? DeadWoodDecayClass1.Value : 0,
					DeadWoodDecayClass2.HasValue ? DeadWoodDecayClass2.Value : 0,
					DeadWoodDecayClass3.HasValue ? DeadWoodDecayClass3.Value : 0,
					DeadWoodDecayClass4.HasValue ? DeadWoodDecayClass4.Value : 0,
					DeadWoodDecayClass5.HasValue ? DeadWoodDecayClass5.Value : 0
				};
			}
		}

		/// <summary>
		/// Five decay-class amounts read straight from their columns; they feed the two combined
		/// properties above.
		/// </summary>
		readonly double? _deadWoodDecayClass1;
		public double? DeadWoodDecayClass1 { get { return _deadWoodDecayClass1; } }
		readonly double? _deadWoodDecayClass2;
		public double? DeadWoodDecayClass2 { get { return _deadWoodDecayClass2; } }
		readonly double? _deadWoodDecayClass3;
		public double? DeadWoodDecayClass3 { get { return _deadWoodDecayClass3; } }
		readonly double? _deadWoodDecayClass4;
		public double? DeadWoodDecayClass4 { get { return _deadWoodDecayClass4; } }
		readonly double? _deadWoodDecayClass5;
		public double? DeadWoodDecayClass5 { get { return _deadWoodDecayClass5; } }

		readonly SlopeType? _slope;
		public SlopeType? Slope { get { return _slope; } }

		/// <summary>
		/// Both constructors fill this from Slope when the source has no terrain road slope, so it
		/// is null only when Slope is null too.
		/// </summary>
		readonly SlopeType? _terrainRoadSlope;
		public SlopeType? TerrainRoadSlope { get { return _terrainRoadSlope; } }

		/// <summary>
		/// Exposed under the name SlopeDirectionCode, matching the source column rather than the
		/// field.
		/// </summary>
		readonly SlopeDirection? _slopeDirection;
		public SlopeDirection? SlopeDirectionCode { get { return _slopeDirection; } }

		readonly SurfaceType? _surface;
		public SurfaceType? Surface { get { return _surface; } }

		readonly TreeLayerTypeCode? _layer;
		public TreeLayerTypeCode? Layer { get { return _layer; } }

		/// <summary>
		/// Whole metres, stored as int because the source column is integral.
		/// </summary>
		readonly int? _terrainTransportDistance;
		/// <summary>
		/// Given in m.
		/// </summary>
		[Unit("m")]
		public int? TerrainTransportDistance { get { return _terrainTransportDistance; } }

		/// <summary>
		/// Calendar years of the latest treatments; each stays null when the source has no value.
		/// </summary>
		readonly int? _lastFinalFellingYear;
		public int? LastFinalFellingYear { get { return _lastFinalFellingYear; } }

		readonly int? _lastThinningYear;
		public int? LastThinningYear { get { return _lastThinningYear; } }

		readonly int? _lastFertilizationYear;
		public int? LastFertilizationYear { get { return _lastFertilizationYear; } }

		readonly int? _lastRegenerationYear;
		public int? LastRegenerationYear { get { return _lastRegenerationYear; } }

		/// <summary>
		/// UserDefined1 to 5 are integers and carry ConditionMatchable, so they can be matched in
		/// conditions. UserDefined6 to 10 are doubles without that attribute. Each carries a
		/// column-alias code that links it to a register column alias.
		/// </summary>
		readonly int? _userDefined1;
		[StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias1)]
		[ConditionMatchable]
		public int? UserDefined1 { get { return _userDefined1; } }

		readonly int? _userDefined2;
		[StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias2)]
		[ConditionMatchable]
		public int? UserDefined2 { get { return _userDefined2; } }

		readonly int? _userDefined3;
		[StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias3)]
		[ConditionMatchable]
		public int? UserDefined3 { get { return _userDefined3; } }

		readonly int? _userDefined4;
		[StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias4)]
		[ConditionMatchable]
		public int? UserDefined4 { get { return _userDefined4; } }

		readonly int? _userDefined5;
		[StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias5)]
		[ConditionMatchable]
		public int? UserDefined5 { get { return _userDefined5; } }

		/// <summary>
		/// Double-valued user fields have no ConditionMatchable attribute, unlike the integer ones
		/// above.
		/// </summary>
		readonly double? _userDefined6;
		[StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias6)]
		public double? UserDefined6 { get { return _userDefined6; } }

		readonly double? _userDefined7;
		[StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias7)]
		public double? UserDefined7 { get { return _userDefined7; } }

		readonly double? _userDefined8;
		[StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias8)]
		public double? UserDefined8 { get { return _userDefined8; } }

		readonly double? _userDefined9;
		[StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias9)]
		public double? UserDefined9 { get { return _userDefined9; } }

		readonly double? _userDefined10;
		[StandRegisterColumnAlias(StandRegisterColumnAliasCode.Alias10)]
		public double? UserDefined10 { get { return _userDefined10; } }

		/// <summary>
		/// Not readonly. Only the entity constructor assigns it, storing the entity's
		/// StandObjectLayers reference itself, so changes to that collection show through here.
		/// Other paths leave it null.
		/// </summary>
		ICollection<StandObjectLayerEntity> _layers;
		[Browsable(false)]
		public ICollection<StandObjectLayerEntity> TreeLayers { get { return _layers; } }

		/// <summary>
		/// False both when no layer collection was assigned and when it is empty, so callers can
		/// test this instead of checking TreeLayers for null.
		/// </summary>
		[Browsable(false)]
		public bool HasTreeLayers
		{
			get
			{
				var layers = TreeLayers;
				return layers != null && layers.Any();
			}
		}

		readonly bool? _closeToCoast;
		public bool? CloseToCoast { get { return _closeToCoast; } }

		readonly string _treatmentDescription;
		[Browsable(false)]
		public string TreatmentDescription { get { return _treatmentDescription; } }

		/// <summary>
		/// The row path leaves this null when the column is null, while the entity path replaces
		/// null with an empty string, so callers must handle both.
		/// </summary>
		readonly string _note;
		[Browsable(false)]
		public string Note { get { return _note; } }

		/// <summary>
		/// Starts as an empty string and is overwritten only when the row has a non-null value, so
		/// an unset area level reads as empty rather than null.
		/// </summary>
		readonly string _areaLevel2 = string.Empty;
		[ConditionMatchable]
		public string AreaLevel2 { get { return _areaLevel2; } }

		readonly string _areaLevel3 = string.Empty;
		[ConditionMatchable]
		public string AreaLevel3 { get { return _areaLevel3; } }

		readonly int? _register;
		[ConditionMatchable]
		public int? Register { get { return _register; } }

		readonly bool _ditch;
		public bool Ditch { get { return _ditch; } }

		/// <summary>
		/// On the row path this is recomputed from the final texture, so Peat and TextureCode
		/// agree. The entity path copies both independently.
		/// </summary>
		readonly bool _peat;
		public bool Peat { get { return _peat; } }

		/// <summary>
		/// The species group the SIS value refers to; SiteIndexSpeciesOriginal holds the original
		/// one alongside it.
		/// </summary>
		readonly SpeciesGroupCode? _siteIndexSpecies;

		[DisplayName("Site Index Species")]
		public SpeciesGroupCode? SiteIndexSpecies { get { return _siteIndexSpecies; } }

		readonly StandObjectDiameterType? _diameterType;
		public StandObjectDiameterType? DiameterType { get { return _diameterType; } }

		readonly OwnerType? _ownerType;
		public OwnerType? OwnerType { get { return _ownerType; } }

		readonly ManagementClassType? _managementClass;
		public ManagementClassType? ManagementClass { get { return _managementClass; } }

		readonly BlueTargetClassType? _blueTargetClass;
		public BlueTargetClassType? BlueTargetClass { get { return _blueTargetClass; } }

		/// <summary>
		/// The only domain value with a public setter, so callers can reclassify maturity after
		/// construction; it is not readonly for that reason.
		/// </summary>
		MaturityClassSKSType? _maturityClass;

		public MaturityClassSKSType? MaturityClass { get { return _maturityClass; } set { _maturityClass = value; } }

		readonly AgeType? _evenAgedCode;
		public AgeType? EvenAgedCode { get { return _evenAgedCode; } }

		/// <summary>
		/// Exposed read-only and hidden from property grids.
		/// </summary>
		readonly TreatmentType? _treatmentProposal;
		[Browsable(false)]
		public TreatmentType? TreatmentProposal { get { return _treatmentProposal; } }

		readonly TreatmentPriority? _treatmentPriority;
		[Browsable(false)]
		public TreatmentPriority? TreatmentPriority { get { return _treatmentPriority; } }

		/// <summary>
		/// This and the next three fields are non-nullable behind nullable properties, so the
		/// properties never return null. On the row path a null column leaves the enum's zero
		/// value. On the entity path the value falls back to a named default (Undefined, Other,
		/// Undetermined or Unknown).
		/// </summary>
		readonly CountyCode _countyCode;
		public CountyCode? CountyCode { get { return _countyCode; } }

		readonly ClimateCode _climateCode;
		public ClimateCode? ClimateCode { get { return _climateCode; } }

		readonly SoilBearingCapacityType _soilBearingCapacity;
		public SoilBearingCapacityType? SoilBearingCapacity { get { return _soilBearingCapacity; } }

		readonly SoilMoistureType _soilMoistCode;
		public SoilMoistureType? SoilMoistCode { get { return _soilMoistCode; } }

		/// <summary>
		/// Same pattern as CountyCode: never null; the entity path falls back to
		/// VegetationType.Unknown.
		/// </summary>
		readonly VegetationType _vegetationType;
		public VegetationType? VegetationTypeCode { get { return _vegetationType; } }

		/// <summary>
		/// The row path forces this to TextureType.Peat whenever the Peat flag is set, overriding
		/// any stored texture code.
		/// </summary>
		readonly TextureType? _texture;
		public TextureType? TextureCode { get { return _texture; } }

		readonly GroundLayerType? _groundLayerCode;
		public GroundLayerType? GroundLayerCode { get { return _groundLayerCode; } }

		readonly SoilWaterCode? _soilWaterCode;
		public SoilWaterCode? SoilWaterCode { get { return _soilWaterCode; } }

		readonly SoilDepth? _soilDepthCode;
		public SoilDepth? SoilDepthCode { get { return _soilDepthCode; } }

		readonly RegenerationMethodCode? _regenerationMethod;
		public RegenerationMethodCode? RegenerationMethod { get { return _regenerationMethod; } }

		readonly SpeciesGroupCode? _regenerationSpecies;
		public SpeciesGroupCode? RegenerationSpecies { get { return _regenerationSpecies; } }

		/// <summary>
		/// Read without a null test on the row path, like Ditch and Peat, so the flag is always
		/// true or false.
		/// </summary>
		readonly bool _regenerationBreeded;
		public bool RegenerationBreeded { get { return _regenerationBreeded; } }

		/// <summary>
		/// Keyed by SpeciesGroupCode and filled for ten groups (Pine, Spruce, Birch, Aspen, Oak,
		/// Beech, SouthernBroadleaf, Contorta, OtherBroadleaf, Larch). A group whose source value
		/// is null is never written, so it keeps whatever the new collection holds.
		/// </summary>
		readonly SpeciesCollection _speciesDistribution = new SpeciesCollection();
		/// <summary>
		/// Exposed as Proportion although the field is named for species distribution; the same
		/// collection object is returned on every call.
		/// </summary>
		public SpeciesCollection Proportion { get { return _speciesDistribution; } }

		readonly SpeciesCollection _meanDiameter = new SpeciesCollection();
		/// <summary>
		/// Given in cm.
		/// </summary>
		[Unit("cm")]
		public SpeciesCollection MeanDiameter { get { return _meanDiameter; } }

		/// <summary>
		/// Per-species heights, filled with the same ten-group, skip-on-null rule as MeanDiameter
		/// and Proportion.
		/// </summary>
		readonly SpeciesCollection _meanHeight = new SpeciesCollection();

		/// <summary>
		/// Given in m.
		/// </summary>
		[Unit("m")]
		public SpeciesCollection MeanHeight { get { return _meanHeight; } }
		readonly int? _roadId1;
		public int? RoadId1 { get { return _roadId1; } }
		readonly int? _roadId2;
		public int? RoadId2 { get { return _roadId2; } }

		/// <summary>
		/// One extra user-chosen species at species rather than group level, with its own
		/// proportion, diameter and height kept outside the three group collections.
		/// </summary>
		readonly SpeciesCode? _species_user;
		public SpeciesCode? Species_User { get { return _species_user; } }
		readonly double? _meanDiameter_species_user;
		public double? MeanDiameter_Species_User { get { return _meanDiameter_species_user; } }
		readonly double? _meanHeight_species_user;
		public double? MeanHeight_Species_User { get { return _meanHeight_species_user; } }
		readonly double? _proportion_species_user;
		public double? Proportion_Species_User { get { return _proportion_species_user; } }

		/// <summary>
		/// Guid of a parent stand object this one lies within as a set-aside; null when the source
		/// has none.
		/// </summary>
		readonly Guid? _setAsideWithinParentStandObjectGuid;
		public Guid? SetAsideWithinParentStandObjectGuid { get { return _setAsideWithinParentStandObjectGuid; } }

		/// <summary>
		/// Linked layer snapshots, not readonly, because the row constructor that takes layer rows
		/// assigns them after the chained constructor has run.
		/// </summary>
		StandObjectData _overstoreyStandObjectData;
		StandObjectData _retentionStandObjectData;
		/// <summary>
		/// Original site index species and SIS, kept beside the current SiteIndexSpecies and SIS.
		/// </summary>
		readonly SpeciesGroupCode? _siteIndexSpeciesOriginal;
		[DisplayName("Site Index Species Original")]
		public SpeciesGroupCode? SiteIndexSpeciesOriginal { get { return _siteIndexSpeciesOriginal; } }

		readonly double? _sisOriginal;

		/// <summary>
		/// Given in m.
		/// </summary>
		[Unit("m")]
		[DisplayName("SIS Original")]
		public double? SISOriginal { get { return _sisOriginal; } }

		/// <summary>
		/// Private setter: assigned only in the constructors, so outside code sees it as read-only.
		/// </summary>
		public SetAsideType? SetAsideType { get; private set; }

		/// <summary>
		/// Internal so only this assembly can walk from a stand to its linked layers; hidden from
		/// property grids.
		/// </summary>
		[Browsable(false)]
		internal StandObjectData OverstoreyStandObjectData { get { return _overstoreyStandObjectData; } }

		[Browsable(false)]
		internal StandObjectData RetentionStandObjectData { get { return _retentionStandObjectData; } }

		/// <summary>
		/// Builds a stand with no linked layers and no layer collection.
		/// </summary>
		public StandObjectData(dsForest.StandObjectRow row)
			: this(row, (StandObjectData)null, (StandObjectData)null, null)
		{
		}

		/// <summary>
		/// Chains to the main row constructor with null layer objects; the casts to StandObjectData
		/// pick that overload over this one. The body then builds each layer from its own row with
		/// no further nesting, so layers are at most one level deep here. The body runs even when
		/// row is null.
		/// </summary>
		public StandObjectData(dsForest.StandObjectRow row, dsForest.StandObjectRow overstoreyLayerRow, dsForest.StandObjectRow retentionLayerRow, ICollection<dsForest.StandObjectLayerRow> standObjectLayers = null)
			:this(row, (StandObjectData)null, (StandObjectData)null, standObjectLayers)
		{
			if (overstoreyLayerRow != null)
			{
				_overstoreyStandObjectData = new StandObjectData(overstoreyLayerRow, (StandObjectData)null, (StandObjectData)null, null);
			}
			if (retentionLayerRow != null)
			{
				_retentionStandObjectData = new StandObjectData(retentionLayerRow, (StandObjectData)null, (StandObjectData)null, null);
			}
		}

		/// <summary>
		/// Typed data-set properties throw when read while the column holds DBNull, so every
		/// nullable column is tested with its Is...Null method first. A skipped column leaves the
		/// field at null, zero, or its initializer.
		/// </summary>
		public StandObjectData(dsForest.StandObjectRow row, StandObjectData overstoreyLayerData, StandObjectData retentionLayerData, ICollection<dsForest.StandObjectLayerRow> standObjectLayers = null)
		{
			// With no row, every field keeps its default and the layer arguments are not stored
			// either.
			if (row == null)
			{
				return;
			}

			_guid = row.StandObjectGuid;
			// -1 marks a stand that has no register id in the row.
			_standRegisterId = row.IsStandRegisterIdNull() ? -1 : row.StandRegisterId;
			_overstoreyStandObjectData = overstoreyLayerData;
			// Stored as given; an instance received here may have its own nested layers, unlike
			// those built from rows in the constructor above.
			_retentionStandObjectData = retentionLayerData;

			_standId = row.StandId;
			if (!row.IsDateNull())
			{
				_date = row.Date;
			}

			if (!row.IsMeanAgeNull())
			{
				_meanAge = row.MeanAge;
			}
			if (!row.IsMeanDiameterTotalNull())
			{
				_meanDiameterTotal = row.MeanDiameterTotal;
			}
			if (!row.IsQuadraticMeanDiameterTotalNull())
			{
				_quadraticMeanDiameterTotal = row.QuadraticMeanDiameterTotal;
			}
			if (!row.IsMeanHeightTotalNull())
			{
				_meanHeightTotal = row.MeanHeightTotal;
			}
			if (!row.IsSISNull())
			{
				_SIS = row.SIS;
			}
			if (!row.IsCalculatedSISNull())
			{
				_calculatedSIS = row.CalculatedSIS;
			}
			if (!row.IsSIHNull())
			{
				_SIH = row.SIH;
			}
			if (!row.IsSiteIndexManagementNull())
			{
				_siteIndexManagement = row.SiteIndexManagement;
			}
			if (!row.IsProductiveAreaNull())
			{
				_productiveArea = row.ProductiveArea;
			}
			if (!row.IsImpedimentAreaNull())
			{
				_impedimentArea = row.ImpedimentArea;
			}
			if (!row.IsNatureConservationAreaNull())
			{
				_natureConservationArea = row.NatureConservationArea;
			}
			if (!row.IsTotalAreaNull())
			{
				_totalArea = row.TotalArea;
			}
			if (!row.IsAreaFactorNull())
			{
				_areaFactor = row.AreaFactor;
			}
			if (!row.IsVolumeNull())
			{
				_volume = row.Volume;
			}
			if (!row.IsVolumeStandardTreeNull())
			{
				_volumeStandardTree = row.VolumeStandardTree;
			}
			if (!row.IsCurrentAnnualIncrementNull())
			{
				_currentAnnualIncrement = row.CurrentAnnualIncrement;
			}
			if (!row.IsStemsNull())
			{
				_stems = row.Stems;
			}
			if (!row.IsBasalAreaNull())
			{
				_basalArea = row.BasalArea;
			}
			if (!row.IsDeadWoodTotalNull())
			{
				_deadWoodTotal = row.DeadWoodTotal;
			}
			if (!row.IsDeadWoodDecayClass1Null())
			{
				_deadWoodDecayClass1 = row.DeadWoodDecayClass1;
			}
			if (!row.IsDeadWoodDecayClass2Null())
			{
				_deadWoodDecayClass2 = row.DeadWoodDecayClass2;
			}
			if (!row.IsDeadWoodDecayClass3Null())
			{
				_deadWoodDecayClass3 = row.DeadWoodDecayClass3;
			}
			if (!row.IsDeadWoodDecayClass4Null())
			{
				_deadWoodDecayClass4 = row.DeadWoodDecayClass4;
			}
			if (!row.IsDeadWoodDecayClass5Null())
			{
				_deadWoodDecayClass5 = row.DeadWoodDecayClass5;
			}
			if (!row.IsLatitudeNull())
			{
				_latitude = row.Latitude;
			}
			if (!row.IsAltitudeNull())
			{
				_altitude = row.Altitude;
			}
			if (!row.IsCoordEastNull())
			{
				_coordEast = row.CoordEast;
			}
			if (!row.IsCoordNorthNull())
			{
				_coordNorth = row.CoordNorth;
			}
			if (!row.IsTerrainTransportDistanceNull())
			{
				_terrainTransportDistance = row.TerrainTransportDistance;
			}
			if (!row.IsLastFinalFellingYearNull())
			{
				_lastFinalFellingYear = row.LastFinalFellingYear;
			}
			if (!row.IsLastThinningYearNull())
			{
				_lastThinningYear = row.LastThinningYear;
			}
			if (!row.IsLastFertilizationYearNull())
			{
				_lastFertilizationYear = row.LastFertilizationYear;
			}
			if (!row.IsLastRegenerationYearNull())
			{
				_lastRegenerationYear = row.LastRegenerationYear;
			}
			if (!row.IsCloseToCoastNull())
			{
				_closeToCoast = row.CloseToCoast;
			}
			if (!row.IsNoteNull())
			{
				_note = row.Note;
			}
			if (!row.IsAreaLevel2Null())
			{
				_areaLevel2 = row.AreaLevel2;
			}
			if (!row.IsAreaLevel3Null())
			{
				_areaLevel3 = row.AreaLevel3;
			}

			if (!row.IsRegisterNull())
			{
				_register = row.Register;
			}
			_ditch = row.Ditch;
			if (!row.IsRoadId1Null())
			{
				_roadId1 = row.RoadId1;
			}
			if (!row.IsRoadId2Null())
			{
				_roadId2 = row.RoadId2;
			}
			if (!row.IsProportion_Species_UserNull())
			{
				_proportion_species_user = row.Proportion_Species_User;
			}
			if (!row.IsMeanDiameter_Species_UserNull())
			{
				_meanDiameter_species_user = row.MeanDiameter_Species_User;
			}
			if (!row.IsMeanHeight_Species_UserNull())
			{
				_meanHeight_species_user = row.MeanHeight_Species_User;
			}

			if (!row.IsUserDefined1Null())
			{
				_userDefined1 = row.UserDefined1;
			}
			if (!row.IsUserDefined2Null())
			{
				_userDefined2 = row.UserDefined2;
			}
			if (!row.IsUserDefined3Null())
			{
				_userDefined3 = row.UserDefined3;
			}
			if (!row.IsUserDefined4Null())
			{
				_userDefined4 = row.UserDefined4;
			}
			if (!row.IsUserDefined5Null())
			{
				_userDefined5 = row.UserDefined5;
			}
			if (!row.IsUserDefined6Null())
			{
				_userDefined6 = row.UserDefined6;
			}
			if (!row.IsUserDefined7Null())
			{
				_userDefined7 = row.UserDefined7;
			}
			if (!row.IsUserDefined8Null())
			{
				_userDefined8 = row.UserDefined8;
			}
			if (!row.IsUserDefined9Null())
			{
				_userDefined9 = row.UserDefined9;
			}
			if (!row.IsUserDefined10Null())
			{
				_userDefined10 = row.UserDefined10;
			}
			// Enum codes on this path are cast directly from the stored integer, so a code outside
			// the enum is kept as an unnamed value. The entity path converts through validating
			// extensions.
			if (!row.IsLayerNull())
			{
				_layer = (TreeLayerTypeCode)row.Layer;
			}
			if (!row.IsSlopeNull())
			{
				_slope = (SlopeType)row.Slope;
			}
			// When the row has no terrain road slope, the general slope is reused. For example,
			// Slope 3 with a null TerrainRoadSlope gives 3 for both. If Slope is also null, both
			// stay null.
			if (!row.IsTerrainRoadSlopeNull())
			{
				_terrainRoadSlope = (SlopeType)row.TerrainRoadSlope;
			}
			else if (_slope.HasValue)
			{
				_terrainRoadSlope = _slope;
			}
			if (!row.IsSlopeDirectionCodeNull())
			{
				_slopeDirection = (SlopeDirection)row.SlopeDirectionCode;
			}
			if (!row.IsSurfaceNull())
			{
				_surface = (SurfaceType)row.Surface;
			}
			if (!row.IsSiteIndexSpeciesNull())
			{
				_siteIndexSpecies = (SpeciesGroupCode)row.SiteIndexSpecies;
			}

			// The original site index values are read independently of the current SIS and
			// SiteIndexSpecies above.
			if(!row.IsSISOriginalNull())
			{
				_sisOriginal = row.SISOriginal;
			}
			if (!row.IsSiteIndexSpeciesOriginalNull())
			{
				_siteIndexSpeciesOriginal = (SpeciesGroupCode)row.SiteIndexSpeciesOriginal;
			}

			if (!row.IsOwnerTypeNull())
			{
				_ownerType = (OwnerType)row.OwnerType;
			}
			if (!row.IsManagementClassNull())
			{
				_managementClass = (ManagementClassType)row.ManagementClass;
			}
			if (!row.IsBlueTargetClassNull())
			{
				_blueTargetClass = (BlueTargetClassType)row.BlueTargetClass;
			}
			if (!row.IsMaturityClassNull())
			{
				_maturityClass = (MaturityClassSKSType)row.MaturityClass;
			}
			if (!row.IsEvenAgedCodeNull())
			{
				_evenAgedCode = (AgeType)row.EvenAgedCode;
			}
			// When CountyCode is null the field keeps the enum's zero value, not
			// CountyCode.Undefined as on the entity path; the same holds for the codes that
			// follow.
			if (!row.IsCountyCodeNull())
			{
				_countyCode = (CountyCode)row.CountyCode;
			}
			if (!row.IsClimateCodeNull())
			{
				_climateCode = (ClimateCode)row.ClimateCode;
			}
			if (!row.IsSoilBearingCapacityNull())
			{
				_soilBearingCapacity = (SoilBearingCapacityType)row.SoilBearingCapacity;
			}
			if (!row.IsSoilMoistCodeNull())
			{
				_soilMoistCode = (SoilMoistureType)row.SoilMoistCode;
			}
			if (!row.IsSoilWaterCodeNull())
			{
				_soilWaterCode = (SoilWaterCode)row.SoilWaterCode;
			}
			// The Peat flag wins over the stored texture code. For example, Peat true with any
			// texture code gives TextureType.Peat. Peat false with a null code leaves texture
			// null.
			_peat = row.Peat;
			if (_peat)
			{
				_texture = TextureType.Peat;
			}
			else if (!row.IsTextureCodeNull())
			{
				_texture = (TextureType)row.TextureCode;
			}
			// Recomputed after texture is settled, so Peat is also true when the flag was false
			// but the stored texture code is Peat.
			_peat = _texture == TextureType.Peat;

			if (!row.IsGroundLayerCodeNull())
			{
				_groundLayerCode = (GroundLayerType)row.GroundLayerCode;
			}

			if (!row.IsSoilDepthCodeNull())
			{
				_soilDepthCode = (SoilDepth)row.SoilDepthCode;
			}
			if (!row.IsVegetationTypeCodeNull())
			{
				_vegetationType = (VegetationType)row.VegetationTypeCode;
			}
			if (!row.IsRegenerationMethodNull())
			{
				_regenerationMethod = (RegenerationMethodCode)row.RegenerationMethod;
			}
			if (!row.IsRegenerationSpeciesNull())
			{
				_regenerationSpecies = (SpeciesGroupCode)row.RegenerationSpecies;
			}
			_regenerationBreeded = row.RegenerationBreeded;

			if (!row.IsSpecies_UserNull())
			{
				_species_user = (SpeciesCode)row.Species_User;
			}

			if (!row.IsDiameterTypeNull())
			{
				_diameterType = (StandObjectDiameterType)row.DiameterType;
			}

			// Each of the ten species-group proportions is written only when its column is
			// non-null, so missing species are absent rather than zero.
			if (!row.IsProportion_PineNull())
			{
				_speciesDistribution[SpeciesGroupCode.Pine] = row.Proportion_Pine;
			}

			if (!row.IsProportion_SpruceNull())
			{
				_speciesDistribution[SpeciesGroupCode.Spruce] = row.Proportion_Spruce;
			}

			if (!row.IsProportion_BirchNull())
			{
				_speciesDistribution[SpeciesGroupCode.Birch] = row.Proportion_Birch;
			}

			if (!row.IsProportion_AspenNull())
			{
				_speciesDistribution[SpeciesGroupCode.Aspen] = row.Proportion_Aspen;
			}

			if (!row.IsProportion_OakNull())
			{
				_speciesDistribution[SpeciesGroupCode.Oak] = row.Proportion_Oak;
			}

			if (!row.IsProportion_BeechNull())
			{
				_speciesDistribution[SpeciesGroupCode.Beech] = row.Proportion_Beech;
			}

			if (!row.IsProportion_SouthernBroadleafNull())
			{
				_speciesDistribution[SpeciesGroupCode.SouthernBroadleaf] = row.Proportion_SouthernBroadleaf;
			}

			if (!row.IsProportion_ContortaNull())
			{
				_speciesDistribution[SpeciesGroupCode.Contorta] = row.Proportion_Contorta;
			}

			if (!row.IsProportion_OtherBroadleafNull())
			{
				_speciesDistribution[SpeciesGroupCode.OtherBroadleaf] = row.Proportion_OtherBroadleaf;
			}

			if (!row.IsProportion_LarchNull())
			{
				_speciesDistribution[SpeciesGroupCode.Larch] = row.Proportion_Larch;
			}

			// Same ten groups and skip-on-null rule for the per-species mean diameter.
			if (!row.IsMeanDiameter_PineNull())
			{
				_meanDiameter[SpeciesGroupCode.Pine] = row.MeanDiameter_Pine;
			}

			if (!row.IsMeanDiameter_SpruceNull())
			{
				_meanDiameter[SpeciesGroupCode.Spruce] = row.MeanDiameter_Spruce;
			}

			if (!row.IsMeanDiameter_BirchNull())
			{
				_meanDiameter[SpeciesGroupCode.Birch] = row.MeanDiameter_Birch;
			}

			if (!row.IsMeanDiameter_AspenNull())
			{
				_meanDiameter[SpeciesGroupCode.Aspen] = row.MeanDiameter_Aspen;
			}

			if (!row.IsMeanDiameter_OakNull())
			{
				_meanDiameter[SpeciesGroupCode.Oak] = row.MeanDiameter_Oak;
			}

			if (!row.IsMeanDiameter_BeechNull())
			{
				_meanDiameter[SpeciesGroupCode.Beech] = row.MeanDiameter_Beech;
			}

			if (!row.IsMeanDiameter_SouthernBroadleafNull())
			{
				_meanDiameter[SpeciesGroupCode.SouthernBroadleaf] = row.MeanDiameter_SouthernBroadleaf;
			}

			if (!row.IsMeanDiameter_ContortaNull())
			{
				_meanDiameter[SpeciesGroupCode.Contorta] = row.MeanDiameter_Contorta;
			}

			if (!row.IsMeanDiameter_OtherBroadleafNull())
			{
				_meanDiameter[SpeciesGroupCode.OtherBroadleaf] = row.MeanDiameter_OtherBroadleaf;
			}

			if (!row.IsMeanDiameter_LarchNull())
			{
				_meanDiameter[SpeciesGroupCode.Larch] = row.MeanDiameter_Larch;
			}

			// Same ten groups and skip-on-null rule for the per-species mean height.
			if (!row.IsMeanHeight_PineNull())
			{
				_meanHeight[SpeciesGroupCode.Pine] = row.MeanHeight_Pine;
			}

			if (!row.IsMeanHeight_SpruceNull())
			{
				_meanHeight[SpeciesGroupCode.Spruce] = row.MeanHeight_Spruce;
			}

			if (!row.IsMeanHeight_BirchNull())
			{
				_meanHeight[SpeciesGroupCode.Birch] = row.MeanHeight_Birch;
			}

			if (!row.IsMeanHeight_AspenNull())
			{
				_meanHeight[SpeciesGroupCode.Aspen] = row.MeanHeight_Aspen;
			}

			if (!row.IsMeanHeight_OakNull())
			{
				_meanHeight[SpeciesGroupCode.Oak] = row.MeanHeight_Oak;
			}

			if (!row.IsMeanHeight_BeechNull())
			{
				_meanHeight[SpeciesGroupCode.Beech] = row.MeanHeight_Beech;
			}

			if (!row.IsMeanHeight_SouthernBroadleafNull())
			{
				_meanHeight[SpeciesGroupCode.SouthernBroadleaf] = row.MeanHeight_SouthernBroadleaf;
			}

			if (!row.IsMeanHeight_ContortaNull())
			{
				_meanHeight[SpeciesGroupCode.Contorta] = row.MeanHeight_Contorta;
			}

			if (!row.IsMeanHeight_OtherBroadleafNull())
			{
				_meanHeight[SpeciesGroupCode.OtherBroadleaf] = row.MeanHeight_OtherBroadleaf;
			}

			if (!row.IsMeanHeight_LarchNull())
			{
				_meanHeight[SpeciesGroupCode.Larch] = row.MeanHeight_Larch;
			}

			if (!row.IsSetAsideWithinParentStandObjectGuidNull())
			{
				_setAsideWithinParentStandObjectGuid = row.SetAsideWithinParentStandObjectGuid;
			}

			if (!row.IsSetAsideTypeNull())
			{
				SetAsideType = (SetAsideType)row.SetAsideType;
			}
			// A missing land use becomes E1, as on the entity path.
			_landUse = row.IsLandUseNull() ? LandUseForestand.E1 : (LandUseForestand)row.LandUse;
			// The two import flags are read directly from the row with no null test.
			_isNcUnitCreatedDuringImport = row.IsNcUnitCreatedDuringImport;
			_ncAreaSplitDuringImport = row.NcAreaSplitDuringImport;
		}

		/// <summary>
		/// Entity values are already nullable, so most copy straight across without null tests.
		/// Enum codes pass through ToValidEnumOrNull or ToValidEnumOrDefault instead of raw casts.
		/// A null entity returns at once with all defaults.
		/// </summary>
		public StandObjectData(StandObjectEntity entity)
		{
			if (entity == null)
			{
				return;
			}

			_guid = entity.StandObjectGuid;
			_standRegisterId = entity.StandRegisterId;
			// Stores the entity's layer collection reference itself rather than a copy.
			_layers = entity.StandObjectLayers;
			// Each linked entity is converted with this same constructor, so its own linked layers
			// come along and nesting goes as deep as the entity graph.
			if (entity.OverstoreyStandObjectData != null)
			{
				_overstoreyStandObjectData = new StandObjectData(entity.OverstoreyStandObjectData);
			}
			if (entity.RetentionStandObjectData != null)
			{
				_retentionStandObjectData = new StandObjectData(entity.RetentionStandObjectData);
			}

			_standId = entity.StandId;
			// ToNullableDateTime turns the entity's date value into the nullable DateTime this
			// class stores.
			_date = entity.Date.ToNullableDateTime();
			_meanAge = entity.MeanAge;

			_meanDiameterTotal = entity.MeanDiameterTotal;

			_quadraticMeanDiameterTotal = entity.QuadraticMeanDiameterTotal;

			_meanHeightTotal = entity.MeanHeightTotal;

			_SIS = entity.SIS;

			_calculatedSIS = entity.CalculatedSIS;

			_SIH = entity.SIH;

			_siteIndexManagement = entity.SiteIndexManagement;

			_productiveArea = entity.ProductiveArea;

			_impedimentArea = entity.ImpedimentArea;

			_natureConservationArea = entity.NatureConservationArea;

			_totalArea = entity.TotalArea;

			_areaFactor = entity.AreaFactor;

			_volume = entity.Volume;

			_volumeStandardTree = entity.VolumeStandardTree;

			_currentAnnualIncrement = entity.CurrentAnnualIncrement;

			_stems = entity.Stems;

			_basalArea = entity.BasalArea;

			_latitude = entity.Latitude;

			_altitude = entity.Altitude;

			_coordEast = entity.CoordEast;

			_coordNorth = entity.CoordNorth;

			_deadWoodTotal = entity.DeadWoodTotal;

			_deadWoodDecayClass1 = entity.DeadWoodDecayClass1;

			_deadWoodDecayClass2 = entity.DeadWoodDecayClass2;

			_deadWoodDecayClass3 = entity.DeadWoodDecayClass3;

			_deadWoodDecayClass4 = entity.DeadWoodDecayClass4;

			_deadWoodDecayClass5 = entity.DeadWoodDecayClass5;

			_terrainTransportDistance = entity.TerrainTransportDistance;

			_lastFinalFellingYear = entity.LastFinalFellingYear;

			_lastThinningYear = entity.LastThinningYear;

			_lastFertilizationYear = entity.LastFertilizationYear;

			_lastRegenerationYear = entity.LastRegenerationYear;

			_register = entity.Register;

			_userDefined1 = entity.UserDefined1;

			_userDefined2 = entity.UserDefined2;

			_userDefined3 = entity.UserDefined3;

			_userDefined4 = entity.UserDefined4;

			_userDefined5 = entity.UserDefined5;

			_userDefined6 = entity.UserDefined6;

			_userDefined7 = entity.UserDefined7;

			_userDefined8 = entity.UserDefined8;

			_userDefined9 = entity.UserDefined9;

			_userDefined10 = entity.UserDefined10;

			_closeToCoast = entity.CloseToCoast;

			// Null notes become empty strings here, unlike the row path, which keeps null.
			_note = entity.Note ?? String.Empty;

			_ditch = entity.Ditch;

			// Copied as stored; unlike the row path, Peat is not forced to agree with TextureCode.
			_peat = entity.Peat;

			_roadId1 = entity.RoadId1;

			_roadId2 = entity.RoadId2;

			_layer = entity.Layer.ToValidEnumOrNull<TreeLayerTypeCode>();

			// The fallback below needs _slope set first, so this line must stay ahead of the
			// terrain road slope.
			_slope = entity.Slope.ToValidEnumOrNull<SlopeType>();
			var terrainRoadSlope = entity.TerrainRoadSlope.ToValidEnumOrNull<SlopeType>();
			// Same fallback as the row path: a missing or unconvertible terrain road slope takes
			// the general slope.
			_terrainRoadSlope = terrainRoadSlope ?? _slope;

			_slopeDirection = entity.SlopeDirectionCode.ToValidEnumOrNull<SlopeDirection>();

			_surface = entity.Surface.ToValidEnumOrNull<SurfaceType>();

			_siteIndexSpecies = entity.SiteIndexSpecies.ToValidEnumOrNull<SpeciesGroupCode>();

			_ownerType = entity.OwnerType.ToValidEnumOrNull<OwnerType>();

			_managementClass = entity.ManagementClass.ToValidEnumOrNull<ManagementClassType>();

			_blueTargetClass = entity.BlueTargetClass.ToValidEnumOrNull<BlueTargetClassType>();

			_maturityClass = entity.MaturityClass.ToValidEnumOrNull<MaturityClassSKSType>();

			_evenAgedCode = entity.EvenAgedCode.ToValidEnumOrNull<AgeType>();

			// These codes get named fallbacks: CountyCode.Undefined, ClimateCode.Other and
			// SoilMoistureType.Unknown. SoilBearingCapacityType has no such member, so a missing
			// class stays at the enum's default, as on the row path.
			_countyCode = entity.CountyCode.ToValidEnumOrDefault<CountyCode>(CommonForestModels.CountyCode.Undefined);

			_climateCode = entity.ClimateCode.ToValidEnumOrDefault<ClimateCode>(CommonForestModels.ClimateCode.Other);

			_soilBearingCapacity = entity.SoilBearingCapacity.ToValidEnumOrDefault<SoilBearingCapacityType>(default);

			_soilMoistCode = entity.SoilMoistCode.ToValidEnumOrDefault<SoilMoistureType>(CommonForestModels.SoilMoistureType.Unknown);

			// Texture is converted on its own and is not overridden by the Peat flag here.
			_texture = entity.TextureCode.ToValidEnumOrNull<TextureType>();

			_groundLayerCode = entity.GroundLayerCode.ToValidEnumOrNull<GroundLayerType>();

			_soilWaterCode = entity.SoilWaterCode.ToValidEnumOrNull<SoilWaterCode>();

			_soilDepthCode = entity.SoilDepthCode.ToValidEnumOrNull<SoilDepth>();

			_vegetationType = entity.VegetationTypeCode.ToValidEnumOrDefault<VegetationType>(CommonForestModels.VegetationType.Unknown);

			_regenerationMethod = entity.RegenerationMethod.ToValidEnumOrNull<RegenerationMethodCode>();

			_regenerationSpecies = entity.RegenerationSpecies.ToValidEnumOrNull<SpeciesGroupCode>();

			_regenerationBreeded = entity.RegenerationBreeded;

			_diameterType = entity.DiameterType.ToValidEnumOrNull<StandObjectDiameterType>();

			_species_user = entity.Species_User.ToValidEnumOrNull<SpeciesCode>();

			_proportion_species_user = entity.Proportion_Species_User;
			_meanDiameter_species_user = entity.MeanDiameter_Species_User;
			_meanHeight_species_user = entity.MeanHeight_Species_User;

			_setAsideWithinParentStandObjectGuid = entity.SetAsideWithinParentStandObjectGuid;

			_siteIndexSpeciesOriginal = entity.SiteIndexSpeciesOriginal.ToValidEnumOrNull<SpeciesGroupCode>();
			_sisOriginal = entity.SISOriginal;

			SetAsideType = entity.SetAsideType.ToValidEnumOrNull<SetAsideType>();

			// A missing or unconvertible land use becomes E1 on this path, not Undefined as in the
			// row constructor.
			_landUse = entity.LandUse.ToValidEnumOrDefault<LandUseForestand>(LandUseForestand.E1);

			_isNcUnitCreatedDuringImport = entity.IsNcUnitCreatedDuringImport;
			_ncAreaSplitDuringImport = entity.NcAreaSplitDuringImport;

			// Per-species values are written only when non-null; the cast unwraps the nullable
			// entity value into the collection's double.
			if (entity.Proportion_Pine != null)
			{
				_speciesDistribution[SpeciesGroupCode.Pine] = (double)entity.Proportion_Pine;
			}

			if (entity.Proportion_Spruce != null)
			{
				_speciesDistribution[SpeciesGroupCode.Spruce] = (double)entity.Proportion_Spruce;
			}

			if (entity.Proportion_Birch != null)
			{
				_speciesDistribution[SpeciesGroupCode.Birch] = (double)entity.Proportion_Birch;
			}

			if (entity.Proportion_Aspen != null)
			{
				_speciesDistribution[SpeciesGroupCode.Aspen] = (double)entity.Proportion_Aspen;
			}

			if (entity.Proportion_Oak != null)
			{
				_speciesDistribution[SpeciesGroupCode.Oak] = (double)entity.Proportion_Oak;
			}

			if (entity.Proportion_Beech != null)
			{
				_speciesDistribution[SpeciesGroupCode.Beech] = (double)entity.Proportion_Beech;
			}

			if (entity.Proportion_SouthernBroadleaf != null)
			{
				_speciesDistribution[SpeciesGroupCode.SouthernBroadleaf] = (double)entity.Proportion_SouthernBroadleaf;
			}

			if (entity.Proportion_Contorta != null)
			{
				_speciesDistribution[SpeciesGroupCode.Contorta] = (double)entity.Proportion_Contorta;
			}

			if (entity.Proportion_OtherBroadleaf != null)
			{
				_speciesDistribution[SpeciesGroupCode.OtherBroadleaf] = (double)entity.Proportion_OtherBroadleaf;
			}

			if (entity.Proportion_Larch != null)
			{
				_speciesDistribution[SpeciesGroupCode.Larch] = (double)entity.Proportion_Larch;
			}

			// Mean diameters follow the same ten groups and skip-on-null rule as the proportions
			// above.
			if (entity.MeanDiameter_Pine != null)
			{
				_meanDiameter[SpeciesGroupCode.Pine] = (double)entity.MeanDiameter_Pine;
			}

			if (entity.MeanDiameter_Spruce != null)
			{
				_meanDiameter[SpeciesGroupCode.Spruce] = (double)entity.MeanDiameter_Spruce;
			}

			if (entity.MeanDiameter_Birch != null)
			{
				_meanDiameter[SpeciesGroupCode.Birch] = (double)entity.MeanDiameter_Birch;
			}

			if (entity.MeanDiameter_Aspen != null)
			{
				_meanDiameter[SpeciesGroupCode.Aspen] = (double)entity.MeanDiameter_Aspen;
			}

			if (entity.MeanDiameter_Oak != null)
			{
				_meanDiameter[SpeciesGroupCode.Oak] = (double)entity.MeanDiameter_Oak;
			}

			if (entity.MeanDiameter_Beech != null)
			{
				_meanDiameter[SpeciesGroupCode.Beech] = (double)entity.MeanDiameter_Beech;
			}

			if (entity.MeanDiameter_SouthernBroadleaf != null)
			{
				_meanDiameter[SpeciesGroupCode.SouthernBroadleaf] = (double)entity.MeanDiameter_SouthernBroadleaf;
			}

			if (entity.MeanDiameter_Contorta != null)
			{
				_meanDiameter[SpeciesGroupCode.Contorta] = (double)entity.MeanDiameter_Contorta;
			}

			if (entity.MeanDiameter_OtherBroadleaf != null)
			{
				_meanDiameter[SpeciesGroupCode.OtherBroadleaf] = (double)entity.MeanDiameter_OtherBroadleaf;
			}

			if (entity.MeanDiameter_Larch != null)
			{
				_meanDiameter[SpeciesGroupCode.Larch] = (double)entity.MeanDiameter_Larch;
			}

			// Mean heights follow the same ten groups and skip-on-null rule.
			if (entity.MeanHeight_Pine != null)
			{
				_meanHeight[SpeciesGroupCode.Pine] = (double)entity.MeanHeight_Pine;
			}

			if (entity.MeanHeight_Spruce != null)
			{
				_meanHeight[SpeciesGroupCode.Spruce] = (double)entity.MeanHeight_Spruce;
			}

			if (entity.MeanHeight_Birch != null)
			{
				_meanHeight[SpeciesGroupCode.Birch] = (double)entity.MeanHeight_Birch;
			}

			if (entity.MeanHeight_Aspen != null)
			{
				_meanHeight[SpeciesGroupCode.Aspen] = (double)entity.MeanHeight_Aspen;
			}

			if (entity.MeanHeight_Oak != null)
			{
				_meanHeight[SpeciesGroupCode.Oak] = (double)entity.MeanHeight_Oak;
			}

			if (entity.MeanHeight_Beech != null)
			{
				_meanHeight[SpeciesGroupCode.Beech] = (double)entity.MeanHeight_Beech;
			}

			if (entity.MeanHeight_SouthernBroadleaf != null)
			{
				_meanHeight[SpeciesGroupCode.SouthernBroadleaf] = (double)entity.MeanHeight_SouthernBroadleaf;
			}

			if (entity.MeanHeight_Contorta != null)
			{
				_meanHeight[SpeciesGroupCode.Contorta] = (double)entity.MeanHeight_Contorta;
			}

			if (entity.MeanHeight_OtherBroadleaf != null)
			{
				_meanHeight[SpeciesGroupCode.OtherBroadleaf] = (double)entity.MeanHeight_OtherBroadleaf;
			}

			if (entity.MeanHeight_Larch != null)
			{
				_meanHeight[SpeciesGroupCode.Larch] = (double)entity.MeanHeight_Larch;
			}
		}
		
		/// <summary>
		/// Returns StandId, which is an empty string for an instance built from a null source.
		/// </summary>
		public override string ToString()
		{
			return _standId;
		}

		/// <summary>
		/// Indicates that the stand object was created as an NC unit during the kalkylskogsbruk (import) process because the total area was smaller than the minimum area
		/// </summary>
		[DisplayName("Created from NC Area during import")]
		public bool IsNcUnitCreatedDuringImport { get { return _isNcUnitCreatedDuringImport; } set { _isNcUnitCreatedDuringImport = value; } }

		/// <summary>
		/// Backing field for a flag that stays writable after construction; both constructors copy
		/// it from the source.
		/// </summary>
		bool _isNcUnitCreatedDuringImport;

		/// <summary>
		/// Indicates that the stand object (NC Area) was split into multiple parts during the kalkylskogsbruk (import) process because the total area was larger than the maximum area
		/// </summary>
		[DisplayName("NC Area split during import")]
		public bool NcAreaSplitDuringImport { get { return _ncAreaSplitDuringImport; } set { _ncAreaSplitDuringImport = value; } }

		/// <summary>
		/// Backing field for the second writable import flag, copied from the source by both
		/// constructors.
		/// </summary>
		bool _ncAreaSplitDuringImport;
	}
}
