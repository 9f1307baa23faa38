/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InitialState_ForestData
{
    public double? MeanAgeTotalExclOverstorey { get; set; }
    public double? MinFinalFellingAge { get; set; }
    public double? Volume { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
    public double? StandAge { get; set; }
}
