/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class OptimizationResultEntity
{
    public int AlternativeNo { get; set; }
    public Guid OptimizationGuid { get; set; }
    public float Proportion { get; set; }
    public Guid SimulationGuid { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public virtual SimulationEntity? Simulation { get; set; }
}
