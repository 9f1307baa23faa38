/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class SimulationTreatmentEntity
{
    public int AlternativeNo { get; set; }
    public bool Enforced { get; set; }
    public int Period { get; set; }
    public int? RegenerationSpecies { get; set; }
    public Guid SimulationGuid { get; set; }
    public float? ThinningIntensity { get; set; }
    public int Treatment { get; set; }
    public Guid TreatmentGuid { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public double Year { get; set; }
}
