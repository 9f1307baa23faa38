/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InventoryPlotEntity
{
    public Guid InventoryPlotGuid { get; set; }
    public Guid InventoryStandObjectGuid { get; set; }
    public int PlotId { get; set; }
    public double? GpsNorth { get; set; }
    public double? GpsEast { get; set; }
    public int? Region { get; set; }
    public int? County { get; set; }
    public int? Climate { get; set; }
    public float? Latitude { get; set; }
    public float? Altitude { get; set; }
    public int? DistancetoCoast { get; set; }
}
