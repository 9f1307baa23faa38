/*
 * Fills result-database optimization rows from domain objects and removes a simulation's
 * optimization data. Both FromDomain overloads overwrite the given entity in place and return it,
 * so a call can be chained on a new entity. The first builds a placeholder row from a simulation
 * alone, and the second copies an IOptimization. DeleteOptimizationResultsFromSimulation issues
 * two set-based deletes inside one transaction.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions.ResultDatabase;

internal static class OptimizationEntityExtensions
{
    /// <summary>
    /// Convert from domain layer to result_db entity
    /// NB! We are only saving pre MP project to the database in this version of Heureka
    /// </summary>
    /// <param name="entity"></param>
    /// <param name="simulation"></param>
    /// <param name="optimizationGuid"></param>
    /// <param name="optimizationName"></param>
    /// <returns></returns>
    public static OptimizationEntity FromDomain(this OptimizationEntity entity, Simulation simulation, Guid optimizationGuid, string optimizationName)
    {
        entity.OptimizationGuid = optimizationGuid;
        entity.SimulationGuid = simulation.SimulationGuid;
        // With no optimization model, the descriptive and solver fields get fixed values: number
        // 0, model names "None", status "OPTIMAL", and zero counts, gap and time.
        entity.OptimizationNo = 0;
        entity.Description = optimizationName;
        entity.ModelName = "None";
        entity.ModelFileName = "None";
        // DateTime.Now records local time, whereas the other overload takes the optimization's own
        // date.
        entity.Date = DateTime.Now;
        entity.OptimizationGuid = optimizationGuid;
        entity.ProblemType = 0;
        entity.NoConstraints = 0;
        entity.NoVariables = 0;
        entity.OptimizationStatus = "OPTIMAL";
        entity.MipGap = 0;
        entity.MipGapRelative = false;
        entity.SolutionTime = 0;
        // The objective value and the NPV both come from the simulation's NPVSum, with
        // ObjFuncValue going through ToFloat and NPV through ToNullableFloat.
        entity.ObjFuncValue = simulation.NPVSum.ToFloat();
        entity.NPV = simulation.NPVSum.ToNullableFloat();
        return entity;
    }

    public static OptimizationEntity FromDomain(this OptimizationEntity entity, Simulation simulation, IOptimization optimization)
    {
        entity.OptimizationGuid = optimization.Guid;
        entity.SimulationGuid = simulation.SimulationGuid;
        entity.OptimizationNo = optimization.OptimizationNo;
        entity.Description = optimization.Description;
        entity.Date = optimization.OptimizationDate;
        entity.OptimizationGuid = optimization.Guid;
        entity.ProblemType = optimization.ProblemType;
        entity.NoConstraints = optimization.NumberOfConstraints;
        entity.NoVariables = optimization.NumberOfVariables;
        entity.OptimizationStatus = optimization.OptimizationStatus;
        entity.MipGap = optimization.MipGap.ToNullableFloat();
        entity.MipGapRelative = optimization.MipGapRelative;
        entity.SolutionTime = optimization.SolutionTime;
        entity.ModelName = optimization.ModelName;
        entity.ModelFileName = optimization.ModelFileName;
        entity.ObjFuncValue = optimization.ObjFuncValue.ToNullableFloat();
        entity.NPV = optimization.NPV.ToNullableFloat();
        return entity;
    }

    /// <summary>
    /// Delete all optimization results for a Simulation from the result_db 
    /// </summary>
    /// <param name="context"></param>
    /// <param name="optimizationGuid"></param>
    internal static void DeleteOptimizationResultsFromSimulation(this ResultDbContext context, Guid optimizationGuid)
    {
        using var transaction = context.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
        try
        {
            // ExecuteDelete sends a DELETE at once, without loading rows or touching the change
            // tracker. Both statements compare the passed Guid to SimulationGuid, and result rows
            // are removed before the optimization rows.
            context.OptimizationResults.Where(optimizationResult => optimizationResult.SimulationGuid == optimizationGuid).ExecuteDelete();
            context.Optimizations.Where(optimizationResult => optimizationResult.SimulationGuid == optimizationGuid).ExecuteDelete();
            transaction.Commit();
        }
        catch
        {
            // A failure in either delete rolls both back, and the exception is then rethrown. The
            // using declaration disposes the transaction on every path.
            transaction.Rollback();
            throw;
        }
    }
}
