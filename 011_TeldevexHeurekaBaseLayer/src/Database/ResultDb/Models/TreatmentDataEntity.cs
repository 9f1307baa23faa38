/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class TreatmentDataEntity
{
    public bool? Enforced { get; set; }
    public int RegenerationSpeciesGroup { get; set; }
    public long ResultGuid { get; set; }
    public float? ThinningIntensity { get; set; }
    public int Treatment { get; set; }
    public float? Year { get; set; }
    public int RowNo { get; set; }
}
