/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

public class InvReferenceUnitSiteDataEntity
{
    public Guid InvReferenceUnitSiteDataGuid { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    public int? DominantSpeciesCode { get; set; }
    public int? VegetationTypeCode { get; set; }
    public int? GroundLayerCode { get; set; }
    public bool? Ditch { get; set; }
    public int? SoilMoistCode { get; set; }
    public int? LaterW { get; set; }
    public bool? Peat { get; set; }
    public int? TextureCode { get; set; }
    public bool? Split { get; set; }
    public int? DamagePercentage { get; set; }
    public int? Slope { get; set; }
    public int? Direction { get; set; }
    public int? SoilDepth { get; set; }
}
