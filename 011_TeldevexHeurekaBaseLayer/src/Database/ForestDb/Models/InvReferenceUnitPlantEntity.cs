/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InvReferenceUnitPlantEntity
{
    public Guid InvReferenceUnitPlantGuid { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    public int? CleaningProposal { get; set; }
    public int? RegenerationProposal { get; set; }
}
