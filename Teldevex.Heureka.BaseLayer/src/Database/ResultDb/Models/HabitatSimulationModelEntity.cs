/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class HabitatSimulationModelEntity
{
    public Guid HabitatSimulationModelGuid { get; set; }
    public Guid HabitatSimulationGuid { get; set; }
    public string? HabitatModelName { get; set; }
    public string? HabitatModelDisplayName { get; set; }
    public string? HabitatModelDescription { get; set; }
}
