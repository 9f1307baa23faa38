/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class StratumEntity
{
    public Guid StratumGuid { get; set; }
    public virtual List<StratumStandObjectEntity> StratumStandObjects { get; set; } = [];
}
