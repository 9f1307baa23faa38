/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

/// <summary>
/// Holds one result's stand figures, such as basal area, heights, ages, volumes, site index and
/// stem counts, keyed by the long ResultGuid shared with the other result rows. The table is
/// ForestDataResult, since the suffix rule strips only Entity. Every member but ResultGuid ends in
/// Before.
/// </summary>
public class ForestDataResultEntity
{
    /// <summary>
    /// Total, excluding-overstorey and overstorey basal areas are stored as separate columns, none
    /// derived from the others here.
    /// </summary>
    public float? BasalAreaBefore { get; set; }
    public float? BasalAreaExclOverstoreyBefore { get; set; }
    public float? BasalAreaOverstoreyBefore { get; set; }
    public float? ClosureBefore { get; set; }
    public float? DominantHeightBefore { get; set; }
    public float? DominantHeightFromHgvBefore { get; set; }
    public float? DominantHeightFromTreesBefore { get; set; }
    /// <summary>
    /// DominantSpeciesBefore, GenerationBefore, PlotTypesBefore and RegenerationSpeciesBefore are
    /// nullable ints rather than floats, so they map to integer columns.
    /// </summary>
    public int? DominantSpeciesBefore { get; set; }
    public int? GenerationBefore { get; set; }
    public float? InitialMinFinalFellingAgeBefore { get; set; }
    public float? MeanAgeMainSaplingsBefore { get; set; }
    public float? MeanAgeTotalBefore { get; set; }
    public float? MeanAgeTotalExclOverstoreyBefore { get; set; }
    public float? MeanDiameterDGVExclOverstoreyBefore { get; set; }
    public float? MeanDiameterDGVOverstoreyBefore { get; set; }
    public float? MeanHeightArithmeticAllSaplingsBefore { get; set; }
    public float? MeanHeightExclOverstoreyBefore { get; set; }
    public float? MeanHeightMainSaplingsBefore { get; set; }
    public float? MeanHeightOverstoreyBefore { get; set; }
    public float? MinFinalFellingAgeBefore { get; set; }
    public float? MinFinalFellingAgeNoAdjustmentBefore { get; set; }
    public float? NoOfStemsBefore { get; set; }
    public int? PlotTypesBefore { get; set; }
    public int? RegenerationSpeciesBefore { get; set; }
    public long ResultGuid { get; set; }
    public float? SiteIndexBefore { get; set; }
    public float? SiteIndexHBefore { get; set; }
    public float? SiteIndexManagementBefore { get; set; }
    public float? SpeciesRichnessBefore { get; set; }
    public float? StandAgeBefore { get; set; }
    public float? StemsUnderstoreyBefore { get; set; }
    public float? Volume8cmDbhBefore { get; set; }
    public float? VolumeBefore { get; set; }
    public float? VolumeExclOverstoreyBefore { get; set; }
    public float? VolumeOverstoreyBefore { get; set; }
    public float? VolumeRetentionBefore { get; set; }
    /// <summary>
    /// WaitingStateBefore is a nullable bool, so its column holds three states: true, false, or
    /// NULL when it was not set.
    /// </summary>
    public bool? WaitingStateBefore { get; set; }
}
