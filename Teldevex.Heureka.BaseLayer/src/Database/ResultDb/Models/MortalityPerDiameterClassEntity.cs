/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class MortalityPerDiameterClassEntity
{
    public float? BasalArea { get; set; }
    public float? Biomass { get; set; }
    public float? MeanDiameter { get; set; }
    public float? MeanDiameterArithmetic { get; set; }
    public long ResultGuid { get; set; }
    public int RowNo { get; set; }
    public float? Stems { get; set; }
    public float? Volume { get; set; }
}
