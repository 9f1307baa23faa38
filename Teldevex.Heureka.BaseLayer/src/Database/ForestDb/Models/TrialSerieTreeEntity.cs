/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class TrialSerieTreeEntity
{
    public double HarvestProportion { get; set; }
    public bool IsDead { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    public int TreeId { get; set; }
    public Guid TrialSerieTreeGuid { get; set; }
    public Guid TrialSerieGuid { get; set; }
}
