/*
 * Deletes a set of forest areas and their sub-areas, along with every dependent row, from the
 * forest database inside a single ReadCommitted transaction. The constructor flattens the area
 * tree into a set of area guids. DoWork reads the treatment-unit and reference-unit guids reached
 * from those areas, then runs one set-based delete per table through deleteEntities. Each delete
 * first raises ProgressChanged, which lets a subscriber cancel, and then reports one status step.
 * Any failure rolls back every delete. Only after a commit does the forest manager drop its loaded
 * areas.
 */
using System.ComponentModel;
using System.Data;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Resources = Teldevex.Heureka.DomainLayer.Properties.Resources;
using System.Data.Common;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class ForestDeleter : ILongRunningOperation, IBackgroundOperation
    {
        /// <summary>
        /// Assigned only in DoWork, so increaseProgress must not run before DoWork has set it.
        /// </summary>
        private OutputWindowPane _outputPane;

        private readonly DBInfo _dbInfo;
        /// <summary>
        /// Fixed at construction, so areas added to the collection later are not deleted.
        /// </summary>
        private readonly HashSet<Guid> _listOfAreaToDeleteGuids;
        private readonly ForestManager _forestManager;

        /// <summary>
        /// Holds the Cancel flag from the most recent ProgressChanged call and is reset at the
        /// start of each DoWork.
        /// </summary>
        private bool _cancelled;
        private bool _suppressOutputMessages;
        /// <summary>
        /// Passed to SetCommandTimeout, which counts in seconds, so each command may run for up to
        /// an hour.
        /// </summary>
        private const int TIMEOUT_LIMIT = 3600;
        #region Constructors

        internal ForestDeleter(ForestManager forestManager,
                                DBInfo forestDb,
                                AreaCollection areas)
        {
            _forestManager = forestManager;
            _dbInfo = forestDb;
            _listOfAreaToDeleteGuids = getAreaGuid(areas);
                
        }
        public bool SuppressOutputMessages
        {
            get => _suppressOutputMessages;
            set => _suppressOutputMessages = value;
        }

        /// <summary>
        /// Walks the area tree recursively, adding each area's guid and, for parents, the guids
        /// gathered from AllChildren. Because the result is a HashSet, an area reached twice is
        /// stored only once.
        /// </summary>
        private HashSet<Guid> getAreaGuid(AreaCollection areaCollection)
        {
            var guids = new HashSet<Guid>();
            foreach (var area in areaCollection.AllAreas)
            {
                if (area.Children.Count == 0)
                {
                    guids.Add(area.AreaGuid);
                }
                else
                {
                    if (guids.Add(area.AreaGuid))
                    {
                        var childGuids = getAreaGuid(area.AllChildren);
                        guids.AddRange(childGuids);
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            return guids;
        }

        #endregion

        #region Help methods

        /// <summary>
        /// Returns false when a ProgressChanged subscriber cancels, and in that case reports no
        /// status. Otherwise it sends one status step and, unless output is suppressed, writes a
        /// timestamped line to the output pane.
        /// </summary>
        private bool increaseProgress(string message)
        {
            if (OnProgressChanged()) return false;

            OnStatusChanged(message, 1);

            if(!_suppressOutputMessages)
                _outputPane.OutputString(DateTime.Now + ": " + message);

            return true;
        }

        /// <summary>
        /// Each call uses a fresh CancelEventArgs, so a cancel stays in effect only if a subscriber
        /// sets it again. With no subscribers this never cancels.
        /// </summary>
        private bool OnProgressChanged()
        {
            if (ProgressChanged != null)
            {
                CancelEventArgs cancelEventArgs = new CancelEventArgs();
                ProgressChanged(this, cancelEventArgs);
                _cancelled = cancelEventArgs.Cancel;
                return _cancelled;
            }
            return false;
        }

        private void OnStatusChanged(string status, int steps)
        {
            StatusChanged?.Invoke(this, new StatusEventArgs(status, steps));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Callers size their progress display from this count, and every deleteEntities call in
        /// DoWork adds one step of 1.
        /// </summary>
        public int NumberOfBigSteps => 33;

        #endregion

        #region Events

        public event EventHandler<StatusEventArgs> StatusChanged;
        public event CancelEventHandler ProgressChanged;

        /// <summary>
        /// The accessors discard handlers, so subscribing has no effect and the event is never
        /// raised.
        /// </summary>
        public event CancelEventHandler WorkChanged
        {
            add { }
            remove { }
        }
        #endregion

        /// <summary>
        /// The message uses the mapped table name from the relational annotation and falls back to
        /// the CLR type name when there is none. Cancellation is checked before the delete, so a
        /// cancelled run stops before touching the next table.
        /// </summary>
        private void deleteEntities<T>(DbSet<T> set, Expression<Func<T,bool>> predicate) where T : class
        {
            var entityType = set.GetService<ICurrentDbContext>().Context.Model.FindEntityType(typeof(T));
            var tableName = entityType.FindAnnotation("Relational:TableName")?.Value?.ToString()
                ?? entityType.ClrType.Name;
            
            if (!increaseProgress(string.Format(Resources.ForestDeleter_msg_RemovingDataFrom, tableName)))
                throw new OperationCanceledException();

            // ExecuteDelete sends one DELETE statement straight to the database without loading
            // entities into the context. It runs inside the transaction opened in DoWork, so a
            // rollback undoes it.
            set.Where(predicate).ExecuteDelete();
        }

        public void DoWork()
        {
            try
            {
                // Cleared so that a cancel from an earlier run does not carry over.
                _cancelled = false;

                _outputPane = OutputWindow.Instance.GetPane("General");
                _outputPane.Clear();
                _outputPane.Activate();

                using (var db = _dbInfo.CreateForestContext())
                using (var transaction = db.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    // The guid queries and every delete below use this timeout, because they share
                    // the same context.
                    db.Database.SetCommandTimeout(TIMEOUT_LIMIT);

                    // Both guid sets are read before any delete. Later steps remove the
                    // TreatmentUnits and Cells rows these queries depend on, and querying them
                    // afterwards would find nothing. Contains on a HashSet is translated into an
                    // SQL IN list.
                    HashSet<Guid> treatmentUnitGuids =
                        db.TreatmentUnits
                         .Where(tu => _listOfAreaToDeleteGuids.Contains(tu.AreaGuid))
                         .Select(tu => tu.TreatmentUnitGuid)
                         .ToHashSet();

                    HashSet<Guid> referenceUnitGuids =
                        db.Cells
                          .Where(cell => treatmentUnitGuids.Contains(cell.TreatmentUnitGuid))
                          .Select(cell => cell.ReferenceUnitGuid)
                          .ToHashSet();

                    // The order runs from rows keyed by reference unit, through rows keyed by
                    // treatment unit, and ends with the areas themselves.
                    try
                    {
                        // These two filters join through the TreeLayer and Cell navigations, so
                        // they must run while TreeLayers and Cells rows still exist. Running them
                        // later would match no rows.
                        deleteEntities(db.TreeLayerDistributions,
                                       e => referenceUnitGuids.Contains(e.TreeLayer.ReferenceUnitGuid));

                        deleteEntities(db.SitePositions,
                                       e => referenceUnitGuids.Contains(e.Cell.ReferenceUnitGuid));

                        deleteEntities(db.TrialSerieTrees,
                                       e => referenceUnitGuids.Contains(e.ReferenceUnitGuid));

                        deleteEntities(db.TrialSerieTreatments,
                                       e => referenceUnitGuids.Contains(e.ReferenceUnitGuid));

                        deleteEntities(db.TrialSerieRevisions,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.Trees,
                                       e => referenceUnitGuids.Contains(e.ReferenceUnitGuid));

                        deleteEntities(db.DeadTrees,
                                       e => referenceUnitGuids.Contains(e.ReferenceUnitGuid));

                        deleteEntities(db.TreeLayers,
                                       e => referenceUnitGuids.Contains(e.ReferenceUnitGuid));

                        // ReferenceUnitGuid is nullable here. Rows where it is null are not
                        // matched and stay in place.
                        deleteEntities(db.TreatmentHistories,
                                       e => referenceUnitGuids.Contains(e.ReferenceUnitGuid.Value));

                        deleteEntities(db.TaxReferenceUnitConverters,
                                       e => referenceUnitGuids.Contains(e.ReferenceUnitGuid));

                        deleteEntities(db.Species,
                                       e => referenceUnitGuids.Contains(e.ReferenceUnitGuid));

                        deleteEntities(db.ReferenceUnits,
                                       e => referenceUnitGuids.Contains(e.ReferenceUnitGuid));

                        deleteEntities(db.Cells,
                                       e => referenceUnitGuids.Contains(e.ReferenceUnitGuid));

                        deleteEntities(db.InitialState_BiomassData,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.InitialState_PredictionUnits,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.InitialState_TreatmentUnits,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.InitialState_SpeciesData,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.InitialState_ForestData,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.InitialState_SiteData,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.InitialState_EvenAgedData,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.InitialState_StatisticsData,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.InitialState_RecreationData,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.InitialState_CarbonAndNitrogenData,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.InitialState_DeadWoodData,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.IpakTreatmentUnits,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.CorrectionFactors,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.TreatmentUnitExternalInfos,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.GIS_Polygons,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.HarvestClusters,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.Cliques,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.TaxTreatmentUnitConverters,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        deleteEntities(db.TreatmentUnits,
                                       e => treatmentUnitGuids.Contains(e.TreatmentUnitGuid));

                        // Uses the constructor's area set directly. Areas that have no treatment
                        // units are therefore still removed.
                        deleteEntities(db.Areas,
                                       e => _listOfAreaToDeleteGuids.Contains(e.AreaGuid));

                        // Nothing becomes permanent until this commit. A cancel or error in any
                        // earlier delete leaves the database unchanged.
                        transaction.Commit();

                        if (!_suppressOutputMessages)
                            _outputPane.OutputString(DateTime.Now + ": " + Resources.ForestDeleter_msg_Completed);

                    }
                    catch (Exception err)
                    {
                        // Also reached by the OperationCanceledException from deleteEntities, so a
                        // cancel is rolled back and surfaces as a HeurekaDBErrorException like any
                        // other failure.
                        transaction.Rollback();
                        throw new HeurekaDBErrorException(Resources.ForestDeleter_msg_DeleteSelectedAreasFailed, err);
                    }

                    // Reached only after a successful commit. A failed or cancelled run throws
                    // before this line, and the in-memory areas stay loaded.
                    _forestManager.RemoveLoadedAreas();
                }
            }
            catch (DbException err)
            {
                // Catches DbException raised outside the inner try, for example while creating the
                // context, beginning the transaction or reading the guid sets. The HelpLink
                // attaches a help topic key for the caller.
                throw new HeurekaDBErrorException(Resources.ForestDeleter_msg_DeleteSelectedAreasFailed, err) { HelpLink = "Delete_Areas_Failed" };
            }
        }
    }
}
