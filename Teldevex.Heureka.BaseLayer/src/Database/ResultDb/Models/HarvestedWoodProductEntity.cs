/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

public class HarvestedWoodProductEntity
{
    public float? InflowSw { get; set; }
    public float? InflowWbp { get; set; }
    public float? InflowWp { get; set; }
    public long ResultGuid { get; set; }
    public float? StockSw { get; set; }
    public float? StockTotal { get; set; }
    public float? StockWbp { get; set; }
    public float? StockWp { get; set; }
    public float? TotalCo2 { get; set; }
}
