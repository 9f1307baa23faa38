/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class RecreationDataEntity
{
    public float? BilBerryCoverBefore { get; set; }
    public float? CowberryCoverBefore { get; set; }
    public float? HeatherCoverBefore { get; set; }
    public float? RecreationIndexBefore { get; set; }
    public long ResultGuid { get; set; }
}
