/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class CorrectionFactorEntity
{
    public double CorrectionFactor { get; set; }
    public int CorrectionType { get; set; }
    public int SpeciesGroup { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public int PrimaryId { get; set; }
    public int SpeciesCode { get; set; }
    public virtual TreatmentUnitEntity? TreatmentUnit { get; set; }
}
