/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InvCorrectionFactorEntity
{
    public Guid InventoryStandObjectGUID { get; set; }
    public int CorrectionType { get; set; }
    public int SpeciesGroup { get; set; }
    public int? SpeciesCode { get; set; }
    public double CorrectionFactor { get; set; }
}
