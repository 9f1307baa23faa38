/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class CellEntity
{
    public Guid CellGuid { get; set; }
    public int CoordinateTypeCode { get; set; }
    public string? Description { get; set; }
    public int? DirectCountyCode { get; set; }
    public double? GPSEast { get; set; }
    public double? GpsNorth { get; set; }
    public virtual ReferenceUnitEntity? ReferenceUnit { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    public virtual List<SitePositionEntity> SitePositions { get; set; } = [];
    public Guid TreatmentUnitGuid { get; set; }
    public virtual CountyEntity? DirectCountyCodeNavigation { get; set; }
}
