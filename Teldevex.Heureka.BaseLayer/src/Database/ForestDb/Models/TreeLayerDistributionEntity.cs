/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class TreeLayerDistributionEntity
{
    public Guid TreeLayerDistributionGuid { get; set; }
    public Guid TreeLayerGuid { get; set; }
    public virtual TreeLayerEntity? TreeLayer { get; set; }
    public int SpeciesGroupCode { get; set; }
    public double Proportion { get; set; }
}
