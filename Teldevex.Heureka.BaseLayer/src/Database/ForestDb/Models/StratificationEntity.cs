/*
 * A row of the forest database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

/// <summary>
/// Holds the settings of one stratification: sampling parameters, a random seed and a total sample
/// target, the stand register it uses, optional contingency tables for plot count and plot radius,
/// and its domains as a child list.
/// </summary>
public class StratificationEntity
{
    public Guid StratificationGuid { get; set; }
    public string Description { get; set; } = null!;
    public DateTime CreatedDate { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime ModifiedDate { get; set; }
    public string? ModifiedBy { get; set; }
    public int MaxAreaProportion { get; set; }
    public double P1 { get; set; }
    public double P3 { get; set; }
    public int AvgSampleTreesOnPlot { get; set; }
    /// <summary>
    /// PlantPlotRadius is double? here but double in StratumStandObjectEntity, so copying it there
    /// needs .Value or a default for null.
    /// </summary>
    public double? PlantPlotRadius { get; set; }
    /// <summary>
    /// Description and the two StandardError strings use null! only to quiet nullable warnings, so
    /// a new object starts with them null.
    /// </summary>
    public string StandardErrorPropertyName { get; set; } = null!;
    public string StandardErrorSpecies { get; set; } = null!;
    public int? RandomSeed { get; set; }
    public int? DesiredTotalNoOfSamples { get; set; }
    public int? StandRegisterId { get; set; }
    public Guid? NoOfPlotsTableGuid { get; set; }
    public Guid? PlotRadiusTableGuid { get; set; }
    /// <summary>
    /// Both tables are optional and stay null unless loaded. Their Guids above are nullable too.
    /// </summary>
    public virtual ContingencyTableEntity? NoOfPlotsTable { get; set; }
    public virtual ContingencyTableEntity? PlotRadiusTable { get; set; }
    public virtual List<StratificationDomainEntity> StratificationDomains { get; set; } = [];
}
