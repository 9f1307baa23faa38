/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class StandObjectLayerEntity
{
    public float? BasalArea { get; set; }
    public double? MeanAge { get; set; }
    public bool DiameterType { get; set; }
    public int? MeanDiameter { get; set; }
    public double? MeanHeight { get; set; }
    public int? SpeciesCode { get; set; }
    public int? SpeciesGroupCode { get; set; }
    public double? Stems { get; set; }
    public Guid StandObjectLayerGuid { get; set; }
    public Guid StandObjectGuid { get; set; }
    public int? LayerNo { get; set; }
    public int? LayerType { get; set; }
}
