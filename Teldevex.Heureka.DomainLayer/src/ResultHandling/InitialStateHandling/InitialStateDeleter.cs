/*
 * Removes the stored initial state for a fixed set of treatment units as a background operation.
 * The constructor copies the unit ids once. DoWork announces the step through StatusChanged and
 * returns quietly if the result database cannot be reached. Otherwise it deletes from every
 * initial-state table inside one transaction, so either all tables lose the units' rows or none
 * do. A failure is rolled back and rethrown as a HeurekaDBErrorException.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.BulkOperations;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using Teldevex.Heureka.BaseLayer.Database.ConnectionValidation;


namespace Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

public partial class InitialStateDeleter : ILongRunningOperation, IBackgroundOperation
{
    private CancellationTokenSource _cts = new CancellationTokenSource();

    private readonly DBInfo _resultDb;
    private readonly List<Guid> _treatmentUnitGuids;
    /// <summary>
    /// The initial-state tables deleteInitialStatesFromTables deletes from, one progress step each.
    /// </summary>
    private const int NumberOfTables = 13;



    public InitialStateDeleter(DBInfo resultDb, IEnumerable<Guid> treatmentUnitGuids)
    {
        _resultDb = resultDb;
        // ToList takes a copy, so later changes to the caller's sequence do not alter which units
        // are deleted.
        _treatmentUnitGuids = treatmentUnitGuids.ToList();
    }

    /// <summary>
    /// Every table call receives the same context and id list, so all the deletions run inside the
    /// transaction that DoWork opened on that context.
    /// </summary>
    private void deleteInitialStatesFromTables(ForestDbContext context, IList<Guid> treatmentUnitGuids)
    {
        deleteRowsFromTable<InitialState_SiteData>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_ForestData>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_SpeciesData>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_BiomassData>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_DeadWoodData>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_EvenAgedData>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_CarbonAndNitrogenData>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_RecreationData>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_PredictionUnit>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_TreatmentUnit>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_StatisticsData>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_LandUseData>(context, treatmentUnitGuids);
        deleteRowsFromTable<InitialState_DamageRiskData>(context, treatmentUnitGuids);
    }

    private void OnProgressChanged()
    {
        // With no subscribers, no cancel arguments are built and the token source is left
        // untouched.
        if (ProgressChanged == null) return;
        var cancelargs = new CancelEventArgs();
        ProgressChanged?.Invoke(this, cancelargs);

        // Handlers share one CancelEventArgs and the flag is read after all of them have run, so a
        // later handler can clear a Cancel set by an earlier one.
        if (cancelargs.Cancel)
        {
            _cts.Cancel();
        }
    }

    /// <summary>
    /// The whole deletion is reported as a single big step.
    /// </summary>
    public int NumberOfBigSteps { get { return 1; } }


    public event EventHandler<StatusEventArgs>? StatusChanged;

    public event CancelEventHandler? ProgressChanged;
    /// <summary>
    /// The accessors store nothing, so handlers added to WorkChanged are dropped and the event is
    /// never raised.
    /// </summary>
    public event CancelEventHandler? WorkChanged
    {
        add
        {
        }
        remove
        {
        }
    }


    public void DoWork()
    {
        if(StatusChanged!=null)
        {
            StatusChanged(this, new StatusEventArgs($"Deleting Initial State...", NumberOfTables));
        }

        // A database that does not exist counts as nothing to delete: the method returns without
        // opening a context or raising an error.
        if (ConnectionValidator.Create(_resultDb.Provider, _resultDb.ConnectionString).Exists() == false)
        {
            return;
        }

        using var forestContext = _resultDb.CreateForestContext();
        using var transaction = forestContext.Database.BeginTransaction();

        try
        {
            deleteInitialStatesFromTables(forestContext, _treatmentUnitGuids);
            transaction.Commit();
        }
        catch (Exception e)
        {
            transaction.Rollback();
            throw new HeurekaDBErrorException("Delete of Initial State failed", e);
        }
        finally
        {
            // Runs after both commit and failure; the source is renewed for reuse only if no
            // cancellation was requested on it (CancellationTokenSource.TryReset is not in net48).
            if (!_cts.IsCancellationRequested) _cts = new CancellationTokenSource();
        }
    }
}
