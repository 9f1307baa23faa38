/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class SitePositionEntity
{
    public Guid SitePositionGuid { get; set; }
    public Guid CellGuid { get; set; }
    public int? PositionTypeCode { get; set; }
    public int? DirectionCode { get; set; }
    public int? MaturityClassCode { get; set; }
    public int? Distance { get; set; }
    public virtual CellEntity? Cell { get; set; }
}
