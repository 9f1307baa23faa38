/*
 * Builds the data of a model parameter from the harvest-cluster and clique sets, holds it as a
 * dictionary from key tuples to values, and mirrors it into a DataTable. The kind chosen in
 * _parameterType decides which sets initParameter resolves, how populateData fills the dictionary
 * (from in-memory set contents, or from SQL run against each simulation's target database through
 * temporary tables), and which columns the table gets. PopulateData must run before the data is
 * read: it resolves the sets, populates the index sets, fills the dictionary, rebuilds the table
 * and then repopulates every depending parameter. Depending parameters are stored by special name
 * and linked again by initParameter once a parent model exists, and the enumerator repopulates on
 * Reset before it yields key-plus-value rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Data;
using System.ComponentModel;
using System.Collections;
using Teldevex.Heureka.DomainLayer;
using Teldevex.Heureka.BaseLayer.DbHandling;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// One class serves all five parameter kinds. The value of _parameterType selects the sets, the
    /// population routine and the table columns, and it is written out with the serialized data.
    /// </summary>
    [Serializable()]
    public class CliquesAndClustersParameter : DataSourceParameter, IExcludableItem
    {
        /// <summary>
        /// Set found by the special name "HarvestClusters". It is resolved for every kind except
        /// CliqueIndicator.
        /// </summary>
        protected HeurekaForestSet _clusterSet;
        /// <summary>
        /// Set found by the special name "Cliques". It is resolved only for ClusterIntersectsClique
        /// and CliqueIndicator, so for the other kinds it stays null.
        /// </summary>
        protected HeurekaForestSet _cliqueSet;
        /// <summary>
        /// Holds the first enum member, NbUnitsInCluster, until it is assigned by the public
        /// constructor, CreateParameter or ReadSerializationData.
        /// </summary>
        private ParameterType _parameterType;
        
        /// <summary>
        /// Each key is an array of set-member values, such as a cluster GUID and a treatment-unit
        /// GUID, and maps to the parameter value. PopulateData creates it with KeyComparer so that
        /// arrays match by content rather than by reference.
        /// </summary>
        protected Dictionary<object[], object> _dataDictionary;
        /// <summary>
        /// Rebuilt from _dataDictionary by parseDataToDataTable. Its columns are the key positions
        /// in order, followed by one value column.
        /// </summary>
        protected DataTable _dataTable;

        /// <summary>
        /// Parameters that PopulateData repopulates after this one and that emptyCacheRecursive
        /// clears.
        /// </summary>
        protected List<CliquesAndClustersParameter> _dependingParameters;
        /// <summary>
        /// Special names read during deserialization. initParameter turns them into
        /// _dependingParameters once a parent model exists and that list has not been built yet.
        /// </summary>
        private List<string> _dependingParametersSpecialNames;
        /// <summary>
        /// The three static maps from kind to default special name, name and description are filled
        /// lazily by the template properties.
        /// </summary>
        private static Dictionary<ParameterType, string> _specialNames;
        private static Dictionary<ParameterType, string> _names;
        private static Dictionary<ParameterType, string> _descriptions;

        public enum ParameterType
        {
            NbUnitsInCluster,
            UnitInCluster,
            ClusterIntersectsClique,
            CliqueIndicator,
            ClusterIndicator
        }
        #region Constructors
        /// <summary>
        /// The kind is stored before initParameter runs so that the sets matching that kind are
        /// resolved.
        /// </summary>
        public CliquesAndClustersParameter(Model model,ParameterType type)
            : base(model)
        {
            _parameterType = type;
            initParameter(); 
        }
        /// <summary>
        /// The kind keeps its default here, so initParameter resolves sets as for NbUnitsInCluster.
        /// </summary>
        protected CliquesAndClustersParameter(Model model)
            : base(model)
        {
            initParameter();            
        }
        protected CliquesAndClustersParameter(SerializationInfo info, StreamingContext context) : base(info, context) 
        {         
            initParameter();         
        }
        #endregion
        /// <summary>
        /// Runs from every constructor, from ModelChanged and from PopulateData, so it can run many
        /// times. The depending list is built from stored names only while it is still null, but
        /// the sets are looked up again on each call.
        /// </summary>
        private void initParameter()
        {
            if (ParentModel != null)
            {
                // Once the list exists, whether built here or by AddDependingParameters, the
                // stored names are no longer consulted.
                if (_dependingParameters == null && _dependingParametersSpecialNames != null)
                {
                    _dependingParameters = new List<CliquesAndClustersParameter>();
                    // For each stored name, the first CliquesAndClustersParameter in the model
                    // with that special name is linked. A name with no match is passed over
                    // without an error.
                    foreach (string name in _dependingParametersSpecialNames)
                    {
                        foreach (ParameterBase parameter in ParentModel.Parameters)
                        {
                            if (parameter.SpecialName == name && parameter is CliquesAndClustersParameter)
                            {
                                AddDependingParameters((CliquesAndClustersParameter)parameter);
                                break;
                            }
                        }
                    }
                }
                // Looking the sets up again on each call means that a changed model provides its
                // current set objects.
                if (_parameterType != ParameterType.CliqueIndicator)
                {
                    _clusterSet = (HeurekaForestSet)ParentModel.Sets.Find("SpecialName", "HarvestClusters");
                }
                if (_parameterType == ParameterType.ClusterIntersectsClique || _parameterType == ParameterType.CliqueIndicator)
                {
                    _cliqueSet = (HeurekaForestSet)ParentModel.Sets.Find("SpecialName", "Cliques");
                }
            }
            _includeFirstColumnWhenParsing = true;
        }
        /// <summary>
        /// After the base class handles the model change, the sets and depending parameters are
        /// resolved against the new model.
        /// </summary>
        protected override void ModelChanged()
        {            
            base.ModelChanged();
            initParameter();
        }

        /// <summary>
        /// Entries are appended without a duplicate check, so a parameter added twice is populated
        /// and serialized twice.
        /// </summary>
        public void AddDependingParameters(params CliquesAndClustersParameter[] dependingParameters)
        {
            if (_dependingParameters == null)
            {
                _dependingParameters = new List<CliquesAndClustersParameter>();
            }
            foreach (CliquesAndClustersParameter dependingParameter in dependingParameters)
            {
                _dependingParameters.Add(dependingParameter);
            }

        }
        /// <summary>
        /// The lookup matches by content through KeyComparer, for example new object[] {
        /// clusterGuid, unitGuid }. A missing key returns null instead of throwing. PopulateData
        /// must have created the dictionary first.
        /// </summary>
        public object GetData(object[] key)
        {
            try
            {
                return _dataDictionary[key];
            }
            catch (KeyNotFoundException) { }
            return null;
        }

        #region Properties
        [Browsable(false)]
        public override BindingList<string> Sets
        {
            get
            {
                return base.Sets;
            }
            set
            {
                base.Sets = value;
            }
        }
        [Category("4. More information")]
        [Browsable(true)]
        [ReadOnly(false)]
        [DefaultValue(true)]
        [Description("True if this parameter is included when the model is compiled and solved")]
        public bool Include
        {
            get
            {
                return _includeInModel;
            }
            set
            {
                ChangeProperty(ref _includeInModel, value, "Include");
            }
        }
        /// <summary>
        /// Always Manual, whatever the kind.
        /// </summary>
        public override PopulationMode PopulationMode
        {
            get
            {
                return PopulationMode.Manual;
            }
        }
        /// <summary>
        /// Reads _dataTable directly without triggering population, so it needs a prior
        /// PopulateData.
        /// </summary>
        public override DataColumnCollection Columns
        {
            get
            {
                return _dataTable.Columns;
            }
        }
        [Browsable(false)]
        public DataTable DataTable
        {
            get
            {
                // The cached table is reused only while the base class reports the current
                // simulation as already loaded. Otherwise the whole parameter, including its
                // depending parameters, is repopulated and then marked as loaded.
                if (isSimulationAlreadyLoaded() && _dataTable != null)
                {
                    return _dataTable;
                }
                PopulateData();               
                updateLoadedSimulation();

                return _dataTable;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Counts the dictionary entries without populating. It returns 0 before the first
        /// PopulateData.
        /// </summary>
        public override int GetRowCount()
        {
            if (_dataDictionary == null)
            {
                return 0;
            }
            return _dataDictionary.Count;
        }
        /// <summary>
        /// Works depth first: ClearLoadedSimulation is called on every depending parameter, and on
        /// theirs in turn, before it is called on this one.
        /// </summary>
        protected void emptyCacheRecursive()
        {
            if (_dependingParameters != null)
            {
                foreach (CliquesAndClustersParameter parameter in _dependingParameters)
                {
                    parameter.emptyCacheRecursive();
                }
            }
            ClearLoadedSimulation();
        }

        public void PopulateData()
        {
            // A model with no simulations cannot be populated, because the cluster and clique
            // queries run once per simulation.
            if (ParentModel.Simulations == null)
            {
                throw new HeurekaOptimizationModelError(global::MultiLang.ml.ml_string(141,"Cannot populate data for a HeurekaForestSet when simulation has not been set"));
            }
            // The sets and depending parameters are refreshed before any of them is used below.
            initParameter();
            // A new dictionary on each call discards earlier data, so repeated population does not
            // accumulate stale keys.
            _dataDictionary = new Dictionary<object[], object>(new KeyComparer());
            // Each index set is populated first so that its contents are current. A set that
            // cannot be found stops population with an error naming the index.
            foreach (string index in Sets)
            {
                DatabaseSet set = (DatabaseSet)ParentModel.FindSet(index);
                if (set == null)
                {
                    throw new HeurekaOptimizationModelError("Parameter " + Name + " cannot be populated because the set with index " + index + " cannot be found, or it is not the right set!");
                }
                set.PopulateData();
            }
            // The dictionary must be filled before parseDataToDataTable, which copies it into a
            // new table.
            populateData();
            parseDataToDataTable();
            // Each depending parameter runs its own full PopulateData after this one, so chains of
            // dependencies are populated recursively.
            if (_dependingParameters != null)
            {
                foreach (CliquesAndClustersParameter dependingParameter in _dependingParameters)
                {
                    dependingParameter.PopulateData();
                }
            }
            NotifyPropertyChanged(this, new PropertyChangedEventArgs("PopulatedSimulation")); 
        }

        /// <summary>
        /// Every entry goes through addData, with the key elements first and the value last, in the
        /// order of the columns that setupDataTableColumns creates.
        /// </summary>
        protected virtual void populateData()
        {
            switch(_parameterType)
            {
                case ParameterType.NbUnitsInCluster:
                    // The key is the cluster GUID parsed from the data name and the value is its
                    // unit count. For example, a cluster with 12 units gives [clusterGuid] → 12. A
                    // data name that is not a GUID string makes new Guid throw a FormatException.
                    foreach (Data data in _clusterSet.Data)
                    {
                        addData(new Guid(data.Name), _clusterSet.GetNumberOfUnits(data.Name));
                    }
                    break;
                case ParameterType.UnitInCluster:
                    populateUnitInClusterData();
                    break;
                case ParameterType.ClusterIntersectsClique:
                    populateClusterIntersectsCliqueData();
                    break;
                case ParameterType.CliqueIndicator:
                    // Each unit of each clique gives [cliqueGuid, unitGuid] → 1. Pairs that are
                    // not members get no entry at all, rather than a 0.
                    foreach (Data data in _cliqueSet.Data)
                    {
                        string cliqueName = data.Name;
                        foreach (Guid treatmentUnit in _cliqueSet.GetTreatmentUnits(cliqueName))
                        {
                            addData(new Guid(cliqueName), treatmentUnit, 1);
                        }
                    }
                break;               
                case ParameterType.ClusterIndicator:
                    // Each unit of each cluster gives [clusterGuid, unitGuid] → 1, and non-members
                    // are absent.
                    foreach (Data data in _clusterSet.Data)
                    {
                        string clusterName = data.Name;
                        foreach (Guid treatmentUnit in _clusterSet.GetTreatmentUnits(clusterName))
                        {
                            addData(new Guid(clusterName), treatmentUnit, 1);
                        }
                    }
                    break;               
            }
        }       
        /// <summary>
        /// Needs the model's ClusterIsActive parameter, whose query supplies the active
        /// cluster-period pairs. The query runs once per simulation, and a key found in more than
        /// one simulation is simply overwritten with the same value 1.
        /// </summary>
        private void populateClusterIntersectsCliqueData()
        {
            ClusterIsActiveParameter isActiveParameter = ParentModel.Parameters.Find("SpecialName", "ClusterIsActive") as ClusterIsActiveParameter;
            if (isActiveParameter == null)
            {
                throw new HeurekaOptimizationModelError("The parameter " + Name + " cannot be populated because it is depending on the ClusterIsActive parameter, which cannot be found!");
            }
            foreach (Teldevex.Heureka.DomainLayer.ResultHandling.Simulation simulation in ParentModel.Simulations)
            {
                // Each simulation gets its own connection. Names starting with # are SQL Server
                // session temporary tables, so they exist only on this open connection.
                DBBase db = DBFactory.GetDB(simulation.TargetDatabase);
                try
                {
                    string harvestClusterTempTable = "#CLUSTERSINTERSECT_TEMP";
                    string cliqueTempTable = "#CLIQUESINTERSECT_TEMP";
                    db.Open();
                    // The cluster table includes the Area column, and the clique table does not.
                    // The same cluster table is passed to the ClusterIsActive query and to the
                    // unit-in-cluster query.
                    createTempTable(_clusterSet, db, harvestClusterTempTable, true);
                    createTempTable(_cliqueSet, db, cliqueTempTable, false);
                    StringBuilder query = new StringBuilder();
                    string unitInClusterQuery = generateUnitInClusterQuery(harvestClusterTempTable);
                    string clusterIsActiveQuery = isActiveParameter.generateClusterIsActiveQuery(harvestClusterTempTable);
                    // The query joins active cluster-periods with unit-cluster-periods and with
                    // clique membership on the treatment unit. For example, if cluster C holds
                    // unit U in period 3, C is active in period 3 and clique Q contains U, the
                    // result is [C, Q, "3"] → 1.
                    query.AppendLine("SELECT DISTINCT unitInCluster.HarvestClusterGUID, cliques.CliqueGUID, unitInCluster.Period")
                        .Append("FROM (").Append(clusterIsActiveQuery).AppendLine(") AS clusterIsActive,")
                        .Append("(").Append(unitInClusterQuery).AppendLine(") AS unitInCluster,")
                        .Append(cliqueTempTable).AppendLine(" AS cliques")
                        .AppendLine("WHERE clusterIsActive.HarvestClusterGUID = unitInCluster.HarvestClusterGUID")
                        .AppendLine("AND clusterIsActive.Period = unitInCluster.Period")
                        .AppendLine("AND unitInCluster.TreatmentUnitGUID = cliques.TreatmentUnitGUID");
                    using (var idr = db.BuildCommandTextNoParameter(query.ToString()).ExecuteReader())
                    {
                        while (idr.Read())
                        {
                            // The period is stored as a string key element, as in
                            // populateUnitInClusterData, so the keys of both kinds look alike.
                            addData(idr.GetGuid(0), idr.GetGuid(1), idr.GetInt32(2).ToString(), 1);
                        }
                    }
                    // If an earlier step throws, this drop is skipped and only the Dispose in
                    // finally runs.
                    db.BuildCommandTextNoParameter("DROP TABLE " + harvestClusterTempTable + "; DROP TABLE " + cliqueTempTable).ExecuteNonQuery();
                }
                finally
                {
                    if (db != null)
                    {
                        db.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Builds SQL that lists each treatment unit in the temp table with its cluster and every
        /// period in which RESULT has rows for that unit under one of the model's simulations. Each
        /// simulation GUID is quoted into the IN list, for example 'g1','g2'.
        /// </summary>
        private string generateUnitInClusterQuery(string tempTableName)
        {
            StringBuilder query = new StringBuilder();
            string queriedSimulations = string.Join(",", ParentModel.Simulations.Select(simulation => string.Format("'{0}'", simulation.Guid)));
            query.AppendLine("SELECT h.TreatmentUnitGUID, h.HarvestClusterGUID, tup.Period ")
                .Append("FROM ").Append(tempTableName).AppendLine(" h,")
                .AppendLine(" (SELECT DISTINCT ht.TreatmentUnitGUID, Period ")
                .Append("  FROM (SELECT DISTINCT TreatmentUnitGUID FROM ").Append(tempTableName).AppendLine(") ht, RESULT r")
                .AppendLine("  WHERE ht.TreatmentUnitGUID = r.TreatmentUnitGUID AND r.SimulationGuid IN (").Append(queriedSimulations).AppendLine(")")
                .AppendLine("  ) AS tup")
                .AppendLine("WHERE h.TreatmentUnitGUID = tup.TreatmentUnitGUID");
            return query.ToString();
        }
        /// <summary>
        /// Produces [unitGuid, clusterGuid, period] → 1 for each unit, cluster and result period,
        /// once for each simulation's database.
        /// </summary>
        private void populateUnitInClusterData()
        {
            foreach (Teldevex.Heureka.DomainLayer.ResultHandling.Simulation sim in ParentModel.Simulations)
            {
                DBBase db = DBFactory.GetDB(sim.TargetDatabase);
                try
                {
                    string harvestClusterTempTable = "#UNITINCLUSTER_TEMP";
                    db.Open();
                    // The Area column is not needed here, because the unit-in-cluster query reads
                    // only the GUID columns.
                    createTempTable(_clusterSet, db, harvestClusterTempTable, false);  
                    string query = generateUnitInClusterQuery(harvestClusterTempTable);
                    
                    using (var idr = db.BuildCommandTextNoParameter(query).ExecuteReader())
                    {
                        while (idr.Read())
                        {
                            // The integer period becomes a string key element, for example 3
                            // becomes "3".
                            string period = idr.GetInt32(2).ToString();
                            if (period != "")
                            {
                                addData(idr.GetGuid(0), idr.GetGuid(1), period, 1);
                            }
                        }
                    }
                    db.BuildCommandTextNoParameter("DROP TABLE " + harvestClusterTempTable).ExecuteNonQuery();
                }
                finally
                {
                    if (db != null)
                    {
                        db.Dispose();
                    }
                }
            }   
        }        
        /// <summary>
        /// Copies every member-unit pair of the set into a new temporary table on db in three
        /// steps: build a DataTable, create the table and bulk copy. db must be open and its
        /// Connection must be a SqlConnection, since it is cast for SqlBulkCopy.
        /// </summary>
        protected void createTempTable(HeurekaForestSet set, DBBase db,string tempTableName, bool includeAreaColumn)
        {
            DataTable tempTable = new DataTable();
            
            //We need to create a TempTable in the database with the selected clusters
            //1. Create new DataTable with all ClusterName-TreatmentUnit combinations
            string tableKey;
            // The key column is named after the set type, and the query text in the callers refers
            // to these exact names.
            if (set.SetType == HeurekaForestSet.HeurekaSetType.Cliques)
            {
                tableKey = "CliqueGUID";
            }
            else
            {
                tableKey = "HarvestClusterGUID";
            }
            tempTable.Columns.Add(tableKey, typeof(Guid));
            tempTable.Columns.Add("TreatmentUnitGUID", typeof(Guid));
            if (includeAreaColumn)
            {
                tempTable.Columns.Add("Area", typeof(double));
            }
            foreach (Data data in set.Data)
            {
                foreach (Guid treatmentUnitGUID in set.GetTreatmentUnits(data.Name))
                {
                    DataRow row = tempTable.NewRow();
                    // Data names must be GUID strings, because they are parsed here.
                    row[0] = new Guid(data.Name);
                    row[1] = treatmentUnitGUID;
                    if (includeAreaColumn)
                    {
                        // The area is the member's total, repeated on each of its unit rows. For
                        // example, a cluster of 3 units with total area 10 gives three rows, each
                        // with Area 10.
                        row[2] = set.GetTotalArea(data.Name);
                    }
                    tempTable.Rows.Add(row);
                }
            }
            //2. Create a table in the database
            StringBuilder query = new StringBuilder();
            // The column types uniqueidentifier and real match the Guid and double columns of the
            // in-memory table.
            query.Append("CREATE TABLE ").AppendLine(tempTableName)
                .Append("(").Append(tableKey).Append(" uniqueidentifier, TreatmentUnitGUID uniqueidentifier");
            if (includeAreaColumn)
            {
                query.AppendLine(", Area real)");
            }
            else
            {
               query.AppendLine(")");
            }
            db.BuildCommandTextNoParameter(query.ToString()).ExecuteNonQuery();
            //3. Bulk copy the data into the database
            System.Data.SqlClient.SqlBulkCopy bulkCopyForTempTable = new System.Data.SqlClient.SqlBulkCopy((System.Data.SqlClient.SqlConnection)db.Connection);
            bulkCopyForTempTable.DestinationTableName = tempTableName;
            // Rows are sent in batches of 1000, and each copy operation has a 60-second timeout.
            bulkCopyForTempTable.BatchSize = 1000;
            bulkCopyForTempTable.BulkCopyTimeout = 60;
            // The columns are mapped by name, so the column order in the in-memory table does not
            // have to match the created table.
            bulkCopyForTempTable.ColumnMappings.Add(tableKey, tableKey);
            bulkCopyForTempTable.ColumnMappings.Add("TreatmentUnitGUID", "TreatmentUnitGUID");
            if (includeAreaColumn)
            {
                bulkCopyForTempTable.ColumnMappings.Add("Area", "Area");
            }
            bulkCopyForTempTable.WriteToServer(tempTable);
        }
        /// <summary>
        /// parseDataToDataTable fills columns by position, so the order here must equal the key
        /// order that populateData passes to addData, followed by the value column.
        /// NbUnitsInCluster creates its own table here, while the other kinds add columns to the
        /// table that parseDataToDataTable has just created.
        /// </summary>
        protected virtual void setupDataTableColumns()
        {
            switch (_parameterType)
            {
                case ParameterType.NbUnitsInCluster:
                    _dataTable = new DataTable();
                    _dataTable.Columns.Add("HarvestClusterGUID", typeof(Guid));
                    _dataTable.Columns.Add("NbUnits", typeof(int));
                    break;
                case ParameterType.UnitInCluster:
                    _dataTable.Columns.Add("TreatmentUnitGUID", typeof(Guid));
                    _dataTable.Columns.Add("HarvestClusterGUID", typeof(Guid));
                    _dataTable.Columns.Add("Period", typeof(int));
                    _dataTable.Columns.Add("Included", typeof(int));
                    break;   
                case ParameterType.CliqueIndicator:
                    _dataTable.Columns.Add("CliqueGUID", typeof(Guid));
                    _dataTable.Columns.Add("TreatmentUnitGUID", typeof(Guid));
                    _dataTable.Columns.Add("Included", typeof(int));
                    break;            
                case ParameterType.ClusterIndicator:
                    _dataTable.Columns.Add("HarvestClusterGUID", typeof(Guid));
                    _dataTable.Columns.Add("TreatmentUnitGUID", typeof(Guid));  
                    _dataTable.Columns.Add("Included", typeof(int));
                    break;            
                case ParameterType.ClusterIntersectsClique:
                    _dataTable.Columns.Add("HarvestClusterGUID", typeof(Guid));
                    _dataTable.Columns.Add("CliqueGUID", typeof(Guid));
                    _dataTable.Columns.Add("Period", typeof(int));
                    _dataTable.Columns.Add("Intersects", typeof(int));
                    break;
            }
        }
        /// <summary>
        /// Key element i goes to column i and the value goes to the column after the last key. For
        /// example, [U, C, "3"] → 1 becomes the row U, C, 3, 1, with the string period converted to
        /// the int column's type on assignment.
        /// </summary>
        protected void parseDataToDataTable()
        {            
            //convert dictionary to datatable
            _dataTable = new DataTable();
            setupDataTableColumns();
            foreach (KeyValuePair<object[], object> kvp in _dataDictionary)
            {
                DataRow row = _dataTable.NewRow();
                int i;
                for (i = 0; i < kvp.Key.Length; i++)
                {
                    row[i] = kvp.Key[i];
                }
                row[i] = kvp.Value;
                _dataTable.Rows.Add(row);
            }
        }
        [Category("4. More information")]
        [Description("True if a default value is defined for the parameter")]
        [ReadOnly(true)]
        [DefaultValue(true)]
        public override bool IncludeDefaultValue
        {
            get
            {
                return base.IncludeDefaultValue;
            }
            set
            {
                base.IncludeDefaultValue = value;
            }
        }
        [Category("4. More information")]
        [Description("The default value for the data")]
        [ReadOnly(true)]
        [DefaultValue(0d)]
        public override double? DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
            }
        }
        /// <summary>
        /// The last argument is the value and the ones before it form the key. For example,
        /// addData(c, u, 1) stores [c, u] → 1. A repeated key overwrites the earlier value.
        /// _dataDictionary must already exist.
        /// </summary>
        protected void addData(params object[] dataRow)
        {
            int numKeys = dataRow.Length - 1;
            object[] key = new object[numKeys];
            int i;
            for (i = 0; i < numKeys; i++)
            {
                key[i] = dataRow[i];
            }
            _dataDictionary[key] = dataRow[i];
        }
        /// <summary>
        /// Convert.ToString returns an empty string for a null value.
        /// </summary>
        public override string GetValue(object[] row)
        {
            // Reports the stored value, which is the last element of the row.
            return Convert.ToString(row[row.Length - 1]);
        }
        /// <summary>
        /// Compares key arrays element by element, so two arrays built separately from the same
        /// GUIDs and period find the same dictionary entry.
        /// </summary>
        [Serializable()]
        private class KeyComparer : IEqualityComparer<object[]>
        {
            public bool Equals(object[] x, object[] y)
            {
                // The same instance is equal at once. Otherwise null or a differing length means
                // not equal.
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null || x.Length != y.Length) return false;
                for (int i = 0; i < x.Length; i++)
                {
                    // object.Equals compares the elements by value, for example two Guid values
                    // that are equal but boxed separately.
                    if (!object.Equals(x[i], y[i])) return false;
                }
                return true;
            }
            public int GetHashCode(object[] key)
            {
                unchecked
                {
                    // The unchecked context lets the hash overflow and wrap instead of throwing.
                    // For [a, b] the hash is (17*31 + h(a))*31 + h(b), with 0 used for a null
                    // element.
                    int hash = 17;
                    foreach (object part in key)
                    {
                        // Element order affects the hash, which matches the order-sensitive
                        // comparison in Equals.
                        hash = hash * 31 + (part == null ? 0 : part.GetHashCode());
                    }
                    return hash;
                }
            }
        }
        /// <summary>
        /// These special names are what CreateParameter assigns, and initParameter relinks
        /// depending parameters by matching the same names.
        /// </summary>
        private static void initSpecialNames()
        {            
            _specialNames = new Dictionary<ParameterType, string>();
            _specialNames[ParameterType.CliqueIndicator] = "CliqueIndicator";
            _specialNames[ParameterType.ClusterIndicator] = "ClusterIndicator";
            _specialNames[ParameterType.ClusterIntersectsClique] = "ClusterIntersectsClique";
            _specialNames[ParameterType.NbUnitsInCluster] = "NbUnitsInCluster";
            _specialNames[ParameterType.UnitInCluster] = "UnitInCluster";
        }
        private static void initNames()
        {
            _names = new Dictionary<ParameterType, string>();
            _names[ParameterType.CliqueIndicator] = "cliqueIndicator";
            _names[ParameterType.ClusterIndicator] = "clusterIndicator";
            _names[ParameterType.ClusterIntersectsClique] = "clusterIntersectsClique";
            _names[ParameterType.NbUnitsInCluster] = "nbUnitsInCluster";
            _names[ParameterType.UnitInCluster] = "unitInCluster";
        }
        private static void initDescriptions()
        {
            _descriptions = new Dictionary<ParameterType, string>();
            _descriptions[ParameterType.CliqueIndicator] = "";
            _descriptions[ParameterType.ClusterIndicator] = "";
            _descriptions[ParameterType.ClusterIntersectsClique] = "";
            _descriptions[ParameterType.NbUnitsInCluster] = "";
            _descriptions[ParameterType.UnitInCluster] = "";
        }

        /// <summary>
        /// The map is filled on first read and the same dictionary instance is returned afterwards,
        /// so changes that callers make to it affect every later CreateParameter.
        /// </summary>
        [Browsable(false)]
        public static Dictionary<ParameterType, string> SpecialNameTemplate
        {
            get
            {
                if (_specialNames == null)
                {
                    initSpecialNames();
                }
                return _specialNames;
            }
        }
        [Browsable(false)]
        public static Dictionary<ParameterType, string> NameTemplate
        {
            get
            {
                if (_names == null)
                {
                    initNames();
                }
                return _names;
            }
        }
        [Browsable(false)]
        public static Dictionary<ParameterType, string> DescriptionTemplate
        {
            get
            {
                if (_descriptions == null)
                {
                    initDescriptions();
                }
                return _descriptions;
            }
        }

        /// <summary>
        /// The constructor runs with NbUnitsInCluster, so at that point only the cluster set is
        /// resolved. The requested kind is assigned afterwards, and the clique set is resolved when
        /// initParameter runs again, for example in PopulateData or ModelChanged.
        /// </summary>
        public static CliquesAndClustersParameter CreateParameter(Model model, ParameterType type)
        {
            CliquesAndClustersParameter parameter = new CliquesAndClustersParameter(model,ParameterType.NbUnitsInCluster);
            parameter.SpecialName = SpecialNameTemplate[type];
            parameter.Name = NameTemplate[type];
            parameter.Description = DescriptionTemplate[type];
            parameter._parameterType = type;
            string set = "";
            string hClusterIndex;
            string cliqueIndex;
            string treatmentUnitIndex;
            string periodIndex;
            // The variable set records which lookup is in progress, so that the catch can name it.
            // A missing set leads to a NullReferenceException on DefaultIndex, or an invalid cast,
            // and both land in the catch.
            try
            {
                set = "HarvestClusters";
                hClusterIndex = ((DatabaseSet)model.Sets.Find("SpecialName", set)).DefaultIndex;
                set = "Cliques";
                cliqueIndex = ((DatabaseSet)model.Sets.Find("SpecialName", set)).DefaultIndex;
                set = "TreatmentUnits";
                treatmentUnitIndex = ((DatabaseSet)model.Sets.Find("SpecialName", set)).DefaultIndex;
                set = "Periods";
                periodIndex = ((DatabaseSet)model.Sets.Find("SpecialName", set)).DefaultIndex;
            }
            catch
            {
                // Any failure among the four lookups is reported under the name of the set being
                // looked up at that moment.
                throw new Exception("Cannot find required parameter " + set);
            }

            // The order of the sets is the key order. It must match the addData order and the
            // columns in setupDataTableColumns, for example UnitInCluster uses treatment unit,
            // cluster and period, as in addData(unit, cluster, period, 1).
            switch(type)
            {
                case ParameterType.CliqueIndicator:
                    parameter.Sets.Add(cliqueIndex);
                    parameter.Sets.Add(treatmentUnitIndex);
                break;
                case ParameterType.ClusterIndicator:
                    parameter.Sets.Add(hClusterIndex);
                    parameter.Sets.Add(treatmentUnitIndex);
                    break;
                case ParameterType.ClusterIntersectsClique:
                    parameter.Sets.Add(hClusterIndex);
                    parameter.Sets.Add(cliqueIndex);
                    parameter.Sets.Add(periodIndex);
                    break;
                case ParameterType.NbUnitsInCluster:
                   parameter.Sets.Add(hClusterIndex);
                    break;
                case ParameterType.UnitInCluster:
                    parameter.Sets.Add(treatmentUnitIndex);
                    parameter.Sets.Add(hClusterIndex);
                    parameter.Sets.Add(periodIndex);
                    break;
            }
            return parameter;
        }                
        #endregion

        #region Serialization
        /// <summary>
        /// Reads in the same order that WriteSerializationData writes: the kind, then a count, then
        /// that many special names. Only the names are restored here, and initParameter resolves
        /// them into objects later.
        /// </summary>
        protected override void ReadSerializationData(Teldevex.Heureka.BaseLayer.SerializationManagement.SerializationReader sr)
        {
            base.ReadSerializationData(sr);
            
            _parameterType = (ParameterType)sr.ReadObject(null);

            _dependingParametersSpecialNames = new List<string>();
            int numDependingParameters = sr.ReadInt32();
            for (int i = 0; i < numDependingParameters; i++)
            {
                _dependingParametersSpecialNames.Add(sr.ReadString());
            }
        }
        /// <summary>
        /// Depending parameters are written as their special names, which are the keys that
        /// initParameter relinks by. A null list is written as a count of 0.
        /// </summary>
        protected override void WriteSerializationData(Teldevex.Heureka.BaseLayer.SerializationManagement.SerializationWriter sw)
        {
            base.WriteSerializationData(sw);            
            
            sw.WriteObject(_parameterType);

            int numDependingParameters = 0;
            if (_dependingParameters != null)
            {
                numDependingParameters = _dependingParameters.Count;
            }
            sw.Write(numDependingParameters);
            for (int i = 0; i < numDependingParameters; i++)
            {
                sw.Write(_dependingParameters[i].SpecialName);
            }
        }
        #endregion

        #region Enumerator
        /// <summary>
        /// Requires a model with simulations. Building the enumerator repopulates the parameter
        /// through Reset.
        /// </summary>
        public override IEnumerator<object[]> GetEnumerator()
        {
            if (ParentModel == null || ParentModel.Simulations == null)
            {
                throw new InvalidOperationException("Model or simulation not defined for this parameter");
            }
            return new CliquesAndClustersParameterEnumerator(this);
        }

        /// <summary>
        /// Enumerates a copy of the dictionary keys taken at Reset, so entries added afterwards are
        /// not seen.
        /// </summary>
        private class CliquesAndClustersParameterEnumerator : IEnumerator<object[]>
        {
            private CliquesAndClustersParameter _parameter;
            private int _position;
            private List<object[]> _keys;
            public CliquesAndClustersParameterEnumerator(CliquesAndClustersParameter parameter)
            {
                _parameter = parameter;
                Reset();
            }
            public object[] Current
            {
                get 
                {
                    object[] key = null;
                    // Reading Current before the first MoveNext, or after MoveNext returns false,
                    // throws from the list indexer.
                    key = _keys[_position];
                
                    // The row is the key followed by its value, for example [C, Q, "3", 1], which
                    // is the shape GetValue reads the last element of.
                    object[] row = new object[key.Length + 1];
                    int i = 0;
                    for (; i < key.Length; i++)
                    {
                        row[i] = key[i];
                    }
                    row[i] = _parameter._dataDictionary[key];
                    return row;
                }
            }
            
            object IEnumerator.Current
            {
                get { return this.Current; }
            }
            public bool MoveNext()
            {
                _position++;
                return (_position < _keys.Count);
            }
            public void Reset()
            {
                // Each Reset repopulates this parameter and its depending parameters from the sets
                // and databases before it takes the key snapshot.
                _parameter.PopulateData();
                _keys = new List<object[]>();
                foreach (object[] key in _parameter._dataDictionary.Keys)
                {
                    _keys.Add(key);
                }
                // -1 places the position before the first key, so the first MoveNext moves to
                // index 0.
                _position = -1;
            }
            /// <summary>
            /// Holds no unmanaged resources, so there is nothing to release.
            /// </summary>
            public void Dispose()
            {
            }
        }
        #endregion
    }
}
