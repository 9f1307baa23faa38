/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>A treatment unit's proposal, in the table TreatmentProposalImporter and the proposal editor use.</summary>
public class TreatmentUnitProposalEntity
{
    public Guid TreatmentProposalGuid { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public int TreatmentType { get; set; }
    public int Year { get; set; }
    public int? ThinningForm { get; set; }
    public float? ThinningIntensity { get; set; }
    public int? Species { get; set; }
}
