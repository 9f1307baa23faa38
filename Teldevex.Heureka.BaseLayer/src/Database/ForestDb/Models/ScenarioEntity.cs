/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class ScenarioEntity
{
    public string? CreatedBy { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string? Description { get; set; }
    public Guid ScenarioGuid { get; set; }
    public int? Version { get; set; }
}
