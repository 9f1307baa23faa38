/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Treatment-unit header row. ParentTreatmentUnitGuid is its only nullable key, so a unit may have
/// no parent, while OriginalTreatmentUnitGuid and TreatmentUnitGuid always hold a value.
/// </summary>
public class InitialState_TreatmentUnit
{
    /// <summary>
    /// Area and both area factors are float, about seven significant digits, and read 0 when unset.
    /// </summary>
    public float AdjustedAreaFactor { get; set; }
    public float Area { get; set; }
    public float AreaFactor { get; set; }
    public int CheckerboardColor { get; set; }
    public int CurrentLandUseCode { get; set; }
    /// <summary>
    /// Non-nullable, so an unset date reads as default(DateTime) rather than null.
    /// </summary>
    public DateTime Date { get; set; }
    public string? Description { get; set; }
    public int ForestDomainNo { get; set; }
    public float Impediment { get; set; }
    public bool IsSamplePlot { get; set; }
    public bool IsSetAside { get; set; }
    public Guid OriginalTreatmentUnitGuid { get; set; }
    public int OwnerType { get; set; }
    public string? OwningAreaDescription { get; set; }
    /// <summary>
    /// Null here means the unit has no parent.
    /// </summary>
    public Guid? ParentTreatmentUnitGuid { get; set; }
    public int SetAsideType { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public int TreatmentUnitType { get; set; }
}
