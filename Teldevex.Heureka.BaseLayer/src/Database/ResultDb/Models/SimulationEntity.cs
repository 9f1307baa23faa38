/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

/// <summary>
/// Root row of one simulation, keyed by SimulationGuid. Its optimizations, results and treatment
/// units reference it through SimulationGuid, and the required links delete them along with it.
/// </summary>
public class SimulationEntity
{
    public string? AreaDescription { get; set; }
    public decimal? DiscountRate { get; set; }
    public int? MonteCarloIndex { get; set; }
    /// <summary>
    /// This is a plain column; ResultDbContext configures no relationship for it.
    /// </summary>
    public Guid? MonteCarloParentSimulation { get; set; }
    public int MonteCarloType { get; set; }
    public int? NoOfPlanningPeriods { get; set; }
    public virtual List<OptimizationEntity> Optimizations { get; set; } = [];
    public bool? PeriodMidPoint { get; set; }
    public string? ProjectDescription { get; set; }
    /// <summary>
    /// ProjectGuid is nullable, so the link to ProjectEntity.Simulations is optional and a
    /// simulation can be stored without a project.
    /// </summary>
    public Guid? ProjectGuid { get; set; }
    public int? RandomSeed { get; set; }
    public int? ReferenceYear { get; set; }
    public string? ReportData { get; set; }
    public int? ResultsCount { get; set; }
    public DateTime? SimDate { get; set; }
    public int? SimNo { get; set; }
    public string? SimulationDescription { get; set; }
    public Guid SimulationGuid { get; set; }
    public int SimulationType { get; set; }
    public int? StartYear { get; set; }
    public virtual List<ControlCategoryEntity> Controlcategories { get; set; } = [];
    public virtual List<ForestDomainEntity> Forestdomains { get; set; } = [];
    public virtual List<ResultEntity> Results { get; set; } = [];
}
