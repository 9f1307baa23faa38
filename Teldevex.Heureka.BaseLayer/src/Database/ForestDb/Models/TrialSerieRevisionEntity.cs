/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class TrialSerieRevisionEntity
{
    public DateTime RevisionDate { get; set; }
    public int RevisionNumber { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public Guid TrialSerieGuid { get; set; }
    public virtual List<TrialSerieTreatmentEntity> TrialSerieTreatments { get; set; } = [];
    public virtual List<TrialSerieTreeEntity> TrialSerieTrees { get; set; } = [];
}
