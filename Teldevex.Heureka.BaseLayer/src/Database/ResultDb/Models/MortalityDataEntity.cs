/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

/// <summary>
/// One optional row per ResultEntity, linked through ResultEntity.ResultMortalityData. Its members
/// form four groups (basal area, stems, volume and wind volume), each with the same ten species
/// followed by a Total. Every measure is a nullable float, so a value that is never set is saved as
/// NULL rather than zero.
/// </summary>
public class MortalityDataEntity
{
    /// <summary>
    /// Every group lists its species in the same order: Aspen, Beech, Birch, Contorta, Larch, Oak,
    /// OtherBroadleaf, Pine, SouthernBroadleaf, Spruce, then Total. Adding a species means adding
    /// one member to each of the four groups.
    /// </summary>
    public float? MortalityBasalAreaAspen { get; set; }
    public float? MortalityBasalAreaBeech { get; set; }
    public float? MortalityBasalAreaBirch { get; set; }
    public float? MortalityBasalAreaContorta { get; set; }
    public float? MortalityBasalAreaLarch { get; set; }
    public float? MortalityBasalAreaOak { get; set; }
    public float? MortalityBasalAreaOtherBroadleaf { get; set; }
    public float? MortalityBasalAreaPine { get; set; }
    public float? MortalityBasalAreaSouthernBroadleaf { get; set; }
    public float? MortalityBasalAreaSpruce { get; set; }
    /// <summary>
    /// Total is a column of its own, and nothing in this class derives it from the species members,
    /// so it holds whatever value the writer stores.
    /// </summary>
    public float? MortalityBasalAreaTotal { get; set; }
    public float? MortalityStemsAspen { get; set; }
    public float? MortalityStemsBeech { get; set; }
    public float? MortalityStemsBirch { get; set; }
    public float? MortalityStemsContorta { get; set; }
    public float? MortalityStemsLarch { get; set; }
    public float? MortalityStemsOak { get; set; }
    public float? MortalityStemsOtherBroadleaf { get; set; }
    public float? MortalityStemsPine { get; set; }
    public float? MortalityStemsSouthernBroadleaf { get; set; }
    public float? MortalityStemsSpruce { get; set; }
    public float? MortalityStemsTotal { get; set; }
    public float? MortalityVolumeAspen { get; set; }
    public float? MortalityVolumeBeech { get; set; }
    public float? MortalityVolumeBirch { get; set; }
    public float? MortalityVolumeContorta { get; set; }
    public float? MortalityVolumeLarch { get; set; }
    public float? MortalityVolumeOak { get; set; }
    public float? MortalityVolumeOtherBroadleaf { get; set; }
    public float? MortalityVolumePine { get; set; }
    public float? MortalityVolumeSouthernBroadleaf { get; set; }
    public float? MortalityVolumeSpruce { get; set; }
    public float? MortalityVolumeTotal { get; set; }
    public float? NbDamagedNotDeadSaplings { get; set; }
    /// <summary>
    /// ResultGuid is both the primary key and the foreign key to ResultEntity. A result therefore
    /// has at most one mortality row, and the required link deletes that row together with its
    /// result.
    /// </summary>
    public long ResultGuid { get; set; }
    public float? WindMortalityVolumeAspen { get; set; }
    public float? WindMortalityVolumeBeech { get; set; }
    public float? WindMortalityVolumeBirch { get; set; }
    public float? WindMortalityVolumeContorta { get; set; }
    public float? WindMortalityVolumeLarch { get; set; }
    public float? WindMortalityVolumeOak { get; set; }
    public float? WindMortalityVolumeOtherBroadleaf { get; set; }
    public float? WindMortalityVolumePine { get; set; }
    public float? WindMortalityVolumeSouthernBroadleaf { get; set; }
    public float? WindMortalityVolumeSpruce { get; set; }
    public float? WindMortalityVolumeTotal { get; set; }
}
