/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

/// <summary>
/// Holds one result's growth figures, keyed by the long ResultGuid shared with the other result
/// rows. The table is GrowthData by the suffix rule, lower-cased on PostgreSQL. Unlike the stand
/// and biomass rows, its members carry no Before suffix. Every figure is a nullable float, so NULL
/// stands for a figure that was not set.
/// </summary>
public class GrowthDataEntity
{
    /// <summary>
    /// There are four groups: annual increment gross and net, and mean annual increment gross and
    /// net. Each has one column per species, in the same ten-species order as BiomassDataEntity,
    /// and a Total column.
    /// </summary>
    public float? AnnualIncrementGrossAspen { get; set; }
    public float? AnnualIncrementGrossBeech { get; set; }
    public float? AnnualIncrementGrossBirch { get; set; }
    public float? AnnualIncrementGrossContorta { get; set; }
    public float? AnnualIncrementGrossLarch { get; set; }
    public float? AnnualIncrementGrossOak { get; set; }
    public float? AnnualIncrementGrossOtherBroadleaf { get; set; }
    public float? AnnualIncrementGrossPine { get; set; }
    public float? AnnualIncrementGrossSouthernBroadleaf { get; set; }
    public float? AnnualIncrementGrossSpruce { get; set; }
    /// <summary>
    /// The Total column of each group is stored as given; nothing here sums the species columns
    /// into it.
    /// </summary>
    public float? AnnualIncrementGrossTotal { get; set; }
    public float? AnnualIncrementNetAspen { get; set; }
    public float? AnnualIncrementNetBeech { get; set; }
    public float? AnnualIncrementNetBirch { get; set; }
    public float? AnnualIncrementNetContorta { get; set; }
    public float? AnnualIncrementNetLarch { get; set; }
    public float? AnnualIncrementNetOak { get; set; }
    public float? AnnualIncrementNetOtherBroadleaf { get; set; }
    public float? AnnualIncrementNetPine { get; set; }
    public float? AnnualIncrementNetSouthernBroadleaf { get; set; }
    public float? AnnualIncrementNetSpruce { get; set; }
    public float? AnnualIncrementNetTotal { get; set; }
    /// <summary>
    /// GrowthLargeTrees stands outside the species groups and has no per-species split.
    /// </summary>
    public float? GrowthLargeTrees { get; set; }
    public float? MeanAnnualIncrementGrossAspen { get; set; }
    public float? MeanAnnualIncrementGrossBeech { get; set; }
    public float? MeanAnnualIncrementGrossBirch { get; set; }
    public float? MeanAnnualIncrementGrossContorta { get; set; }
    public float? MeanAnnualIncrementGrossLarch { get; set; }
    public float? MeanAnnualIncrementGrossOak { get; set; }
    public float? MeanAnnualIncrementGrossOtherBroadleaf { get; set; }
    public float? MeanAnnualIncrementGrossPine { get; set; }
    public float? MeanAnnualIncrementGrossSouthernBroadleaf { get; set; }
    public float? MeanAnnualIncrementGrossSpruce { get; set; }
    public float? MeanAnnualIncrementGrossTotal { get; set; }
    public float? MeanAnnualIncrementNetAspen { get; set; }
    public float? MeanAnnualIncrementNetBeech { get; set; }
    public float? MeanAnnualIncrementNetBirch { get; set; }
    public float? MeanAnnualIncrementNetContorta { get; set; }
    public float? MeanAnnualIncrementNetLarch { get; set; }
    public float? MeanAnnualIncrementNetOak { get; set; }
    public float? MeanAnnualIncrementNetOtherBroadleaf { get; set; }
    public float? MeanAnnualIncrementNetPine { get; set; }
    public float? MeanAnnualIncrementNetSouthernBroadleaf { get; set; }
    public float? MeanAnnualIncrementNetSpruce { get; set; }
    public float? MeanAnnualIncrementNetTotal { get; set; }
    public long ResultGuid { get; set; }
    /// <summary>
    /// Both percentage columns are single-precision floats keeping about seven significant digits,
    /// so 12.345678 comes back as about 12.34568.
    /// </summary>
    public float? ValueGrowthPercentage { get; set; }
    public float? VolumeGrowthPercentage { get; set; }
}
