/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InvTreeEntity
{
    public Guid TreeGUID { get; set; }
    public Guid ReferenceUnitTreeGUID { get; set; }
    public int TreeId { get; set; }
    public int SpeciesCode { get; set; }
    public int TypeCode { get; set; }
    public int? IsSampleTree { get; set; }
    public float? Diameter { get; set; }
    public float? DistA { get; set; }
    public float? DistB { get; set; }
    public float? DistC { get; set; }
    public float? XCoordinate { get; set; }
    public float? YCoordinate { get; set; }
    public DateTime? DateInsert { get; set; }
}
