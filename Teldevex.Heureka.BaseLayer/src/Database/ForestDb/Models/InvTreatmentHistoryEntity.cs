/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InvTreatmentHistoryEntity
{
    public Guid TreatmentHistoryGuid { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    public int TreatmentTypeCode { get; set; }
    public int YearsSinceTreatment { get; set; }
}
