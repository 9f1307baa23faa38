/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InvReferenceUnitTreeEntity
{
    public Guid ReferenceUnitTreeGuid { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    public int EvenAgedCode { get; set; }
    public double? MeanAgeBreastHeight { get; set; }
    public int? QualityPine { get; set; }
    public int? QualitySpruce { get; set; }
    public float? PlotRadiusTree { get; set; }
    public int? LastCleaning { get; set; }
    public int? LastThinning { get; set; }
}
