/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InvTreeDeadEntity
{
    public Guid TreeDeadGuid { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    public int TreeId { get; set; }
    public int SpeciesCode { get; set; }
    public float? Diameter { get; set; }
    public float? Stems { get; set; }
    public int? Position { get; set; }
    public int DecayClass { get; set; }
    public float? HeightToBreak { get; set; }
    public float? TopDiameter1 { get; set; }
    public float? TopDiameter2 { get; set; }
    public float? TopDiameter3 { get; set; }
    public float? TopDiameter4 { get; set; }
    public float? PartLength1 { get; set; }
    public float? PartLength2 { get; set; }
    public float? PartLength3 { get; set; }
    public float? PartLength4 { get; set; }
}
