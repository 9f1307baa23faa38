/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Prediction-unit row: stand summary values such as basal area, diameters, age, stem count and
/// volume, the members shared with InitialState_SiteData, and six groups of eleven nullable
/// per-species doubles. Each row has its own PredictionUnitGuid and a TreatmentUnitGuid, so as far
/// as this class goes several rows can point to one treatment unit.
/// </summary>
public class InitialState_PredictionUnit
{
    /// <summary>
    /// Members shared with InitialState_SiteData, from Altitude to VegetationTypeCode plus the
    /// Saplings_ values, are interleaved alphabetically with the stand values; they match in name
    /// and type, so they copy across without conversion, but nothing keeps the two rows in step.
    /// </summary>
    public double Altitude { get; set; }
    public double BasalArea { get; set; }
    /// <summary>
    /// Bonitet is nullable while SiteIndex, SiteIndexPine and SiteIndexSpruce are not, so only
    /// Bonitet can record "no value".
    /// </summary>
    public double? Bonitet { get; set; }
    public int Climate { get; set; }
    public int County { get; set; }
    /// <summary>
    /// Damage, GroundLayer, Humidity, Region and Texture are nullable ints; the other int codes,
    /// such as Climate and County, read 0 when unset.
    /// </summary>
    public int? Damage { get; set; }
    /// <summary>
    /// Ditch and Peat are plain bools, so false stands both for "no" and for "never set".
    /// </summary>
    public bool Ditch { get; set; }
    public int? GroundLayer { get; set; }
    public int? Humidity { get; set; }
    public double Latitude { get; set; }
    public int MaturityClass { get; set; }
    public double MaxDiameter { get; set; }
    public double MaxDiameterExclOverstorey { get; set; }
    public double MeanAgeTotal { get; set; }
    public double MeanDiameterArithmetic { get; set; }
    /// <summary>
    /// Arithmetic, DG and DGV mean diameters and their overstorey variants are separate stored
    /// columns; none is computed from another here.
    /// </summary>
    public double MeanDiameterDG { get; set; }
    public double MeanDiameterDGOverstorey { get; set; }
    public double MeanDiameterDGV { get; set; }
    public double MeanDiameterDGVOverstorey { get; set; }
    /// <summary>
    /// Non-nullable stem count as a double, so it can hold non-whole values and reads 0 when unset.
    /// </summary>
    public double NoOfStems { get; set; }
    public int PartOfSweden { get; set; }
    public bool Peat { get; set; }
    /// <summary>
    /// Nullable text label kept next to the non-nullable PredictionUnitGuid key.
    /// </summary>
    public string? PredictionUnit { get; set; }
    public Guid PredictionUnitGuid { get; set; }
    public int RegenerationSpecies { get; set; }
    public int? Region { get; set; }
    public double SiteIndex { get; set; }
    public double SiteIndexPine { get; set; }
    public int SiteIndexSpecies { get; set; }
    public double SiteIndexSpruce { get; set; }
    public int SoilMoistCode { get; set; }
    public double TemperatureSum { get; set; }
    public int? Texture { get; set; }
    /// <summary>
    /// Stored separately from BasalArea; this class does not derive either from the other.
    /// </summary>
    public double TotalBasalAreaSqr { get; set; }
    /// <summary>
    /// Treatment-unit key, distinct from PredictionUnitGuid above.
    /// </summary>
    public Guid TreatmentUnitGuid { get; set; }
    public int VegetationTypeCode { get; set; }
    /// <summary>
    /// Non-nullable here, while InitialState_ForestData.Volume is double?, so moving a value across
    /// needs null resolved, e.g. null ?? 0 turns a missing volume into 0.
    /// </summary>
    public double Volume { get; set; }
    /// <summary>
    /// Saplings_ values are the per-species group shared with InitialState_SiteData.
    /// </summary>
    public double? Saplings_Aspen { get; set; }
    public double? Saplings_Beech { get; set; }
    public double? Saplings_Birch { get; set; }
    public double? Saplings_Contorta { get; set; }
    public double? Saplings_Larch { get; set; }
    public double? Saplings_Oak { get; set; }
    public double? Saplings_OtherBroadleaf { get; set; }
    public double? Saplings_Pine { get; set; }
    public double? Saplings_SouthernBroadleaf { get; set; }
    public double? Saplings_Spruce { get; set; }
    public double? Saplings_Unknown { get; set; }
    /// <summary>
    /// Per-species groups here carry a Species prefix, e.g. SpeciesBasalArea_Pine where
    /// InitialState_SpeciesData has BasalArea_Pine, so matching the two classes by name means
    /// adjusting the prefix.
    /// </summary>
    public double? SpeciesBasalArea_Aspen { get; set; }
    public double? SpeciesBasalArea_Beech { get; set; }
    public double? SpeciesBasalArea_Birch { get; set; }
    public double? SpeciesBasalArea_Contorta { get; set; }
    public double? SpeciesBasalArea_Larch { get; set; }
    public double? SpeciesBasalArea_Oak { get; set; }
    public double? SpeciesBasalArea_OtherBroadleaf { get; set; }
    public double? SpeciesBasalArea_Pine { get; set; }
    public double? SpeciesBasalArea_SouthernBroadleaf { get; set; }
    public double? SpeciesBasalArea_Spruce { get; set; }
    public double? SpeciesBasalArea_Unknown { get; set; }
    public double? SpeciesVolume_Aspen { get; set; }
    public double? SpeciesVolume_Beech { get; set; }
    public double? SpeciesVolume_Birch { get; set; }
    public double? SpeciesVolume_Contorta { get; set; }
    public double? SpeciesVolume_Larch { get; set; }
    public double? SpeciesVolume_Oak { get; set; }
    public double? SpeciesVolume_OtherBroadleaf { get; set; }
    public double? SpeciesVolume_Pine { get; set; }
    public double? SpeciesVolume_SouthernBroadleaf { get; set; }
    public double? SpeciesVolume_Spruce { get; set; }
    public double? SpeciesVolume_Unknown { get; set; }
    /// <summary>
    /// Species stem counts are nullable, unlike the NoOfStems total above.
    /// </summary>
    public double? SpeciesNoOfStems_Aspen { get; set; }
    public double? SpeciesNoOfStems_Beech { get; set; }
    public double? SpeciesNoOfStems_Birch { get; set; }
    public double? SpeciesNoOfStems_Contorta { get; set; }
    public double? SpeciesNoOfStems_Larch { get; set; }
    public double? SpeciesNoOfStems_Oak { get; set; }
    public double? SpeciesNoOfStems_OtherBroadleaf { get; set; }
    public double? SpeciesNoOfStems_Pine { get; set; }
    public double? SpeciesNoOfStems_SouthernBroadleaf { get; set; }
    public double? SpeciesNoOfStems_Spruce { get; set; }
    public double? SpeciesNoOfStems_Unknown { get; set; }
    /// <summary>
    /// Mean heights come in two groups, overstorey and excluding overstorey; there is no combined
    /// per-species mean height in this class.
    /// </summary>
    public double? SpeciesMeanHeightOverstorey_Aspen { get; set; }
    public double? SpeciesMeanHeightOverstorey_Beech { get; set; }
    public double? SpeciesMeanHeightOverstorey_Birch { get; set; }
    public double? SpeciesMeanHeightOverstorey_Contorta { get; set; }
    public double? SpeciesMeanHeightOverstorey_Larch { get; set; }
    public double? SpeciesMeanHeightOverstorey_Oak { get; set; }
    public double? SpeciesMeanHeightOverstorey_OtherBroadleaf { get; set; }
    public double? SpeciesMeanHeightOverstorey_Pine { get; set; }
    public double? SpeciesMeanHeightOverstorey_SouthernBroadleaf { get; set; }
    public double? SpeciesMeanHeightOverstorey_Spruce { get; set; }
    public double? SpeciesMeanHeightOverstorey_Unknown { get; set; }
    /// <summary>
    /// Excluding-overstorey heights pair with the group above; nothing here checks one against the
    /// other.
    /// </summary>
    public double? SpeciesMeanHeightExclOverstorey_Aspen { get; set; }
    public double? SpeciesMeanHeightExclOverstorey_Beech { get; set; }
    public double? SpeciesMeanHeightExclOverstorey_Birch { get; set; }
    public double? SpeciesMeanHeightExclOverstorey_Contorta { get; set; }
    public double? SpeciesMeanHeightExclOverstorey_Larch { get; set; }
    public double? SpeciesMeanHeightExclOverstorey_Oak { get; set; }
    public double? SpeciesMeanHeightExclOverstorey_OtherBroadleaf { get; set; }
    public double? SpeciesMeanHeightExclOverstorey_Pine { get; set; }
    public double? SpeciesMeanHeightExclOverstorey_SouthernBroadleaf { get; set; }
    public double? SpeciesMeanHeightExclOverstorey_Spruce { get; set; }
    public double? SpeciesMeanHeightExclOverstorey_Unknown { get; set; }
}
