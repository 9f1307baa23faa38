/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class HabitatSimulationEntity
{
    public Guid HabitatSimulationGuid { get; set; }
    public Guid OptimizationGuid { get; set; }
    public DateTime? Date { get; set; }
    public virtual List<HabitatSimulationModelEntity> HabitatSimulationModels { get; set; } = [];
}
