/*
 * The per-table delete of InitialStateDeleter: the initial-state rows of one table whose
 * TreatmentUnitGuid is in the list, in one DELETE statement, then a progress report; a cancel
 * asked for by a progress handler stops before the next table (DoWork rolls back).
 */
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;

public partial class InitialStateDeleter
{
    private void deleteRowsFromTable<T>(ForestDbContext context, IList<Guid> treatmentUnitGuids) where T : class
    {
        _cts.Token.ThrowIfCancellationRequested();
        context.Set<T>().Where(row => treatmentUnitGuids.Contains(EF.Property<Guid>(row, "TreatmentUnitGuid"))).ExecuteDelete();
        OnProgressChanged();
    }
}
