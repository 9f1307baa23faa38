/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

/// <summary>
/// Site description of one treatment unit, joined one-to-one through
/// TreatmentUnitResultEntity.SiteData. The pair SimulationGuid and TreatmentUnitGuid is both its
/// key and its foreign key, so each unit has at most one site row.
/// </summary>
public class SiteDataResultEntity
{
    /// <summary>
    /// Non-nullable value types map to required columns. Altitude, Climate, County and the other
    /// non-nullable members are always stored, and hold zero or false if never set.
    /// </summary>
    public float Altitude { get; set; }
    public float? Bonitet { get; set; }
    public int Climate { get; set; }
    public int County { get; set; }
    public int? Damage { get; set; }
    public bool Ditch { get; set; }
    public int? GroundLayer { get; set; }
    public int? Humidity { get; set; }
    public float Latitude { get; set; }
    public int MaturityClass { get; set; }
    public int PartOfSweden { get; set; }
    public bool Peat { get; set; }
    public int? Region { get; set; }
    public Guid SimulationGuid { get; set; }
    public float SiteIndex { get; set; }
    public int SiteIndexSpecies { get; set; }
    public int SoilMoistCode { get; set; }
    public float TemperatureSum { get; set; }
    public int? Texture { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public int VegetationTypeCode { get; set; }
    /// <summary>
    /// Sapling values for each species plus Unknown. They are stored as double, unlike the float
    /// members above, and null means no value for that species.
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
}
