/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

/// <summary>
/// Extra data for a treatment unit, at most one row per TreatmentUnitResultEntity through its
/// ExternalData navigation. Every member besides the two keys is nullable, so a unit can carry any
/// subset of these values.
/// </summary>
public class TreatmentUnitExternalDataEntity
{
    /// <summary>
    /// Together with TreatmentUnitGuid, this forms both the key and the foreign key to the
    /// treatment unit, so the row is deleted along with that unit.
    /// </summary>
    public Guid SimulationGuid { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public int? TreatmentCategory { get; set; }
    public int? LandUse { get; set; }
    public int? LandUseBefore { get; set; }
    public DateTime? DateOfLandUseChange { get; set; }
    public bool? IsReserve { get; set; }
    public bool? IsMontane { get; set; }
    public double? TerrTrspDist { get; set; }
    public int? OtherLandUse { get; set; }
    public int? OtherLandUseDegree { get; set; }
    public int? NeighborLandUse { get; set; }
    public double? NeighborDistance { get; set; }
    public int? NFILandUse { get; set; }
    public double? MeanHeight { get; set; }
    public bool? IsPermanent { get; set; }
    public double? BilberryCover { get; set; }
    public double? HeatherCover { get; set; }
    public double? CowberryCover { get; set; }
    public double? CarbonNitrogenRatio { get; set; }
}
