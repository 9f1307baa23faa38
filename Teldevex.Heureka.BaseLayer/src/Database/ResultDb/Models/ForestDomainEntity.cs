/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class ForestDomainEntity
{
    public Guid ForestDomainGuid { get; set; }
    public string? ForestDomainName { get; set; }
    public int ForestDomainNo { get; set; }
    public Guid SimulationGuid { get; set; }
}
