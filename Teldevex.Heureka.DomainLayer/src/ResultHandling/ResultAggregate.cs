/*
 * Groups all stored result records belonging to one simulation result under a single object.
 * Categories that have at most one record are nullable properties that stay null when no record
 * exists. Categories that may have several records are lists. ResultGuid forwards to the wrapped
 * ResultEntity, so an aggregate can be keyed by that entity's identifier.
 */
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
  internal record ResultAggregate(ResultEntity SimulationResult)
  {
    public AlternativeSummaryDataEntity? AlternativeSummaryData { get; set; }
    public BiomassDataEntity? BiomassData { get; set; }
    public CarbonAndNitrogenDataEntity? CarbonAndNitrogenData { get; set; }
    public DamageRiskDataEntity? DamageRiskData { get; set; }
    public DeadwoodDataEntity? DeadwoodData { get; set; }
    public DiameterClassCuttingsDataEntity? DiameterClassCuttingsData { get; set; }
    public EvenAgedResultEntity? EvenAgedResult { get; set; }
    public ForestDataResultEntity? ForestDataResult { get; set; }
    public ForestDomainDataEntity? ForestDomainData { get; set; }
    public GrowthDataEntity? GrowthData { get; set; }
    public HarvestedWoodProductEntity? HarvestedWoodProduct { get; set; }
    public LandUseDataEntity? LandUseData { get; set; }
    public MortalityDataEntity? MortalityData { get; set; }
    /// <summary>
    /// Lists start empty rather than null, so callers can add records without first creating the
    /// list.
    /// </summary>
    public List<MortalityPerDiameterClassEntity> MortalityPerDiameterClass { get; set; } = new();
    public RecreationDataEntity? RecreationData { get; set; }
    public SpeciesDataEntity? SpeciesData { get; set; }
    public List<StatisticsDataEntity> StatisticsData { get; set; } = new();
    public List<TreatmentDataEntity> TreatmentData { get; set; } = new();
    public UserResultDataEntity? UserResultData { get; set; }
    public List<ValueDataEntity> ValueData { get; set; } = new();

    /// <summary>
    /// Read from SimulationResult on every access, so it always matches the wrapped entity.
    /// </summary>
    public long ResultGuid => SimulationResult.ResultGuid;
  }
}
