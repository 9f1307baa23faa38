/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class HabitatSimulationResult
{
    public Guid HabitatSimulationModelGuid { get; set; }
    public long ResultGuid { get; set; }
    public double? MeanHVk { get; set; }
}
