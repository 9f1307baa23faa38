/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Holds one site record for a reference unit, linked through ReferenceUnitGuid; almost every field
/// is nullable, so an unrecorded value reads as null, not 0 or false.
/// </summary>
public class InvReferenceUnitSiteDataEntity
{
    public Guid ReferenceUnitSiteDataGUID { get; set; }
    public Guid ReferenceUnitGuid { get; set; }
    /// <summary>
    /// A bool? has three states: true, false, or null when nothing was recorded. Ditch and Split
    /// work the same way.
    /// </summary>
    public bool? Peat { get; set; }
    public int? SoilMoistCode { get; set; }
    public int? LaterW { get; set; }
    public int? TextureCode { get; set; }
    public int? SoilDepth { get; set; }
    public int? GroundLayerCode { get; set; }
    public int? VegetationTypeCode { get; set; }
    public bool? Ditch { get; set; }
    public int? Direction { get; set; }
    public int? DominantSpeciesCode { get; set; }
    public int? GroundCondition { get; set; }
    public int? DamagePercentage { get; set; }
    public int? Slope { get; set; }
    public int? PositionTypeCode1 { get; set; }
    public bool? Split { get; set; }
    /// <summary>
    /// The four SmallTrees counts are separate nullable ints, and nothing here checks them against
    /// each other or against a total.
    /// </summary>
    public int? SmallTreesB { get; set; }
    public int? SmallTreesP { get; set; }
    public int? SmallTreesS { get; set; }
    public int? SmallTreesOther { get; set; }
    public Guid InvReferenceUnitSiteDataGuid { get; set; }
}
