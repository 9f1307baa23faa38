/*
 * A row of the result database (EF Core entity); its members are the ones the program reads and writes.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;

/// <summary>
/// Hub of the result tables: each Result...Data member below is a separate table whose ResultGuid
/// points back to this row. The row belongs to one simulation through SimulationGuid, and to one
/// treatment unit through the pair SimulationGuid and TreatmentUnitGuid.
/// </summary>
public class ResultEntity
{
    public int AlternativeNo { get; set; }
    public int Generation { get; set; }
    public int Period { get; set; }
    public float? PeriodYear { get; set; }
    /// <summary>
    /// In these single-row tables, each dependent uses this result's ResultGuid as its own key, so
    /// there is at most one row per table. Null means no row was stored or none was loaded.
    /// </summary>
    public virtual AlternativeSummaryDataEntity? ResultAlternativeSummaryData { get; set; }
    public virtual BiomassDataEntity? ResultBiomassData { get; set; }
    public virtual CarbonAndNitrogenDataEntity? ResultCarbonAndNitrogenData { get; set; }
    public virtual DamageRiskDataEntity? ResultDamageRiskData { get; set; }
    public virtual DeadwoodDataEntity? ResultDeadWoodData { get; set; }
    /// <summary>
    /// These multi-row tables are keyed by ResultGuid plus RowNo. Each list starts empty, so a new
    /// result can be filled without a null check.
    /// </summary>
    public virtual List<DiameterClassCuttingsDataEntity> ResultDiameterClassCuttingsData { get; set; } = [];
    public virtual EvenAgedResultEntity? ResultEvenAgedData { get; set; }
    public virtual ForestDataResultEntity? ResultForestData { get; set; }
    public virtual ForestDomainDataEntity? ResultForestDomainData { get; set; }
    public virtual GrowthDataEntity? ResultGrowthData { get; set; }
    public long ResultGuid { get; set; }
    public virtual HarvestedWoodProductEntity? ResultHarvestedWoodProduct { get; set; }
    public virtual LandUseDataEntity? ResultLandUseData { get; set; }
    public virtual MortalityDataEntity? ResultMortalityData { get; set; }
    public virtual List<MortalityPerDiameterClassEntity> ResultMortalityPerDiameterClassData { get; set; } = [];
    public virtual RecreationDataEntity? ResultRecreationData { get; set; }
    public virtual SpeciesDataEntity? ResultSpeciesData { get; set; }
    public virtual StatisticsDataEntity? ResultStatisticsData { get; set; }
    public virtual List<TreatmentDataEntity> ResultTreatmentData { get; set; } = [];
    public virtual UserResultDataEntity? ResultUserResultData { get; set; }
    public virtual List<ValueDataEntity> ResultValueData { get; set; } = [];
    public virtual SimulationEntity? Simulation { get; set; }
    /// <summary>
    /// Both foreign keys use this member, so the treatment unit is looked up within this same
    /// simulation. A result therefore cannot point at another simulation's unit.
    /// </summary>
    public Guid SimulationGuid { get; set; }
    public int TreatmentSystem { get; set; }
    public virtual TreatmentUnitResultEntity? TreatmentUnit { get; set; }
    public Guid TreatmentUnitGuid { get; set; }
}
