/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InitialState_RecreationData
{
    public double? BilBerryCover { get; set; }
    public double? CowberryCover { get; set; }
    public double? HeatherCover { get; set; }
    public double? RecreationIndex { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
}
