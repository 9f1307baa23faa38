/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class ScenarioCellEntity
{
    public double? East { get; set; }
    public double? North { get; set; }
    public Guid ScenarioCellGuid { get; set; }
    public double? TSChangeFactor { get; set; }
    public Guid ScenarioGuid { get; set; }
}
