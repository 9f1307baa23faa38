/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InvReferenceUnitPlantEntity
{
    public Guid ReferenceUnitPlantGUID { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    public float? ImpedimentPercentage { get; set; }
    public float? PlotRadiusPlant { get; set; }
    public int? MeanAge { get; set; }
    public int? CleaningProposal { get; set; }
    public int? RegenerationProposal { get; set; }
    public int? LastCleaning { get; set; }
    public Guid InvReferenceUnitPlantGuid { get; set; }
}
