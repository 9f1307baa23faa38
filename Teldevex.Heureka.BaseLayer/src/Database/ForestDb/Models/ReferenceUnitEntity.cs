/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Keeps the site and stand description of one reference unit, keyed by ReferenceUnitGuid, with its
/// treatment histories and trees as child lists and an optional IpakRegionEntity row. Nearly every
/// measurement is nullable, so an unrecorded value reads as null, not 0.
/// </summary>
public class ReferenceUnitEntity
{
    public float? Altitude { get; set; }
    public int? CleaningProposal { get; set; }
    public int? SmallTrees { get; set; }
    public int? ClimateCode { get; set; }
    public string? CreatedBy { get; set; }
    /// <summary>
    /// CreatedDate is not nullable, so it reads as DateTime's default when never set. Date below is
    /// a nullable DateOnly that holds only the calendar day.
    /// </summary>
    public DateTime CreatedDate { get; set; }
    public int? Damage { get; set; }
    public int? DataOrigin { get; set; }
    public int? DataTypeCode { get; set; }
    public DateOnly? Date { get; set; }
    public int? DistanceToCoast { get; set; }
    public bool? Ditch { get; set; }
    public int? DominantSpeciesCode { get; set; }
    public int? EvenAgedCode { get; set; }
    public float? FieldEstimatedBasalArea { get; set; }
    public int? GroundLayerCode { get; set; }
    public int? GroundWaterCode { get; set; }
    public int? Humidity { get; set; }
    public float? ImpedimentFraction { get; set; }
    public float? Latitude { get; set; }
    public int? MaturityClassCode { get; set; }
    public float? MeanAgeBreastHeight { get; set; }
    public float? MeanAgeTotal { get; set; }
    public float? MeanHeightArithmetic { get; set; }
    public bool? Peat { get; set; }
    public double? PlotArea { get; set; }
    public int? PlotTypeCode { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    public int? RegenerationProposal { get; set; }
    public int? SeedTrees { get; set; }
    /// <summary>
    /// Site index values mix float? and double? (SiteIndexH). float converts to double implicitly,
    /// but double to float needs a cast.
    /// </summary>
    public float? SiteIndex { get; set; }
    public float? SiteIndex2 { get; set; }
    public float? SiteIndexBestMethod { get; set; }
    public double? SiteIndexH { get; set; }
    public int? SlopeDirectionCode { get; set; }
    public int? SlopeTypeCode { get; set; }
    public int? SoilBearingCapacity { get; set; }
    public int? SoilDepthCode { get; set; }
    public int? SoilMoistCode { get; set; }
    public bool? Split { get; set; }
    public int? Surface { get; set; }
    public int? TextureCode { get; set; }
    public float? TotalBasalArea { get; set; }
    /// <summary>
    /// Child lists start empty, so a new unit can take histories and trees without a null check.
    /// TreatmentHistoryEntity.ReferenceUnitGuid is nullable, so a history row need not belong to
    /// any unit.
    /// </summary>
    public virtual List<TreatmentHistoryEntity> TreatmentHistories { get; set; } = [];
    public virtual List<TreeEntity> Trees { get; set; } = [];
    public int? VegetationTypeCode { get; set; }
    /// <summary>
    /// IpakRegionEntity has an int IpakRegion of its own. IpakRegionNavigation stays null unless
    /// that row is loaded.
    /// </summary>
    public int? IpakRegion { get; set; }
    public virtual IpakRegionEntity? IpakRegionNavigation { get; set; }
}
