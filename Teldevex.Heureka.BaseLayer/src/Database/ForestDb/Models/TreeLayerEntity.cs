/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class TreeLayerEntity
{
    public float? BasalArea { get; set; }
    public int LayerType { get; set; }
    public float? MeanHeight { get; set; }
    public int OrdinalNumber { get; set; }
    public double? Stems { get; set; }
    public double? StemsOverstorey { get; set; }
    public virtual List<TreeLayerDistributionEntity> TreeLayerDistributions { get; set; } = [];
    public Guid TreeLayerGuid { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
}
