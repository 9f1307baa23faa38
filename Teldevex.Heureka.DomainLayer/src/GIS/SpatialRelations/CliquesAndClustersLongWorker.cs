/*
 * Runs a cancellable pipeline over the treatment units of the analysis area's first area. It can
 * first recompute neighbour border lengths, then builds one graph node per unit holding its area
 * and its neighbours' shared border lengths. That same node dictionary goes to the clique
 * generator and then to the cluster generator. Each stage reports a status line first, and any
 * stage that ends incomplete returns early, which leaves Completed false and the database
 * untouched. Only after both generators finish are the old clique and cluster rows of these units
 * replaced in one transaction.
 */
namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Microsoft.EntityFrameworkCore;
    using Teldevex.Heureka.BaseLayer.ComponentModel;
    using Teldevex.Heureka.BaseLayer.Database.BulkOperations;
    using Teldevex.Heureka.BaseLayer.Database.ForestDb;
    using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
    using Teldevex.Heureka.BaseLayer.DbHandling;
    using Teldevex.Heureka.BaseLayer.Utilities;
    using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
    using Teldevex.Heureka.DomainLayer.Forest;
    using Teldevex.Heureka.DomainLayer.GIS.Data;
    using Teldevex.Heureka.DomainLayer.Properties;

    internal class CliquesAndClustersLongWorker : ILongRunningOperation, IBackgroundOperation
    {
        private HarvestClusterGenerator _harvestClusterGenerator;
        private MaximalCliquesGenerator _maximalCliquesGenerator;
        private AnalysisArea _analysisArea;
        private TreatmentUnitCollection _selectedTreatmentUnits;
        private Guid _rootAreaGuid;

        private CancelEventHandler _progressChanged;
        private CancelEventHandler _workChanged;
        private EventHandler<StatusEventArgs> _statusChanged;

        private bool _calculateAdjacencies;

        private string _cliquesTableName = "Cliques";
        private string _harvestClustersTableName = "HarvestClusters";

        /// <summary>
        /// The generators arrive already configured with their limits, and DoWork replaces only
        /// their Polygons. The selected units and the root area GUID stay unset until DoWork runs.
        /// </summary>
        public CliquesAndClustersLongWorker(HarvestClusterGenerator clstGen, MaximalCliquesGenerator clqGen,
                                                AnalysisArea analysisArea, bool calculateAdjacencies)
        {
            this._maximalCliquesGenerator = clqGen;
            this._harvestClusterGenerator = clstGen;
            this._analysisArea = analysisArea;
            this._selectedTreatmentUnits = null;
            this._calculateAdjacencies = calculateAdjacencies;
            this._rootAreaGuid = Guid.Empty;
        }

        /// <summary>
        /// Counts the status stages DoWork reports: the optional adjacency pass, input preparation,
        /// cliques, clusters and the database write. That gives 5 stages with adjacencies and 4
        /// without.
        /// </summary>
        public int NumberOfBigSteps => this._calculateAdjacencies ? 5 : 4;

        public bool Completed { get; private set; }

        /// <summary>
        /// The progress handlers are kept in a private delegate field because DoWork passes it
        /// straight to both generators. They raise it once per seed polygon and stop when a handler
        /// sets Cancel.
        /// </summary>
        public event CancelEventHandler ProgressChanged
        {
            add
            {
                this._progressChanged += value;
            }

            remove
            {
                this._progressChanged -= value;
            }
        }

        public event EventHandler<StatusEventArgs> StatusChanged
        {
            add
            {
                this._statusChanged += value;
            }

            remove
            {
                this._statusChanged -= value;
            }
        }

        public event CancelEventHandler WorkChanged
        {
            add
            {
                this._workChanged += value;
            }

            remove
            {
                this._workChanged -= value;
            }
        }

        public void DoWork()
        {
            // Completed is reset first, so any early return below, whether from cancellation or
            // empty input, leaves it false.
            this.Completed = false;

            // The root area is the surrounding area on which the cliques cluster analysis
            // will be applied. It's GUID is needed for the creation of database reocords
            // later on. Since we only calculate for the first root area in a tree,
            // that's the only one we'll want to store its GUID.
            this._selectedTreatmentUnits = this._analysisArea.Areas[0].AllTreatmentUnits;
            this._rootAreaGuid = this._analysisArea.GetRootAreas()[0].AreaGuid;

            // Calculate adjacencies
            if (this._calculateAdjacencies)
            {
                // The calculator works on the same selected units, and if it ends without
                // completing, every later stage is skipped.
                var adjacenciesCalculator = new AdjacenciesCalculator(this._analysisArea.ForestDb,
                    this._selectedTreatmentUnits, false);
                this._statusChanged(this, new StatusEventArgs(Resources.CliuqesAndClustersCalculatingAdjacencies,
                    adjacenciesCalculator.NumberOfBigSteps));
                adjacenciesCalculator.DoWork();

                if (!adjacenciesCalculator.Completed)
                {
                    return;
                }
            }

            // Prepare input data
            this._statusChanged(this,
                new StatusEventArgs(Resources.CliquesAndClustersPrepareInputData, 1));
            var polygons = this.prepareInputData();
            // With no units there is nothing to generate, so the run ends incomplete instead of
            // clearing the existing rows.
            if (polygons == null || polygons.Count == 0)
            {
                return;
            }
            
            // Both generators get the same dictionary instance, so both stages read identical
            // nodes and neighbour lengths.
            this._maximalCliquesGenerator.Polygons = polygons;
            this._harvestClusterGenerator.Polygons = polygons;

            // Generate cliques
            this._statusChanged(this,
                new StatusEventArgs(Resources.CliquesAndClustersGeneratingCliques,
                    this._maximalCliquesGenerator.Polygons.Count));
            // Cancellation here leaves Completed false and skips both the cluster stage and the
            // write, so the existing rows stay as they were.
            this._maximalCliquesGenerator.Generate(this._progressChanged);
            if (!this._maximalCliquesGenerator.Completed)
            {
                return;
            }

            // Generate clusters
            this._statusChanged(this,
                new StatusEventArgs(Resources.CliquesAndClustersGeneratingHarvestClusters,
                    this._harvestClusterGenerator.Polygons.Count));
            this._harvestClusterGenerator.Generate(this._progressChanged);
            if (!this._harvestClusterGenerator.Completed)
            {
                return;
            }

            // Write results to db
            this._statusChanged(this, new StatusEventArgs(Resources.CliquesAndClustersWritingToDB, 1));
            this.writeResultsToDB(this._harvestClusterGenerator.Clusters, this._maximalCliquesGenerator.Cliques);
            this.Completed = true;
        }

        /// <summary>
        /// Deletes by set rather than by unit. It collects the GUID of every cluster and clique
        /// that contains any selected unit, then removes all rows of those sets, including rows for
        /// units outside the selection, so no set is left partly deleted. The id queries stay
        /// unexecuted, so each ExecuteDelete runs at once as one statement with a subquery, inside
        /// the caller's transaction and bypassing the change tracker.
        /// </summary>
        private void deleteRecords(ForestDbContext context)
        {
            var guids = this._selectedTreatmentUnits.Select(tu => tu.TreatmentUnitGuid).ToList();

            var clusterIds = context.HarvestClusters
                .Where(h => guids.Contains(h.TreatmentUnitGuid))
                .Select(h => h.HarvestClusterGuid)
                .Distinct();

            context.HarvestClusters
                .Where(h => clusterIds.Contains(h.HarvestClusterGuid))
                .ExecuteDelete();

            var cliqueIds = context.Cliques
                .Where(c => guids.Contains(c.TreatmentUnitGuid))
                .Select(c => c.CliqueGuid)
                .Distinct();

            context.Cliques
                .Where(c => cliqueIds.Contains(c.CliqueGuid))
                .ExecuteDelete();
        }

        /// <summary>
        /// Builds both row lists in memory, then bulk-inserts the clusters and then the cliques
        /// through the context that holds the transaction opened in writeResultsToDB.
        /// </summary>
        private void insertNewRecords(ICollection<PolygonSet> harvestClusterSets, 
            ICollection<PolygonSet> cliqueSets, ForestDbContext context)
        {
            var harvestClusters = this.createEntities(harvestClusterSets,
                new EntityFactory<HarvestClusterEntity>( 
                    (Guid areaGuid, Guid tUnitGuid, Guid id) =>
                    {
                        return new HarvestClusterEntity()
                        {
                            AreaGuid = areaGuid,
                            TreatmentUnitGuid = tUnitGuid,
                            HarvestClusterGuid = id,
                        };
                    }));

            var cliques = this.createEntities(cliqueSets,
                new EntityFactory<CliqueEntity>(
                    (Guid areaGuid, Guid tUnitGuid, Guid id) =>
                    {
                        return new CliqueEntity()
                        {
                            AreaGuid = areaGuid,
                            TreatmentUnitGuid = tUnitGuid,
                            CliqueGuid = id,
                        };
                    }));

            var bulkOperator = DbBulkOperation.Create(context);
            bulkOperator.BulkInsert(harvestClusters);
            bulkOperator.BulkInsert(cliques);
        }

        private delegate T EntityFactory<out T>(Guid areaGuid, Guid treatmentUnitGuid, Guid setId);

        /// <summary>
        /// Flattens sets into rows: each set gets one fresh GUID shared by all its rows, and each
        /// member polygon yields one row. For example, sets {A,B} and {C,D,E} give five rows under
        /// two set GUIDs, and the list capacity is preallocated from the summed set sizes.
        /// </summary>
        private List<T> createEntities<T>(ICollection<PolygonSet> polygonSets, EntityFactory<T> factory)
        {
            var entities = new List<T>(polygonSets.Sum(set => set.Count));
            foreach (var polygonSet in polygonSets)
            {
                var id = Guid.NewGuid();

                foreach (Polygon polygon in polygonSet)
                {
                    entities.Add(factory(this._rootAreaGuid, new Guid(polygon.Guid), id));
                }
            }

            // When there are no sets at all, a single row is still produced, carrying the root
            // area GUID with Guid.Empty for both the unit and the set.
            if (entities.IsEmpty())
            {
                entities.Add(factory(this._rootAreaGuid, Guid.Empty, Guid.Empty));
            }

            return entities;
        }

        private void writeResultsToDB(Dictionary<PolygonSet, object> clusters, List<PolygonSet> cliques)
        {
            var harvestClusterSets = clusters.Keys.ToList();

            // The delete and the insert commit together or not at all. On any exception the
            // rollback keeps the old rows, and the exception is rethrown to DoWork's caller.
            using (var context = this._analysisArea.ForestDb.CreateForestContext())
            using (var transaction = context.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
            {
                try
                {
                    this.deleteRecords(context);
                    this.insertNewRecords(harvestClusterSets, cliques, context);
                    transaction.Commit();
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds the graph nodes: one Polygon per selected unit keyed by its GUID, then links both
        /// units of each stored neighbour row both ways with its border length. The result is keyed
        /// and sorted by Polygon.Index, which sets the order in which the generators visit their
        /// seeds.
        /// </summary>
        public SortedDictionary<int, Polygon> prepareInputData()
        {
            var dbInfo = this._analysisArea.ForestDb;
            var treatmentUnitPolygons = new Dictionary<Guid, Polygon>();
            var polygons = new SortedDictionary<int, Polygon>();
            for (var i = 0; i < this._selectedTreatmentUnits.Count; i++)
            {
                var tUnitGuid = this._selectedTreatmentUnits[i].TreatmentUnitGuid;
                var p = new Polygon(tUnitGuid.ToString(), this._selectedTreatmentUnits[i].Area);
                // Dictionary.Add throws on a repeated unit GUID, so the selected units must be
                // distinct.
                treatmentUnitPolygons.Add(tUnitGuid, p);
            }

            var treatmentUnitGuids = this._selectedTreatmentUnits
                .Select(treatmentUnit => treatmentUnit.TreatmentUnitGuid).ToList();
            using (var context = dbInfo.CreateForestContext())
            {
                foreach (var neighbor in context.TreatmentUnitNeighbours
                             .Where(neighbour => treatmentUnitGuids.Contains(neighbour.TreatmentUnitGuid))
                             .AsNoTracking()
                             .ToList())
                {
                    try
                    {
                        // The first lookup always succeeds because of the query filter, and the
                        // second fails for a neighbour outside the selection. Both lookups come
                        // before either AddNeighbour, so such a row adds nothing and the empty
                        // catch skips it.
                        var cUnitPolygon = treatmentUnitPolygons[neighbor.TreatmentUnitGuid];
                        var nUnitPolygon = treatmentUnitPolygons[neighbor.TreatmentUnitNeighbourGuid];
                        cUnitPolygon.AddNeighbour(nUnitPolygon, neighbor.CommonBorderLength);
                        nUnitPolygon.AddNeighbour(cUnitPolygon, neighbor.CommonBorderLength);
                    }
                    catch (KeyNotFoundException)
                    {
                    }
                }

                foreach (var p in treatmentUnitPolygons.Values)
                {
                    polygons[p.Index] = p;
                }

                return polygons;
            }
        }
    }
}
