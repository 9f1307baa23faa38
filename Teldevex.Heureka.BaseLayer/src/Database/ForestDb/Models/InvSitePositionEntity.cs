/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InvSitePositionEntity
{
    public Guid SitePositionGUID { get; set; }
    public Guid ReferenceUnitGUID { get; set; }
    public int? PositionTypeCode { get; set; }
    public int? Direction { get; set; }
}
