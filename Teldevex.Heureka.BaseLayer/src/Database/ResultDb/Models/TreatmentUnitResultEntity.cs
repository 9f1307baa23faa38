/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class TreatmentUnitResultEntity
{
    public string? Description { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public Guid SimulationGuid { get; set; }
    public virtual SiteDataResultEntity? SiteData { get; set; }
    public virtual StandObjectResultEntity? StandObjectData { get; set; }
    public virtual TreatmentUnitExternalDataEntity? ExternalData { get; set; }
    public double? Area { get; set; }
    public double? AreaFactor { get; set; }
    public double? AdjustedAreaFactor { get; set; }
    public double Impediment { get; set; }
    public int? CurrentLandUseCode { get; set; }
    public int ForestDomainNo { get; set; }
}
