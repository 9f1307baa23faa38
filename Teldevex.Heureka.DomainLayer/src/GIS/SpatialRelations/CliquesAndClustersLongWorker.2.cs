/*
 * Computes maximal cliques and harvest clusters of adjacent treatment units for an analysis area,
 * then replaces their stored rows in the forest database. DoWork runs the steps in order: an
 * optional adjacency calculation, loading the selected units and their neighbour links into
 * Polygon objects, clique generation, cluster generation, and a transactional write. Both
 * generators receive the same polygon dictionary. Whenever a step reports itself incomplete, the
 * run stops with Completed left false. DoWork captures the selected treatment units and the root
 * area GUID at its start, and the query and write helpers read both, so those helpers work only
 * after DoWork has set them.
 */
namespace Teldevex.Heureka.DomainLayer.GIS.SpatialRelations {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Text;

    using Teldevex.Heureka.BaseLayer.DbHandling;
    using Teldevex.Heureka.DomainLayer.Forest;
    using Teldevex.Heureka.DomainLayer.Forest.DB;
    using Teldevex.Heureka.DomainLayer.GIS.Data;
    using Teldevex.Heureka.DomainLayer.Properties;

    using Teldevex.Heureka.BaseLayer.ComponentModel;

    internal class CliquesAndClustersLongWorker : ILongRunningOperation, IBackgroundOperation { // 231227
        private HarvestClusterGenerator _harvestClusterGenerator;
        private MaximalCliquesGenerator _maximalCliquesGenerator;
        private AnalysisArea _analysisArea;
        /// <summary>
        /// Null until DoWork fills it from the first area of the analysis area; deleteRecords and
        /// prepareInputData iterate it, so they must run after that assignment.
        /// </summary>
        private TreatmentUnitCollection _selectedTreatmentUnits;
        /// <summary>
        /// GUID of the first root area, written as AreaGUID on every inserted row.
        /// </summary>
        private Guid _rootAreaGuid;
        private CancelEventHandler _progressChanged;
        private CancelEventHandler _workChanged;
        private EventHandler<StatusEventArgs> _statusChanged;
        private bool _calculateAdjacencies;
        /// <summary>
        /// The table name also yields the group column: dropping the last letter and adding GUID
        /// turns "Cliques" into CliqueGUID and "HarvestClusters" into HarvestClusterGUID.
        /// </summary>
        private string _cliquesTableName = "Cliques";
        private string _harvestClustersTableName = "HarvestClusters";
        /// <summary>
        /// Set true only on the last line of DoWork, after the database write returns without
        /// throwing.
        /// </summary>
        private bool _completed;

        /// <summary>
        /// Creates a worker that generates cliques and harvest clusters for an analysis area
        /// </summary>
        /// <param name="clstGen">Generator of harvest clusters</param>
        /// <param name="clqGen">Generator of maximal cliques</param>
        /// <param name="analysisArea">The analysis area whose treatment units are used</param>
        /// <param name="calculateAdjacencies">Whether adjacencies are calculated first</param>
        public CliquesAndClustersLongWorker(HarvestClusterGenerator clstGen, MaximalCliquesGenerator clqGen, AnalysisArea analysisArea, bool calculateAdjacencies) {
            _maximalCliquesGenerator = clqGen;
            _harvestClusterGenerator = clstGen;
            _analysisArea = analysisArea;
            _selectedTreatmentUnits = null;
            _calculateAdjacencies = calculateAdjacencies;
            _rootAreaGuid = Guid.Empty;
        }

        #region ILongRunningOperation Members
        /// <summary>
        /// Add one for writing the all cliques and harvest clusters to the result database
        /// </summary>
        public int NumberOfBigSteps {
            // Five steps with adjacency calculation (adjacencies, input preparation, cliques,
            // clusters, database write), four without it.
            get {return (_calculateAdjacencies) ? 5 : 4;}
        }

        /// <summary>
        /// Event indicating that progress has been made
        /// </summary>
        public event CancelEventHandler ProgressChanged {
            add { _progressChanged += value; }
            remove { _progressChanged -= value; }
        }

        public event EventHandler<StatusEventArgs> StatusChanged {
            add { _statusChanged += value; }
            remove { _statusChanged -= value; }
        }
        /// <summary>
        /// Event indicating that progress has been made and that possibly a save is needed
        /// Typically combined with a save timer
        /// </summary>
        public event CancelEventHandler WorkChanged { // 180203
            add { _workChanged += value; }
            remove { _workChanged -= value; }
        }

        /// <summary>
        /// This is the main do work function.
        /// This function can be be cancelled.
        /// </summary>
        public void DoWork() {
            _completed = false;
            // Only the treatment units of the first area and the first root area are used for the
            // whole run.
            _selectedTreatmentUnits = _analysisArea.Areas[0].AllTreatmentUnits;
            _rootAreaGuid = _analysisArea.GetRootAreas()[0].AreaGuid;

            if (_calculateAdjacencies) {
                AdjacenciesCalculator adjCalc = new AdjacenciesCalculator(_analysisArea.ForestDb, _selectedTreatmentUnits, false);
                // The status event carries the calculator's own step count, so progress for this
                // step is measured in its units.
                _statusChanged(this, new StatusEventArgs(Resources.CliuqesAndClustersCalculatingAdjacencies, adjCalc.NumberOfBigSteps));
                CancelEventArgs e = new CancelEventArgs();
                adjCalc.DoWork();
                // If the adjacency calculation stops early, the run ends here with Completed false
                // and nothing is written.
                if (!adjCalc.Completed)
                    return;
            }

            _statusChanged(this, new StatusEventArgs(Resources.CliquesAndClustersPrepareInputData, 1)); // 150711
            SortedDictionary<int, Polygon> polygons =  prepareInputData();

            // A null or empty result ends the run without generating or writing anything;
            // Completed stays false.
            if ((polygons == null) || (polygons.Count == 0))
                return;

            // Both generators share this one dictionary and its Polygon objects, whose neighbour
            // links prepareInputData filled in.
            _maximalCliquesGenerator.Polygons = polygons;
            _harvestClusterGenerator.Polygons = polygons;

            _statusChanged(this, new StatusEventArgs(Resources.CliquesAndClustersGeneratingCliques, _maximalCliquesGenerator.Polygons.Count)); // 150711
            // The progress handler is called once per starting polygon; if a handler sets Cancel,
            // the generator stops and Completed false ends the run here.
            _maximalCliquesGenerator.Generate(_progressChanged);
            if (!_maximalCliquesGenerator.Completed)
                return;

            _statusChanged(this, new StatusEventArgs(Resources.CliquesAndClustersGeneratingHarvestClusters, _harvestClusterGenerator.Polygons.Count)); // 150711
            _harvestClusterGenerator.Generate(_progressChanged);
            if (!_harvestClusterGenerator.Completed)
                return;

            _statusChanged(this, new StatusEventArgs(Resources.CliquesAndClustersWritingToDB, 1)); // 150711
            // Cluster sets are the keys of the generator's dictionary, while cliques come as a
            // list.
            writeResultsToDB(_harvestClusterGenerator.Clusters, _maximalCliquesGenerator.Cliques);
            _completed = true;
        }
        #endregion

        /// <summary>
        /// Deletes every clique or cluster group that contains at least one selected treatment
        /// unit, including that group's rows for units outside the selection; any other table name
        /// is ignored.
        /// </summary>
        private void deleteRecords(string tableName, DBBase db, DbTransaction transaction) {
            if ((tableName != _cliquesTableName) && (tableName != _harvestClustersTableName))
                return;
            StringBuilder sb = new StringBuilder();
            string guidName = tableName.Substring(0, tableName.Length - 1) + "GUID";

            // The subquery finds the group GUIDs that have any row for a selected unit, and the
            // outer DELETE removes all rows of those groups.
            sb.Append("DELETE FROM [dbo].[").Append(tableName).AppendLine("] ").
               Append("WHERE ").Append(guidName).AppendLine(" IN ").
               Append("(SELECT DISTINCT ").AppendLine(guidName).Append("FROM ").AppendLine(tableName).Append("WHERE TreatmentUnitGUID IN (");

            // Builds a quoted, comma-separated list such as 'g1', 'g2' from the selected units'
            // GUIDs.
            for (int i = 0; i < _selectedTreatmentUnits.Count; i++) {
                if (i > 0)
                    sb.Append(", ");
                sb.Append("'").Append(_selectedTreatmentUnits[i].TreatmentUnitGuid.ToString()).Append("'");
            }
            sb.Append("))");

            DbCommand cmd = db.CreateCommand();
            cmd.Connection = db.Connection;
            // Enlisting in the caller's transaction lets the delete roll back together with the
            // later inserts.
            cmd.Transaction = transaction;
            cmd.CommandText = sb.ToString();
            cmd.CommandTimeout = 600;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Writes each PolygonSet as one group: a fresh GUID shared by one row per member polygon,
        /// each row tagged with the root area GUID, bulk-copied inside the caller's transaction.
        /// </summary>
        private void insertNewRecords(List<PolygonSet> polygonSets, string tableName, DBBase db, DbTransaction transaction) {
            if ((tableName != _cliquesTableName) && (tableName != _harvestClustersTableName))
                return;
            string guidName = tableName.Substring(0, tableName.Length - 1) + "GUID";
            string idName = "AreaGUID";
            string tuName = "TreatmentUnitGUID";

            dsForest ds = new dsForest();

            // The casts require a SQL Server connection and transaction; any other provider throws
            // InvalidCastException here.
            SqlBulkCopy sqlbc = new SqlBulkCopy((SqlConnection)db.Connection, SqlBulkCopyOptions.Default, (SqlTransaction)transaction);
            sqlbc.DestinationTableName = tableName;
            sqlbc.BulkCopyTimeout = 1200;
            sqlbc.BatchSize = 1000;
            // Columns are mapped by name, so the DataTable's column order does not have to match
            // the destination table.
            sqlbc.ColumnMappings.Add(guidName, guidName);
            sqlbc.ColumnMappings.Add(idName, idName);
            sqlbc.ColumnMappings.Add(tuName, tuName);

            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn(idName, typeof(System.Guid)));
            dt.Columns.Add(new DataColumn(guidName, typeof(System.Guid)));
            dt.Columns.Add(new DataColumn(tuName, typeof(System.Guid)));

            foreach (PolygonSet clq in polygonSets) {
                // Example: two sets of three polygons give six rows with two distinct group GUIDs.
                Guid clqGuid = Guid.NewGuid();
                foreach (Polygon poly in clq) {
                    DataRow dr = dt.NewRow();
                    dr[idName] = _rootAreaGuid;
                    // Polygon.Guid holds the treatment unit GUID as the string built in
                    // prepareInputData, and it is parsed back here.
                    dr[tuName] = new Guid(poly.Guid);
                    dr[guidName] = clqGuid;
                    dt.Rows.Add(dr);
                }
            }
            // With no sets at all, one row with empty treatment-unit and group GUIDs is written
            // for the root area.
            if (dt.Rows.Count == 0) {
                DataRow dr = dt.NewRow();
                dr[idName] = _rootAreaGuid;
                dr[tuName] = Guid.Empty;
                dr[guidName] = Guid.Empty;
                dt.Rows.Add(dr);
            }
            try {
                sqlbc.WriteToServer(dt);
            }
            finally {
                // Closing in finally releases the bulk copy whether or not WriteToServer throws.
                sqlbc.Close();
            }
        }

        /// <summary>
        /// Replaces stored cliques and clusters in one ReadCommitted transaction: both deletes run
        /// first, then both inserts, so a failure at any step rolls everything back to the previous
        /// rows.
        /// </summary>
        private void writeResultsToDB(Dictionary<PolygonSet, object> clusters, List<PolygonSet> cliques) {
            List<PolygonSet> clsts = new List<PolygonSet>();
            foreach (PolygonSet clstr in clusters.Keys) {
                clsts.Add(clstr);
            }
            using (DBBase db = DBFactory.GetDB(_analysisArea.ForestDb)) {
                db.Open();
                DbTransaction transaction = db.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);

                try {
                    deleteRecords(_cliquesTableName, db, transaction);
                    deleteRecords(_harvestClustersTableName, db, transaction);
                    insertNewRecords(cliques, _cliquesTableName, db, transaction);
                    insertNewRecords(clsts, _harvestClustersTableName, db, transaction);
                    transaction.Commit();
                }
                catch (Exception) {
                    // An InvalidOperationException thrown by Rollback is swallowed so that the
                    // original exception is the one rethrown.
                    try {
                        transaction.Rollback(); // 150709
                    }
                    catch (InvalidOperationException) {
                    }
                    throw;
                }
                finally {
                    db.Close();
                }
            }
        }
        public bool Completed {
            get { return _completed; }
        }
        
        /// <summary>
        /// Builds one Polygon per selected treatment unit, links the polygons through the stored
        /// neighbour rows, and returns them keyed by Polygon.Index.
        /// </summary>
        public SortedDictionary<int, Polygon> prepareInputData() {
            DBInfo dbi = _analysisArea.ForestDb;

            Dictionary<string, Polygon> polygons = new Dictionary<string, Polygon>();
            SortedDictionary<int, Polygon> sortedPolygons = new SortedDictionary<int, Polygon>();

            StringBuilder guidString = new StringBuilder();
            for (int i=0; i<_selectedTreatmentUnits.Count; i++) { // 171120
                if (i != 0)
                    guidString.Append(", ");
                string guid = _selectedTreatmentUnits[i].TreatmentUnitGuid.ToString();
                Polygon polygon = new Polygon(guid, _selectedTreatmentUnits[i].Area);
                // Dictionary.Add throws ArgumentException if the same treatment unit appears twice
                // in the selection.
                polygons.Add(guid, polygon);

                guidString.Append("'" + _selectedTreatmentUnits[i].TreatmentUnitGuid.ToString() + "'");
            }
            // Returning here also keeps the query from running with an empty IN list.
            if (polygons.Count == 0)
                return sortedPolygons;
            
            using (DBBase db = DBFactory.GetDB(dbi)) {
                db.Open();
                StringBuilder query = new StringBuilder();
                query.Append("SELECT ").
                Append("   [TreatmentUnitGUID] ").
                Append("  ,[TreatmentUnitNeighbourGUID] ").
                Append("  ,[CommonBorderLength] ").
                Append("FROM  [dbo].[TreatmentUnitNeighbour] ").
                Append("WHERE [TreatmentUnitGUID] IN (").Append(guidString.ToString()).Append(")");

                using (IDataReader reader = db.GetReader(query.ToString())) {
                    // Only rows whose first unit is selected are read; when the neighbour lies
                    // outside the selection, the lookup throws KeyNotFoundException, which is
                    // caught, so that link is skipped.
                    while (reader.Read()) { // 150504
                        string polyGuid = reader.GetGuid(0).ToString();
                        string neighbourGuid = reader.GetGuid(1).ToString();
                        int commonBorderLength = reader.GetInt32(2);
                        try {
                            Polygon polygon = polygons[polyGuid];
                            Polygon neighbourPolygon = polygons[neighbourGuid];
                            polygon.AddNeighbour(neighbourPolygon, commonBorderLength);
                            // Each row adds the link in both directions, so a pair stored only
                            // once in the table still ends up linked both ways.
                            neighbourPolygon.AddNeighbour(polygon, commonBorderLength); // 150506
                        }
                        catch (KeyNotFoundException) {}
                    }
                }                   
                db.Close();
            }

            foreach (Polygon p in polygons.Values) {
                // Re-keys the polygons by Index; both generators iterate in this order, and the
                // clique search uses Index to extend sets only upward.
                sortedPolygons[p.Index] = p;
            }
            return sortedPolygons;
        }
    }
}
