/*
 * Loads the cliques or harvest clusters that cover a model's treatment units from the forest
 * database and exposes them as a spanned integer set, keeping each member's treatment units and
 * total area. PopulateData drives this: it checks the simulations, skips the work when the cached
 * simulation hash still matches, picks table and column names for the set type, gathers treatment
 * unit GUIDs from every simulation and calls readDataFromDb. readDataFromDb fills a temporary
 * table in chunks through the query builders, then reads it back into _setProperties, which the
 * Get methods query by member GUID string. Serialization adds only the set type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Import.GIS.Shape.UI;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Splitter = Teldevex.Heureka.BaseLayer.Utilities.Splitter;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// A set of forest objects (cliques or harvest clusters)
    /// </summary>
    [Serializable]
    public class HeurekaForestSet : HeurekaSet, IExcludableItem
    {
        /// <summary>
        /// Decides which table, temp table and GUID column PopulateData uses, and whether the
        /// harvest-cluster boundary filter is added to the insert query.
        /// </summary>
        private HeurekaSetType _setType;
        /// <summary>
        /// Simulation hash the current data was built for; null means the data is read again on the
        /// next PopulateData call.
        /// </summary>
        private CompositeHash _populatedSimulation = null;
        /// <summary>
        /// Keyed by member GUID string; it stays null until PopulateData runs, and the Get methods
        /// treat that like an unknown key.
        /// </summary>
        private Dictionary<string, SetProperties> _setProperties = null;
        /// <summary>
        /// Set by PopulateData before readDataFromDb runs; the query builders read them, so those
        /// builders depend on that order.
        /// </summary>
        private string tableName, tempTableName, guidColumnName;

        /// <summary>
        /// Per-member data, where TotalArea is the sum of the Area values of the rows read for that
        /// member.
        /// </summary>
        public class SetProperties
        {
            public List<Guid> TreatmentUnitGuids { get { return _treatmentUnitGuids; } }
            public double TotalArea;
            private List<Guid> _treatmentUnitGuids = new List<Guid>();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of the set</param>
        /// <param name="index">Index of the set</param>
        /// <param name="setType">Type of the set</param>
        /// <param name="model">Parent model</param>
        public HeurekaForestSet(string name, string index, HeurekaSetType setType, Model model)
            : base(name, index, model)
        {
            _setType = setType;
        }

        /// <summary>
        /// Constructor. Should only be called in conjunction with serialization.
        /// </summary>
        /// <param name="info">Info</param>
        /// <param name="context">Streamingcontext</param>
        protected HeurekaForestSet(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The type of the set.
        /// </summary>
        [Category("4. More information"), Description("Type of set")]
        public HeurekaSetType SetType { get { return _setType; } }

        /// <summary>
        /// Clears cache
        /// </summary>
        public void ClearCache()
        {
            _populatedSimulation = null;
        }

        /// <summary>
        /// Populates a set with cliques or harvest clusters (comprising various treatment units) 
        /// as members.
        /// </summary>
        public override void PopulateData()
        {
            if (ParentModel.Simulations == null)
            {
                throw new HeurekaOptimizationModelError("Cannot populate data for a HeurekaForestSet when simulation has not been set");
            }
            // Returns early when the set was already populated for the same simulation hash;
            // ClearCache forces a reload by nulling the cached hash.
            if (_populatedSimulation != null && _populatedSimulation.GetHashCode() == ParentModel.SimulationHash.GetHashCode())
            {
                return;
            }
            // Check that the forest database is available
            try
            {
                // The property is read only to probe availability; any exception becomes a model
                // error that keeps the original as inner exception.
                var unused = ParentModel.Simulations[0].ForestDatabase;
            }
            catch (Exception e)
            {
                throw new HeurekaOptimizationModelError("Could not find forest database", e);
            }
            ClearData();
            if (_setType == HeurekaSetType.Cliques)
            {
                tempTableName = "#CLIQUES_TEMP";
                guidColumnName = "CliqueGUID";
                tableName = "Cliques";
            }
            else
            {
                tempTableName = "#HARVESTCLUSTERS_TEMP";
                guidColumnName = "HarvestClusterGUID";
                tableName = "HarvestClusters";
            }
            // Member data is rebuilt from scratch and the set becomes spanned integers; the span
            // itself is set in readDataFromDb.
            _setProperties = new Dictionary<string, SetProperties>();
            this.DataType = DataType.Integer;
            this.DataMode = DataMode.SpannedInteger;
            List<Guid> tUnits = new List<Guid>();
            foreach (Simulation s in ParentModel.Simulations)
            {
                tUnits.AddRange(s.GetTreatmentUnitData().Select(tu => tu.TreatmentUnitGuid));
            }
            bool success = true;
            // A false result means neither a member nor a marker row was read. The user may then
            // run the modal computation dialog, after which the read is retried once.
            if (!readDataFromDb(tUnits))
            {
                success = false;
                if (MessageBox.Show("Cliques and clusters are not computed. Compute those now?", "Compute cliques and clusters",
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    var c = new CliquesAndClustersDialog();
                    c.ShowDialog();
                    success = readDataFromDb(tUnits);
                }
            }
            // Only a successful read records the simulation hash, so a failed or declined
            // computation is tried again on the next call.
            if (success)
            {
                _populatedSimulation = ParentModel.SimulationHash;
            }
            else
            {
                _populatedSimulation = null;
            }
            NotifyPropertyChanged(this, new PropertyChangedEventArgs("PopulatedSimulation"));
        }
        
        private bool readDataFromDb(IList<Guid> tUnits)
        {
            bool minDataElementsIncluded = false;
            // The first simulation's database serves the treatment units of all simulations.
            using (DBBase db = DBFactory.GetDB(ParentModel.Simulations[0].ForestDatabase))
            {
                db.Open();
                try
                {
                    // The temp table is created once, filled per chunk, read in full and then
                    // dropped.
                    string s = createTempTableQuery();
                    // Create the temp table
                    db.BuildCommandTextNoParameter(s).ExecuteNonQuery();
                    // If tunits are many the temp table fill is time consuming and the resulting
                    // table is very big making the second select very slow.
                    // Therefore, we split into smaller chunks
                    foreach (var l in Splitter.Split(tUnits, 4))
                    {
                        s = buildPopulateTempTableQuery(l);
                        // Fill temp table with data
                        db.BuildCommandTextNoParameter(s).ExecuteNonQuery();
                    }
                    var sql = new System.Text.StringBuilder();
                    sql.Append("SELECT ").Append(guidColumnName).Append(", TreatmentUnitGUID, Area FROM ").AppendLine(tempTableName);
                    var cmd = db.BuildCommandTextNoParameter(sql.ToString());
                    // The read-back query may run up to 600 seconds.
                    cmd.CommandTimeout = 600;
                    using (IDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            Guid forestObjGuid = r.GetGuid(0);
                            Guid tUnitGuid = r.GetGuid(1);
                            if (forestObjGuid == Guid.Empty && tUnitGuid == Guid.Empty)
                            {
                                // This can happen when cliques or harvest clusters are not computed properly, e.g. not covering all dataelements. 
                                minDataElementsIncluded = true;
                            }
                            else
                            {
                                string forestObj = r.GetGuid(0).ToString();
                                AddData(new Data(forestObj));
                                // A member appears once per treatment unit row, so its entry is
                                // created on its first row and accumulates later ones. For
                                // example, rows (A, u1, 1.5) and (A, u2, 2.0) give member A two
                                // units and a TotalArea of 3.5.
                                if (!_setProperties.ContainsKey(forestObj))
                                {
                                    _setProperties.Add(forestObj, new SetProperties());
                                }
                                var p = _setProperties[forestObj];
                                p.TreatmentUnitGuids.Add(tUnitGuid);
                                p.TotalArea += r.GetFloat(2);
                            }
                        }
                    }
                    db.BuildCommandTextNoParameter("DROP TABLE " + tempTableName).ExecuteNonQuery();
                    // The span runs from 0 to the member count minus one; for example, 3 members
                    // give 0..2.
                    setSpan(0, _setProperties.Count - 1);
                }
                finally
                {
                    db.Close();
                }
            }
            // The read counts as a success when it found at least one member or a marker row; both
            // operands are evaluated.
            if (_setProperties.Count > 0 | minDataElementsIncluded)
            {
                return true;
            }

            return false;
        }

        private string buildTreatmentUnitStringList(IEnumerable<Guid> treatmentUnitGuids)
        {
            // Quotes each GUID and joins them for an IN clause; for example, two GUIDs give
            // "('g1','g2')".
            return "(" + string.Join(",", treatmentUnitGuids.Select(g => "'" + g + "'")) + ")";
        }

        private string createTempTableQuery()
        {
            var sql = new System.Text.StringBuilder();
            sql.Append("CREATE TABLE ").AppendLine(tempTableName)
                .Append("(").Append(guidColumnName).AppendLine(" uniqueidentifier, TreatmentUnitGUID uniqueidentifier, Area real);");
            return sql.ToString();
        }

        private string buildPopulateTempTableQuery(IEnumerable<Guid> tUnitGuids)
        {
            var sql = new System.Text.StringBuilder();
            sql.Append("INSERT INTO ").Append(tempTableName).Append(" (").Append(guidColumnName).AppendLine(", TreatmentUnitGUID, Area)")
                .Append("SELECT h.").Append(guidColumnName).AppendLine(", h.TreatmentUnitGUID, t.Area ")
                .Append("FROM ").Append(tableName).AppendLine(" AS h, ")
                .AppendLine(" (SELECT TreatmentUnitGUID, Area")
                .AppendLine("  FROM TreatmentUnit")
                .AppendLine("  WHERE TreatmentUnitGUID IN ");
            // Filter away harvest clusters that cross the boundaries of the included tunits
            string list = buildTreatmentUnitStringList(tUnitGuids);
            sql.Append(list);
            sql.AppendLine(" ) AS t")
                    .AppendLine("WHERE h.TreatmentUnitGUID = t.TreatmentUnitGUID");
            // For harvest clusters, only clusters that have a unit in the list and no unit outside
            // it are kept, by subtracting with EXCEPT the clusters that touch unlisted units.
            // Cliques are joined without this filter.
            if (_setType == HeurekaSetType.HarvestClusters)
            {
                sql.Append("AND h.").Append(guidColumnName).AppendLine(" IN")
                    .Append(" (SELECT DISTINCT ").AppendLine(guidColumnName).Append("  FROM ").AppendLine(tableName)
                    .AppendLine("  WHERE TreatmentUnitGUID IN ");
                sql.Append(list);
                sql.AppendLine("    EXCEPT")
                    .Append("  SELECT DISTINCT ").AppendLine(guidColumnName).Append("  FROM ").AppendLine(tableName)
                    .AppendLine("  WHERE TreatmentUnitGUID NOT IN ");
                sql.Append(list);
                sql.AppendLine("  )");
            }
            return sql.ToString();
        }

        /// <summary>
        /// Gets the number of treatment units within a clique.
        /// </summary>
        /// <param name="guid">guid of the clique</param>
        public int GetNumberOfUnits(string guid)
        {
            // An unknown GUID or an unpopulated set yields 0 rather than an error.
            if (_setProperties == null || !_setProperties.ContainsKey(guid))
            {
                return 0;
            }
            return _setProperties[guid].TreatmentUnitGuids.Count;
        }

        /// <summary>
        /// Gets the total clique area for a specific clique.
        /// </summary>
        /// <param name="guid">guid of the clique</param>
        public double GetTotalArea(string guid)
        {
            if (_setProperties == null || !_setProperties.ContainsKey(guid))
            {
                return 0;
            }
            return _setProperties[guid].TotalArea;
        }

        /// <summary>
        /// Gets the treatment units that is part of a specific clique.
        /// </summary>
        /// <param name="guid">guid of the clique</param>
        public List<Guid> GetTreatmentUnits(string guid)
        {
            // Returns null for an unknown GUID; otherwise it returns the stored list itself, so
            // changes made by the caller alter this set's data.
            if (_setProperties == null || !_setProperties.ContainsKey(guid))
            {
                return null;
            }
            return _setProperties[guid].TreatmentUnitGuids;
        }

        [Category("4. More information"),
        Browsable(true),
        ReadOnly(false),
        DefaultValue(true),
        Description("A value indicating if this set is included when the model is compiled and solved")]
        public bool Include
        {
            get
            {
                // Returns the stored flag with no extra condition.
                return _includeInModel;
            }
            set
            {
                ChangeProperty(ref _includeInModel, value, "Include");
            }
        }

        protected override void WriteSerializationData(SerializationWriter sw)
        {
            base.WriteSerializationData(sw);
            // Only the set type is added to the base data. _setProperties is not written, so after
            // reading, the Get methods return empty results until PopulateData runs.
            sw.Write((int)_setType);
        }

        protected override void ReadSerializationData(SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            // Reads the int written by WriteSerializationData, in the same position after the base
            // data.
            _setType = (HeurekaSetType)sr.ReadInt32();
        }

        public enum HeurekaSetType
        {
            Cliques,
            HarvestClusters
        }
    }
}
