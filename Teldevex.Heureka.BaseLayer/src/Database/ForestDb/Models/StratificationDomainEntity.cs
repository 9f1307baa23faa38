/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class StratificationDomainEntity
{
    public Guid StratificationDomainGuid { get; set; }
    public Guid StratificationGuid { get; set; }
    public Guid TableGuid { get; set; }
    public string? Name { get; set; }
    public byte[]? DomainData { get; set; }
    public bool HasDefaultTable { get; set; }
    public int? PriorityNo { get; set; }
    public virtual List<StratumEntity> Strata { get; set; } = [];
    public virtual ContingencyTableEntity? Table { get; set; }
}
