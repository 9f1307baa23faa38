/*
 * Holds two process-wide registries that pair each domain data class with the database entity it
 * is stored as, one for simulation results and one for the initial forest state. Each registry is
 * built through Lazy on the first read of its property, which runs every map's Configure once and
 * caches the builders for all later callers. The same domain class often appears in both, bound to
 * a different entity: BiomassData maps to BiomassDataEntity for results and to
 * InitialState_BiomassData for the initial state. Lookups fetch a map by the exact domain and
 * entity type pair, so a pair not registered here cannot be resolved.
 */
using System;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ResultDatabase;
using Teldevex.Heureka.DomainLayer.Biomass;
using Teldevex.Heureka.DomainLayer.CarbonAndNitrogen;
using Teldevex.Heureka.DomainLayer.DeadWoodModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.LandUse;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.EcosystemServices;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Statistics;
using Teldevex.Heureka.DomainLayer.UserDefined;
using Teldevex.Heureka.DomainLayer.UserMortality;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;
using HarvestedWoodProducts = Teldevex.Heureka.DomainLayer.HarvestedWoodProducts.HarvestedWoodProducts;

public static class DatabaseEntityMapping
{
    /// <summary>
    /// Lazy in its default thread-safety mode builds the registry at most once, even when several
    /// threads read ResultMapperRegistry together. Registering a pair twice would keep only the
    /// later map, because MapperRegistry overwrites by key.
    /// </summary>
    private static readonly Lazy<MapperRegistry> _resultMapperRegistry = new(() => new MapperRegistry()
        .Register<AlternativeSummaryData, AlternativeSummaryDataEntity>(new AlternativeSummaryDataResultEntityMap())
        .Register<BiomassData, BiomassDataEntity>(new BiomassDataResultEntityMap())
        .Register<CarbonAndNitrogenData, CarbonAndNitrogenDataEntity>(new CarbonAndNitrogenDataResultEntityMap())
        .Register<DamageRiskData, DamageRiskDataEntity>(new DamageRiskEntityMap())
        .Register<DeadWoodData, DeadwoodDataEntity>(new DeadWoodDataResultEntityMap())
        .Register<DiameterClassCuttingsData, DiameterClassCuttingsDataEntity>(new DiameterClassCuttingsDataResultEntityMap())
        .Register<EvenAgedData, EvenAgedResultEntity>(new EvenAgedDataResultEntityMap())
        .Register<ForestData, ForestDataResultEntity>(new ForestDataResultEntityMap())
        .Register<ForestDomainData, ForestDomainDataEntity>(new ForestDomainDataResultEntityMap())
        .Register<GrowthData, GrowthDataEntity>(new GrowthDataResultEntityMap())
        .Register<HarvestedWoodProducts, HarvestedWoodProductEntity>(new HarvestedWoodProductDataResultEntityMap())
        .Register<LandUseData, LandUseDataEntity>(new LandUseDataResultEntityMap())
        .Register<MortalityData, MortalityDataEntity>(new MortalityDataResultEntityMap())
        .Register<MortalityPerDiameterClassData, MortalityPerDiameterClassEntity>(new MortalityPerDiameterClassDataResultEntityMap())
        .Register<RecreationData, RecreationDataEntity>(new RecreationDataResultEntityMap())
        .Register<SiteData, SiteDataResultEntity>(new SiteDataResultEntityMap())
        .Register<SpeciesData, SpeciesDataEntity>(new SpeciesDataResultEntityMap())
        .Register<StandObjectData, StandObjectResultEntity>(new StandObjectDataResultEntityMap())
        .Register<StatisticsData, StatisticsDataEntity>(new StatisticsDataResultEntityMap())
        .Register<TreatmentData, TreatmentDataEntity>(new TreatmentDataResultEntityMap())
        .Register<TreatmentUnitExternalData, TreatmentUnitExternalDataEntity>(new TreatmentUnitExternalDataEntityMap())
        .Register<TreatmentUnit, TreatmentUnitResultEntity>(new TreatmentUnitResultEntityMap())
        .Register<UserResultData, UserResultDataEntity>(new UserResultDataResultEntityMap())
        .Register<ValueData, ValueDataEntity>(new ValueDataResultEntityMap())
    );

    /// <summary>
    /// The first read constructs and configures every result map. An exception thrown inside a
    /// map's Configure surfaces here, and Lazy caches it, so it is rethrown on every later read.
    /// </summary>
    public static MapperRegistry ResultMapperRegistry { get => _resultMapperRegistry.Value; }

    /// <summary>
    /// Every type pair that InitialStateDatabaseTableMapping dispatches to must be registered here,
    /// or its GetMap call throws KeyNotFoundException. PredictionUnit is included for the per-row
    /// lookups there.
    /// </summary>
    private static readonly Lazy<MapperRegistry> _initialStateMapperRegistry = new(() => new MapperRegistry()
        .Register<BiomassData, InitialState_BiomassData>(new InitialStateBiomassDataMap())
        .Register<CarbonAndNitrogenData, InitialState_CarbonAndNitrogenData>(new InitialStateCarbonAndNitrogenDataMap())
        .Register<DamageRiskData, InitialState_DamageRiskData>(new InitialStateDamageRiskDataMap())
        .Register<DeadWoodData, InitialState_DeadWoodData>(new InitialStateDeadWoodDataMap())
        .Register<EvenAgedData, InitialState_EvenAgedData>(new InitialStateEvenAgedDataMap())
        .Register<ForestData, InitialState_ForestData>(new InitialStateForestDataMap())
        .Register<LandUseData, InitialState_LandUseData>(new InitialStateLandUseDataMap())
        .Register<PredictionUnit, InitialState_PredictionUnit>(new InitialStatePredictionUnitMap())
        .Register<RecreationData, InitialState_RecreationData>(new InitialStateRecreationDataMap())
        .Register<SiteData, InitialState_SiteData>(new InitialStateSiteDataMap())
        .Register<SpeciesData, InitialState_SpeciesData>(new InitialStateSpeciesDataMap())
        .Register<StatisticsData, InitialState_StatisticsData>(new InitialStateStatisticsDataMap())
        .Register<TreatmentUnit, InitialState_TreatmentUnit>(new InitialStateTreatmentUnitMap())
    );
    public static MapperRegistry InitialStateMapperRegistry { get => _initialStateMapperRegistry.Value; }
}
