/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Describes one stand object of a stand register: location, site, per-species proportions, mean
/// diameters and heights, dead wood, past treatments, set-aside and user-defined values.
/// StandRegisterId ties it to a register and CountyCode to a county, and it can point by Guid to
/// other stand objects as overstorey, retention or parent. Its shapes and layers are child lists.
/// Optional values are nullable, while the non-nullable ones read as 0 or false when never set.
/// </summary>
public class StandObjectEntity
{
    public Guid StandObjectGuid { get; set; }
    public float? Altitude { get; set; }
    public double? AreaFactor { get; set; }
    public double? BasalArea { get; set; }
    public int? BlueTargetClass { get; set; }
    public double? CalculatedSIS { get; set; }
    /// <summary>
    /// ClimateCode and CountyCode are plain int, so a stand object always carries a value, which is
    /// 0 when never set.
    /// </summary>
    public int ClimateCode { get; set; }
    public bool? CloseToCoast { get; set; }
    public double? CoordEast { get; set; }
    public double? CoordNorth { get; set; }
    public int CountyCode { get; set; }
    public double? CurrentAnnualIncrement { get; set; }
    /// <summary>
    /// DateOnly? holds a calendar day with no time, while CreateDate further down is a non-nullable
    /// DateTime.
    /// </summary>
    public DateOnly? Date { get; set; }
    public double? DeadWoodDecayClass1 { get; set; }
    public double? DeadWoodDecayClass2 { get; set; }
    public double? DeadWoodDecayClass3 { get; set; }
    public double? DeadWoodDecayClass4 { get; set; }
    public double? DeadWoodDecayClass5 { get; set; }
    /// <summary>
    /// DeadWoodTotal is stored on its own beside the five decay class values, and nothing here
    /// keeps it equal to their sum.
    /// </summary>
    public double? DeadWoodTotal { get; set; }
    public int? DiameterType { get; set; }
    /// <summary>
    /// Ditch and Peat are plain bool here but bool? in ReferenceUnitEntity, so copying from there
    /// needs a choice for null.
    /// </summary>
    public bool Ditch { get; set; }
    public int? EvenAgedCode { get; set; }
    public int? GroundLayerCode { get; set; }
    public double? ImpedimentArea { get; set; }
    public bool IsNcUnitCreatedDuringImport { get; set; }
    public int LandUse { get; set; }
    public int? LastFertilizationYear { get; set; }
    public int? LastFinalFellingYear { get; set; }
    public int? LastRegenerationYear { get; set; }
    public int? LastThinningYear { get; set; }
    public float? Latitude { get; set; }
    public int? Layer { get; set; }
    public int? ManagementClass { get; set; }
    public int? MaturityClass { get; set; }
    public float? MeanAge { get; set; }
    /// <summary>
    /// Per-species mean diameters and heights are double?, while MeanDiameterTotal and
    /// MeanHeightTotal are float?, so putting a double result into a total needs an explicit cast.
    /// </summary>
    public double? MeanDiameter_Aspen { get; set; }
    public double? MeanDiameter_Beech { get; set; }
    public double? MeanDiameter_Birch { get; set; }
    public double? MeanDiameter_Contorta { get; set; }
    public double? MeanDiameter_Larch { get; set; }
    public double? MeanDiameter_Oak { get; set; }
    public double? MeanDiameter_OtherBroadleaf { get; set; }
    public double? MeanDiameter_Pine { get; set; }
    public double? MeanDiameter_SouthernBroadleaf { get; set; }
    public double? MeanDiameter_Species_User { get; set; }
    public double? MeanDiameter_Spruce { get; set; }
    public float? MeanDiameterTotal { get; set; }
    public double? MeanHeight_Aspen { get; set; }
    public double? MeanHeight_Beech { get; set; }
    public double? MeanHeight_Birch { get; set; }
    public double? MeanHeight_Contorta { get; set; }
    public double? MeanHeight_Larch { get; set; }
    public double? MeanHeight_Oak { get; set; }
    public double? MeanHeight_OtherBroadleaf { get; set; }
    public double? MeanHeight_Pine { get; set; }
    public double? MeanHeight_SouthernBroadleaf { get; set; }
    public double? MeanHeight_Species_User { get; set; }
    public double? MeanHeight_Spruce { get; set; }
    public float? MeanHeightTotal { get; set; }
    public double? NatureConservationArea { get; set; }
    public bool NcAreaSplitDuringImport { get; set; }
    public string? Note { get; set; }
    /// <summary>
    /// The self-reference is virtual and nullable, and it stays null when the other stand object is
    /// not loaded.
    /// </summary>
    public virtual StandObjectEntity? OverstoreyStandObjectData { get; set; }
    public int? OwnerType { get; set; }
    public bool Peat { get; set; }
    public double? ProductiveArea { get; set; }
    /// <summary>
    /// Proportions for the named species are non-nullable float, 0 when unset, while
    /// Proportion_Species_User is double?. Nothing here checks that the proportions add up to any
    /// total.
    /// </summary>
    public float Proportion_Aspen { get; set; }
    public float Proportion_Beech { get; set; }
    public float Proportion_Birch { get; set; }
    public float Proportion_Contorta { get; set; }
    public float Proportion_Larch { get; set; }
    public float Proportion_Oak { get; set; }
    public float Proportion_OtherBroadleaf { get; set; }
    public float Proportion_Pine { get; set; }
    public float Proportion_SouthernBroadleaf { get; set; }
    public double? Proportion_Species_User { get; set; }
    public float Proportion_Spruce { get; set; }
    public double? QuadraticMeanDiameterTotal { get; set; }
    public bool RegenerationBreeded { get; set; }
    public int? RegenerationMethod { get; set; }
    public int? RegenerationSpecies { get; set; }
    public int? Register { get; set; }
    public virtual StandObjectEntity? RetentionStandObjectData { get; set; }
    public int? RoadId1 { get; set; }
    public int? RoadId2 { get; set; }
    public int? SetAsideType { get; set; }
    public Guid? SetAsideWithinParentStandObjectGuid { get; set; }
    /// <summary>
    /// Shapes and StandObjectLayers start as empty lists, so a new stand object can take children
    /// without a null check.
    /// </summary>
    public virtual List<GIS_Polygon> Shapes { get; set; } = [];
    public double? SIH { get; set; }
    public double? SIS { get; set; }
    public double? SISOriginal { get; set; }
    public double? SiteIndexManagement { get; set; }
    public int? SiteIndexSpecies { get; set; }
    public int? SiteIndexSpeciesOriginal { get; set; }
    public int? Slope { get; set; }
    public int? SlopeDirectionCode { get; set; }
    public int SoilBearingCapacity { get; set; }
    public int? SoilDepthCode { get; set; }
    public int SoilMoistCode { get; set; }
    public int? SoilWaterCode { get; set; }
    public int? Species_User { get; set; }
    public string? StandId { get; set; }
    public string? AreaLevel2 { get; set; }
    public string? AreaLevel3 { get; set; }
    public int? SurveyorCode { get; set; }
    public int? SpacingPlots { get; set; }
    public int? RadPlants { get; set; }
    public int? RadTrees { get; set; }
    /// <summary>
    /// P1 to P3 are int? here but double in InventoryTreatmentUnitEntity and StratificationEntity,
    /// so values from there need an explicit cast.
    /// </summary>
    public int? P1 { get; set; }
    public int? P2 { get; set; }
    public int? P3 { get; set; }
    public float? Strata { get; set; }
    public virtual List<StandObjectLayerEntity> StandObjectLayers { get; set; } = [];
    /// <summary>
    /// StandRegisterId is a non-nullable int, while the StandRegister navigation stays null unless
    /// the register row is loaded.
    /// </summary>
    public int StandRegisterId { get; set; }
    public double? Stems { get; set; }
    public int? Surface { get; set; }
    public int? TerrainRoadSlope { get; set; }
    public int? TerrainTransportDistance { get; set; }
    public int? TextureCode { get; set; }
    public double? TotalArea { get; set; }
    /// <summary>
    /// UserDefined1 to 5 are int? and UserDefined6 to 10 are double?.
    /// StandRegisterColumnAliasEntity holds a string alias for each of the ten.
    /// </summary>
    public int? UserDefined1 { get; set; }
    public double? UserDefined10 { get; set; }
    public int? UserDefined2 { get; set; }
    public int? UserDefined3 { get; set; }
    public int? UserDefined4 { get; set; }
    public int? UserDefined5 { get; set; }
    public double? UserDefined6 { get; set; }
    public double? UserDefined7 { get; set; }
    public double? UserDefined8 { get; set; }
    public double? UserDefined9 { get; set; }
    public int VegetationTypeCode { get; set; }
    public double? Volume { get; set; }
    public double? VolumeStandardTree { get; set; }
    public Guid? OverstoreyStandObjectGuid { get; set; }
    public Guid? RetentionStandObjectGuid { get; set; }
    /// <summary>
    /// All three links are nullable Guids, so a stand object may have no overstorey, retention or
    /// parent object.
    /// </summary>
    public Guid? ParentStandObjectGuid { get; set; }
    /// <summary>
    /// CreateDate is not nullable, so it reads as DateTime's default if never set.
    /// </summary>
    public DateTime CreateDate { get; set; }
    public virtual StandRegisterEntity? StandRegister { get; set; }
    /// <summary>
    /// County stays null unless the county row is loaded, and CountyCode holds the stored value.
    /// </summary>
    public virtual CountyEntity? County { get; set; }
}
