/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class DeadTreeEntity
{
    public Guid DeadTreeGuid { get; set; }
    public int? DecayClass { get; set; }
    public int? Diameter { get; set; }
    public int? Height { get; set; }
    public float? HeightToBreak { get; set; }
    public int? OriginalId { get; set; }
    public float? PartLength1 { get; set; }
    public float? PartLength2 { get; set; }
    public float? PartLength3 { get; set; }
    public float? PartLength4 { get; set; }
    public int Position { get; set; }
    public int SpeciesCode { get; set; }
    public int Stems { get; set; }
    public float? TopDiameter1 { get; set; }
    public float? TopDiameter2 { get; set; }
    public float? TopDiameter3 { get; set; }
    public float? TopDiameter4 { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
}
