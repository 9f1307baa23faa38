/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Dead-wood volumes split by decay classes 0 to 4 and by species, together with lying and standing
/// volumes and a carbon store. Types are mixed: class totals, the Birch values, the lying and
/// standing figures and CarbonStore are float?, while Other, Pine, Spruce and VolumeDeadWoodTotal
/// are non-nullable doubles.
/// </summary>
public class InitialState_DeadWoodData
{
    /// <summary>
    /// Nullable float, so a missing carbon store stays null rather than 0.
    /// </summary>
    public float? CarbonStore { get; set; }
    public double VolumeDeadWoodTotal { get; set; }
    /// <summary>
    /// Decay-class total is stored, not computed from its Birch, Other, Pine and Spruce parts.
    /// </summary>
    public float? VolumeDecayClass0 { get; set; }
    /// <summary>
    /// In each decay class Birch is float? while Other, Pine and Spruce are double, so adding the
    /// four means converting Birch and deciding what null counts as, e.g.
    /// (double)(VolumeDecayClass0Birch ?? 0f) plus the other three.
    /// </summary>
    public float? VolumeDecayClass0Birch { get; set; }
    /// <summary>
    /// Non-nullable, so an unset value reads 0 even where the Birch value of the same class is
    /// null.
    /// </summary>
    public double VolumeDecayClass0Other { get; set; }
    public double VolumeDecayClass0Pine { get; set; }
    public double VolumeDecayClass0Spruce { get; set; }
    public float? VolumeDecayClass1 { get; set; }
    public float? VolumeDecayClass1Birch { get; set; }
    public double VolumeDecayClass1Other { get; set; }
    public double VolumeDecayClass1Pine { get; set; }
    public double VolumeDecayClass1Spruce { get; set; }
    public float? VolumeDecayClass2 { get; set; }
    public float? VolumeDecayClass2Birch { get; set; }
    public double VolumeDecayClass2Other { get; set; }
    public double VolumeDecayClass2Pine { get; set; }
    public double VolumeDecayClass2Spruce { get; set; }
    public float? VolumeDecayClass3 { get; set; }
    public float? VolumeDecayClass3Birch { get; set; }
    public double VolumeDecayClass3Other { get; set; }
    public double VolumeDecayClass3Pine { get; set; }
    public double VolumeDecayClass3Spruce { get; set; }
    public float? VolumeDecayClass4 { get; set; }
    public float? VolumeDecayClass4Birch { get; set; }
    public double VolumeDecayClass4Other { get; set; }
    public double VolumeDecayClass4Pine { get; set; }
    public double VolumeDecayClass4Spruce { get; set; }
    /// <summary>
    /// Lying and standing volumes, each with 20Plus, Coniferous and Deciduous variants, are all
    /// nullable floats; nothing here ties them to the decay-class volumes or to
    /// VolumeDeadWoodTotal.
    /// </summary>
    public float? VolumeLying { get; set; }
    public float? VolumeLying20Plus { get; set; }
    public float? VolumeLyingConiferous { get; set; }
    public float? VolumeLyingDeciduous { get; set; }
    public float? VolumeStanding { get; set; }
    public float? VolumeStanding20Plus { get; set; }
    public float? VolumeStandingConiferous { get; set; }
    public float? VolumeStandingDeciduous { get; set; }
    /// <summary>
    /// Treatment-unit key shared with the other InitialState_ rows.
    /// </summary>
    public Guid TreatmentUnitGuid { get; set; }
}
