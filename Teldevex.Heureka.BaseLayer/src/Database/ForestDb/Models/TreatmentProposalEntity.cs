/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class TreatmentProposalEntity
{
    public Guid StandObjectTreatmentProposalGuid { get; set; }
    public Guid StandObjectGuid { get; set; }
    public int TreatmentType { get; set; }
    public int Year { get; set; }
    public int? Species { get; set; }
    public int? ThinningForm { get; set; }
    public float? ThinningIntensity { get; set; }
}
