/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class TreatmentHistoryEntity
{
    public int? Extent { get; set; }
    public int? RegenerationSpecies1 { get; set; }
    public int? RegenerationSpeciesGroup { get; set; }
    public int? TreatmentTypeCode { get; set; }
    public int? YearsSinceTreatment { get; set; }
    public Guid TreatmentHistoryGuid { get; set; }
    public Guid? ReferenceUnitGuid { get; set; }
}
