/*
 * Fills a result-database row with an optimization result's treatment unit, alternative number and
 * proportion under the given optimization and simulation Guids. It writes onto the passed entity
 * and returns it for chaining.
 */
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;

internal static class OptimizationResultEntityExtensions
{
    /// <summary>
    /// Convert from domain layer to result_db entity
    /// NB! We are only saving pre MP project to the database in this version of Heureka
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="optimizationResult"></param>
    /// <param name="optimizationGuid"></param>
    /// <param name="simulationGuid"></param>
    /// <returns></returns>
    public static OptimizationResultEntity FromDomain(this OptimizationResultEntity entity, IOptimizationResult optimizationResult, Guid optimizationGuid, Guid simulationGuid)
    {
        entity.OptimizationGuid = optimizationGuid;
        entity.SimulationGuid = simulationGuid;
        entity.TreatmentUnitGuid = optimizationResult.TreatmentUnitGUID;
        entity.AlternativeNo = optimizationResult.AlternativeNo;
        // Proportion goes through ToFloat, so the stored value is a non-nullable float. The two
        // Guids come from the caller, not from the result.
        entity.Proportion = optimizationResult.Proportion.ToFloat();
        return entity;

    }
}
