/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class LandUseDataEntity
{
    public bool? FinishedTransitionBefore { get; set; }
    public long ResultGuid { get; set; }
    public int? LandUseBefore { get; set; }
    public bool? StartedTransitionBefore { get; set; }
    public float? YearOfLastChangeBefore { get; set; }
}
