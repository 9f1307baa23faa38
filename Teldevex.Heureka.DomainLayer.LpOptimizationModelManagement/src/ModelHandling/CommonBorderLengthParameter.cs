/*
 * Supplies an optimization model with the common border length between pairs of treatment units.
 * The values come from the TreatmentUnitNeighbour table of each simulation's forest database and
 * are held in an in-memory DataTable of unit GUID, neighbour GUID and length. PopulateData
 * rebuilds that table, and the DataTable getter calls it unless the base class reports the
 * simulation as already loaded. Each enumerator calls it again from Reset, so every enumeration
 * re-reads the databases. When some units have no neighbour rows at all, the user is asked whether
 * adjacencies should be calculated before the rows are loaded.
 */
using System.Collections;
using Gurobi;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.GIS.SpatialRelations;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// Both index positions hold the treatment-unit set's default index, so each value is keyed by
    /// an ordered pair of units; IExcludableItem is served through Include.
    /// </summary>
    [Serializable]
    public class CommonBorderLengthParameter : DataSourceParameter, IExcludableItem
    {
        /// <summary>
        /// initParameter replaces this with a new instance rather than clearing it, so a table
        /// handed out earlier through DataTable keeps its old rows.
        /// </summary>
        private DataTable _dataTable;
        public CommonBorderLengthParameter(Model model): base(model)
        {
            initParameter();
        }
        /// <summary>
        /// Deserialization starts with an empty table; rows are read from the database again on
        /// demand.
        /// </summary>
        private CommonBorderLengthParameter(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            initParameter();
        }

        /// <summary>
        /// Column order matters: the enumerator and GetValue read by position, with index 2 holding
        /// the border length.
        /// </summary>
        private void initParameter()
        {
            _dataTable = new DataTable();
            _dataTable.Columns.Add("TreatmentUnitGUID", typeof(Guid));
            _dataTable.Columns.Add("TreatmentUnitNeighbourGUID", typeof(Guid));
            _dataTable.Columns.Add("BorderLength", typeof(int));
            _includeFirstColumnWhenParsing = true;
        }

        /// <summary>
        /// Overridden only to hide the index list from the property grid; the list itself stays in
        /// the base class.
        /// </summary>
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

        /// <summary>
        /// Returns the columns of the current table, which is a fresh instance after each
        /// PopulateData.
        /// </summary>
        public override DataColumnCollection Columns
        {
            get { return _dataTable.Columns; }
        }

        /// <summary>
        /// The DefaultValue attribute only tells the property grid what counts as default; it does
        /// not set the property.
        /// </summary>
        [Category("4. More information"),
        Description("True if a default value is defined for the parameter"),
        ReadOnly(true), DefaultValue(true)]
        public override bool IncludeDefaultValue
        {
            get { return base.IncludeDefaultValue; }
            set { base.IncludeDefaultValue = value; }
        }
        [Category("4. More information"),
        Description("The default value for the data"),
        ReadOnly(true), DefaultValue(0D)]
        public override double? DefaultValue
        {
            get { return base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        /// <summary>
        /// Counts rows of the last built table without loading anything, so it gives 0 before the
        /// first load.
        /// </summary>
        public override int GetRowCount()
        {
            return _dataTable.Rows.Count;
        }

        /// <summary>
        /// Reuses the cached table while the base class reports the current simulation as loaded;
        /// otherwise it reloads from every simulation and records the load through
        /// updateLoadedSimulation.
        /// </summary>
        [Browsable(false)]
        public DataTable DataTable
        {
            get
            {
                if (isSimulationAlreadyLoaded() && _dataTable != null)
                    return _dataTable;
                PopulateData();

                updateLoadedSimulation();

                return _dataTable;
            }
        }

        /// <summary>
        /// Rows from all simulations build up in one fresh table, and each simulation's database
        /// connection is opened and disposed in turn. For each simulation there is a probing pass
        /// that records which units have any neighbour row, an optional adjacency calculation, then
        /// a second pass that loads the rows.
        /// </summary>
        private void PopulateData()
        {
            // Starts a new empty table so that a reload never appends to earlier results.
            initParameter();

            foreach (Simulation simulation in ParentModel.Simulations)
            {
                DBInfo dbInfo = simulation.ForestDatabase;
                // The set removes duplicates before the IN lists are built.
                HashSet<Guid> treatmentUnitGuids =
                    new HashSet<Guid>(
                        simulation.GetTreatmentUnitData()
                            .Select(tu => tu.TreatmentUnitGuid));
                using (DBBase db = DBFactory.GetDB(dbInfo))
                {
                    db.Open();
                    // Collects the distinct units that appear as TreatmentUnitGUID in the first
                    // pass; only its count is used afterwards.
                    ISet<Guid> retriedTreatmentUnits = new HashSet<Guid>();
                    // GUIDs go into the IN list in groups of up to 100 per query; 250 units give
                    // three queries of 100, 100 and 50. They are in upper case, the text form the
                    // forest database keeps them in on SQLite.
                    foreach (var guidsThisRun in treatmentUnitGuids.Split(100))
                    {
                        string sqlIn = "('" + string.Join("','", guidsThisRun).ToUpperInvariant() + "')";
                        StringBuilder sqlTxt = new StringBuilder();
                        sqlTxt.AppendLine("SELECT TreatmentUnitGUID, TreatmentUnitNeighbourGUID, CommonBorderLength")
                            .AppendLine("FROM TreatmentUnitNeighbour")
                            .AppendLine("WHERE TreatmentUnitGUID IN")
                            .AppendLine(sqlIn);
                        using (IDataReader r = db.BuildCommandTextNoParameter(sqlTxt.ToString()).ExecuteReader())
                        {
                            while (r.Read())
                            {
                                retriedTreatmentUnits.Add(r.GetGuid(0));
                            }
                        }
                    }

                    // Fewer found than requested means at least one unit has no neighbour row,
                    // e.g. 240 found out of 250. A unit whose neighbours all lie outside the set
                    // still counts as found.
                    if (retriedTreatmentUnits.Count < treatmentUnitGuids.Count)
                    {
                        if (
                            MessageBox.Show(Resources.CommonBorderLengthParameter_Dialog_Text,
                                Resources.CommonBorderLengthParameter_Dialog_Title,
                                MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            // Runs AdjacenciesCalculator with this simulation's database info,
                            // over the units of the first area of the active project's analysis
                            // area that belong to this simulation.
                            var TuNeighbourTableCreator =
                                new ProgressForm(
                                    new AdjacenciesCalculator(dbInfo,
                                        BaseLayer.Services.Service<BaseLayer.Projects.IProjectService>.Get().ActiveProject.GetItem<Forest.AnalysisArea>().Areas[0]
                                            .AllTreatmentUnits.Where(tu => treatmentUnitGuids.Contains(tu.TreatmentUnitGuid)), true));
                            // ShowDialog blocks until the progress form closes, so the calculation
                            // finishes before the second pass queries the table.
                            TuNeighbourTableCreator.ShowDialog();
                        }
                    }

                    // Second pass runs the same batched queries, now after any adjacency
                    // calculation.
                    foreach (var guidsThisRun in treatmentUnitGuids.Split(100))
                    {
                        string sqlIn = "('" + string.Join("','", guidsThisRun).ToUpperInvariant() + "')";
                        StringBuilder sqlTxt = new StringBuilder();
                        sqlTxt.AppendLine("SELECT TreatmentUnitGUID, TreatmentUnitNeighbourGUID, CommonBorderLength")
                            .AppendLine("FROM TreatmentUnitNeighbour")
                            .AppendLine("WHERE TreatmentUnitGUID IN")
                            .AppendLine(sqlIn);
                        using (IDataReader r = db.BuildCommandTextNoParameter(sqlTxt.ToString()).ExecuteReader())
                        {
                            while (r.Read())
                            {
                                Guid tuGuid = r.GetGuid(0);
                                Guid neighbourGuid = r.GetGuid(1);

                                // Keeps a pair only when the neighbour also belongs to this
                                // simulation, so both indices of every row are in the set; rows
                                // pointing outside are dropped.
                                if (treatmentUnitGuids.Contains(neighbourGuid))
                                {
                                    DataRow row = _dataTable.NewRow();
                                    row[0] = tuGuid;
                                    row[1] = neighbourGuid;
                                    // The length is read as a 32-bit integer, which matches the
                                    // int column.
                                    row[2] = r.GetInt32(2);
                                    _dataTable.Rows.Add(row);
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Creates the parameter named commonBorderLength with an empty description. It throws if
        /// the model's set with SpecialName TreatmentUnits is not found as a DatabaseSet, because
        /// the as-cast then yields null.
        /// </summary>
        public static CommonBorderLengthParameter CreateParameter(Model model)
        {
             CommonBorderLengthParameter parameter = new CommonBorderLengthParameter(model)
            {
                Name = "commonBorderLength",
                Description = ""
            };

            string treatmentUnitSet = (model.Sets.Find("SpecialName", "TreatmentUnits") as DatabaseSet).DefaultIndex;
            parameter.Sets.Add(treatmentUnitSet);
            parameter.Sets.Add(treatmentUnitSet);

            return parameter;

        }
        
 

        /// <summary>
        /// Differs in case from the Name that CreateParameter assigns.
        /// </summary>
        [Browsable(false)]
        public static string SpecialName
        {
            get
            {
                return "CommonBorderLength";
            }
        }
        [Category("4. More information"),
        Browsable(true),
        ReadOnly(false),
        DefaultValue(true),
        Description("True if this parameter is included when the model is compiled and solved")]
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
        /// Checks the model before enumeration. Constructing the enumerator reloads the data, so
        /// each foreach costs a full database read.
        /// </summary>
        public override IEnumerator<object[]> GetEnumerator()
        {
            if (ParentModel == null || ParentModel.Simulations == null)
                throw new InvalidOperationException("Model or simulation not defined for this parameter");
            return new CommonBorderParameterEnumerator(this);
        }


        /// <summary>
        /// Takes the border length at index 2 of a row produced by the enumerator.
        /// </summary>
        public override string GetValue(object[] row)
        {
            return formatValue(row[2]);
        }

        /// <summary>
        /// Walks the parent's table by index, reading the parent's field on each access so it sees
        /// the table PopulateData built last.
        /// </summary>
        private class CommonBorderParameterEnumerator : IEnumerator<object[]>
        {
            private CommonBorderLengthParameter _commonBorderLengthParameter;

            private int _position = -1;
            public CommonBorderParameterEnumerator(
                CommonBorderLengthParameter parameter)
            {
                _commonBorderLengthParameter = parameter;
                Reset();
            }

            private void dispose()
            {
              
            }

            public object[] Current
            {
                get
                {
                    // Past the last row it returns null instead of throwing.
                    if (_position < _commonBorderLengthParameter._dataTable.Rows.Count)
                    {
                        DataRow row = _commonBorderLengthParameter._dataTable.Rows[_position];
                        return
                            new object[]
                        {
                            row[0], row[1], row[2]
                        };
                    }
                    else
                        return null;
                }
            }

            public void Dispose()
            {
                dispose();
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// For an empty table the first call already returns false.
            /// </summary>
            public bool MoveNext()
            {
                _position++;
                return _position < _commonBorderLengthParameter._dataTable.Rows.Count;
            }

            /// <summary>
            /// Reloads the data before rewinding, so a Reset also refreshes the table.
            /// </summary>
            public void Reset()
            {
                _commonBorderLengthParameter.PopulateData();
                _position = -1;
            }

        }
    }
}
