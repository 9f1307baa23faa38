/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class StratificationEntity
{
    public Guid StratificationGuid { get; set; }
    public virtual ContingencyTableEntity? NoOfPlotsTable { get; set; }
    public virtual ContingencyTableEntity? PlotRadiusTable { get; set; }
    public virtual List<StratificationDomainEntity> StratificationDomains { get; set; } = [];
}
