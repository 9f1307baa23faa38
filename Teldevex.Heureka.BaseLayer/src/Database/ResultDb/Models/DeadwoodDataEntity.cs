/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

/// <summary>
/// Holds one result's dead-wood volumes and carbon store, keyed by the long ResultGuid shared with
/// the other result rows. Its table is DeadwoodData by the suffix rule, with the lower-case w taken
/// from the class name. Renaming the class to match InitialState_DeadWoodData would rename the
/// table.
/// </summary>
public class DeadwoodDataEntity
{
    public float? CarbonStore { get; set; }
    public long ResultGuid { get; set; }
    public float? VolumeDeadWoodTotal { get; set; }
    /// <summary>
    /// Decay classes run from 0 to 4, each with a total column and Birch, Other, Pine and Spruce
    /// columns. That is four species groups, against the ten of BiomassDataEntity.
    /// </summary>
    public float? VolumeDecayClass0 { get; set; }
    public float? VolumeDecayClass0Birch { get; set; }
    public float? VolumeDecayClass0Other { get; set; }
    public float? VolumeDecayClass0Pine { get; set; }
    public float? VolumeDecayClass0Spruce { get; set; }
    public float? VolumeDecayClass1 { get; set; }
    public float? VolumeDecayClass1Birch { get; set; }
    public float? VolumeDecayClass1Other { get; set; }
    public float? VolumeDecayClass1Pine { get; set; }
    public float? VolumeDecayClass1Spruce { get; set; }
    public float? VolumeDecayClass2 { get; set; }
    public float? VolumeDecayClass2Birch { get; set; }
    public float? VolumeDecayClass2Other { get; set; }
    public float? VolumeDecayClass2Pine { get; set; }
    public float? VolumeDecayClass2Spruce { get; set; }
    public float? VolumeDecayClass3 { get; set; }
    public float? VolumeDecayClass3Birch { get; set; }
    public float? VolumeDecayClass3Other { get; set; }
    public float? VolumeDecayClass3Pine { get; set; }
    public float? VolumeDecayClass3Spruce { get; set; }
    public float? VolumeDecayClass4 { get; set; }
    public float? VolumeDecayClass4Birch { get; set; }
    public float? VolumeDecayClass4Other { get; set; }
    public float? VolumeDecayClass4Pine { get; set; }
    public float? VolumeDecayClass4Spruce { get; set; }
    /// <summary>
    /// Lying and standing volumes each have a total, a 20Plus, a coniferous and a deciduous column.
    /// All are nullable, so NULL marks a figure that was not set.
    /// </summary>
    public float? VolumeLying { get; set; }
    public float? VolumeLying20Plus { get; set; }
    public float? VolumeLyingConiferous { get; set; }
    public float? VolumeLyingDeciduous { get; set; }
    public float? VolumeStanding { get; set; }
    public float? VolumeStanding20Plus { get; set; }
    public float? VolumeStandingConiferous { get; set; }
    public float? VolumeStandingDeciduous { get; set; }
}
