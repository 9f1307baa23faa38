/*
 * Deletes one simulation from the result database inside a single read-committed transaction, and
 * for a Monte Carlo header also its child runs. It reports progress per run and lets a
 * ProgressChanged handler cancel. After the rows are gone it deletes the project row if no
 * simulations remain for it; after the commit it removes the simulation from its manager's list,
 * notifies result listeners and disposes the simulation. Only after the commit does it raise DeletedOptimizations with
 * the guids of every optimization found for the deleted runs. Any failure rolls the whole
 * transaction back and surfaces as a HeurekaDBErrorException.
 */
using System.ComponentModel;
using System.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling
{
    public partial class SimulationDeleter : ILongRunningOperation, IBackgroundOperation
    {
        /// <summary>
        /// Command timeout in seconds. It is applied to the context so long deletes are not cut off
        /// at the provider's default timeout.
        /// </summary>
        private const int DeleteTxTimeout = 3600; //1 hour

        // The order of the simlArgaction is critical to prevent contraint - and cascade errors when deleting.
        // The result table should always be first and the simulation table should alwways be last (from top to bottom).
        private static readonly List<Action<ResultDbContext, Guid>> _tableDeleteActions =
            new List<Action<ResultDbContext, Guid>>
            {
                deleteSimulationFromTable<OptimizationResultEntity>,
                deleteSimulationFromTable<OptimizationEntity>,
                deleteSimulationFromTable<SimulationEntity>,
                deleteSimulationFromTable<SimulationTreatmentEntity>
            };

        private readonly DBInfo _resultDb;
        private readonly Simulation _simulation;

        internal SimulationDeleter(DBInfo resultDb, Simulation simulation)
        {
            _resultDb = resultDb;
            _simulation = simulation;
        }

        #region ILongRunningOperation Members

        public int NumberOfBigSteps
        {
            get { return 1; }
        }

        #endregion

        #region IBackgroundOperation Members

        public void DoWork()
        {
            using (ResultDbContext context = _resultDb.CreateResultContext())
            {
                context.Database.SetCommandTimeout(DeleteTxTimeout);

                using (IDbContextTransaction tx = context.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        // When the database does not exist, every database step is skipped, but
                        // the simulation is still dropped from the manager's list and disposed.
                        bool databaseExists = _resultDb.DatabaseExists();
                        List<Guid> deletedOptimizations = new List<Guid>();

                        if (databaseExists)
                        {
                            var simulationsToDelete = new List<Simulation>();
                            // For a Monte Carlo header, the child runs are fetched through the
                            // manager and deleted before the header, which is always added last.
                            // For example, a header with 3 children gives 4 deletes and 4 progress
                            // events.
                            if (_simulation.MonteCarloType == MonteCarlo.MonteCarloType.MonteCarloHeader)
                            {
                                simulationsToDelete.AddRange(
                                    _simulation.SimulationManager.GetMonteCarloSimulations(_simulation.SimulationGuid));
                            }

                            simulationsToDelete.Add(_simulation);

                            // The announced step count is the number of runs that will be deleted,
                            // one progress event each.
                            StatusChanged?.Invoke(this, new StatusEventArgs(Resources.SimulationDeleter_DoWork_deleteSimulation,
                                                                            simulationsToDelete.Count));

                            foreach (Simulation sim in simulationsToDelete)
                            {
                                // A true result means a ProgressChanged handler asked to cancel.
                                // Everything deleted so far in this transaction is rolled back,
                                // and the list removal, notifications and events below are
                                // skipped.
                                if (deleteSimulation(context, sim.SimulationGuid, deletedOptimizations))
                                {
                                    tx.Rollback();
                                    return;
                                }
                            }
                        }

                        if (databaseExists)
                        {
                            // getGuidsForOptimizationsToDelete lowers the command timeout to 60
                            // seconds, so it is raised back to an hour before the project delete.
                            context.Database.SetCommandTimeout(DeleteTxTimeout);
                            // Removes the project row only when no simulation rows for it remain,
                            // so deleting one of several runs leaves the project in place.
                            context.Projects.Where(p => p.ProjectGuid == _simulation.ProjectGuid && p.Simulations.Count == 0).ExecuteDelete();
                        }

                        tx.Commit();
                        // Only if the simulation is in the mangers simulation list, remove it from the list.
                        SimulationManager sman = _simulation.SimulationManager;
                        // The manager's list refuses removal outside this block, so removal is
                        // allowed only around this one Remove call.
                        sman.Simulations.AllowRemove = true;
                        sman.Simulations.Remove(_simulation);
                        sman.Simulations.AllowRemove = false;
                        // Notify Result manager about the change
                        sman.notifyResultChanged(ResultChangeType.ResultDeleted);
                        // The simulation is disposed only after it is out of the list and
                        // listeners have been told of the deletion.
                        _simulation.Dispose();
                        // Raised only after the commit, so handlers never hear of optimizations
                        // whose deletion was rolled back. The list is empty when the database did
                        // not exist.
                        DeletedOptimizations?.Invoke(this, new EventArgs<List<Guid>>(deletedOptimizations));
                    }
                    catch (Exception ex)
                    {
                        // Any exception before the commit undoes every delete in this call.
                        // The original exception is kept as the
                        // inner exception of the one thrown.
                        tx.Rollback();
                        throw new HeurekaDBErrorException(Resources.SimulationDeleter_deleteSimulationFailed, ex)
                        {
                            HelpLink = "Delete_Simulation_Failed"
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Deletes one simulation row, then reports progress. It returns the cancel request from
        /// the progress handlers.
        /// </summary>
        private bool deleteSimulation(ResultDbContext context, Guid simulationGuid,
                                      List<Guid> deletedOptimizations)
        {
            // Optimization guids are read while the simulation row still exists. They accumulate
            // across all runs deleted in one DoWork call.
            deletedOptimizations.AddRange(getGuidsForOptimizationsToDelete(context, simulationGuid));
            context.Database.SetCommandTimeout(DeleteTxTimeout);
            context.Simulations.Where(sim => sim.SimulationGuid == simulationGuid).ExecuteDelete();
            return OnProgressChanged();
        }

        private static List<Guid> getGuidsForOptimizationsToDelete(ResultDbContext context, Guid simulationGuid)
        {
            // This 60-second timeout stays set on the context until the caller raises it again.
            context.Database.SetCommandTimeout(60);
            return context.Optimizations
                .Where(optimization => optimization.SimulationGuid == simulationGuid)
                .Select(optimization => optimization.OptimizationGuid)
                .ToList();
        }

        #region Progress support and Events

        /// <summary>
        /// Returns the Cancel flag a handler set on the shared event args. With no handlers
        /// attached, the work is never cancelled.
        /// </summary>
        private bool OnProgressChanged()
        {
            if (ProgressChanged != null)
            {
                CancelEventArgs e = new CancelEventArgs();
                ProgressChanged(this, e);
                return e.Cancel;
            }
            return false;
        }

        public event EventHandler<EventArgs<List<Guid>>> DeletedOptimizations;
        public event EventHandler<StatusEventArgs> StatusChanged;

        public event CancelEventHandler ProgressChanged;
        public event CancelEventHandler WorkChanged;

        #endregion

        #endregion
    }
}
