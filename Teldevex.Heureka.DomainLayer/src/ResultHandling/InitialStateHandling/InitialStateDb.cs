/*
 * Writes one computed initial state into the forest database as a single transaction.
 * SaveSimulation opens its own context from DbInfo and bulk-inserts the treatment-unit,
 * prediction-unit and site-data rows. It then inserts each non-empty result list according to its
 * element type, raising the simulation's saved event after every list so a listener can stop the
 * save. Only a run that reaches the end commits; a cancel or any exception leaves nothing written.
 */
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.BulkOperations;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

public class InitialStateDb
{
    private readonly Guid _projectGuid;

    internal InitialStateDb(DBInfo targetDb, Guid projectGuid)
    {
        _projectGuid = projectGuid;
        DbInfo = targetDb;
    }


    internal DBInfo DbInfo { get; }


    /// <summary>
    /// Each value in results must be exactly one of the List&lt;T&gt; types handled by the switch
    /// below, because the switch dispatches on the list's runtime type; any other list type makes
    /// the whole save fail.
    /// </summary>
    internal void SaveSimulation(InitialState simulation,
        IReadOnlyDictionary<Type, System.Collections.IList> results,
        List<InitialState_SiteData> siteDataTable,
        List<InitialState_PredictionUnit> predictionUnitTable,
        List<InitialState_TreatmentUnit> treatmentUnitTable)
    {
        using var forestDbContext = DbInfo.CreateForestContext();
        using var transaction = forestDbContext.Database.BeginTransaction();
        var bulk = DbBulkOperation.Create(forestDbContext);
        try
        {
            bulk.BulkInsert(treatmentUnitTable);
            bulk.BulkInsert(predictionUnitTable);
            bulk.BulkInsert(siteDataTable);

            foreach (var resultTable in results)
            {
                // Empty lists are skipped before the progress event, so listeners are notified
                // only for lists that actually produced inserts.
                if (resultTable.Value.Count == 0) continue;
                switch (resultTable.Value)
                {
                    case List<InitialState_StatisticsData> statistics:
                        bulk.BulkInsert(statistics);
                        break;
                    case List<InitialState_RecreationData> recreation:
                        bulk.BulkInsert(recreation);
                        break;
                    case List<InitialState_EvenAgedData> evenAged:
                        bulk.BulkInsert(evenAged);
                        break;
                    case List<InitialState_LandUseData> landUse:
                        bulk.BulkInsert(landUse);
                        break;
                    case List<InitialState_DamageRiskData> damageRisk:
                        bulk.BulkInsert(damageRisk);
                        break;
                    case List<InitialState_ForestData> forest:
                        bulk.BulkInsert(forest);
                        break;
                    case List<InitialState_SpeciesData> species:
                        bulk.BulkInsert(species);
                        break;
                    case List<InitialState_DeadWoodData> deadWood:
                        bulk.BulkInsert(deadWood);
                        break;
                    case List<InitialState_CarbonAndNitrogenData> carbonAndNitrogen:
                        bulk.BulkInsert(carbonAndNitrogen);
                        break;
                    case List<InitialState_BiomassData> biomass:
                        bulk.BulkInsert(biomass);
                        break;
                    // This throw happens inside the try, so the catch rolls back every insert
                    // already made and rethrows the exception.
                    default:
                        throw new UnreachableException($"Unexpected table: {resultTable.Key}");
                }

                var cancelArgs = new CancelEventArgs(false);
                simulation.OnTreatmentProgramSaved(cancelArgs);
                // Returning here skips Commit, and disposing the uncommitted transaction at the
                // end of the method discards all rows inserted so far.
                if (cancelArgs.Cancel) return;
            }

            transaction.Commit();
        }
        catch
        {
            transaction.Rollback();
            throw;
        }
    }
}
