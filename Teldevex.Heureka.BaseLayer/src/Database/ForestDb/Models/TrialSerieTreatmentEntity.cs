/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class TrialSerieTreatmentEntity
{
    public Guid ReferenceUnitGuid { get; set; }
    public int? Species { get; set; }
    public double? ThinningForm { get; set; }
    public float? ThinningGradeBasalArea { get; set; }
    public double? ThinningGradeStems { get; set; }
    public int Treatment { get; set; }
    public Guid TrialSerieTreatmentGuid { get; set; }
    public Guid TrialSerieGuid { get; set; }
}
