/*
 * Builds a model parameter that marks the periods in which each harvest cluster is active. For
 * each distinct target database among the model's simulations, it copies the cluster set into a
 * temporary table and runs a generated SQL query against the RESULT table for all of the model's
 * simulations. It adds one row with Active set to 1 for each cluster and period in which every
 * treatment unit of the cluster has a result, provided the cluster has one unit or its area is
 * within MaxOpeningSize. The limit is kept through custom serialization, and setting it empties
 * the cached data.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    [Serializable]
    public class ClusterIsActiveParameter : CliquesAndClustersParameter
    {
        /// <summary>
        /// Upper bound on a cluster's averaged Area, applied only to clusters with more than one
        /// unit.
        /// </summary>
        private double _maxOpeningSize;

        public ClusterIsActiveParameter(Model model) : base(model)
        {
        }

        protected ClusterIsActiveParameter(SerializationInfo info, StreamingContext context) : base(info, context) { }

        [Description("In addition to the setting used (Max Cluster Area) when computing clusters " +
            "(Tools -> Compute Cliques and Harvest Clusters) you can constrain allowed opening size " +
            "further. Clusters with an area exceeding MaxOpeningSize will not be included in " +
            "current optimization. The minimum value of \"Max Cluster Area\" and MaxOpeningSize will be used.")]
        public double MaxOpeningSize
        {
            get { return _maxOpeningSize; }
            // Emptying the cache makes the next population rerun the query with the new limit.
            set { _maxOpeningSize = value; emptyCacheRecursive(); }
        }

        protected override void setupDataTableColumns()
        {
            _dataTable.Columns.Add("HarvestClusterGUID", typeof(Guid));
            _dataTable.Columns.Add("Period", typeof(int));
            // Only pairs found by the query get a row, each with Active 1, so a cluster and period
            // without a row are not marked active.
            _dataTable.Columns.Add("Active", typeof(int));
        }

        protected override void populateData()
        {
            foreach (Simulation simulation in ParentModel.Simulations)
            {
                // Skips a simulation when an earlier one in the list has an equal TargetDatabase,
                // so each database is queried once; with simulations A, B and C where A and C
                // share a database, C is skipped.
                if (ParentModel.Simulations.Cast<Simulation>().TakeWhile(s => s != simulation).Any(s => Equals(s.TargetDatabase, simulation.TargetDatabase))) continue;
                DBBase db = DBFactory.GetDB(simulation.TargetDatabase);
                try
                {
                    var tempTableName = "#HARVESTCLUSTERS_TEMP";
                    db.Open();
                    // The area column is needed because the query averages Area per cluster.
                    createTempTable(_clusterSet, db, tempTableName, includeAreaColumn: true);
                    string statementText = generateClusterIsActiveQuery(tempTableName);
                    using (IDbCommand command = db.BuildCommandTextNoParameter(statementText))
                    {
                    command.CommandTimeout = 60;
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            addData(new object[] { reader.GetGuid(0), reader.GetInt32(1).ToString(), 1 });
                        }
                    }
                    }
                    // The drop runs only if reading succeeded; on an exception only the database
                    // object is disposed.
                    using (IDbCommand dropCommand = db.BuildCommandTextNoParameter("DROP TABLE " + tempTableName)) { dropCommand.ExecuteNonQuery(); }
                }
                finally { if (db != null) { db.Dispose(); } }
            }
        }

        public string generateClusterIsActiveQuery(string tempTableName)
        {
            // Quotes and comma-joins every simulation GUID, so two simulations give 'g1','g2' for
            // the IN list. The query counts, per cluster and period, the units that have a result
            // in any listed simulation, and keeps the pair only when that count equals the
            // cluster's unit count. For example, a three-unit cluster with results for two units
            // in period 2 is left out for that period. The limit is written with the invariant
            // culture so the decimal separator is a point.
            var scenarioSpecification = string.Join(",", ParentModel.Simulations.Cast<Simulation>().Select(simulation => string.Format("'{0}'", simulation.Guid)));
            var statement = new StringBuilder();
            statement.AppendLine("SELECT ActiveSum.HarvestClusterGUID, Period")
                .AppendLine("FROM (SELECT HarvestClusterGUID, Period, COUNT(TreatmentUnitGUID)AS ActiveUnitCount")
                .AppendLine("      FROM (SELECT h.TreatmentUnitGUID, h.HarvestClusterGUID, tup.Period, 1 AS Included")
                .Append("            FROM ").Append(tempTableName).AppendLine(" AS h,")
                .AppendLine("                 (SELECT DISTINCT ht.TreatmentUnitGUID, Period")
                .Append("                  FROM (SELECT DISTINCT TreatmentUnitGUID FROM ").Append(tempTableName).AppendLine(") AS ht, RESULT AS r")
                .AppendLine("                        WHERE ht.TreatmentUnitGUID = r.TreatmentUnitGUID AND r.SimulationGuid IN (")
                .Append(scenarioSpecification).AppendLine(")) AS tup")
                .AppendLine("            WHERE h.TreatmentUnitGUID = tup.TreatmentUnitGUID) AS UnitInCluster")
                .AppendLine("      GROUP BY HarvestClusterGUID, Period) AS ActiveSum,")
                .AppendLine("     (SELECT HarvestClusterGUID, COUNT(TreatmentUnitGUID) AS UnitCount, AVG(Area) AS Area")
                .Append("      FROM ").AppendLine(tempTableName)
                .AppendLine("      GROUP BY HarvestClusterGUID) AS Props")
                .AppendLine("WHERE ActiveSum.HarvestClusterGUID = Props.HarvestClusterGUID")
                .AppendLine("AND ActiveUnitCount = UnitCount")
                .Append("AND (UnitCount = 1 OR Area <= ").Append(_maxOpeningSize.ToString(CultureInfo.InvariantCulture)).AppendLine(")");
            return statement.ToString();
        }

        public static new CliquesAndClustersParameter CreateParameter(Model model, ParameterType type)
        {
            // This overload always throws; parameters of this type are built with the overload
            // taking rhsValue.
            throw new HeurekaOptimizationModelError("CreateParameter(Model, ParameterType) is not applicable on objects of type ClusterIsActive!");
        }

        public static new ClusterIsActiveParameter CreateParameter(Model model, double rhsValue, CliquesAndClustersParameter dependingParameter)
        {
            // The sets are added as HarvestClusters then Periods, the order of the first two data
            // columns, and rhsValue becomes MaxOpeningSize.
            ClusterIsActiveParameter p = new ClusterIsActiveParameter(model);
            string setIndex1 = ((DatabaseSet)model.Sets.Find("SpecialName", "HarvestClusters")).DefaultIndex;
            string setIndex2 = ((DatabaseSet)model.Sets.Find("SpecialName", "Periods")).DefaultIndex;
            p.SpecialName = "ClusterIsActive";
            p.Name = "clusterIsActive";
            p.Description = "";
            p.Sets.Add(setIndex1);
            p.Sets.Add(setIndex2);
            p.MaxOpeningSize = rhsValue;
            p.AddDependingParameters(dependingParameter);
            return p;
        }

        protected override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            // Read order mirrors WriteSerializationData: base data first, then the limit as a
            // double.
            _maxOpeningSize = (double)sr.ReadObject();
        }

        protected override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
            sw.WriteObject(_maxOpeningSize);
        }
    }
}
