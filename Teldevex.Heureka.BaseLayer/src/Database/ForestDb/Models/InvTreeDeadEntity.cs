/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InvTreeDeadEntity
{
    public Guid TreeDeadGuid { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    public int TreeId { get; set; }
    public int SpeciesCode { get; set; }
    public int? Stems { get; set; }
    public float? Diameter { get; set; }
    public int DecayClass { get; set; }
    public int Position { get; set; }
    public int? HeightToBreak { get; set; }
    public int? TopDiameter1 { get; set; }
    public int? TopDiameter2 { get; set; }
    public int? TopDiameter3 { get; set; }
    public int? TopDiameter4 { get; set; }
    public int? PartLength1 { get; set; }
    public int? PartLength2 { get; set; }
    public int? PartLength3 { get; set; }
    public int? PartLength4 { get; set; }
    public int? PileLength { get; set; }
    public DateTime? DateInsert { get; set; }
}
