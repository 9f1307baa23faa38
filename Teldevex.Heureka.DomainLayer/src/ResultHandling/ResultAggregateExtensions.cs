/*
 * Gathers the entities of many result aggregates into one list per result table and bulk-copies
 * each list to the result database, and fills one table entity of a single aggregate from a source
 * object. InsertTableData works on one aggregate: it picks the entity for a table by name and
 * copies property values into it through paired mappers. Single-row categories are created lazily
 * on the aggregate and then reused, so repeated calls for the same table write into the same
 * entity. BulkInsertResultAggregates later reads those same aggregate members, writing result rows
 * first and then every category table in a fixed order.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Database;
using Teldevex.Heureka.BaseLayer.Database.BulkOperations;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using System.Diagnostics;
using System.Reflection;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// Extension methods over ResultAggregate collections and single aggregates; the class holds no
    /// state of its own.
    /// </summary>
    internal static class ResultAggregateExtensions
    {
        /// <summary>
        /// Flattens the aggregates table by table, so each table needs one bulk copy for the whole
        /// batch rather than one per aggregate. With 500 aggregates, each list starts with room for
        /// 500 entries, and only the multi-row lists can grow past that.
        /// </summary>
        public static void BulkInsertResultAggregates(this ICollection<ResultAggregate> aggregates, DbBulkOperation dbBulk)
        {
            // Sized to the aggregate count because each aggregate gives at most one row to every
            // single-row category.
            List<ResultEntity> allResultsEntities = new (aggregates.Count);
            List<AlternativeSummaryDataEntity> allAlternativeSummaryDataEntities = new (aggregates.Count);
            List<BiomassDataEntity> allBiomassDataEntities = new (aggregates.Count);
            List<CarbonAndNitrogenDataEntity> allCarbonAndNitrogenDataEntities = new (aggregates.Count);
            List<DamageRiskDataEntity> allDamageRiskDataEntities = new (aggregates.Count);
            List<DeadwoodDataEntity> allDeadwoodDataEntities = new (aggregates.Count);
            List<DiameterClassCuttingsDataEntity> allDiameterClassCuttingsDataEntities = new (aggregates.Count);
            List<EvenAgedResultEntity> allEvenAgedResultEntities = new (aggregates.Count);
            List<ForestDataResultEntity> allForestDataResultEntities = new (aggregates.Count);
            List<ForestDomainDataEntity> allForestDomainDataEntities = new (aggregates.Count);
            List<GrowthDataEntity> allGrowthDataEntities = new (aggregates.Count);
            List<HarvestedWoodProductEntity> allHarvestedWoodProductEntities = new (aggregates.Count);
            List<LandUseDataEntity> allLandUseDataEntities = new (aggregates.Count);
            List<MortalityDataEntity> allMortalityDataEntities = new (aggregates.Count);
            List<MortalityPerDiameterClassEntity> allMortalityPerDiameterClassEntities = new (aggregates.Count);
            List<RecreationDataEntity> allRecreationDataEntities = new (aggregates.Count);
            List<SpeciesDataEntity> allSpeciesDataEntities = new (aggregates.Count);
            List<StatisticsDataEntity> allStatisticsDataEntities = new (aggregates.Count);
            List<TreatmentDataEntity> allTreatmentDataEntities = new (aggregates.Count);
            List<UserResultDataEntity> allUserResultData = new (aggregates.Count);
            List<ValueDataEntity> allValueDataEntities = new (aggregates.Count);

            // Single-row categories go through AddIfNotNull, while MortalityPerDiameterClass,
            // StatisticsData, TreatmentData and ValueData are appended whole with AddRange. Those
            // four collections must be non-null, since List.AddRange throws on null.
            foreach (ResultAggregate r in aggregates)
            {
                // Added unconditionally, so the batch yields exactly one result row per aggregate.
                allResultsEntities.Add(r.SimulationResult);
                allAlternativeSummaryDataEntities.AddIfNotNull(r.AlternativeSummaryData);
                allBiomassDataEntities.AddIfNotNull(r.BiomassData);
                allCarbonAndNitrogenDataEntities.AddIfNotNull(r.CarbonAndNitrogenData);
                allDamageRiskDataEntities.AddIfNotNull(r.DamageRiskData);
                allDeadwoodDataEntities.AddIfNotNull(r.DeadwoodData);
                allDiameterClassCuttingsDataEntities.AddIfNotNull(r.DiameterClassCuttingsData);
                allEvenAgedResultEntities.AddIfNotNull(r.EvenAgedResult);
                allForestDataResultEntities.AddIfNotNull(r.ForestDataResult);
                allForestDomainDataEntities.AddIfNotNull(r.ForestDomainData);
                allGrowthDataEntities.AddIfNotNull(r.GrowthData);
                allHarvestedWoodProductEntities.AddIfNotNull(r.HarvestedWoodProduct);
                allLandUseDataEntities.AddIfNotNull(r.LandUseData);
                allMortalityDataEntities.AddIfNotNull(r.MortalityData);
                allMortalityPerDiameterClassEntities.AddRange(r.MortalityPerDiameterClass);
                allRecreationDataEntities.AddIfNotNull(r.RecreationData);
                allSpeciesDataEntities.AddIfNotNull(r.SpeciesData);
                allStatisticsDataEntities.AddRange(r.StatisticsData);
                allTreatmentDataEntities.AddRange(r.TreatmentData);
                allUserResultData.AddIfNotNull(r.UserResultData);
                allValueDataEntities.AddRange(r.ValueData);
            }

            // Result rows are copied before the category tables, whose rows carry the ResultGuid
            // of their result; each table is copied in its own call.
            ResultDb.BulkCopyTableToDb(dbBulk, allResultsEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allAlternativeSummaryDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allBiomassDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allCarbonAndNitrogenDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allDamageRiskDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allDeadwoodDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allDiameterClassCuttingsDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allEvenAgedResultEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allForestDataResultEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allForestDomainDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allGrowthDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allHarvestedWoodProductEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allLandUseDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allMortalityDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allMortalityPerDiameterClassEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allRecreationDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allSpeciesDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allStatisticsDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allTreatmentDataEntities);
            ResultDb.BulkCopyTableToDb(dbBulk, allUserResultData);
            ResultDb.BulkCopyTableToDb(dbBulk, allValueDataEntities);
        }

        /// <summary>
        /// Fills the entity of one category of this aggregate from valueObject. propertyMapper and
        /// propertyInfos are parallel arrays: the mapper at index i receives the value read through
        /// the property at index i. propertyMapper must therefore be at least as long as
        /// propertyInfos, or indexing it throws outside the guarded block.
        /// </summary>
        public static void InsertTableData(this ResultAggregate result, Type table, object valueObject, ColumnMapper[] propertyMapper, PropertyInfo[] propertyInfos, int? rowNo = null)
        {
            // Chooses the entity by table.Name, which does not always match the aggregate member.
            // For example, "DeadWoodData" maps to DeadwoodData, "EvenAgedData" to EvenAgedResult,
            // and "HarvestedWoodProducts" to HarvestedWoodProduct. Single-row categories use ??=,
            // so only the first call creates the entity and stamps it with the aggregate's
            // ResultGuid. The four collection categories call CreateAndInsert with an initializer
            // that sets ResultGuid, and the returned entity is the one filled. Any other name
            // throws UnreachableException.
            object tableEntity = table.Name switch
            {
                "AlternativeSummaryData" => result.AlternativeSummaryData ??= new AlternativeSummaryDataEntity { ResultGuid = result.ResultGuid },
                "BiomassData" => result.BiomassData ??= new BiomassDataEntity { ResultGuid = result.ResultGuid },
                "CarbonAndNitrogenData" => result.CarbonAndNitrogenData ??= new CarbonAndNitrogenDataEntity { ResultGuid = result.ResultGuid },
                "DamageRiskData" => result.DamageRiskData ??= new DamageRiskDataEntity { ResultGuid = result.ResultGuid },
                "DeadWoodData" => result.DeadwoodData ??= new DeadwoodDataEntity { ResultGuid = result.ResultGuid },
                "DiameterClassCuttingsData" => result.DiameterClassCuttingsData ??= new DiameterClassCuttingsDataEntity { ResultGuid = result.ResultGuid },
                "EvenAgedData" => result.EvenAgedResult ??= new EvenAgedResultEntity { ResultGuid = result.ResultGuid },
                "ForestData" => result.ForestDataResult ??= new ForestDataResultEntity { ResultGuid = result.ResultGuid },
                "ForestDomainData" => result.ForestDomainData ??= new ForestDomainDataEntity { ResultGuid = result.ResultGuid },
                "GrowthData" => result.GrowthData ??= new GrowthDataEntity { ResultGuid = result.ResultGuid },
                "HarvestedWoodProducts" => result.HarvestedWoodProduct ??= new HarvestedWoodProductEntity { ResultGuid = result.ResultGuid },
                "LandUseData" => result.LandUseData ??= new LandUseDataEntity { ResultGuid = result.ResultGuid },
                "MortalityData" => result.MortalityData ??= new MortalityDataEntity { ResultGuid = result.ResultGuid },
                "MortalityPerDiameterClassData" => result.MortalityPerDiameterClass.CreateAndInsert(e => { e.ResultGuid = result.ResultGuid; }),
                "RecreationData" => result.RecreationData ??= new RecreationDataEntity { ResultGuid = result.ResultGuid },
                "SpeciesData" => result.SpeciesData ??= new SpeciesDataEntity { ResultGuid = result.ResultGuid },
                "StatisticsData" => result.StatisticsData.CreateAndInsert(e => { e.ResultGuid = result.ResultGuid; }),
                "TreatmentData" => result.TreatmentData.CreateAndInsert(e => { e.ResultGuid = result.ResultGuid; }),
                "UserResultData" => result.UserResultData ??= new UserResultDataEntity { ResultGuid = result.ResultGuid },
                "ValueData" => result.ValueData.CreateAndInsert(e => { e.ResultGuid = result.ResultGuid; }),
                _ => throw new UnreachableException()
            };

            // RowNo is set by reflection only when a row number is given and the entity type has a
            // RowNo property; otherwise the step is skipped. For example, rowNo 3 on an entity
            // with RowNo sets it to 3.
            if (rowNo is not null)
            {
                tableEntity.GetType().GetProperty("RowNo")?.SetValue(tableEntity, rowNo);
            }

            // The loop runs over propertyInfos, so any extra mappers beyond its length are never
            // used.
            for (int i = 0; i < propertyInfos.Length; i++)
            {
                var mapper = propertyMapper[i];
                var propInfo = propertyInfos[i];

                // A failure while reading a property or setting a column is passed on to the
                // caller, so the remaining columns are not filled.
                try
                {
                    var value = propInfo.GetValue(valueObject);
                    mapper.SetParameter(tableEntity, value);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
    }
}
