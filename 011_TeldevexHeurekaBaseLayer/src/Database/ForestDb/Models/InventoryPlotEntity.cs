/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InventoryPlotEntity
{
    public Guid InventoryPlotGuid { get; set; }
    public Guid InventoryStandObjectGuid { get; set; }
    public float? Latitude { get; set; }
    public float? Altitude { get; set; }
    public int? DistancetoCoast { get; set; }
}
