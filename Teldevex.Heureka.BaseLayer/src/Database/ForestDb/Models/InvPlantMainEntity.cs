/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InvPlantMainEntity
{
    public Guid PlantGUID { get; set; }
    public Guid ReferenceUnitPlantGUID { get; set; }
    public int PlantId { get; set; }
    public int SpeciesCode { get; set; }
    public float Stems { get; set; }
    public float? Height { get; set; }
    public DateTime? DateInsert { get; set; }
}
