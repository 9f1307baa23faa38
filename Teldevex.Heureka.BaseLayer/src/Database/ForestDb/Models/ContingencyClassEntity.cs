/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class ContingencyClassEntity
{
    public Guid ClassGuid { get; set; }
    public string PropertyName { get; set; } = null!;
    public string? Species { get; set; }
    public double ClassWidth { get; set; }
    public int NumberOfClasses { get; set; }
}
