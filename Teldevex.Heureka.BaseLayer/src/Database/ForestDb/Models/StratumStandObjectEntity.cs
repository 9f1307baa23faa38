/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class StratumStandObjectEntity
{
    public Guid StandObjectGUID { get; set; }
    public Guid StratumGUID { get; set; }
    public double TreePlotRadius { get; set; }
    public double PlantPlotRadius { get; set; }
    public int PlotCount { get; set; }
    public double P2 { get; set; }
    public double? RepresentativeArea { get; set; }
}
