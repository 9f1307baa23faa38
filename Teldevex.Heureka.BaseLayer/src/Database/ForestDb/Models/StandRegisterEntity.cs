/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class StandRegisterEntity
{
    public int StandRegisterId { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public int? DataUsage { get; set; }
    public string? Description { get; set; }
    public bool? NCUnitsCreated { get; set; }
    public string? Note { get; set; }
    public string? Filename { get; set; }
    public virtual List<StandObjectEntity> StandObjects { get; set; } = [];
    public virtual StandRegisterColumnAliasEntity? StandRegisterColumnAlias { get; set; }
}
